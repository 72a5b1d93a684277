/*
 * Moves the main camera to frame a clicked point and back again, tweening with iTween.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour 
{
	private Camera mainCamera;
	private Vector3 startPosition;
	
	public float cameraDistance = 5f;
	public float movementSpeedInSeconds = 1f;
	
	// Use this for initialization
	void Start () 
	{
		mainCamera = Camera.mainCamera;
		startPosition = mainCamera.transform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public void FocusOn(Vector3 pos)
	{
		Vector3 newPos = pos;
		// Stands the camera cameraDistance back along -z: point (1,2,0) with distance 5 gives
		// (1,2,-5).
		newPos.z -= cameraDistance;
		
		// Focusing again on the point the camera already frames sends it back to where it started.
		if(mainCamera.transform.position == newPos)
		{
			newPos = startPosition;
		}
		
		iTween.MoveTo(mainCamera.gameObject, newPos, movementSpeedInSeconds);
	}
}
