/*
 * Holds one bot part: static data parsed from its XML definition (set, socket type, id, prefab
 * path, preferred sockets, colorable flag, thumbnail transform, color, armor/attack/speed stats,
 * price, local position and rotation) plus runtime health, socket id, color and isNew flag. Every
 * constructor funnels into Init, which reads the definition and, for a part whose prefab name is
 * empty, builds child parts recursively. GetSimpleHashTable and EncodeAsJson save the runtime
 * state. CreateFromHash restores a part by fetching its definition from DataManager by id and
 * reapplying the saved socket, color and isNew values. Colors are kept as four floats and packed
 * to an int with NGUIMath for saving.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
public class PartData
{
    private XMLNode _descNode;
    private string _partSet;
    private string _prefabPath;
    private string _parentName;
    private string _id;
    private string _socketId;
    private int _price;
    private float _health;
    private bool _colorable;
    /// <summary>
    /// RGBA in 0..1, black with zero alpha until the XML or a setter fills it.
    /// </summary>
    private float[] _color = new float[4];
    /// <summary>
    /// Index 0 is armor, 1 attack, 2 speed; all zero when the definition has no stats node.
    /// </summary>
    private float[] _stats = new float[3];
    private string[] _preferredSocketIds;
    /// <summary>
    /// _loc and _rot stay null unless the definition has loc or rot nodes, and their getters then
    /// throw.
    /// </summary>
    private float[] _loc;
    private float[] _rot;
    private Vector3 _thumbLoc = Vector3.zero;
    private Vector3 _thumbScale = Vector3.zero;
    private Vector3 _thumbRot = Vector3.zero;
    private bool _hasThumbData;
	private string _colorName = string.Empty;
	private bool _isNew;
    private PartData[] _childPartData;
    public PartData(XMLNode description)
    {
		string pSet = description.GetValue("@set");
		string pParent = description.GetValue("@socket_type");
		string pId = description.GetValue("@id");
		// A missing @health gives full health, 1.0; parsing with the invariant culture reads "0.5"
		// the same in every locale.
		float health = description.GetValue("@health")==null ? 1.0f : float.Parse(description.GetValue("@health"), CultureInfo.InvariantCulture);
        Init(description, pSet, pParent, pId, string.Empty, health);
    }

    public PartData(XMLNode description,string socket_id, int color )
    {
		string pSet = description.GetValue("@set");
		string pParent = description.GetValue("@socket_type");
		string pId = description.GetValue("@id");
		float health = description.GetValue("@health")==null ? 1.0f : float.Parse(description.GetValue("@health"), CultureInfo.InvariantCulture);
		Init(description, pSet, pParent, pId, socket_id, health);
		// Runs after Init, so this packed color replaces any color from the XML, while the XML
		// color name stays.
		Color col = NGUIMath.IntToColor(color);
		_color[0] = col.r;
		_color[1] = col.g;
		_color[2] = col.b;
		_color[3] = col.a;
    }

    public PartData(XMLNode description,string socket_id)
    {
		string pSet = description.GetValue("@set");
		string pParent = description.GetValue("@socket_type");
		string pId = description.GetValue("@id");
		float health = description.GetValue("@health")==null ? 1.0f : float.Parse(description.GetValue("@health"), CultureInfo.InvariantCulture);
		Init(description, pSet, pParent, pId, socket_id, health);
    }

	/// <summary>
	/// Used for child parts, which get an empty id and socket id.
	/// </summary>
	public PartData(XMLNode description,string pSet,string pParent,string pId, string sId="",float health=1.0f)
	{
		Init(description, pSet, pParent, pId, sId, health);
	}
	public float Health {
		get { return _health;
		}
		set{
			_health=value;
		}
	}

	public bool isNew {
		get { return _isNew; }
		set { _isNew = value; }
	}

	public bool GetHasThumbData()
	{
		return _hasThumbData;
	}
	public Vector3 GetThumbLoc()
	{
		return _thumbLoc;
	}
	public Vector3 GetThumbScale()
	{
		return _thumbScale;
	}
	/// <summary>
	/// The thumbnail rotation is stored as Euler angles in degrees and converted on each call.
	/// </summary>
	public Quaternion GetThumbRot()
	{
		return Quaternion.Euler(_thumbRot);
	}
	public float GetArmor()
	{
		return _stats[0];
	}
	public float GetAttack()
	{
		return _stats[1];
	}
	public float GetSpeed()
	{
		return _stats[2];
	}
	public float GetColorR()
	{
		return _color[0];
	}
	public float GetColorG()
	{
		return _color[1];
	}
	public float GetColorB()
	{
		return _color[2];
	}
	public float GetColorA()
	{
		return _color[3];
	}
	public void  SetColorR(float value)
	{
		 _color[0]=value;
	}
	public void SetColorG(float value)
	{
		_color[1]=value;
	}
	public void  SetColorB(float value)
	{
		 _color[2]=value;
	}
	public void  SetColorA(float value)
	{
		 _color[3]=value;
	}
	public float GetLocX()
	{
		return _loc[0];
	}
	public float GetLocY()
	{
		return _loc[1];
	}
	public float GetLocZ()
	{
		return _loc[2];
	}
	public float GetRotX()
	{
		return _rot[0];
	}
	public float GetRotY()
	{
		return _rot[1];
	}
	public float GetRotZ()
	{
		return _rot[2];
	}
	public bool GetMatchesPreferredSocketId(string socketId)
	{
		bool matches=false;
		foreach(string preferredSocketId in _preferredSocketIds)
		{
			if(preferredSocketId.Equals(socketId))
			{
				matches=true;
			}
		}
		return matches;
	}
	/// <summary>
	/// Null unless the part has an empty prefab name and child part nodes.
	/// </summary>
	public PartData[] GetChildren()
	{
		return _childPartData;
	}
	/// <summary>
	/// Uses only red, green and blue; the three-argument Color constructor sets alpha to 1, so the
	/// stored alpha never reaches GetColorInt or the saved color.
	/// </summary>
	public Color GetColor()
	{
		return new Color(GetColorR(),GetColorG(),GetColorB());
	}

	public bool IsColorable()
	{
		return _colorable;
	}
    void Init(XMLNode description, string pSet, string pParent, string pId, string sId, float health)
    {
        _descNode = description;
		_health=health;
        _partSet = pSet;
        _parentName = pParent;
        _id = pId;
        _socketId = sId;

        if (_descNode.GetValue("@socket_id") != null)
        {
            _preferredSocketIds = _descNode.GetValue("@socket_id").Split(new char[] { ',' });
        }

        // Leaves an empty array when @socket_id is absent, so GetMatchesPreferredSocketId can loop
        // without a null check.
        if (_preferredSocketIds == null)
            _preferredSocketIds = new string[] { };

        string colorable = _descNode.GetValue("@colorize");
        // Parts are colorable unless @colorize says otherwise; bool.Parse accepts true or false in
        // any letter case and throws on other text.
        _colorable = colorable == null ? true : bool.Parse(colorable);

        _prefabPath = _descNode.GetValue("@name");
        // A part with an empty prefab name is a group: each child part node becomes a PartData
        // sharing this part's set, socket type and health.
        if (_prefabPath == string.Empty)
        {
            XMLNodeList childList = _descNode.GetNodeList("part");

            if (childList.Count > 0)
            {
                _childPartData = new PartData[childList.Count];
                for (int i = 0; i < childList.Count; i++)
                {
                    XMLNode child = (XMLNode)childList[i];
                    _childPartData[i] = new PartData(child, _partSet, _parentName,string.Empty,string.Empty,health);
                }
            }

        }

        XMLNode thumbNode = _descNode.GetNode("thumb>0");
        // When a thumb node exists, its loc, rot and scale children, with their x, y and z
        // attributes, must all be present and numeric.
        if (thumbNode != null)
        {
            _hasThumbData = true;
            //loc
            XMLNode locNode = thumbNode.GetNode("loc>0");
            _thumbLoc = new Vector3(float.Parse(locNode.GetValue("@x"), CultureInfo.InvariantCulture), float.Parse(locNode.GetValue("@y"), CultureInfo.InvariantCulture), float.Parse(locNode.GetValue("@z"), CultureInfo.InvariantCulture));
            //rot
            XMLNode rotNode = thumbNode.GetNode("rot>0");
            _thumbRot = new Vector3(float.Parse(rotNode.GetValue("@x"), CultureInfo.InvariantCulture), float.Parse(rotNode.GetValue("@y"), CultureInfo.InvariantCulture), float.Parse(rotNode.GetValue("@z"), CultureInfo.InvariantCulture));
            //scale
            XMLNode scaleNode = thumbNode.GetNode("scale>0");
            _thumbScale = new Vector3(float.Parse(scaleNode.GetValue("@x"), CultureInfo.InvariantCulture), float.Parse(scaleNode.GetValue("@y"), CultureInfo.InvariantCulture), float.Parse(scaleNode.GetValue("@z"), CultureInfo.InvariantCulture));
        }
        XMLNode colorNode = _descNode.GetNode("color>0");
        if (colorNode != null)
        {
            string colorName = colorNode.GetValue("@name");
            // A named color is looked up through Colors and the name kept for saving; otherwise
            // all four r, g, b and a attributes are required and the name is cleared.
            if (colorName != null)
            {
				this._colorName=colorName;
                Color color = Colors.GetColor(colorName);
                _color[0] = color.r;
                _color[1] = color.g;
                _color[2] = color.b;
                _color[3] = color.a;
            }
            else
            {
				this._colorName=string.Empty;
                _color[0] = float.Parse(colorNode.GetValue("@r"), CultureInfo.InvariantCulture);
                _color[1] = float.Parse(colorNode.GetValue("@g"), CultureInfo.InvariantCulture);
                _color[2] = float.Parse(colorNode.GetValue("@b"), CultureInfo.InvariantCulture);
                _color[3] = float.Parse(colorNode.GetValue("@a"), CultureInfo.InvariantCulture);
            }
        }
        //stats
        XMLNode statsNode = _descNode.GetNode("stats>0");
        if (statsNode != null)
        {
            
            _stats[0] = float.Parse(statsNode.GetValue("@armor"), CultureInfo.InvariantCulture);
            _stats[1] = float.Parse(statsNode.GetValue("@attack"), CultureInfo.InvariantCulture);
            _stats[2] = float.Parse(statsNode.GetValue("@speed"), CultureInfo.InvariantCulture);
        }
        //price
        XMLNode priceNode = _descNode.GetNode("price>0");
        // With no price node the price stays 0.
        if (priceNode != null)
        {
            _price = int.Parse(priceNode.GetValue("@value"));
        }
        //loc
        XMLNode partLocNode = _descNode.GetNode("loc>0");
        if (partLocNode != null)
        {
            _loc = new float[3];
            _loc[0] = float.Parse(partLocNode.GetValue("@x"), CultureInfo.InvariantCulture);
            _loc[1] = float.Parse(partLocNode.GetValue("@y"), CultureInfo.InvariantCulture);
            _loc[2] = float.Parse(partLocNode.GetValue("@z"), CultureInfo.InvariantCulture);
        }
        //rot
        XMLNode partRotNode = _descNode.GetNode("rot>0");
        if (partRotNode != null)
        {
            _rot = new float[3];
            _rot[0] = float.Parse(partRotNode.GetValue("@x"), CultureInfo.InvariantCulture);
            _rot[1] = float.Parse(partRotNode.GetValue("@y"), CultureInfo.InvariantCulture);
            _rot[2] = float.Parse(partRotNode.GetValue("@z"), CultureInfo.InvariantCulture);
        }
    }

    public string socketId
    {
        get { return _socketId; }
        set { _socketId = value; }
    }
    public string partSet
    {
        get { return _partSet; }
    }
    public string prefabPath
    {
        get { return _prefabPath; }
    }
    public string socketType
    {
        get { return _parentName; }
    }
    public string parentName
    {
        get { return _parentName; }
    }
    public string id
    {
        get { return _id; }
    }

    public int price
    {
        get { return _price; }
    }

    /// <summary>
    /// color, stats, loc and rot hand out the internal arrays, so writing into them changes this
    /// part.
    /// </summary>
    public float[] color
    {
        get { return _color; }
    }

    public float[] stats
    {
        get { return _stats; }
    }

    public float[] loc
    {
        get { return _loc; }
    }

    public float[] rot
    {
        get { return _rot; }
    }

    public override string ToString()
    {

        // The color and stats arrays exist from construction, so only loc and rot can print as
        // empty; children are appended recursively.
        string location = (loc == null) ? string.Empty : string.Format("( x:{0}, y:{1}, z:{2} )", GetLocX(), GetLocY(), GetLocZ());
        string rotation = (rot == null) ? string.Empty : string.Format("( x:{0}, y:{1}, z:{2} )", GetRotX(), GetRotY(), GetRotZ());
        string metaStats = (stats == null) ? string.Empty : string.Format("( armor:{0}, attack:{1}, speed:{2} )", GetArmor(), GetAttack(), GetSpeed());
        string colorData = (color == null) ? string.Empty : string.Format("( r:{0}, g:{1}, b:{2}, a:{3} )", GetColorR(), GetColorG(), GetColorB(),GetColorA());

        string strPartData = string.Format("[PartData: socketId={0}, partSet={1}, prefabPath={2}, parentName={3}, id={4}, price={5}, color={6}, stats={7}, loc={8}, rot={9}]",
                               socketId, partSet, prefabPath, parentName, id, price, colorData, metaStats, location, rotation);

        if (_childPartData != null)
        {
            foreach (PartData child in _childPartData)
            {
                strPartData += "\n\t\t";
                strPartData += child.ToString();
            }
        }

        return strPartData;
    }

	/// <summary>
	/// The color goes out as the decimal text of the packed color int, health as a float and isNew
	/// as the text true or false. CreateFromHash reads back only part_id, socket_id, part_color and
	/// isNew.
	/// </summary>
	public Hashtable GetSimpleHashTable(){
		
		Hashtable ht = new Hashtable ();
		ht.Add("part_id",_id);
		ht.Add("socket_id", _socketId==null ? string.Empty : _socketId);
		ht.Add("part_color",GetColorInt().ToString ());
		ht.Add("part_color_name",_colorName);
		ht.Add("health",_health);
		ht.Add("isNew",_isNew ? "true" : "false");
		return ht;
	}
	
	public string EncodeAsJson ()
	{
		// Logs each key and value, then builds the table a second time for the encoding.
		Hashtable ht = GetSimpleHashTable();
		foreach(DictionaryEntry entry in ht){
			Debug.Log(string.Format("Key:{0} Value:{1}",entry.Key,entry.Value));
		}
		return MiniJSON.JsonEncode (GetSimpleHashTable());
	}

	public string ToServerString()
	{
		
		// Produces "socketId,id,colorInt"; a null socket id prints as nothing.
		return string.Format("{0},{1},{2}",socketId,id, GetColorInt( ));
	}

    public void SetColor(Color clr)
    {
		SetColorR (clr.r);
		SetColorG (clr.g);
		SetColorB (clr.b);
		SetColorA (clr.a);
    }

    public void SetColor(string hex)
    {
        // Reads the string in AABBGGRR order and stores the values into slots 0 to 3 as red,
        // green, blue and alpha, the order the getters read. The string must have at least 8
        // characters.
        string strAlpha = hex.Substring(0, 2);
        string strBlue = hex.Substring(2, 2);
        string strGreen = hex.Substring(4, 2);
        string strRed = hex.Substring(6, 2);

        // Each pair is two hex digits, the high one times 16 plus the low one: "FF0000FF" gives
        // alpha 255, blue 0, green 0 and red 255, stored as opaque red 1, 0, 0, 1.
        int alpha = (NGUIMath.HexToDecimal(strAlpha[0]) * 16) + NGUIMath.HexToDecimal(strAlpha[1]);
        int blue = (NGUIMath.HexToDecimal(strBlue[0]) * 16) + NGUIMath.HexToDecimal(strBlue[1]);
        int green = (NGUIMath.HexToDecimal(strGreen[0]) * 16) + NGUIMath.HexToDecimal(strGreen[1]);
        int red = (NGUIMath.HexToDecimal(strRed[0]) * 16) + NGUIMath.HexToDecimal(strRed[1]);


        float floatAlpha = alpha / 255f;
        float floatBlue = blue / 255f;
        float floatGreen = green / 255f;
        float floatRed = red / 255f;

		_color[0]=floatRed;
		_color[1]=floatGreen;
		_color[2]=floatBlue;
		_color[3]=floatAlpha;
    }

	//.0. i'm simply going to send the color int / decimal.
	private int GetColorInt ()
	{
		return NGUIMath.ColorToInt (GetColor ());
	}

	public string GetColorString ()
	{
		return string.Format("Color({0},{1},{2},{3})",GetColorR(),GetColorG(),GetColorB(),GetColorA());
	}

	public static PartData CreateFromHash(Hashtable hash)
	{         
		// Starts from the part's definition through the one-argument constructor, so health and
		// stats come from the definition, then overwrites the socket id, isNew and color with the
		// saved values; part_color must be decimal integer text, as GetSimpleHashTable writes it.
		PartData data = new PartData (DataManager.Instance.GetPartById ((string)hash ["part_id"]));
		data.socketId = (string)hash ["socket_id"];
		data.isNew = hash["isNew"].Equals("true") ;
		Color hashColor = NGUIMath.IntToColor (  int.Parse((string)hash ["part_color"]));
		data.SetColorR(hashColor.r);
		data.SetColorG(hashColor.g);
		data.SetColorB(hashColor.b);
		data.SetColorA(hashColor.a);
		return data;
	}
}
