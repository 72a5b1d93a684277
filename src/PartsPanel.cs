/*
 * Two serializable groups of panel references, each showing or hiding all of its members together
 * with one SetActive call. The first group holds the stats, clear/help buttons and cost/bank
 * labels and icons; the second holds the animation-mode controls.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TransformerCraftLib;

[System.Serializable]
public class EditingParts
{
	public Transform stats = null;
	public Transform clearButton = null;
	public Transform helpButton = null;

	public GameObject botCostLabel = null;
	public GameObject botCostIcon = null;
	public GameObject bankLabel = null;
	public GameObject bankIcon = null;

	/// <summary>
	/// Every field must be assigned in the inspector, because a null reference throws here and
	/// leaves later members untoggled.
	/// </summary>
	public void SetActive (bool active)
	{
		stats.gameObject.SetActive(active);
		clearButton.gameObject.SetActive(active);
		helpButton.gameObject.SetActive(active);

		botCostLabel.SetActive(active);
		botCostIcon.SetActive(active);
		bankLabel.SetActive(active);
		bankIcon.SetActive(active);
	}
}

[System.Serializable]
public class AnimationParts
{
	public Transform leftAnimationButtons = null;
	public Transform partListButton = null;
	public Transform shareButton = null;
	public Transform moveText = null;

	public void SetActive (bool active)
	{
		leftAnimationButtons.gameObject.SetActive(active);
		partListButton.gameObject.SetActive(active);
		shareButton.gameObject.SetActive(active);
		moveText.gameObject.SetActive(active);
	}
}
