/*
 * A question picker: one snapping scroll column filled from Questions.instance, where each item
 * carries its question id in an IDComponent. Snap changes store the item's id and text and raise
 * QuestionChangedEvent; closing raises it again with the stored values and then asks for the panel
 * to close.
 */
using UnityEngine;
using System.Collections.Generic;
using ConstructBotsUI;

public class PickQuestionPanel : PanelAbstract
{
	public GameObject closeButton;
	public GameObject forwardButton;
	public GameObject background;
	
	public UIDraggablePanelSnap leftPanelSnap;
	public UIDraggablePanel leftPanel;

	public UIGrid leftGrid;
	
	public GameObject textItemPrefab;
	
	/// <summary>
	/// Stays -1 until the first snap change, so the start-up event reports id -1 even though a
	/// question is shown.
	/// </summary>
	private int _selectedID = -1;
	private string _selectedQuestionText = string.Empty;
	
	public event QuestionChangedHandler QuestionChangedEvent;
	public int id { get { return _selectedID; } }
	public string question { get { return _selectedQuestionText; } }
	
	void Awake()
	{
		PopulateColumn(leftGrid, GetLeftList(), leftPanel);
	}
	
	// Use this for initialization
	void Start ()
	{
		Init();
		
		// add close button listener
		UIEventListener.Get(closeButton).onPress += OnButtonPress;
		UIEventListener.Get(forwardButton).onPress += OnButtonPress;
		leftPanelSnap.SnapDragPanelChangeEvent += HandleSnapSnapDragPanelChangeEvent;
		
		if(background != null) {
			UIEventListener.Get(background).onPress += OnButtonPress;
		}
		
		// initialize our snap panel
		leftPanelSnap.Init();
		
		// update our selected name to be the default selected values of our columns
		dispatchName(getSelectedName(), -1);
	}
	
	private void HandleSnapSnapDragPanelChangeEvent (UIDraggablePanelSnap panel, GameObject selectedItem)
	{
		// Every item built by PopulateColumn gets an IDComponent, so the id is read straight from
		// it.
		int id = selectedItem.GetComponent<IDComponent>().id;
		
		print("HandleSnapSnapDragPanelChangeEvent: id=" + id);
		
		_selectedID = id;
		_selectedQuestionText = selectedItem.GetComponent<UILabel>().text;
		
		dispatchName(getSelectedName(), id);
	}
	
	private void dispatchName(string name, int id)
	{
		print("dispatchName: name=" + name + ", id=" + id);
		// Unlike PickNamePanel, this stores nothing; the snap handler sets the state before
		// calling it.
		if(QuestionChangedEvent != null) {
			QuestionChangedEvent(this, name, id);
		}
	}
	
	private string getSelectedName()
	{
		return leftPanelSnap.selectedItem.GetComponent<UILabel>().text;
	}
	
	private void CleanupButton(GameObject btn)
	{
		UIEventListener.Get(btn).onPress -= OnButtonPress;
	}

	private void OnDestroy()
	{
		UIEventListener.Get(closeButton).onPress -= OnButtonPress;
		UIEventListener.Get(forwardButton).onPress -= OnButtonPress;
		if(background != null) {
			UIEventListener.Get(background).onPress -= OnButtonPress;
		}
		
		leftPanelSnap.SnapDragPanelChangeEvent -= HandleSnapSnapDragPanelChangeEvent;
	}
	
	private void OnButtonPress(GameObject go, bool isDown)
	{
		// Only releasing the close button does anything, and it resends the last snapped question
		// and id.
		if(!isDown) {
			if (go == closeButton) {
				// dispatch place holder name
				dispatchName(_selectedQuestionText, _selectedID);
				dispatchPanelStateEvent(PanelState.CloseRequested);
			}		
		}
	}
	
	private void PopulateColumn(UIGrid grid, List<QuestionData> questions, UIDraggablePanel panel)
	{
		foreach(QuestionData data in questions) {
			GameObject go = Instantiate(textItemPrefab) as GameObject;
			UILabel lbl = go.GetComponent<UILabel>();
			// A line width of 700 makes long question text wrap instead of running past the
			// column.
			lbl.lineWidth = 700;
			lbl.text = data.text;
			
			// The id travels with the item so the snap handler can recover which question was
			// chosen.
			IDComponent idComponent = go.AddComponent<IDComponent>();
			idComponent.id = data.id;
			
			go.transform.parent = grid.gameObject.transform;
			go.transform.localScale = new Vector3(30f, 30f, 1f);
			go.transform.localPosition = new Vector3(0, 0, -1f);
		}
		
		grid.Reposition();
	}
	
	private List<QuestionData> GetLeftList()
	{
		// Taken from the shared Questions instance, which must exist by the time this panel's
		// Awake runs.
		return Questions.instance.GetQuestions();
	}
}
