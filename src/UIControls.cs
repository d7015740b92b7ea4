using UnityEngine;

/// <summary>
/// A button whose look is a list of sprite frames: frame 0 off, frame 1 on. With enableSpeed the
/// pointer over it tints it with speedColor.
/// </summary>
public class UISpeedButton : UIControl
{
	public bool enableSpeed = true;
	public Color speedColor = Color.white;
	public Sprite[] frames;

	private bool animateFrames;

	/// <summary>
	/// Takes the sprites named name_... (all when name is null) as its frames and shows frame;
	/// animate cycles through them. False when none was taken.
	/// </summary>
	public bool AssignSprites(Sprite[] sprites, string name, int frame = 0, bool animate = false)
	{
		if (!Utils.AssignSprites(sprites, ref frames, name, 0, 0))
			return false;
		animateFrames = animate;
		ShowFrame(frames[Mathf.Min(frame, frames.Length - 1)]);
		return true;
	}

	public void SetOn()
	{
		if (null != frames && frames.Length > 1)
			ShowFrame(frames[1]);
	}

	public void SetOff()
	{
		if (null != frames && frames.Length > 0)
			ShowFrame(frames[0]);
	}

	/// <summary>
	/// A named animation where there is one; else "on" and "off" show frame 1 and 0, and any
	/// other state is only kept as the current one.
	/// </summary>
	public override float PlayAnimation(int id)
	{
		if (null != FindAnimation(id))
			return base.PlayAnimation(id);
		if ("ON".GetHashCode() == id || "on".GetHashCode() == id)
			SetOn();
		else if ("OFF".GetHashCode() == id || "off".GetHashCode() == id)
			SetOff();
		currentAnimation = id;
		return 0f;
	}

	public override void SceneObjectUpdate()
	{
		base.SceneObjectUpdate();
		if (animateFrames && null != frames && frames.Length > 0)
			ShowFrame(frames[(int)(Main.instance.TimeSinceAppStart() * 8) % frames.Length]);
	}

	public override bool OnMouseEnterHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		Tint(enableSpeed ? speedColor : Color.white);
		return false;
	}

	public override bool OnMouseLeaveHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		Tint(Color.white);
		return false;
	}

	void Tint(Color color)
	{
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		if (null != spriteRenderer)
		{
			color.a = spriteRenderer.color.a;
			spriteRenderer.color = color;
		}
	}
}

/// <summary>
/// A control that writes a text over itself. Its label, where set, is the string key the text
/// follows when the language changes.
/// </summary>
public class UITextButton : UIControl
{
	public string text;
	public float fontSize = 20f;

	public void SetText(string text)
	{
		this.text = text;
	}

	/// <summary>
	/// Sets the text for good: a language change no longer replaces it.
	/// </summary>
	public void SetTextHard(string text)
	{
		label = null;
		this.text = text;
	}

	public override void UpdateText()
	{
		base.UpdateText();
		if (!string.IsNullOrEmpty(label) && null != Main.strings)
			text = Main.strings.TranslateString(label);
	}

	public void OnGUI()
	{
		if (!Visible || string.IsNullOrEmpty(text) || null == Camera.main)
			return;
		GUIStyle style = GUI.skin.GetStyle("Label");
		style.alignment = TextAnchor.MiddleCenter;
		style.fontSize = Main.ui.FindFontSize(fontSize);
		style.wordWrap = true;
		style.font = Main.ui.GetFont();
		style.normal.textColor = Color.white;
		Vector3 center = Camera.main.WorldToScreenPoint(FindCenter());
		float w = Screen.width * 0.5f;
		float h = style.CalcHeight(new GUIContent(text), w);
		GUI.Label(new Rect(center.x - w * 0.5f, Screen.height - center.y - h * 0.5f, w, h), text);
	}
}

/// <summary>
/// A value of 0..1 set from where the pointer presses or drags along its width.
/// </summary>
public class UISlider : UIControl
{
	public float value = 1f;

	public float GetValue()
	{
		return value;
	}

	public void SetValue(float value)
	{
		this.value = Utils.Saturate(value);
	}

	void FollowPointer(Vector2 pointerPosition)
	{
		Bounds bounds = GetComponent<Renderer>().bounds;
		if (bounds.size.x > 0f)
			SetValue((pointerPosition.x - bounds.min.x) / bounds.size.x);
	}

	public override bool OnTapBeginHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		FollowPointer(pointerPosition);
		return false;
	}

	public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		FollowPointer(pointerPosition);
		return false;
	}

	public override bool OnDragHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		FollowPointer(pointerPosition);
		return false;
	}
}

/// <summary>
/// Covers the screen: fades in showing a text, posts its event to the ui (the menu that asked
/// does the work then), and fades out.
/// </summary>
public class UIFader : UIControl
{
	private string text;
	private string eventName;

	/// <summary>
	/// Returns the time until the event is posted.
	/// </summary>
	public float Set(int textId, string eventName, bool fadeIn)
	{
		text = Main.strings.GetString(textId);
		this.eventName = eventName;
		Show(true, fadeIn);
		return fadeIn ? fadeTime : 0f;
	}

	public float GetFadeInTime()
	{
		return fadeTime;
	}

	public void Remove()
	{
		eventName = null;
		Show(false, false);
	}

	public bool Completed()
	{
		return null == eventName && !gameObject.activeSelf;
	}

	public override void SceneObjectUpdate()
	{
		base.SceneObjectUpdate();
		if (null != eventName && Visible && attenuation >= 1f)
		{
			string posted = eventName;
			eventName = null;
			Main.ui.PostEvent(posted);
			Show(false, true);
		}
	}

	public void OnGUI()
	{
		if (string.IsNullOrEmpty(text))
			return;
		GUIStyle style = GUI.skin.GetStyle("Label");
		style.alignment = TextAnchor.MiddleCenter;
		style.fontSize = Main.ui.FindFontSize(28f);
		style.normal.textColor = new Color(1f, 1f, 1f, attenuation);
		GUI.Label(new Rect(0, 0, Screen.width, Screen.height), text);
	}
}

/// <summary>
/// A full-screen animation that the scenarios play; it hides once it has played to its end.
/// </summary>
public class UIAnim : UIControl
{
	public float PlayAnim(int id)
	{
		return PlayAnimation(id);
	}

	public void StopAnim()
	{
		SkipAnimation();
		currentAnimation = -1;
	}

	public override void SceneObjectUpdate()
	{
		base.SceneObjectUpdate();
		if (Visible && -1 != currentAnimation && !ListenAnimation())
		{
			StopAnim();
			Show(false, false);
		}
	}
}

/// <summary>
/// Plays for duration seconds once shown, then hides; a tap ends it early. With newGameOnEnd the
/// end starts a new game.
/// </summary>
public class UIVideo : UIControl
{
	public float duration = 5f;
	public bool newGameOnEnd = false;

	private float startTime;

	public override void Show(bool show, bool attenuate = true)
	{
		if (show && !Visible)
			startTime = Main.instance.TimeSinceAppStart();
		base.Show(show, attenuate);
	}

	public void Stop()
	{
		Show(false, false);
	}

	void End()
	{
		Stop();
		if (newGameOnEnd)
			Main.instance.NewGame();
	}

	public override void SceneObjectUpdate()
	{
		base.SceneObjectUpdate();
		if (Visible && Main.instance.TimeSinceAppStart() - startTime >= duration)
			End();
	}

	public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		End();
		return true;
	}
}
