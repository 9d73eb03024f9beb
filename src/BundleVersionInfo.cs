using System;

/// <summary>
/// The app's version and package id, and a dotted version compare against it.
/// </summary>
public static class BundleVersionInfo
{
	public static readonly string BundleVersion = "1.0.0";
	public static readonly string BundleId = "com.example.runner";

	/// <summary>
	/// Compares other with BundleVersion part by part as numbers ("1.10" is newer than "1.9", a
	/// missing part counts as 0). Returns 1 when other is newer, -1 when it is older, 0 when equal.
	/// </summary>
	public static int CompareTo(string other)
	{
		string[] mine = BundleVersion.Split('.');
		string[] theirs = (other ?? string.Empty).Trim().Split('.');
		int count = Math.Max(mine.Length, theirs.Length);

		for (int i = 0; i < count; i++)
		{
			int a = i < mine.Length ? PartValue(mine[i]) : 0;
			int b = i < theirs.Length ? PartValue(theirs[i]) : 0;
			if (b != a)
			{
				return b > a ? 1 : -1;
			}
		}
		return 0;
	}

	/// <summary>
	/// The leading digits of a part as a number, so "3b" reads 3 and an empty part reads 0.
	/// </summary>
	static int PartValue(string part)
	{
		int value = 0;
		for (int i = 0; i < part.Length && char.IsDigit(part[i]); i++)
		{
			value = value * 10 + (part[i] - '0');
		}
		return value;
	}
}
