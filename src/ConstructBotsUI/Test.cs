/*
 * Wires named scene buttons to handlers that each open a UI panel from a PrefabList prefab,
 * parented under this object through PanelUtil.instance. Start attaches an EventDelegateHelper to
 * every button it finds by name and subscribes one handler per button. Each handler instantiates a
 * panel, takes its controller component, then feeds it sample data or subscribes callbacks, and
 * some slide the panel in. Panel callbacks receive the panel's GameObject and mostly close it via
 * closePanel; the FromScreen callbacks first open another panel, then close the one that raised
 * the event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ConstructBotsUI
{
	/// <summary>
	/// Test class for UI elements and the Master UI Panel.
	/// </summary>
	public class Test : MonoBehaviour {
		private const string COINS = "coins";
		
		/// <summary>
		/// Each button name must match an object GameObject.Find can locate, because initTestButton
		/// uses the result without a null check.
		/// </summary>
		void Start() {
			initTestButton("Register",new EventDelegateHelper.ClickHandler(registerClicked));
			initTestButton("Login",new EventDelegateHelper.ClickHandler(loginClicked));
			initTestButton("ForgotPassword",new EventDelegateHelper.ClickHandler(forgotPasswordClicked));
			initTestButton("PartsList",new EventDelegateHelper.ClickHandler(partsListClicked));
			initTestButton("PartPack",new EventDelegateHelper.ClickHandler(partPackClicked));
			initTestButton("Options", new EventDelegateHelper.ClickHandler(optionsClicked));
			initTestButton("NeedAccount",new EventDelegateHelper.ClickHandler(needAccountClicked));
			initTestButton("NeedFunds",new EventDelegateHelper.ClickHandler(needFundsClicked));
			initTestButton("ShareBot",new EventDelegateHelper.ClickHandler(shareBotClicked));
			initTestButton("OfflineMode",new EventDelegateHelper.ClickHandler(offlineModeClicked));
			initTestButton("ToggleScanning",new EventDelegateHelper.ClickHandler(toggleScanning));
			initTestButton("ProductCodes",new EventDelegateHelper.ClickHandler(productCodesClicked));
			initTestButton("VideoGallery",new EventDelegateHelper.ClickHandler(videoGalleryClicked));

			// Logs the language, country and locale codes reported by LocalePlugin once at
			// startup.
			print("language code=" + LocalePlugin.LocaleWrapper.GetLanguageCode());
			print("country code=" + LocalePlugin.LocaleWrapper.GetCountryCode());
			print("locale code=" + LocalePlugin.LocaleWrapper.GetLocaleCode());
		}

		/// <summary>
		/// Every call adds a fresh EventDelegateHelper, so running this twice for the same name
		/// would leave two components, each firing its own handler.
		/// </summary>
		private void initTestButton(string buttonName, EventDelegateHelper.ClickHandler function) {
			GameObject go = GameObject.Find(buttonName);
			EventDelegateHelper script = go.AddComponent<EventDelegateHelper>();
			script.onClick += function;
		}

		private void registerClicked() {
			// The panel is created as a child of this transform, and OnSuccess is subscribed
			// before StartRegistration so any success raised once the flow begins reaches
			// registerComplete.
			GameObject go = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.masterUIPrefab, this.transform);
			MasterUIPanelController ctrl = go.GetComponent<MasterUIPanelController>();
			ctrl.OnSuccess += new MasterUIPanelController.UserEvent(registerComplete);
			ctrl.StartRegistration();
			
			// The slide offset and duration come from PanelUtil's own fields, so every panel slid
			// in here uses the same start position and timing.
			PanelUtil.instance.slideInFrom(PanelUtil.instance._slideFromX,PanelUtil.instance._slideFromDuration,go);
		}
		private void registerComplete(Hashtable data) {
		}

		private void loginClicked() {
			// Same sequence as registerClicked, but StartLogin selects the login flow on the
			// shared master UI prefab.
			GameObject go = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.masterUIPrefab, this.transform);
			MasterUIPanelController ctrl = go.GetComponent<MasterUIPanelController>();
			ctrl.OnSuccess += new MasterUIPanelController.UserEvent(loginComplete);
			ctrl.StartLogin();

			PanelUtil.instance.slideInFrom(PanelUtil.instance._slideFromX,PanelUtil.instance._slideFromDuration,go);
		}
		private void loginComplete(Hashtable data) {

		}
		
		private void forgotPasswordClicked() {
			// Same sequence again, with StartForgotPassword selecting the password recovery flow.
			GameObject go = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.masterUIPrefab, this.transform);
			MasterUIPanelController ctrl = go.GetComponent<MasterUIPanelController>();
			ctrl.OnSuccess += new MasterUIPanelController.UserEvent(forgotPasswordComplete);
			ctrl.StartForgotPassword();

			PanelUtil.instance.slideInFrom(PanelUtil.instance._slideFromX,PanelUtil.instance._slideFromDuration,go);
		}
		private void forgotPasswordComplete(Hashtable data) {
			
		}

		/// <summary>
		/// No slide-in follows, so this panel stays where instantiateAndScalePanel places it.
		/// </summary>
		private void partsListClicked() {
			print("partsListClicked()");
			GameObject go = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.partsListPrefab, this.transform);
			PartsListController ctrl = go.GetComponent<PartsListController>();
			// Two ProductData entries are built from identifier strings, and the finished list is
			// assigned to the controller in one step.
			List<ProductData> dataList = new List<ProductData>();
			dataList.Add(new ProductData("319308_ironhide"));
			dataList.Add(new ProductData("317844_blitzwing"));
			ctrl.ProductDataList = dataList;
		}
		
		private void productCodesClicked() {
			// Only instantiates the panel; no controller is configured and no callback is
			// attached.
			PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.productCodesPrefab, this.transform);
		}

		private void partPackClicked() {
			print("partPackClicked()");
			
			GameObject go = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.partPackPrefab, this.transform);
			PartPackController ctrl = go.GetComponent<PartPackController>();
			
			// Eight sample packs, PP000 through PP007, where only the first two carry true for the
			// second constructor argument.
			List<PartPackData> dataList = new List<PartPackData>();
			dataList.Add(new PartPackData("PP000", true));
			dataList.Add(new PartPackData("PP001", true));
			dataList.Add(new PartPackData("PP002", false));
			dataList.Add(new PartPackData("PP003", false));
			dataList.Add(new PartPackData("PP004", false));
			dataList.Add(new PartPackData("PP005", false));
			dataList.Add(new PartPackData("PP006", false));
			dataList.Add(new PartPackData("PP007", false));
			ctrl.PartPackDataList = dataList;
			// The data list is assigned before Initialize runs, and onComplete is subscribed only
			// afterwards.
			ctrl.Initialize(2,12,1);
			ctrl.onComplete += new PartPackController.WindowEventHandler(partPackComplete);
		}
		private void partPackComplete(GameObject gObj) {
			// The controller is read from the GameObject passed back, so partPackID is that
			// panel's value at completion time, logged before the panel is closed.
			PartPackController ctrl = gObj.GetComponent<PartPackController>();
			print("part pack added: " + ctrl.partPackID);
			
			PanelUtil.instance.closePanel(gObj);
		}

		private void optionsClicked() {
			print("optionsClicked()");

			GameObject go = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.optionsFormPrefab, this.transform);
			OptionsController ctrl = go.GetComponent<OptionsController>();

			// volume (0-1)
			ctrl.musicVolume = 1;
			// Both volumes start at 1, the top of the 0 to 1 range.
			ctrl.soundVolume = 1;
			ctrl.onVolumeChange += new OptionsController.WindowEventHandler(optionsChanged);;
			ctrl.onHome += new OptionsController.WindowEventHandler(homeFromScreen);
			// onClose is bound straight to PanelUtil's closePanel, so closing the options panel
			// goes through no handler in this class.
			ctrl.onClose += new OptionsController.WindowEventHandler(PanelUtil.instance.closePanel);
			
			PanelUtil.instance.slideInFrom(PanelUtil.instance._slideFromX,PanelUtil.instance._slideFromDuration,go);
		}
		private void optionsChanged(GameObject obj)
		{
			// The volumes are read back from the controller on each change event instead of being
			// cached here.
			OptionsController ctrl = obj.GetComponent<OptionsController>();
			float musicVolume = ctrl.musicVolume;
			float soundVolume = ctrl.soundVolume;
			print("musicVolume=" + musicVolume + ", soundVolume=" + soundVolume);			
		}
		
		private void videoGalleryClicked()
		{
			GameObject go = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.videoGalleryPrefab, this.transform);
			VideoGalleryController ctrl = go.GetComponent<VideoGalleryController>();
			// Back closes only the gallery panel, while home goes through homeFromScreen.
			ctrl.onBack += new VideoGalleryController.WindowEventHandler(videoGalleryBack);
			ctrl.onHome += new VideoGalleryController.WindowEventHandler(homeFromScreen);
			
			PanelUtil.instance.slideInFrom(PanelUtil.instance._slideFromX,PanelUtil.instance._slideFromDuration,go);
			
			
		}

		private void videoGalleryBack(GameObject gObj)
		{
			PanelUtil.instance.closePanel(gObj);
		}
		
		/// <summary>
		/// Logs a message and then closes whatever panel raised the event.
		/// </summary>
		private void homeFromScreen(GameObject obj) {
			print("TODO: implement homeFromScreen()");
			PanelUtil.instance.closePanel(obj);
		}

		private void loginFromScreen(GameObject obj) {
			// The new login panel is opened before the calling panel is closed, so one panel is
			// always present during the switch.
			loginClicked();
			PanelUtil.instance.closePanel(obj);
		}

		private void registerFromScreen(GameObject obj) {
			// Same open-then-close order as loginFromScreen, leading into registration.
			registerClicked();
			PanelUtil.instance.closePanel(obj);
		}

		private void forgotFromScreen(GameObject obj) {
			// Same open-then-close order, leading into password recovery.
			forgotPasswordClicked();
			PanelUtil.instance.closePanel(obj);
		}

		private void startBuilding(GameObject obj) {
			print("TODO: run the Bot Building module");
			PanelUtil.instance.closePanel(obj);
		}
		
		// UIElement toggle scanner(s)
		private void toggleScanning() {
			// Does nothing when CBUISetup or its ScanWrapper is absent; otherwise ScanActive
			// decides whether to stop or start scanning.
			GameObject go = GameObject.Find("CBUISetup");
			if (go != null) {
				ScanWrapper script = go.GetComponent<ScanWrapper>();
				if (script != null) {
					if(script.ScanActive){
						script.StopScan();
					}else {
						script.StartScan();
					}
				}
			}
		}
		
		private void needAccountClicked() {
			GameObject go = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.needAccountPrefab, this.transform);
			NeedAccountController ctrl = go.GetComponent<NeedAccountController>();
			// Only the register action is wired, and registerFromScreen opens registration and
			// closes this panel.
			ctrl.onRegister += new NeedAccountController.WindowEventHandler(registerFromScreen);
		}
		
		private void needFundsClicked() {
			GameObject go = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.needFundsPrefab, this.transform);
			NeedFundsController ctrl = go.GetComponent<NeedFundsController>();
			// Viewing product codes opens the codes panel through productCodesFromScreen and
			// closes this one.
			ctrl.onViewProductCodes += new NeedFundsController.WindowEventHandler(productCodesFromScreen);
		}

		private void shareBotClicked() {
			GameObject go = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.shareBotPrefab, this.transform);
			ShareBotController ctrl = go.GetComponent<ShareBotController>();
			ctrl.onPostBot += new ShareBotController.WindowEventHandler(postBot);
			ctrl.onSaveImage += new ShareBotController.WindowEventHandler(saveImage);
		}

		/// <summary>
		/// Posting and saving both just close the share panel.
		/// </summary>
		private void postBot(GameObject gObj) {
			PanelUtil.instance.closePanel(gObj);
		}

		private void saveImage(GameObject gObj) {
			PanelUtil.instance.closePanel(gObj);
		}

		private void offlineModeClicked() {
			// Only instantiates the offline panel; nothing is subscribed on it.
			GameObject go = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.offlineModePrefab, this.transform);
		}

		private void productCodesFromScreen(GameObject obj) {
			productCodesClicked();
			PanelUtil.instance.closePanel(obj);
		}
	}
}
