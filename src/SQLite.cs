using System;
using System.IO;
using UnityEngine;
using System.Security.Cryptography;

using Mono.Data.Sqlite;

using System.Data;
using System.Data.Common;

/// <summary>
/// Wraps one SQLite connection and keeps a SHA-256 checksum of the file in PlayerPrefs under
/// "dbhash" so edits made outside this class are detected on the next open.
/// </summary>
public class SQLite
{
	//flag to let DB we need to delete the hash code
	public bool rehash=false;
	
	//database connection handler
    private SqliteConnection dbConnection;
	
	//command handler
    private SqliteCommand dbCommand;
	
	//reader handler
    private SqliteDataReader reader;
	
	//db path
    private string dbPath;

	//If db existing
    private bool dbExists=true;

    public SQLite(string dbName)
	{
		// The constructor opens at once, so a failed copy or hash check leaves the object built
		// but with no connection.
		this.OpenDB(dbName);	
	}
	
    /// <summary>
    /// Calling again while a connection is open only logs a warning; the hash is not rechecked.
    /// </summary>
    public void OpenDB(string dbName)
    {	
		//Get the DB path
        dbPath = GetDB(dbName);

        if (dbExists == true)
        {
            if (dbConnection != null) 
            {
                if (Debug.isDebugBuild) {Debug.LogWarning("Database already Open.");}
                return;
            }

            // A missing stored hash also counts as a mismatch, so a file without a saved checksum
            // is treated as altered and replaced.
            if (!IsHashSame(dbPath))
            {
                if (Debug.isDebugBuild) {Debug.LogWarning("Database has been altered. Cannot open it.  Overwriting it with a clean one.");}
                dbExists = false;
            }
        }
		
		if (dbExists == false)
		{
			//if db existing, backup db and delete it
			if (File.Exists(dbPath))
			{
				// The altered file is kept as a .bak copy, overwriting any earlier backup, before
				// deletion so GetDB below sees no file and copies a fresh one.
				File.Copy(dbPath, dbPath + ".bak", true);
                File.Delete(dbPath);
                // Tells other code the saved game must be checked again after the reset.
                PreviewLabs.PlayerPrefs.SetBool("hasCheckedSavedGame", false);
            }
			
			//Cooy DB from Streaming.asset folder to device
			dbPath = GetDB(dbName);
			
			if (Debug.isDebugBuild) {Debug.Log("New DB Created");}
		}
			
		// After a rebuild, dbExists now reflects whether GetDB managed to copy the bundled file.
		if(dbExists == true)
        {
			//create connection
            dbConnection = new SqliteConnection("URI=file:" + dbPath);
            
			//open it
            dbConnection.Open();
			
			//set rehash flag to be false，not change db data
			rehash = false;
        }
        else
        {
			if (Debug.isDebugBuild) {Debug.LogError("Database was not found");}
        }
    }
	
	/// <summary>
	/// Sets dbExists as a side effect and returns an empty string when no usable file could be
	/// produced; callers must check dbExists, not only the path.
	/// </summary>
	public string GetDB(string dbName)
	{
		dbExists = true;
		
		//Get writable db file path in sdcard
        dbPath = Path.Combine(Application.persistentDataPath, dbName);

        if (!File.Exists(dbPath))
        {
			//if db file not in the sdcard, we copy form streming.assets folder in the project
		    //due to android system can not read db in the Streaming.asset folder, we must copy it to sdcard
			
            string src = Path.Combine (Application.streamingAssetsPath, dbName);
			
			if (src.Contains("://"))
            {
				//this means we get it form www
                if (!File.Exists(dbPath))
	            {
					//copy thw readonly db in StreamingAssets into device readonly db
					WWW loadDB = new WWW(src);  
					
					// Busy-waits up to five seconds of Time.time on the calling thread; if the
					// load has not finished by then, error and bytes are read from an unfinished
					// request.
					float TimeoutCounter = Time.time + 5;
					while(Time.time < TimeoutCounter)
					{
						if(loadDB.isDone)
						{
							break;
						}
					}
					if(loadDB.error == null || loadDB.error.Length == 0)
					{
						File.WriteAllBytes(dbPath, loadDB.bytes);
					}
					else
					{
						dbExists = false;
						
						if (Debug.isDebugBuild) {Debug.Log(loadDB.error);}
					}
	            }
				
				// Any path that failed to write the file marks the database as missing.
				if (!File.Exists(dbPath))
                {
                    dbExists = false;
                }
			}
            else if (File.Exists (src))
            {
				//copy thw readonly db in StreamingAssets into device readonly db
				File.Copy (src, dbPath, true);
            }
            else
            {
                dbExists = false;
            }
			
			// Runs only when a file was copied, so GenerateHashString is called on an existing
			// path.
			if (dbExists == true)
			{
				SaveDBHash();
			}
        }

		if(dbExists == true)
		{
        	return dbPath;
		}
		else
		{
        	return "";
		}
	}
	
