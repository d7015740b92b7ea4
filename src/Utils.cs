using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts.
/// </summary>
public static class Utils
{
	public static float Clamp(float value, float min, float max)
	{
		return value < min ? min : (value > max ? max : value);
	}

	public static float Saturate(float value)
	{
		return Clamp(value, 0f, 1f);
	}

	public static float Min(float a, float b)
	{
		return a < b ? a : b;
	}

	public static float Max(float a, float b)
	{
		return a > b ? a : b;
	}

	public static float Lerp(float a, float b, float t)
	{
		return a + (b - a) * t;
	}

	/// <summary>
	/// Smooth ease of 0..1: slow at both ends.
	/// </summary>
	public static float Delinearize(float x)
	{
		x = Saturate(x);
		return x * x * (3f - 2f * x);
	}

	/// <summary>
	/// Overshoots twice around 1 before settling; amount 0 leaves x as it is.
	/// </summary>
	public static float ShakeTwice(float x, float amount)
	{
		return x + amount * Mathf.Sin(x * Mathf.PI * 2f) * (1f - x);
	}

	/// <summary>
	/// The same seed always gives the same number in 0..max-1.
	/// </summary>
	public static int ConstRandom(int max, int seed)
	{
		if (max <= 0)
			return 0;
		uint h = (uint)seed * 2654435761u;
		h ^= h >> 15;
		h *= 2246822519u;
		h ^= h >> 13;
		return (int)(h % (uint)max);
	}

	public static float ConstRandomFloat(float max, int seed)
	{
		return max * ConstRandom(10000, seed) / 10000f;
	}

	public static float DotProduct2(Vector2 a, Vector2 b)
	{
		return a.x * b.x + a.y * b.y;
	}

	/// <summary>
	/// True when a starts with b.
	/// </summary>
	public static bool CompareN(string a, string b)
	{
		if (a == null || b == null)
			return false;
		return a.StartsWith(b, StringComparison.Ordinal);
	}

	public static bool ReadBit(uint value, int bit)
	{
		return (value & (1u << bit)) != 0;
	}

	public static void RaiseBit(ref uint value, int bit)
	{
		value |= 1u << bit;
	}

	/// <summary>
	/// The sprite's rectangle in its texture, in 0..1 texture coordinates.
	/// </summary>
	public static Rect GetSpriteUV(Sprite sprite)
	{
		if (sprite == null || sprite.texture == null)
			return new Rect(0, 0, 1, 1);
		float w = sprite.texture.width;
		float h = sprite.texture.height;
		return new Rect(sprite.rect.x / w, sprite.rect.y / h, sprite.rect.width / w, sprite.rect.height / h);
	}

	/// <summary>
	/// The screen's diagonal in inches.
	/// </summary>
	public static float GetRealSizeScreen()
	{
		float dpi = Screen.dpi > 0 ? Screen.dpi : 96f;
		float w = Screen.width / dpi;
		float h = Screen.height / dpi;
		return Mathf.Sqrt(w * w + h * h);
	}

	/// <summary>
	/// Takes from source the sprites named name_..., or all of them when name is null, skipping
	/// the first ones and keeping count of them (0 keeps the rest).
	/// </summary>
	public static bool AssignSprites(Sprite[] source, ref Sprite[] target, string name, int first, int count)
	{
		List<Sprite> found = new List<Sprite>();
		if (source != null)
		{
			foreach (Sprite sprite in source)
			{
				if (sprite != null && (name == null || CompareN(sprite.name, name + "_")))
					found.Add(sprite);
			}
		}
		if (first > 0)
			found.RemoveRange(0, Math.Min(first, found.Count));
		if (count > 0 && found.Count > count)
			found.RemoveRange(count, found.Count - count);
		if (found.Count == 0)
			return false;
		target = found.ToArray();
		return true;
	}

	public static string LoadFileFromStreamingAssets(string name)
	{
		string path = Path.Combine(Application.streamingAssetsPath, name);
		if (!File.Exists(path))
			return null;
		return File.ReadAllText(path).Trim();
	}

	/// <summary>
	/// Shifts name.ext to name.1.ext, name.1.ext to name.2.ext and so on, keeping at most count
	/// copies.
	/// </summary>
	public static void BackupFile(string folder, string name, string extension, int count)
	{
		if (count <= 0 || !File.Exists(folder + name + extension))
			return;
		string last = folder + name + "." + count + extension;
		if (File.Exists(last))
			File.Delete(last);
		for (int i = count - 1; i >= 1; i--)
		{
			string from = folder + name + "." + i + extension;
			if (File.Exists(from))
				File.Move(from, folder + name + "." + (i + 1) + extension);
		}
		File.Copy(folder + name + extension, folder + name + ".1" + extension);
	}

	/// <summary>
	/// Every control under the ui, shown or not, takes the current language's texts.
	/// </summary>
	public static void UpdateText()
	{
		UI ui = UnityEngine.Object.FindObjectOfType<UI>();
		if (ui != null)
			UpdateText(ui.transform);
	}

	static void UpdateText(Transform transform)
	{
		UIControl control = transform.GetComponent<UIControl>();
		if (control != null)
			control.UpdateText();
		for (int i = 0; i < transform.childCount; i++)
			UpdateText(transform.GetChild(i));
	}

	/// <summary>
	/// The active object of that name holding a T; else the prefab Resources/name made live;
	/// else a new object with a T.
	/// </summary>
	public static T FindOrCreatePrefabInstance<T>(string name) where T : Component
	{
		GameObject found = GameObject.Find(name);
		if (found != null && found.GetComponent<T>() != null)
			return found.GetComponent<T>();

		GameObject prefab = Resources.Load(name) as GameObject;
		if (prefab != null)
		{
			GameObject instance = UnityEngine.Object.Instantiate(prefab);
			instance.name = prefab.name;
			UnityEngine.Object.DontDestroyOnLoad(instance);
			T component = instance.GetComponentInChildren<T>();
			if (component != null)
				return component;
			UnityEngine.Object.Destroy(instance);
		}

		GameObject created = new GameObject(name);
		UnityEngine.Object.DontDestroyOnLoad(created);
		return created.AddComponent<T>();
	}
}
