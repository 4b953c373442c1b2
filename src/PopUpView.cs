/// <summary>
/// View whose background uses the menu skin's opaque window style.
/// </summary>
public class PopUpView : View {
	public override void UpdateStyles()
    {
		bgStyle = MenuGUIAssets.Singleton.menuSkin.FindStyle("GuiOpaqueWindow");
    }
}
