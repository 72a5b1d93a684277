/*
 * Maps a fixed palette of named colours to RGB values and back through one static table that is
 * built on first use and shared by all instances. Each component can also expose one selected
 * palette entry.
 */
using UnityEngine;
using System.Collections;

public class Colors : MonoBehaviour 
{
	/// <summary>
	/// Six hues with five shades each, plus White, Grey and Black: 33 names, each given an entry in
	/// the table below.
	/// </summary>
	public enum ColorNames
	{
		Purple_1, Purple_2, Purple_3, Purple_4, Purple_5, 
		Blue_1, Blue_2, Blue_3, Blue_4, Blue_5, 
		Green_1, Green_2, Green_3, Green_4, Green_5, 
		Red_1, Red_2, Red_3,  Red_4, Red_5, 
		Orange_1, Orange_2, Orange_3,  Orange_4, Orange_5, 
		Yellow_1, Yellow_2, Yellow_3, Yellow_4, Yellow_5, 
		White, Grey, Black
	};
	
	public ColorNames selectedColor;
	
	/// <summary>
	/// Keyed by boxed ColorNames with boxed Color values; stays null until GetColorHash first runs.
	/// </summary>
	static Hashtable _colorHash;
	
	void Awake()
	{
	}
	
	private static Hashtable GetColorHash()
	{
		// Built once; later calls return the same table.
		if(_colorHash == null)
		{
			_colorHash = new Hashtable();
			
			_colorHash[ColorNames.Purple_1] = new Color(0.675f, 0.635f, 0.941f);
			_colorHash[ColorNames.Purple_2] = new Color(0.639f, 0.243f, 0.824f);
			_colorHash[ColorNames.Purple_3] = new Color(0.463f, 0.141f, 0.667f);
			_colorHash[ColorNames.Purple_4] = new Color(0.384f, 0.333f, 0.537f);
			_colorHash[ColorNames.Purple_5] = new Color(0.255f, 0.059f, 0.357f);
			
			_colorHash[ColorNames.Blue_1] = new Color(0.424f, 0.816f, 0.969f);
			_colorHash[ColorNames.Blue_2] = new Color(0.173f, 0.765f, 0.8f);
			_colorHash[ColorNames.Blue_3] = new Color(0.075f, 0.58f, 0.843f);
			_colorHash[ColorNames.Blue_4] = new Color(0.004f, 0.337f, 0.624f);
			_colorHash[ColorNames.Blue_5] = new Color(0.067f, 0.239f, 0.694f);
			
			_colorHash[ColorNames.Green_1] = new Color(0.588f, 0.98f, 0.278f);
			_colorHash[ColorNames.Green_2] = new Color(0.467f, 0.82f, 0.188f);
			_colorHash[ColorNames.Green_3] = new Color(0.286f, 0.616f, 0.086f);
			_colorHash[ColorNames.Green_4] = new Color(0.392f, 0.51f, 0.086f);
			_colorHash[ColorNames.Green_5] = new Color(0.298f, 0.322f, 0.161f);
			
			_colorHash[ColorNames.Red_1] = new Color(0.988f, 0.557f, 0.651f);
			_colorHash[ColorNames.Red_2] = new Color(1f, 0.302f, 0.451f);
			_colorHash[ColorNames.Red_3] = new Color(0.918f, 0.027f, 0f);
			_colorHash[ColorNames.Red_4] = new Color(0.722f, 0.188f, 0.302f);
			_colorHash[ColorNames.Red_5] = new Color(0.533f, 0.008f, 0.118f);
			
			_colorHash[ColorNames.Orange_1] = new Color(0.992f, 0.831f, 0.447f);
			_colorHash[ColorNames.Orange_2] = new Color(0.988f, 0.725f, 0.047f);
			_colorHash[ColorNames.Orange_3] = new Color(0.914f, 0.537f, 0.165f);
			_colorHash[ColorNames.Orange_4] = new Color(0.698f, 0.471f, 0.196f);
			_colorHash[ColorNames.Orange_5] = new Color(0.694f, 0.341f, 0.039f);
			
			_colorHash[ColorNames.Yellow_1] = new Color(1f, 0.965f, 0.431f);
			_colorHash[ColorNames.Yellow_2] = new Color(0.824f, 0.859f, 0.596f);
			_colorHash[ColorNames.Yellow_3] = new Color(0.914f, 0.886f, 0.106f);
			_colorHash[ColorNames.Yellow_4] = new Color(0.816f, 0.706f, 0.2f);
			_colorHash[ColorNames.Yellow_5] = new Color(0.447f, 0.404f, 0.059f);
			
			// Every entry has alpha 1, as does the colour GetColorName rebuilds, so a match there
			// compares only RGB.
			_colorHash[ColorNames.White] = Color.white;
			_colorHash[ColorNames.Grey] = new Color(0.718f, 0.718f, 0.718f);
			_colorHash[ColorNames.Black] = new Color(0.2f, 0.2f, 0.2f);
		}

		return _colorHash;
	}
	
	public static Color GetColor(string name)
	{
		// Enum.Parse is case-sensitive and throws for a name not in ColorNames, so "Blue_3" works
		// but "blue_3" does not.
		ColorNames colorName = (ColorNames) System.Enum.Parse(typeof(ColorNames), name);
		return (Color) GetColorHash()[colorName];
	}
	
	public static Color GetColor(ColorNames name)
	{
		return (Color) GetColorHash()[name];
	}
	
	public Color getSelectedColor()
	{
		return GetColor(selectedColor);
	}
	
	public static ColorNames GetColorName (Color clr)
	{
		// Rounds each channel to three decimals, the precision of the table, so 0.67549 becomes
		// 0.675 and can match Purple_1 exactly.
		float r = Mathf.Round(clr.r * 1000f) / 1000f;
		float g = Mathf.Round(clr.g * 1000f) / 1000f;
		float b = Mathf.Round(clr.b * 1000f) / 1000f;
		
		clr = new Color(r, g, b);

		Hashtable colorHash = GetColorHash();
		
		// ContainsValue skips the loop for colours outside the palette; the loop then finds the
		// key that goes with the matching value.
		if(colorHash.ContainsValue(clr))
		{
			foreach(DictionaryEntry d in colorHash) {
				if((Color)d.Value == clr) {
					return (ColorNames) d.Key; 
				}
			}
		}
		
		// Any colour that is still not in the palette after rounding is reported as Grey.
		return Colors.ColorNames.Grey;
	}

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
