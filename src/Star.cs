/// <summary>
/// Radial action menu. Hovering over or touching a child control plays the animation named after
/// it, and tapping a child maps its name to an Action for Main.ui.UseStar. Any tap closes the menu.
/// Show locks UI focus while the menu is open. When the menu was opened through ShowStar with turn
/// set, the hide fade also rotates it by up to 45 degrees.
/// </summary>
public class Star : UIControl
{
	bool turn;
	
	public void ShowStar(bool show, bool turn)
	{
		this.turn = turn;
		Show(show);
	}
	
	public override void Attenuate(float attenuation)
	{
		base.Attenuate(attenuation);
		var newRot = new UnityEngine.Quaternion();
		// While shown, or when turn is off, rotation stays at zero. During a turning hide the
		// angle is (1 - a*a) * -45: a = 1 gives 0, a = 0.5 gives -33.75 and a = 0 gives -45.
		if (!turn || Visible) 
		{
			newRot.eulerAngles = new UnityEngine.Vector3(0, 0, 0);
		} 
		else 
		{
			newRot.eulerAngles = new UnityEngine.Vector3(0, 0, (1.0f - attenuation * attenuation) * -45);
		}
		gameObject.transform.rotation = newRot;
	}
	
	public override bool OnMouseEnterHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{
		if (this == reciever) 
		{
			PlayAnimation("base".GetHashCode());
		}
		if (HaveChild(reciever)) 
		{	
			PlayAnimation(reciever.name.GetHashCode());
		}
		return true;
	}
	
	public override bool OnMouseLeaveHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{
		PlayAnimation("base".GetHashCode());
		return true;
	}
	
	/// <summary>
	/// Returning false leaves right clicks unhandled here.
	/// </summary>
	public override bool OnRightMouseDownHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{
		return false;
	}
	
	public override bool OnTapBeginHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{
		if (Main.isMobile) 
		{
			if (this == reciever) 
			{
				PlayAnimation("base".GetHashCode());
			}
			if (HaveChild(reciever)) 
			{	
				PlayAnimation(reciever.name.GetHashCode());
			}
			return true;
		}
		// On desktop, touch-begin is left unhandled, and the hover handlers play the animations
		// instead.
		return false;
	}
	
	public override bool OnTapEndHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{
		if (Main.isMobile) 
		{
			PlayAnimation("base".GetHashCode());
		}
		return true;
	}
	
	
	
	public override bool OnTapHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{		
		if (HaveChild(reciever)) 
		{
			switch (reciever.name) 
			{
				case "case": {
					Main.ui.UseStar(Action.toVich);
					break;
				}
				case "watch": {
					Main.ui.UseStar(Action.toWatch);
					break;
				}
				case "move": {
					Main.ui.UseStar(Action.toWalk);
					break;
				}
				case "use": {
					Main.ui.UseStar(Action.toUse);
					break;
				}
				case "take": {
					Main.ui.UseStar(Action.toTake);
					break;
				}
				case "speak": {
					Main.ui.UseStar(Action.toSpeak);
					break;
				}						
			}
		}
		Show(false);
		return true;
	}
	
	public override void Show(bool show, bool attenuate = true)
	{

		// Focus is locked while the menu is shown and released on hide, before the base fade
		// starts.
		Main.ui.LockFocusedObject(show);
		base.Show(show, attenuate);
		PlayAnimation("base".GetHashCode());
	}
}
