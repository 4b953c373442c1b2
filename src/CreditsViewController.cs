/*
 * Runs the credits screen. Show adds the credits view and fills in its title, its back-button
 * label and its list of credit entries. It then connects the back button to the inherited Back
 * handler and starts the view's animation. The credit list is a flat array in which each entry's
 * type, not its nesting, marks it as a section heading, a role title or a name. SetStrings runs
 * before StartAnimation, so the view already holds its content when the animation starts.
 */
using UnityEngine;

/// <summary>
/// Derives from ViewController. AddCurrentView and the Back handler used below are not declared in
/// this class, so they come from that base.
/// </summary>
public class CreditsViewController : ViewController {

	/// <summary>
	/// Show assigns this field and SetStrings reads it, so SetStrings relies on Show having run
	/// first. Calling it any earlier would dereference null.
	/// </summary>
	private CreditsView creditsView;
	
    /// <summary>
    /// Each call rebuilds the view's text, its credit list and its back handler. Nothing this
    /// controller held from an earlier showing is reused.
    /// </summary>
    public override void Show(){
        // AddCurrentView is passed the CreditsView type and its result is cast back explicitly.
        // Anything that is not a CreditsView makes the cast throw InvalidCastException.
        creditsView = (CreditsView)AddCurrentView(typeof(CreditsView));
        // Fills the view before the back handler is attached and before the animation starts.
        // Nothing can react to the button or animate over an empty view.
        SetStrings();
        // The back button runs the inherited Back method through a View.ActionCallBack delegate.
        // Plain assignment replaces any handler already set on this view rather than adding
        // another.
        creditsView.BackButtonPressedCallBack = new View.ActionCallBack(Back);
		// Started last, once the content and the back handler are in place.
		creditsView.StartAnimation();
    }

