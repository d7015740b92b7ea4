using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does, with saves in a fresh folder, and acts as a user would.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string folder = Path.Combine(Path.GetTempPath(), "adventure-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Directory.CreateDirectory(folder);
	}

	/// <summary>
	/// Drops every object and starts again with the same save folder.
	/// </summary>
	protected void Start(bool mobile = false, SystemLanguage language = SystemLanguage.English)
	{
		Player.Reset();
		Application.systemLanguage = language;
		// A start of the player is a fresh process: Main's static interfaces start empty.
		foreach (FieldInfo field in typeof(Main).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			if (!field.IsLiteral)
				field.SetValue(null, null);
		Host.Start(folder, mobile);
		Host.Frames(0.5f);
	}

	protected void Tap(string path)
	{
		Assert.True(Host.Tap(path), "nothing shown at " + path);
		Host.Frames(0.3f);
	}

	/// <summary>
	/// The finger (the pointer, with Mouse0 as the touch) on a screen point, down or lifted, for a frame.
	/// </summary>
	protected static void Touch(Vector2 point, bool down)
	{
		Input.mousePosition = new Vector3(point.x, point.y, 0f);
		Input.SetAxis("Mouse0", down ? 1f : 0f);
		Player.Frame(Host.FrameTime);
	}

	protected static Vector2 At(string path)
	{
		return Host.ScreenPointOf(path).Value;
	}

	protected static UIControl Control(string path)
	{
		return ((UI)Main.ui).GetControl(path, false);
	}

	protected static bool Shown(string path)
	{
		UIControl control = Control(path);
		return null != control && control.Visible;
	}

	protected static bool Drawn(string text)
	{
		return Player.Labels.Contains(text);
	}

	/// <summary>
	/// Runs a script as the console does.
	/// </summary>
	protected static void Run(string script, float seconds = 1f)
	{
		Assert.True(Main.scenario.Load(script));
		Host.Frames(seconds);
	}

	/// <summary>
	/// A new game with the interface chosen at the start, played until the first location's start
	/// scenario is over.
	/// </summary>
	protected void NewGame(string interfaceButton = "Classic")
	{
		Tap("ui/MainMenu/MAIN/NewGame");
		if (Shown("MainMenu/sureMenu"))
			Tap("ui/MainMenu/sureMenu/Yes");
		Tap("ui/MainMenu/controlMenu/" + interfaceButton);
		Host.Frames(6f);
		Assert.Equal("Location00", Host.Location());
	}

	protected void Play(string interfaceButton, bool mobile = false)
	{
		Start(mobile);
		NewGame(interfaceButton);
	}

	public void Dispose()
	{
		Player.Reset();
		Directory.Delete(folder, true);
	}
}
