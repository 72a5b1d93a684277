using UnityEngine;
/// <summary>
/// Holds camera, center and speed settings only; no behaviour is attached yet.
/// </summary>
public class RotateRobotCamera : MonoBehaviour {

		public Camera _camera;
		
		public Vector3 _centerPoint;
		public float _speed = .01f;
		
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
