/// <summary>
/// Shared six-slot save and load screen. Show labels each slot with its stored time stamp, and a
/// tap on SlotN saves or loads slot N, depending on the mode set beforehand through SetSaveMode or
/// SetLoadMode. Loading goes through the fader, and the faderLoadGame event closes the menus and
/// performs the load.
/// </summary>
public class SaveLoadMenu : UIControl
{
	int slotToLoad;
	
	/// <summary>
	/// Starts in save mode. Callers set the mode before Show, as SettingsMenu and MainMenu do.
	/// </summary>
	bool saveMode = true;
	
	public override void Show(bool show, bool attenuate = true)
	{
		base.Show(show, attenuate);
		
		if (show)
		{
			for (var i = 0; i < 6; ++i) 
			{

				string name = Main.instance.StatesLoadTimeStamp(i);
				if (string.IsNullOrEmpty(name)) 
				{
					if (Main.instance.language == Main.Lang.RU)
						{
							name = "Пусто";
						} 
						else 
						{
							name = "Empty";
						}				
				}
				
				// Slot 0 holds the automatic save and gets a translated suffix on a second line.
				// The displayed numbering is one-based, so slot 0 reads as 1.
				if(i==0)
				{
					name = name + "\n" + Main.strings.TranslateString("SaveLoadMenuAuto");
				}
				
				name = (i+1) + ". " + name;
				GetControl<UITextButton>("TimeStamp" + i).SetText(name);
			}
		}
		
	}
	
	void SetSaveOrLoadMode(bool saveMode)
	{
		this.saveMode = saveMode;
		
		if (saveMode) {
			GetControl("LoadText").Show(false, false);
			GetControl("SaveText").Show(true);
		} else {
			GetControl("SaveText").Show(false, false);
			GetControl("LoadText").Show(true);
		}
	}
	
	public void SetSaveMode()
	{
		SetSaveOrLoadMode(true);
	}
	
	public void SetLoadMode()
	{
		SetSaveOrLoadMode(false);
	}
	
	void Save(int slot)
	{
		// The automatic slot cannot be written from this menu.
		if (slot == 0)
		{
			return;
		}
		if (null != Main.instance) 
		{
			// The three calls short-circuit in order; if any one fails, both menus stay open.
			if (Main.instance.StatesCanStoreOrSave() && Main.instance.StatesExportScene()&& Main.instance.StatesSave(slot)) 
			{
				GetControl("../SettingsMenu").Show(false, false);
				Show(false);
			}
		}
	}
	
	void Load(int slot)
	{
		if (null != Main.instance && Main.instance.StatesCanLoad(slot)){
			slotToLoad = slot;
			GetControl("../fader").GetComponent<UIFader>().Set("loading".GetHashCode(), "faderLoadGame", true);
		}
	}
	
	public override bool OnUIEvent(string eventName)
	{
		switch (eventName) 
		{
			case "faderLoadGame":
			{
				Show(false, false);
				GetControl("../MainMenu").Show(false, false);
				GetControl("../SettingsMenu").Show(false, false);
				Main.instance.LoadGame(slotToLoad);
				Main.instance.ReplaceAutoWithNewSlot(slotToLoad);
				return true;
			}
			default:
				return false;
		}
	}
	
	public override bool OnTapHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition)
	{
		if ("Back" == reciever.name)
		{
			Show(false, true);
			GetControl("../SettingsMenu").Show();
			return true;
		}		
		if (Utils.CompareN(path, "Slot"))
		{
			int slot;
			// A path like Slot3 parses to 3, and a suffix that is not a number is ignored.
			if (int.TryParse(path.Substring("Slot".Length), out slot))
			{
				if (saveMode) 
				{
					Save(slot);
				} 
				else 
				{
					Load(slot);
				}
			}
		}
		
		return true;
	}
}
