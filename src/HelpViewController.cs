/*
 * Shows the help screen, with a back button and localized title. The help XML is parsed into
 * category and section lists on the first Show, and later Shows reuse those lists. A parse failure
 * is logged and the view receives both lists emptied.
 */
using UnityEngine;
using System.Collections;

public class HelpViewController : ViewController
{
	public HelpView helpView;
	private ArrayList categoryList;
	private ArrayList categorySectionsList;
	
	public HelpViewController ()
	{
	}
	
	public override void Show ()
	{
		helpView = (HelpView)AddCurrentView(typeof(HelpView));
        helpView.BackButtonPressedCallBack = Back;
		helpView.title = StringAssets.GetString(StringAssets.STRING.HELP_TITLE);
		helpView.BackButtonLabel = StringAssets.GetString(StringAssets.STRING.BACK);
		
        // Parsing runs once per controller instance; the lists stay cached across Shows, including
        // empty ones after a failure.
        if (categoryList == null) {
            categoryList = new ArrayList();
            categorySectionsList = new ArrayList();
            
            try {
                HelpXMLParser.ParseHelpXML(StringAssets.HelpXMLString, categoryList, categorySectionsList);
            } catch {
                Debug.Log("Could not load help files");
                // A parse that stops part way leaves misaligned lists, so none of it is shown.
                categoryList.Clear();
                categorySectionsList.Clear();
            }
        }
        
        helpView.Categories = categoryList;
        helpView.Sections = categorySectionsList;
	}
}
