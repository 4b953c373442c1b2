using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using UnityEngine;

public class Model
{
	
	public Hashtable propertyHashtable = new Hashtable();
	
	protected string id;
	
	private bool forgetId = false;
	
	public Model()
	{}
	
	// An static string for the id field of this Model type
    protected static string ID = "id";
    
    public static string GetIdField()
    {
    	return(Model.ID);
    }
    
    
    public abstract class ModelThread : ThreadController.ThreadContainer
	{
		public IModelDriver driver = null;
		
		protected bool success = false;
		
		protected bool synchronousExecutionIsComplete = false;
		
		public ModelThread()
		{}
		
		override public bool NeedsCallBack
		{
			get
			{
				// An asynchronous call is due once its thread has finished, and a synchronous one
				// once thread_exec has returned; each is reported only once.
				return(!hasCalledBack && (driver.IsAsynchronous() && thread != null && !thread.IsAlive || !driver.IsAsynchronous() && synchronousExecutionIsComplete));
			}
		}
		
		public override void CompleteCallBack ()
		{
			base.CompleteCallBack ();
			synchronousExecutionIsComplete = false;
		}

		override public void execute()
		{
			if(driver.IsAsynchronous())
			{
				synchronousExecutionIsComplete = false;
				start = new ThreadStart(thread_exec);
				base.execute();
			}
			else
			{
				hasCalledBack = false;
				thread_exec();
				synchronousExecutionIsComplete = true;
			}
		}
		
		
		protected abstract void thread_exec ();
	}

    private class AllModelThread : ModelThread
    {
		public Type type = null;
		
		public object condition = null;
		
		public AllModelThread() : base() {}
		
		/// <summary>
		/// Loads the rows that match the condition and returns one model per row, reusing any
		/// instance already cached for the same type and id so each record has one shared object.
		/// </summary>
		override protected void thread_exec()
		{
			ArrayList modelList = new ArrayList();
			success = false;
			try
			{
				ArrayList source = null;
				ModelDriverStatus status = driver.All(type.Name, condition, out source);
				if(status == ModelDriverStatus.Error)
				{
					throw(new Exception("Nothing received from model driver"));
				}
				
				ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
				
				object[] parameters = new object[0];
				
				string idField = null;
				Type currentType = type;
				try
				{
					// cycle through the types starting with the receiving type and decending to Model to find the 
					// static GetIdField method to get the idField used in this Model to identify Model objects when
					// creating them from a datatabase query.
					do
					{
						// GetIdField is looked up from the concrete type down through Model, so a
						// subclass can supply its own id field.
						MethodInfo method = currentType.GetMethod ("GetIdField", BindingFlags.Static | BindingFlags.Public);
						
						// found it
						if(method != null && method.IsStatic)
						{
							// grab it
							idField = (string)(method.Invoke(null, parameters));
						}
						
						// move on to the base type
						currentType = currentType.BaseType;
					} while(idField == null && currentType != typeof(Model).BaseType); // keep going until found or we have passed the Model base type
				}
				catch
				{
					// something wrong happened setting the default id field
				}
				
				foreach (Hashtable source_item in source)
				{
					Model modelInstance = null;

					try
					{
						if(idField != null && source_item != null && source_item[idField] != null)
						{
							// generate a hash string to identify this model
							string hash = CreateUniqueHash(type, source_item[idField].ToString());
							
							if(Model.ModelHashtable[hash] != null)
							{
								// use the already created instance
								modelInstance = (Model)(Model.ModelHashtable[hash]);
							}
							else // no model in the Hashtable
							{
								// create a new model instance
								modelInstance = (Model)(constructor.Invoke(parameters));  
								// put it into the hashtable for later use
								Model.ModelHashtable[hash] = modelInstance;
							}
						}
						else // no idField for this model type or no id key in Hash
						{
							// create a new model instance
							modelInstance = (Model)(constructor.Invoke(parameters));  
						}

						// set attributes
						modelInstance.SetData(source_item);
					}
					catch
					{
						Util.Debug_Log ("An error occurred while creating or updating a model");
					}
					// A row that fails to build still adds an entry, which can be null, so the
					// list keeps one entry per row.
					modelList.Add(modelInstance);
				}
				success = true;
			}
			catch(Exception ex)
			{
				Util.Debug_Log ("An Error occurred while retireving models\n:" + ex.Message);
			}
			// success stays false on a driver error, but the callback still receives the partial
			// list.
			CallBackParameters = new object[2] {success, modelList};
		}
    }
    
    public delegate void ActionCallBack(bool success, object result);

    // use an instance of the driver (or another that matches the interface) to save the current instance
    private class SaveModelThread : ModelThread
    {
    	public Model model = null;
    	
    	public SaveModelThread() : base() {}
		
