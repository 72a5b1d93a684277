/*
 * Builds the video gallery. It reads the video list once into a static list shared by every
 * gallery instance, creates one tile per entry under a grid, and fills each tile after the frame
 * ends. The back and home buttons raise onBack and onHome, and the skip button stops the shared
 * video player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ConstructBotsUI
{
	public class VideoGalleryController: MonoBehaviour 
	{
		public delegate void WindowEventHandler(GameObject gObj);
		public event WindowEventHandler onBack;
		public event WindowEventHandler onHome;
		
		public UIGrid _grid;
		public UILabel _labelHeader;
		public UIButton _buttonBack;
		public UIImageButton _buttonHome;
		
		public GameObject _skipButton;
		public GameObject _videoComponent;

		// local list of data
		static List<VideoData> _data;

		// Use this for initialization
		void Start () 
		{
			EventDelegateHelper edh;
			
			edh = _buttonBack.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick+= Back;
			
			edh = _buttonHome.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick+= homeClicked;
			
			UIEventListener.Get(_skipButton).onClick += OnButtonClicked;
			// The skip button starts hidden; this class never shows it again.
			_skipButton.SetActive(false);
			
			if(_data == null)
			{
				InitData();
			}			
			
			updateGrid(_data);
			
			VideoPlayer vp = _videoComponent.GetComponent<VideoPlayer>();
			vp.OnVideoEvent+= OnVideoEvent;
		}
		
		void OnVideoEvent(VideoPlayer vp, VideoPlayer.VideoEvents ev)
		{
			switch(ev)
			{
				case VideoPlayer.VideoEvents.Start:
					break;
				
				case VideoPlayer.VideoEvents.Stop:
					break;
			}
		}
		
		void InitData()
		{
			_data = new List<VideoData>();
			
			// Splits on '\n' only; empty lines, such as the one after a trailing newline, are skipped.
			string[] lines = PrefabList.instance.VideoData.text.Split("\n"[0]);
			foreach (string l in lines) 
			{
				if(l.Trim() == string.Empty)
				{
					continue;
				}
				// Each non-empty line becomes one VideoData, kept in file order.
				VideoData vd = new VideoData(l); 
				_data.Add(vd);
			}		
		}
		
		void homeClicked()
		{
			onHome(this.gameObject);
		}
		
		void Back()
		{
			onBack(this.gameObject);
		}		
		
        void updateGrid(List<VideoData> data)
        {
            GameObject prefab = PrefabList.instance.videoGalleryItemPrefab;
            foreach (VideoData vd in data)
            {
                // Each call adds new tiles; existing children of the grid are not removed.
                GameObject go = GameObject.Instantiate(prefab) as GameObject;
                PrefabList.instance.LocalizeTextInGameObject(go);
                go.transform.parent = _grid.transform;
                // Position and scale are reset after parenting, so each tile sits at the grid's
                // origin at unit size.
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = new Vector3(1f, 1f, 1f);
                
                VideoForGalleryController vfgc = go.GetComponent<VideoForGalleryController>();
                StartCoroutine(updateText(vfgc, vd));
            }
        }

        IEnumerator updateText(VideoForGalleryController vfgc, VideoData vd)
        {
            // Tile fields are set after the end of the frame in which the tile was created.
            yield return new WaitForEndOfFrame();

            vfgc.NameKey = vd.NameKey;
            vfgc.ImageFile = vd.ImagePath;
            vfgc.VideoFile = vd.ResourcePath;
        }

		
		private void OnButtonClicked(GameObject go)
		{
			// Only the skip button stops playback; any other object passed in is ignored.
			if(go == _skipButton)
			{
				VideoPlayer.instance.StopVideo();
			}
		}

		public void HideItems()
		{
			_grid.gameObject.SetActive(false);
		}
	}
}
