/*
 * Debug overlay that prints, in white at the top left of the screen, the name and local scale of
 * this object's first child on each GUI pass.
 */
using UnityEngine;

public class DisplayTransformInfo : MonoBehaviour {
	public DisplayTransformInfo()
	{
	}
	
	void OnGUI()
	{
		GUIStyle style = new GUIStyle();
		style.normal.textColor = Color.white;
		
		// Needs at least one child, or GetChild(0) fails.
		string copy = GetScaleCopy(this.transform.GetChild(0));
		GUI.Label(new Rect(0,0,200,3000), copy, style);
	}
	
	string GetTransformCopy(Transform tf)
	{
		Vector3 pos = tf.localPosition;
		Vector3 scale = tf.localScale;
		Vector3 rot = tf.localRotation.eulerAngles;

		// Multi-line layout of name, position, Euler rotation and scale.
		string format = "name: {0}\npos: {1}\nrot: {2}\nscale: {3}";
		return string.Format(format, tf.gameObject.name, pos.ToString(), rot.ToString(), scale.ToString());
	}
	
		string GetScaleCopy(Transform tf)
	{
		Vector3 scale = tf.localScale;

		return string.Format("name: {0}\nscale: {1}", tf.name, scale);
	}
}
