/*
 * Runs the post-battle screen. It shows the mission reward and coin balance, lets the player page
 * through the mission's bots with arrow buttons, and scans each bot for missing parts. Paging
 * slides BotPanel off one side with iTween. OnBotTweenOffComplete then parks the panel on the far
 * side and LoadBot builds the next bot. botManager's BotBuildComplete event slides the panel back
 * to center, and OnBotTweenOnComplete then either redraws cached scan results or starts a scan.
 * The home, edit and battle buttons raise BattleEndEvent with whether free parts were added.
 */
using UnityEngine;

public class BattleEndController : PanelAbstract
{
    public UILabel rewardLabel;
	
	public GameObject BotPanel;
	public GameObject BotSkeleton;
	/// <summary>
	/// These are x positions in BotPanel's local space, set in Start: center is 0 and the
	/// off-screen sides are -3000 and 3000.
	/// </summary>
	private float _botOffScreenXLeft;
	private float _botOnScreenX;
	private float _botOffScreenXRight;
	
	public BotPartManager botManager;
    public UILabel botNameLabel;
    public UILabel bankLabel;
    public UILabel scanningForDamageLabel;
    public UILabel noDamageLabel;
    public GameObject leftArrow;
    public GameObject rightArrow;
    public GameObject homeButton;
    public GameObject editButton;
    public GameObject battleButton;
    public GameObject freePartsButton;
    public GameObject getMorePartsButton;
    public Transform scanLine;
    public Transform missingPartIconPrefab;
	
	/// <summary>
	/// Starts at -1 so LoadBot(0) in Start is not rejected as a repeat of the current index.
	/// </summary>
	private int _currentBotIndex = -1;
	private CurrentMission _mission;
	private BotData _currentBot;
	private bool _botOnScreen;
	private bool _freePartsAdded = false;
	/// <summary>
	/// Holds one entry per bot, indexed like _mission.bots. Null means the bot has not been scanned
	/// yet.
	/// </summary>
	private Socket[][] _scannedBotSocket;
	private int _botCount;
    
    private string KEY_SCANNED;
    private string KEY_SOCKETS_CLEARED;
    private string KEY_ID;
    
    /// <summary>
    /// Goes up by one on each BotBuildComplete; OnBotTweenOnComplete skips the scan only while the
    /// count equals 1.
    /// </summary>
    private int botInitCounter = 0; //to skip the scan upon first bot
	
    void Start()
    {
        ServerHandler.instance.UpdateUser(DataManager.User.UserID, "upload");
		_botOnScreenX = 0f;
		_botOffScreenXRight = 3000;
		_botOffScreenXLeft = -3000;
		Vector3 botPos = BotPanel.transform.localPosition;
		// The panel starts off the right edge, so the first bot slides in from the right.
		botPos.x = _botOffScreenXRight;
		BotPanel.transform.localPosition = botPos;
		
		_botOnScreen = false;
		
		_mission = DataManager.Instance.GetCurrentMission();
        
        bankLabel.text = DataManager.User.GetAvailableCoins().ToString();
        // Each subscription made here is removed again in OnDestroy.
        botManager.BotPartManagerEvent += HandleBotManagerBotPartManagerEvent;
        rewardLabel.text = string.Format(Localization.instance.Get("Battle.txt_RewardMoney"), _mission.battleData.RewardEarned.ToString());
        
        UIEventListener.Get(leftArrow).onClick += OnButtonClick;
        UIEventListener.Get(rightArrow).onClick += OnButtonClick;
        UIEventListener.Get(homeButton).onClick += OnButtonClick;
        UIEventListener.Get(editButton).onClick += OnButtonClick;
        UIEventListener.Get(battleButton).onClick += OnButtonClick;
        UIEventListener.Get(freePartsButton).onClick += OnButtonClick;
        UIEventListener.Get(getMorePartsButton).onClick += OnButtonClick;
        
        _botCount = _mission.bots.Count;
		_scannedBotSocket = new Socket[_botCount][];
        
        scanningForDamageLabel.gameObject.SetActive(false);
        noDamageLabel.gameObject.SetActive(false);
        
        LoadBot(0);
    }
    
