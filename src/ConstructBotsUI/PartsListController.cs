/*
 * Shows a product list that slides in on start, and slides out and destroys itself when the bar is
 * clicked. Assigning ProductDataList builds one row per product, fills each row at the end of the
 * frame, and records a single page view listing every product ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ConstructBotsUI
{
	public class PartsListController : MonoBehaviour {
		public UISprite _bar;
		public UIGrid _grid;
		public UIScrollBar _scrollBar; // should never see or show this
		
		public float _slideFromY = -4.0f;
		public float _slideFromDuration = 0.5f;
		
		public float _slideToY = -2.0f;
		public float _slideToDuration = 0.5f;
		
		public List<ProductData> ProductDataList
		{
			set {updateGrid(value);}
		}
		
		private void Awake()
		{
			_scrollBar.gameObject.SetActive(false);
		}
		
		private void Start()
		{
			// end screen - back buttons
			EventDelegateHelper helper = _bar.gameObject.AddComponent<EventDelegateHelper>();
			helper.onClick += Back;
			
			// part pack starting position
			Hashtable hash = new Hashtable();
			hash.Add("Y", _slideFromY);
			hash.Add("time", _slideFromDuration);
			iTween.MoveFrom(gameObject, hash);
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
		
		private void updateGrid(List<ProductData> data)
		{
			GameObject prefab = PrefabList.instance.partsListItemPrefab;
			GameObject obj;
			
			PartsListItemController plic;
			string newArrivalProducts = string.Empty;
			
			foreach (ProductData d in data)
			{
				obj = Instantiate(prefab) as GameObject;
				
				// DDL Build Mode//
				PrefabList.instance.LocalizeTextInGameObject(obj);
				
				// Any UIPanel on the row prefab is removed, so the row's widgets fall under the
				// grid's parent panel instead of their own.
				UIPanel panel = obj.GetComponent<UIPanel>();
				if(panel != null)
				{
					GameObject.Destroy(panel);
				}
				
				obj.transform.parent = _grid.transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = new Vector3(1, 1, 1);
				
				// get reference to write
				plic = obj.GetComponent<PartsListItemController>();
				StartCoroutine(updateRow(plic, d));
				
				// Builds a comma-separated ID list without a leading comma; for example, IDs A, B
				// and C give "A,B,C". An empty list leaves the string empty, and the page view is
				// still tracked.
				if(newArrivalProducts!=string.Empty)
					newArrivalProducts += ",";
				newArrivalProducts += d.ProductID;
			}
			
			TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_BUILD, TrackingUtilWrapper.PAGE_PRODUCT_LIST, newArrivalProducts);
		}
		
		private IEnumerator updateRow(PartsListItemController plic, ProductData pd)
		{
			yield return new WaitForEndOfFrame();//need this to update the texts
			
			plic.ProductID = pd.ProductID;
			plic.NameKey = pd.NameKey;
			plic.ImageFile = pd.ResourcePath;
			plic.ItemNumber = pd.ItemNumber;
		}
	}
}
