/*
 * Runs the code-redeem screen: once data is ready it shows an intro panel, then a camera scan or
 * typed entry yields a code. A first server check of that code returns a code type, which picks
 * the group of part packs, read from a JSON text asset, that are offered as valid. Picking a pack
 * merges its parts with the user's unused parts and sends them in a second check; on success that
 * list replaces the user's unused parts. Each step subscribes to ServerHandler's shared events
 * just before its call and unsubscribes in both its success and error handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


using ConstructBotsUI;
public class ScannerPageController : MonoBehaviour {
			
	public GameObject homeButton;
	
	public GameObject scannerIntroPrefab;
	public GameObject codeEntryPrefab;
	public GameObject partsPackPrefab;
	public GameObject whatAreCodesPrefab;
	
	public Transform parentPanel;
     private ScanWrapper _scanWrapper;
     private string _serverId;
	 private PartPackController _ppController;
	 private ArrayList _unusedList;
	 
	private string PARTPACKPATH = "json/partpacks";
	private string KEY_CODETYPE = "code_type";
	private string KEY_SERVERIDS = "server_ids";
	private string KEY_PARTPACKS = "part_packs";
	private string KEY_ID = "id";	
	private string _scannedCode = string.Empty;
	
	
	/// <summary>
	/// Polls once per frame until the data manager is ready, since later steps read user data from
	/// it.
	/// </summary>
	IEnumerator Start () {
		while(!DataManager.GetIsReady()){
			yield return null;
		}
		AudioMananger.StopLoop(true);
		
		UIEventListener.Get(homeButton).onClick += HandleButtonClick;
		
		ShowIntro();
		
	    _scanWrapper = gameObject.GetComponent<ScanWrapper>();
	}
	
	void HandleButtonClick(GameObject go){
		if(go == homeButton){
        	SceneManager.Instance.ShowScene(SceneManager.Scene.Menu);
		}
	}
	
	void ShowIntro(){
		//show intro panel
		GameObject pObj = PanelUtil.instance.instantiateAndScalePanel(scannerIntroPrefab, parentPanel);
		ScannerIntroController controller = pObj.GetComponent<ScannerIntroController>();
		controller.ScannerIntroEvent += OnScannerIntroButtonClick;
	}
	
	void ShowCodeEntryPanel(){
		GameObject pObj = PanelUtil.instance.instantiateAndScalePanel(codeEntryPrefab, parentPanel);
		CodeEntryController controller = 
			pObj.GetComponent<CodeEntryController>();
		controller.CodeEnteredEvent += OnCodeEnteredEvent;
	}
	
	/// <summary>
	/// Typed codes take the same path as scanned ones: the entry panel is closed and its code goes
	/// to OnScan, while the what-are-codes choice opens an overlay and leaves entry open.
	/// </summary>
	void OnCodeEnteredEvent (CodeEntryController controller, CodeEntryController.CodeEventType eventType){
		switch(eventType){
			case CodeEntryController.CodeEventType.CodeSelected:
				controller.CodeEnteredEvent -= OnCodeEnteredEvent;
				PanelUtil.instance.closePanel(controller.gameObject);
				OnScan(controller.Code);
				break;
			case CodeEntryController.CodeEventType.WhatAreCodesSelected:
				ShowWhatAreCodesPanel();
				break;
		}
	}
    
	void ShowWhatAreCodesPanel(){
		GameObject pObj = PanelUtil.instance.instantiateAndScalePanel(whatAreCodesPrefab, parentPanel, new Vector3(0,0,-75));
	}
	
	/// <summary>
	/// Only the scan choice unsubscribes and closes the intro; the help overlay opens on top of it.
	/// </summary>
	void OnScannerIntroButtonClick(
		ScannerIntroController controller, ScannerIntroController.ScannerEventType type){
		switch(type){
			case ScannerIntroController.ScannerEventType.WhatAreCodesSelected:
				ShowWhatAreCodesPanel();
				break;
			case ScannerIntroController.ScannerEventType.ScanSelected:
				controller.ScannerIntroEvent -= OnScannerIntroButtonClick;
				PanelUtil.instance.closePanel(controller.gameObject);
				ShowScanner();
				break;
		}
	}
    
	/// <summary>
	/// itemId is the upper-cased code type, and server_ids maps it to one key of part_packs. Every
	/// pack in every group is listed, but only packs in that group are marked valid: with groups A
	/// of two packs and B of three and itemId mapping to B, valid is 3 and total is 5. An unknown
	/// itemId leaves no pack valid.
	/// </summary>
	void ShowPartPacks(string itemId) {
		List<PartPackData> ppList = new List<PartPackData>();
		TextAsset asset = AssetManager.Instance.LoadText(PARTPACKPATH);
     	
		Hashtable ppJson = MiniJSON.JsonDecode(asset.text) as Hashtable;
		Hashtable serverIds = (Hashtable)ppJson[KEY_SERVERIDS];
		string ppDataKey = (string)serverIds[itemId];
		
		Hashtable ppHash = (Hashtable)ppJson[KEY_PARTPACKS];
		
		bool isValidPack = false;
		
		int valid = 0;
		int total = 0;
		int alreadyUsed = 1;
		
		foreach( DictionaryEntry pp in ppHash){
			isValidPack = object.Equals(pp.Key, ppDataKey);
		
			ArrayList dataAL = pp.Value as ArrayList;
			foreach(Hashtable data in dataAL){
				string id = (string)data[KEY_ID];
				
				PartPackData ppd = new PartPackData(id, isValidPack);
				ppList.Add(ppd);
				
				if(isValidPack){
					valid++;
				}
				total++;
			}
		}
		
		GameObject pObj = PanelUtil.instance.instantiateAndScalePanel(partsPackPrefab, parentPanel);
		PartPackController controller = pObj.GetComponent<PartPackController>();
		controller.onComplete += HandlePartsPackSelectionComplete;
		controller.PartPackDataList = ppList;
		controller.onPartsSelected += HandlePartsPackSelected;
		
		controller.Initialize(valid, total, alreadyUsed);
	}
	
	/// <summary>
	/// Unsubscribes at once so a second pick can't start another save while this one is pending;
	/// the error handler subscribes it again.
	/// </summary>
	void HandlePartsPackSelected(GameObject gObj){
		PartPackController controller = gObj.GetComponent<PartPackController>();
		controller.onPartsSelected -= HandlePartsPackSelected;
		_ppController = controller;
		
		string selectedPackId = controller.partPackID;
		ArrayList ppIdList = GetPartsForPack(selectedPackId);
		
		// The list sent is the user's current unused parts followed by the pack's parts, each
		// built from its XML node and flagged isNew; ids with no node are skipped.
		PartData[] currentParts = DataManager.User.GetUnusedParts();
		ArrayList unusedAL = new ArrayList();
			
		foreach( PartData part in currentParts){
			unusedAL.Add(part.GetSimpleHashTable());
		}
		
		foreach (string id in ppIdList) {
			XMLNode pNode = DataManager.Instance.GetPartById(id) as XMLNode;
			if(pNode == null){
				continue;
			}
			PartData pData = new PartData(pNode);
			pData.isNew = true;
			
			Hashtable pH = pData.GetSimpleHashTable();
			unusedAL.Add(pH);
		}

		_unusedList = unusedAL;
		
		ServerHandler handler = ServerHandler.instance;
		handler.onSuccess += OnServerStoreNewPartsSuccess;
		handler.onError += OnServerStoreNewPartsError;
		handler.CheckCodeStep2(DataManager.User.UserID, DataManager.User.UserName, _scannedCode, unusedAL);	
	}
	
	/// <summary>
	/// Re-arms pack selection so the user can try again, drops the pending list and shows the
	/// localized message for the response's code.
	/// </summary>
	void OnServerStoreNewPartsError(Hashtable response){	
		
		//reset panel
		_ppController.onPartsSelected += HandlePartsPackSelected;		
		
		//remove listeners
		ServerHandler handler = ServerHandler.instance;
		handler.onError -= OnServerStoreNewPartsError;
		handler.onSuccess -= OnServerStoreNewPartsSuccess;
		
		if(_unusedList != null){
			_unusedList.Clear();
		}
			
		string errorCode = string.Format("{0}", response["code"]);
		string localeStr = Errors.instance.GetErrorFromCode(errorCode);
		ErrorHandler.DisplayError(localeStr);
	}
	
	/// <summary>
	/// The merged list becomes the user's unused parts only after the server accepts it; then the
	/// panel adds the parts and the purchase is tracked with the pack id.
	/// </summary>
	void OnServerStoreNewPartsSuccess(Hashtable response){		
		//remove listeners
		ServerHandler handler = ServerHandler.instance;		
		handler.onError -= OnServerStoreNewPartsError;
		handler.onSuccess -= OnServerStoreNewPartsSuccess;
		
		DataManager.User.ReplaceUnusedPartsList(_unusedList);
		_unusedList.Clear();
		_ppController.AddParts();
		TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_PARTS_PURCHASE, TrackingUtilWrapper.SECTION_MENU, _ppController.partPackID, string.Empty);
	}
	
    /// <summary>
    /// Re-reads the same asset, keys server_ids by the stored code type upper-cased, and returns
    /// the parts array of the pack in that group whose id matches, or null if none does.
    /// </summary>
    ArrayList GetPartsForPack(string ppid){
		TextAsset asset = AssetManager.Instance.LoadText(PARTPACKPATH);   
		Hashtable ppJson = MiniJSON.JsonDecode(asset.text) as Hashtable;
		Hashtable serverIds = (Hashtable)ppJson[KEY_SERVERIDS];
		string ppDataKey = (string)serverIds[_serverId.ToUpper()];
		
		Hashtable ppHash = (Hashtable)ppJson[KEY_PARTPACKS];
		
		ArrayList packList = ppHash[ppDataKey] as ArrayList;
		foreach(Hashtable pp in packList){
			if (string.Equals(ppid, (string)pp[KEY_ID])){       
            	return (ArrayList)pp["parts"];
			}
		}
		return null;
	}
	
	void HandlePartsPackSelectionComplete(GameObject gObj){
        SceneManager.Instance.ShowScene(SceneManager.Scene.Menu);
	}
	
	void ShowScanner(){
		_scanWrapper.onScan += OnScan;
		_scanWrapper.StopScan();
		_scanWrapper.StartScan();
	}
	
	/// <summary>
	/// Takes codes from the scanner or the entry panel. Unsubscribing first means each ShowScanner
	/// call delivers one result, and an empty value goes back to the intro instead of calling the
	/// server.
	/// </summary>
	void OnScan(string value) {
		_scanWrapper.onScan -= OnScan;
		if(value != string.Empty){	
			_scannedCode = value;
			TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_CODE, TrackingUtilWrapper.SECTION_MENU, value, string.Empty);
		   
		    ServerHandler handler = ServerHandler.instance;		
		    handler.onError += OnServerError;
		    handler.onSuccess += OnServerSuccess;
		    handler.CheckCodeStep1(DataManager.User.UserID, DataManager.User.UserName, value);	
		} else {
		    ShowIntro();	
		}
	}
    
    /// <summary>
    /// Shows the server code with its localized text, unsubscribes both handlers and returns to the
    /// intro so another code can be tried.
    /// </summary>
    void OnServerError(Hashtable response){
        string errorCode = string.Format("{0}", response["code"]);
		string localeStr = Errors.instance.GetErrorFromCode(errorCode);
		
		string[] arr = new string[]{ errorCode, localeStr };
		ErrorHandler.DisplayError("Error.Server", arr);
		
        ServerHandler.instance.onError -= OnServerError;
        ServerHandler.instance.onSuccess -= OnServerSuccess;
    
        ShowIntro();
    }
    
    void OnServerSuccess(Hashtable response){
		//remove listeners
		ServerHandler.instance.onError -= OnServerError;
		ServerHandler.instance.onSuccess -= OnServerSuccess;	
		
		string type = (string)response[KEY_CODETYPE];
		// Stored so GetPartsForPack can find the same pack group later.
		_serverId = type;
        print("codeType: " + type);
        
		// Upper-cased for the file lookup; GetPartsForPack upper-cases the stored type the same way.
		ShowPartPacks(type.ToUpper());	
	}
}
