using UnityEngine;

/// <summary>
/// An object of a location or of the ui: Scene and UI call the three SceneObject steps, the
/// scenarios play its animations.
/// </summary>
public class SceneObject : MonoBehaviour
{
	public bool colliderHighlight = false;

	public virtual void SceneObjectInitialize()
	{
	}

	public virtual void SceneObjectSetup()
	{
	}

	public virtual void SceneObjectUpdate()
	{
	}

	/// <summary>
	/// Stops whatever the object plays, before it is hidden.
	/// </summary>
	public virtual void Clear()
	{
		SkipAnimation();
	}

	/// <summary>
	/// A component of the child of that name (a path with '/'), or of any object below.
	/// </summary>
	public T GetObject<T>(string childName, bool logMissing = true) where T : Component
	{
		Transform child = transform.Find(childName);
		if (null == child)
			child = FindDeep(transform, childName);
		T found = null != child ? child.GetComponent<T>() : null;
		if (null == found && logMissing)
			Debug.LogWarning("SceneObject::GetObject: " + name + " has no " + childName);
		return found;
	}

	static Transform FindDeep(Transform parent, string childName)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == childName)
				return child;
			child = FindDeep(child, childName);
			if (null != child)
				return child;
		}
		return null;
	}

	/// <summary>
	/// Returns the animation's length in seconds, 0 where the object has no such animation.
	/// </summary>
	public virtual float PlayAnimation(int id)
	{
		return 0f;
	}

	/// <summary>
	/// Jumps to the end of the animation playing; true when one was playing.
	/// </summary>
	public virtual bool SkipAnimation()
	{
		return false;
	}

	/// <summary>
	/// True while an animation plays.
	/// </summary>
	public virtual bool ListenAnimation()
	{
		return false;
	}
}

public class BaseAnimatedSceneObject : SceneObject
{
	protected int currentAnimation = -1;

	/// <summary>
	/// The hash of the name of the animation shown last, -1 before any.
	/// </summary>
	public int GetCurrentAnimation()
	{
		return currentAnimation;
	}
}
