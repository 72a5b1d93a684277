using UnityEngine;

/// <summary>
/// Needs a BoxCollider and an object named "CameraManager" in the scene.
/// </summary>
public class CameraFocusBehavior : MonoBehaviour 
{
	private CameraManager cameraManager;
	private Vector3 colliderCenter;
	
	// Use this for initialization
	void Start () 
	{
		cameraManager = GameObject.Find("CameraManager").GetComponent<CameraManager>();
		BoxCollider col = gameObject.GetComponent<BoxCollider>();
		// Center is in the collider's local space.
		colliderCenter = col.center;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}


	void OnMouseUp()
	{
		// Uses OnMouseUp, so the focus happens on release over the collider.
		cameraManager.FocusOn(transform.TransformPoint(colliderCenter));
	}
}
