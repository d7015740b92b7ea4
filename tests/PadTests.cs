/*
 * Checks gamepad input: axes are set with Input.SetAxis, named buttons are pressed with Host.Key,
 * and the results are read from Main.ui and from the controls shown. Hold pushes one axis for a
 * set time and then releases it.
 */
using UnityEngine;
using Xunit;

public class PadTests : GameTest
{
	/// <summary>
	/// Pushes the axis for the given seconds, then sets it back to zero and runs 0.1 seconds more,
	/// so the release is handled before the caller asserts.
	/// </summary>
	static void Hold(string axis, float value, float seconds)
	{
		Input.SetAxis(axis, value);
		Host.Frames(seconds);
		Input.SetAxis(axis, 0f);
		Host.Frames(0.1f);
	}

	[Fact]
	public void TheStickMovesTheCursorOverTheLocationAndStopsAtTheEdge()
	{
		Play("Classic");
		Vector2 picture = At("Location00/picture");
		// The cursor starts 150 pixels to the right of the picture, so nothing is hovered yet.
		Host.Move(new Vector2(picture.x + 150f, picture.y));
		Assert.False(Drawn("Picture"));
		// A full push moves it 150 pixels a second, here onto the picture.
		Hold("Horizontal", -1f, 1f);
		// Compared to one decimal place.
		Assert.Equal(picture.x, Main.ui.GetCursorPosition().x, 1);
		Assert.True(Drawn("Picture"));
		// It stops at the edges, and a push inside the dead zone does not move it.
		Hold("Horizontal", -1f, 10f);
		Hold("Vertical", 1f, 10f);
		Hold("Horizontal", 0.005f, 1f);
		// A full push up reaches y = Screen.height, and a full push left reaches x = 0; z stays 0.
		Assert.Equal(new Vector3(0f, Screen.height, 0f), Main.ui.GetCursorPosition());
	}

	[Fact]
	public void TheActionStickPicksTheStarActionInItsDirection()
	{
		Play("Classic");
		// Up, right, down and left pick watch, walk, use and take, and the diagonal (0.8, 0.8)
		// picks speak; the arrays are paired by index.
		Vector2[] directions = { new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, -1), new Vector2(-1, 0), new Vector2(0.8f, 0.8f) };
		Action[] actions = { Action.toWatch, Action.toWalk, Action.toUse, Action.toTake, Action.toSpeak };
		for (int i = 0; i < directions.Length; i++)
		{
			Input.SetAxis("HorizontalAction", directions[i].x);
			Input.SetAxis("VerticalAction", directions[i].y);
			Host.Frames(0.1f);
			Assert.Equal(actions[i], Main.ui.GetAction());
		}
		// After the diagonal, a half push straight right leaves speak chosen rather than switching
		// to walk.
		Input.SetAxis("HorizontalAction", 0.5f);
		Input.SetAxis("VerticalAction", 0f);
		Host.Frames(0.1f);
		Assert.Equal(Action.toSpeak, Main.ui.GetAction());
	}

	[Fact]
	public void TheActionStickPointsAtTheCircleIconInItsDirectionAndSubmitTapsIt()
	{
		Play("Easy");
		Tap("Location00/picture");
		Assert.True(Shown("Circle"));
		// A right push held for 0.1 seconds points at a circle icon, and Submit taps it; the drawn
		// line is that icon's scenario.
		Hold("HorizontalAction", 1f, 0.1f);
		Host.Key("Submit");
		Host.Frames(0.5f);
		Assert.True(Drawn("Nice horse, Petka."));
	}

	[Fact]
	public void TheKeysOpenAndCloseThePanelsAndScrollTheInventory()
	{
		Play("Classic");
		Host.Key("Star");
		Assert.True(Shown("Star"));
		Host.Key("Star");
		Host.Frames(0.5f);
		Assert.False(Shown("Star"));
		// Seven items are taken. Slot 1 shows iKEY, one ScrollRight moves it to the third item,
		// iBOTTLE, and ScrollLeft brings iKEY back.
		Run("take iKEY\ntake iCOIN\ntake iBOTTLE\ntake iCANDLE\ntake iMATCHES\ntake iNOTE\ntake iROPE");
		Host.Key("Case");
		Assert.True(Shown("Case"));
		Assert.Equal("iKEY", Control("Case/Item1").label);
		Host.Key("ScrollRight");
		Assert.Equal("iBOTTLE", Control("Case/Item1").label);
		Host.Key("ScrollLeft");
		Assert.Equal("iKEY", Control("Case/Item1").label);
		// Back closes the inventory after half a second, while the Settings key toggles its menu
		// at once.
		Host.Key("Back");
		Host.Frames(0.5f);
		Assert.False(Shown("Case"));
		Host.Key("Settings");
		Assert.True(Shown("SettingsMenu"));
		Host.Key("Settings");
		Assert.False(Shown("SettingsMenu"));
	}
}
