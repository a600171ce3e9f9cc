using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

/// <summary>
/// The game's SQLite database, a file in the data folder. It holds the "events" table AppEvents
/// writes to.
/// </summary>
public static class Database
{
	const string FILE_NAME = "game.db";
	const int SCHEMA_VERSION = 1;

	static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
	}

	static SqliteConnection Open()
	{
		SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = FilePath }.ToString());
		connection.Open();
		return connection;
	}

	/// <summary>
	/// Runs the statement as given and returns the number of rows it changed.
	/// </summary>
	public static int ExecuteNonQuery(string sql)
	{
		using(SqliteConnection connection = Open())
		using(SqliteCommand command = connection.CreateCommand())
		{
			command.CommandText = sql;
			return command.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// Brings the schema from the version stored in the file (PRAGMA user_version) to the latest.
	/// </summary>
	public static void MigrateSchemaToLatest()
	{
		using(SqliteConnection connection = Open())
		using(SqliteCommand command = connection.CreateCommand())
		{
			command.CommandText = "PRAGMA user_version";
			long version = (long)command.ExecuteScalar();
			if(version < 1)
			{
				command.CommandText = string.Format(
					"CREATE TABLE IF NOT EXISTS events ({0} INTEGER PRIMARY KEY AUTOINCREMENT, {1} TEXT DEFAULT CURRENT_TIMESTAMP, " +
					"{2} TEXT, {3} TEXT, {4} TEXT, {5} TEXT, {6} INTEGER, {7} INTEGER, {8} INTEGER, {9} INTEGER, {10} INTEGER)",
					AppEvents.COLUMNS.id, AppEvents.COLUMNS.timestamp, AppEvents.COLUMNS.event_type, AppEvents.COLUMNS.event_data,
					AppEvents.COLUMNS.player_character, AppEvents.COLUMNS.player_name, AppEvents.COLUMNS.player_trophies,
					AppEvents.COLUMNS.player_coins, AppEvents.COLUMNS.player_gems, AppEvents.COLUMNS.time_in_game,
					AppEvents.COLUMNS.current_level_number);
				command.ExecuteNonQuery();
			}
			command.CommandText = "PRAGMA user_version = " + SCHEMA_VERSION;
			command.ExecuteNonQuery();
		}
		Util.Log("[Database] Schema at version " + SCHEMA_VERSION);
	}

	/// <summary>
	/// Removes the database file.
	/// </summary>
	public static void Delete()
	{
		SqliteConnection.ClearAllPools();
		if(File.Exists(FilePath))
		{
			File.Delete(FilePath);
		}
	}
}
