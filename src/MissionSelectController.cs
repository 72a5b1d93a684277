/*
 * Drives the mission-select screen as a linear state machine. Once DataManager reports ready, it
 * resumes or starts a mission and sets up the mission location buttons. It then steps through
 * choosing a mission, viewing its progress, picking a battle, picking bots, an optional Predaking
 * intro and finally loading the battle scene. Each state builds one panel from a prefab, and
 * panels swap one at a time: the old one hides before the queued one shows. Panel events or the
 * back button move the state forward or back. Choices are written into DataManager's current
 * mission, and ShowScene unhooks and destroys the screen before switching scenes.
 */
using UnityEngine;
using System.Collections;
using ConstructBotsUI;

public class MissionSelectController : MonoBehaviour {
    /// <summary>
    /// The declaration order is the flow: NextState and PreviousState move by adding or subtracting
    /// one, so reordering or inserting values changes navigation. NullState is the default value of
    /// _currentState, which lets the first SetState call go through.
    /// </summary>
    private enum States {NullState, OpeningMessage, DisplayMissionStatus, SelectBattle, SelectBot, PredakingIntro, ShowBattle};

    public AudioClip _bgAudio;

    public Transform _mission1Glow;
    public GameObject missionBackgroundHolder;
    public PanelPrefabs panelPrefabs;
    public Buttons buttons;
    public MissionLocationController[] missionLocationButtons;
    public Transform panelParent;
    private States _currentState;
    private PanelAbstract _currentPanel;
    /// <summary>
    /// Panel queued to show once _currentPanel reports Hidden; null when no swap is pending.
    /// </summary>
    private PanelAbstract _nextPanel;
    /// <summary>
    /// Set when a battle is picked; NextState reads its BattleIndex to decide on the Predaking
    /// intro, and the bot gallery is initialised with it.
    /// </summary>
    private BattleData _currentBattle;
    public BotPartManager PartManager;
    public Camera TextureCamera;

    /// <summary>
    /// Chosen per state in SetState and applied as the background alpha each time a panel is shown
    /// directly by ShowPanel.
    /// </summary>
    private bool _showSelectionBackground = true;

	// Use this for initialization
    void Awake() {
        // The selection background starts off, so the first panel shown tweens the background
        // holder to alpha 0.
        missionBackgroundHolder.SetActive(true);
        _showSelectionBackground = false;
    }

	
	void Start () {
        missionBackgroundHolder.SetActive(true);
        // Setup runs in a coroutine because everything after the wait reads DataManager, which may
        // not be ready on the first frame.
        StartCoroutine("InitOnReady");
        
	}

