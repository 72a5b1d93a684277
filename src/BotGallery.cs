/*
 * Fills a gallery screen with one viewer per saved bot plus a build-more entry once DataManager is
 * ready. Bots are added one at a time: each is handed to the part manager to build, and its
 * BotBuildComplete event renders the built bot through an off-screen camera into a texture for
 * that bot's viewer before the next bot is added. After the last bot, a cleanup runs after a
 * two-second delay. Clicks on home, build-more and each viewer's Build, Battle and ViewParts
 * actions change scene or open a parts list panel.
 */
using UnityEngine;
using System.Collections;

public class BotGallery : MonoBehaviour {
	
	public AudioClip _bgAudio;
	public GameObject homeButton;
		
	public GameObject botViewerPrefab;
	public Transform buyMoreBotsPrefab;
	public Transform botParentPanel;
	public Transform panelParent;
	
	public BotPartManager botPartManager;

	public Camera textureCamera;
	public GameObject buyMoreButton;
	private int _botCount;
	private int _botsAdded;
	
	private Hashtable _galleryImageHolderHash;
	
	private RenderTexture _previousTexture;
	
	void Awake()
	{
		// The render camera stays inactive except during a capture in GenerateBotImage.
		textureCamera.gameObject.SetActive(false);
	}
	
	// Use this for initialization
	void Start () 
	{
		StartCoroutine(WaitForDataManager());
	}
	
