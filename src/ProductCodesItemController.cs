/*
 * Fills one product code row. The two labels take the given text unchanged, and the two textures
 * are loaded from Resources by path, without localization or resizing.
 */
using UnityEngine;

public class ProductCodesItemController : MonoBehaviour {
	
	public UILabel _partName;
	public UILabel _packName;
	public UITexture _textureBox;
	public UITexture _texturePack;
	
	public string PartName
	{
		set {_partName.text = value;}
	}
	
	public string PackName
	{
		set {_packName.text = value;}
	}
	
	public string BoxPath
	{
		set
		{
			_textureBox.mainTexture = Resources.Load(value) as Texture2D;
		}
	}
	
	public string PackPath
	{
		set
		{
			_texturePack.mainTexture = Resources.Load(value) as Texture2D;
		}
	}
}
