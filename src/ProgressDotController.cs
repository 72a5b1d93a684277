/*
 * Switches a progress dot between three looks by turning on exactly one of its three indicator
 * objects for the given state.
 */
using UnityEngine;

public class ProgressDotController : MonoBehaviour {
	
	public enum States { Locked, Unlocked, Completed };
	
	public GameObject deactivateIndicator;
    public GameObject offIndicator;
	public GameObject onIndicator;
	
	/// <summary>
	/// Locked shows offIndicator, Unlocked shows onIndicator and Completed shows
	/// deactivateIndicator; the other two are always turned off, so states can be set in any order.
	/// </summary>
	public void SetState(States state){
		switch(state){
			case States.Locked:
				deactivateIndicator.SetActive(false);
				offIndicator.SetActive(true);
				onIndicator.SetActive(false);
				break;
			case States.Unlocked:
				deactivateIndicator.SetActive(false);
				offIndicator.SetActive(false);
				onIndicator.SetActive(true);
				break;
			case States.Completed:
				deactivateIndicator.SetActive(true);
				offIndicator.SetActive(false);
				onIndicator.SetActive(false);
				break;
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
