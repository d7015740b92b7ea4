/// <summary>
/// Settings panel. It mirrors Main's stored settings onto its buttons and sliders, writes changes
/// back on taps and drags, and saves settings when hidden. It also cycles the target monitor on
/// desktop, switches the social sign-in controls, and opens the save, load and pad panels after
/// hiding itself. UpdateControls redraws control state from Main, and each toggle calls it after
/// changing a setting.
/// </summary>
public class SettingsMenu : UIControl
{
	/// <summary>
	/// Monitor index read from PlayerPrefs at initialization. The Display handler compares each new
	/// pick against it.
	/// </summary>
	private int numSystemMonitor;
	
	public override void SceneObjectInitialize()
	{
		base.SceneObjectInitialize();
		
		if (!Main.isMobile) 
		{
			// GetInt yields 0 when no monitor has been stored. The label adds 1, so the first
			// display reads 1.
			numSystemMonitor = UnityEngine.PlayerPrefs.GetInt("UnitySelectMonitor");
			
			GetControl<UITextButton>("NumDisplay").SetText((numSystemMonitor + 1).ToString());
		}
		else 
		{
			GetControl("../SettingsMenu/Display").Show(false);
			GetControl("../SettingsMenu/NumDisplay").Show(false);
			GetControl("../SettingsMenu/DisplayDescription").Show(false);
		}
		// Starts with every social control hidden except GooglePlay. UpdateControls later shows
		// the pair that matches the sign-in state.
		GetControl("../SettingsMenu/GooglePlay").Show(false);
		GetControl("../SettingsMenu/GooglePlayInActiv").Show(false);
		GetControl("../SettingsMenu/GooglePlayAchActiv").Show(false);
		GetControl("../SettingsMenu/GooglePlayIn").Show(false);
		GetControl("../SettingsMenu/GooglePlayAch").Show(false);
		GetControl("../SettingsMenu/GameCenter").Show(false);
		GetControl("../SettingsMenu/GameCenterBtn").Show(false);
		GetControl("../SettingsMenu/GooglePlay").Show(true);

		if (Main.instance.isAuthorization()) 
		{
			GetControl("../SettingsMenu/GooglePlayIn").Show(false);
			GetControl("../SettingsMenu/GooglePlayAch").Show(false);
			
		} else {
			GetControl("../SettingsMenu/GooglePlayInActiv").Show(false);
			GetControl("../SettingsMenu/GooglePlayAchActiv").Show(false);
		}
		
	}
	
	public override void Show(bool show, bool attenuate = true)
	{
		base.Show(show, attenuate);
		
		// GameObject.Find only returns active objects, so Continue is offered only when no active
		// MainMenu object exists.
		UnityEngine.GameObject menu = UnityEngine.GameObject.Find("MainMenu");
		if (null != menu) 
		{
			GetControl("ContinueGame").Show(false);
		} else {
			GetControl("ContinueGame").Show(true);
		}
		
		// Visible is read after base.Show, so it reflects the new state: opening refreshes the
		// controls and closing persists the settings.
		if (Visible) {
			UpdateControls();
		} else {
			Main.instance.SettingsSave();
		}
	}
	
	public void UpdateControls()
	{
		if (Main.instance.SettingsGetSubtitles()) 
		{
			GetControl<UISpeedButton>("Subtitles").PlayAnimation("on".GetHashCode());
		} 
		else 
		{
			GetControl<UISpeedButton>("Subtitles").PlayAnimation("off".GetHashCode());
		}
		
		if (Main.instance.SettingsGetLanguage() == Main.Lang.EN) 
		{
			GetControl<UISpeedButton>("Language").PlayAnimation("off".GetHashCode());
		} 
		else 
		{
			GetControl<UISpeedButton>("Language").PlayAnimation("on".GetHashCode());
		}
		
		// Any interface type other than classic shows the simple animation.
		if (Main.instance.SettingsGetInterface() == UIInterfaceType.classic) 
		{
			GetControl<UISpeedButton>("Interface").PlayAnimation("classic".GetHashCode());
		} 
		else 
		{
			GetControl<UISpeedButton>("Interface").PlayAnimation("simple".GetHashCode());
		}
		
		GetControl("volumeSlider").GetComponent<UISlider>().SetValue(Main.instance.SettingsGetVolume());
		GetControl("musicVolumeSlider").GetComponent<UISlider>().SetValue(Main.instance.SettingsGetMusicVolume()); 
		
		// All four sign-in controls are shown, then one pair is hidden. Signed in leaves the Activ
		// pair; signed out leaves GooglePlayIn and GooglePlayAch.
		GetControl("../SettingsMenu/GooglePlayInActiv").Show(true);
		GetControl("../SettingsMenu/GooglePlayAchActiv").Show(true);
		GetControl("../SettingsMenu/GooglePlayIn").Show(true);
		GetControl("../SettingsMenu/GooglePlayAch").Show(true);
		if (Main.instance.isAuthorization()) 
		{
			GetControl("../SettingsMenu/GooglePlayIn").Show(false);
			GetControl("../SettingsMenu/GooglePlayAch").Show(false);
			
		} else {
			GetControl("../SettingsMenu/GooglePlayInActiv").Show(false);
			GetControl("../SettingsMenu/GooglePlayAchActiv").Show(false);
		}
	}
	
	public override bool OnDragHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{			
		// Drags match on path while taps below match on receiver name, so each slider updates the
		// volume either way.
		if ("VolumeSlider" == path) 
		{
			float value = reciever.GetComponent<UISlider>().GetValue();
			Main.instance.SettingsSetVolume(value);
			return true;
		}
		if ("MusicVolumeSlider" == path) 
		{
			float value = reciever.GetComponent<UISlider>().GetValue();
			Main.instance.SettingsSetMusicVolume(value);
			return true;
		}
		
		return true;
	}
	
