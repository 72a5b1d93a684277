using UnityEngine;

/// <summary>
/// Shows the name and scale of the first child in the top-left corner.
/// </summary>
public class DisplayTransformInfo : MonoBehaviour {
	public DisplayTransformInfo()
	{
	}
	
	void OnGUI()
	{
		GUIStyle style = new GUIStyle();
		style.normal.textColor = Color.white;
		
		Transform tfm = this.transform;
		// Throws when the object has no children.
		string copy = GetScaleCopy(tfm.GetChild(0));
		GUI.Label(new Rect(0,0,200,3000), copy, style);
	}
	
	string GetTransformCopy(Transform tf)
	{
		Vector3 pos = tf.localPosition;
		Vector3 scale = tf.localScale;
		Vector3 rot = tf.localRotation.eulerAngles;

		string temp = "name: {0}\npos: {1}\nrot: {2}\nscale: {3}";
		string copy = string.Format(temp, tf.gameObject.name, pos.ToString(), rot.ToString(), scale.ToString());
		
		return copy;
	}
	
		string GetScaleCopy(Transform tf)
	{
		Vector3 scale = tf.localScale;

		string copy = string.Format("name: {0}\nscale: {1}", tf.name, scale);
		
		return copy;
	}
}
