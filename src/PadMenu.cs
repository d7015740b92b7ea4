/// <summary>
/// Settings sub-panel whose only handled tap, Back, reopens SettingsMenu and hides this panel
/// without fading. Other taps are consumed.
/// </summary>
public class PadMenu : UIControl 
{
	public override void SceneObjectInitialize()
	{
		base.SceneObjectInitialize();
	}
	
	public override void Show(bool show, bool attenuate = true)
	{
		base.Show(show, attenuate);
	}
	
	public override bool OnTapHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{
		switch (reciever.name) 
		{
			case "Back": {
				GetControl("../SettingsMenu").Show(true, false);
				Show(false, false);
				return true;
				}
		}
		return true;
	}
}
