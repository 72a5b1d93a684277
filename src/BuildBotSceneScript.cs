/*
 * Runs the bot-building scene as a step-by-step flow over an ordered array of States that Start
 * picks: six steps for an unnamed bot, four for a named one. NextState and PreviousState move one
 * index through that array and call SetState, which first runs actions for the step being left and
 * then for the step being entered. Those actions mostly open panels. Panels are shown one at a
 * time: a new panel waits in _nextPanel until HandlePanelStateChangeEvent sees the current one
 * report Hidden. Saving a bot goes to the server with self-removing callbacks when the user is
 * registered, and otherwise is done locally. The class also saves or posts a PNG rendered from a
 * camera, and offers a socket API that keeps the shopping cart and the attached parts in step.
 */
using UnityEngine;
using System.Collections;
using ConstructBotsUI;
using System.IO;

/// <summary>
/// Scene controller for building a bot; Awake wires the buttons, Start builds the step array and
/// enters EditBot, and panel and server events drive everything after that.
/// </summary>
public class BuildBotSceneScript : MonoBehaviour
{

    /// <summary>
    /// Holds the parts attached to the bot, reports whether required sockets are filled, and
    /// supplies the BotData that gets saved.
    /// </summary>
    public BotPartManager botPartManager;
    /// <summary>
    /// Tracks parts picked this session and their total cost; ClearCart runs on save, and its
    /// change event is relayed as BotChangeEvent.
    /// </summary>
    public ShoppingCart shoppingCart;

    public AudioClip _bgAudio;

    public Transform partPanelPrefab;
    public Transform factionPanelPrefab;
    public Transform namePanelPrefab;
    public Transform nameChosenPrefab;
    public Transform readyToPurchasePrefab;
    public Transform panelParent;

    public Transform robot;
    public GameObject homeButton;
    public EditingParts editingParts;
    public AnimationParts animationParts;

    public GameObject animationButton1;
    public GameObject animationButton2;

    /// <summary>
    /// The render textures below are assigned to this camera's target before it renders for sharing
    /// or saving; Start turns its antialiasing component off.
    /// </summary>
    public Camera _beatThatBotCamera;
    public Camera _botCamera;
    public RenderTexture shareBotRenderTexture;
    public RenderTexture saveImageRenderTexture;


    public delegate void BuildBotChangeHandler();
    /// <summary>
    /// Raised through DispatchChangeEvent when the cart changes and when RemovePart takes a part
    /// off an already-built bot.
    /// </summary>
    public event BuildBotChangeHandler BotChangeEvent;

    /// <summary>
    /// Member order plays no part in the flow; the order comes from the _editStates array built in
    /// Start.
    /// </summary>
    public enum States
    {
        EditBot,
        ChooseFaction,
        ChooseName,
        SaveBot,
        SaveBotConfirmation,
        BotComplete,
        BotSubmitted,
        ImageSaved
    }


    /// <summary>
    /// Index into _editStates. The value -1 means no step is active yet, so SetState skips the
    /// leaving actions and GetNextStateAvailable returns true.
    /// </summary>
    private int _currentStateIndex = -1;
    private DataManager _dataManager;
    private PanelAbstract _currentPanel;
    /// <summary>
    /// Panel queued by ShowPanel while the current panel hides; it is moved into _currentPanel when
    /// the Hidden event arrives.
    /// </summary>
    private PanelAbstract _nextPanel;

    /// <summary>
    /// Clone of _originalBot that all edits go to. Start makes it the user's current bot.
    /// </summary>
    private BotData _bot;
    /// <summary>
    /// The bot as stored when the scene started; SaveBot passes it to UpdateBotData together with
    /// the edited data.
    /// </summary>
    private BotData _originalBot;
    private ServerActivityNotification _serverPanel;
    /// <summary>
    /// Ordered steps for this session; the step indices used by NextState, PreviousState and
    /// GetCurrentState all point into it.
    /// </summary>
    private States[] _editStates;
    /// <summary>
    /// Starts true, so the ShowEditingButtons call from SetState(EditBot) in Start returns at once;
    /// only ShowBotCompleteButtons sets it false.
    /// </summary>
    private bool _editingButtonsShowing = true;

    /// <summary>
    /// Message and title read by ApplyPanelSpecificInitsAndEventHandlers when a PanelNotification
    /// is created; SetState fills them before showing the notification prefab.
    /// </summary>
    private string _currentNotificationMessage = string.Empty;
    private string _currentNotificationTitle = string.Empty;
    private int showCount = 0;
    /// <summary>
    /// Keep-building dialog kept here so its dismiss and hidden handlers can unsubscribe from it
    /// and destroy it.
    /// </summary>
    private PanelConfirm _confirmPanel;

    public PanelAbstract CurrentPanel
    {
        get
        {
            return _currentPanel;
        }
    }

