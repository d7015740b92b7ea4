/*
 * Checks play with the pointer: the classic star and the simple circle of actions, hover names,
 * inventory, hints, the map, dialogs, saving and state kept for each location. Scene objects are
 * found by the GetHashCode of their name. Right taps with the "Mouse1" button to open the action
 * panel, and the tests advance Host.Frames so walks and scenarios finish before they assert.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
	static SceneObject Object(string name)
	{
		return Main.scene.FindSceneObject(name.GetHashCode());
	}

	static string Label(string path)
	{
		return Control(path).label;
	}

	static void Right(string path)
	{
		// Waits 0.3 seconds so the opened panel is ready to be tapped.
		Host.TapAt(Host.ScreenPointOf(path).Value, "Mouse1");
		Host.Frames(0.3f);
	}

	/// <summary>
	/// Taps the ground at (640, 200) and, after three seconds, expects the petka object at x 0 to
	/// one decimal; two tests end with it to show that walking is the chosen action again.
	/// </summary>
	static void TapOnTheGroundWalks()
	{
		Host.TapAt(new Vector2(640, 200));
		Host.Frames(3f);
		Assert.Equal(0f, Object("petka").transform.position.x, 1);
	}

	[Fact]
	public void NewGameWritesAnEmptyAutoSlotAndContinueBringsBackWhatWasLeft()
	{
		Play("Classic");
		// A new game writes states.xml without a <sceneName> element, and the first AudioSource on
		// Main plays the "location" clip.
		Assert.DoesNotContain("<sceneName>", File.ReadAllText(Path.Combine(folder, "states.xml")));
		Assert.Equal("location", Main.instance.gameObject.GetComponents<AudioSource>()[0].clip.name);
		// Hides the key, disables a dialog line and opens the box. Quitting unloads the scene, and
		// Continue must bring back all three: the key is hidden, the box is OPEN, and the guard
		// dialog offers only Goodbye.
		Run("hide key\ndisable L00_ASK_WAY\nanim box OPEN");
		Host.Key("Settings");
		Tap("ui/SettingsMenu/QuitGame");
		Assert.Null(Main.scene);

		Tap("ui/MainMenu/MAIN/ContinueGame");
		Host.Frames(1.5f);
		Assert.Equal("Location00", Host.Location());
		Assert.False(Object("key").gameObject.activeSelf);
		Assert.Equal("OPEN".GetHashCode(), ((BaseAnimatedSceneObject)Object("box")).GetCurrentAnimation());
		Run("dialog guard_talk", 0.3f);
		Assert.True(Drawn("— Goodbye."));
		Assert.False(Drawn("— How do we get out?"));
	}

	[Fact]
	public void HoverNamesTheObjectInTheLanguageAndHighlightsAsTheInterfaceSays()
	{
		Play("Easy");
		Host.Move(Host.ScreenPointOf("Location00/picture").Value);
		Assert.True(Drawn("Picture"));
		// In Easy mode a hover swaps the sprite's material to "highlight", and moving away
		// restores "default".
		Assert.Equal("highlight", Object("picture").GetComponent<SpriteRenderer>().material.name);
		Host.Move(new Vector2(640, 700));
		Assert.False(Drawn("Picture"));
		Assert.Equal("default", Object("picture").GetComponent<SpriteRenderer>().material.name);

		// After switching to RU and the oldschool interface, the name appears in Russian and
		// nothing is highlighted; hovering the transition makes it the scene's current shape.
		Main.instance.SettingsSetLanguage(Main.Lang.RU);
		Main.instance.SettingsSetInterface(UIInterfaceType.oldschool);
		Host.Move(Host.ScreenPointOf("Location00/picture").Value);
		Assert.True(Drawn("Картина"));
		Assert.Equal("default", Object("picture").GetComponent<SpriteRenderer>().material.name);
		Host.Move(Host.ScreenPointOf("Location00/TRANSITION_21").Value);
		Assert.Equal(Object("TRANSITION_21"), ((Scene)Main.scene).GetShape());
	}

	[Fact]
	public void ClassicStarPicksTheActionAndATapRunsTheObjectsScenarioOrWalks()
	{
		Play("Classic");
		// The right tap opens the star, watch gives the Eyes cursor, and a tap on the picture runs
		// its watch scenario; move later gives the Run cursor.
		Right("Location00/picture");
		Assert.True(Shown("Star"));
		Tap("ui/Star/watch");
		Assert.Equal(Action.toWatch, Main.ui.GetAction());
		Assert.Equal("Eyes", ((UI)Main.ui).cursorName);
		Tap("Location00/picture");
		Assert.True(Drawn("A picture of a horse."));
		Host.Frames(3f);

		Right("Location00/picture");
		Tap("ui/Star/move");
		Assert.Equal("Run", ((UI)Main.ui).cursorName);
		TapOnTheGroundWalks();
	}

	[Fact]
	public void SimpleCircleListsTheActionsAndHeldItemsAndAnIconRunsIt()
	{
		Play("Easy");
		// With two items held, the box's circle lists watch and iKEY and leaves item2 hidden.
		// Using the key closes the circle, and after three seconds the key is gone, the coin is
		// held and BOX_OPEN is set.
		Run("take iKEY\ntake iROPE");
		Tap("Location00/box");
		Assert.True(Shown("Circle"));
		Assert.Equal("watch", Label("Circle/item0/icon"));
		Assert.Equal("iKEY", Label("Circle/item1/icon"));
		Assert.False(Shown("Circle/item2"));
		Tap("ui/Circle/item1/icon");
		Assert.False(Shown("Circle"));
		Host.Frames(3f);
		Assert.Null(Main.instance.InventoryFind("iKEY".GetHashCode()));
		Assert.NotNull(Main.instance.InventoryFind("iCOIN".GetHashCode()));
		Assert.True(Main.instance.VariablesFind("BOX_OPEN".GetHashCode()));

		TapOnTheGroundWalks();
	}

	[Fact]
	public void EachOpenedCircleIconRunsItsOwnActionAlsoOverTheOpenCase()
	{
		Play("Easy");
		Tap("Location00/picture");
		Host.Frames(0.5f);
		Tap("ui/Circle/item0/icon");
		Assert.True(Drawn("A picture of a horse."));
		Host.Frames(3f);

		// Tapping an item in the open case opens a circle for it: icon 0 describes the key, icon 1
		// answers "Not on myself.", and a tap at (640, 400) closes a reopened circle.
		Run("take iKEY");
		Host.Key("Case");
		Tap("ui/Case/Item1");
		Host.Frames(0.5f);
		Tap("ui/Circle/item0/icon");
		Assert.True(Drawn("An old iron key."));
		Tap("ui/Info");
		Tap("ui/Case/Item1");
		Host.Frames(0.5f);
		Tap("ui/Circle/item1/icon");
		Assert.True(Drawn("Not on myself."));
		Host.Frames(3f);
		Tap("ui/Case/Item1");
		Host.TapAt(new Vector2(640, 400));
		Assert.False(Shown("Circle"));
	}

	[Fact]
	public void InventoryShowsSixItemsScrollsByTwoWatchesAndGivesAnItem()
	{
		Play("Classic");
		// Seven items and six slots: one ScrollR moves by two, so Item1 shows the third item,
		// Item5 the seventh, and Item6 is empty.
		Run("take iBOOK\ntake iBOTTLE\ntake iCANDLE\ntake iMAP\ntake iROPE\ntake iCOIN\ntake iKEY");
		Host.Key("Case");
		Assert.True(Shown("Case"));
		Assert.Equal("iBOOK", Label("Case/Item1"));
		Assert.True(Shown("Case/Item6"));
		Tap("ui/Case/ScrollR");
		Assert.Equal("iCANDLE", Label("Case/Item1"));
		Assert.Equal("iKEY", Label("Case/Item5"));
		Assert.False(Shown("Case/Item6"));
		Host.Key("Case");
		Assert.False(Shown("Case"));

		Right("Location00/picture");
		Tap("ui/Star/watch");
		Host.Key("Case");
		// With watch chosen, tapping an item shows its description in Info.
		Tap("ui/Case/Item5");
		Assert.True(Shown("Info"));
		Assert.True(Drawn("An old iron key."));
		// The tap that closes it does not act on the location under it.
		Tap("Location00/picture");
		Assert.False(Shown("Info"));
		Assert.False(Drawn("A picture of a horse."));
		Host.Key("Case");

		Right("Location00/picture");
		Tap("ui/Star/take");
		Host.Key("Case");
		// With take chosen, tapping an item switches to give with the Custom cursor, and tapping
		// the box then gives the key and opens it.
		Tap("ui/Case/Item5");
		Assert.Equal(Action.toGive, Main.ui.GetAction());
		Assert.Equal("Custom", ((UI)Main.ui).cursorName);
		Tap("ui/Case/Close");
		Host.Move(Host.ScreenPointOf("Location00/box").Value);
		Tap("Location00/box");
		Host.Frames(3f);
		Assert.True(Main.instance.VariablesFind("BOX_OPEN".GetHashCode()));
	}

	[Fact]
	public void InventoryButtonsSwitchTheChipperGiveHintsAndOpenTheSettingsAndTheMap()
	{
		Play("Easy");
		// In Easy mode the right tap opens the case instead of the star.
		Right("Location00/picture");
		Assert.True(Shown("Case"));
		Tap("ui/Case/Chipper");
		Assert.Equal(Action.toVich, Main.ui.GetAction());
		Assert.Equal("ON".GetHashCode(), Control("Case/Chipper").GetCurrentAnimation());
		Tap("ui/Case/Hint");
		Assert.True(Drawn("Talk to the guard: he knows the way out."));
		Tap("ui/Info");
		// Once the script marks all three hints as used, the hint button reports that none are
		// left.
		Run("hint HINT_TALK\nhint HINT_KEY\nhint HINT_BOX");
		Tap("ui/Case/Hint");
		Assert.True(Drawn("No hints left."));
		Tap("ui/Info");
		Tap("ui/Case/Disketa");
		Assert.True(Shown("SettingsMenu"));
		// Settings opened from the case offer ContinueGame, which returns to play.
		Assert.True(Shown("SettingsMenu/ContinueGame"));
		Tap("ui/SettingsMenu/ContinueGame");
		Right("Location00/picture");
		Tap("ui/Case/Map");
		Assert.True(Shown("Map1"));
		Assert.False(Shown("Case"));
	}

	[Fact]
	public void MapFollowsTheStoryAndAButtonLoadsItsLocationThroughTheFader()
	{
		Play("Easy");
		// MAPPALMA changes which map buttons are shown. A right tap on a location button only
		// closes the map, while a tap loads the location behind the fader within 1.5 seconds.
		Run("set MAPPALMA");
		Right("Location00/picture");
		Tap("ui/Case/Map");
		Assert.True(Shown("Map1/PALM"));
		Assert.True(Shown("Map1/LOC21b"));
		Assert.False(Shown("Map1/LOC21a"));
		Assert.True(Shown("Map1/LOC27a"));
		Assert.False(Shown("Map1/TRASH"));
		Right("ui/Map1/LOC27a");
		Assert.False(Shown("Map1"));

		Right("Location00/picture");
		Tap("ui/Case/Map");
		Tap("ui/Map1/LOC21b");
		Assert.True(Shown("fader"));
		Host.Frames(1.5f);
		Assert.Equal("Location21", Host.Location());
		Assert.False(Shown("Map1"));
	}

	[Fact]
	public void DialogListsItsEnabledLinesFromTheBottomAndATapRunsOne()
	{
		Play("Classic");
		Right("Location00/guard");
		Tap("ui/Star/speak");
		Tap("Location00/guard");
		Assert.True(Shown("dialog"));
		Assert.True(Drawn("— How do we get out?"));
		Assert.True(Drawn("— Goodbye."));
		// Lines are laid out from the bottom: the tap at y 95 hits the upper line, whose answer
		// plays and which then disappears, and the tap at y 60 hits Goodbye, which ends the
		// dialog.
		Host.TapAt(new Vector2(640, 95));
		Host.Frames(0.5f);
		Assert.True(Drawn("Through the door, to the square."));
		Host.Frames(3f);
		Assert.True(Shown("dialog"));
		Assert.False(Drawn("— How do we get out?"));
		Host.TapAt(new Vector2(640, 60));
		Host.Frames(3f);
		Assert.False(Shown("dialog"));
		Assert.False(Main.scene.Dialogs().IsPlay());
	}

	[Fact]
	public void ALocationKeepsItsStateAndChangesMadeFromAnother()
	{
		Play("Classic");
		// Changes made inside Location00 before leaving, and changes made to it from Location21
		// through the commands that name it, are both stored in the states and show up on return.
		Run("hide picture\nanim box OPEN\nlocation Location21", 2f);
		Assert.Equal("Location21", Host.Location());
		Run("show Location00 picture\nhide Location00 guard\nanim Location00 key OPEN");
		Assert.True(Main.instance.StatesGetToggleObject("Location00", "key".GetHashCode()));
		Assert.True(Main.instance.StatesGetAnimation("Location00", "key".GetHashCode(), "OPEN".GetHashCode()));
		Run("location Location00", 2f);
		Assert.Equal("Location00", Host.Location());
		Assert.True(Object("picture").gameObject.activeSelf);
		Assert.False(Object("guard").gameObject.activeSelf);
		Assert.True(Object("key").gameObject.activeSelf);
		Assert.Equal("OPEN".GetHashCode(), ((BaseAnimatedSceneObject)Object("box")).GetCurrentAnimation());
	}
}
