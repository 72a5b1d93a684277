/*
 * Runs the battle scene as a small state machine over panels. Start waits for DataManager, starts
 * music and remembers whether the mission was already complete; door events then move it to Game
 * after the intro, and from GameOver to Reward or BattleEnd once the doors close. Each state
 * change instantiates a panel prefab and swaps it in by hiding the old panel first, showing the
 * new one only after the old one reports Hidden. Panel events record the battle result, credit
 * coins, report to the server and finally switch scenes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattlePageController : MonoBehaviour {

	/// <summary>
	/// Declaration order matters: NextState and PreviousState step by the underlying integer, so
	/// Game is followed by GameOver, then Reward, then BattleEnd.
	/// </summary>
	private enum States
	{
		NullState,
		Game,
		GameOver,
		Reward,
		BattleEnd
    }
	
    #region Public property declarations

    public AudioClip winAudio;
	public AudioClip loseAudio;
	public AudioClip battleLoopEndAudio;
	public AudioClip battleLoopAudio;
    public BattleDoorController doorController;
    public BattlePagePanelPrefabs prefabs;

    public Transform panelParent;
    public GameObject missionBackgroundHolder;

    public UILabel winLabel;
    public UILabel loseLabel;

    #endregion

    #region Private class variables

    private States _currentState;
    private PanelAbstract _currentPanel;
    private PanelAbstract _nextPanel;
    /// <summary>
    /// Whether the mission was complete before this battle; Reward is shown only when this battle
    /// is the one that completed it.
    /// </summary>
    private bool _missionAlreadyComplete;

    private static string KEY_COINS = "coins";
    private static string KEY_CODE = "code";
    private static string KEY_MESSAGE = "message";
    
	#endregion
	
	#region Private input variables

	/// <summary>
	/// The choice made on the end panel, kept so the server callbacks can switch to the matching
	/// scene.
	/// </summary>
	private BattleEndController.BattleEndTypes _battleEndCloseType;

    #endregion

    #region Body

    /// <summary>
    /// Runs as a coroutine, checking once per frame until DataManager reports ready, so nothing
    /// below touches mission data before then.
    /// </summary>
    IEnumerator Start () {
        while (!DataManager.GetIsReady())
            yield return null;

		AudioMananger.PlayLoop(battleLoopAudio);
		
        if(doorController != null) {
			doorController.gameObject.SetActive(true);
			doorController.DoorStateChangeEvent += HandleDoorStateChangeEvent;
		}
		
		//Without going through the mission select just for development purposes.
		CurrentMission mission = DataManager.Instance.GetCurrentMission();
		if(mission == null)
		{
			DataManager.Instance.StartNewMission();
			mission = DataManager.Instance.GetCurrentMission();
			mission.missionData = DataManager.Instance.GetMissionData(0); //for testing
			mission.battleData = mission.missionData.GetBattle(0);	//for testing
			mission.bots = new List<BotData>() { DataManager.User.GetBot(0) }; //for testing
		}
		// Read before any battle is played, so a later check can tell a mission completed just now
		// from one completed earlier.
		_missionAlreadyComplete = mission.missionData.GetMissionComplete();
		
		string bgPath = mission.missionData.GetBGImagePath();
		Texture2D bgTex = AssetManager.Instance.LoadTexture(bgPath);
        missionBackgroundHolder.renderer.material.mainTexture = bgTex;
    }
	
	void HandleDoorStateChangeEvent(object source, BattleDoorController.DoorState state)
	{
		switch(state)
		{
		case BattleDoorController.DoorState.DoorCloseComplete:
			CurrentMission mission = DataManager.Instance.GetCurrentMission();
			// Example: a mission incomplete at Start and complete now goes to Reward; one complete
			// at both times goes to BattleEnd.
			if(mission.missionData.GetMissionComplete() && !_missionAlreadyComplete)
			{
				SetState(States.Reward);
			}
			else
			{
            	SetState(States.BattleEnd);
			}
            // The doors open again in either case, and their DoorOpenComplete event comes back to
            // this handler.
            doorController.playDoorOpen(3f);
			break;
		case BattleDoorController.DoorState.DoorOpenComplete:
        	if (_currentState == States.BattleEnd)
			{
				//Don't call this earlier, since the callback on the prefabs can get lost. 
        		_currentPanel.gameObject.GetComponent<BattleEndController>().ScanForMissingParts(0.5f);
			}
			break;
		case BattleDoorController.DoorState.IntroComplete:
			SetState(States.Game);
			break;
		}
	}
	
    void Init() {
        _currentState = States.NullState;
    }
    

	void Update () {
	
	}
	
    private void NextState() {
        // BattleEnd is the last state, so nothing follows it.
        if(_currentState >= States.BattleEnd)
        	return;
        SetState((States)((int)_currentState + 1));
    }
    
    /// <summary>
    /// Going back stops at Game; from Reward it would return to GameOver, which closes the doors
    /// again.
    /// </summary>
    private void PreviousState() {
        if(_currentState <= States.Game)
        	return;
        SetState((States)((int)_currentState - 1));
    }

    private void SetState(States state) {

        // Setting the current state again does nothing, so repeated requests cannot create
        // duplicate panels.
        if (state == _currentState)
            return;

        _currentState = state;

        switch (state) {
            case States.Game:
                AudioMananger.PlayLoop(battleLoopAudio);
                ShowPanel(prefabs.game);
				TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_BATTLE, TrackingUtilWrapper.PAGE_BATTLE, string.Empty);
                break;

            // GameOver shows no panel of its own; it closes the doors, and the close-complete
            // event picks the next state.
            case States.GameOver:
				AudioMananger.PlayLoop(battleLoopAudio);
				doorController.playDoorClose();
                break;

            case States.Reward:
                AudioMananger.PlayLoop(battleLoopAudio);
				ShowPanel(prefabs.reward);
				TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_BATTLE, TrackingUtilWrapper.PAGE_MISSION_COMPLETE, string.Empty);
                break;
            case States.BattleEnd:
				AudioMananger.PlayLoop(battleLoopEndAudio);
                ShowPanel(prefabs.end);
                break;

            default:
                Debug.LogWarning("WARNING: Attempting to set a state that doesn't exist. state: " + state);
                break;
        }
    }
    
    /// <summary>
    /// Builds a panel from a prefab, wires its events and hands it to the swap logic below.
    /// </summary>
    private void ShowPanel(Transform prefab)
    {
        Transform panel = Instantiate(prefab) as Transform;
		// Local scale, position and rotation are captured before reparenting and restored
		// afterwards, because setting parent keeps world values and would otherwise change the
		// local ones.
		Vector3 ls = panel.localScale;
		Vector3 lp = panel.localPosition;
		Quaternion lr = panel.localRotation;
        panel.parent = panelParent;
        PanelAbstract panelAbstract = panel.gameObject.GetComponent<PanelAbstract>();
        panelAbstract.Init();
		
		panel.localScale = ls;
		panel.localPosition = lp;
		panel.localRotation = lr;
		
        ApplyPanelSpecificInitsAndEventHandlers(panelAbstract);
        panelAbstract.PanelStateChangeEvent += HandlePanelStateChangeEvent;
        ShowPanel(panelAbstract);
    }
	
    private void ShowPanel(PanelAbstract panel)
    {
        // While a panel is up, the new one waits in _nextPanel until the current one reports
        // Hidden, and only then is shown.
        if (_currentPanel != null)
        {
            _nextPanel = panel;
            _currentPanel.Hide();
        }
        else
        {
            _currentPanel = panel;
            _currentPanel.Show();
        }
    }

    private void HandlePanelStateChangeEvent(object source, PanelAbstract.PanelState state)
    {
        switch (state)
        {
            case PanelAbstract.PanelState.Hidden:
            	// The hidden panel is unhooked and its specific handlers removed before the
            	// waiting panel is shown, so its events no longer reach this controller.
            	if(_nextPanel != null)
            	{
					_currentPanel.PanelStateChangeEvent -= HandlePanelStateChangeEvent;
					CleanupPanelSpecificEventHandlers(_currentPanel);
					
					PanelAbstract panel = _nextPanel;
					_currentPanel = null;
					_nextPanel = null;
					
					ShowPanel(panel);
				} else {
					_currentPanel = null;
				}
                
                // The panel that raised Hidden is destroyed in either branch.
                Destroy((source as PanelAbstract).gameObject);
                break;

            case PanelAbstract.PanelState.Showing:
            	// _nextPanel is cleared here once any panel finishes showing.
            	if(_nextPanel != null)
            	{
            		_nextPanel = null;
            	}
                break;
                
        	case PanelAbstract.PanelState.CloseRequested:
        		break;
        		
            // A panel's next or previous request steps the state by one, following the enum order.
            case PanelAbstract.PanelState.NextPanelRequested:
                NextState();
                break;

            case PanelAbstract.PanelState.PreviousPanelRequested:
                PreviousState();
                break;

        }

    }

    /// <summary>
    /// Subscribes to the extra event each known panel type raises; other panel types get only the
    /// state-change handler.
    /// </summary>
    private void ApplyPanelSpecificInitsAndEventHandlers(PanelAbstract panel)
    {
        if (panel is BattleGameController) {
            BattleGameController p = panel as BattleGameController;
            p.BattleGameEvent += HandleBattleGameEvent;
		}
        
		if (panel is BattleEndController) {
            BattleEndController p = panel as BattleEndController;
            p.BattleEndEvent += HandleBattleEndEvent;
		}
        
		if (panel is BattleRewardController) {
            BattleRewardController p = panel as BattleRewardController;
            p.BattleRewardComplete += HandleBattleRewardComplete;
		}

    }
    
    void HandleBattleRewardComplete ()
    {
        // The doors opened on the reward panel, so the end panel's first bot is scanned from here.
        SetState(States.BattleEnd);
        // SetState has just queued the end panel in _nextPanel while the reward panel hides, which
        // is why the end panel is reached through _nextPanel here.
        _nextPanel.GetComponent<BattleEndController>().ScanForMissingParts(0.5f);
    }
	
	void HandleBattleEndEvent(BattleEndController.BattleEndTypes type, bool freePartsAdded)
	{
		//Save out data so we can access it again.
		DataManager.Instance.SaveUserData();
		
		// Free parts are reported to the server only for registered users; otherwise the scene
		// switches right away.
		if(freePartsAdded && DataManager.User.IsRegistered)
		{
			// Stored because the server callbacks receive only the response.
			_battleEndCloseType = type;
			ServerHandler serverHandler = ServerHandler.instance;
			// Whichever of these handlers runs removes both, so each request's callbacks fire
			// once.
			serverHandler.onSuccess += HandleBattleResult2Success;
			serverHandler.onError += HandleBattleResult2Error;
			serverHandler.BattleResultStep2(DataManager.User.UserID, DataManager.Instance.GetCurrentMission());
		}
		else
		{
			SwitchScenes(type);
		}
	}
	
	void HandleBattleResult2Success(System.Collections.Hashtable response)
	{
		ServerHandler serverHandler = ServerHandler.instance;
		serverHandler.onSuccess -= HandleBattleResult2Success;
		serverHandler.onError -= HandleBattleResult2Error;
		
		SwitchScenes(_battleEndCloseType);
	}
	
	void HandleBattleResult2Error(System.Collections.Hashtable response)
	{
		ServerHandler serverHandler = ServerHandler.instance;
		serverHandler.onSuccess -= HandleBattleResult2Success;
		serverHandler.onError -= HandleBattleResult2Error;
		
		// The code value is turned into a string whatever its type, and a missing code becomes an
		// empty string.
		string errorCode = string.Format("{0}", response[KEY_CODE]);
		string errorMessage = Errors.instance.GetErrorFromCode(errorCode);
		string[] errorDetails = new string[] { errorCode, errorMessage };
		ConstructBotsUI.ErrorHandler.DisplayError("Error.Server", errorDetails);
		
		// The scene still switches after the error, following a three-second wait.
		StartCoroutine(SwitchSceneWithDelay(_battleEndCloseType, 3f));
	}
	
	private IEnumerator SwitchSceneWithDelay(BattleEndController.BattleEndTypes type, float delay)
	{
		yield return new WaitForSeconds(delay);
		SwitchScenes(type);
	}
	
	private void SwitchScenes(BattleEndController.BattleEndTypes type)
	{
		switch(type)
		{
		// Battle returns to mission selection with the current mission kept; Edit and Home clear
		// it first.
		case BattleEndController.BattleEndTypes.Battle:
			SceneManager.Instance.ShowScene(SceneManager.Scene.MissionSelect);
			break;
		case BattleEndController.BattleEndTypes.Edit:
			DataManager.Instance.ClearMission();
			// The current bot is read and set again before the build scene opens.
			DataManager.User.SetCurrentBot(DataManager.User.GetCurrentBot());
			SceneManager.Instance.ShowScene(SceneManager.Scene.Build);
			break;
		case BattleEndController.BattleEndTypes.Home:
			DataManager.Instance.ClearMission();
			SceneManager.Instance.ShowScene(SceneManager.Scene.Menu);
			break;
		}
	}
	
    void HandleBattleGameEvent (bool userWins)
    {
        this.winLabel.gameObject.SetActive(userWins);
        this.loseLabel.gameObject.SetActive(!userWins);

        CurrentMission mission = DataManager.Instance.GetCurrentMission();

        int rewardAmount = 0;
        // On a win the battle's MonetaryReward is credited locally and recorded as RewardEarned,
        // and its win count rises by one; a loss records zero.
        if (userWins)
        {
            rewardAmount = mission.battleData.MonetaryReward;
            mission.battleData.RewardEarned = rewardAmount;
            DataManager.User.AddCoins(rewardAmount);
            mission.battleData.Wins++;
        }
        else
        {
            mission.battleData.RewardEarned = 0;
        }

		// Example: a win worth 150 gives the label win,150, and a loss gives loss,0.
		string trackingLabel = string.Format("{0},{1}", userWins?"win":"loss", rewardAmount);
		TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_BATTLE, TrackingUtilWrapper.PAGE_BATTLE_COMPLETE, trackingLabel);
		
		//Save out data so we can access it again.
		DataManager.Instance.SaveUserData();

        ServerHandler serverHandler = ServerHandler.instance;
        serverHandler.onError += OnServerError;
        serverHandler.onSuccess += OnServerSuccess;
        // Local coins are already updated and saved before this call, so a server error leaves the
        // local values in place.
        serverHandler.BattleResultStep1(DataManager.User.UserID, mission, userWins, DataManager.Instance.GetBattleWins(), rewardAmount);
    }
    
    void OnServerSuccess(Hashtable response)
    {
        ServerHandler serverHandler = ServerHandler.instance;
        serverHandler.onSuccess -= OnServerSuccess;
        serverHandler.onError -= OnServerError;

        // The server's coin total replaces the local one, so a response of 240 sets coins to 240;
        // int.Parse throws if the value is not a whole number.
        int updatedCoins = int.Parse(string.Format("{0}", response[KEY_COINS]));
        DataManager.User.SetCoins(updatedCoins);
    }
    
    void OnServerError(Hashtable response)
    {
        ServerHandler serverHandler = ServerHandler.instance;
        serverHandler.onSuccess -= OnServerSuccess;
        serverHandler.onError -= OnServerError;
    }

    private void CleanupPanelSpecificEventHandlers(PanelAbstract panel)
    {

        if (panel is BattleGameController) {
            BattleGameController p = panel as BattleGameController;
            p.BattleGameEvent -= HandleBattleGameEvent;
		}
        
		if (panel is BattleEndController) {
            BattleEndController p = panel as BattleEndController;
            p.BattleEndEvent -= HandleBattleEndEvent;
		}
        
		if (panel is BattleRewardController) {
            BattleRewardController p = panel as BattleRewardController;
            p.BattleRewardComplete -= HandleBattleRewardComplete;
        }

    }
    
    /// <summary>
    /// Removes every server handler this controller may have added, in case the scene ends while a
    /// request is still pending.
    /// </summary>
    void OnDestroy ()
    {
        ServerHandler serverHandler = ServerHandler.instance;
        serverHandler.onSuccess -= HandleBattleResult2Success;
        serverHandler.onError -= HandleBattleResult2Error;
        serverHandler.onError -= OnServerError;
        serverHandler.onSuccess -= OnServerSuccess;
    }
    
    #endregion
}
