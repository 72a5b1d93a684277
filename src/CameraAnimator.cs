using UnityEngine;

/// <summary>
/// Moves this object with iTween and can return it to where it began.
/// </summary>
public class CameraAnimator : MonoBehaviour
{
	private Vector3 _originalPosition;
	private float _tweenSpeed = 1f;
	
	// Use this for initialization
	void Start ()
	{
		// Captured once in Start; Reset always returns here.
		_originalPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void AnimateTo(Vector3 pos)
	{
		iTween.MoveTo(gameObject, pos, _tweenSpeed);
	}
	
	public void Reset()
	{
		iTween.MoveTo(gameObject, _originalPosition, _tweenSpeed);
	}
}
