/*
 * Panel with next and back buttons that turns their clicks into next-panel or previous-panel
 * requests through the base panel's state event.
 */
using UnityEngine;
public class ReadyToPurchasePanel : PanelAbstract {
    public GameObject nextButton;
    public GameObject backButton;
    
	void Start () {
        UIEventListener.Get(nextButton).onClick += onClick;
        UIEventListener.Get(backButton).onClick += onClick;
	}
    
    /// <summary>
    /// Unsubscribes exactly what Start added, so later clicks no longer reach this destroyed
    /// panel's onClick.
    /// </summary>
    void OnDestroy () {
        UIEventListener.Get(nextButton).onClick -= onClick;
        UIEventListener.Get(backButton).onClick -= onClick;
	}
    
	// Update is called once per frame
	void Update () {
	
	}
    
    void onClick(GameObject go) {
        if (go == nextButton){
			dispatchPanelStateEvent(PanelState.NextPanelRequested);
			return;
        }
        
        if (go == backButton){
			dispatchPanelStateEvent(PanelState.PreviousPanelRequested);
			return;
        }
    }
	
	/// <summary>
	/// An inactive next button can't be clicked, so disabling it also blocks the next-panel
	/// request.
	/// </summary>
	public void SetNextButtonEnabled(bool enabled){
		nextButton.SetActive(enabled);
	}
}