	/// <summary>
	/// Rewrites the stored hash only if a write helper ran since opening, so the next open accepts
	/// the changed file.
	/// </summary>
	public void CloseSqlConnection()
    {
        if (dbCommand != null)
        {
            dbCommand.Dispose();
        }
        dbCommand = null;

        if (reader != null)
        {
			reader.Dispose();
        }
        reader = null;

        if (dbConnection != null)
        {
			dbConnection.Close();
        }
        dbConnection = null;
		
		//if need re-encrypt database
		if(rehash == true)
		{
			// Uses the static overload with the last resolved path; dbPath may be empty if the
			// open failed.
			SaveDBHash(dbPath);
		}
    }

    /// <summary>
    /// Returns a reader that stays open on the connection and is stored in the field; it is
    /// disposed only by CloseSqlConnection. Values, if given, are bound to the parameters @p0,
    /// @p1, ... of the text.
    /// </summary>
    public SqliteDataReader ExecuteQuery(string sqlQuery, params object[] values)
    {
        // Unlike the other helpers this checks only the connection, not dbExists.
        if (dbConnection == null)
		{
			return null;
		}
		
        dbCommand = dbConnection.CreateCommand();
        dbCommand.CommandText = sqlQuery;
        AddParameters(dbCommand, values);
        reader = dbCommand.ExecuteReader();
		dbCommand.Dispose();
        dbCommand = null;
		
        return reader;
    }

    static void AddParameters(SqliteCommand command, object[] values)
    {
        for (int i = 0; i < values.Length; i++)
        {
            command.Parameters.Add(new SqliteParameter("@p" + i, values[i]));
        }
    }

    /// <summary>
    /// Returns -1 when not connected; on a SQL error it returns 0 and still sets rehash. Values, if
    /// given, are bound to the parameters @p0, @p1, ... of the text.
    /// </summary>
    public int ExecuteNonQuery(string sqlQuery, params object[] values)
    {
		if(dbExists == false || dbConnection == null)
		{
			if (Debug.isDebugBuild) {Debug.LogError("Database Not Connected");}
			return -1;
		}

        if (Debug.isDebugBuild) {Debug.Log("ExecuteNonQuery: " + sqlQuery);}
        int result = 0;

        try
        {
            dbCommand = dbConnection.CreateCommand();
            dbCommand.CommandText = sqlQuery;
            AddParameters(dbCommand, values);
            result = dbCommand.ExecuteNonQuery();
        }
        catch (SqliteException e)
        {
			if (Debug.isDebugBuild)
            {
                Debug.LogError("Could not execute SQL string: " + sqlQuery);
                Debug.LogError("SQL error: " + e.ToString());
            }
        } 
        finally
        {
			dbCommand.Dispose();
            dbCommand = null;
        }

        //Set rehash flag
        rehash = true;

        return result;
    }

    /// <summary>
    /// Runs all statements in one transaction and returns their count, or -1 when any fails and
    /// everything is rolled back.
    /// </summary>
    public int ExecuteTransaction(string[] sqlQueries)
    {
		if(dbExists == false || dbConnection == null)
		{
			if (Debug.isDebugBuild) {Debug.LogError("Database Not Connected");}
			return -1;
		}

        SqliteTransaction transaction = null;
        dbCommand = null;
        int retval = 0;

        try
        {
            transaction = dbConnection.BeginTransaction();
            dbCommand = dbConnection.CreateCommand();
            dbCommand.Transaction = transaction;

            for (int i = 0; i < sqlQueries.Length; i++)
            {
                if (Debug.isDebugBuild) {Debug.Log("Executing in Transaction: " + sqlQueries[i]);}
                dbCommand.CommandText = sqlQueries[i];
                dbCommand.ExecuteNonQuery();
            }

            transaction.Commit();
            // Counts statements, not affected rows.
            retval = sqlQueries.Length;
        }
        catch (SqliteException e)
        {
            if (Debug.isDebugBuild) { Debug.LogError("Transaction failed. Error: " + e.ToString()); }

            retval = -1;
            
            // Rollback failure is only logged; the finally below disposes the transaction again,
            // which is why it is nulled there.
            if (transaction != null)
            {
                try
                {
                    transaction.Rollback();
                }
                catch (SqliteException ee)
                {
                    if (Debug.isDebugBuild) { Debug.LogError("Transaction rollback failed. Error: " + ee.ToString()); }
                }
				finally
				{
					transaction.Dispose();
				}
            }
        }
        finally
        {
            if (dbCommand != null)
            {
                dbCommand.Dispose();
                dbCommand = null;
            }

            if (transaction != null)
            {
                transaction.Dispose();
                transaction = null;
            }
        }

        //Set rehash flag
        rehash = true;

        return retval;
    }

