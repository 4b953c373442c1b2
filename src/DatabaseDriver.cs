/*
 * Stores model records in a local SQLite file and opens one connection per operation.
 * EnsureDatabase must run first: it builds the connection string and brings the schema up to date
 * by replaying the SQL migrations that the migrations table has not yet recorded. Each CRUD method
 * opens a connection and looks up the table's column names, which are cached per table. It then
 * builds SQL from only those Hashtable keys that are real columns and closes the connection.
 * BeginTransaction and CommitTransaction keep one connection open across calls; while that flag is
 * set, CreateConnection and DestroyConnection only swap the command.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SQLite;
using System.Collections;

public class DatabaseDriver : IModelDriver
{
	private const string DATABASE_FILE_NAME = "data";
	public const string ID_FIELD_NAME = "id";
	private const string CONNECTION_STRING_FORM = "URI=\"file:{0}\"";
	private const string MIGRATIONS_TABLE_NAME = "migrations";
	private const int MIGRATIONS_NAME_LENGTH = 255;
	private const string CREATE_MIGRATIONS_COMMAND_FORM = "CREATE TABLE {0}(hash VARCHAR({1}));";

	private static DatabaseDriver singleton = null;
	/// <summary>
	/// Created lazily on first access without locking. Its one connection, command and transaction
	/// flag are shared by every user of the singleton.
	/// </summary>
	public static DatabaseDriver Singleton
	{
		get {
			if (singleton == null) {
				singleton = new DatabaseDriver();
			}
			return singleton;
		}
	}

	/// <summary>
	/// Empty until EnsureDatabase runs; no other method sets it.
	/// </summary>
	private string connectionString = "";

	private SQLiteConnection connection = null;
	private SQLiteCommand command = null;
	/// <summary>
	/// Maps a table name to its ArrayList of column names. Entries are never removed, so a table's
	/// columns are the ones seen at its first lookup.
	/// </summary>
	private Hashtable fieldNameTable = null;
	private bool transactionInProgress = false;

	public DatabaseDriver() { }

	public string DataBaseFilePath
	{
		get { return LocalFileSystemManager.DataDirectory + Path.DirectorySeparatorChar + DATABASE_FILE_NAME; }
	}

	public void EnsureDatabase()
	{
		// Wraps the file path in a URI-style SQLite connection string, e.g. a data directory D
		// gives URI="file:D/data" where the separator is '/'.
		connectionString = string.Format(CONNECTION_STRING_FORM, DataBaseFilePath);
		Util.Always_Log(connectionString);
		EnsureMigrations();
	}

	private bool CreateMigrationsTable()
	{
		string strCommand = string.Format(CREATE_MIGRATIONS_COMMAND_FORM, MIGRATIONS_TABLE_NAME, MIGRATIONS_NAME_LENGTH);
		command.CommandText = strCommand;
		command.ExecuteNonQuery();

		return MigrationsTableExists();
	}

	private bool MigrationsTableExists()
	{

		// Lists every table name in sqlite_master and compares each one exactly, case-sensitively,
		// with the migrations table name.
		command.CommandText = @"SELECT name FROM sqlite_master WHERE type='table' ORDER BY name;";
		SQLiteDataReader reader = command.ExecuteReader();

		bool found = false;

		while(reader.Read())
		{
			string name = reader.GetValue(0).ToString();
			if(name.Equals(MIGRATIONS_TABLE_NAME)) {
				found = true;
				break;
			}
		}

		reader.Close();
		reader = null;

		return found;
	}
	
	/// <summary>
	/// Reads the newest recorded hash on a plain connection, then applies the pending migrations
	/// and inserts their hash rows inside one immediate transaction.
	/// </summary>
	private void EnsureMigrations()
	{
		CreateConnection();
		
		// Create the table if it doesn't exist
		if(!MigrationsTableExists()) {
			CreateMigrationsTable();
		}
		
		// Get a list of the database migrations.
		ArrayList migrations = Migrations.GetMigrations();
		
		// Find te last migration applied.
		command.CommandText = @"SELECT hash FROM migrations ORDER BY ROWID DESC LIMIT 1;";
		// Takes the row with the highest ROWID, which is the last hash inserted; an empty table
		// leaves lastMigration null.
		SQLiteDataReader reader = command.ExecuteReader();
		
		string lastMigration = null;
		while(reader.Read())
		{
			lastMigration = reader.GetString(0);
		}
		
		DestroyConnection();
		
		BeginTransaction();
		
		// Apply all the migrations since the last one
		bool seen = (lastMigration == null);
		// With no recorded hash, seen starts true and every migration runs. Otherwise migrations
		// are skipped up to and including the one whose hash matches, and only later ones run; if
		// no hash matches, none run.
		for(int i=0;i<migrations.Count;i++) {
			string migration = migrations[i] as string;

			// Allow Sqlite3 migration names to be a maximum of 255 characters, including the unique integer prefix to avoid clashes.
			int substringLength = (migration.Length > (MIGRATIONS_NAME_LENGTH - 4)) ? (MIGRATIONS_NAME_LENGTH - 4) : migration.Length; 
			// The hash is the list index followed by at most 251 characters of the SQL, e.g. index
			// 2 with "CREATE TABLE songs(...)" gives "2CREATE TABLE songs(...)". The index keeps
			// equal prefixes apart, so moving or editing a migration changes its hash, and with up
			// to three index digits the hash stays within 255 characters.
			String migrationHash = i+migration.Substring(0, substringLength);
			if(!seen && lastMigration.Equals(migrationHash)) {
				seen = true;
			}
			else if(seen) {
				// apply migration
				command.CommandText = migration;
				command.ExecuteNonQuery();
				command.CommandText = "INSERT INTO migrations (hash) VALUES(@hash);";
				// Parameters are cleared before and after the insert so the shared command carries
				// no bindings into the next statement.
				command.Parameters.Clear();
				command.Parameters.Add(new SQLiteParameter("@hash", migrationHash));
				command.ExecuteNonQuery();
				command.Parameters.Clear();
				Util.Debug_Log("MIGRATED: "+migrations+" - HASH : "+migrationHash);
			}
		}
		CommitTransaction();
	}

	/// <summary>
	/// Every method has finished its work and filled its out values when it returns.
	/// </summary>
	public bool IsAsynchronous()
	{
		return false;
	}

	public ModelDriverStatus Create(string tableName, bool forget, Hashtable properties)
	{
		CreateConnection();
		
		ArrayList fieldNames = GetFieldNames(tableName);
		string[] fields = new string[fieldNames.Count];
		string[] values = new string[fieldNames.Count];
		
		command.CommandType = CommandType.Text;

		string logString = "INSERT "+tableName+"\n";
		foreach(DictionaryEntry item in properties) {
			logString = logString + item.Key + " = " + item.Value + "\n";
		}
		Util.Debug_Log(logString);
		
		int i = 0;
		foreach(DictionaryEntry item in properties) {
			foreach(string field in fieldNames) {
				if(item.Key.Equals(field)) {
					fields[i] = (string)item.Key;
					values[i] = "@" + item.Key;
					command.Parameters.Add(new SQLiteParameter(values[i], item.Value));
					i++;
					break;
				}
				
			}
		}
		
		string cmdTxt = "INSERT INTO " + tableName + " ( " + string.Join(", ", fields, 0, i) 
						+ " ) VALUES ( " + string.Join(", ", values, 0, i) + " ) ;";
		
		command.CommandText = cmdTxt;
		command.ExecuteNonQuery();

		// With forget set, the new row id is not read and properties is left unchanged.
		if(forget) {
			DestroyConnection();
			return ModelDriverStatus.Success;
		}

		// last_insert_rowid is per connection, so it has to run before DestroyConnection. The id
		// is written back into properties as a string under the id key.
		cmdTxt = "SELECT last_insert_rowid();";
		command.CommandText = cmdTxt;
				
		SQLiteDataReader reader = command.ExecuteReader();
		
		string rowid = "";
		while(reader.Read())
		{
			rowid = reader.GetValue(0).ToString();
		}

		reader.Close();
		reader = null;

		DestroyConnection();
		
		properties[ID_FIELD_NAME] = rowid;
		
		return ModelDriverStatus.Saved;		
	}
	
	/// <summary>
	/// The id column never goes into SET; it only binds the WHERE clause. If no key matches a
	/// column, the SET list is empty, the statement throws, the message is logged and Error is
	/// returned.
	/// </summary>
	public ModelDriverStatus Update(string tableName, string rowid, Hashtable properties)
	{
		ModelDriverStatus rStatus = ModelDriverStatus.Error;
			
		CreateConnection();

		ArrayList fieldNames = GetFieldNames(tableName);
		
		int fieldsCount = 0;

		string[] fieldValues = new string[fieldNames.Count];

		string logString = "UPDATE "+tableName +" "+rowid+"\n";
		foreach(DictionaryEntry item in properties) {
			logString = logString + item.Key + " = " + item.Value + "\n";
		}
		Util.Debug_Log(logString);

		foreach(DictionaryEntry item in properties) {
			foreach(string field in fieldNames) {
				if(item.Key.Equals(field) && !item.Key.Equals(ID_FIELD_NAME)) {
					string valueKey = "@" + item.Key;
					command.Parameters.Add(new SQLiteParameter(valueKey, item.Value));
					fieldValues[fieldsCount] = item.Key + " = " + valueKey;
					fieldsCount++;
					break;
				}
			}
		}

		command.Parameters.Add(new SQLiteParameter("@id", rowid));
		string cmdTxt = "UPDATE " + tableName + " SET " + string.Join(", ", fieldValues, 0, fieldsCount) + " WHERE id = @id;";
		command.CommandText = cmdTxt;
		try
		{
			command.ExecuteNonQuery();
			rStatus = ModelDriverStatus.Success;
		}
		catch (Exception e)
		{
			Util.Always_Log("Error executing Query:\n" + e.Message);
		}
		DestroyConnection();

		return rStatus;
	}
	
	/// <summary>
	/// Copies the non-NULL columns of the first row with a matching id, as strings. A missing row
	/// still returns Success, and an empty properties is the only sign of it.
	/// </summary>
	public ModelDriverStatus Show(string tableName, string id, out Hashtable properties)
	{
		properties = new Hashtable();
		ModelDriverStatus rStatus = ModelDriverStatus.Error;
		
		CreateConnection();
		ArrayList fieldNames = GetFieldNames(tableName);
		string cmdTxt = "SELECT " + string.Join(", ", (string[])fieldNames.ToArray(typeof(string))) + " FROM " + tableName + " WHERE id = @id";
		command.Parameters.Add(new SQLiteParameter("@id", id));
		command.CommandText = cmdTxt;
		SQLiteDataReader reader = command.ExecuteReader();
		
		if(reader.Read())
		{
			for(int i = 0; i < fieldNames.Count; i++) {
				if(!reader.IsDBNull(i)) {
					properties.Add(fieldNames[i], reader.GetString(i));
				}
			}
		}

		reader.Close();
		reader = null;

		DestroyConnection();
		rStatus = ModelDriverStatus.Success;
		return rStatus;
	}
	
	public ModelDriverStatus Delete(string tableName, string rowid)
	{
		CreateConnection();
		
		string cmdTxt = "DELETE FROM "+tableName+" WHERE id=@id";
		Util.Debug_Log(cmdTxt);
		
		command.Parameters.Add(new SQLiteParameter("@id", rowid));
		command.CommandText = cmdTxt;
		command.ExecuteNonQuery();
		
		DestroyConnection();
		return ModelDriverStatus.Success;
	}
	
	public ModelDriverStatus All(string tableName, out ArrayList records)
	{
		return All(tableName, null, out records);
	}
	
	/// <summary>
	/// condition is added after WHERE as its ToString text; null selects every row. Each row
	/// becomes a Hashtable from column name to string, with NULL columns left out.
	/// </summary>
	public ModelDriverStatus All(string tableName, object condition, out ArrayList records)
	{
		records = new ArrayList();
		
		CreateConnection();
		ArrayList fieldNames = GetFieldNames(tableName);
		
		string cmdTxt = "SELECT " + string.Join(", ", (string[])fieldNames.ToArray(typeof(string))) + " FROM " + tableName;
		if(condition != null) {
			cmdTxt = cmdTxt + " WHERE " + condition;
		}
		
		command.CommandText = cmdTxt;
		SQLiteDataReader reader = command.ExecuteReader();
		
		ModelDriverStatus rStatus = ModelDriverStatus.Error;
		
		while(reader.Read())
		{
			Hashtable table = new Hashtable();
			for(int i = 0; i < fieldNames.Count; i++) {
				if(!reader.IsDBNull(i)) {
					table.Add(fieldNames[i], reader.GetValue(i).ToString());
				}
			}
			records.Add(table);
		}

		reader.Close();
		reader = null;

		DestroyConnection();
		rStatus = ModelDriverStatus.Success;
		return rStatus;
	}
	
	public ArrayList GetFieldNames(string tableName)
	{
		if(fieldNameTable == null) {
			fieldNameTable = new Hashtable();
		}
		
		if(!fieldNameTable.ContainsKey(tableName)) {
			command.CommandText = "PRAGMA table_info("+tableName+");";
			SQLiteDataReader reader = command.ExecuteReader();
			ArrayList fields = new ArrayList();
			
			while(reader.Read()) {
				fields.Add(reader.GetValue(1).ToString());
			}

			reader.Close();
			reader = null;

			fieldNameTable[tableName] = fields;
		}
		return (ArrayList) fieldNameTable[tableName];
	}

	/// <summary>
	/// CreateConnection runs before the flag is set, so this call really opens a connection. BEGIN
	/// IMMEDIATE takes the write lock at once.
	/// </summary>
	public void BeginTransaction()
	{
		CreateConnection();

		transactionInProgress = true;
		command.CommandText = "BEGIN IMMEDIATE TRANSACTION";
		command.ExecuteNonQuery();
	}
	
	/// <summary>
	/// The flag is cleared before DestroyConnection; otherwise that call would keep the connection
	/// open.
	/// </summary>
	public void CommitTransaction()
	{
		command.CommandText = "END TRANSACTION";
		command.ExecuteNonQuery();
		transactionInProgress = false;
		
		DestroyConnection();
	}

	/// <summary>
	/// A new command is made on every call, even inside a transaction, so parameters from an
	/// earlier statement never reach the next one.
	/// </summary>
	private void CreateConnection() {
		if(!transactionInProgress) {
			try		
			{
				connection = new SQLiteConnection(connectionString);
				connection.Open();
			}
			catch (Exception e)
			{
				Util.Always_Log("Error connecting to Database\n" + e.Message);
			}
		}

		command = connection.CreateCommand();
	}
	
	private void DestroyConnection() {
		if(!transactionInProgress) {

			command.Dispose();
			command = null;

			connection.Close();
			connection = null;
		}
	}

}
