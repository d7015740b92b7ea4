/// <summary>
/// Runs the title screen. On show it picks the live or grayed continue button, starts the menu
/// music and caches the background and moon controls, which the per-frame update then scrolls and
/// pulses. Taps open sibling menus. Continuing goes through the fader, and its completion event is
/// handled in OnUIEvent, which may raise the rating prompt on mobile.
/// </summary>
public class MainMenu : UIControl
{
	const float backgroundSpeed = 0.02f;
	const float moonSpeed = 0.075f;
	const float moonPower = 0.25f;
	const int size = 128;
	const int depth = 32;
	
	public UnityEngine.AudioClip music;
	UIControl background;
	UIControl moon;
	
	UnityEngine.Texture3D volumeTexture;
	public UnityEngine.TextAsset volumeNoise;
	
	public UnityEngine.Texture2D maskTexture;
	
	public override void Show(bool show, bool attenuate = true)
	{
		base.Show(show, attenuate);
		if (show) 
		{			
			// Exactly one of the two continue buttons is visible, so a player who cannot continue
			// sees the grayed one instead of a live button.
			if (!Main.instance.CanContinueGame())
			{			
				GetControl("MAIN/continueGame").Show(false);
				GetControl("MAIN/continueGameGrayed").Show(true);
			}
			else 
			{
				GetControl("MAIN/continueGame").Show(true);
				GetControl("MAIN/continueGameGrayed").Show(false);
			}
			
			
			Main.instance.MusicSetMusic(music);
			
			// These are looked up only on show, and SceneObjectUpdate skips both animations while
			// they are still null.
			background = GetControl("background");
			moon = GetControl("moon");
		}
		UpdateText();
	}
		
	public override void UpdateText()
	{
		base.UpdateText();
		if (Main.instance.language == Main.Lang.RU)
		{
			GetControl("LOGO/RUS").Show(true, false);
			GetControl("LOGO/ENG").Show(false, false);
		}
		else 
		{
			GetControl("LOGO/RUS").Show(false, false);
			GetControl("LOGO/ENG").Show(true, false);
		}	
	}
	
	public override void SceneObjectUpdate() 
	{
		base.SceneObjectUpdate();
		if (null != background) {
			// The scroll period is 1/0.02 = 50 seconds, and the +25 starts it halfway through. At
			// time 0, (0+25)*0.02 = 0.5, so x = -0.5*0.5 = -0.25 times sprite width times scale x.
			float backOffset = (Main.instance.TimeSinceAppStart() + 25) * backgroundSpeed;
			// For non-negative times, truncating to int keeps only the fractional part, so the
			// offset wraps from 1 back to 0.
			backOffset -= (int)backOffset;
			UnityEngine.Vector3 oldLocalPosition = background.transform.localPosition;
			oldLocalPosition.x = -0.5f * backOffset * background.FindSpriteSize().x * background.transform.localScale.x;
			background.transform.localPosition = oldLocalPosition;
		}
		if (null != moon) {
			float pulse = Main.instance.TimeSinceAppStart() * moonSpeed;
			pulse -= (int)pulse;
			// Folds the 0..1 ramp into a triangle: 0.25 gives 1 - 0.25*2 = 0.5, 0.5 gives 1, and 0
			// gives 0. One cycle lasts 1/0.075, about 13.3 seconds.
			pulse = 1.0f - UnityEngine.Mathf.Abs(0.5f - pulse) * 2.0f;
			pulse = Utils.Delinearize(pulse);
			// Centers the curve on scale 1 with a swing of moonPower: a value of 0 gives 0.875 and
			// 1 gives 1.125.
			pulse = 1.0f + (pulse - 0.5f) * moonPower;
			UnityEngine.Vector3 scale = moon.transform.localScale;
			scale.x = pulse;
			scale.y = pulse;
			moon.transform.localScale = scale;
		}
	}
	
	public override bool OnUIEvent(string eventName)
	{
		switch (eventName) 
		{
		case "faderContinueGame":{
			Show(false, false);
			Main.instance.ContinueGame();
			if (Main.isMobile) 
			{
				// PlayerPrefs.GetInt returns 0 when the key is absent. RateUs stores 1 once the
				// player declines or goes to rate, and after that the prompt is no longer raised
				// here.
				int rate = UnityEngine.PlayerPrefs.GetInt("Rate");
				if (rate == 0) 
				{
					GetControl("../RateUs").Show(true, true);	
				}
				
			}
			return true;
			}				
		default:
			return false;
		}
	}
	
	public override bool OnTapHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{
		string name = reciever.name;
		switch (name) 
		{
			case "NewGame": {
				GetControl("MAIN").Show(false, false);
				// When StatesFindCurrentSceneName returns null the controls menu opens directly;
				// otherwise sureMenu asks for confirmation first.
				if (Main.instance.StatesFindCurrentSceneName() == null) 
				{
					GetControl("controlMenu").Show(true, true);
				} 
				else 
				{
					GetControl("sureMenu").Show(true, true);
				}
				return true;
			}				
			case "Settings": {
				GetControl("../SettingsMenu").Show();
				return true;
			}
			
			case "ContinueGame": {
				// Hands the fader the event name faderContinueGame, which OnUIEvent handles by
				// hiding this menu and resuming the game.
				GetControl("../fader").GetComponent<UIFader>().Set("loading".GetHashCode(), "faderContinueGame", true);
				return true;
			}
			
			case "Credits": {
				GetControl<Credits>("../CREDITS").Begin(true);
				return true;
			}
			
			case "QuitGame": {
				UnityEngine.Application.Quit();
				return true;
			}
			
			case "LoadGame": {
				GetControl<SaveLoadMenu>("../SaveLoadMenu").SetLoadMode();
				GetControl("../SaveLoadMenu").Show();
				return true;			
			}
		}
		return true;
	}
}