    /// <summary>
    /// Returns 0 both when disconnected and when the result is null or DBNull, so 0 cannot tell
    /// those apart from a real zero.
    /// </summary>
    public int ExecuteScalar(string sqlQuery)
    {
	    if(dbExists == false || dbConnection == null)
		{
			if (Debug.isDebugBuild) {Debug.LogError("Database Not Connected");}
			return 0;
		}

        dbCommand = dbConnection.CreateCommand();
        dbCommand.CommandText = sqlQuery;
        object val = dbCommand.ExecuteScalar();
		dbCommand.Dispose();
        dbCommand = null;
		
        if (val != null && val != DBNull.Value)
        {
            return Convert.ToInt32(val);
        }
        else
        {
            return 0;
        }
    }

    public SqliteDataReader ReadFullTable(string tableName)
    {
	    if(dbExists == false || dbConnection == null)
		{
			if (Debug.isDebugBuild) {Debug.LogError("Database Not Connected");}
			return null;
		}
		
        var queryString = "SELECT * FROM " + tableName;
        return ExecuteQuery(queryString);
    }

    /// <summary>
    /// Values are pasted as raw SQL text, so strings must already carry their quotes; an empty
    /// array throws on values[0].
    /// </summary>
    public int InsertInto(string tableName, string[] values)
    {
	    if(dbExists == false || dbConnection == null)
		{
			if (Debug.isDebugBuild) {Debug.LogError("Database Not Connected");}
			return 0;
		}
		
        //must have same number of columns as values
        var queryString = "INSERT INTO " + tableName + " VALUES (" + values[0];
        for (int i = 1; i < values.Length; i++)
        {
            queryString += ", " + values[i];
        }
        queryString += ")";
		
        //Set rehash flag
        rehash = true;
		
		// Uses ExecuteScalar, so the return is the first column of any result, normally 0 for an
		// INSERT.
		return ExecuteScalar(queryString);
    }

    public SqliteDataReader InsertIntoSpecific(string tableName, string[] cols, string[] values)
    {
	    if(dbExists == false || dbConnection == null)
		{
			if (Debug.isDebugBuild) {Debug.LogError("Database Not Connected");}
			return null;
		}
	
        // Column and value arrays must match and be non-empty, since index 0 is read
        // unconditionally.
        if (cols.Length != values.Length)
        {
            throw new SqliteException("columns.Length != values.Length");
        }

        var queryString = "INSERT INTO " + tableName + "(" + cols[0];
        for (int i = 1; i < cols.Length; i++)
        {
            queryString += ", " + cols[i];
        }
		
        queryString += ") VALUES (" + values[0];
        for (int i = 1; i < values.Length; i++)
        {
            queryString += ", " + values[i];
        }
        queryString += ")";
		
        //Set rehash flag
        rehash = true;

        return ExecuteQuery(queryString);
    }

    public SqliteDataReader DeleteContents(string tableName)
    {
	    if(dbExists == false || dbConnection == null)
		{
			if (Debug.isDebugBuild) {Debug.LogError("Database Not Connected");}
			return null;
		}
			
        var queryString = "DELETE FROM " + tableName;
		
        //Set rehash flag
        rehash = true;

        return ExecuteQuery(queryString);
    }

    //create a table
    public SqliteDataReader CreateTable(string name, string[] col, string[] colType)
    {
	    if(dbExists == false || dbConnection == null)
		{
			if (Debug.isDebugBuild) {Debug.LogError("Database Not Connected");}
			return null;
		}
	
        // Each column pairs with the type at the same index, e.g. col {"id"} and colType
        // {"INTEGER"} give "CREATE TABLE t (id INTEGER)".
        if (col.Length != colType.Length)
        {
            throw new SqliteException("columns.Length != colType.Length");
        }
		
        var queryString = "CREATE TABLE " + name + " (" + col[0] + " " + colType[0];
        for (int i = 1; i < col.Length; i++)
        {
            queryString += ", " + col[i] + " " + colType[i];
        }
        queryString += ")";
		
        //Set rehash flag
        rehash = true;

        return ExecuteQuery(queryString);
    }

