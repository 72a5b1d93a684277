/*
 * Spins a robot about the world vertical axis from horizontal touch or mouse drags, except when
 * rotation is disabled or the pointer is over UI, and can tween it back to its starting angle.
 */
using UnityEngine;
public class RotateRobot : MonoBehaviour {

    public Transform robot;
	Vector3 _initialRotation;
	public float speed = .1f;

	private bool _rotationEnabled = true;
	
	/// <summary>
	/// Speed is tripled once here, so the inspector value is a third of the rate actually used; the
	/// default .1 becomes .3.
	/// </summary>
	void Start () {
	_initialRotation = robot.transform.rotation.eulerAngles;
	speed *= 3;
	}
	
	// Update is called once per frame
	void Update () {

		if(!_rotationEnabled || UICamera.hoveredObject != null) {
			return;
		}
		if (Input.touchCount > 0) {
            if (Input.GetTouch(0).phase == TouchPhase.Moved) {
	            Vector2 touchDeltaPosition = Input.GetTouch(0).deltaPosition;
	            robot.RotateAround(Vector3.up, speed * touchDeltaPosition.x * -1);
            }            
        } if (Input.touchCount == 0 && Input.GetMouseButton(0)) {
	       	robot.RotateAround(Vector3.up, speed * Input.GetAxis("Mouse X") * -10);
        }
	}
	
	public void ResetRotation() {
		// Tween time is speed times ten, so the default .1 (tripled to .3) gives a three-second
		// return.
		iTween.RotateTo(robot.gameObject, _initialRotation, speed * 10);
	}

	public void SetRotationEnabled(bool isEnabled){	
		_rotationEnabled = isEnabled;
		if(!isEnabled) {
			ResetRotation();
		}
	}
}
