using System.Collections;
using UnityEngine;
using ConstructBotsUI;
using System;

/// <summary>
/// Main menu controller: routes button clicks to scene changes or panels, shows login and offline
/// state, and rotates a sponsor banner from the server or a local fallback list.
/// </summary>
public class MainSceneScript : MonoBehaviour
{	[Header("Main UI")]
    public AudioClip _bgAudio;

    public UILabel loginLabel;
    public GameObject loginButton;
    public GameObject logoutButton;
    public GameObject checkConnectionButton;
    public GameObject settingsButton;

    public GameObject buildButton;
    public GameObject galleryButton;
    public GameObject battleButton;
    public GameObject scanButton;
    
    public GameObject videoButton;
    public GameObject adSpaceButton;
    
    public Transform panelParent;
    
	public GameObject adPrefab;
    public UITexture _adTexture;
	
    private const string KEY_AD_IMAGE_SM	= "smallImage";
	private const string KEY_AD_IMAGE_LG	= "largeImage";
	private const string KEY_AD_URL 		= "url";
	
	/// <summary>
	/// Maps only the three scene buttons to their target scene; any other button is handled by an
	/// explicit branch in OnButtonPress.
	/// </summary>
	private Hashtable _buttonSceneTable;
	private Hashtable _adData;

	// Use this for initialization
	void Start ()
	{	// Start Background Music
		AudioMananger.PlayLoop(_bgAudio);
		
        // Init Variables
        _buttonSceneTable = new Hashtable();
        // Hashtable.Add throws on a duplicate key, so these three buttons must be distinct
        // objects.
        _buttonSceneTable.Add(buildButton, SceneManager.Scene.Build);
        _buttonSceneTable.Add(galleryButton, SceneManager.Scene.Gallery);
        _buttonSceneTable.Add(battleButton, SceneManager.Scene.MissionSelect);

        // assign callback functions to main menu buttons
        UIEventListener.Get(buildButton).onClick += OnButtonPress;
        UIEventListener.Get(galleryButton).onClick += OnButtonPress;
        UIEventListener.Get(battleButton).onClick += OnButtonPress;
        UIEventListener.Get(scanButton).onClick += OnButtonPress;
        UIEventListener.Get(settingsButton).onClick += OnButtonPress;
        UIEventListener.Get(loginButton).onClick += OnButtonPress;
        UIEventListener.Get(logoutButton).onClick += OnButtonPress;
        UIEventListener.Get(checkConnectionButton).onClick += OnButtonPress;
        UIEventListener.Get(videoButton).onClick += OnButtonPress;
        UIEventListener.Get(adSpaceButton).onClick += OnButtonPress;
        
        // set status labels and buttons
        loginLabel.text = string.Empty;
		loginButton.gameObject.SetActive(false);
		logoutButton.gameObject.SetActive(false);
		checkConnectionButton.gameObject.SetActive(false);
		
		// Request advertising
		ServerHandler server = ServerHandler.instance;
		// Both handlers stay subscribed until one of them fires, and each removes both, so exactly
		// one ad result is handled per request.
		server.onSuccess += OnGetAdSuccess;
		server.onError += OnGetAdError;
		server.GetAds();
		
        // show login & connection status indicators
        StartCoroutine(SetLoginAndConnectionIndicators());
	}
	