    private IEnumerator InitOnReady() {
        // Waits frame by frame until the data is ready.
        while (!DataManager.GetIsReady()) yield return null;

        //play bg audio
        AudioMananger.PlayLoop(_bgAudio);

        // A current mission whose battles are all done, or no mission at all, leads to a fresh
        // mission at the opening message; a mission still in progress goes straight to battle
        // selection with its background loaded.
        bool missionInProgress = DataManager.Instance.GetCurrentMission() != null;

        if (missionInProgress) {
            MissionData md = DataManager.Instance.GetCurrentMission().missionData;

            // Example: 3 battles with BattlesComplete 3 counts as complete and starts a new
            // mission; BattlesComplete 2 resumes at SelectBattle.
            bool missionComplete = md.GetBattleCount() == md.BattlesComplete;

            if (missionComplete) {
                DataManager.Instance.StartNewMission();
                SetState(States.OpeningMessage);
            }
            else {
                LoadMissionBackground(md);
                SetState(States.SelectBattle);
            }

        } else {
            DataManager.Instance.StartNewMission();
            SetState(States.OpeningMessage);
        }

        UIEventListener.Get(buttons.homeButton).onClick += HandleButtonEvents;
        UIEventListener.Get(buttons.backButton).onClick += HandleButtonEvents;

	    int missionCount = missionLocationButtons.Length;

	    // Unlocking is sequential: a mission is Unlocked only when the one before it is complete,
	    // and starting with true keeps the first mission at least Unlocked. Example: complete,
	    // incomplete, incomplete gives Complete, Unlocked, Locked.
	    bool previousComplete = true;
	    for (int i = 0; i < missionCount; ++i) {
	        MissionLocationController controller = missionLocationButtons[i];

	        MissionData missionData = DataManager.Instance.GetMissionData(controller.xmlID);

	        // Buttons with no matching mission data are hidden and skipped, and they leave
	        // previousComplete unchanged, so the next shown button is judged by the last shown
	        // one.
	        if (missionData == null) {
	            controller.gameObject.SetActive(false);
	            continue;
	        }

	        controller.Init(missionData);

	        bool missionComplete = controller.GetIsComplete();

	        // The glow on the first mission is turned off once that mission is complete.
	        if (i == 0) {
                if (missionComplete) _mission1Glow.gameObject.SetActive(false);
            } 
            

            if (missionComplete) {
	            controller.SetState(MissionLocationController.States.Complete);
	        } else if (previousComplete) {
	            controller.SetState(MissionLocationController.States.Unlocked);
	        } else {
	            controller.SetState(MissionLocationController.States.Locked);
	        }

	        UIEventListener.Get(controller.gameObject).onClick += HandleButtonEvents;

	        previousComplete = controller.GetIsComplete();
	    }
	    // Mission buttons accept clicks only while the opening message is up; in the resumed
	    // SelectBattle case they stay disabled.
	    MissionLocationController.SetAllEnabled(_currentState == States.OpeningMessage);

    }

    private void Update() {
        
    }

    private void NextState() {
        // Advancing stops at ShowBattle, the last state.
        if (_currentState < States.ShowBattle) {
            States newState = _currentState + 1;

            // PredakingIntro only plays for the mission's last battle; otherwise SelectBot jumps
            // straight to ShowBattle. Example: with 5 battles, BattleIndex 2 is below 4, so the
            // intro is skipped, while BattleIndex 4 shows it. Relies on _currentBattle having been
            // set by the battle selection handler.
            if (newState == States.PredakingIntro) {
                MissionData data = DataManager.Instance.GetCurrentMission().missionData;
                if (_currentBattle.BattleIndex < (data.GetBattleCount() - 1)) {
                    newState += 1;
                }
            }

            SetState(newState);
        }

    }

    private void PreviousState() {
        // Going back stops at OpeningMessage, so NullState is never re-entered; from
        // PredakingIntro it returns to SelectBot.
        if (_currentState > States.OpeningMessage) {
            SetState(_currentState -1);
        }
    }

