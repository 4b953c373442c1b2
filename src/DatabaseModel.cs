/*
 * Model saved through the shared DatabaseDriver. Its indexer refuses every key ending in _id,
 * including network_record_id.
 */
using System;

public class DatabaseModel : Model
{
	public DatabaseModel() : base()
	{}

	public override IModelDriver Driver
	{
		get
		{
			return(DatabaseDriver.Singleton);
		}
	}

	private const string RELATIONSHIP_ERROR = "Do not use hash notation to set relationships in a database model. Use the set only accessor methods instead.";

	public override object this[string key]
	{
		get {return(base[key]);}
		set
		{
			// Such keys are written straight into propertyHashtable by the typed setters instead.
			if(key.EndsWith("_id"))
			{
				throw(new Exception(RELATIONSHIP_ERROR));
			}
			base[key] = value;
		}
	}
}
