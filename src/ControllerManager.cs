/*
 * Keeps one controller object per Type in a dictionary, creating each on first request through its
 * public parameterless constructor and calling IController.Startup on it. AsynchAddControllers
 * builds a batch through a ThreadController container; the finished container is queued by
 * controllersAddedCallBack, and the next Update registers its controllers and runs the caller's
 * callback. Each Update then calls Refresh on every registered IController, and OnApplicationQuit
 * calls Shutdown on them. The static Singleton is set in the constructor, so it points at the most
 * recently constructed instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;

public class ControllerManager:MonoBehaviour{
	/// <summary>
	/// Created on first use by AddController or GetController; AddController writes it, and Update
	/// and OnApplicationQuit iterate it, all under a lock on the dictionary itself.
	/// </summary>
	private Dictionary<Type, object> controllerDictionary;
	/// <summary>
	/// Finished startup containers waiting for the next Update to register them; null when none are
	/// pending.
	/// </summary>
	private ArrayList startupThreads;
	
	//*************************************

    private static ControllerManager singleton;

    //*************************************

    public ControllerManager(){
		// Set on construction rather than in Awake, so the AddComponent call that creates this
		// component makes Singleton usable at once.
		singleton = this;
	}

    //*************************************

    public static ControllerManager Singleton{
		get{
			return singleton;
		}
	}
    
    //*************************************

    #region Asynch Add Controllers
	
	public void AsynchAddControllers(Type[] types, ViewController.ResultCallBack callBack){
		// GetController creates and registers the ThreadController here if it does not exist yet.
		ThreadController threadController=(ThreadController)GetController(typeof(ThreadController));
        
		ControllerStartupThreadContainer threadContainer = (ControllerStartupThreadContainer)threadController.GetThreadContainer(typeof(ControllerStartupThreadContainer));
        	
		threadContainer.types=types;
        // startup_exec builds every requested controller and stores the container itself as the
        // callback result.
        threadContainer.start= new ThreadStart(threadContainer.startup_exec);
		threadContainer.ExternalCallBack = callBack;
		
        // The internal callback only queues the container; registration and the external callback
        // wait for Update.
        threadContainer.CallBack = new ThreadController.ResultCallBack(controllersAddedCallBack);
        threadContainer.execute();
	}
	
	private void controllersAddedCallBack(bool success, object result){
		// A failed or unexpected result is dropped, so its controllers are never registered and
		// the external callback never runs.
		if(success && result is ControllerStartupThreadContainer){
			if(startupThreads==null){
				startupThreads=new ArrayList();
			}
			
			startupThreads.Add(result);
		}
	}
	
	private class ControllerStartupThreadContainer:ThreadController.ThreadContainer{
		public IController[] controllers;
		public Type[] types;
		public ViewController.ResultCallBack ExternalCallBack;
		
		public ControllerStartupThreadContainer():base(){
		}
		
		public void startup_exec(){
			// controllers[i] always pairs with types[i]; a type without a public parameterless
			// constructor leaves a null slot, which Update skips.
			controllers= new IController[types.Length];
			
			int index=0;
			foreach(Type t in types){
				controllers[index]=(IController)ControllerManager.GetControllerInstance(t);
				index++;
			}
		
			// The two entries, true and this, are shaped to match the (success, result) parameters
			// of controllersAddedCallBack.
			CallBackParameters = new object[2];
			CallBackParameters[0]=true;
			CallBackParameters[1]=this;
		}
	}
	
	#endregion
    
    //*************************************

    public object AddController(Type type){
        // A null result is returned without registering it, so a later GetController for the same
        // type tries to build it again.
        object controller=GetControllerInstance(type);
		if (controller!=null){
            this.AddController(type, controller);
        }
		
        return controller;
    }
	
    //*************************************

	public object AddController(Type type, object controller){
		if(controllerDictionary==null){
			controllerDictionary=new Dictionary<Type, object>();
		}
		
		lock(controllerDictionary){
			Util.Debug_Log(type.Name);
				
			// The indexer assignment below replaces an existing entry instead of throwing as
			// Dictionary.Add would.
			string assertMessage = "The ControllerManager should not already be managing an instance of type:"+ type.Name;
			
			//this should really never happen
			Util.Assert(!controllerDictionary.ContainsKey(type), assertMessage);
			
		    controllerDictionary[type] = controller;
			return controller;
		}
	}
	
    //*************************************

	public object GetController(Type type){
		if(controllerDictionary==null){
			controllerDictionary=new Dictionary<Type, object>();
		}
		
		// Unknown types are built and registered on demand, so the result is null only when the
		// type has no public parameterless constructor.
		if(controllerDictionary.ContainsKey(type)){
			return controllerDictionary[type];
		}else{
			return AddController(type);
		}
	}
    
    public bool HasController(Type type){
        // Before any controller has been added or fetched the dictionary is still null.
        return controllerDictionary != null && controllerDictionary.ContainsKey(type);
    }

    //*************************************

    private void Start(){
	}
    
	// Refreshes all Controller objects
	public void Update(){
		// Pending batches are registered first, so their controllers get their first Refresh in
		// this same Update.
		if(startupThreads!=null){			
			
			foreach (object obj in startupThreads) {
				if(obj is ControllerStartupThreadContainer){
					ControllerStartupThreadContainer threadContainer = obj as ControllerStartupThreadContainer;
					
					for(int i=0; i<threadContainer.controllers.Length; i++){
						if(threadContainer.controllers[i]!=null){
							AddController(threadContainer.types[i], threadContainer.controllers[i]);
						}
					}
					
					if(threadContainer.ExternalCallBack!=null){
						threadContainer.ExternalCallBack();
					}
				}
			}
			
			// Cleared so each container is registered once; registering it again would hit the
			// duplicate-type assert.
			startupThreads=null;
		}
		
		if(controllerDictionary==null){
			return;
		}
		
		lock(controllerDictionary){
			foreach (KeyValuePair<Type, object> entry in controllerDictionary) {
				// Objects that are not IController are stored and returned but never refreshed or
				// shut down.
				if(entry.Value is IController){
				    
					(entry.Value as IController).Refresh();
				}
			}
		}
	}

    //*************************************

    // when the application is being shut down, shut down all managed controllers
    private void OnApplicationQuit(){
		if(controllerDictionary==null){
			return;
		}
		
		lock(controllerDictionary){
			foreach (KeyValuePair<Type, object> entry in controllerDictionary) {
				if(entry.Value is IController){
				    (entry.Value as IController).Shutdown();
				}
			}
		}
	}
    
    //*************************************

    private static object GetControllerInstance(Type type){
        // Type.EmptyTypes finds only a public parameterless instance constructor; any other type
        // yields a null controller.
        ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
		
		// construct the instance
		object controller=null;
		if(constructor!=null){
			object[] arguments = new object[]{};
			controller = constructor.Invoke(arguments);
		}
	
		if (controller is IController){
			// A failing Startup is only logged, and the instance is still returned and registered.
			try{
				 (controller as IController).Startup();				
			}catch(Exception ex){
                Util.Exception_Log(ex);
			}
		}
			
		return controller;
	}
    
    //*************************************

}
