/// <summary>
/// Rating prompt raised by MainMenu on mobile. NoThanks and ImReadyNow set the Rate preference to 1
/// so the prompt is not offered again, while Later and Close only hide it.
/// </summary>
public class RateUs : UIControl
{
	
	public override void Show(bool show, bool attenuate = true)
	{
		base.Show(show, attenuate);
	}
	
	public override bool OnTapHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{
		switch (reciever.name) 
		{
			case "NoThanks": {
				UnityEngine.PlayerPrefs.SetInt("Rate", 1);
				Show(false, true);
				return true;
			}
			case "Later": {
				Show(false, true);
				return true;
			}
			case "ImReadyNow": {
				UnityEngine.PlayerPrefs.SetInt("Rate", 1);
				UnityEngine.Application.OpenURL("market://details?id=com.example.adventuregame");
				Show(false, true);
				return true;
			}
			case "Close": {
				Show(false, true);
				return true;
			}
		}
		return true;
	}
}
