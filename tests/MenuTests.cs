/*
 * Drives the game's menus through GameTest's helpers. Each test starts the player with a fresh
 * save folder, taps controls by their path, runs simulated frames and checks what is shown, drawn,
 * played or written to disk. Music picks the menu music source, SliderEnd turns a settings slider
 * into a screen point just inside one of its ends, and SavedGame plays to the first location and
 * quits, which leaves an auto slot behind. Tests that change shared state (language.txt under
 * streamingAssetsPath, Display.displays) restore it in a finally block so that later tests start
 * as usual.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Takes the first AudioSource on Main's object as the music, so these checks depend on the
	/// order in which that object's sources were added.
	/// </summary>
	static AudioSource Music()
	{
		return Main.instance.gameObject.GetComponents<AudioSource>()[0];
	}

	/// <summary>
	/// Runs the renderer's world bounds through the main camera and returns a point at the height
	/// of the slider's centre. The ±1 keeps the point one pixel inside the chosen end rather than
	/// on its edge. For example, a slider spanning screen x 100 to 300 gives x 101 for the left end
	/// and 299 for the right.
	/// </summary>
	static Vector2 SliderEnd(string slider, bool left)
	{
		Bounds bounds = Control("SettingsMenu/" + slider).GetComponent<Renderer>().bounds;
		Vector3 end = Camera.main.WorldToScreenPoint(left ? bounds.min : bounds.max);
		return new Vector2(end.x + (left ? 1f : -1f), Camera.main.WorldToScreenPoint(bounds.center).y);
	}

	/// <summary>
	/// Plays to the first location and quits it from the settings, which writes the auto slot.
	/// </summary>
	void SavedGame()
	{
		Play("Classic");
		Host.Key("Settings");
		Tap("ui/SettingsMenu/QuitGame");
	}

	[Fact]
	public void FirstStartShowsTheMainMenuWithContinueGrayedInTheLanguageOfTheFile()
	{
		// The file lives under streamingAssetsPath, not the temporary folder, so Dispose does not
		// clean it up. The finally block writes EN back so that a failing assertion does not leave
		// later tests starting in Russian.
		string file = Path.Combine(Application.streamingAssetsPath, "language.txt");
		File.WriteAllText(file, "RU\n");
		try
		{
			Start();
			Assert.Equal(Main.Lang.RU, Main.instance.language);
			Assert.True(Drawn("Новая игра"));
		}
		finally
		{
			File.WriteAllText(file, "EN\n");
		}
		// A second start, now in English and with no save, shows only the grayed Continue, and
		// tapping it must not bring up the fader.
		Start();
		Assert.True(Shown("MainMenu"));
		Assert.False(Shown("MainMenu/MAIN/continueGame"));
		Assert.True(Shown("MainMenu/MAIN/continueGameGrayed"));
		Assert.Equal(Main.Lang.EN, Main.instance.language);
		Assert.True(Shown("MainMenu/LOGO/ENG"));
		Assert.True(Drawn("New Game"));
		Assert.True(Music().isPlaying);
		Tap("ui/MainMenu/MAIN/continueGameGrayed");
		Assert.False(Shown("fader"));
	}

	[Fact]
	public void InterfaceChoiceSavesItStopsTheMusicAndTheVideoStartsTheNewGame()
	{
		Start();
		// With no save there is nothing to overwrite, so New Game goes straight to the interface
		// choice without the sure menu.
		Tap("ui/MainMenu/MAIN/NewGame");
		Assert.False(Shown("MainMenu/sureMenu"));
		Tap("ui/MainMenu/controlMenu/Easy");
		Assert.True(Shown("videoPanel"));
		Assert.False(Shown("MainMenu"));
		Assert.Null(Music().clip);
		// Easy is stored as interfaceType 0 in settings.xml and is read back as
		// UIInterfaceType.kiddy.
		Assert.Contains("<interfaceType>0</interfaceType>", File.ReadAllText(Path.Combine(folder, "settings.xml")));
		// Tapping the video panel leaves the video and lands in Location00.
		Tap("ui/videoPanel");
		Assert.Equal("Location00", Host.Location());
		Assert.Equal(UIInterfaceType.kiddy, Main.instance.SettingsGetInterface());
	}

	[Fact]
	public void WithASaveNewGameAsksFirstAndContinueLoadsThroughTheFader()
	{
		SavedGame();
		// After quitting no location is loaded, which Host reports as "-".
		Assert.Equal("-", Host.Location());
		Assert.True(Shown("MainMenu/MAIN/continueGame"));
		Tap("ui/MainMenu/MAIN/NewGame");
		Assert.True(Shown("MainMenu/sureMenu"));
		Tap("ui/MainMenu/sureMenu/No");
		Assert.True(Shown("MainMenu/MAIN"));
		Tap("ui/MainMenu/MAIN/ContinueGame");
		Assert.True(Shown("fader"));
		Assert.True(Drawn("Loading..."));
		Host.Frames(1.5f);
		Assert.Equal("Location00", Host.Location());
		Assert.False(Shown("MainMenu"));
	}

	[Fact]
	public void SettingsChangeAtOnceAndAreReadAtTheNextStart()
	{
		Start();
		Tap("ui/MainMenu/MAIN/Settings");
		Assert.False(Shown("SettingsMenu/ContinueGame"));
		// A tap one pixel inside the left end puts the volume near zero; the 0.05 bound allows for
		// that pixel.
		Host.TapAt(SliderEnd("VolumeSlider", true));
		Assert.True(Main.instance.SettingsGetVolume() < 0.05f);
		Assert.True(GameObject.Find("audio").GetComponent<AudioSource>().volume < 0.05f);
		Host.TapAt(SliderEnd("MusicVolumeSlider", true));
		Assert.True(Music().volume < 0.05f);
		// This is a drag: the pointer is held down for one frame at the left end, moved to the
		// right end, then lifted. The music volume is then expected to be about 0.4, compared to
		// one decimal place.
		Input.SetAxis("Mouse0", 1f);
		Player.Frame(Host.FrameTime);
		Host.Move(SliderEnd("MusicVolumeSlider", false));
		Input.SetAxis("Mouse0", 0f);
		Host.Frames(0.1f);
		Assert.Equal(0.4f, Music().volume, 1);
		// The Language button switches to Russian, and both the drawn label and the RUS logo have
		// to follow at once.
		Tap("ui/SettingsMenu/Language");
		Assert.Equal(Main.Lang.RU, Main.instance.language);
		Assert.True(Drawn("Субтитры"));
		Assert.True(Shown("MainMenu/LOGO/RUS"));
		Tap("ui/SettingsMenu/SubtitlesBack");
		// Subtitles are checked through the hash of the control's current animation name, which
		// must be that of "off".
		Assert.Equal("off".GetHashCode(), Control("SettingsMenu/Subtitles").GetCurrentAnimation());
		Tap("ui/SettingsMenu/InterfaceBack");
		Assert.Equal(UIInterfaceType.oldschool, Main.instance.SettingsGetInterface());
		Tap("ui/SettingsMenu/QuitGame");
		Assert.False(Shown("SettingsMenu"));

		// A new start with the same folder must read back every setting changed above.
		Start();
		Assert.Equal(Main.Lang.RU, Main.instance.language);
		Assert.False(Main.instance.SettingsGetSubtitles());
		Assert.Equal(UIInterfaceType.oldschool, Main.instance.SettingsGetInterface());
		Assert.True(Main.instance.SettingsGetVolume() < 0.05f);
	}

	[Fact]
	public void DisplayButtonCyclesTheMonitorsAndNotesAChange()
	{
		// Two monitors give the Display button something to cycle through. The finally block puts
		// back a single 1920x1080 display for the other tests.
		Display.displays = new Display[] { new Display(1920, 1080), new Display(1280, 1024) };
		try
		{
			Start();
			Tap("ui/MainMenu/MAIN/Settings");
			Tap("ui/SettingsMenu/Display");
			// The first tap moves to display 2, stores its 1024 height in PlayerPrefs and shows
			// the description; the second tap wraps back to display 1 and hides it.
			Assert.Equal("2", Control("SettingsMenu/NumDisplay").GetComponent<UITextButton>().text);
			Assert.True(Shown("SettingsMenu/DisplayDescription"));
			Assert.Equal(1024, PlayerPrefs.GetInt("Screenmanager Resolution Height"));
			Tap("ui/SettingsMenu/Display");
			Assert.Equal("1", Control("SettingsMenu/NumDisplay").GetComponent<UITextButton>().text);
			Assert.False(Shown("SettingsMenu/DisplayDescription"));
			Tap("ui/SettingsMenu/Pad");
			Assert.True(Shown("PadMenu"));
			Tap("ui/PadMenu/Back");
			Assert.True(Shown("SettingsMenu"));
		}
		finally
		{
			Display.displays = new Display[] { new Display(1920, 1080) };
		}
	}

	[Fact]
	public void SlotsShowTheirTimeStampsAndLoadingOneReplacesTheAutoSlot()
	{
		SavedGame();
		Tap("ui/MainMenu/MAIN/LoadGame");
		Assert.True(Shown("SaveLoadMenu/LoadText"));
		// Slot 0 is the auto slot, labelled with StatesLoadTimeStamp(0). Slot 1 is empty, and
		// tapping it in load mode must not start loading.
		string auto = Control("SaveLoadMenu/TimeStamp0").GetComponent<UITextButton>().text;
		Assert.StartsWith("1. " + Main.instance.StatesLoadTimeStamp(0) + "\n(auto save)", auto);
		Assert.Equal("2. Empty", Control("SaveLoadMenu/TimeStamp1").GetComponent<UITextButton>().text);
		Tap("ui/SaveLoadMenu/Slot1");
		Assert.False(Shown("fader"));
		Tap("ui/SaveLoadMenu/Back");
		Tap("ui/SettingsMenu/QuitGame");
		Tap("ui/MainMenu/MAIN/ContinueGame");
		Host.Frames(1.5f);
		Host.Key("Settings");
		Tap("ui/SettingsMenu/SaveGame");
		// While saving, a tap on slot 0 leaves the menu open. Slot 2 writes statesC.xml and
		// shot2.png and closes the menu.
		Tap("ui/SaveLoadMenu/Slot0");
		Assert.True(Shown("SaveLoadMenu"));
		Tap("ui/SaveLoadMenu/Slot2");
		Assert.False(Shown("SaveLoadMenu"));
		Assert.True(File.Exists(Path.Combine(folder, "statesC.xml")));
		Assert.True(File.Exists(Path.Combine(folder, "shot2.png")));

		// A variable set after saving must be gone once slot 2 is loaded, and states.xml must then
		// match statesC.xml byte for byte.
		Run("set LOADED_LATER");
		Host.Key("Settings");
		Tap("ui/SettingsMenu/LoadGame");
		Tap("ui/SaveLoadMenu/Slot2");
		Host.Frames(1.5f);
		Assert.Equal("Location00", Host.Location());
		Assert.False(Main.instance.VariablesFind("LOADED_LATER".GetHashCode()));
		Assert.Equal(File.ReadAllText(Path.Combine(folder, "statesC.xml")), File.ReadAllText(Path.Combine(folder, "states.xml")));
	}

	[Fact]
	public void SignInButtonsFollowTheSignInState()
	{
		Start();
		Tap("ui/MainMenu/MAIN/Settings");
		// The first tap leaves the game unauthorised and swaps in the GooglePlayIn button. The
		// second tap authorises it and brings up the achievements button.
		Assert.True(Shown("SettingsMenu/GooglePlayInActiv"));
		Tap("ui/SettingsMenu/GooglePlayInActiv");
		Assert.False(Main.instance.isAuthorization());
		Assert.True(Shown("SettingsMenu/GooglePlayIn"));
		Assert.False(Shown("SettingsMenu/GooglePlayAchActiv"));
		Tap("ui/SettingsMenu/GooglePlayIn");
		Assert.True(Main.instance.isAuthorization());
		Assert.True(Shown("SettingsMenu/GooglePlayAchActiv"));
	}

	[Fact]
	public void CreditsFromTheMenuSkipTheQuitScreenAndATapSkipsAScreen()
	{
		Start();
		Tap("ui/MainMenu/MAIN/Credits");
		// From the menu, the credits open at screen2 without screen1. A tap moves on to screen3,
		// whose content rises over time, and about three seconds later the credits close and their
		// sound stops.
		Assert.True(Shown("CREDITS/screen2"));
		Assert.False(Shown("CREDITS/screen1"));
		Assert.True(Shown("CREDITS/screen2/ENG"));
		Assert.True(Control("CREDITS").GetComponent<AudioSource>().isPlaying);
		Tap("ui/CREDITS/screen2/ENG");
		Assert.True(Shown("CREDITS/screen3"));
		float start = Control("CREDITS/screen3/content").transform.localPosition.y;
		Host.Frames(1f);
		Assert.True(Control("CREDITS/screen3/content").transform.localPosition.y > start);
		Host.Frames(2f);
		Assert.False(Shown("CREDITS"));
		Assert.False(Control("CREDITS").GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void IntroGoesToTheMainMenuAfterFourSecondsAndRateUsKeepsItsAnswer()
	{
		Start();
		// The intro is still up at three seconds and gone by four and a half, which brackets the
		// four-second switch to the main menu.
		Main.ui.ShowIntroMenu();
		Host.Frames(3f);
		Assert.True(Shown("IntroMenu"));
		Host.Frames(1.5f);
		Assert.False(Shown("IntroMenu"));
		Assert.True(Shown("MainMenu"));

		// Later stores Rate 0 and NoThanks stores Rate 1 in PlayerPrefs. The dialog is shown again
		// by hand before each answer.
		Control("RateUs").Show(true, false);
		Tap("ui/RateUs/Later");
		Assert.Equal(0, PlayerPrefs.GetInt("Rate"));
		Control("RateUs").Show(true, false);
		Tap("ui/RateUs/NoThanks");
		Assert.Equal(1, PlayerPrefs.GetInt("Rate"));
		Assert.False(Shown("RateUs"));
	}

	[Fact]
	public void BackdropScrollsMoonPulsesAndQuitEndsThePlayer()
	{
		Start();
		// The backdrop and the moon are only checked for changing over two seconds, not for moving
		// by any given amount.
		float x = Control("MainMenu/background").transform.localPosition.x;
		float scale = Control("MainMenu/moon").transform.localScale.x;
		Host.Frames(2f);
		Assert.NotEqual(x, Control("MainMenu/background").transform.localPosition.x);
		Assert.NotEqual(scale, Control("MainMenu/moon").transform.localScale.x);
		Tap("ui/MainMenu/MAIN/QuitGame");
		// QuitGame only sets Player.QuitRequested, so the test process keeps running.
		Assert.True(Player.QuitRequested);
	}
}
