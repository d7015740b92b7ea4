using UnityEngine;

/// <summary>
/// The camera of the ui prefab. Floating, it follows the active controller of the location along
/// x; else it stays where the location put it.
/// </summary>
public class MainCamera : MonoBehaviour
{
	public float followSpeed = 4f;
	private bool floating = false;

	public void SetFloating(bool floating)
	{
		this.floating = floating;
		if (!floating)
		{
			Vector3 position = transform.position;
			position.x = 0f;
			position.y = 0f;
			transform.position = position;
		}
	}

	void Update()
	{
		if (!floating || null == Main.scene)
			return;
		SceneObject controller = Main.scene.FindSceneObject(Main.scene.GetActiveController().GetHashCode());
		if (null == controller)
			return;
		Vector3 position = transform.position;
		position.x = Mathf.Lerp(position.x, controller.transform.position.x, Utils.Saturate(followSpeed * Time.deltaTime));
		transform.position = position;
	}
}