    void OnDestroy()
    {
        botManager.BotPartManagerEvent -= HandleBotManagerBotPartManagerEvent;
        UIEventListener.Get(leftArrow).onClick -= OnButtonClick;
        UIEventListener.Get(rightArrow).onClick -= OnButtonClick;
        UIEventListener.Get(homeButton).onClick -= OnButtonClick;
        UIEventListener.Get(editButton).onClick -= OnButtonClick;
        UIEventListener.Get(battleButton).onClick -= OnButtonClick;
        UIEventListener.Get(freePartsButton).onClick -= OnButtonClick;
        UIEventListener.Get(getMorePartsButton).onClick -= OnButtonClick;
    }

    public void ScanForMissingParts(float delay = 0.0f)
    {
        scanningForDamageLabel.gameObject.SetActive(true);
        Vector3 lineLocalPosition = scanLine.localPosition;
        
        lineLocalPosition.y = 500.0f;
        scanLine.localPosition = lineLocalPosition;
        
        lineLocalPosition.y = -500.0f;
        // The line jumps to y = 500 and tweens to -500 over two seconds; the delay postpones the
        // start, and OnScanComplete runs at the end.
        UITweener scanTween = TweenPosition.Begin(scanLine.gameObject, 2.0f, lineLocalPosition);
        scanTween.delay = delay;
        scanTween.onFinished += OnScanComplete;
    }
    
    private void OnScanComplete(UITweener tween)
    {
        scanningForDamageLabel.gameObject.SetActive(false);
        Socket[] missingSockets = botManager.ShowMissingPartIcons(missingPartIconPrefab);
        // Caching the result lets a later visit to this bot redraw the icons instead of scanning
        // again.
        _scannedBotSocket[_currentBotIndex] = missingSockets;
        
        DataManager.User.UpdateBotData(_currentBot, _currentBot);

        // An empty result shows the no-damage label; any missing socket shows the free parts
        // button instead.
        if (missingSockets.Length == 0)
        {
            noDamageLabel.gameObject.SetActive(true);
        }
        else
        {
            freePartsButton.SetActive(true);
        }
    }
    
	// Update is called once per frame
	void Update ()
    {
	
	}
	
	private void LoadBot(int index)
	{
		//ignore if they click on the same number
		if(index == _currentBotIndex)
			return;
		
		freePartsButton.SetActive(false);
        scanningForDamageLabel.gameObject.SetActive(false);
        noDamageLabel.gameObject.SetActive(false);
        
		// Example: with 3 bots, index 0 shows only the right arrow, index 2 only the left, and
		// index 1 both; a single bot shows neither.
		leftArrow.SetActive(_botCount > 1 && index > 0);
		rightArrow.SetActive(_botCount > 1 && index < _botCount-1);
		
		Debug.Log(string.Format("bot count >1: {0} _currentBotIndex:{1} botindex > 0: {2} botindex<botcount-1:{3}", _botCount, index, index > 0, index < _botCount-1));
		
		if(_botOnScreen)//bot is already on the screen/in the middle
		{
			// Going to a lower index sends the current bot off to the right, a higher index sends
			// it left. Once the bot is off screen, OnBotTweenOffComplete calls LoadBot again with
			// the same index, and _botOnScreen is then false.
			float endX = index < _currentBotIndex ? _botOffScreenXRight : _botOffScreenXLeft;
			iTween.MoveTo(BotPanel, 
				iTween.Hash("isLocal", true,
						"time", 1,
						"x", endX,
						"oncomplete", "OnBotTweenOffComplete",
						"oncompleteparams", index,
						"oncompletetarget", gameObject));
		}
		else
		{
			// The index and bot are committed only here; the slide-in waits for botManager to
			// raise BotBuildComplete.
			_currentBotIndex = index;
			
			_currentBot = _mission.bots[index];

			botNameLabel.text = _currentBot.Name;
			botManager.InitWithBot(_currentBot);
		}
	}
	
