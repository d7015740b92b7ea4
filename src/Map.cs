/// <summary>
/// Base class for location maps. It builds one clickable button per matching sprite, turns a tapped
/// location into a faded scene load, and keeps UI focus in step with hover and touch.
/// SceneObjectInitialize clears the generated children, lets a subclass add its own through
/// SetLocations, then styles every button child. A tap stores the button's label and starts the
/// fader, and the mapLoadScene event then loads that location.
/// </summary>
public class Map : UIControl
{
	public UnityEngine.Sprite[] sprites;
	public UnityEngine.Material highlightMaterial;
	
	int numLocations = 0;
	
	string locationToLoad;
	
	/// <summary>
	/// Dropping all children also resets the counter, so the next AddLocation names its button
	/// item0 again.
	/// </summary>
	void RemoveLocations()
	{
		SetNumChildren(0);
		numLocations = 0;
	}
	
	protected void AddLocation(string name){
		
		// If several sprites are named EMPTY, the last one wins. Without one, no buttons are added
		// at all.
		UnityEngine.Sprite empty = null;
		if (sprites != null) {
			foreach (UnityEngine.Sprite sprite in sprites)
			{
				if ("EMPTY" == sprite.name) 
				{
					empty = sprite;
				}
			}
		}

		if (null != empty)
		{
			if (sprites != null) {
				foreach (UnityEngine.Sprite sprite in sprites)
				{
					if (!Utils.CompareN(sprite.name, name)) {
						continue;
					}
					
					// Frame 0 is the blank sprite and frame 1 is the location art.
					UnityEngine.Sprite[] frames = new UnityEngine.Sprite[2];
					
					frames[0] = empty;
					frames[1] = sprite;
					
					// Growing the child count by one makes the new child reachable as item plus
					// the old count, for example item0 on the first call.
					SetNumChildren(numLocations + 1);
					UISpeedButton control = GetControl<UISpeedButton>("item" + numLocations);
					++numLocations;
					control.AssignSprites(frames, null, 1);
					control.PlayAnimation("ON".GetHashCode());
					// Unity defers Destroy to the end of the frame, but the new collider is added
					// right away. It is added while the ON frame shows, so its outline is built
					// from the location sprite before the button is switched OFF.
					if (null != control.GetComponent<UnityEngine.PolygonCollider2D>()) {
						UnityEngine.Object.Destroy(control.GetComponent<UnityEngine.PolygonCollider2D>());
					}
					control.gameObject.AddComponent<UnityEngine.PolygonCollider2D>();
					
					control.PlayAnimation("OFF".GetHashCode());
					
					// OnTapHandler checks for the Location prefix, and LoadLocation later receives
					// the full label with the prefix included.
					control.label = "Location" + name;
					
					if (Main.isMobile)
					{
						control.GetComponent<UnityEngine.SpriteRenderer>().material = highlightMaterial;
					}
				}
			}
		} 
	}
	
	protected virtual void SetLocations()
	{
	}
	
	public override void SceneObjectInitialize()
	{
		base.SceneObjectInitialize();	
		RemoveLocations();
		SetLocations();
		if (!Main.isMobile) {
			var control = GetControl("Close");
			control.Show(false, false);
		}
		for (var i = 0; i < transform.childCount; ++i) {
			var button = transform.GetChild(i).gameObject.GetComponent<UISpeedButton>();
			if (null != button) 
			{	
				// The CLOSE control keeps its own material and animation.
				if (GetControl("CLOSE") == button) continue;
				if (highlightMaterial != null) {
					button.GetComponent<UnityEngine.Renderer>().material = highlightMaterial;
				}
				if (Main.isMobile) {
					button.PlayAnimation("ON".GetHashCode());
					button.enableSpeed = false;
					button.speedColor = UnityEngine.Color.red;
				}
			}
		}
	}

	public override bool OnUIEvent(string eventName)
	{
		switch (eventName) 
		{
		case "mapLoadScene":{
				Show(false, false);
				// locationToLoad is cleared in every case, so a repeated mapLoadScene event
				// without a new tap loads nothing.
				if (locationToLoad != null) 
				{
					Main.instance.LoadLocation(locationToLoad);
				}
				locationToLoad = null;
				return true;
			}				
		default:
			return false;
		}
	}

	public override bool OnTapHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{
		if (Utils.CompareN(reciever.label, "Location")) {
			locationToLoad = reciever.label;
			GetControl("../fader").GetComponent<UIFader>().Set("loading".GetHashCode(), "mapLoadScene", true);
			return true;
		}
		if (GetControl("CLOSE") == reciever)
		{
			Show(false, true);
			return true;
		}
		// Taps on any other child are still reported as handled.
		return true;
	}
	
	public override bool OnRightMouseDownHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{
		Show(false, false);
		return true;
	}
	
	public override bool OnMouseEnterHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{
		// Hover and touch-begin both focus the receiver by name, and touch-end replaces the focus,
		// so focus follows the pointer on desktop and mobile alike.
		Main.ui.SetFocusedObject(reciever.name, null);
		return true;
	}
	
	public override bool OnTapBeginHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{
		Main.ui.SetFocusedObject(reciever.name, null);
		return true;
	}
	
	public override bool OnTapEndHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{
		Main.ui.SetFocusedObject(string.Empty, null);
		return true;
	}
}
