/*
 * Scrolls an NGUI grid so the child at a given index sits at the origin, by tweening the position
 * and then shifting the panel's clip range. ShowIndex called before Start only stores the index,
 * and Start applies it. int.MinValue marks that no index has been requested.
 */
using UnityEngine;

public class MoveToChild : MonoBehaviour {
	
	private int _index = int.MinValue;
	private bool _initialized;
	
	public void ShowIndex(int index)
	{
		print("ShowIndex: " + index);
		_index = index;
		if(_initialized){ MoveToIndex(); }
	}
	
	
	// Use this for initialization
	void Start () {
		_initialized = true;
		if(_index != int.MinValue){ MoveToIndex(); }
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Set in MoveToIndex and read by OnTweenFinished, so the tween callback relies on MoveToIndex
	/// having run.
	/// </summary>
	UIGrid grid;
	
	void MoveToIndex()
	{
		int childCount = gameObject.transform.childCount;
		grid = gameObject.GetComponent<UIGrid>();
		
		float cellSize = (grid.arrangement == UIGrid.Arrangement.Horizontal)? grid.cellWidth: grid.cellHeight;
		// For example, a horizontal grid with cellWidth 100 and index 3 moves to x = -300, and the
		// tween lasts 3 × 0.05 = 0.15 seconds.
		float posValue = cellSize * _index * -1;
		
		Vector3 pos =  gameObject.transform.localPosition;
		if(grid.arrangement == UIGrid.Arrangement.Horizontal)
		{
			pos.x = posValue;
		}
		else
		{
			pos.y = posValue;
		}
		float duration = _index * 0.05f;
		TweenPosition tween = TweenPosition.Begin(gameObject,duration,pos);
		tween.onFinished += OnTweenFinished;
		
	}
	
	void OnTweenFinished(UITweener tween)
	{
		// Unsubscribing here stops repeated moves from stacking handlers on the same tween
		// component.
		tween.onFinished -= OnTweenFinished;
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		
		Vector4 clipRange = panel.clipRange;		
		Vector3 pos =  gameObject.transform.localPosition;
		if(grid.arrangement == UIGrid.Arrangement.Horizontal)
		{
			// Negating the position, x = -300 gives clip x = 300, keeps the clip window over the
			// area now visible.
			clipRange.x = pos.x * -1;
		}
		else
		{
			clipRange.y = pos.y * -1;
		}
		
		panel.clipRange = clipRange;
	}
	
	
	
}
