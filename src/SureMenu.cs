/// <summary>
/// Confirmation before a new game. No returns to the main buttons without fading, and Yes fades out
/// and opens the controls menu.
/// </summary>
public class SureMenu : UIControl
{
	
	public override void Show(bool show, bool attenuate = true)
	{
		base.Show(show, attenuate);
	}
	
	public override bool OnTapHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{
		switch (reciever.name) 
		{
			case "No": {
				Show(false, false);
				GetControl("../MAIN").Show(true, false);
				return true;
			}
			case "Yes": {
				Show(false, true);
				GetControl("../controlMenu").Show(true, true);
				return true;
			}
		}
		return true;
	}
}
