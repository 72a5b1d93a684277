/*
 * Runs the part pack picker. Assigning PartPackDataList builds one grid item per entry, and
 * clicking an unlocked item makes it the only selected one, puts its name in the header and
 * reveals the forward button. Forward opens a confirmation popup; confirming stores that popup and
 * raises onPartsSelected. AddParts then destroys the stored popup a frame later and shows a
 * parts-added popup, whose confirmation raises onComplete. Initialize separately overlays a
 * congratulations popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ConstructBotsUI
{
	public class PartPackController  : MonoBehaviour {
		public UIGrid _grid;
		public UIImageButton _forwardButton;
		public UILabel _labelHeader;
		
		public float _slideFromY = -4.0f;
		public float _slideFromDuration = 0.5f;		
		
		public float _slideToY = -2.0f;
		public float _slideToDuration = 0.5f;
		
		/// <summary>
		/// _partPackID is the ID of the item chosen in selectPack. _verifyObject holds the
		/// confirmation popup from VerifyComplete until AddParts destroys it.
		/// </summary>
		private string _partPackID;
		private GameObject _verifyObject;
		
		public delegate void WindowEventHandler(GameObject gObj);
		public event WindowEventHandler onComplete;
		public event WindowEventHandler onPartsSelected;
		
		/// <summary>
		/// Write-only. Each assignment instantiates new grid items for every entry and adds them to
		/// any items already there.
		/// </summary>
		public List<PartPackData> PartPackDataList
		{
			set {updateGrid(value);}
		}
		
		public string partPackID
		{
			get {return _partPackID;}
		}
	
		private void Start()
		{
			// back buttons
			EventDelegateHelper helper = _forwardButton.gameObject.AddComponent<EventDelegateHelper>();
			helper.onClick += Verify;
			
			// slide from PP starting position
			Hashtable hash = new Hashtable();
			hash.Add("Y", _slideFromY);
			hash.Add("time", _slideFromDuration);
			iTween.MoveFrom(gameObject, hash);	
			
			// off
			_forwardButton.gameObject.SetActive(false);
		}
		
		public void Initialize(int packsUnlocked, int packsTotal, int packsToSelect)
		{
			GameObject obj = Instantiate(PrefabList.instance.partPackPopup_Congratulations) as GameObject;
			obj.transform.parent = this.transform;
			// Every popup is parented to this panel at its local origin with unit scale, offset to
			// z -10, whatever the prefab's own transform was.
			obj.transform.localPosition = new Vector3(0, 0, -10);
			obj.transform.localScale = Vector3.one;
			
			// DDL Build Mode - only needed for Congrats div as it is included in array of divs
			PrefabList.instance.LocalizeTextInGameObject(obj);
			
			PopupCongratsController ppcc = obj.GetComponent<PopupCongratsController>();
			ppcc.Initialize(packsUnlocked, packsTotal, packsToSelect);
		}
		
		private void Back()
		{
			Hashtable hash = new Hashtable();
			hash.Add("Y", _slideToY);
			hash.Add("time", _slideToDuration);
			hash.Add("onComplete", "onSlideComplete");
			hash.Add("onCompleteTarget", gameObject);
			iTween.MoveTo(gameObject, hash);
		}
		
		private void onSlideComplete()
		{
			Destroy(gameObject);
		}
		
		private void updateGrid(List<PartPackData> data)
		{
			GameObject prefab = PrefabList.instance.partPackItemPrefab;
			GameObject obj;
			
			foreach (PartPackData ppd in data)
			{
				obj = Instantiate(prefab) as GameObject;
				
				// DDL Build Mode
				PrefabList.instance.LocalizeTextInGameObject(obj);
				
				obj.transform.parent = _grid.transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = new Vector3(1, 1, 1);
					
				PartPackItemController ppic = obj.GetComponent<PartPackItemController>();
				// Each item's fields are filled at the end of this frame by updateText, not here.
				StartCoroutine(updateText(ppic, ppd));
			}
		}
		
		/// <summary>
		/// Waits for the end of the frame so the new item's labels are ready before their text is
		/// set. selectPack is subscribed only after all fields are filled.
		/// </summary>
		private IEnumerator updateText(PartPackItemController ppic, PartPackData ppd)
		{
			yield return new WaitForEndOfFrame();
			ppic.PackName = ppd.NameKey;
			ppic.Selected = false;				
			ppic.PackLevel = ppd.Level;
			ppic.ImageFile = ppd.resourcePath; // localization is happening inside the texture
			ppic.Locked = ppd.Locked;
			ppic.PartPackID = ppd.PartPackID;
				
			ppic.onSelect += selectPack;
		}
		
		/// <summary>
		/// Sets Selected true only on the item whose GameObject is go and false on every other
		/// item. For example, with three items and the second clicked, the first and third are
		/// cleared and the second's name and ID become the header text and _partPackID.
		/// </summary>
		private void selectPack(GameObject go)
		{
			PartPackItemController[] ppics = _grid.GetComponentsInChildren<PartPackItemController>();
			foreach (PartPackItemController ppic in ppics)
			{
				ppic.Selected = ppic.gameObject == go;
				if (ppic.Selected) 
				{
					_labelHeader.text = ppic._packName.text;
					_partPackID = ppic.PartPackID;

					_forwardButton.gameObject.SetActive(true);
				}
			}	
		}
		
		private void Verify()
		{
			GameObject obj = Instantiate(PrefabList.instance.partPackPopup_AreYouSure) as GameObject;
			obj.transform.parent = this.transform;
			obj.transform.localPosition = new Vector3(0, 0, -10);
			obj.transform.localScale = Vector3.one;
			
			// DDL Build Mode
			PrefabList.instance.LocalizeTextInGameObject(obj);
			
			PopupAreYouSureController paysc = obj.GetComponent<PopupAreYouSureController>();
			// The confirmation popup shows the header text, which is the selected pack's displayed
			// name.
			paysc.selectedPack = _labelHeader.text;		
			
			paysc.onComplete += VerifyComplete;
		}
		
		private void VerifyComplete(GameObject gObj)
		{
			// The popup is kept rather than destroyed here so that AddParts can remove it later.
			_verifyObject = gObj;

			onPartsSelected(this.gameObject);
		}

		public void AddParts()
		{
			// Destroys the popup stored by VerifyComplete, so it should follow the onPartsSelected
			// notification.
			StartCoroutine( AddParts( _verifyObject ) );
		}
		private IEnumerator AddParts( GameObject screenToDestroy )
		{
			// Waits one frame before destroying the confirmation popup and showing the parts-added
			// popup.
			yield return null;
			
			Destroy(screenToDestroy);
			
			// ready for parts popup
			PartsAdded();
		}
		
		private void PartsAdded()
		{
			
			GameObject obj = Instantiate(PrefabList.instance.partPackPopup_PartsAdded) as GameObject;
			obj.transform.parent = this.transform;
			obj.transform.localPosition = new Vector3(0, 0, -10);
			obj.transform.localScale = Vector3.one;
			
			// DDL Build Mode
			PrefabList.instance.LocalizeTextInGameObject(obj);
			
			PopupPartsAddedController pcpc = obj.GetComponent<PopupPartsAddedController>();
			
			pcpc.onComplete += PartsAddedComplete;
		}
		
		private void PartsAddedComplete(GameObject gObj)
		{
			// Reports completion with this panel's GameObject; the panel itself is not destroyed
			// here.
			onComplete(this.gameObject);
		}
	}

}
