/*
 * Intro panel that shows two supplied textures and, three seconds after it starts, raises a
 * completion event carrying itself so the owner can move on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class PredakingIntroController : PanelAbstract {
    
	public event PredakingIntroCompleteHandler PredakingIntroCompleteEvent;
	public delegate void PredakingIntroCompleteHandler (PredakingIntroController controller);
	
    public MeshRenderer _backgroundRenderer;
    public MeshRenderer _predakingRenderer;
    
	public void Init(Texture2D predaking, Texture2D background){
		_backgroundRenderer.material.mainTexture = background;
		_predakingRenderer.material.mainTexture = predaking;
	}
	
	/// <summary>
	/// The event fires once, from this coroutine; if nobody has subscribed by then, nothing
	/// happens.
	/// </summary>
	IEnumerator Start () {
		yield return new WaitForSeconds(3);
		if(PredakingIntroCompleteEvent != null){
			PredakingIntroCompleteEvent(this);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
