using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// What the Unity player does around the game's scripts: it makes the startup scene (one object
/// "main" holding Main), runs the frames and turns the user's pointer and keys into input.
/// </summary>
public static class Host
{
	public const float FrameTime = 1f / 30f;

	/// <summary>
	/// Starts the game with its saves in persistentDataPath; mobile makes Main a mobile one, as
	/// the mobile scene has it.
	/// </summary>
	public static Main Start(string persistentDataPath, bool mobile)
	{
		Application.dataPath = AppDomain.CurrentDomain.BaseDirectory;
		Application.persistentDataPath = persistentDataPath;
		GameObject main = new GameObject("main");
		main.SetActive(false);
		Main component = main.AddComponent<Main>();
		typeof(Main).GetField("mobileMode", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, mobile);
		main.SetActive(true);
		Frames(FrameTime);
		return component;
	}

	public static void Frames(float seconds)
	{
		for (float t = 0f; t < seconds - 0.0001f; t += FrameTime)
			Player.Frame(FrameTime);
	}

	public static void Move(Vector2 screenPoint)
	{
		Input.mousePosition = new Vector3(screenPoint.x, screenPoint.y, 0f);
		Player.Frame(FrameTime);
	}

	/// <summary>
	/// Moves the pointer to the point, presses and releases the button over a frame each.
	/// </summary>
	public static void TapAt(Vector2 screenPoint, string button = "Mouse0")
	{
		Move(screenPoint);
		Key(button);
	}

	/// <summary>
	/// The screen point of the centre of the object at a hierarchy path, null where no shown
	/// object is there.
	/// </summary>
	public static Vector2? ScreenPointOf(string path)
	{
		GameObject target = Find(path);
		if (null == target)
			return null;
		Renderer renderer = target.GetComponent<Renderer>();
		Vector3 world = null != renderer ? renderer.bounds.center : target.transform.position;
		Vector3 screen = Camera.main.WorldToScreenPoint(world);
		return new Vector2(screen.x, screen.y);
	}

	public static bool Tap(string path)
	{
		Vector2? point = ScreenPointOf(path);
		if (null == point)
			return false;
		TapAt(point.Value);
		return true;
	}

	/// <summary>
	/// Presses an axis (a pad key, a mouse button) and releases it over one frame each.
	/// </summary>
	public static void Key(string name)
	{
		Input.SetAxis(name, 1f);
		Player.Frame(FrameTime);
		Input.SetAxis(name, 0f);
		Player.Frame(FrameTime);
	}

	public static GameObject Find(string path)
	{
		GameObject found = GameObject.Find(path);
		if (null != found)
			return found;
		foreach (GameObject root in Player.Roots)
		{
			Transform child = root.transform.Find(path);
			if (null != child && child.gameObject.activeInHierarchy)
				return child.gameObject;
		}
		return null;
	}

	/// <summary>
	/// The paths below the ui of the controls shown now.
	/// </summary>
	public static List<string> VisibleControls()
	{
		List<string> paths = new List<string>();
		UI ui = UnityEngine.Object.FindObjectOfType<UI>();
		if (null != ui)
			GatherVisible(ui.transform, null, paths);
		return paths;
	}

	static void GatherVisible(Transform parent, string prefix, List<string> paths)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			UIControl control = child.GetComponent<UIControl>();
			if (null == control || !control.Visible)
				continue;
			string path = null == prefix ? child.name : prefix + "/" + child.name;
			paths.Add(path);
			GatherVisible(child, path, paths);
		}
	}

	public static string Location()
	{
		return null != Main.scene ? Main.scene.GetLocationName() : "-";
	}

	public static string Describe()
	{
		StringBuilder text = new StringBuilder();
		text.Append("location: ").Append(Location()).Append('\n');
		// A label drawn again at once is its outline.
		List<string> labels = new List<string>();
		foreach (string label in Player.Labels)
		{
			if (!string.IsNullOrEmpty(label) && (labels.Count == 0 || labels[labels.Count - 1] != label))
				labels.Add(label);
		}
		text.Append("labels: ").Append(string.Join(" | ", labels.ToArray())).Append('\n');
		text.Append("visible: ").Append(string.Join(", ", VisibleControls().ToArray()));
		UI ui = UnityEngine.Object.FindObjectOfType<UI>();
		// The cursor, where the game draws one (not on mobile): its name and position.
		if (null != ui && !Main.isMobile && ui.ShowCursor())
		{
			UI.Cursor2 cursor = (UI.Cursor2)typeof(UI).GetField("cursor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ui);
			text.Append("\ncursor: ").Append(cursor.name).Append(' ').Append(Mathf.RoundToInt(ui.GetCursorPosition().x)).Append(' ').Append(Mathf.RoundToInt(ui.GetCursorPosition().y));
		}
		// What plays now: each clip with its volume.
		List<string> sounds = new List<string>();
		foreach (GameObject root in Player.Roots)
		{
			foreach (AudioSource source in root.GetComponentsInChildren<AudioSource>())
			{
				if (source.isPlaying && source.gameObject.activeInHierarchy)
					sounds.Add(source.clip.name + " " + source.volume.ToString(CultureInfo.InvariantCulture));
			}
		}
		text.Append("\naudio: ").Append(string.Join(", ", sounds.ToArray()));
		return text.ToString();
	}
}
