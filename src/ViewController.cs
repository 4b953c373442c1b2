/*
 * Base MonoBehaviour for menu screens: it collects the views on its game object and switches which
 * one is shown. CurrentView is static, so there is one current view across every ViewController;
 * assigning it hides the previous view and enables and shows the new one. Back hides this
 * controller's views and hands navigation to the scene's MainMenuManager.
 */
using UnityEngine;
using System.Collections;

public class ViewController : MonoBehaviour
{
	static private View currentView;
	
	private ArrayList viewList;
	public ArrayList ViewList {
		get{
			if (viewList == null)
			{
				viewList = new ArrayList();
			}
			return viewList;
		}
	}
	
    protected View AddSingleView(System.Type viewType)
    {
        View view = View.GetSingletonViewOfType(this.gameObject, viewType);
        
        // Adding the same view again leaves a single list entry, but each call still flags it for
        // layout and resets its back label.
        if( ViewList.IndexOf(view) == -1 ) {
            ViewList.Add(view);
        }
        view.NeedsLayout = true;

		view.BackButtonLabel = StringAssets.GetString(StringAssets.STRING.BACK);
		
		return view;   
    }

    protected View AddCurrentView(System.Type viewType)
    {
        View view = AddSingleView(viewType);
        CurrentView = view;
        return view;
    }
	
	
	public static View CurrentView
    {
		get 
        {
			return ViewController.currentView;
		}
		set
		{
			if (ViewController.currentView != null)
			{
				ViewController.currentView.Visible = false;
			}
			
            ViewController.currentView = value;

			if (ViewController.currentView != null)
			{
				ViewController.currentView.Enabled = true;
				ViewController.currentView.Visible = true;
			}
		}
	}	
	
	
	void Start()
	{
	}
	

	void Update()
	{
	}
	
	public void Hide()
    {
        foreach (View view in ViewList)
        {
			view.Visible = false;
        }
	}
	
	public virtual void Show()
    {
	}
	
	public virtual void SetMessage(object message)
	{
	}
	
	protected virtual void Back()
	{
		Hide();
		// A MainMenuManager must exist in the scene, or manager is null here.
		MainMenuManager manager = (MainMenuManager) FindObjectOfType (typeof(MainMenuManager));
		manager.BackPreState();
	}
	
	
	
	public delegate void ErrorCallBack(string message);
	public delegate void ResultCallBack();
	public delegate void SongResultCallBack(Song song);
}
