/*
 * Shows the main menu and turns the pressed button index into one of three actions: a sub-menu
 * change, the exit dialog, or a menu manager state change. Indexes 0 to 2 open sub-menus, and each
 * sub-menu's back index returns to the main sub-menu. The remaining handled indexes, except 3 and
 * 6, switch the manager's state.
 */
using UnityEngine;

public class MainMenuViewController : ViewController
{
    public MainMenuScript mainMenuView;
    public MainMenuViewController() {
        
    }
    public override void Show () {
        mainMenuView = (MainMenuScript)AddCurrentView(typeof(MainMenuScript));
        mainMenuView.ButtonPressed = ButtonPressedCallBack;
        // Platform data availability is only passed on when the platform controller exists;
        // otherwise the view keeps its own value.
        if(PlatformController.HasSingleton && mainMenuView != null) {
            mainMenuView.PlatformDataAvailable = PlatformController.Singleton.PlatformDataAvailable;
        }
    }

    void ButtonPressedCallBack () {
        // Looked up in the scene on every press, even for cases that only change the sub-menu.
        MainMenuManager mainMenuManager = (MainMenuManager)FindObjectOfType(typeof(MainMenuManager));
        // Indexes follow the view's button order, and the case comments name each button. Index 6
        // does nothing, and any index outside 0 to 15 is ignored.
        switch(mainMenuView.ButtonPressedIndex) {
            case 0: //PLAY
                mainMenuView.CurrentSubMenu = MainMenuScript.SUB_MENU.PLAY;
                break;
            case 1: //RANK
                mainMenuView.CurrentSubMenu = MainMenuScript.SUB_MENU.RANK;
                break;
            case 2: //EXTRA
                mainMenuView.CurrentSubMenu = MainMenuScript.SUB_MENU.EXTRA;
                break;
            case 3: //EXIT
                MainMenuManager.ShowExitAppDialog();
                break;
            case 4: //QUICK PLAY
                mainMenuManager.SetState(MainMenuManager.MENU_STATE.QUICK_PLAY);
                break;
            case 5: //PLAY SONG
                mainMenuManager.SetState(MainMenuManager.MENU_STATE.MYSONGLIST);
                break;
            case 6:
                break;
            case 7: //BACK
                mainMenuView.CurrentSubMenu = MainMenuScript.SUB_MENU.MAIN_MENU;
                break;
            case 8: //MY PROFILE
                mainMenuManager.SetState(MainMenuManager.MENU_STATE.MYPROFILE);
                break;
            case 9: //MY STATS
                mainMenuManager.SetState(MainMenuManager.MENU_STATE.MYSTATS);
                break;
            case 10: //MY ACHIEVEMENTS
                mainMenuManager.SetState(MainMenuManager.MENU_STATE.MYACHIEVEMENTS);
                break;
            case 11: //BACK
                mainMenuView.CurrentSubMenu = MainMenuScript.SUB_MENU.MAIN_MENU;
                break;
            case 12: //OPTIONS
                mainMenuManager.SetState(MainMenuManager.MENU_STATE.OPTIONS);
                break;
            case 13: //HELP
                mainMenuManager.SetState(MainMenuManager.MENU_STATE.HELP);
                break;
            case 14: //CREDITS
                mainMenuManager.SetState(MainMenuManager.MENU_STATE.CREDITS);
                break;
            case 15: //BACK
                mainMenuView.CurrentSubMenu = MainMenuScript.SUB_MENU.MAIN_MENU;
                break;
        }
    }
    
}
