/// <summary>
/// Map variant that shows or hides locations 31, 35 and 38 by their unlock variables on each show,
/// and can blink one location button. setFlicker stores a hash, the next Show starts the flicker
/// coroutine for it, and the coroutine clears the hash when it is done.
/// </summary>
public class Map2 : Map 
{
	int locName;
	protected override void SetLocations()
	{
	}
	
	public void setFlicker(int name)
	{
		locName = name;
	}
	
	public void flicker(int loc)
	{
		StartCoroutine(flickerEnumerator(loc, 300));
	}
	
	System.Collections.IEnumerator flickerEnumerator(int loc, int waitTime)
	{
		int i = 0;
		// With waitTime 300 the loop runs while i < 3, giving three on/off blinks of 0.5 seconds
		// each, 1.5 seconds in total.
		while (i < (waitTime * 0.01f))
		{
			string controlName = string.Empty;
			// Only these five hashes are matched; any other value leaves controlName empty for the
			// lookup below.
			if ("LOC27".GetHashCode() == loc)
			{
				controlName = "LOC27";
			}
			if ("LOC31".GetHashCode() == loc)
			{
				controlName = "LOC31";
			}
			if ("LOC33".GetHashCode() == loc)
			{
				controlName = "LOC33";
			}
			if ("LOC35".GetHashCode() == loc)
			{
				controlName = "LOC35";
			}
			if ("LOC38".GetHashCode() == loc)
			{
				controlName = "LOC38";
			}
			yield return new UnityEngine.WaitForSeconds(0.25f);
			GetControl<UISpeedButton>(controlName).SetOn();
			yield return new UnityEngine.WaitForSeconds(0.25f);
			GetControl<UISpeedButton>(controlName).SetOff();
			i++;
		}
		
		// Clearing the pending hash stops later Show calls from blinking again.
		locName = 0;
	}

	public override void Show(bool show, bool attenuate = true)
	{
		base.Show(show, true);
		if (show)
		{
			if (Main.instance.VariablesFind("UNLOCK_LOC31".GetHashCode()))
			{
				GetControl("LOC31").Show(true, true);
			}
			else 
			{
				GetControl("LOC31").Show(false, true);
			}
			if (Main.instance.VariablesFind("UNLOCK_LOC35".GetHashCode()))
			{
				GetControl("LOC35").Show(true, true);
			}
			else 
			{
				GetControl("LOC35").Show(false, true);
			}
			if (Main.instance.VariablesFind("UNLOCK_LOC38".GetHashCode()))
			{
				GetControl("LOC38").Show(true, true);
			}
			else 
			{
				GetControl("LOC38").Show(false, true);
			}
		}
		// This check sits outside the show branch, so hiding the map also starts a pending
		// flicker.
		if (locName != 0)
		{
			flicker(locName);
		}
	}
}