    public SqliteDataReader SelectWhere(string tableName, string[] items, string[] col, string[] operation, string[] values)
    {
	    if(dbExists == false || dbConnection == null)
		{
			if (Debug.isDebugBuild) {Debug.LogError("Database Not Connected");}
			return null;
		}
		
        // items must also be non-empty; only values are escaped, while table, column and operator
        // text go in verbatim.
        if (col.Length != operation.Length || operation.Length != values.Length)
        {
            throw new SqliteException("col.Length != operation.Length != values.Length");
        }
		
        //Multiple condition
        var queryString = "SELECT " + items[0];
        for (int i = 1; i < items.Length; i++)
        {
            queryString += ", " + items[i];
        }
        // Example: col {"levelId"}, operation {"="}, values {"3"} gives "WHERE levelId='3' ".
        queryString += " FROM " + tableName + " WHERE " + col[0] + operation[0] + "'" + EscapeLiteral(values[0]) + "' ";
        for (int i = 1; i < col.Length; i++)
        {
            queryString += " AND " + col[i] + operation[i] + "'" + EscapeLiteral(values[i]) + "' ";
        }
		
        return ExecuteQuery(queryString);
    }

    //escape single quotes in a value placed inside a quoted SQL literal
    private static string EscapeLiteral(string value)
    {
        // A null value stays null and joins as an empty quoted literal.
        if (value == null)
        {
            return value;
        }
        return value.Replace("'", "''");
    }

    //Create SHA-Hash a files contents, can be used to determine if data has been tampered with
    [STAThread]
    private static byte[] GenerateHashString(string filePath)
    {
        FileInfo fileInfo = new FileInfo(filePath);
        // The stream is opened for reading only; if hashing throws it is never closed.
        FileStream fileStream = fileInfo.OpenRead();
        fileStream.Position = 0;

        //Hash algorithm
        byte[] checkSum = null;
        SHA256Managed shaHash = new SHA256Managed();
        checkSum = shaHash.ComputeHash(fileStream);

        fileStream.Close();
        fileStream = null;
        return checkSum;
    }

    //convert byte array to base64 string
    private static string ByteArrayToString(byte[] arrInput)
    {
        return Convert.ToBase64String(arrInput);
    }

    //stores checksum in a playerpref so user cant easily make database edits
    public void SaveDBHash()
    {
        byte[] hash = GenerateHashString(dbPath);
        PreviewLabs.PlayerPrefs.SetString("dbhash", ByteArrayToString(hash));
        PreviewLabs.PlayerPrefs.Flush();
        if (Debug.isDebugBuild) {Debug.Log("save new hash: " + ByteArrayToString(hash));}
    }

    public static void SaveDBHash(string filePath)
    {
        byte[] hash = GenerateHashString(filePath);
        PreviewLabs.PlayerPrefs.SetString("dbhash", ByteArrayToString(hash));
        PreviewLabs.PlayerPrefs.Flush();
        if (Debug.isDebugBuild) {Debug.Log("save new hash: " + ByteArrayToString(hash));}
    }

    //checks if a db hasn't been tampered with and stops the db from loading if so
    public static bool IsHashSame(string filePath)
    {
        bool retval = false;
        string playerprefhash = PreviewLabs.PlayerPrefs.GetString("dbhash", string.Empty);
        // Treats an absent or empty stored hash as a mismatch rather than as a first run.
        if (playerprefhash.Length > 0)
        {
            byte[] storedhash = Convert.FromBase64String(playerprefhash);
            byte[] checkhash = GenerateHashString(filePath);
            // Compares byte by byte; the loop index reaching the end means every byte matched.
            if (checkhash.Length == storedhash.Length)
            {
                int i;
                for (i = 0; i < checkhash.Length; ++i)
                {
                    if (checkhash[i] != storedhash[i])
                    {
                        break;
                    }
                }
                if (i == checkhash.Length)
                {
                    retval = true;
                }
            }
        }
        return retval;
    }

    /// <summary>
    /// Null means no open connection.
    /// </summary>
    public string GetDataSource()
    {
        if (dbConnection != null)
        {
            return dbConnection.DataSource;
        }
        return null;
    }
	
	/// <summary>
	/// Computes the path only; nothing is copied or checked.
	/// </summary>
	public static string GetDBPath(string dbName)
	{
		//Get writable db file path in sdcard
        return Path.Combine (Application.persistentDataPath, dbName);
	}
	
	public bool IsConnectionOpen()
	{
		if(dbConnection != null)
		{
			return true;
		}
		
		return false;
	}
}
