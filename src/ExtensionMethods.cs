/*
 * Transform and MonoBehaviour helpers: reparenting that can keep local values, and formatted
 * logging.
 */
using UnityEngine;

public static class ExtensionMethods
{
    public static void SetParent(this Transform trans, Transform parent, bool maintainTransform)
	{
	    if (maintainTransform)
		{
		    // Assigning parent alone keeps the world pose; restoring the saved local values
		    // instead keeps the same offsets under the new parent.
		    var pos = trans.localPosition;
		    var scale = trans.localScale;
		    var rotation = trans.localRotation;
		
		    trans.parent = parent;
		
		    trans.localPosition = pos;
		    trans.localScale = scale;
		    trans.localRotation = rotation;
		}
		else
		{
		    trans.parent = parent;
		}
	}
	
	public static void print(this MonoBehaviour mono, string format, params object[] args)
	{
		Debug.Log(string.Format(format, args));
	}
}