    private void SetState(States state) {
        // Re-entering the current state is ignored, so its panel is not rebuilt.
        if (state == _currentState) return;

        _currentState = state;
        // The back button is hidden and unclickable only on the opening message, where there is
        // nothing to go back to.
        bool backBtnEnabled = state != States.OpeningMessage;
        buttons.backButton.transform.GetChild(0).GetComponent<UISprite>().enabled = backBtnEnabled;
        buttons.backButton.collider.enabled = backBtnEnabled;


        switch (state) {
            case States.OpeningMessage:
                MissionLocationController.SetAllEnabled(true);
                _showSelectionBackground = false;
                ShowPanel(panelPrefabs.chooseMission);

                // Clears any selected mission location so the progress panel falls back to the
                // current mission's own data until a new one is picked.
                MissionLocationController.SetSelected(null);
                
                TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_BATTLE, TrackingUtilWrapper.PAGE_SELECT_MISSION);
                break;
            case States.DisplayMissionStatus:
                MissionLocationController.SetAllEnabled(false);
                _showSelectionBackground = false;
                ShowPanel(panelPrefabs.missionProgress);
                break;

            case States.SelectBattle:
                MissionLocationController.SetAllEnabled(false);
                _showSelectionBackground = true;
                ShowPanel(panelPrefabs.battleSelect);

                TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_BATTLE, TrackingUtilWrapper.PAGE_SELECT_BATTLE);
                break;
            case States.SelectBot:
                MissionLocationController.SetAllEnabled(false);
                _showSelectionBackground = true;
                ShowPanel(panelPrefabs.botGallery);
                TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_BATTLE, TrackingUtilWrapper.PAGE_SELECT_BOT);
                break;
            case States.ShowBattle:
                MissionLocationController.SetAllEnabled(false);
                _showSelectionBackground = false;
                // No panel follows; any pending swap is dropped before the scene changes.
                _nextPanel = null;
                ShowBotBattle();
                break;
            case States.PredakingIntro:
                // _showSelectionBackground is left unchanged here, so the intro keeps the value
                // set by the previous state.
                MissionLocationController.SetAllEnabled(false);
                ShowPanel(panelPrefabs.predakingIntro);
                break;
            default:
                Debug.LogWarning("WARNING: Attempting to set a state that doesn't exist. state: " + state);
                break;
        }
    }

    public void ShowSelectionBackground(float time = 1) {
        // Fades the background holder to alpha 1 or 0 over 0.1 seconds according to
        // _showSelectionBackground.
        float alpha = _showSelectionBackground ? 1f : 0f;
        TweenColor.Begin(missionBackgroundHolder, 0.1f, new Color(1,1,1, alpha));

        return;
    }

    public void HidePanel()
    {
        // Hides the current panel without queueing another, so its Hidden event just clears
        // _currentPanel and destroys it.
        if (_currentPanel != null && _currentPanel.GetIsShowing())
        {
            _currentPanel.Hide();
        }
    }

    private void ShowPanel(PanelAbstract panel) {
        // With a panel already up, the new one is queued and the old one hidden;
        // HandlePanelStateChangeEvent shows the queued panel once the old one reports Hidden, by
        // calling this method again with both fields cleared so it takes the direct branch.
        if (_currentPanel != null) {
            _nextPanel = panel;
            _currentPanel.Hide();
        } else {
            ShowSelectionBackground();
            _currentPanel = panel;
            _currentPanel.Show();
        }
    }

    private void ShowPanel(Transform prefab) {
        //instantiate panel
        Transform instance = Instantiate(prefab) as Transform;

        // preserve scale, posistion, rotation so it is the same as the prefab
        Vector3 localScale = instance.localScale;
        Vector3 localPosition = instance.localPosition;
        Quaternion localRotation = instance.localRotation;

        PanelAbstract panel = instance.gameObject.GetComponent<PanelAbstract>();
        panel.transform.parent = panelParent;
        // Init runs after reparenting and before the panel-specific setup and Show, since Show and
        // Hide tween the anchor that Init fetches.
        panel.Init();

        // Assigning a parent keeps the world transform and changes the local values, so the
        // prefab's local scale, position and rotation saved before reparenting are restored here.
        instance.localScale = localScale;
        instance.localPosition= localPosition;
        instance.localRotation = localRotation;

        ApplyPanelSpecificInitsAndEventHandlers(panel);

        // Subscribing before ShowPanel makes sure this panel's Showing and Hidden events reach the
        // swap logic.
        panel.PanelStateChangeEvent += HandlePanelStateChangeEvent;

        ShowPanel(panel);
    }

    private void HandlePanelStateChangeEvent(object source, PanelAbstract.PanelState state) {

        switch (state) {
            case PanelAbstract.PanelState.Hidden:
                // A queued panel means this Hidden event completes a swap: the old panel's
                // handlers are detached and both fields cleared before the recursive ShowPanel, so
                // the queued panel shows at once.
                if (_nextPanel != null) {
                    //cleanup
                    _currentPanel.PanelStateChangeEvent -= HandlePanelStateChangeEvent;
                    CleanupPanelSpecificEventHandlers(_currentPanel);

                    PanelAbstract tmpPanel = _nextPanel;
                    _currentPanel = null;
                    _nextPanel = null;

                    ShowPanel(tmpPanel);
                } else {
                    _currentPanel = null;
                }
                // The hidden panel's object is destroyed in either case; it is built fresh from
                // its prefab the next time its state is entered.
                Destroy(((PanelAbstract) source).gameObject);
                break;
            case PanelAbstract.PanelState.Showing:
                // A Showing event leaves no swap pending.
                if (_nextPanel != null) {
                    _nextPanel = null;
                }
                break;

            case PanelAbstract.PanelState.CloseRequested:
                //nothing for this panel
                break;
            case PanelAbstract.PanelState.NextPanelRequested:
                //next
                NextState();
                break;
            case PanelAbstract.PanelState.PreviousPanelRequested:
                //previous
                PreviousState();
                break;
        }
    }

    private void ApplyPanelSpecificInitsAndEventHandlers(PanelAbstract panel) {
        if (panel is BattleProgressController) {
            BattleProgressController controller = panel.gameObject.GetComponent<BattleProgressController>();

            // A mission picked on the map replaces the current mission's data before the progress
            // panel reads it; without a selection the existing data is kept.
            if (MissionLocationController.GetCurrentlySelectedData() != null) {
                DataManager.Instance.GetCurrentMission().missionData = MissionLocationController.GetCurrentlySelectedData();
            }

            controller.Init(DataManager.Instance.GetCurrentMission().missionData);

        } else if (panel is BattleSelectController) {
            BattleSelectController  controller = panel.gameObject.GetComponent<BattleSelectController>();
            controller.Init(DataManager.Instance.GetCurrentMission().missionData);
            controller.BattleSelectEvent += HandleControllerBattleSelectEvent;
        } else if (panel is BattleBotGalleryController) {
            BattleBotGalleryController controller = panel.gameObject.GetComponent<BattleBotGalleryController>();
            // The gallery gets the battle chosen in SelectBattle plus the part manager and texture
            // camera assigned on this component.
            controller.Init(_currentBattle, PartManager, TextureCamera);
            controller.BattleBotSelectionEvent += HandleBotSelectionEvent;
        } if (panel is PredakingIntroController) {
            PredakingIntroController  controller = panel.gameObject.GetComponent<PredakingIntroController>();
            MissionData missionData = DataManager.Instance.GetCurrentMission().missionData;

            // Loads the Predaking image and mission background from paths stored on the current
            // mission data and hands both textures to the intro panel.
            string predakingImagePath = missionData.GetPredakingImagePath();
            string missionBgImagePath = missionData.GetBGImagePath();

            Texture2D predakingImage = AssetManager.Instance.LoadTexture(predakingImagePath);
            Texture2D missionBgImage = AssetManager.Instance.LoadTexture(missionBgImagePath);

            print(string.Format("predaking: {0}\tmission_bg: {1}", predakingImagePath, missionBgImagePath));
            controller.Init(predakingImage, missionBgImage);
            controller.PredakingIntroCompleteEvent += HandlePredakingIntroComplete;

        }

    }

    private void HandlePredakingIntroComplete(PredakingIntroController controller) {
        // The handler detaches itself, then advances from PredakingIntro to ShowBattle.
        controller.PredakingIntroCompleteEvent -= HandlePredakingIntroComplete;
        NextState();
    }

    private void HandleBotSelectionEvent(System.Collections.Generic.List<BotData> bots) {
        // The chosen bots are stored on the current mission before advancing, as ShowBotBattle
        // reads them from there.
        DataManager.Instance.GetCurrentMission().bots = bots;
        NextState();
    }

    private void ShowBotBattle() {
        System.Collections.Generic.List<BotData> bots =  DataManager.Instance.GetCurrentMission().bots;
        
        // Joins bot names with commas for tracking, e.g. two bots A and B give "A,B"; a comma is
        // added only once a name is already present.
        string botnames = string.Empty;
        foreach (BotData data in bots) {
            if (botnames != string.Empty) botnames += ",";
            botnames += data.Name;
        }

        TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_BOT, TrackingUtilWrapper.SECTION_BATTLE, botnames);
        ShowScene(SceneManager.Scene.Battle);
    }

    private void HandleControllerBattleSelectEvent(BattleMissionBoxController source, BattleData data) {
        // The battle is stored both on the current mission and in _currentBattle before advancing
        // to SelectBot.
        DataManager.Instance.GetCurrentMission().battleData = data;
        _currentBattle = data;
        TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_BATTLE, TrackingUtilWrapper.SECTION_BATTLE, data.Id);
        NextState();
    }

    private void CleanupPanelSpecificEventHandlers(PanelAbstract panel) {
        // Only the battle-select subscription is removed here.
        if (panel is BattleSelectController) {
            BattleSelectController controller = panel.gameObject.GetComponent<BattleSelectController>();
            controller.BattleSelectEvent -= HandleControllerBattleSelectEvent;
        } 
    }

    private void HandleButtonEvents(GameObject source) {

        if (source == buttons.homeButton) {

            // Home clears the current mission before returning to the menu scene.
            DataManager.Instance.ClearMission();
            
            ShowScene(SceneManager.Scene.Menu);
        }  else if (source == buttons.backButton) {
            PreviousState();
        } else if (source.GetComponent<MissionLocationController>() != null) {
            MissionLocationController controller = source.GetComponent<MissionLocationController>();

            // Clicks are ignored while buttons are disabled, which is outside the opening message,
            // and on locked missions.
            if (!controller.ButtonEnabled) {
                return;
            }
            switch (controller.State) {
                case MissionLocationController.States.Locked:
                    break;
                case MissionLocationController.States.Unlocked:
                case MissionLocationController.States.Complete:
                    // Selecting an unlocked or complete mission loads its background, marks it
                    // selected for the progress panel and moves on to DisplayMissionStatus.
                    LoadMissionBackground(controller.GetData());
                    TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_MISSION, TrackingUtilWrapper.SECTION_BATTLE, controller.GetData().Title);

                    MissionLocationController.SetSelected(controller);
                    NextState();

                    break;
            }
        }
    }

    private void LoadMissionBackground(MissionData data) {
        string missionPath = data.GetBGImagePath();
        Texture2D missionBg = AssetManager.Instance.LoadTexture(missionPath);
        // The texture goes on the holder renderer's material; visibility is controlled separately
        // by the alpha tween in ShowSelectionBackground.
        missionBackgroundHolder.renderer.material.mainTexture = missionBg;
    }

    private void ShowScene(SceneManager.Scene scene) {
        // Every click handler attached in InitOnReady is removed before the scene switch.
        UIEventListener.Get(buttons.homeButton).onClick -= HandleButtonEvents;
        UIEventListener.Get(buttons.backButton).onClick -= HandleButtonEvents;

        int missionCount = missionLocationButtons.Length;
        MissionLocationController controller;
        for (int i = 0; i < missionCount; ++i) {
            controller = missionLocationButtons[i];
            UIEventListener.Get(controller.gameObject).onClick -= HandleButtonEvents;
        }

        // The screen's objects are destroyed and references cleared before SceneManager loads the
        // next scene.
        Destroy(missionBackgroundHolder);
        panelPrefabs = null;
        buttons = null;
        missionLocationButtons = null;
        panelParent = null;

        if (_currentPanel != null) {
            Destroy(_currentPanel.gameObject);
            _currentPanel = null;
        }

        if (_nextPanel != null) {
            Destroy(_nextPanel.gameObject);
            _nextPanel = null;
        }

        missionBackgroundHolder = null;
        TextureCamera = null;

        SceneManager.Instance.ShowScene(scene);
    }

    void OnDestroy() {
    }
}