	public override bool OnTapHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{			
		string name =  reciever.name;
		switch (name) 
		{
			case "GameCenterBtn": {
				UIControl control = GetControl("../SettingsMenu/GameCenterBtn");
				
				var animator = control.GetComponent<UnityEngine.Animator>(); 
				animator.Play("Down");
				Main.instance.AchievementsUI();
				return true;
				}	
			
			case "GooglePlayInActiv": {
				
				Main.instance.LogOutSocial();
				GetControl("../SettingsMenu/GooglePlayInActiv").Show(false);
				GetControl("../SettingsMenu/GooglePlayAchActiv").Show(false);
				GetControl("../SettingsMenu/GooglePlayIn").Show(true);
				GetControl("../SettingsMenu/GooglePlayAch").Show(true);
				return true;
				}	
				
			case "GooglePlayAchActiv": {
				
				Main.instance.AchievementsUI();
				return true;	
				}
				
			case "GooglePlayIn": {
				
				// The controls switch to the signed-in pair right after this call, without reading
				// isAuthorization.
				Main.instance.Authorization();
				GetControl("../SettingsMenu/GooglePlayInActiv").Show(true);
				GetControl("../SettingsMenu/GooglePlayAchActiv").Show(true);
				GetControl("../SettingsMenu/GooglePlayIn").Show(false);
				GetControl("../SettingsMenu/GooglePlayAch").Show(false);
				return true;	
				}
			
			case "Language": {
				// Only EN and RU alternate; any language other than EN moves to EN.
				if (Main.instance.SettingsGetLanguage() == Main.Lang.EN) 
				{
					Main.instance.SettingsSetLanguage(Main.Lang.RU);
				} else {
					Main.instance.SettingsSetLanguage(Main.Lang.EN);
				}
				UpdateControls();
				return true;
				}
				
			case "SubtitlesBack": {
					Main.instance.SettingsSetSubtitles(!Main.instance.SettingsGetSubtitles());
					UpdateControls();
					return true;
				}
				
			case "InterfaceBack": {
					// classic moves to kiddy, and every other type moves to oldschool.
					if (Main.instance.SettingsGetInterface() == UIInterfaceType.classic)
					{
						Main.instance.SettingsSetInterface(UIInterfaceType.kiddy);
					}
					else 
					{
						Main.instance.SettingsSetInterface (UIInterfaceType.oldschool);
					}
					UpdateControls();
					return true;
				}
			
			case "ContinueGame": {
				Show(false);
				return true;
				}
		
			case "Display": {
				
				int count = UnityEngine.Display.displays.Length;
				
				// With a single display there is nothing to cycle, so the prefs are left alone.
				if (count <= 1) 
				{
					return true;
				}
				
				int unityMon = UnityEngine.PlayerPrefs.GetInt ("UnitySelectMonitor");	//получили из префа индекс монитора
				
				// Wraps around: with three displays, a stored 2 becomes 3, which is not below 3,
				// so it resets to 0.
				unityMon = unityMon + 1;
				if (unityMon >= count) 
				{
					unityMon = 0;
				}				
								
				UnityEngine.PlayerPrefs.SetInt("UnitySelectMonitor", unityMon);	//записали в префы след монитор

				// The stored resolution is set to the chosen display's native size.
				UnityEngine.PlayerPrefs.SetInt("Screenmanager Resolution Height", UnityEngine.Display.displays[unityMon].systemHeight);
				UnityEngine.PlayerPrefs.SetInt("Screenmanager Resolution Width", UnityEngine.Display.displays[unityMon].systemWidth);
				
				GetControl<UITextButton>("NumDisplay").SetText((unityMon + 1).ToString());
				
				// DisplayDescription is shown whenever the chosen monitor differs from the one
				// read at initialization.
				if (unityMon == numSystemMonitor) 
				{
					GetControl("../SettingsMenu/DisplayDescription").Show(false);
				} 
				else 
				{
					GetControl("../SettingsMenu/DisplayDescription").Show();
				}

				return true;
				}
				
			case "QuitGame": {
				// Writes slot 0, the automatic slot that SaveLoadMenu lists first and refuses to
				// overwrite itself, then returns to the main menu.
				Main.instance.UnloadGame();
				Main.instance.StatesSave(0);
				Show(false);
				GetControl("../MainMenu").Show(true);
				return true;
				}			
			
			case "VolumeSlider": {
				
				float value = reciever.GetComponent<UISlider>().GetValue();
				Main.instance.SettingsSetVolume(value);
				return true;
				}
				
			case "MusicVolumeSlider": {
				float value = reciever.GetComponent<UISlider>().GetValue();
				Main.instance.SettingsSetMusicVolume(value);
				return true;
				}
			
			case "SaveGame": {
				Show(false);
				// Hides itself before opening the save panel in save mode; LoadGame below does the
				// same in load mode.
				GetControl<SaveLoadMenu>("../SaveLoadMenu").SetSaveMode();
				GetControl("../SaveLoadMenu").Show();
				return true;
				}
			
			case "LoadGame": {
				Show(false);
				GetControl<SaveLoadMenu>("../SaveLoadMenu").SetLoadMode();
				GetControl("../SaveLoadMenu").Show();
				return true;			
				}	
			
			case "Pad": {
				
				GetControl("../PadMenu").Show(true, false);
				Show(false, false);
				return true;			
				}
		}
		return true;
	}
}
