/*
 * Rebuilds the SQLite content file from its SQL script only when the file is missing or older than
 * the script, running the whole script in one command against a temporary file that then replaces
 * the old one.
 */
using System.IO;
using Mono.Data.Sqlite;

/// <summary>Turns the content DB's SQL text into the binary file that the game copies from StreamingAssets.</summary>
public static class ContentDatabase
{
	public static void Build(string folder, string sqlName, string dbName)
	{
		string sqlPath = Path.Combine(folder, sqlName);
		string dbPath = Path.Combine(folder, dbName);
		if (File.Exists(dbPath) && File.GetLastWriteTimeUtc(dbPath) >= File.GetLastWriteTimeUtc(sqlPath))
			return;
		string temp = dbPath + ".tmp";
		File.Delete(temp);
		using (SqliteConnection connection = new SqliteConnection("URI=file:" + temp))
		{
			connection.Open();
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = File.ReadAllText(sqlPath);
				command.ExecuteNonQuery();
			}
		}
		// Drops pooled connections so none still holds the temporary file open while it is moved.
		SqliteConnection.ClearAllPools();
		File.Delete(dbPath);
		File.Move(temp, dbPath);
	}
}