    /// <summary>
    /// Asking for the step that is already active does nothing. Otherwise the leaving step's side
    /// effects run first (hotspots, faction, name tracking), then the index is looked up, then the
    /// entering step's panel and buttons are shown.
    /// </summary>
    public void SetState(States state)
    {


        if (_currentStateIndex != -1)
        {
            if (state == _editStates[_currentStateIndex])
            {
                return;
            }
            // Leaving actions use the step being left together with the requested step, so going
            // back and going forward can store different data.
            States leavingState = _editStates[_currentStateIndex];
            switch (leavingState)
            {
					
                case States.EditBot:
                    HotSpot.SetAllVisible(false);
                    break;
                case States.ChooseFaction:
                    PickFactionPanel facPanel = _currentPanel as PickFactionPanel;

                    // Going back to EditBot resets the faction to Unknown. Any other move keeps
                    // the panel's pick, so choosing a faction and pressing Next stores that
                    // faction.
                    BotData.Factions selectedFac = (state == States.EditBot) ? BotData.Factions.Unknown : facPanel.faction;

                    DataManager.User.GetCurrentBot().SetFaction(selectedFac);
                    // Only the forward move into naming shows the chosen faction on the bot model.
                    if (state == States.ChooseName)
                    {
                        botPartManager.ShowFaction(selectedFac);
                    }

					TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_FACTION,
														 TrackingUtilWrapper.SECTION_BUILD,
														 selectedFac.ToString(),
														 string.Empty);

                    break;

                case States.ChooseName:
					// Only a move to a state other than EditBot records the name. It is sent as
					// its first and second space-separated words, so "Iron Max" gives "Iron" and
					// "Max", and a name of one word (or none yet) sends an empty second word.
					if(state == States.EditBot) { 
						// do nothing. For name tracking below, if we are going back to free build don't track yet
					} else {
						// track name, either from back button or from next button
						char[] separators = {' '};
						string[] words = DataManager.User.GetCurrentBot().Name.Split(separators);
						TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_NAME,
															 TrackingUtilWrapper.SECTION_BUILD,
															 words[0],
															 words.Length > 1 ? words[1] : string.Empty);
					}
                    break;
            }
        }
        // Linear search for the requested step. If the step is not in the array, the index stays
        // -1, and the next SetState call skips the leaving actions.
        _currentStateIndex = -1;
        for (int i = 0; i < _editStates.Length; i++)
        {
            if (_editStates[i] == state)
            {
                _currentStateIndex = i;
                break;
            }
        }
        switch (state)
        {
            // HidePanel leaves _nextPanel empty, so when the panel reports Hidden, the handler
            // clears _currentPanel and destroys the panel.
            case States.EditBot:
                HotSpot.SetAllVisible(true);
                ShowEditingButtons();
                HidePanel();
				
				TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_BUILD,
											  TrackingUtilWrapper.PAGE_BUILD,
											  string.Empty);
				
                break;
            case States.ChooseFaction:
                ShowEditingButtons();
                ShowPanel(factionPanelPrefab);
				
				TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_BUILD,
											  TrackingUtilWrapper.PAGE_BUILD,
											  TrackingUtilWrapper.INFO_FACTION_SELECTION);
				
                break;
            case States.ChooseName:
                ShowEditingButtons();
                ShowPanel(namePanelPrefab);
				
				TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_BUILD,
											  TrackingUtilWrapper.PAGE_BUILD,
											  TrackingUtilWrapper.INFO_NAME_SELECTION);
				
                break;
            case States.SaveBot:
                ShowEditingButtons();
                ShowPanel(readyToPurchasePrefab);
                break;
            
            // The fields are set before ShowPanel because ShowPanel's init step passes them to the
            // new PanelNotification.
            case States.SaveBotConfirmation:
                _currentNotificationMessage = Localization.Localize("Confirm.AddedBot");
                _currentNotificationTitle = string.Empty;
                ShowPanel(ConstructBotsUI.PrefabList.instance.notificationPrefab.transform);
                break;

            // Swaps the editing controls for the animation controls and turns off hotspot touch,
            // so parts can no longer be edited after the bot is saved.
            case States.BotComplete:
                ShowBotCompleteButtons();
                HidePanel();
				
				TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_BUILD,
											  TrackingUtilWrapper.PAGE_BUILD,
											  TrackingUtilWrapper.INFO_POST_BUILD);
				
                break;
        }
    }



    /// <summary>
    /// Called after payment succeeds, either on the server or locally. It empties the cart, writes
    /// back the part inventory, replaces the stored bot with the new data, and clears the current
    /// bot.
    /// </summary>
    private void SaveBot(BotData bot)
    {
        shoppingCart.ClearCart();
        DataManager.User.SetPartAvailableList(botPartManager.partInventory);

        DataManager.User.UpdateBotData(_originalBot, bot);
        DataManager.User.SetCurrentBot(null);
    }

    /// <summary>
    /// Removes both server callbacks first, so a later response to some other request does not run
    /// this again. Values are formatted to text and then parsed; a missing key formats as an empty
    /// string, and int.Parse throws on it.
    /// </summary>
    private void OnBotPurchaseSuccess(Hashtable response)
    {
        print("bot purchase success!");
        ServerHandler.instance.onSuccess -= OnBotPurchaseSuccess;
        ServerHandler.instance.onError -= OnBotPurchaseError;

        int botId = int.Parse(string.Format("{0}", response["bot_id"]));
        int balance = int.Parse(string.Format("{0}", response["coins"]));

        // The new id is set on both the saved data and _bot, so later posting from _bot carries
        // the id the server returned.
        BotData bot = botPartManager.GetBotData();
        bot.BotId = botId;
        _bot.BotId = botId;
		
		//update the user's balance
		DataManager.User.SetCoins(balance);

        SaveBot(bot);
        // The step is SaveBot here. NextState lets SaveBot advance even though
        // GetNextStateAvailable reports false for it, so this moves to SaveBotConfirmation.
        NextState();
    }

    /// <summary>
    /// Removes both callbacks, shows the server error code with its looked-up message, and disables
    /// the purchase panel's Next button so the request cannot simply be sent again.
    /// </summary>
    private void OnBotPurchaseError(Hashtable response)
    {
        print("bot purchase error");
        ServerHandler.instance.onSuccess -= OnBotPurchaseSuccess;
        ServerHandler.instance.onError -= OnBotPurchaseError;

        string errorCode = string.Format("{0}", response["code"]);
        string errorMessage = Errors.instance.GetErrorFromCode(errorCode);

        string[] parameters = new string[2];
        parameters[0] = errorCode;
        parameters[1] = errorMessage;
        ErrorHandler.DisplayError("Error.Server", parameters);

        ReadyToPurchasePanel panel = _currentPanel as ReadyToPurchasePanel;
        panel.SetNextButtonEnabled(false);
    }

    /// <summary>
    /// Advances one index when the current step allows it. With the six-step array, EditBot (index
    /// 0) moves to ChooseFaction (index 1) only once required sockets are full.
    /// </summary>
    public void NextState()
    {
        States state = _editStates[_currentStateIndex];
        if (!GetNextStateAvailable() && state != States.SaveBot)
        {
            return;
        }

        // BotComplete, the last step, never gets here, because the default case in
        // GetNextStateAvailable is false for the last index.
        SetState(_editStates[_currentStateIndex + 1]);
    }

    public void PreviousState()
    {
        if (!GetPreviousStateAvailable())
        {
            return;
        }

        SetState(_editStates[_currentStateIndex - 1]);
    }

    public States GetCurrentState()
    {
        return _editStates[_currentStateIndex];
    }

    /// <summary>
    /// True only for indices strictly between the first and the last. That is 1–4 in the six-step
    /// array and 1–2 in the four-step one, so there is no going back from EditBot or from
    /// BotComplete.
    /// </summary>
    public bool GetPreviousStateAvailable()
    {
        return ((_currentStateIndex > 0 && _currentStateIndex < _editStates.Length - 1));
    }

    /// <summary>
    /// Each step has its own rule for whether Next may proceed. The EditBot check also has a side
    /// effect: the first time it passes for a user, it opens the keep-building dialog.
    /// </summary>
    public bool GetNextStateAvailable()
    {

        if (_currentStateIndex == -1)
        {
            return true;
        }

        bool nextStateAvailable;
        States state = _editStates[_currentStateIndex];

        switch (state)
        {
            case States.EditBot:
                nextStateAvailable = botPartManager.GetAllRequiredSocketsFull();
                // ViewedBuildInstructions is set inside ShowKeepBuildingDialog, so the dialog
                // opens once per user; the check still returns true and the step still advances.
                if (nextStateAvailable && !DataManager.User.ViewedBuildInstructions)
                {
                    ShowKeepBuildingDialog();

                }
                break;
            case States.ChooseName:
                nextStateAvailable = DataManager.User.GetCurrentBot().Name != string.Empty;
                break;
            case States.ChooseFaction:
                PickFactionPanel facPanel = _currentPanel as PickFactionPanel;
                // A null or mismatched panel, or a faction still at Unknown, blocks Next.
                nextStateAvailable = (facPanel != null) ? !(facPanel.faction == BotData.Factions.Unknown) : false;
                break;
            case States.SaveBot:
                // SaveBot never advances through this check; the purchase callbacks call
                // NextState, which exempts SaveBot.
                nextStateAvailable = false;
                break;
            default:
                // True while a later step exists; for example, index 4 of six
                // (SaveBotConfirmation) gives 5 <= 5.
                nextStateAvailable = (_currentStateIndex + 1) <= _editStates.Length - 1;
                break;

        }
        return nextStateAvailable;
    }

    /// <summary>
    /// Marks the instructions as viewed before the dialog appears, then shows a confirmation panel
    /// with a single localized button label and listens for its dismissal.
    /// </summary>
    void ShowKeepBuildingDialog()
    {
        showCount++;
        DataManager.User.ViewedBuildInstructions = true;
        _confirmPanel = ShowConfirmationPanel();
        _confirmPanel.Init(Localization.Localize("BuildBot.KeepBuilding"), string.Empty, true, false,
            Localization.Localize("ErrorWindow.ButtonLabel"),string.Empty);
        _confirmPanel.ConfirmEvent += OnKeepBuildingDialogDismissed;
        _confirmPanel.Show();
    }

    /// <summary>
    /// Unsubscribes from confirm and waits for the Hidden state, so the panel is destroyed only
    /// after its hide has finished.
    /// </summary>
    void OnKeepBuildingDialogDismissed(PanelConfirm panel, bool confirmed)
    {
        _confirmPanel.ConfirmEvent -= OnKeepBuildingDialogDismissed;
        _confirmPanel.PanelStateChangeEvent += OnKeepBuildingDialogStateChanged;
        _confirmPanel.Hide();
    }

    /// <summary>
    /// Acts only on Hidden. It removes the handler, drops the field, and destroys the panel object
    /// that raised the event.
    /// </summary>
    void OnKeepBuildingDialogStateChanged(object source, PanelAbstract.PanelState state)
    {
        if (state == PanelAbstract.PanelState.Hidden)
        {
            _confirmPanel.PanelStateChangeEvent -= OnKeepBuildingDialogStateChanged;
            _confirmPanel = null;
            Destroy(((PanelAbstract)source).gameObject);
        }

    }

    /// <summary>
    /// Copies the prefab's local scale, position and rotation before reparenting, then restores
    /// them. Setting transform.parent keeps world values, so without this the panel's local values
    /// would shift under panelParent. Z is forced to -60.
    /// </summary>
    PanelConfirm ShowConfirmationPanel()
    {

        GameObject confirmationObj = Instantiate(ConstructBotsUI.PrefabList.instance.confirmationPrefab) as GameObject;
        Vector3 scale = confirmationObj.transform.localScale;
        Vector3 position = confirmationObj.transform.localPosition;
        position.z = -60f;
        Quaternion rotation = confirmationObj.transform.localRotation;

        PanelConfirm panel = confirmationObj.GetComponent<PanelConfirm>();
        confirmationObj.transform.parent = panelParent;

        confirmationObj.transform.localScale = scale;
        confirmationObj.transform.localPosition = position;
        confirmationObj.transform.localRotation = rotation;

        return panel;
    }

    /// <summary>
    /// Does nothing if the editing controls are already showing; otherwise it swaps the animation
    /// controls back out and shows the hotspots.
    /// </summary>
    void ShowEditingButtons()
    {
        if (_editingButtonsShowing)
        {
            return;
        }
        _editingButtonsShowing = true;
        editingParts.SetActive(true);
        animationParts.SetActive(false);
        HotSpot.SetAllVisible(true);
    }


    /// <summary>
    /// Subscribed on every HotSpot under the robot once the build completes; a tap opens the part
    /// panel for that socket.
    /// </summary>
    void HandleHotspotOnHotSpotEvent(HotSpot hotspot, Socket socket)
    {
        ShowPanel(partPanelPrefab, socket);
    }

    /// <summary>
    /// Part panels take the parent and socket in their own Init; other panels are reparented here
    /// and then initialised. The local transform is restored after parenting, then per-type wiring
    /// runs before the panel is shown or queued.
    /// </summary>
    void ShowPanel(Transform prefab, Socket socket = null)
    {
        Transform panelTransform = (Instantiate(prefab)) as Transform;
        Vector3 scale = panelTransform.localScale;
        Vector3 position = panelTransform.localPosition;
        Quaternion rotation = panelTransform.localRotation;

        PanelAbstract panel = panelTransform.gameObject.GetComponent<PanelAbstract>();

        if (panel is BuildScenePartPanel)
        {
            ((BuildScenePartPanel)panel).Init(panelParent, socket);
        }
        else
        {
            panel.transform.parent = panelParent;
            panel.Init();
        }

        panelTransform.localScale = scale;
        panelTransform.localPosition = position;
        panelTransform.localRotation = rotation;

        ApplyPanelSpecificInitsAndEventHandlers(panel);
        ShowPanel(panel);
    }



    /// <summary>
    /// The state handler is attached before Show or Hide, so the Showing and Hidden events are
    /// caught. If a panel is open, the new one is queued and the open one hides; the swap happens
    /// when it reports Hidden.
    /// </summary>
    void ShowPanel(PanelAbstract panel)
    {
        if (_currentPanel == panel)
        {
            return;
        }
        panel.PanelStateChangeEvent += HandlePanelStateChangeEvent;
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

    /// <summary>
    /// Does nothing if the editing controls are already hidden, so repeated calls leave the hotspot
    /// settings alone.
    /// </summary>
    void ShowBotCompleteButtons()
    {
        if (!_editingButtonsShowing)
        {
            return;
        }
        _editingButtonsShowing = false;
        editingParts.SetActive(false);
        animationParts.SetActive(true);
        HotSpot.SetAllVisible(false);
        HotSpot.SetAllTouchEnabled(false);

    }


    /// <summary>
    /// All five menu buttons share OnMainMenuClick, which tells them apart by the GameObject it
    /// receives; OnDestroy removes the same handlers.
    /// </summary>
    void Awake()
    {
        UIEventListener.Get(animationButton1).onClick += OnAnimationClick;
        UIEventListener.Get(animationButton2).onClick += OnAnimationClick;

        UIEventListener.Get(homeButton).onClick += OnMainMenuClick;
        UIEventListener.Get(editingParts.clearButton.gameObject).onClick += OnMainMenuClick;
        UIEventListener.Get(editingParts.helpButton.gameObject).onClick += OnMainMenuClick;
        UIEventListener.Get(animationParts.partListButton.gameObject).onClick += OnMainMenuClick;
        UIEventListener.Get(animationParts.shareButton.gameObject).onClick += OnMainMenuClick;
    }

    // Use this for initialization
    void Start()
    {
        AudioMananger.PlayLoop(_bgAudio);

        shoppingCart.CartChangeEvent += HandleShoppingCartCartChangeEvent;

        shoppingCart.InitBank(DataManager.User.GetAvailableCoins());
        // Edits go to a clone, so the stored bot stays unchanged until SaveBot passes both
        // versions to UpdateBotData.
        _originalBot = DataManager.User.GetCurrentBot();
        _bot = _originalBot.Clone();
        DataManager.User.SetCurrentBot(_bot);

        int botCnt = DataManager.User.GetBotCount();
        BotData previousBot = null;
        for (int i = 0; i < botCnt; i++)
        {
            previousBot = DataManager.User.GetBot(i);
        }

        // An unnamed bot goes through faction and name selection. A named bot goes straight from
        // editing to saving.
        if (_bot.Name == null || _bot.Name == string.Empty)
        {
            _editStates = new States[] {
                States.EditBot,
                States.ChooseFaction,
                States.ChooseName,
                States.SaveBot,
                States.SaveBotConfirmation,
                States.BotComplete,
			};
        }
        else
        {
            _editStates = new States[] {
                States.EditBot,
                States.SaveBot,
                States.SaveBotConfirmation,
                States.BotComplete,
			};
        }


        // The bot is loaded before the step machine starts. SetState(EditBot) runs last, while the
        // index is still -1, so no leaving actions run.
        botPartManager.InitWithBot(_bot);
        botPartManager.BotPartManagerEvent += HandleBotPartManagerEvent;
        HotSpot.SetAllVisible(true);


        SetState(States.EditBot);

        //just make sure these are turned off          
        _beatThatBotCamera.GetComponent<AntialiasingAsPostEffect>().enabled = false;
        _botCamera.GetComponent<AntialiasingAsPostEffect>().enabled = false;
    }

    /// <summary>
    /// Relays any cart change, and its cost argument is dropped, so listeners only learn that
    /// something changed.
    /// </summary>
    private void HandleShoppingCartCartChangeEvent(object source, int cost)
    {
        DispatchChangeEvent();
    }

    private void DispatchChangeEvent()
    {

        // Without a subscriber, calling the event would throw, so an empty event returns early.
        if (BotChangeEvent == null)
        {
            return;
        }
        BotChangeEvent();
    }


    void HandleBotPartManagerEvent(BotData data, BotPartManager.BotPartManagerEvents bpmEvent)
    {
        switch (bpmEvent)
        {

            // Hotspots exist only once the bot model is built, so their tap handler is attached
            // here and not in Start.
            case BotPartManager.BotPartManagerEvents.BotBuildComplete:
                HotSpot[] hotspots;

                hotspots = robot.gameObject.GetComponentsInChildren<HotSpot>();
                foreach (HotSpot spot in hotspots)
                {
                    spot.OnHotSpotEvent += HandleHotspotOnHotSpotEvent;
                }
                HotSpot.SetAllVisible(true);
                break;
        }
    }

    /// <summary>
    /// The six named sockets put the animation manager into its waiting-for-pose mode and play a
    /// matching pose 1.4 seconds later; any other socket only shows the hotspots again.
    /// </summary>
    public void PlayBotPartAnimationAfterDelay(Socket socket)
    {
        if (socket.name == "Forearm_R1" || socket.name == "Forearm_L1" ||
            socket.name == "LowerLeg_R1" || socket.name == "LowerLeg_L1" ||
            socket.name == "Chest" || socket.name == "Head")
        {
            BotAnimationManager.Instance.setWaitingForPose();
            StartCoroutine(WaitAndPlayAnimation(1.4f, socket));
        }
        else
        {
            HotSpot.SetAllVisible(true);
        }
    }

    /// <summary>
    /// After the wait, the two forearm sockets map to arms, the two lower-leg sockets to legs, and
    /// Chest and Head to body and head.
    /// </summary>
    IEnumerator WaitAndPlayAnimation(float waitTime, Socket socket)
    {
        yield return new WaitForSeconds(waitTime);
        if (socket.name == "Forearm_R1" || socket.name == "Forearm_L1")
        {
            BotAnimationManager.Instance.PlayNext(BotAnimationManager.PoseType.arms);
        }
        else if (socket.name == "LowerLeg_R1" || socket.name == "LowerLeg_L1")
        {
            BotAnimationManager.Instance.PlayNext(BotAnimationManager.PoseType.legs);
        }
        else if (socket.name == "Chest")
        {
            BotAnimationManager.Instance.PlayNext(BotAnimationManager.PoseType.body);
        }
        else if (socket.name == "Head")
        {
            BotAnimationManager.Instance.PlayNext(BotAnimationManager.PoseType.head);
        }

    }

    /// <summary>
    /// The first animation button plays the next pose animation, the second the next transform
    /// animation.
    /// </summary>
    void OnAnimationClick(GameObject go)
    {
        if (go == animationButton1)
        {
            BotAnimationManager.Instance.PlayNext(BotAnimationManager.AnimationType.pose);
        }
        else if (go == animationButton2)
        {
            BotAnimationManager.Instance.PlayNext(BotAnimationManager.AnimationType.transform);
        }
    }

    /// <summary>
    /// Help, parts list and share open panels under panelParent at z -50 on layer 8. Clear and Home
    /// ask for confirmation first, except that Home leaves at once from BotComplete.
    /// </summary>
    void OnMainMenuClick(GameObject go)
    {
        if (go == editingParts.clearButton.gameObject)
        {
            ShowConfirmationEraseBot();
        }
        else if (go == editingParts.helpButton.gameObject)
        {
            GameObject helpPanelObj = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.helpPrefab, panelParent);
            helpPanelObj.layer = 8;
            helpPanelObj.transform.localPosition = new Vector3(0, 0, -50f);
            
			TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_HELP,
												 TrackingUtilWrapper.SECTION_BUILD,
												 string.Empty,
												 string.Empty);
        }
        else if (go == animationParts.partListButton.gameObject)
        {
            // The parts list is built from _bot, which holds the bot id set after a server
            // purchase.
            System.Collections.Generic.List<ProductData> productList = _bot.GetProductDataList();

            GameObject partsListPanelObj = PanelUtil.instance.instantiateAndScalePanel(ConstructBotsUI.PrefabList.instance.partsListPrefab, panelParent);
            partsListPanelObj.layer = 8;
            partsListPanelObj.transform.localPosition = new Vector3(0, 0, -50f);

            PartsListController controller = partsListPanelObj.GetComponent<PartsListController>();
            controller.ProductDataList = productList;
			
			TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_VIEW_TOYS,
												 TrackingUtilWrapper.SECTION_BUILD,
												 string.Empty,
												 string.Empty);
        }
        else if (go == animationParts.shareButton.gameObject)
        {
            GameObject shareButtonsObj = PanelUtil.instance.instantiateAndScalePanel(ConstructBotsUI.PrefabList.instance.shareBotPrefab, panelParent);
            shareButtonsObj.layer = 8;
            shareButtonsObj.transform.localPosition = new Vector3(0, 0, -50f);

            ShareBotController controller = shareButtonsObj.GetComponent<ShareBotController>();
            controller.onSaveImage += HandleControlleronSaveImage;

            // Posting to the hall is wired only for registered users; saving an image is always
            // available.
            if (DataManager.User.IsRegistered)
            {
                controller.onPostBot += HandleControllerOnPostBot;
            }
        }
        else if (go == homeButton)
        {
            if (_editStates[_currentStateIndex] == States.BotComplete)
            {
                SceneManager.Instance.ShowScene(SceneManager.Scene.Menu);
            }
            else
            {
                ShowConfirmationGoHome();
            }
        }
    }

    /// <summary>
    /// Removes itself before starting the coroutine, so one controller saves at most once through
    /// this handler.
    /// </summary>
    void HandleControlleronSaveImage(GameObject gObj)
    {
        ShareBotController controller = gObj.GetComponent<ShareBotController>();
        controller.onSaveImage -= HandleControlleronSaveImage;
        StartCoroutine(SaveImage(gObj));
    }


    /// <summary>
    /// Renders into the save texture, waits for end of frame, and then reads the pixels. The file
    /// name comes from the bot name with spaces turned into underscores, so "Iron Max" becomes
    /// "Iron_Max.png". The file is written under persistentDataPath, and the notification shows
    /// only if the gallery save reports success.
    /// </summary>
    IEnumerator SaveImage(GameObject gObj)
    {
        _beatThatBotCamera.targetTexture = saveImageRenderTexture;
        _beatThatBotCamera.Render();

        yield return new WaitForEndOfFrame();
		
		
		TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_SHARE,
											 TrackingUtilWrapper.SECTION_BUILD,
											 TrackingUtilWrapper.INFO_SAVE_IMAGE,
											 string.Empty);

        byte[] imagedata = GenerateImageDataFromRenderTexture(saveImageRenderTexture);

        string fileName = string.Format("{0}.png", _bot.Name.Replace(" ", "_"));
        string path = Application.persistentDataPath + "/" + fileName;
        File.WriteAllBytes(path, imagedata);

        bool success = EtceteraAndroid.saveImageToGallery(path, fileName);
		if(success) {
			ImageSavedNotification();	
		}
    }
		
	void BotPostedNotification()
	{
		string message = Localization.Localize("Confirm.Submitted");
		ShowNotificationPanel(message); 
	}
	
	void ImageSavedNotification()
	{
		string message = Localization.Localize("Confirm.ImageSaved");
		ShowNotificationPanel(message); 	
	}
	
	/// <summary>
	/// Builds a notification at z -60 under panelParent, sets ShowDelay to 3, and shows it.
	/// </summary>
	void ShowNotificationPanel(string msg, string title = "")
	{
		
		PanelNotification panel = PanelNotification.Make(msg, title, new Vector3(0, 0, -60f), panelParent, -1);
		panel.ShowDelay = 3;
		panel.Show();
	
	}
	
	
    void ShowConfirmationGoHome()
    {
        PanelConfirm panel = ShowConfirmationPanel(Localization.Localize("Confirm.Leave"), string.Empty);
        panel.ConfirmEvent += OnGoHomeConfirmed;
        panel.Show();
    }

    /// <summary>
    /// Unsubscribes first; only a confirmed answer leaves for the menu, and the panel is hidden
    /// either way.
    /// </summary>
    void OnGoHomeConfirmed(PanelConfirm panel, bool confirmed)
    {
        panel.ConfirmEvent -= OnGoHomeConfirmed;
        if (confirmed)
        {
            SceneManager.Instance.ShowScene(SceneManager.Scene.Menu);
        }
        panel.Hide();
    }

    void ShowConfirmationEraseBot()
    {
        PanelConfirm panel = ShowConfirmationPanel(Localization.Localize("Confirm.Erase"), string.Empty);
        panel.ConfirmEvent += OnEraseBotConfirmed;
        panel.Show();
    }

    /// <summary>
    /// A confirmed answer records the erase and clears every part and the cart; the panel is hidden
    /// in both cases.
    /// </summary>
    void OnEraseBotConfirmed(PanelConfirm panel, bool confirmed)
    {
        panel.ConfirmEvent -= OnEraseBotConfirmed;
        if (confirmed)
        {
			
			TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_ERASE,
												 TrackingUtilWrapper.SECTION_BUILD,
												 string.Empty,
												 string.Empty);
			
            ClearAllParts();
        }
        panel.Hide();
    }

    /// <summary>
    /// Same transform handling as the parameterless overload, but calls Init with the given text
    /// after reparenting and before the local values are restored.
    /// </summary>
    PanelConfirm ShowConfirmationPanel(string msg, string title = "")
    {

        GameObject confirmationObj = Instantiate(ConstructBotsUI.PrefabList.instance.confirmationPrefab) as GameObject;
        Vector3 scale = confirmationObj.transform.localScale;
        Vector3 position = confirmationObj.transform.localPosition;
        position.z = -60f;
        Quaternion rotation = confirmationObj.transform.localRotation;

        PanelConfirm panel = confirmationObj.GetComponent<PanelConfirm>();
        confirmationObj.transform.parent = panelParent;
        panel.Init(msg, title);

        confirmationObj.transform.localScale = scale;
        confirmationObj.transform.localPosition = position;
        confirmationObj.transform.localRotation = rotation;

        return panel;
    }

    void HandleControllerOnPostBot(GameObject gObj)
    {
        // The activity panel is kept in _serverPanel so both submit callbacks can hide it.
        ShowServerActivityPanel(string.Empty);
        ShareBotController controller = gObj.GetComponent<ShareBotController>();

        //unsubscribe from the event that will trigger this code
        controller.onPostBot -= HandleControllerOnPostBot;

        //make sure the post button can't be pressed repeatedly
        controller.EnablePostButton(false);

        //setting this camera to render the the post to hall of honor texture
        _beatThatBotCamera.targetTexture = shareBotRenderTexture;

        //render the camera manually instead of waiting for the render call
        _beatThatBotCamera.Render();

        //we use the server for this call
        ServerHandler handler = ServerHandler.instance;

        //set-up callbacks for server response
        handler.onSuccess += OnSubmitToHallSuccess;
        // Callbacks are attached before SubmitBotToHall so the response cannot arrive before they
        // are in place; ClearSubmitHandlers removes both.
        handler.onError += OnSubmitToHallError;

        //get the bot image data
        byte[] imageData = GenerateImageDataFromRenderTexture(shareBotRenderTexture);

        //get the bot info json
        Hashtable botInfo = _bot.GetDataForSubmission();

        handler.SubmitBotToHall(botInfo, imageData);
    }

    /// <summary>
    /// Stores the panel so it can be hidden later, and sets ShowDelay to 0.
    /// </summary>
    void ShowServerActivityPanel(string msg)
    {
        _serverPanel = ServerActivityNotification.Make(msg, new Vector3(0, 0, -60f), panelParent);
        _serverPanel.ShowDelay = 0;
        _serverPanel.Show();
    }


    /// <summary>
    /// Call this to generate an array of bytes from a render texture.  It is
    /// the caller's responsibility to release the render texture when it's
    /// done with it.
    /// </summary>
    byte[] GenerateImageDataFromRenderTexture(RenderTexture rt)
    {
        // ReadPixels reads from whichever render texture is active, so rt is made active for the
        // read and the previous one is restored afterwards.
        RenderTexture old_rt = RenderTexture.active;
        RenderTexture.active = rt;

        // convert RenderTexture to Texture2D
        Texture2D imageTexture = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
        imageTexture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        imageTexture.Apply();

        RenderTexture.active = old_rt;

        //convert Texture2D to a PNG
        byte[] imageData = imageTexture.EncodeToPNG();
        // The temporary Texture2D is destroyed once encoded; only the PNG bytes are returned.
        Destroy(imageTexture);

        return imageData;
    }

    /// <summary>
    /// Removes both submit callbacks, looks up the message for the returned code, hides the
    /// activity panel, and shows the server error.
    /// </summary>
    void OnSubmitToHallError(Hashtable response)
    {
        ClearSubmitHandlers();
        string errorCode = string.Format("{0}", response["code"]);
		string errorMessage = Errors.instance.GetErrorFromCode(errorCode);
		
        string[] parameters = new string[2];
        parameters[0] = errorCode;
        parameters[1] = errorMessage;

        _serverPanel.Hide();
        ErrorHandler.DisplayError("Error.Server", parameters);
    }

    /// <summary>
    /// Same error display as a failed submit, but there is no activity panel to hide.
    /// </summary>
    void OnSaveImageError(Hashtable response)
    {
        ClearSaveImageHandlers();
        string errorCode = string.Format("{0}", response["code"]);
		string errorMessage = Errors.instance.GetErrorFromCode(errorCode);
		
        string[] parameters = new string[2];
        parameters[0] = errorCode;
        parameters[1] = errorMessage;
        ErrorHandler.DisplayError("Error.Server", parameters);
    }

    void OnSaveImageSuccess(Hashtable response)
    {
        ImageSavedNotification();
        ClearSaveImageHandlers();
    }

    void ClearSaveImageHandlers()
    {
        ServerHandler handler = ServerHandler.instance;
        handler.onError -= OnSaveImageError;
        handler.onSuccess -= OnSaveImageSuccess;
    }

    /// <summary>
    /// Records the share, removes both callbacks, hides the activity panel, and shows the submitted
    /// notification.
    /// </summary>
    void OnSubmitToHallSuccess(Hashtable response)
    {
		TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_SHARE,
											 TrackingUtilWrapper.SECTION_BUILD,
											 TrackingUtilWrapper.INFO_BEAT_THAT_BOT,
											 string.Empty);
		
        ClearSubmitHandlers();
        _serverPanel.Hide();
		BotPostedNotification();
    }

    void ClearSubmitHandlers()
    {
        ServerHandler handler = ServerHandler.instance;
        handler.onSuccess -= OnSubmitToHallSuccess;
        handler.onError -= OnSubmitToHallError;
    }

    /// <summary>
    /// Reads DataManager.Instance on first use and caches it.
    /// </summary>
    DataManager dataManager
    {
        get
        {
            if (_dataManager == null)
            {
                _dataManager = DataManager.Instance;
            }
            return _dataManager;
        }
    }



    void Update()
    {
    }



    /// <summary>
    /// Each attached part goes through RemovePart, so parts in the cart leave the cart too.
    /// ClearAllParts then clears anything that is left.
    /// </summary>
    public void ResetBot()
    {
        System.Collections.Generic.List<PartData> parts = botPartManager.GetAttachedParts();
        foreach (PartData part in parts)
        {
            RemovePart(part);
        }

        botPartManager.ClearAllParts(true);

        UserData userData = dataManager.GetUserData();
        BotData botData = userData.GetCurrentBot();
    }

    public void ShowDialog()
    {

    }

    public void HideDialog()
    {

    }

    /// <summary>
    /// Hides only a panel that is showing. With nothing queued, the Hidden event then clears
    /// _currentPanel and destroys the panel.
    /// </summary>
    public void HidePanel()
    {
        if (_currentPanel != null && _currentPanel.GetIsShowing())
        {
            _currentPanel.Hide();
        }
    }

    /// <summary>
    /// Drives the panel swap and turns panel buttons into step changes. Every Hidden panel is
    /// destroyed, whether or not a queued panel replaces it.
    /// </summary>
    void HandlePanelStateChangeEvent(object source, PanelAbstract.PanelState state)
    {
        switch (state)
        {
            case PanelAbstract.PanelState.Hidden:
                // A queued panel replaces the hidden one: handlers are removed from the old panel
                // before the reference moves on, and then the new panel is shown.
                if (_nextPanel != null)
                {
                    _currentPanel.PanelStateChangeEvent -= HandlePanelStateChangeEvent;
                    CleanupPanelSpecificEventHandlers(_currentPanel);
                    _currentPanel = _nextPanel;
                    _nextPanel = null;
                    _currentPanel.Show();
                }
                else
                {
                    _currentPanel = null;
                }
                Destroy(((PanelAbstract)source).gameObject);
                break;
            case PanelAbstract.PanelState.Showing:
                // Once a panel is showing, no swap is pending, so the queue is cleared.
                if (_nextPanel != null)
                {
                    _nextPanel = null;
                }
                break;
            // Closing the name panel clears the name before returning to EditBot. Leaving
            // ChooseFaction for EditBot resets the faction inside SetState.
            case PanelAbstract.PanelState.CloseRequested:
                if (_currentPanel is CBUI_PickNamePanel)
                {
                    // Reset name to default to facilitate back button support
                    DataManager.User.GetCurrentBot().SetName(string.Empty);

                    // Go back to edit state
                    SetState(States.EditBot);
                }
                else if (_currentPanel is PickFactionPanel)
                {
                    SetState(States.EditBot);
                }
                break;

            case PanelAbstract.PanelState.NextPanelRequested:
                // Next on the purchase panel starts the purchase; the step advances only when the
                // purchase succeeds.
                if (_currentPanel is ReadyToPurchasePanel)
                {
                    PurchaseBotParts();
                }
                else
                {
                    NextState();
                }
                break;
            case PanelAbstract.PanelState.PreviousPanelRequested:
                PreviousState();
                break;
        }
    }

    /// <summary>
    /// Registered users pay on the server, and the success callback saves and advances. A bot id of
    /// -1 creates a new bot; any other id updates that bot. Unregistered users pay locally by
    /// deducting the cart cost, for example 120 coins, and are saved and advanced at once.
    /// </summary>
    void PurchaseBotParts()
    {

        UserData userData = DataManager.User;
        BotData botData = botPartManager.GetBotData();

        DataManager.User.SetPartAvailableList(botPartManager.partInventory);

        print(string.Format("bot id: {0} data: {1}", botData.BotId, botData.ToString()));

        if (userData.IsRegistered)
        {
			//setup a shortcut for the server
            ServerHandler handler = ServerHandler.instance;
			
			//friendly callbacks
            handler.onError += OnBotPurchaseError;
            handler.onSuccess += OnBotPurchaseSuccess;
			
			//are we submitting a brand new bot, or are we updating an existing bot?
			//id will be -1 for new bots
            if (botData.BotId == -1)
            {
                handler.PurchaseBot(userData.UserID, shoppingCart.cost, botData);
            }
            else
            {
                handler.UpdateBot(userData.UserID, shoppingCart.cost, botData);
            }
        }
        else
        {
            userData.DeductCoins(shoppingCart.cost);
            SaveBot(botData);
            NextState();
        }
    }

    /// <summary>
    /// Per-type setup done before the panel is shown. The name panel gets the current name and a
    /// change handler, the faction panel starts on the current faction, and a notification gets the
    /// text stored by SetState.
    /// </summary>
    void ApplyPanelSpecificInitsAndEventHandlers(PanelAbstract panel)
    {
        if (panel is CBUI_PickNamePanel)
        {
            CBUI_PickNamePanel namePanel = (CBUI_PickNamePanel)panel;
            namePanel.OriginalName = dataManager.GetUserData().GetCurrentBot().Name;
            namePanel.NameChangedEvent += HandleNameChangedEvent;
            namePanel.InitWithLocalizationPrefix(CBUI_PickNamePanel.BOT_SELECTOR);
        }
        else if (panel is PickFactionPanel)
        {
            PickFactionPanel facPanel = (PickFactionPanel)panel;
            facPanel.InitFaction(DataManager.User.GetCurrentBot().Faction);
            facPanel.FactionChangeEvent += HandleFactionChangeEvent;
        }
        else if (panel is PanelNotification)
        {
            PanelNotification notification = ((PanelNotification)panel);
            notification.Init(_currentNotificationMessage, _currentNotificationTitle);
        }
    }

    /// <summary>
    /// Removes only the two subscriptions added in ApplyPanelSpecificInitsAndEventHandlers.
    /// </summary>
    void CleanupPanelSpecificEventHandlers(PanelAbstract panel)
    {
        if (panel is CBUI_PickNamePanel)
        {
            ((CBUI_PickNamePanel)panel).NameChangedEvent -= HandleNameChangedEvent;
        }
        else if (panel is PickFactionPanel)
        {
            ((PickFactionPanel)panel).FactionChangeEvent -= HandleFactionChangeEvent;
        }
    }

    /// <summary>
    /// Each edit is written to the current bot straight away; the ChooseName check in
    /// GetNextStateAvailable reads that value.
    /// </summary>
    void HandleNameChangedEvent(object source, string name)
    {
        DataManager.User.GetCurrentBot().SetName(name);
    }

    void HandleFactionChangeEvent(object source, BotData.Factions faction)
    {
    }

    /// <summary>
    /// Removes the handlers added in Awake, in Start and on build completion. Null checks skip
    /// references Unity has already destroyed during scene teardown.
    /// </summary>
    void OnDestroy()
    {
        shoppingCart.CartChangeEvent -= HandleShoppingCartCartChangeEvent;
        if (robot != null)
        {
            HotSpot[] hotspots = robot.gameObject.GetComponentsInChildren<HotSpot>();
            foreach (HotSpot spot in hotspots)
            {
                spot.OnHotSpotEvent -= HandleHotspotOnHotSpotEvent;
            }
        }

        if (_currentPanel != null)
        {
            _currentPanel.PanelStateChangeEvent -= HandlePanelStateChangeEvent;
        }
        if (_nextPanel != null)
        {
            _nextPanel.PanelStateChangeEvent -= HandlePanelStateChangeEvent;
        }
        if (animationButton1 != null)
        {
            UIEventListener.Get(animationButton1).onClick -= OnAnimationClick;
        }
        if (animationButton2 != null)
        {
            UIEventListener.Get(animationButton2).onClick -= OnAnimationClick;
        }

        if (homeButton != null)
        {
            UIEventListener.Get(homeButton).onClick -= OnMainMenuClick;
        }
        if (editingParts.clearButton != null)
        {
            UIEventListener.Get(editingParts.clearButton.gameObject).onClick -= OnMainMenuClick;
        }
        if (editingParts.helpButton != null)
        {
            UIEventListener.Get(editingParts.helpButton.gameObject).onClick -= OnMainMenuClick;
        }

        if (animationParts.partListButton != null)
        {
            UIEventListener.Get(animationParts.partListButton.gameObject).onClick -= OnMainMenuClick;
        }
        if (animationParts.shareButton != null)
        {
            UIEventListener.Get(animationParts.shareButton.gameObject).onClick -= OnMainMenuClick;
        }
    }

    /**
			 * API for sockets
			 */
    public int GetMoneyAvailable()
    {
        // Coins left after the cost of the parts in the cart.
        return shoppingCart.GetRemainingCoins();
    }

    public ShoppingCart GetShoppingCart()
    {
        return shoppingCart;
    }

    public PartData GetPartFromShoppingCart(string socketId)
    {
        return shoppingCart.GetPartInSocket(socketId);
    }

    /// <summary>
    /// Returns the first part attached to the socket, or null if the socket is empty.
    /// </summary>
    public PartData GetPartFromAttached(string socketId)
    {
        System.Collections.Generic.List<PartData> parts = botPartManager.GetAttachedParts(socketId);
        if (parts.Count > 0)
        {
            return parts[0];
        }
        return null;
    }

    public void AddPartToCart(PartData part)
    {
        shoppingCart.AddPart(part);
    }

    /// <summary>
    /// A part found in the cart with the same id is removed from the cart and cleared from its
    /// socket. A part attached to the built bot is only cleared from its socket. In every case
    /// listeners learn of the change, either through the cart or through DispatchChangeEvent.
    /// </summary>
    public void RemovePart(PartData part)
    {
        print("remove part: " + part);
        PartData shoppingPart = shoppingCart.GetPartInSocket(part.socketId);
        print(string.Format("part in cart: {0}", shoppingPart != null));
        print(string.Format("is attached part: {0}", botPartManager.GetIsPartAttached(part)));
        if (shoppingPart != null && shoppingPart.id == part.id)
        {
            shoppingCart.RemovePart(part);
            botPartManager.ClearParts(part.socketId, true);
        }
        else if (botPartManager.GetIsPartAttached(part))
        {
            print("remove part from already built bot");
            botPartManager.ClearParts(part.socketId, true);
            DispatchChangeEvent();
        }
        else
        {
            DispatchChangeEvent();
        }
    }

    /// <summary>
    /// Clears the parts and the cart, and shows every hotspot again so any socket can be refilled.
    /// </summary>
    public void ClearAllParts()
    {
        botPartManager.ClearAllParts(true);
        shoppingCart.ClearCart();
        HotSpot.SetAllVisible(true);
    }

    public void ClearParts(string socketID)
    {
        // Mark all the attached parts available
        // Remove the part from the cart (assumes it already exists in the cart)
        System.Collections.Generic.List<PartData> parts = botPartManager.GetAttachedParts(socketID);
        UserData user = DataManager.User;
        foreach (PartData part in parts)
        {
            // Don't mark it as available if it's in the cart
            if (shoppingCart.GetPartInSocket(socketID) != null && shoppingCart.GetPartInSocket(socketID).id == part.id)
            {
                shoppingCart.RemovePart(part);
            }
            else
            {
                user.MarkPartAvailable(part);
            }
        }

        // After each part is handled, the cart's slot and the bot's socket are both cleared.
        shoppingCart.ClearSocket(socketID);
        botPartManager.ClearParts(socketID, true);
    }
    /**
			 * End of socket API
			 */
}