	// Set the status of the login and connection buttons based on user status and connectivity mode
	// this must be called as a IEnumerator because DataManager.Instance.isOffline needs to wait for the DataManager to be set before it can be read
	IEnumerator SetLoginAndConnectionIndicators()
	{	yield return new WaitForEndOfFrame();
		
		// show or hide the connection indicator
		checkConnectionButton.SetActive(DataManager.Instance.isOffline);
		
        // show or hide the login status indicator
        if (DataManager.User.UserName == null || DataManager.User.UserName == string.Empty)
        {	// set the labels indicating login status, and set the login button's "active" state to the opposite of the logged-in state
			loginLabel.gameObject.SetActive(false);     
            SetLoggedIn(false);
		} else {
			SetLoggedIn(true, DataManager.User.UserName);
		}
		
		// Queued offline changes are uploaded only once a connection is back; the flag is cleared
		// only on success, so a failed upload is retried on a later visit. It waits for the ad request,
		// since a call made while the server is busy is dropped.
		while (ServerHandler.IsBusy) yield return null;
		if (!DataManager.Instance.isOffline && DataManager.Instance.offlineDataExists)
		{	ServerHandler serverHandler = ServerHandler.instance;
			serverHandler.onError += OnUpdateServerError;
			serverHandler.onSuccess += OnUpdateServerSuccess;
			serverHandler.UpdateUser(DataManager.User.UserID, "upload");
		}
		
        TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_HOME,TrackingUtilWrapper.PAGE_HOME_MENU,string.Empty);
	}

	void OnUpdateServerSuccess(Hashtable response)
	{	ServerHandler serverHandler = ServerHandler.instance;
		serverHandler.onError -= OnUpdateServerError;
		serverHandler.onSuccess -= OnUpdateServerSuccess;

		DataManager.Instance.offlineDataExists = false;
		DataManager.Instance.SaveUserData();
	}
	
    void OnUpdateServerError(Hashtable response)
    {
        ServerHandler serverHandler = ServerHandler.instance;
        serverHandler.onError -= OnUpdateServerError;
        serverHandler.onSuccess -= OnUpdateServerSuccess;
        
        // Formatting through {0} turns a missing or non-string code into text instead of throwing.
        string code = string.Format("{0}", response["code"]);
        string message = Errors.instance.GetErrorFromCode(code);
        
        string[] errorArgs = new string[] {code, message};
        ErrorHandler.DisplayError("Error.Server", errorArgs);
    }
    
	void OnGetAdError(Hashtable response)
	{	
		// Remove Callbacks
		ServerHandler serverHandler = ServerHandler.instance;
		serverHandler.onSuccess -= OnGetAdSuccess;
		serverHandler.onError -= OnGetAdError;
		
        // pick a random local ad
        string[] localStrings = PrefabList.instance.AdData.text.Split('\n');
        // Range with int bounds excludes the upper bound, so the last line is never picked; with 4
        // lines only indices 0 to 2 come up, and with one line the range is empty and yields 0.
        int index = UnityEngine.Random.Range(0, localStrings.Length - 1);
        _adData = MiniJSON.JsonDecode(localStrings[index]) as Hashtable;

        // Set SMALL ad texture for icon
        string imageStr = _adData[KEY_AD_IMAGE_SM] as string;
        Texture2D texture = Resources.Load(imageStr) as Texture2D;
        _adTexture.mainTexture = texture;
        _adTexture.MakePixelPerfect();
	}
	
	void OnGetAdSuccess (Hashtable response)
	{	
		// Remove Callbacks
		ServerHandler serverHandler = ServerHandler.instance;
		serverHandler.onSuccess -= OnGetAdSuccess;
		serverHandler.onError -= OnGetAdError;
		
		// Parse out data from response
		ArrayList imageArray	= (ArrayList) response["image"];
		ArrayList thumbArray	= (ArrayList) response["thumb"];
		ArrayList linkArray		= (ArrayList) response["link"];

		// Roll random
		int count	= imageArray.Count;
		// Integer Range excludes count, so rand is a valid index; the thumb and link arrays are
		// assumed to be at least as long as the image array.
		int rand	= UnityEngine.Random.Range(0, count);

		string imageLarge	= (string) imageArray[rand];
		string imageSmall	= (string) thumbArray[rand];
		string link			= (string) linkArray[rand];
		
		// Parse out random data from JSON - easier to just roll a string
		string data = string.Format("{{\"url\":\"{0}\",\"smallImage\":\"{1}\",\"largeImage\":\"{2}\"}}", link, imageSmall, imageLarge);
		_adData = MiniJSON.JsonDecode(data) as Hashtable;
		
		// Set SMALL ad texture for icon
		string imageStr = _adData[KEY_AD_IMAGE_SM] as string;
		StartCoroutine(LoadTexture(imageStr));
	}
	
	IEnumerator LoadTexture(string url)
	{	WWW www = new WWW(url);
		// The texture is applied only after the download finishes; until then the icon keeps
		// whatever texture it had.
		yield return www;
		
		_adTexture.mainTexture = www.texture;
		_adTexture.MakePixelPerfect();
		www.Dispose();
	}
	
    private void DisableButton(GameObject btn)
    {
        if (btn == null)
        {
            return;
        }

        if (_buttonSceneTable.Contains(btn))
        {
            _buttonSceneTable.Remove(btn);
        }
        
        UIEventListener.Get(btn).onClick -= OnButtonPress;
    }
    
    // Update is called once per frame
    void Update ()
    {

    }
    
    /// <summary>
    /// Scene buttons are checked first through the table; the remaining buttons fall through to
    /// identity checks.
    /// </summary>
    private void OnButtonPress(GameObject go)
    {
        if (_buttonSceneTable.ContainsKey(go))
        {	
            if (go == buildButton)
            {
                // Clearing the current bot makes the build scene start a new bot rather than edit
                // the last one.
                DataManager.User.SetCurrentBot(null);
            }

            // don't show battle screen when the player has no bots
            if(go == battleButton && DataManager.User.GetBotCount() == 0)
            {
                ShowBattleDeniedPanel();
                return;
            }

            SceneManager.Scene scene = (SceneManager.Scene) _buttonSceneTable[go];
            SceneManager.Instance.ShowScene(scene);
        }
        else if (go == loginButton)
        {
            Login();
        }
        else if (go == logoutButton)
        {
            ShowConfirmationLogout();
        }
        else if (go == settingsButton)
        {
            ShowOptionsPanel();
        }
        else if (go == scanButton)
        {	// if user is a guest, then go to log in
            if (DataManager.User.IsRegistered) {
                SceneManager.Instance.ShowScene(SceneManager.Scene.CodeScanner);
            } else {
                Login();
            }
        }
        else if (go == videoButton)
        {
        	ShowVideoGalleryPanel();
        }
        else if (go == adSpaceButton)
        {	
        	DisplayCurrentAd();
        }
        else if (go == checkConnectionButton)
        {
            DataManager.UpdateConnectionStatus();
            StartCoroutine(SetLoginAndConnectionIndicators());
        }
    }
    private void ShowConfirmationLogout()
    {
        PanelConfirm panel = ShowConfirmationPanel();
        panel.Init(Localization.Localize("Confirm.Logout"));
        panel.ConfirmEvent += OnLogoutConfirmed;
        panel.Show();
    }

    private void ShowBattleDeniedPanel()
    {
        PanelConfirm panel = ShowConfirmationPanel();
        panel.Init(Localization.Localize("MainMenu.CannotBattle"), string.Empty,
            true, false, Localization.Localize("ErrorWindow.ButtonLabel"), string.Empty);
        panel.ConfirmEvent += OnBattleDeniedDismissed;
        panel.Show();
    }

    private void OnLogoutConfirmed(PanelConfirm panel, bool confirmed)
    {
        panel.ConfirmEvent -= OnLogoutConfirmed;
        if (confirmed)
        {
            Logout();
        }
        panel.Hide();
    }


    void OnBattleDeniedDismissed(PanelConfirm panel, bool confirmed)
    {
        panel.ConfirmEvent -= OnBattleDeniedDismissed;
        panel.Hide();
    }

    /// <summary>
    /// Position, scale and rotation are read before reparenting and written back afterwards, so the
    /// panel keeps its prefab layout under panelParent; z of -60 places it in front of the -50
    /// panels.
    /// </summary>
    private PanelConfirm ShowConfirmationPanel()
    {
        GameObject confirmPanelContainer = Instantiate(PrefabList.instance.confirmationPrefab) as GameObject;
        Vector3 scale = confirmPanelContainer.transform.localScale;
        Vector3 pos = confirmPanelContainer.transform.localPosition;
        // -60 is in front of the option and video panels at -50.
        pos.z = -60;
        Quaternion rot = confirmPanelContainer.transform.localRotation;
        
        PanelConfirm confirmPanel = confirmPanelContainer.GetComponent<PanelConfirm>();
        confirmPanelContainer.transform.parent = panelParent;
        confirmPanelContainer.transform.localScale = scale;
        confirmPanelContainer.transform.localPosition = pos;
        confirmPanelContainer.transform.rotation = rot;
        return confirmPanel;
    }

    private void DisplayCurrentAd()
	{
		// Until an ad callback has run there is no ad to show.
		if (_adData == null)
		{
			return;
		}

		// Display window
		GameObject panel = PanelUtil.instance.instantiateAndScalePanel(adPrefab, panelParent);
        // Layer 8 matches the other panels opened from this menu.
        panel.layer = 8;

		// Init ad data
		AdController controller = panel.GetComponent<AdController>();
		controller.LoadAd(_adData[KEY_AD_IMAGE_LG] as string, _adData[KEY_AD_URL] as string);
	}

    private void ShowOptionsPanel()
    {
        // instantiate the panel and scale it correctly
        GameObject container = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.optionsFormPrefab, panelParent);
        container.layer = 8;

        container.transform.localPosition = new Vector3(0f, 0f, -50.0f);

        OptionsController controller = container.GetComponent<OptionsController>();
        controller.onHome += OnClosePanel;
        controller.onClose += OnClosePanel;
    }
    
    private void ShowVideoGalleryPanel()
    {
        GameObject container = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.videoGalleryPrefab, panelParent);
        
        container.layer = 8;
        container.transform.localPosition = new Vector3(0f, 0f, -50.0f);
        
        VideoGalleryController controller = container.GetComponent<VideoGalleryController>();
        controller.onBack += OnClosePanel;
        controller.onHome += OnClosePanel;
        
        // track page info
        TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_VIDEO_GALLERY,TrackingUtilWrapper.PAGE_VIDEOS,string.Empty);
    }
    
    private void OnClosePanel(GameObject go)
    {
        if(go.GetComponent<VideoGalleryController>() != null)
        {
            VideoGalleryController controller = go.GetComponent<VideoGalleryController>();
            controller.HideItems();
        }
        PanelUtil.instance.closePanel(go);
    }

    /// <summary>
    /// Unhooks click handlers so the buttons no longer call into this destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        DisableButton(buildButton);
        DisableButton(galleryButton);
        DisableButton(battleButton);
        DisableButton(scanButton);
        DisableButton(loginButton);
        DisableButton(logoutButton);
        DisableButton(checkConnectionButton);
        DisableButton(settingsButton);
        DisableButton(videoButton);
        DisableButton(adSpaceButton);
    }

    private void Login()
    {
        GameObject masterUIGO = InstantiatePanel(PrefabList.instance.masterUIPrefab);
        MasterUIPanelController controller = masterUIGO.GetComponent<MasterUIPanelController>();
        controller.OnSuccess += OnSuccess;
        controller.StartLogin();
    }

    void OnSuccess(Hashtable resultHash)
    {
        foreach (DictionaryEntry entry in resultHash)
        {
            print(string.Format("{0}: {1} ({2})", entry.Key, entry.Value, entry.Value.GetType()));
        }

        // Equals on the object compares the stored value against the string "true", so a boolean
        // true in the hashtable would not match.
        if (resultHash["update_user"].Equals("true"))
        {
            DataManager.Instance.SaveUserData();
        } else
        {
            print("don't update user");
        }

        SetLoggedIn(true, DataManager.User.UserName);
    }

    private void OnForgot(GameObject go)
    {
        if (go != null)
        {
            Destroy(go);
        }

        InstantiatePanel(PrefabList.instance.forgotPasswordFormPrefab);
    }


    private GameObject InstantiatePanel(GameObject prefab)
    {
        GameObject container = PanelUtil.instance.instantiateAndScalePanel(prefab, panelParent);
        container.layer = 8;
        container.transform.localPosition = new Vector3(0f, 0f, -50f);
        return container;
    }
    
    private void Logout()
    {
        SetLoggedIn(false, "");
        DataManager.Instance.ClearUserData();
    }
    
    /// <summary>
    /// In offline mode both login buttons are hidden whatever loggedIn says, and only the
    /// connection indicator is shown.
    /// </summary>
    private void SetLoggedIn(bool loggedIn, string userName = "")
    {	// in offline mode, don't display the login or logout buttons
        if (DataManager.Instance.isOffline) {   // no login or logout allowed, so no login or logout buttons
            logoutButton.SetActive(false);
            loginButton.SetActive(false);
            // set the connection button indicator state to offline
            checkConnectionButton.SetActive(true);
        } else {   // not in offline mode, set the login/logout buttons to the opposite status
            logoutButton.SetActive(loggedIn);
            loginButton.SetActive(!loggedIn);
            // set the connection button indicator state to online
            checkConnectionButton.SetActive(false);
        }
        
        loginLabel.gameObject.SetActive(loggedIn);
        if (loggedIn)
        {
            // The first word over the next two, for example "Ann Lee Smith" becomes "Ann" over
            // "Lee Smith" and "RedBot 0042" becomes "RedBot" over "0042".
            string[] nameParts = userName.Split(' ');
            loginLabel.text = string.Format("{0}\n{1}", nameParts[0], string.Join(" ", nameParts, 1, Math.Min(2, nameParts.Length - 1)));
        }
    }
}
