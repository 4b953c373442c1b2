/// <summary>
/// A network account model keyed by account_guid, which User saves to create or update the player's
/// network account.
/// </summary>
public class Networkaccount : NetworkModel
{
    private static string ACCOUNT_GUID = "account_guid";
	
	public Networkaccount() {
	}
	
	public static string GetIdField()
    {
        return ACCOUNT_GUID;
    }
	
    override public string IdField
    {
        get {
			return ACCOUNT_GUID;
		}
    }

}
