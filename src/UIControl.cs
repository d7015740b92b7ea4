using System;
using UnityEngine;

/// <summary>
/// Base of every menu, panel and button under the ui: showing and hiding with a fade, lookups of
/// child controls by path, hit tests and the pointer events that UI bubbles up from the control
/// hit to its parents (a handler returning false passes the event on).
/// </summary>
public class UIControl : AnimatedSceneObject
{
	public string cursorName;
	public bool modal = false;
	public string label;
	[NonSerialized]
	public UIControl next;
	public float attenuation = 1f;
	public float fadeTime = 0.25f;

	private bool shown = true;

	public bool Visible
	{
		get { return shown && gameObject.activeSelf; }
	}

	public bool GetVisible()
	{
		return Visible;
	}

	/// <summary>
	/// Showing activates the object and fades it in; hiding fades it out and then deactivates it.
	/// Without attenuate both happen at once.
	/// </summary>
	public virtual void Show(bool show = true, bool attenuate = true)
	{
		if (!gameObject.activeSelf)
		{
			shown = false;
			attenuation = 0f;
		}
		bool wasShown = Visible;
		shown = show;
		if (show)
		{
			gameObject.SetActive(true);
			if (!attenuate)
				attenuation = 1f;
			else if (!wasShown)
				attenuation = Utils.Min(attenuation, 0f);
		}
		else if (!attenuate || attenuation <= 0f)
		{
			attenuation = 0f;
			gameObject.SetActive(false);
		}
		Attenuate(attenuation);
	}

	public override void SceneObjectUpdate()
	{
		base.SceneObjectUpdate();
		float target = shown ? 1f : 0f;
		if (attenuation == target)
			return;
		float step = fadeTime > 0f ? Time.deltaTime / fadeTime : 1f;
		attenuation = shown ? Utils.Min(attenuation + step, 1f) : Utils.Max(attenuation - step, 0f);
		Attenuate(attenuation);
		if (!shown && attenuation <= 0f)
			gameObject.SetActive(false);
	}

	public virtual void Attenuate(float attenuation)
	{
		SetAttenuationAlpha(attenuation);
	}

	public void SetAttenuationAlpha(float alpha)
	{
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		if (null != spriteRenderer)
		{
			Color color = spriteRenderer.color;
			color.a = alpha;
			spriteRenderer.color = color;
		}
	}

	/// <summary>
	/// Child names separated by '/', ".." for the parent; names are matched ignoring case.
	/// </summary>
	public UIControl GetControl(string path, bool logMissing = true)
	{
		Transform t = FindPath(path);
		UIControl control = null != t ? t.GetComponent<UIControl>() : null;
		if (null == control && logMissing)
			Debug.LogWarning("UIControl::GetControl: " + name + " has no " + path);
		return control;
	}

	public T GetControl<T>(string path) where T : Component
	{
		Transform t = FindPath(path);
		if (null == t)
		{
			Debug.LogWarning("UIControl::GetControl: " + name + " has no " + path);
			return null;
		}
		return t.GetComponent<T>();
	}

	private Transform FindPath(string path)
	{
		Transform t = transform;
		foreach (string part in path.Split('/'))
		{
			if (part.Length == 0)
				continue;
			if (part == "..")
			{
				t = t.parent;
			}
			else
			{
				Transform found = null;
				for (int i = 0; i < t.childCount && null == found; i++)
				{
					if (string.Equals(t.GetChild(i).name, part, StringComparison.OrdinalIgnoreCase))
						found = t.GetChild(i);
				}
				t = found;
			}
			if (null == t)
				return null;
		}
		return t;
	}

	/// <summary>
	/// True when control lies anywhere below this one.
	/// </summary>
	public bool HaveChild(UIControl control)
	{
		if (null == control)
			return false;
		for (Transform t = control.transform.parent; null != t; t = t.parent)
		{
			if (t == transform)
				return true;
		}
		return false;
	}

	/// <summary>
	/// The nearest control above this one, null at the top.
	/// </summary>
	public static UIControl GetParent(UIControl control)
	{
		for (Transform t = control.transform.parent; null != t; t = t.parent)
		{
			UIControl parent = t.GetComponent<UIControl>();
			if (null != parent)
				return parent;
		}
		return null;
	}