		override protected void thread_exec()
		{
			success = false;
			try
			{
				// A model with no id is inserted and any other is updated; SetData then copies the
				// id given back by the driver.
				if(model.Id == null)
				{
					ModelDriverStatus status = driver.Create (model.TableName, model.ForgetId, model.propertyHashtable);
					if(status != ModelDriverStatus.Error)
					{
						model.SetData (model.propertyHashtable);
					}
				}
				else
				{
					ModelDriverStatus status = driver.Update (model.TableName, model.Id, model.propertyHashtable);
					if(status == ModelDriverStatus.Modified)
					{
						model.SetData (model.propertyHashtable);
					}
				}
				
				if(model.Id != null)
				{
					string hash = CreateUniqueHash(model.GetType(), model.Id);
					// The first saved instance for a type and id stays cached; later ones do not
					// replace it.
					if(Model.ModelHashtable[hash] == null)
					{
						// add or overwrite the new model into the hashtable for later use
						Model.ModelHashtable[hash] = model;
					}
				}
				// An insert the driver refused leaves no id, and counts as a failure.
				success = model.Id != null;
			}
			catch(Exception ex)
			{
				Util.Debug_Log("Saving Model Failed:\n"+ex.Message + "\n" + ex.StackTrace);
			}
			CallBackParameters = new object[2] {success, model};
		}
    }
	protected static void All(Type type, object condition, IModelDriver driver, ActionCallBack callBack)
	{
		ThreadController controller = (ThreadController)ControllerManager.Singleton.GetController(typeof(ThreadController));
		AllModelThread allThread = (AllModelThread)(controller.GetThreadContainer(typeof(AllModelThread)));
		
		allThread.type = type;
		allThread.condition = condition;
		allThread.driver = driver;
		allThread.CallBack = callBack; 
		allThread.execute();
	}
	
	protected static void All(Type type, IModelDriver driver, ActionCallBack callBack)
	{
		All(type, null, driver, callBack); 
	}
	
	public virtual IModelDriver Driver
	{get {return(null);}}
	
	public virtual string IdField
	{get {return(Model.ID);}}

	public string Id
    {get{ return(id); }
    set{ id = value; }}
    
    public bool HasId
    {
    	get{ return(null != Id); }
    }

	public virtual object this[string key]
	{
		get
		{
			if(propertyHashtable == null)
			{
				propertyHashtable = new Hashtable();
			}
			if(propertyHashtable.ContainsKey(key))
			{
				return(propertyHashtable[key]);
			}
			return(null);
		}
		set
		{
			if(propertyHashtable == null)
			{
				propertyHashtable = new Hashtable();
			}
			propertyHashtable[key] = value;
		}
	}
	
	public virtual string TableName
	{get {return(GetType().Name);}}

	protected static void InternalActionCallBack(bool success, object result)
	{
		// NOP
	}
	
	public bool ForgetId
	{
		get { return(forgetId); }
	}

	/// <summary>
	/// With forget set, SetData stops copying data and ids, so the model keeps no id after saving.
	/// </summary>
	public void Save(bool forget)
	{
		forgetId = forget;
		Save(InternalActionCallBack);
	}

	public void Save()
	{
		Save(InternalActionCallBack);
	}
	
	public void Save(ActionCallBack callBack)
	{
		ThreadController controller = (ThreadController)ControllerManager.Singleton.GetController(typeof(ThreadController));
		SaveModelThread saveThread = (SaveModelThread)(controller.GetThreadContainer(typeof(SaveModelThread)));
		
		saveThread.model = this;
		saveThread.driver = Driver;
		saveThread.CallBack = callBack;
		saveThread.execute();
	}


	/// <summary>
	/// Sets the id only once, then merges the source keys into the properties and throws if there
	/// is still no id.
	/// </summary>
	public virtual void SetData(Hashtable source)
	{
		if(!forgetId)
		{
			if(id == null)
			{
				id = (string)(source[IdField]);
			}
			if(propertyHashtable == null)
			{
				propertyHashtable = new Hashtable();
			}
			if(propertyHashtable != source)
			{
				foreach (DictionaryEntry entry in source) 
				{
					propertyHashtable[entry.Key.ToString()] = entry.Value;
				}
			}
			
			if(id == null)
			{
				throw(new Exception("No id was provided from a database record - " + (string)(propertyHashtable[ID]) + " was provided "));
			}
		}
	}
	
	
	// Model Hashtable
	protected static Hashtable ModelHashtable
	{
		get
		{
			if(modelHashtable == null)
			{
				modelHashtable = new Hashtable();
			}
			return(modelHashtable);
		}
	}
	
	private static Hashtable modelHashtable;
	
	protected static string CreateUniqueHash(Type type, string id)
	{
		// The key is the type name joined to the id, for example "Song" and "12" give "Song12".
		return(type.Name+id);
	}
}