	private void OnBotTweenOffComplete(int nextBotIndex)
	{
		_botOnScreen = false;
		Vector3 botPos = BotPanel.transform.localPosition;
		// The panel moves to the opposite side so the next bot enters from the side the old one
		// did not leave by. A bot that left to x = -3000 is parked at 3000.
		if(botPos.x < _botOnScreenX)
			botPos.x = _botOffScreenXRight;
		else
			botPos.x = _botOffScreenXLeft;
		BotPanel.transform.localPosition = botPos;
		
		// Clears the old bot's parts before the next bot is built.
		botManager.ClearAllParts(false);
		
		LoadBot(nextBotIndex);
	}
	
	void HandleBotManagerBotPartManagerEvent (BotData data, BotPartManager.BotPartManagerEvents bpmEvent)
	{
		switch(bpmEvent)
		{
			case(BotPartManager.BotPartManagerEvents.BotBuildComplete):
                botInitCounter++;
                // Slides the panel to center after each build; OnBotTweenOnComplete runs when it
                // arrives.
                iTween.MoveTo(BotPanel,
					iTween.Hash("x", _botOnScreenX, "isLocal", false, "time",1,
						"oncomplete", "OnBotTweenOnComplete", "oncompletetarget", gameObject));
				break;
		}
	}

	private void OnBotTweenOnComplete()
	{
		_botOnScreen = true;
		//wait .5 seconds then scan for missing parts
        if(_scannedBotSocket[_currentBotIndex] != null)
        {
            botManager.ShowMissingPartIcons(missingPartIconPrefab, _scannedBotSocket[_currentBotIndex]);
            // With a cached result, the free parts button follows botManager.ReadyForJunkParts
            // rather than the cached socket count.
            freePartsButton.SetActive(botManager.ReadyForJunkParts());
        }
        else
        {
            // The first build sets the counter to 1, so the first bot shown gets no scan. Any
            // later bot with no cached result is scanned after 0.5 seconds.
            if (botInitCounter != 1)
                ScanForMissingParts(0.5f);
        } 
	}
	
	private void OnButtonClick(GameObject go)
	{
		if(go == leftArrow)
		{
			// The index is checked again, so a click at either end does nothing.
			if(_currentBotIndex > 0)
				LoadBot(_currentBotIndex-1);
			return;
		}
		
		if(go == rightArrow)
		{
			if(_currentBotIndex < _botCount-1)
				LoadBot(_currentBotIndex+1);
			return;
		}
		
        if(go == freePartsButton)
        {
            _freePartsAdded = true;
            botManager.AddJunkParts();
            // An empty array marks this bot as scanned, so returning to it later does not start
            // another scan.
            _scannedBotSocket[_currentBotIndex] = new Socket[0];
            
            DataManager.User.UpdateBotData(_currentBot, _currentBot);

			return;
        }
        
		if(go == homeButton)
		{
			// Listeners learn which way the player left and whether free parts were added on this
			// screen.
			BattleEndEvent(BattleEndTypes.Home, _freePartsAdded);
			return;
		}
		
		if(go == editButton)
		{
			// Makes the shown bot the user's current bot before the edit request goes out.
			DataManager.User.SetCurrentBot(_currentBot);
			BattleEndEvent(BattleEndTypes.Edit, _freePartsAdded);
            
			return;
		}
        
        if(go == battleButton)
		{
			BattleEndEvent(BattleEndTypes.Battle, _freePartsAdded);
			return;
		}
        
        if(go == getMorePartsButton)
		{
            // Opens the product codes panel under this panel's parent at z = -102.
            ConstructBotsUI.PanelUtil.instance.instantiateAndScalePanel(ConstructBotsUI.PrefabList.instance.productCodesPrefab, transform.parent, new Vector3(0f,0f,-102f));
			return;
		}
	}
	
	public enum BattleEndTypes
	{
		Edit, Battle, Home
	}
	
	public delegate void HandleBattleEnd(BattleEndTypes type, bool freePartsAdded);
	public event HandleBattleEnd BattleEndEvent;
}
