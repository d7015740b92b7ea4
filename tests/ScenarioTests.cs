/*
 * Checks the script commands and the systems they drive: the in-game console, actions that run
 * scenarios, achievements through PlayGamesPlatform, speech and sound, the fader, credits, UI
 * animation, unload, intro, parsing and branching. Run executes script text and advances the given
 * seconds. Var, Held and Here read variables, inventory and visibility by name hash, and Star
 * right-taps a Location00 object, picks an action and taps the object.
 */
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class ScenarioTests : GameTest
{
	static bool Var(string name)
	{
		return Main.instance.VariablesFind(name.GetHashCode());
	}

	static bool Held(string item)
	{
		return null != Main.instance.InventoryFind(item.GetHashCode());
	}

	static bool Here(string name)
	{
		return Main.scene.FindSceneObject(name.GetHashCode()).gameObject.activeSelf;
	}

	static void TapAnywhere()
	{
		Host.TapAt(new Vector2(640, 600));
	}

	void Star(string target, string action)
	{
		Host.TapAt(Host.ScreenPointOf("Location00/" + target).Value, "Mouse1");
		Tap("ui/Star/" + action);
		Tap("Location00/" + target);
	}

	void Type(params string[] keys)
	{
		foreach (string key in keys)
			Tap("ui/Console/" + key);
	}

	[Fact]
	public void ConsoleTypesAScriptRunsItAndClosesOrShowsError()
	{
		Play("Classic");
		Host.Key("Case");
		Tap("ui/Case/HideConsole");
		Type("x", "Execute");
		Assert.True(Drawn("Error"));
		// Five BackSpaces clear the line; CapsText makes the letters after it capitals, so "k",
		// "e", "y" give "KEY", and Enter ends the line with "\n".
		Type("BackSpace", "BackSpace", "BackSpace", "BackSpace", "BackSpace", "t", "a", "k", "e", "Space", "i", "CapsText", "k", "e", "y", "Enter");
		Assert.Equal("take iKEY\n", ((UITextButton)Control("Console/TextConsole")).text);
		Tap("ui/Console/Execute");
		Assert.False(Shown("Console"));
		Assert.True(Held("iKEY"));
	}

	[Fact]
	public void HallActionsPlayToTheEndAndATapSkipsTheLine()
	{
		Play("Classic");
		Star("key", "take");
		// still walking to the key
		Assert.True(Here("key"));
		Host.Frames(2f);
		Assert.False(Here("key"));
		Assert.True(Drawn("Got it."));
		TapAnywhere();
		// The tap skips the spoken line, and the action's scenario ends with the key taken.
		Assert.False(Main.scenario.IsPlay() || Drawn("Got it."));
		Assert.True(Held("iKEY"));

		Host.Key("Case");
		Tap("ui/Case/Item1");
		Tap("ui/Case/Close");
		Tap("Location00/box");
		Host.Frames(3f);
		// A null location reads the state of the current one.
		Assert.True(Main.instance.StatesGetAnimation(null, "box".GetHashCode(), "OPEN".GetHashCode()));
		Assert.True(Var("BOX_OPEN") && Held("iCOIN") && !Held("iKEY"));

		Star("guard", "speak");
		// the upper of the two lines, then the lower one
		Host.TapAt(new Vector2(100, 90));
		Assert.True(Drawn("Through the door, to the square."));
		Host.Frames(3f);
		Assert.True(Shown("dialog") && Drawn("— Goodbye.") && !Drawn("— How do we get out?"));
		// After the guard's answer, HintsRead reports that no hints are left.
		Assert.Equal("No hints left.", Main.instance.HintsRead());
		Host.TapAt(new Vector2(100, 30));
		Host.Frames(2f);
		Star("TRANSITION_21", "move");
		Host.Frames(4f);
		Assert.Equal("Location21", Host.Location());
	}

	[Fact]
	public void AchievementsReportSignedInShowProgressSignedOutAndStopAtTheirSteps()
	{
		Play("Classic");
		// The auto slot that the new game wrote loads with the achievements too.
		Host.Key("Settings");
		Tap("ui/SettingsMenu/LoadGame");
		Tap("ui/SaveLoadMenu/Slot0");
		Host.Frames(6f);
		// Five steps on CatacombsRelique leave the progress at 4.0 while signed in, with no Info
		// shown; after GooglePlayInActiv, progress is drawn as a percentage and nothing reaches
		// the plugin.
		Run("achieve CatacombsRelique\nachieve CatacombsRelique\nachieve CatacombsRelique\nachieve CatacombsRelique\nachieve CatacombsRelique");
		Assert.Equal(4.0, PlayGamesPlatform.Instance.GetProgress("YOUR_ACHIEVEMENT_ID_14"));
		Assert.False(Shown("Info"));
		Host.Key("Settings");
		Tap("ui/SettingsMenu/GooglePlayInActiv");
		Tap("ui/SettingsMenu/ContinueGame");
		Run("achieve HeKnows\nachieve HeKnows");
		Assert.True(Shown("Info") && Drawn("He knows: 12%"));
		Assert.Equal(0.0, PlayGamesPlatform.Instance.GetProgress("YOUR_ACHIEVEMENT_ID_28"));
	}

	[Fact]
	public void SpeechFollowsClipTextSubtitlesVolumeAndUnload()
	{
		Play("Classic");
		Main.instance.SettingsSetVolume(0.4f);
		AudioSource effects = GameObject.Find("audio").GetComponent<AudioSource>();
		// set CLIP runs only once the speech ends, somewhere within 1.5 seconds, and both sources
		// take the 0.4 volume.
		Run("sound door\nsay petka L00_START\nset CLIP", 0.1f);
		Assert.True(Drawn("Where are we, Vasily Ivanovich?") && effects.isPlaying);
		Assert.Equal(0.4f, effects.volume);
		Assert.Equal(0.4f, GameObject.Find("speak").GetComponent<AudioSource>().volume);
		Host.Frames(1.5f);
		Assert.True(Var("CLIP"));
		Host.Key("Settings");
		Tap("ui/SettingsMenu/SubtitlesBack");
		Tap("ui/SettingsMenu/ContinueGame");
		// With subtitles switched off here, the line is not drawn and TEXT is set only between 2
		// and 2.5 seconds.
		Run("say petka L00_KEY\nset TEXT", 2f);
		Assert.False(Drawn("A key lies on the floor.") || Var("TEXT"));
		Host.Frames(0.5f);
		Assert.True(Var("TEXT"));
		// Loading a location stops the effects source, and the door clip plays on the second
		// AudioSource of "main" instead.
		Run("sound door\nlocation Location21", 0.1f);
		Assert.False(effects.isPlaying);
		AudioSource location = GameObject.Find("main").GetComponents<AudioSource>()[1];
		Assert.True("door" == location.clip.name && location.isPlaying);
	}

	[Fact]
	public void FaderCreditsAndMusicCommands()
	{
		Play("Classic");
		// The script waits for the fader: FADED is still unset at 0.3 seconds and set by 2.3.
		Run("music credits\nfader loading none\nset FADED", 0.3f);
		Assert.Equal("credits", GameObject.Find("main").GetComponent<AudioSource>().clip.name);
		Assert.True(Drawn("Loading...") && !Var("FADED"));
		Host.Frames(2f);
		Assert.True(Var("FADED"));
		Run("credits\nset SEEN", 0.1f);
		Assert.True(Shown("CREDITS") && Drawn("Thanks for playing!") && !Var("SEEN"));
		// Three taps are needed to get through the credits before SEEN is set.
		TapAnywhere();
		TapAnywhere();
		TapAnywhere();
		Host.Frames(0.5f);
		Assert.True(Var("SEEN") && !Shown("CREDITS"));
	}

	[Fact]
	public void UianimEndsAndUnloadAndIntroStoreTheLocationTheyLeave()
	{
		Play("Classic");
		Run("uianim BOOM\nset SEEN", 1.2f);
		Assert.True(Var("SEEN") && !Shown("Anim"));
		Host.Key("Case");
		Assert.True(Shown("Case"));
		Host.Key("Case");

		// unload then intro leave no scene, yet Continue shows the key hidden, so the state was
		// stored on unload. The later intro keeps nothing for NewGame: the key is back and not
		// held.
		Run("hide key\nunload\nintro", 0.5f);
		Assert.True(null == Main.scene && Shown("IntroMenu"));
		Host.Frames(5f);
		Tap("ui/MainMenu/MAIN/ContinueGame");
		Host.Frames(3f);
		Assert.False(Here("key"));

		Run("take iKEY\nintro", 5f);
		NewGame();
		Assert.True(Here("key") && !Held("iKEY"));
	}

	[Fact]
	public void LoadRefusesABadScriptKeepingTheRunningOneAndBranches()
	{
		Play("Classic");
		Run("wait 1\nset A", 0.1f);
		// Each bad script is refused, and the running script goes on to set A.
		foreach (string bad in new string[] { "jump", "say petka", "walk petka x 0", "else", "end", "if var A", "if seen A\nend", "if not\nend", "cursor maybe" })
			Assert.False(Main.scenario.Load(bad), bad);
		Host.Frames(1f);
		Assert.True(Var("A"));
		// Both conditions fail, so the nested else sets B; the text after # is ignored, and X is
		// never set.
		Run("if not var A\nset X\nelse\nif item iKEY\nset X\nelse\nset B # a comment\nend\nend\nif var X\nset X\nend");
		Assert.True(Var("B") && !Var("X"));
		// Two taps skip both the 100-second wait and the box animation.
		Run("anim box OPEN\nwait 100\nset SKIPPED", 0.1f);
		TapAnywhere();
		TapAnywhere();
		Assert.True(Var("SKIPPED") && !Main.scene.FindSceneObject("box".GetHashCode()).ListenAnimation());
	}

	[Fact]
	public void LocationHandsTheRestOfTheScriptOverAndKeepsOtherLocationsChanges()
	{
		Play("Classic");
		// The lines after location run in Location21. "from Location00" holds, and TRANSITION_00
		// was hidden there by the first command.
		Run("hide Location21 TRANSITION_00\nif not var Z\nwalk petka 7 -2.5\nlocation Location21\nif from Location00\nset FROM\nend\nelse\nset ELSE\nend\nif not visible TRANSITION_00\nset HIDDEN\nend", 5f);
		Assert.Equal("Location21", Host.Location());
		Assert.True(Var("FROM") && Var("HIDDEN") && !Var("ELSE"));
	}
}
