using System;

/// <summary>The start: reads the commands of the host from standard input, one a line, and runs the game.</summary>
public static class Program
{
	public static int Main(string[] args)
	{
		HostSettings settings = HostSettings.FromArgs(args);
		GameHost host = new GameHost(settings);
		host.Start();
		string line;
		while (!host.quit && (line = Console.In.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.Out.WriteLine("> " + line);
			try
			{
				host.Run(line);
			}
			catch (ArgumentException e)
			{
				Console.Out.WriteLine("host: " + e.Message);
			}
		}
		host.Stop();
		return 0;
	}
}