     /// <summary>
     /// Only the screen title and the back label come from StringAssets. The credit entries below
     /// are fixed strings in code, so they stay the same whatever StringAssets returns.
     /// </summary>
     private void SetStrings(){
        // Looked up each time the screen is shown, so the current StringAssets text is used on
        // every showing.
        creditsView.title = StringAssets.GetString(StringAssets.STRING.CREDITS_TITLE);
        creditsView.BackButtonLabel = StringAssets.GetString(StringAssets.STRING.BACK);
        
        // The list is flat, and order carries the structure. A GROUP entry opens a section and a
        // TITLE entry names a role inside it. Each PERSON entry belongs to the nearest TITLE above
        // it, or directly to the GROUP when no TITLE comes between, as in the last two sections.
        // The source indentation only mirrors this for the reader; the array itself carries just
        // each entry's text, type and position. The same name may appear in several sections,
        // because every entry is independent. The length in brackets must equal the number of
        // initializer entries or the compiler rejects the array, so it changes with every added or
        // removed line.
        creditsView.nodes = new CreditsView.CreditContentNode[67]{
													new CreditsView.CreditContentNode("Game Team", CreditsView.CreditContentNodeType.GROUP),
                                                		new CreditsView.CreditContentNode("Executive Producer", CreditsView.CreditContentNodeType.TITLE),
                                                    	new CreditsView.CreditContentNode("Alex Rivera", CreditsView.CreditContentNodeType.PERSON),
                                                    	new CreditsView.CreditContentNode("Sam Porter", CreditsView.CreditContentNodeType.PERSON),
                                                	new CreditsView.CreditContentNode("Associate Producer", CreditsView.CreditContentNodeType.TITLE),
                                                    	new CreditsView.CreditContentNode("Nico Vale", CreditsView.CreditContentNodeType.PERSON),
                                                	new CreditsView.CreditContentNode("Game Design", CreditsView.CreditContentNodeType.TITLE),
                                                    	new CreditsView.CreditContentNode("Robin Hale", CreditsView.CreditContentNodeType.PERSON),
                                                    	new CreditsView.CreditContentNode("Nico Vale", CreditsView.CreditContentNodeType.PERSON),
                                                    	new CreditsView.CreditContentNode("Dana Frost", CreditsView.CreditContentNodeType.PERSON),
                                            	    new CreditsView.CreditContentNode("Music Analysis Guru", CreditsView.CreditContentNodeType.TITLE),
                                                    	new CreditsView.CreditContentNode("Terry Lang", CreditsView.CreditContentNodeType.PERSON),
													new CreditsView.CreditContentNode("Programming", CreditsView.CreditContentNodeType.TITLE),
                                                    	new CreditsView.CreditContentNode("Morgan Reed", CreditsView.CreditContentNodeType.PERSON),
                                                    	new CreditsView.CreditContentNode("Terry Lang", CreditsView.CreditContentNodeType.PERSON),
                                                    	new CreditsView.CreditContentNode("Casey Brook", CreditsView.CreditContentNodeType.PERSON),
                                                    	new CreditsView.CreditContentNode("Jamie Stone", CreditsView.CreditContentNodeType.PERSON),
                                                    	new CreditsView.CreditContentNode("Pat Quill", CreditsView.CreditContentNodeType.PERSON),
                                                	new CreditsView.CreditContentNode("Additional Programming", CreditsView.CreditContentNodeType.TITLE),
                                                    	new CreditsView.CreditContentNode("Drew Marsh", CreditsView.CreditContentNodeType.PERSON),
                                                	new CreditsView.CreditContentNode("Art", CreditsView.CreditContentNodeType.TITLE),
                                                    	new CreditsView.CreditContentNode("Lee Carver", CreditsView.CreditContentNodeType.PERSON),
                                                    	new CreditsView.CreditContentNode("Noel Ashby", CreditsView.CreditContentNodeType.PERSON),
                                                	new CreditsView.CreditContentNode("Additional Art", CreditsView.CreditContentNodeType.TITLE),
                                                    	new CreditsView.CreditContentNode("Avery Dunn", CreditsView.CreditContentNodeType.PERSON),
                                                    	new CreditsView.CreditContentNode("Rene Fairbanks", CreditsView.CreditContentNodeType.PERSON),
                                                	new CreditsView.CreditContentNode("Content", CreditsView.CreditContentNodeType.TITLE),
                                                    	new CreditsView.CreditContentNode("Quinn Holloway", CreditsView.CreditContentNodeType.PERSON),
                                                new CreditsView.CreditContentNode("Executive Team", CreditsView.CreditContentNodeType.GROUP),
                                                    new CreditsView.CreditContentNode("CEO", CreditsView.CreditContentNodeType.TITLE),
                                                        new CreditsView.CreditContentNode("Jordan Pike", CreditsView.CreditContentNodeType.PERSON),
                                                    new CreditsView.CreditContentNode("COO", CreditsView.CreditContentNodeType.TITLE),
                                                        new CreditsView.CreditContentNode("Sam Porter", CreditsView.CreditContentNodeType.PERSON),
                                                    new CreditsView.CreditContentNode("CTO", CreditsView.CreditContentNodeType.TITLE),
                                                        new CreditsView.CreditContentNode("Blake Winter", CreditsView.CreditContentNodeType.PERSON),
                                                    new CreditsView.CreditContentNode("VP of Engineering", CreditsView.CreditContentNodeType.TITLE),
                                                        new CreditsView.CreditContentNode("Morgan Reed", CreditsView.CreditContentNodeType.PERSON),
                                                    new CreditsView.CreditContentNode("Creative Director", CreditsView.CreditContentNodeType.TITLE),
                                                        new CreditsView.CreditContentNode("Alex Rivera", CreditsView.CreditContentNodeType.PERSON),
                                                    new CreditsView.CreditContentNode("General Counsel", CreditsView.CreditContentNodeType.TITLE),
                                                        new CreditsView.CreditContentNode("Reese K. Thornton", CreditsView.CreditContentNodeType.PERSON),
                                                    new CreditsView.CreditContentNode("Executive Vice President of Administration", CreditsView.CreditContentNodeType.TITLE),
                                                        new CreditsView.CreditContentNode("Sidney Crane", CreditsView.CreditContentNodeType.PERSON),
                                                new CreditsView.CreditContentNode("Publishing Team", CreditsView.CreditContentNodeType.GROUP),
                                                    new CreditsView.CreditContentNode("Marketing", CreditsView.CreditContentNodeType.TITLE),
                                                        new CreditsView.CreditContentNode("Harper Lowell", CreditsView.CreditContentNodeType.PERSON),
                                                    new CreditsView.CreditContentNode("Director, Sales Operations", CreditsView.CreditContentNodeType.TITLE),
                                                        new CreditsView.CreditContentNode("Elliot Barrow", CreditsView.CreditContentNodeType.PERSON),
                                                new CreditsView.CreditContentNode("QA", CreditsView.CreditContentNodeType.GROUP),
                                                    new CreditsView.CreditContentNode("Director of Quality Assurance", CreditsView.CreditContentNodeType.TITLE),
                                                        new CreditsView.CreditContentNode("Toby Kendall", CreditsView.CreditContentNodeType.PERSON),
                                                    new CreditsView.CreditContentNode("QA Leads", CreditsView.CreditContentNodeType.TITLE),
                                                        new CreditsView.CreditContentNode("Ari Wexford", CreditsView.CreditContentNodeType.PERSON),
                                                        new CreditsView.CreditContentNode("Logan Birch", CreditsView.CreditContentNodeType.PERSON),
                                                    new CreditsView.CreditContentNode("QA", CreditsView.CreditContentNodeType.TITLE),
                                                        new CreditsView.CreditContentNode("Rowan Pratt", CreditsView.CreditContentNodeType.PERSON),
                                                        new CreditsView.CreditContentNode("Emery Cole", CreditsView.CreditContentNodeType.PERSON),
                                                        new CreditsView.CreditContentNode("Kai Merritt", CreditsView.CreditContentNodeType.PERSON),
                                                        new CreditsView.CreditContentNode("Logan Birch", CreditsView.CreditContentNodeType.PERSON),
                                                        new CreditsView.CreditContentNode("Sky Ormond", CreditsView.CreditContentNodeType.PERSON),
                                                new CreditsView.CreditContentNode("Special Mention", CreditsView.CreditContentNodeType.GROUP),
                                                    new CreditsView.CreditContentNode("Dana Frost", CreditsView.CreditContentNodeType.PERSON),
                                                    new CreditsView.CreditContentNode("Avery Dunn", CreditsView.CreditContentNodeType.PERSON),
                                                    new CreditsView.CreditContentNode("Jesse Alder", CreditsView.CreditContentNodeType.PERSON),
                                                new CreditsView.CreditContentNode("Original Game Concept Group", CreditsView.CreditContentNodeType.GROUP),
                                                    new CreditsView.CreditContentNode("Jordan Pike", CreditsView.CreditContentNodeType.PERSON),
                                                    new CreditsView.CreditContentNode("Sam Porter", CreditsView.CreditContentNodeType.PERSON)
                                                };
    }
}
