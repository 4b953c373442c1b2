/*
 * Supplies the schema as an ordered list of CREATE TABLE statements, one per model table. Table
 * names equal the class names that Model.TableName returns, and the column names are the keys the
 * models read and write in propertyHashtable.
 */
using System.Collections;

public static class Migrations
{
	public static ArrayList GetMigrations()
	{
		var migrations = new ArrayList();
		
		migrations.Add("CREATE TABLE Song(id INTEGER PRIMARY KEY AUTOINCREMENT, source_song_file_path VARCHAR(255), source_song_crc VARCHAR(30), milliseconds INTEGER, finger_print_file_path VARCHAR(255), ogg_song_file_path VARCHAR(255), title VARCHAR(255), artist VARCHAR(255), genre VARCHAR(255), album VARCHAR(255), tag_title VARCHAR(255), tag_artist VARCHAR(255), tag_genre VARCHAR(255), tag_album VARCHAR(255), lastfm_title VARCHAR(255), lastfm_artist VARCHAR(255), lastfm_genre VARCHAR(255), lastfm_album VARCHAR(255), lastfm_url VARCHAR(255), active INTEGER, zipfile VARCHAR(255), featured INTEGER, featured_timestamp INTEGER, needs_lastfm_confirmation INTEGER, network_record_created INTEGER, network_record_id VARCHAR(255) );");
		// Song_id here and in CurveFile holds the id of a Song row; hash holds the decimal CRC
		// text that SongAssetManager compares.
		migrations.Add("CREATE TABLE GameDataFile(id INTEGER PRIMARY KEY AUTOINCREMENT, file_path VARCHAR(255), hash VARCHAR(255), mode VARCHAR(255), Song_id INTEGER, difficulty VARCHAR(255) );");
		migrations.Add("CREATE TABLE CurveFile(id INTEGER PRIMARY KEY AUTOINCREMENT, type VARCHAR(255), file_path VARCHAR(255), hash VARCHAR(255), Song_id INTEGER );");

		// network_record_created becomes 1 once a network copy exists, and HasNetworkRecord checks
		// for exactly that text.
		migrations.Add("CREATE TABLE User( id INTEGER PRIMARY KEY AUTOINCREMENT, login  varchar(255), platform_name varchar(50), username VARCHAR(255), network_record_created INTEGER, network_record_id VARCHAR(255) );");
		migrations.Add("CREATE TABLE Game(  id INTEGER PRIMARY KEY AUTOINCREMENT,  User_id INTEGER,  GameDataFile_id INTEGER,  score INTEGER,  failout VARCHAR(255), game_version VARCHAR(30), data_version VARCHAR(30), network_record_created INTEGER, network_record_id VARCHAR(255) );");
		
		return(migrations);
	}
}
