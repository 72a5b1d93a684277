/*
 * Pushes the public color onto the sibling UIWidget every frame, so animating color recolours the
 * widget.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class ColorWrapper : MonoBehaviour {
	
	public Color color = Color.white;

	UIWidget mWidget;
	
	void Awake ()
	{
		mWidget = GetComponent<UIWidget>();
	}
	
	void Update()
	{
		mWidget.color = color;
	}
}
