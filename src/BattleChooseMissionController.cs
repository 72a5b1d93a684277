/*
 * A panel with one coroutine that waits a given number of seconds and then dispatches a request
 * for the next panel.
 */
using UnityEngine;
using System.Collections;

public class BattleChooseMissionController : PanelAbstract {

    public BattleChooseMissionController ()
    {
    }
    
    void Start () {
        
    }

    private IEnumerator WaitAndLeave (float timeInSeconds)
    {
        yield return new WaitForSeconds(timeInSeconds);
        this.dispatchPanelStateEvent(PanelState.NextPanelRequested);
    }
    
    // Update is called once per frame
    void Update () {

    }
}
