/*
 * Checks touch input: every test passes true as the second argument to Start or Play, then drives
 * the game with Tap, Touch and Host calls and reads the result through Shown, Drawn, At and
 * Control. Host.Frames advances the game by the given seconds, so menu changes and walks have
 * finished before each assertion.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MobileTests : GameTest
{
	[Fact]
	public void TheStartButtonAtTheTopRightOpensTheStarOrTheInventory()
	{
		Play("Classic", true);
		// The button must sit in the top-right corner, with both screen coordinates beyond 1200
		// and 640.
		Assert.True(At("ui/StartButton").x > 1200 && At("ui/StartButton").y > 640);
		Tap("ui/StartButton");
		Assert.True(Shown("Star"));
		// Play is called again in the same test, so the same button is checked in Easy mode, where
		// it opens the inventory panel "Case" and not the star.
		Play("Easy", true);
		Tap("ui/StartButton");
		Assert.True(Shown("Case"));
		Assert.False(Shown("Star"));
	}

	[Fact]
	public void ATapFiresOnReleaseAndOnlyOverTheControlItBeganOn()
	{
		Start(true);
		// Touch with true presses and with false releases: while the finger is down the menu stays
		// on MAIN, and only the release opens the control menu.
		Touch(At("ui/MainMenu/MAIN/NewGame"), true);
		Assert.True(Shown("MainMenu/MAIN"));
		Touch(At("ui/MainMenu/MAIN/NewGame"), false);
		Host.Frames(0.5f);
		Assert.True(Shown("MainMenu/controlMenu"));
		// The finger goes down on Classic and is released over Easy, so neither fires: the control
		// menu stays and no video panel appears.
		Touch(At("ui/MainMenu/controlMenu/Classic"), true);
		Touch(At("ui/MainMenu/controlMenu/Easy"), true);
		Touch(At("ui/MainMenu/controlMenu/Easy"), false);
		Host.Frames(0.5f);
		Assert.True(Shown("MainMenu/controlMenu"));
		Assert.False(Shown("videoPanel"));
	}

	[Fact]
	public void ADragNamesWhatIsUnderTheFingerAndDoesNotWalkWhereItPassedAnObject()
	{
		Play("Easy", true);
		Vector3 petka = GameObject.Find("Location00/petka").transform.position;
		Vector2 ground = new Vector2(640, 200);
		// A drag from the ground over the picture names the picture, and the release back on the
		// ground leaves the petka object where it was; a plain tap at the same point then moves
		// it.
		Touch(ground, true);
		Touch(At("Location00/picture"), true);
		Assert.True(Drawn("Picture"));
		Touch(ground, true);
		Touch(ground, false);
		Host.Frames(1f);
		Assert.Equal(petka, GameObject.Find("Location00/petka").transform.position);
		Host.TapAt(ground);
		Host.Frames(1f);
		Assert.NotEqual(petka, GameObject.Find("Location00/petka").transform.position);
	}

	[Fact]
	public void ThePointerOverAnObjectShowsNoHover()
	{
		Play("Classic", true);
		Host.Move(At("Location00/picture"));
		Host.Frames(0.5f);
		Assert.False(Drawn("Picture"));
	}

	[Fact]
	public void TheMapShowsEveryLocationLit()
	{
		Play("Easy", true);
		Tap("ui/StartButton");
		Tap("ui/Case/Map");
		Assert.True(Shown("Map1"));
		foreach (string location in new string[] { "LOC21a", "LOC27a" })
		{
			Assert.True(Shown("Map1/" + location));
			// Animations are compared by the GetHashCode of their name, so each lit location must
			// be playing "ON".
			Assert.Equal("ON".GetHashCode(), Control("Map1/" + location).GetCurrentAnimation());
		}
		Tap("ui/Map1/Close");
		Assert.False(Shown("Map1"));
	}

	/// <summary>
	/// Starts again at the main menu, taps ContinueGame and, after one second, requires Location00
	/// to be loaded; the rating test calls it three times.
	/// </summary>
	void Continue()
	{
		Start(true);
		Tap("ui/MainMenu/MAIN/ContinueGame");
		Host.Frames(1f);
		Assert.Equal("Location00", Host.Location());
	}

	[Fact]
	public void ContinueAsksForARatingUntilItIsAnsweredNoThanks()
	{
		Play("Easy", true);
		Tap("ui/StartButton");
		Tap("ui/Case/Disketa");
		Tap("ui/SettingsMenu/QuitGame");
		Continue();
		// Later hides the prompt for this time only; NoThanks stops it, so the third Continue
		// shows no prompt.
		Tap("ui/RateUs/Later");
		Assert.False(Shown("RateUs"));
		Continue();
		Tap("ui/RateUs/NoThanks");
		Continue();
		Assert.False(Shown("RateUs"));
	}

	[Fact]
	public void SettingsShowNoDisplayButtons()
	{
		Start(true);
		Tap("ui/MainMenu/MAIN/Settings");
		Assert.True(Shown("SettingsMenu/Pad"));
		Assert.False(Shown("SettingsMenu/Display"));
		Assert.False(Shown("SettingsMenu/NumDisplay"));
	}

	[Fact]
	public void SavingWritesNoScreenshot()
	{
		Play("Classic", true);
		// Even after the screenshot script command, saving to Slot1 closes the menu and leaves no
		// PNG file in the save folder.
		Run("screenshot");
		Tap("ui/StartButton");
		Tap("ui/Star/case");
		Tap("ui/Case/Disketa");
		Tap("ui/SettingsMenu/SaveGame");
		Tap("ui/SaveLoadMenu/Slot1");
		Assert.False(Shown("SaveLoadMenu"));
		Assert.Empty(Directory.GetFiles(folder, "*.png"));
	}

	[Fact]
	public void TheSystemLanguageChoosesTheLanguageUntilSettingsAreSaved()
	{
		// Start's third argument sets the system language, and while no settings are saved the
		// logo follows it; after Language is tapped and the game is quit, the stored choice wins
		// over an English system language.
		Start(true, SystemLanguage.Russian);
		Assert.True(Shown("MainMenu/LOGO/RUS"));
		Start(true, SystemLanguage.English);
		Assert.True(Shown("MainMenu/LOGO/ENG"));
		Tap("ui/MainMenu/MAIN/Settings");
		Tap("ui/SettingsMenu/Language");
		Tap("ui/SettingsMenu/QuitGame");
		Start(true, SystemLanguage.English);
		Assert.True(Shown("MainMenu/LOGO/RUS"));
	}
}