	IEnumerator WaitForDataManager()
	{		
		while (!DataManager.GetIsReady())
		{
			yield return null;
		}		
	
		AudioMananger.PlayLoop(_bgAudio);
		
		UIEventListener.Get(homeButton).onClick += OnButtonClick;
		
		PopulateGallery();	
		
		TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_BOT_GALLERY, TrackingUtilWrapper.PAGE_GALLERY, string.Empty);
	}
	
	// Update is called once per frame
	void Update () 
	{
				
	}
	
	private void PopulateGallery()
	{
		_botCount = DataManager.User.GetBotCount();
		
		// The build-more entry is added before the bot check, so it appears even with no bots.
		AddBuildMoreButton();
					
		if (_botCount == 0)
		{
			return;
		}
							
		_botsAdded = 0;
		
		// The subscription is made only when bots exist; its completion events drive the chain of
		// AddNextBot calls.
		botPartManager.BotPartManagerEvent += HandleBotPartManagerEvent;
		AddNextBot();
	}
	
	private void HandleBotPartManagerEvent(BotData data, BotPartManager.BotPartManagerEvents bpmEvent)
	{
		switch (bpmEvent)
		{
			case BotPartManager.BotPartManagerEvents.BotBuildComplete:
			
				_botsAdded++;
			
				GenerateBotImage(data);
			
				// With 3 bots the count goes 1, 2, 3: the first two completions add the next bot
				// and the third starts the delayed cleanup.
				if (_botsAdded < _botCount)
				{
					AddNextBot();
				}
				else
				{				
					StartCoroutine("CleanUpBotGenerationAfterTime");
				}
			
				break;
		}
	}
	
	IEnumerator CleanUpBotGenerationAfterTime()
	{
		yield return new WaitForSeconds(2f);
		
		CleanupBotImageGeneration();
	}
		
	private void AddNextBot()
	{
		// _botsAdded counts finished builds, so it is also the index of the next bot to add.
		BotData data = DataManager.User.GetBot(_botsAdded);		
		AddBot (data);
	}
	
	private void AddBuildMoreButton()
	{
		Transform buildMoreEntry = Instantiate(buyMoreBotsPrefab, Vector3.zero, Quaternion.identity) as Transform;
		
		Vector3 pos = buildMoreEntry.localPosition;
		Vector3 scale = buildMoreEntry.localScale;
		
		buildMoreEntry.parent = botParentPanel;
			
		buildMoreEntry.localPosition = pos;
		buildMoreEntry.localScale = scale;
		
		buyMoreButton = buildMoreEntry.FindChild("Button").gameObject;
		UIEventListener.Get(buyMoreButton).onClick += OnButtonClick;
		
	}
	
	private void AddBot(BotData bot)
	{
		GameObject go = Instantiate(botViewerPrefab, Vector3.zero, Quaternion.identity) as GameObject;
	
		Vector3 pos = go.transform.localPosition;
		Vector3 scale = go.transform.localScale;
		
		go.transform.parent = botParentPanel;
			
		go.transform.localPosition = pos;
		go.transform.localScale = scale;	
		
		BotGalleryViewerController wrapper = go.gameObject.GetComponent<BotGalleryViewerController>();
		
		if (_galleryImageHolderHash == null)
		{
			_galleryImageHolderHash = new Hashtable();
		}
		
		// Keyed by the BotData so the completion event, which carries the same data, can find this
		// viewer.
		_galleryImageHolderHash[bot] = wrapper;
		
		wrapper.Init(bot);

		// Starts building this bot; completion returns through HandleBotPartManagerEvent.
		botPartManager.InitWithBot(bot);

		wrapper.BotGalleryEvent += OnBotGalleryItemEvent;
	}
	
	private void GenerateBotImage(BotData data)
	{
		// Saves the active render target, renders the camera into a temporary 512-square texture,
		// copies it into a new Texture2D and gives that to the bot's viewer, with cleanup before
		// and after.
		CleanupBotImageGeneration();
		
		int textureSize = 512;
		
		BotGalleryViewerController viewerController = (BotGalleryViewerController)_galleryImageHolderHash[data];
		
		_previousTexture = RenderTexture.active;
		RenderTexture texture = RenderTexture.GetTemporary(textureSize, textureSize, 24);
		
		texture.DiscardContents();
		
		textureCamera.targetTexture = texture;		
		textureCamera.gameObject.SetActive(true);
		
		// ReadPixels copies from RenderTexture.active, so the temporary texture must be active
		// when it runs.
		RenderTexture.active = texture;
		
		textureCamera.Render();
		
		Texture2D botTexture = new Texture2D(textureSize, textureSize);
		botTexture.ReadPixels(new Rect(0, 0, textureSize, textureSize), 0, 0); 
		botTexture.Apply();
	 
		viewerController.botTextureHolder.mainTexture = botTexture;
		
		CleanupBotImageGeneration();
	}
	
	private void CleanupBotImageGeneration()
	{
		RenderTexture texture = RenderTexture.active;
		
		RenderTexture.active = _previousTexture;
		textureCamera.targetTexture = null;
		
		// Releases whatever is active at entry, which is the temporary texture when this follows a
		// capture.
		RenderTexture.ReleaseTemporary(texture);
		
		textureCamera.gameObject.SetActive(false);
	}
	
	private void OnBotGalleryItemEvent(object source, 	BotData data, BotGalleryViewerController.EventTypes eventType)
	{
		
		switch (eventType)
		{
			case BotGalleryViewerController.EventTypes.Battle:
				
				SceneManager.Instance.ShowScene(SceneManager.Scene.MissionSelect);
			
				break;
			
			case BotGalleryViewerController.EventTypes.Build:
				
				DataManager.User.SetCurrentBot(data);
				
				SceneManager.Instance.ShowScene(SceneManager.Scene.Build);
								
				break;	
								
			case BotGalleryViewerController.EventTypes.ViewParts:
			
				System.Collections.Generic.List<ConstructBotsUI.ProductData> dataList = data.GetProductDataList();
				
				// Opens a parts list panel under panelParent on layer 8, moved to z -50 and filled
				// with the bot's product data.
				GameObject panel = ConstructBotsUI.PanelUtil.instance.instantiateAndScalePanel(ConstructBotsUI.PrefabList.instance.partsListPrefab, panelParent);				
				panel.layer = 8;
				panel.transform.localPosition = new Vector3(0, 0, -50);
				
				ConstructBotsUI.PartsListController controller = panel.GetComponent<ConstructBotsUI.PartsListController>();
	
				controller.ProductDataList = dataList;
				
				TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_VIEW_TOYS,TrackingUtilWrapper.SECTION_BOT_GALLERY,  string.Empty, string.Empty);
			
				break;
		}
	}
	
	
	
	private void OnButtonClick(GameObject go)
	{
		if (go == homeButton)
		{	
			SceneManager.Instance.ShowScene(SceneManager.Scene.Menu);
			return;	
		}
		
		if (go == buyMoreButton)
		{
			// Build-more opens Build with no current bot, unlike a viewer's Build action, which
			// sets the chosen bot first.
			DataManager.User.SetCurrentBot(null);
			
			SceneManager.Instance.ShowScene(SceneManager.Scene.Build);

		}
	}
}
