/*
 * A local player record mirrored as a Networkaccount. CurrentUser holds the active user, whose
 * network id the score and song code read. CreateNetworkRecord saves a new account from login,
 * platform_name and username when none exists. UpdateNetworkRecord resends the username for an
 * existing one. Both route the reply to NetworkModel_SaveCallBack.
 */
using System.Collections;

public class User : NetworkModelOwner
{
	public static User CurrentUser;

    public User() {

    }

    public static void All(Model.ActionCallBack callBack) {
        Model.All(typeof(User), DatabaseDriver.Singleton, callBack);
    }

	public override void CreateNetworkRecord()
	{
		if (!HasNetworkRecord) {
			UnityEngine.Debug.Log("#########CREATING NETWORK USER");
			
			Networkaccount account = new Networkaccount();
			account["login"] = this["login"];
			account["platform_name"] = this["platform_name"];
			account["username"] = this["username"];
			account.Save(new Model.ActionCallBack(NetworkModel_SaveCallBack));
		}
	}
	
	public void UpdateNetworkRecord()
	{
		if (HasNetworkRecord) {
			UnityEngine.Debug.Log("#########UPDATING NETWORK USER");
			
			Networkaccount account = new Networkaccount();
			
			Hashtable parameters = new Hashtable();
			// Only the network id and username are sent; login and platform_name are left out of
			// an update.
			parameters[account.IdField] = NetworkRecordId;
			
			parameters["username"] = this["username"];
			
			account.SetData(parameters);
			account.Save(new Model.ActionCallBack(NetworkModel_SaveCallBack));

		}
	}

}
