/// <summary>
/// Swallows taps on this control without acting on them.
/// </summary>
public class StartButton : UIControl
{
	
	public override bool OnTapHandler(UIControl reciever,string path, UnityEngine.Vector2 pointerPosition)
	{
		return true;
	}
}
