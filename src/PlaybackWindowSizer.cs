/*
 * Draws the current screen size as plain text in the top-left corner, in edit mode as well, but
 * only inside the Windows or macOS editor.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class PlaybackWindowSizer : MonoBehaviour {
    
	static KeyValuePair<int,int>[] resolutions = new KeyValuePair<int, int>[0];
	
	
	void OnGUI(){
		if(Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor) return;
		GUIStyle s = new GUIStyle();
		GUI.Label(new Rect(0, 0, 200, 20), Screen.width + "x" + Screen.height, s);
	}
}
