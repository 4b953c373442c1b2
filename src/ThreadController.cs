/*
 * Runs delegates on background threads and delivers their completion on the thread that calls
 * Refresh. RunOnThread takes a free GenericThreadContainer from the registered ThreadController,
 * loads it and starts its thread. When the thread ends, the next Refresh runs the container's
 * callback and marks it free for reuse. Startup must run before any container is requested, and
 * containers made since the last Refresh join the reusable set at the next Refresh.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Threading;


public class ThreadController : IController
{
	private ArrayList containers;
	
	private ArrayList newContainers;
	
	// Constructor.
	public ThreadController()
	{
		
	}
	
	public class ThreadContainer
	{
		public enum CALLBACK_PARAM {
			CB_SUCCESS = 0,
			CB_OBJECT = 1,
			NUM_PARAMS = 2
		}
		
		/// <summary>
		/// A container goes from running (thread alive) to awaiting its callback (thread ended,
		/// hasCalledBack false) to free (hasCalledBack true). A new container is neither free nor
		/// awaiting until execute runs, because hasCalledBack starts false and thread starts null.
		/// </summary>
		public bool hasCalledBack;
		public ThreadStart start;
		public System.Threading.Thread thread;
		
		public Delegate CallBack;
		public object[] CallBackParameters;

		
		public ThreadContainer()
		{
		}
		
		public virtual void CompleteCallBack()
		{
			// Clear Thread
			thread = null;
			// An exception thrown by the callback is logged, not rethrown. The finally block
			// clears the callback and its parameters, so nothing carries over to the container's
			// next use.
			try
			{
				// Execute the Function
				if (CallBack != null && CallBackParameters != null)
				{
					CallBack.DynamicInvoke(CallBackParameters);
				}
				else
				{
					Util.Always_Log("No Callback Was Invoked");
				}
			}
			catch (Exception exception)
			{
				//Display Error
				string message = System.String.Format("EXCEPTION IN THREAD CALLBACK:\n{0}\n{1}", exception.Message, exception.StackTrace);
				Util.Always_Log(message);
			}
			finally
			{
				//Clear CallBack
				CallBack = null;
				CallBackParameters = null;
			}
			

			//Set This container as finished
			hasCalledBack = true;
		}
		
		//Is Free to run other commands
		public bool IsFree
		{
			get
			{
				return (thread == null || !thread.IsAlive) && hasCalledBack;
			}
		}
		
		
		public virtual bool NeedsCallBack
		{
			get
			{
				return (!hasCalledBack && thread != null && !thread.IsAlive);
			}
		}
		
		public virtual void execute()
		{
			// A container whose thread reference is still set is not restarted; CompleteCallBack
			// clears that reference.
			if (thread == null)
			{
				if (start != null)
				{
					this.hasCalledBack = false;
					thread = new System.Threading.Thread(start);
					thread.Start();
				}
			}
		}
		
		public void Cancel()
		{
			// Once the aborted thread has ended, it counts as finished, so the next Refresh still
			// runs its callback.
			if (thread != null && thread.IsAlive)
			{
				thread.Abort();
			}
		}
	}
	
	public ThreadContainer GetThreadContainer(Type type)
	{
		ThreadContainer result;
		
		// Only containers that Refresh has already moved into containers are reused, and
		// IsInstanceOfType lets a subclass satisfy the request.
		foreach(ThreadContainer container in containers) 
		{
			if (container.IsFree && type.IsInstanceOfType(container))
			{
				// Return an Unused ThreadContainer
				return container;
			}
		}
		
		//No unused free Thread Container, Create a new one
		System.Reflection.ConstructorInfo constructor = type.GetConstructor(System.Type.EmptyTypes);
		object[] args = {};
		result = (ThreadContainer) constructor.Invoke(args);
		
		newContainers.Add(result);
		return result;
	}
	
    class GenericThreadContainer : ThreadContainer
    {
		private Delegate startDelegate;
		private object[] startParameters;
		
		public GenericThreadContainer()
		{
		}

		
		public void Initialize(Delegate StartDelegate, Delegate CallbackDelegate, object[] StartParameters)
		{
			startDelegate = StartDelegate;
			this.CallBack =	CallbackDelegate;
			startParameters = StartParameters;

			start = new ThreadStart(thread_exec);
		}
		
		private void thread_exec()
		{
			// The empty array lets CompleteCallBack call the parameterless callback. It is set
			// before the start delegate runs, so the callback still fires even if the delegate
			// throws.
			this.CallBackParameters = new object[0];
			try
			{
				startDelegate.DynamicInvoke(startParameters);
			}
			catch(Exception exception)
			{
				// DynamicInvoke wraps what the delegate threw, so the inner exception is logged.
				Util.Always_Log((exception.InnerException ?? exception).Message);
			}
        }
	}

	public delegate void GenericStart();	
    public delegate void GenericCallback();
	public delegate void ResultCallBack(bool success, object result);

	
	public static ThreadController.ThreadContainer RunOnThread(Delegate StartDelegate)
	{
        //execute the functions on the thread
        return ThreadController.RunOnThread(StartDelegate, null, new System.Object[]{});
    }
	
	
	public static ThreadController.ThreadContainer RunOnThread(Delegate StartDelegate, Delegate CallbackDelegate)
	{
		//Check that the StartDelegate has no parameters
		Util.Assert(StartDelegate.Method.GetParameters().Length == 0, "the parameter count for the start delegate should be zero");
		
        return ThreadController.RunOnThread(StartDelegate, CallbackDelegate, new System.Object[]{});
    }
    

	public static ThreadController.ThreadContainer RunOnThread(Delegate StartDelegate, Delegate CallbackDelegate, object[] StartParameters)
	{
		//Check that the Callback has no parameters
		Util.Assert( CallbackDelegate == null || CallbackDelegate.Method.GetParameters().Length == 0, "the callback should be null, or the parameter count for the callback delegate should be zero");
		
		//Check that the Start Params and Start Delegate are equal in size
		Util.Assert(StartDelegate.Method.GetParameters().Length == StartParameters.Length, "the parameter count for the start delegate and the parameter array should be equal");

		// Get ThreadController
		ThreadController threadController = (ThreadController)ControllerManager.Singleton.GetController(typeof(ThreadController));
		
		ThreadController.GenericThreadContainer container = (ThreadController.GenericThreadContainer) threadController.GetThreadContainer(typeof(ThreadController.GenericThreadContainer));
	
		// Creat thread
		container.Initialize(StartDelegate, CallbackDelegate, StartParameters);
		// Initialize has already replaced the delegates and parameters left from any earlier use,
		// so this starts a clean run.
		container.execute();
	
		// Return Container
		return container;
    }

	
	public void Startup()
	{
		containers = new ArrayList();
		newContainers = new ArrayList();
	}
	
	
	public void Refresh()
	{
		//Add New Contianers to the set of containers
		while (newContainers.Count > 0) 
		{
			//Append Containers
			containers.Add(newContainers[0]);
			// New containers are moved before the callback pass, so one created and finished since
			// the last Refresh still gets its callback now.
			newContainers.RemoveAt(0);
		}
	
		// Callbacks run here on the calling thread, one after another in list order.
		lock (containers) {
			
			foreach(ThreadContainer container in containers) 
			{
				if (container.NeedsCallBack)
				{
					container.CompleteCallBack();
				}
			}
		}	
	}
	
	public void Shutdown()
	{
		lock (containers) {
			//Kill all threads during Shutdown
			foreach(ThreadContainer container in containers) 
			{
				// Threads are aborted without running their callbacks.
				if (container.thread != null && container.thread.IsAlive)
				{
					container.thread.Abort();
				}
			}
		}	
	}
}
