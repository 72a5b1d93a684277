using UnityEngine;

public class BattleIntroController : PanelAbstract
{
	// Use this for initialization
	void Awake ()
    {
    }
    
    void Start()
    {
    }

	// Update is called once per frame
	void Update ()
    {
	
	}

    
    void OnDestroy()
    {
        
    }
    
    /// <summary>
    /// Moves the panel flow to the next panel when the intro animation has finished.
    /// </summary>
    public void OnAnimationComplete()
    {
        dispatchPanelStateEvent(PanelAbstract.PanelState.NextPanelRequested);
    }
}
