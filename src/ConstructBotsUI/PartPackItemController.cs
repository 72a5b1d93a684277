/*
 * Drives one pack tile in the part pack grid. Its setters turn localization keys into label text,
 * load the tile image, and toggle the lock and selection visuals. A click on the texture raises
 * onSelect only while the unlock icon is enabled.
 */
using UnityEngine;

namespace ConstructBotsUI
{
	public class PartPackItemController : MonoBehaviour {
		public UILabel _packLevel;
		public UILabel _packName;
		
		public UISprite _lockIcon;
		public UISprite _unlockIcon;
		
		public UITexture _texture;
		public UITexture _overlay;
		public UISprite _circle;
		
		private string _partPackID;
		private bool _selected;

		public delegate void WindowEventHandler(GameObject gObj);
		public event WindowEventHandler onSelect;
		
		private void Start()
		{
			EventDelegateHelper helper = _texture.gameObject.AddComponent<EventDelegateHelper>();
			helper.onClick += SelectPack;
		}
		
		public string PartPackID
		{
			set {_partPackID = value;}
			get {return _partPackID;}
		}
		
		public string PackLevel
		{
			set {_packLevel.text = Localization.instance.Get(value);}
		}
		
		public string PackName
		{
			set {_packName.text = Localization.instance.Get(value);}
		}
		
		public bool Locked
		{
			// Passing true shows _unlockIcon and hides _lockIcon. SelectPack checks _unlockIcon,
			// so only tiles given true here can be selected.
			set 
			{ 
				_lockIcon.enabled = !value; 
				_unlockIcon.enabled = value; 
			}
		}
		
		public bool Selected
		{
			set
			{
				_selected = value;
				// The overlay and circle together mark the selected tile.
				_overlay.enabled = value;
				_circle.enabled = value;
			}
			get {return _selected;}
		}
		
		public string ImageFile
		{
			set
			{
				string file = Localization.instance.Get(value);
				Texture2D tex = Resources.Load(file) as Texture2D;
				// The scale is saved before MakePixelPerfect resizes the widget to the texture and
				// restored afterwards, so the tile keeps its scale.
				Vector3 scale = _texture.gameObject.transform.localScale;
				
				_texture.mainTexture = tex;
				_texture.MakePixelPerfect();
				_texture.gameObject.transform.localScale = scale;
			}
		}

		public void SelectPack()
		{
			if(_unlockIcon.enabled)
			{
				print("SelectPack() on " + name);
				onSelect(this.gameObject);
			}
		}
	}
}
