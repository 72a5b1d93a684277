/*
 * Lets the player pick which saved bots go into a battle, with one box per bot holding a checkbox
 * and a rendered picture. Init builds every box at once. After the panel reports it is showing,
 * pictures are filled in one bot at a time: a flag set a frame later makes Update ask the part
 * manager to build the next bot, and each build-complete event renders that bot through the
 * texture camera and sets the flag again until all are done. Checkbox changes keep the selection,
 * slot indicators and forward button in step, and the forward button publishes the selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleBotGalleryController : PanelAbstract
{
    #region Public property declarations

    public UILabel BotCountLabel;
    public Icons Icons;
    public GameObject forwardButton;
    /// <summary>
    /// Slot indicators, one per bot the battle needs, up to five; Init shows the first BotsNeeded
    /// of them and the selection count ticks them in order.
    /// </summary>
    public UICheckbox botFilled1;
    public UICheckbox botFilled2;
    public UICheckbox botFilled3;
    public UICheckbox botFilled4;
    public UICheckbox botFilled5;

    public GameObject botBoxPrefab;
    public Transform buildMorePrefab;
    public Transform parentPanel;
    #endregion

    #region Private class variables

    /// <summary>
    /// Number of the user's bots, read in Init; it sets how many boxes are made and where the
    /// picture-loading loop stops.
    /// </summary>
    private int _botCount;
    /// <summary>
    /// Index of the next bot to build for its picture, which is also the count of pictures finished
    /// so far; reset to zero when the panel shows.
    /// </summary>
    private int _botsAdded;
    private BattleData _data;
    private GameObject _buyMoreButton;
    /// <summary>
    /// Maps each BotData to the box controller that shows it, so a finished build can find where
    /// its picture goes.
    /// </summary>
    private Hashtable _galleryImageHolderHash;
    private List<BotData> _botsSelected;
    private BotPartManager _partManager;
    private Camera _textureCamera;
    /// <summary>
    /// Set when the next bot may be built; Update clears it and starts one build, so builds run one
    /// after another.
    /// </summary>
    private bool _readyToLoadAnotherBotImage;
    /// <summary>
    /// Maps each box's checkbox to its bot, since the checkbox callback receives only the new
    /// state.
    /// </summary>
    private Hashtable _checkboxHash;
    /// <summary>
    /// Render target that was active before a picture was rendered, restored by the cleanup
    /// afterwards.
    /// </summary>
    public RenderTexture _previousTexture;
    
    #endregion
  
    #region Body

    public delegate void BattleBotSelectionHandler(List<BotData> bots);
    public event BattleBotSelectionHandler BattleBotSelectionEvent;

    void Start ()
    {

    }
    
    /// <summary>
    /// Must run before the panel shows, since the Showing handler and the picture loop rely on the
    /// fields set here.
    /// </summary>
    public void Init(BattleData data, BotPartManager partManager, Camera textureCamera)
    {
        forwardButton.SetActive(false);
        _data = data;
        _partManager = partManager;
        _textureCamera = textureCamera;
        _textureCamera.gameObject.SetActive(false);
        _galleryImageHolderHash = new Hashtable();

        this.BotCountLabel.text = data.BotsNeeded.ToString();
        this.Icons.armor.SetActive(data.ArmorBotNeeded);
        this.Icons.firepower.SetActive(data.FirepowerBotNeeded);
        this.Icons.speed.SetActive(data.SpeedBotNeeded);

        this.PanelStateChangeEvent += HandleHandlePanelStateChangeEvent;

        AddBuildMoreButton();
        
        botFilled1.isChecked = false;
        botFilled2.isChecked = false;
        botFilled3.isChecked = false;
        botFilled4.isChecked = false;
        botFilled5.isChecked = false;
        
        // With BotsNeeded of 3, slots one to three are shown and four and five hidden; more than
        // five needed still shows only five.
        this.botFilled1.gameObject.SetActive(_data.BotsNeeded > 0);
        this.botFilled2.gameObject.SetActive(_data.BotsNeeded > 1);
        this.botFilled3.gameObject.SetActive(_data.BotsNeeded > 2);
        this.botFilled4.gameObject.SetActive(_data.BotsNeeded > 3);
        this.botFilled5.gameObject.SetActive(_data.BotsNeeded > 4);

        _botsSelected = new List<BotData>();

        _botCount = DataManager.User.GetBotCount();

        // Boxes for all bots are created now without pictures; pictures arrive later in the same
        // index order.
        for (int i = 0; i < _botCount; i++) {
            BotData bot = DataManager.User.GetBot(i);
            AddBot(bot);
        }

        UIEventListener.Get(this.forwardButton).onClick += OnButtonClick;
    }
    
    /// <summary>
    /// Runs once: it unsubscribes itself on the first Showing state, so showing again does not
    /// restart the loading.
    /// </summary>
    void HandleHandlePanelStateChangeEvent (object source, PanelState state)
    {
        if (state == PanelState.Showing) {
            this.PanelStateChangeEvent -= HandleHandlePanelStateChangeEvent;
            // With no bots there is nothing to build, so the part manager is never subscribed and
            // the loop never starts.
            if(_botCount == 0) return;
            _botsAdded = 0;
            _partManager.BotPartManagerEvent += HandleBotPartManagerBotPartManagerEvent;
            StartCoroutine(DelayBeforeLoadingBots());
        }
    }
    
    /// <summary>
    /// Waits one frame, then lets Update start the first build.
    /// </summary>
    IEnumerator DelayBeforeLoadingBots ()
    {
        yield return null;
        _readyToLoadAnotherBotImage = true;
    }

    void OnDestroy ()
    {
        this.PanelStateChangeEvent -= HandleHandlePanelStateChangeEvent;
        _partManager.BotPartManagerEvent -= HandleBotPartManagerBotPartManagerEvent;
        _galleryImageHolderHash.Clear();
        UIEventListener.Get(this.forwardButton).onClick -= OnButtonClick;
    }

    /// <summary>
    /// Builds start from here on a frame after the flag is set, not inside the completion handler
    /// that set it.
    /// </summary>
    void Update () {
        if (_readyToLoadAnotherBotImage) {
            _readyToLoadAnotherBotImage = false;
            AddNextBot();
        }
    }

    /// <summary>
    /// Only BotBuildComplete is handled; the finished bot is rendered into its box's picture before
    /// the next build is allowed.
    /// </summary>
    void HandleBotPartManagerBotPartManagerEvent (BotData data, BotPartManager.BotPartManagerEvents bpmEvent)
    {
        switch (bpmEvent) {
            case BotPartManager.BotPartManagerEvents.BotBuildComplete:
                _botsAdded++;
                UIGrid uiGrid = parentPanel.gameObject.GetComponent<UIGrid>();
                uiGrid.Reposition();
                
                GenerateBotImage(data);
                // With three bots, builds at indices 0, 1 and 2 raise _botsAdded to 1, 2 and 3,
                // and the third completion leaves the flag off, ending the loop.
                if (_botsAdded < _botCount) {
                    _readyToLoadAnotherBotImage = true;
                }

                break;
        }
    }

    private void AddBuildMoreButton()
    {
        // The prefab's local position and scale are read before reparenting and written back
        // after, because setting parent keeps the world values and would change the local ones.
        Transform buildMore = Instantiate(buildMorePrefab, Vector3.zero, Quaternion.identity) as Transform;
        Vector3 lp = buildMore.localPosition;
        Vector3 ls = buildMore.localScale;
        buildMore.parent = parentPanel;
        buildMore.localPosition = lp;
        buildMore.localScale = ls;
    }

    /// <summary>
    /// Builds the bot at index _botsAdded; the matching completion event raises that index for the
    /// next call.
    /// </summary>
    private void AddNextBot()
    {
        _readyToLoadAnotherBotImage = false;
        BotData bot = DataManager.User.GetBot(_botsAdded);
        _partManager.InitWithBot(bot);
    }

    private void AddBot(BotData bot)
    {
        GameObject goBox = Instantiate(botBoxPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        Vector3 lp = goBox.transform.localPosition;
        Vector3 ls = goBox.transform.localScale;
        goBox.transform.parent = parentPanel;
        goBox.transform.localPosition = lp;
        goBox.transform.localScale = ls;

        MissionSelectBotBoxController boxController = goBox.gameObject.GetComponent<MissionSelectBotBoxController>();
        // Keyed by the BotData instance, so the completion event must pass back the same instance
        // for the lookup to find this box.
        _galleryImageHolderHash[bot] = boxController;
        boxController.Init(bot);
        
        //Add the checkboxes to the hash, so that when the listener is fired we know which one.        
        if(_checkboxHash == null)
        {
        	_checkboxHash = new Hashtable();
        }
        _checkboxHash[boxController.selectedBox] = bot;
        // Every box shares this handler; UICheckbox.current tells it which one fired.
        boxController.selectedBox.onStateChange += HandleCheckboxStateChange;
    }

    void HandleCheckboxStateChange (bool state)
    {
        BotData bot = _checkboxHash[UICheckbox.current] as BotData;
        if (state) {
            if (!_botsSelected.Contains(bot)) {
                _botsSelected.Add(bot);
            }
        } else {
            if (_botsSelected.Contains(bot)) {
                _botsSelected.Remove(bot);
            }
        }

        // The forward button shows only when exactly BotsNeeded bots are picked.
        bool maxBots = _botsSelected.Count == _data.BotsNeeded;
        this.forwardButton.SetActive(maxBots);

        //run through the gallery checkboxes, disabling/enabling to prevent them selecting more bots than needed for the battle
		foreach (DictionaryEntry entry in _checkboxHash) {
			UICheckbox box = entry.Key as UICheckbox;

			// At the limit, unchecked boxes are disabled so no more can be picked, while checked
			// ones stay enabled so they can be cleared; below the limit, every box is enabled
			// again.
			if (maxBots && !box.isChecked) {
				box.enabled = false;
			} else if (!maxBots) {
				box.enabled = true;
			}
		}

		// With two bots picked, slots one and two are ticked and the rest cleared.
		this.botFilled1.isChecked = _botsSelected.Count > 0;
		this.botFilled2.isChecked = _botsSelected.Count > 1;
		this.botFilled3.isChecked = _botsSelected.Count > 2;
		this.botFilled4.isChecked = _botsSelected.Count > 3;
		this.botFilled5.isChecked = _botsSelected.Count > 4;
    }

    /// <summary>
    /// Renders the current view of the texture camera into a temporary 512 by 512 target with a
    /// 24-bit depth buffer, copies it into a new Texture2D and gives that to the bot's box.
    /// </summary>
    private void GenerateBotImage(BotData data)
    {
        
        
        CleanupBotImageGeneration();
        
        int width = 512;
        MissionSelectBotBoxController botController = _galleryImageHolderHash[data] as MissionSelectBotBoxController;
        _previousTexture = RenderTexture.active;
        RenderTexture renderTexture = RenderTexture.GetTemporary(width, width, 24);
        
        renderTexture.DiscardContents();
        _textureCamera.targetTexture = renderTexture;
        _textureCamera.gameObject.SetActive(true);
        
        RenderTexture.active = renderTexture;
        _textureCamera.Render();

        Texture2D tex = new Texture2D(width, width);
        // ReadPixels copies from the active render target, which is why the temporary target was
        // made active first; Apply uploads the copied pixels so the texture can be drawn.
        tex.ReadPixels(new Rect(0, 0, width, width), 0, 0);
        tex.Apply();
        
        botController.planeTexture.mainTexture = tex;
    
        CleanupBotImageGeneration(); 
    }
    
    /// <summary>
    /// Restores the earlier active target, detaches the camera, returns whatever target was active
    /// on entry to the temporary pool and hides the camera again.
    /// </summary>
    private void CleanupBotImageGeneration()
    {
        RenderTexture original = RenderTexture.active;
        RenderTexture.active = _previousTexture;
        _textureCamera.targetTexture = null;
        RenderTexture.ReleaseTemporary(original);
		_textureCamera.gameObject.SetActive(false);
    }


    private void OnButtonClick (GameObject go)
    {
        // Hands the listener the live selection list, not a copy.
        BattleBotSelectionEvent(this._botsSelected);
    }

    #endregion

}
