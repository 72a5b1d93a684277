/*
 * Drives a screen that lists missions as buttons, then the battles of the chosen mission, then a
 * final step that saves user data. Start launches a coroutine that waits until DataManager reports
 * ready, finds the data manager and panel, and enters the first state. Each state change goes
 * through SetCurrentState, which ignores repeats and otherwise clears every button before building
 * the next set. Each button's data is kept in a table keyed by the button object, so OnButtonPress
 * can tell what was pressed, and presses act on release only.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleMissionSelectScene : MonoBehaviour
{
	public GameObject buttonPrefab;
	public GameObject homeButton;
	
	private DataManager _data;
	private List<GameObject> _buttons;
	private Hashtable _buttonTable;
	private UIPanel _panel;
	
	private GameObject _buttonHolder;
	
	/// <summary>
	/// Creates the holder lazily on first use, parented to the panel and anchored to the top of the
	/// UI camera, so _panel must already be set by Init before the first button is built. Later
	/// calls return the same object.
	/// </summary>
	private GameObject ButtonHolder 
	{
		get 
		{
			if (_buttonHolder != null)
			{
				return _buttonHolder;
			}
			
			_buttonHolder = new GameObject("Button Holder");
			UIAnchor anchor = _buttonHolder.AddComponent<UIAnchor>();
			
			_buttonHolder.transform.parent = _panel.transform;
			Camera camera = GameObject.Find("/UI Root (2D)").GetComponentInChildren<Camera>();
			
			anchor.uiCamera = camera;
			anchor.side = UIAnchor.Side.Top;
			
			return _buttonHolder;
		}
	}
	
	private MissionSelectStates _currentState;
	
	public enum MissionSelectStates
	{
		NullState,
		MissionSelect,
		BattleSelect,
		BotSelect
	}
	
	/// <summary>
	/// Returning early on an unchanged state keeps a repeated call from tearing down and rebuilding
	/// the same buttons.
	/// </summary>
	public void SetCurrentState(MissionSelectStates state)
	{
		if (_currentState == state)
			return;
		
		_currentState = state;
		
		UpdateState();			
	}
	
	// Use this for initialization
	void Start () 
	{
		StartCoroutine("Init");
	}
	
	IEnumerator Init()
	{
		while (!DataManager.GetIsReady())
		{
			yield return null;
		}

		GameObject go = GameObject.Find("/GameManagers");
		_data = go.GetComponent<DataManager>();
											
		GameObject panelObj = GameObject.Find("Panel");		
		_panel = panelObj.GetComponent<UIPanel>();
		
		_buttons = new List<GameObject>();
		_buttonTable = new Hashtable();
		
		// Entering MissionSelect here, after the list and table exist, builds the first buttons;
		// ClearButtons needs both collections to be non-null.
		SetCurrentState(MissionSelectStates.MissionSelect);
														
		UIEventListener.Get(homeButton).onPress += OnButtonPress;
	}
	
	
	
	private void UpdateState()
	{	
		// Old buttons are removed before any new ones are made, so each state shows only its own
		// buttons and BotSelect ends up with none.
		ClearButtons();
		
		switch (_currentState)
		{
			case MissionSelectStates.MissionSelect:
				
				ShowMissionSelectState();
				
				break;
				
			case MissionSelectStates.BattleSelect:
			
				ShowBattleSelectState();
			
				break;
				
			case MissionSelectStates.BotSelect:
			
				ShowBotSelectState();
			
				break;
		}
	}
	
	private void ShowMissionSelectState()
	{
		int count = _data.GetMissionDataCount();
		
		if (count > 0)
		{
			for (int i=0; i<count; i++)
			{
				MissionData data = _data.GetMissionData(i);
				
				GameObject go = NGUITools.AddChild(_panel.gameObject, buttonPrefab);
				
				go.transform.parent = ButtonHolder.transform;
				
				Vector3 t = go.transform.localPosition;
				// Mission buttons stack downward one per row: i = 0 gives y = -0.2, i = 2 gives y
				// = -0.6.
				t.y = -0.2f * (i + 1);
				go.transform.localPosition = t;
				
				UILabel label = go.GetComponentInChildren<UILabel>();
				label.text = data.Title;
							
				_buttons.Add(go);
				_buttonTable[go] = data;				
				
				UIEventListener.Get(go).onPress += OnButtonPress;
			}
		}
	}
	
	private void ShowBattleSelectState()
	{
		print ("show battle select state");
		
		// Reads the mission that OnButtonPress stored just before switching to BattleSelect.
		int count = _currentMission.GetBattleCount();

		if (count > 0)
		{
			for (int i=0; i<count; i++)
			{
				BattleData data = _currentMission.GetBattle(i);
				
				GameObject go = NGUITools.AddChild(_panel.gameObject, buttonPrefab);
				
				go.transform.parent = ButtonHolder.transform;
				
				Vector3 t = go.transform.localPosition;
				// Battles fill two columns of five: i = 3 lands at x -0.5, y -0.8, and i = 7 at x
				// 0.5, y -0.6. Indices 10 and up reuse the positions of 5 to 9.
				t.y = -0.2f * ((i % 5) + 1);
				t.x = i > 4 ? 0.5f : -0.5f;
				go.transform.localPosition = t;
				
				UILabel label = go.GetComponentInChildren<UILabel>();
				label.text = i.ToString();
							
				_buttons.Add(go);
				_buttonTable[go] = data;							
				
				UIEventListener.Get(go).onPress += OnButtonPress;
			}
		}
	}
	
	private void ShowBotSelectState()
	{
		DataManager.Instance.SaveUserData();
	}
	
	private void ClearButtons()
	{
		foreach (GameObject go in _buttons)
		{
			// Each handler is detached before its button is destroyed, then both collections are
			// emptied so the table keeps no keys for destroyed buttons.
			UIEventListener.Get(go).onPress -= OnButtonPress;
			
			NGUITools.DestroyImmediate(go);
		}
		
		_buttonTable.Clear();
									
		_buttons.Clear();
	}
	
	private BattleData _currentBattle;
	private MissionData _currentMission;
	
	private void OnButtonPress(GameObject go, bool isDown)
	{
		// Acting on release only gives one action per press-and-release.
		if (isDown)
			return;
		
		if (go == homeButton)
		{		
			SceneManager.Instance.ShowScene(SceneManager.Scene.Menu);
			
			return;	
		}
		
		switch (_currentState)
		{
			case MissionSelectStates.MissionSelect:
			
				// The cast takes the MissionData stored against this button when it was built;
				// ShowBattleSelectState then reads it.
				_currentMission = (MissionData)_buttonTable[go];
			
				SetCurrentState(MissionSelectStates.BattleSelect);
								
				break;
				
			case MissionSelectStates.BattleSelect:
			
				_currentBattle = (BattleData)_buttonTable[go];
			
				print ("battle: " + _currentBattle);
				
				SetCurrentState(MissionSelectStates.BotSelect);
			
				break;
				
			case MissionSelectStates.BotSelect:
				
				break;
		}
	}
	
	
	// Update is called once per frame
	void Update () 
	{
				
	}
	
	void OnDestroy()
	{
		// Removes the home-button handler added in Init.
		UIEventListener.Get(homeButton).onPress -= OnButtonPress;	
	}
}
