using UnityEngine;
using System;

public abstract class NetworkModelOwner : DatabaseModel
{	
	private Model.ActionCallBack CreateNetworkRecordCallBack = null;
	
	/// <summary>
	/// Sets model parameters and calls save on the Networkmodel object.
	/// Must be implemented in child classes
	/// </summary>
	public abstract void CreateNetworkRecord();

	/// <summary>
	/// Gets or sets the network record identifier.
	/// </summary>
	/// <value>
	/// The network record identifier.
	/// </value>
	public string NetworkRecordId
	{
		get { return ((string)this["network_record_id"]);}
		set { propertyHashtable["network_record_id"] = value;}
	}
	
	/// <summary>
	/// Gets a value indicating whether this model has a network record.
	/// </summary>
	/// <value>
	/// <c>true</c> if this model has network record; otherwise, <c>false</c>.
	/// </value>
    public bool HasNetworkRecord
    {
		get { return(this["network_record_created"] != null && this["network_record_created"].ToString().Equals("1"));}
    }
    	
    
	/// <summary>
	/// Calls CreateNetworkRecord with the NetworkModel_SaveCallBack callback if it is not
	/// already creating a Network Record
	/// </summary>
	/// <param name='callBack'>
	/// Call back to be called after the Netwokr Record save is complete.
	/// </param>
	public virtual void CreateNetworkRecord(Model.ActionCallBack callBack)
	{
		// A second call made while an upload is still running throws; a call for a model that is
		// already uploaded does nothing.
		if(CreateNetworkRecordCallBack == null && !HasNetworkRecord)
		{
			CreateNetworkRecordCallBack = callBack;
			CreateNetworkRecord();
		}
		else if(CreateNetworkRecordCallBack != null)
		{
			throw(new Exception("Model is already Creating a Network Record"));
		}
	}
	
	/// <summary>
	/// Callback function that is called upon the completion of game network record creation.
	/// </summary>
	/// <param name='success'>
	/// Indicates if the recrord was successfully created or not.
	/// </param>
	/// <param name='result'>
	/// Result of record creation (in this case, most likely a Networkgame Model.
	/// </param>
	protected virtual void NetworkModel_SaveCallBack(bool success, object result)
	{
		if(success && result is Model)
		{
			Model model = (Model)result;
			Debug.Log(model.GetType().Name + " saved id = " + model.Id);
			// The flag and the network id are stored before the local save, so the saved row
			// records the upload.
			this["network_record_created"] = "1";
			NetworkRecordId = model.Id;
			if(CreateNetworkRecordCallBack != null)
			{
				Save(CreateNetworkRecordCallBack);
			}
			else
			{
				Save();
			}
		}
		else if (CreateNetworkRecordCallBack != null)
		{
			CreateNetworkRecordCallBack(success, this);
		}
		// Cleared after every outcome so that another upload can be started.
		CreateNetworkRecordCallBack = null;
	}
}
