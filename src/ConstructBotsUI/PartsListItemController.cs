/*
 * Fills one product row. The product ID is shown as given, while the name, item number and image
 * path pass through Localization first, so each is a localization key. The image is loaded from
 * Resources and the widget is resized to it with MakePixelPerfect.
 */
using UnityEngine;

namespace ConstructBotsUI
{
	public class PartsListItemController : MonoBehaviour {
		public UILabel _productID;
		public UILabel _nameKey;
		public UILabel _itemNumber;
		public UITexture _texture;
	
		public string ProductID
		{
			set
			{ 
				print("ProductID: value=" + value);
				_productID.text = value;
			}
			
		}
		
		public string NameKey
		{
			set
			{
				print("NameKey: value=" + value);
				_nameKey.text = Localization.instance.Get(value);
			}
			
		}
		
		public string ItemNumber
		{
			set {_itemNumber.text = Localization.instance.Get(value);}
		}
		
		public string ImageFile
		{
			set
			{
				string file = Localization.instance.Get(value);
				Texture2D tex = Resources.Load(file) as Texture2D;
				
				_texture.mainTexture = tex;
				_texture.MakePixelPerfect();
			}
		}
	}
}
