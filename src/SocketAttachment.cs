using UnityEngine;

/// <summary>
/// Gathers the Socket components on this object and all its children when it starts.
/// </summary>
public class SocketAttachment : MonoBehaviour {

    // Use this for initialization
    void Start () {
        Socket[] sockets = gameObject.GetComponentsInChildren<Socket>();
        if (sockets.Length > 0) {
        }
    }

    // Update is called once per frame
    void Update () {
	
	}
}
