using UnityEngine;

/// <summary>
/// Activates or deactivates the target object when the button is clicked.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	/// <summary>
	/// GameObject to activate / deactivate.
	/// </summary>

	public GameObject target;

	/// <summary>
	/// State that the object will be set to.
	/// </summary>

	public bool state = true;

	/// <summary>
	/// Each click sets target to state instead of toggling it; with no target, nothing happens.
	/// </summary>
	void OnClick ()
	{
		if (target != null) NGUITools.SetActive(target, state);
	}
}
