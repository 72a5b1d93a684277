/*
 * Drives one gallery tile. Setters fill its localized label, thumbnail and video path, and a tap
 * on either the thumbnail or the play button plays that video through the shared player.
 */
using UnityEngine;

namespace ConstructBotsUI
{
	public class VideoForGalleryController: MonoBehaviour 
	{
		public delegate void WindowEventHandler(GameObject gObj);
		public event WindowEventHandler onSelect;

		public UIImageButton _playButton;
		public UILabel _label;
		public UITexture _texture;

		private string _videoFile;

		private bool _locked;
		
		public string NameKey {
			set { 
				_label.text = Localization.instance.Get(value);
			}
		}
		
		public string ImageFile {
			set { 
				// Loads the texture from Resources by path, then sizes the widget to the texture's
				// own pixel size.
				Texture2D texture = Resources.Load(value) as Texture2D;
				_texture.mainTexture = texture;
				_texture.MakePixelPerfect();
			}
		}
		
		public string VideoFile {
			set { 
				_videoFile= value;
			}
		}
		
		
		// Use this for initialization
		void Start () 
		{
			EventDelegateHelper edh = _texture.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick += PlayVideo;

			edh = _playButton.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick += PlayVideo;

		}
	
		void PlayVideo()
		{
			// Plays whatever path was set last; before VideoFile is set, the path is null.
			VideoPlayer.instance.PlayVideo( _videoFile );
		}
	}
}
