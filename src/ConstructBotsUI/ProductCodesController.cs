/*
 * Product codes screen that slides in on start, builds the shared code list, and fills its grid
 * with one row per entry; clicking the bar slides it out and destroys it. The list is built from
 * the ProductCodeValues text asset only when it is still null, and it lives in a static field. The
 * first screen opened parses it, and every later screen reuses it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ConstructBotsUI
{
	public class ProductCodesController : MonoBehaviour {
		public UISprite _bar;
		public UIGrid _grid;
		public UIScrollBar _scrollbar;
		
		public float _slideFromY = -4.0f;
		public float _slideFromDuration = 0.5f;
		
		public float _slideToY = -2.0f;
		public float _slideToDuration = 0.5f;
		
		/// <summary>
		/// Static, so it outlives each screen instance; it stays null until the first Start.
		/// </summary>
		static private List<ProductCodesData> _data;
				
		private void Awake() 
		{
			_scrollbar.gameObject.SetActive(false);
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
			
			// create data if null
			if(_data == null)
				initData();
			
			// update data
			updateGrid();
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
		
		
		private void initData()
		{
			// Create Product_Codes_Data
			_data = new List<ProductCodesData>();
			
			string fileContent = PrefabList.instance.ProductCodeValues.text;
			// Each line of the asset is treated as one JSON record.
			string[] lines = fileContent.Split(new char[] {'\n'});
		
			foreach(string line in lines)
			{
				
				// The decoded value is discarded. Only success decides whether a ProductCodesData
				// is built from the raw line, and failing lines are skipped.
				MiniJSON.JsonDecode(line);

				if (MiniJSON.LastDecodeSuccessful())
				{
					_data.Add(new ProductCodesData(line));
				}
			}
		}

		private void updateGrid()
		{
			GameObject prefab = PrefabList.instance.productCodesItemPrefab;
			GameObject obj;
			
			ProductCodesItemController pcic;
			
			foreach (ProductCodesData pcd in _data)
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
				pcic = obj.GetComponent<ProductCodesItemController>();
				StartCoroutine(updateRow(pcic, pcd));
			}
		}
		
		private IEnumerator updateRow(ProductCodesItemController pcic, ProductCodesData pcd)
		{
			yield return new WaitForEndOfFrame();//need this to update the texts
			
			pcic.PackName = pcd.PackName;
			pcic.PartName = pcd.ProductName;
			pcic.BoxPath = pcd.ResourcePath_Box;
			pcic.PackPath = pcd.ResourcePath_Pack;
		}
	}
}
