/*
 * Looks animations up by the hash code of their name, shows the first sprite at once and returns
 * the length, and Update then picks each sprite from the time since the start.
 */
using System;
using UnityEngine;

/// <summary>
/// Plays named sprite animations on its SpriteRenderer.
/// </summary>
public class AnimatedSceneObject : BaseAnimatedSceneObject
{
	[Serializable]
	public class SpriteAnimation
	{
		public string name;
		public Sprite[] sprites;
		public float frameRate = 8;
		public bool loop = false;
	}

	public SpriteAnimation[] animations;

	private SpriteAnimation playing;
	private float playStart;

	protected SpriteAnimation FindAnimation(int id)
	{
		if (null == animations)
			return null;
		foreach (SpriteAnimation a in animations)
		{
			if (null != a.name && a.name.GetHashCode() == id)
				return a;
		}
		return null;
	}

	public override float PlayAnimation(int id)
	{
		SpriteAnimation a = FindAnimation(id);
		// Without sprites nothing changes: the previous animation keeps playing and the length is
		// 0.
		if (null == a || null == a.sprites || 0 == a.sprites.Length)
			return 0f;
		currentAnimation = id;
		playing = a;
		playStart = Time.time;
		ShowFrame(a.sprites[0]);
		return AnimationLength(a);
	}

	static float AnimationLength(SpriteAnimation a)
	{
		// E.g. 8 sprites at 8 frames a second last 1 second; a rate of 0 or less gives 0.
		return a.frameRate > 0 ? a.sprites.Length / a.frameRate : 0f;
	}

	public override bool ListenAnimation()
	{
		return null != playing && !playing.loop && Time.time - playStart < AnimationLength(playing);
	}

	public override bool SkipAnimation()
	{
		if (!ListenAnimation())
			return false;
		// Moving the start back by the whole length makes Update hold the last sprite from now on.
		playStart = Time.time - AnimationLength(playing);
		ShowFrame(playing.sprites[playing.sprites.Length - 1]);
		return true;
	}

	protected void ShowFrame(Sprite sprite)
	{
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		if (null != spriteRenderer)
			spriteRenderer.sprite = sprite;
	}

	void Update()
	{
		if (null == playing)
			return;
		// E.g. 0.6 s at 8 frames a second is sprite 4; loops wrap, the others stay on their last
		// sprite.
		int frame = (int)((Time.time - playStart) * playing.frameRate);
		if (playing.loop)
			frame %= playing.sprites.Length;
		else if (frame >= playing.sprites.Length)
			frame = playing.sprites.Length - 1;
		ShowFrame(playing.sprites[frame]);
	}
}
