/*
 * Shows a mission's title, description and a row of progress dots, and asks the base panel for the
 * next panel when the next button is clicked. Init fills the display from the given mission data.
 */
using UnityEngine;

public class BattleProgressController : PanelAbstract 
{
	public GameObject nextButton;
	
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public ProgressDotController[] battleIndicatorDots;
	
	// Use this for initialization
	void Start () 
	{				
		UIEventListener.Get(nextButton).onClick += HandleClickEvent;
	}
	
	private void HandleClickEvent(GameObject go)
	{
		dispatchPanelStateEvent(PanelAbstract.PanelState.NextPanelRequested);
	}
	
	public void Init(MissionData data)	
	{
		titleLabel.text = data.Title;
		descriptionLabel.text = data.Description;
		
		int dotCount = battleIndicatorDots.Length;
		ProgressDotController dot;
		int completedCounter = data.BattlesComplete;
		int battleCount = data.GetBattleCount();
		
		// Dots past the battle count are hidden. With 2 battles complete, dots 0 and 1 are
		// Completed, dot 2 is Unlocked and the rest are Locked.
		for (int i=0; i<dotCount ;i++)
		{
			dot = battleIndicatorDots[i];
			dot.gameObject.SetActive(i < battleCount);
			
			if (i < completedCounter)
			{
				dot.SetState(ProgressDotController.States.Completed);
			}
			else if (i == completedCounter)
			{
				dot.SetState(ProgressDotController.States.Unlocked);
			}
			else 
			{
				dot.SetState(ProgressDotController.States.Locked);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
