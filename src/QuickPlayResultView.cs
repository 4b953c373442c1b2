/*
 * Result screen showing only the shared GameResultView layout, with no leaderboard or level panel.
 */
using UnityEngine;

public class QuickPlayResultView : GameResultView
{
    public QuickPlayResultView()
    {
    }

    private void Awake()
    {
        windowWidth = 800;
        windowHeight = 600;
		
		AssignAssets();
    }

    public override void DrawContents()
    {
        DrawResult(2, false);
    }
}
