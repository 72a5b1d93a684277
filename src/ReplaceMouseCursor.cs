/*
 * Swaps the cursor for a custom texture while the pointer is over this object's collider, and
 * restores the system default cursor when it leaves.
 */
using UnityEngine;
public class ReplaceMouseCursor : MonoBehaviour {

	public Texture2D _cursorTexture;
	public Texture2D _cursorOverTexture;
	public CursorMode _cursorMode = CursorMode.Auto;
	public Vector2 _hotspot = Vector2.zero;
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnMouseEnter(){
		print("set cursor");
		Cursor.SetCursor(_cursorTexture, _hotspot, _cursorMode);
	}
	
	void OnMouseExit(){
		print("re set cursor");
		Cursor.SetCursor(null, Vector2.zero, _cursorMode);
	}
}