	public bool Trace(Vector2 pointInWorld)
	{
		Collider2D collider = GetComponent<Collider2D>();
		if (null != collider)
			return collider.OverlapPoint(pointInWorld);
		Renderer renderer = GetComponent<Renderer>();
		if (null != renderer)
		{
			Bounds bounds = renderer.bounds;
			return bounds.min.x <= pointInWorld.x && pointInWorld.x <= bounds.max.x && bounds.min.y <= pointInWorld.y && pointInWorld.y <= bounds.max.y;
		}
		return false;
	}

	public Vector3 FindCenter()
	{
		Renderer renderer = GetComponent<Renderer>();
		if (null != renderer)
			return renderer.bounds.center;
		return transform.position;
	}

	/// <summary>
	/// The sprite's size in units, before scaling.
	/// </summary>
	public Vector2 FindSpriteSize()
	{
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		if (null == spriteRenderer || null == spriteRenderer.sprite)
			return new Vector2(0, 0);
		Sprite sprite = spriteRenderer.sprite;
		return new Vector2(sprite.rect.width / sprite.pixelsPerUnit, sprite.rect.height / sprite.pixelsPerUnit);
	}

	/// <summary>
	/// Moves the control to a point in the world, or with worldSpace false to that offset from
	/// the screen's centre; keepOnScreen keeps a box of size (its own size when zero) inside the
	/// camera's view.
	/// </summary>
	public void SetPosition(Vector2 point, bool worldSpace, bool keepOnScreen, Vector2 size = default(Vector2))
	{
		Camera cam = Camera.main;
		Vector3 center = null != cam ? cam.transform.position : new Vector3(0, 0, 0);
		Vector3 position = transform.position;
		position.x = worldSpace ? point.x : center.x + point.x;
		position.y = worldSpace ? point.y : center.y + point.y;
		if (keepOnScreen && null != cam)
		{
			if (size.x <= 0f || size.y <= 0f)
			{
				Vector2 spriteSize = FindSpriteSize();
				size = new Vector2(spriteSize.x * transform.lossyScale.x, spriteSize.y * transform.lossyScale.y);
			}
			float h = cam.orthographicSize;
			float w = h * cam.aspect;
			position.x = Utils.Clamp(position.x, center.x - w + size.x * 0.5f, center.x + w - size.x * 0.5f);
			position.y = Utils.Clamp(position.y, center.y - h + size.y * 0.5f, center.y + h - size.y * 0.5f);
		}
		transform.position = position;
	}

	/// <summary>
	/// Keeps n children item0, item1, ... shown: item0 is the pattern that is cloned to grow, and
	/// the ones past n are hidden.
	/// </summary>
	public void SetNumChildren(int n)
	{
		Transform pattern = FindPath("item0");
		if (null == pattern)
			return;
		for (int i = 0; ; i++)
		{
			Transform item = FindPath("item" + i);
			if (i >= n && null == item)
				break;
			if (null == item)
			{
				GameObject copy = Instantiate(pattern.gameObject);
				copy.name = "item" + i;
				copy.transform.SetParent(transform);
				copy.transform.localPosition = pattern.localPosition;
				copy.transform.localScale = pattern.localScale;
				item = copy.transform;
			}
			UIControl control = item.GetComponent<UIControl>();
			if (null != control)
				control.Show(i < n, false);
			else
				item.gameObject.SetActive(i < n);
		}
	}

	public virtual void UpdateText()
	{
	}

	public virtual bool OnUIEvent(string eventName)
	{
		return false;
	}

	public virtual bool OnTapBeginHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		return false;
	}

	public virtual bool OnTapEndHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		return false;
	}

	public virtual bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		return false;
	}

	public virtual bool OnDragHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		return false;
	}

	public virtual bool OnRightMouseDownHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		return false;
	}

	public virtual bool OnMouseEnterHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		return false;
	}

	public virtual bool OnMouseLeaveHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		return false;
	}

	public virtual bool OnMouseMoveHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		return false;
	}
}
