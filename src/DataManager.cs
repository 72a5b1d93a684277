using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PartTable = System.Collections.Hashtable;
using MissionTable = System.Collections.Hashtable;
using ProductTable = System.Collections.Hashtable;

/// <summary>
/// This is the only place to access game data.  No central point to access
/// data has existed yet, but we need one because we need to load saved games
/// AND have any code use the same game data.
/// </summary>
public class DataManager : MonoBehaviour
{
    #region CONSTANTS

    // keys for the differnet data sets stored in the hash table
    private const string KEY_MISSION_COUNT = "count";
    private const string KEY_MISSION_ID_LIST = "id_list";

    /// <summary>
    /// Both files are read and written through FileUtility under these names; ClearUserData deletes
    /// both to reset progress.
    /// </summary>
    private const string JSON_BOTS = "/bots.json";
    private const string JSON_OFFLINE = "/offline.json";

    public enum ConnectionStatus
    {
        OFFLINE = 0,
        ONLINE = 1,
        UNKNOWN = 2
    };

    #endregion

    #region MEMBERS

    private UserData _user;
    private MissionTable _missionHash;

    private XMLNodeList _allPartNodes;        // caution: lots of memory used by xml

    private AssetManager _assetManager;
    
    private CurrentMission _currentMission;

    private PartTable _partProductHash;
    private ProductTable _productPartHash;

    private OfflineData _offlineData;

    /// <summary>
    /// New players start with this many coins. It is only used when bots.json is missing or empty.
    /// </summary>
    public static int STARTING_COIN_VALUE = 200000;

    /// <summary>
    /// Stays UNKNOWN until UpdateConnectionStatus runs at least once.
    /// </summary>
    private ConnectionStatus _connectionStatus = ConnectionStatus.UNKNOWN;
    
    #endregion

    #region STATIC

    /// <summary>
    /// Holds the singleton instance
    /// </summary>
    private static DataManager _instance;

    /// <summary>
    /// Accessor to the instance
    /// </summary>
    public static DataManager Instance
    {
        get {
            return _instance;
        }
    }
    
    /// <summary>
    /// Returns the current user's data
    /// </summary>
    public static UserData User
    {
        get {
            // Depends on Awake having set _instance; before that this throws
            // NullReferenceException.
            return _instance.GetUserData();
        }
    }

    /// <summary>
    /// Set only at the end of Start, after every data set has been loaded.
    /// </summary>
    private static bool _isReady;
    public static bool GetIsReady()
    {
        return _isReady;
    }

    /// <summary>
    /// Get the loaded user data
    /// </summary>
    /// <returns></returns>
    public UserData GetUserData() {
        return _user;
    }

    public PartTable PartProductHash
    {
        get
        {
            return _partProductHash;
        }
    }

    public ProductTable ProductPartHash
    {
        get
        {
            return _productPartHash;
        }
    }

    public bool isOffline
    {
        get {
            // Requires LoadOfflineData to have run, since _offlineData is null until then.
            return _offlineData.isOffline;
        }
        set {
            _offlineData.isOffline = value;
        } 
    }

    public static void UpdateConnectionStatus()
    {
        bool connectionExists = ConnectionDetector.DoesConnectionExist();
        // Keeps the saved offline flag and the in-memory status in step. Neither is written to
        // disk here.
        _instance.isOffline = (false == connectionExists);
        _instance._connectionStatus = (connectionExists) ? ConnectionStatus.ONLINE : ConnectionStatus.OFFLINE;
    }

    public ConnectionStatus GetConnectionStatus()
    {
        return _connectionStatus;
    }

    public bool offlineDataExists
    {
        get {
            return _offlineData.offlineDataExists;
        }
        set {
            _offlineData.offlineDataExists = value;
        }
    }

    #endregion

    /// <summary>
    /// Function to start the game and load data.
    /// </summary>
    void Start () {
        // Must come first: LoadParts, LoadMissions and LoadProductData all load their text through
        // the AssetManager.
        _assetManager = gameObject.GetComponent<AssetManager>();
        LoadParts();
        LoadMissions();
        // On a first run LoadUserData saves before _offlineData exists, so only bots.json is
        // written. LoadOfflineData then writes both files.
        LoadUserData();
        LoadOfflineData();
        LoadProductData();
        _isReady = true;
    }
	
    /// <summary>
    /// Called every frame, nothing right now.
    /// </summary>
	void Update () {
	}

    void Awake() {
        // Set in Awake so other components can reach Instance early. Data is only loaded later, in
        // this component's Start, so check GetIsReady before using it.
        _instance = this;
    }

    /// <summary>
    /// Loads the user's previous save.  If no file exists, new data is created.
    /// </summary>
    void LoadUserData() {
        // try to open file
        string text = loadJson(JSON_BOTS);

        // if there isn't a user save, create a new user
        if(text == string.Empty) {
            // A missing or empty bots.json starts a fresh user with STARTING_COIN_VALUE coins and
            // saves it at once.
            _user = new UserData();
            _user.AddCoins(STARTING_COIN_VALUE);
            SaveUserData();
            return;
        }

        // use USerData to read the file and make user data
        _user = UserData.Deserialize(text);
    }

    void LoadOfflineData() {
        // try to open file
        string text = loadJson(JSON_OFFLINE);

        if(text == string.Empty) {
            _offlineData = new OfflineData();
            _offlineData.isOffline = true;
            _offlineData.offlineDataExists = false;
            // SaveUserData writes both files, so this also rewrites bots.json with the current
            // user.
            SaveUserData();
            return;
        }

        _offlineData = OfflineData.Deserialize(text);
    }

    string loadJson(string fileName)
    {
        return FileUtility.Read(fileName);
    }

    public void ClearUserData()
    {
        // Deleting both files makes the reloads below fall back to fresh defaults. Missions are
        // rebuilt so that battle wins held in MissionData reset too. Parts and products stay
        // loaded.
        FileUtility.Delete(JSON_BOTS);
        FileUtility.Delete(JSON_OFFLINE);
        // Else LoadUserData would save the old offline flags again before LoadOfflineData reads them.
        _offlineData = null;

        LoadMissions();
        LoadUserData();
        LoadOfflineData();
    }

    /// <summary>
    /// Saves the user data and the offline data to their json files.
    /// </summary>
    public void SaveUserData() {
        if (_user != null)
        {
            string json = _user.EncodeAsJson();
            FileUtility.Write(JSON_BOTS, json);
        }

        if (_offlineData != null)
        {
            string json = _offlineData.EncodeAsJson();
            FileUtility.Write(JSON_OFFLINE, json);
        }
    }

    public Hashtable GetBattleWins()
    {
        Hashtable bwHash = new Hashtable();

        // Walks the missions in the order of the id list built by LoadMissions.
        int mCount = (int)_missionHash[KEY_MISSION_COUNT];
        string[] mIds = (string[])_missionHash[KEY_MISSION_ID_LIST];
        string mId;
        MissionData mData;
        int bCount = 0;

        for (int mi = 0; mi < mCount; ++mi)
        {
            mId = mIds[mi];
            mData = (MissionData)_missionHash[mId];

            bCount = mData.GetBattleCount();
            for (int bi = 0; bi < bCount; ++bi)
            {
                BattleData bd = mData.GetBattle(bi);

                // Battle ids must be unique across all missions, because Hashtable.Add throws
                // ArgumentException on a repeated key.
                bwHash.Add(bd.Id, bd.Wins);
            }
        }

        return bwHash;
    }

    public void SetBattleWins(Hashtable bwHash)
    {
        int mCount = (int)_missionHash[KEY_MISSION_COUNT];
        string[] mIds = (string[])_missionHash[KEY_MISSION_ID_LIST];
        string mId;
        MissionData mData;
        int bCount = 0;

        for (int mi = 0; mi < mCount; ++mi)
        {
            mId = mIds[mi];
            mData = (MissionData)_missionHash[mId];

            bCount = mData.GetBattleCount();
            for (int bi = 0; bi < bCount; ++bi)
            {
                BattleData bd = mData.GetBattle(bi);

                // Battles missing from bwHash keep their current Wins.
                if (bwHash.ContainsKey(bd.Id))
                {
                    // Going through text accepts any stored value that prints as an integer. For
                    // example, int 3 and string "3" both give 3; anything else makes int.Parse
                    // throw.
                    bd.Wins = int.Parse(string.Format("{0}", bwHash[bd.Id]));
                }
            }

            // Called once per mission after all its battles are updated, so the completed count
            // reflects the new wins.
            mData.UpdateBattlesComplete();
        }
    }

    /// <summary>
    /// Missions contain multiple battles.  Each mission contains two playing factions,
    /// and multiple battles AKA encounters.  Battles are comprised of GroundZones and
    /// AirZones which define where the enemies are located.
    /// </summary>
    void LoadMissions()
    {
        // load the missionlist XML
        TextAsset missionlistXML = _assetManager.LoadText("xml/missionlist");

        // check for null data
        if(missionlistXML == null) {
            Debug.LogError("missionlist was null");
            // Leaves _missionHash as it was, which is null on the first load.
            return;
        }

        XMLParser xmlParser = new XMLParser();
        XMLNode missionlist = xmlParser.Parse(missionlistXML.text);

        XMLNodeList missionlistNodes = missionlist.GetNodeList("root>0>mission");
        // The table mixes mission entries with two bookkeeping keys, "count" and "id_list". A
        // mission id equal to either, or a repeated id, makes Add throw.
        _missionHash = new MissionTable();
        _missionHash.Add(KEY_MISSION_COUNT, missionlistNodes.Count);
        string[] missionIdList = new string[missionlistNodes.Count];

        int index = 0;
        MissionData gameMission;

        // add all missions to the dict
        foreach(XMLNode node in missionlistNodes) {

            missionIdList[index] = node.GetValue("@id");

            // The index is the mission's position in missionlist, which is also its position in
            // the id list.
            gameMission = new MissionData( node, index );
            _missionHash.Add(node.GetValue("@id"), gameMission);
            
            index++;
        }

        _missionHash.Add(KEY_MISSION_ID_LIST, missionIdList);
    }

    public int GetMissionDataCount()
    {
        return (int)_missionHash[KEY_MISSION_COUNT];
    }

    public MissionData GetMissionData(int index)
    {
        string[] missionIdList = (string[])_missionHash[KEY_MISSION_ID_LIST];
        string id = missionIdList[index];

        return (MissionData)_missionHash[id];
    }

    public MissionData GetMissionData(string id)
    {
        return (MissionData)_missionHash[id];
    }

    private void LoadProductData()
    {
        TextAsset productListXML = _assetManager.LoadText("xml/productlist");

        if (productListXML == null)
        {
            Debug.Log("productlist.xml was null or not in the expected location.");
            return;
        }

        XMLParser parser = new XMLParser();
        XMLNode productList = parser.Parse(productListXML.text);
        XMLNodeList productNodes = productList.GetNodeList("root>0>product");

        PartTable partHash = new PartTable();
        ProductTable productHash = new ProductTable();

        string productId;
        string productParts;
        string[] parts;
        List<string> products;

        // iterate over products
        foreach (XMLNode productNode in productNodes)
        {
            productId = productNode.GetValue("@id");
            productParts = productNode.GetValue("@parts");

            // split parts into id for part
            parts = productParts.Split(',');

            // This uses the indexer, not Add, so a repeated product id replaces the earlier part
            // array.
            productHash[productId] = parts;

            // Builds the reverse index. Example: product "p1" with parts "a,b" gives
            // productHash["p1"] = {"a","b"}, partHash["a"] = ["p1"] and partHash["b"] = ["p1"].
            foreach (string part in parts)
            {
                if (false == partHash.ContainsKey(part))
                {
                    partHash.Add(part, new List<string>());
                }
                products = (List<string>)partHash[part];
                products.Add(productId);
            }
        }

        // Both tables stay null if productlist is missing.
        _partProductHash = partHash;
        _productPartHash = productHash;
    }

    /// <summary>
    /// The parts are loaded from the part sets listed in xml/setlist.
    /// </summary>
    public void LoadParts()
    {
        TextAsset setlistXML = _assetManager.LoadText("xml/setlist");

        if(setlistXML == null) {
            Debug.LogError("setlist was null");
            return;
        }

        _allPartNodes = new XMLNodeList();

        XMLParser xmlParser = new XMLParser();
        XMLNode setlist = xmlParser.Parse(setlistXML.text);

        XMLNodeList setlistNodes = setlist.GetNodeList("root>0>set");
        string setPath;
        TextAsset setXML;

        XMLNode partsList;
        XMLNodeList partNodes;

        // Parts from every set are appended in setlist order into one list. GetPartById returns
        // the first match, so for a repeated id the earlier set wins.
        foreach(XMLNode setNode in setlistNodes) {
            setPath = setNode.GetValue("@path"); 
            setXML = _assetManager.LoadText(setPath);

            partsList = xmlParser.Parse(setXML.text);

            partNodes = partsList.GetNodeList("root>0>part");
            foreach(XMLNode part in partNodes) {
                 _allPartNodes.Push(part);
            }

        }
    }

    /// <summary>
    /// Gets the health for the part with the supplied id.
    /// </summary>
    /// <param name="partid">The part id you want the health value for.</param>
    /// <returns>Base Health Value for the supplied part, or -1 if the part wasn't found.</returns>
    public float GetHealthForPart(string partid) {
        XMLNode node = GetPartById(partid);

        if (node == null) {
            // -1 signals an unknown part id.
            return -1f;
        }

        return float.Parse(node.GetValue("@health"), System.Globalization.CultureInfo.InvariantCulture);
    }

    public XMLNodeList GetJunkPartsForSocket(Socket socket)
    {
        return GetPartsForSocket(socket, true);
    }

    public XMLNodeList GetPartsForSocket(Socket socket)
    {
        return GetPartsForSocket(socket, false);
    }

    XMLNodeList GetPartsForSocket(Socket socket, bool isJunk) {

        string socketId = socket.GetSocketName();
        string locationId = Socket.GetLocationName(socket.location);

        XMLNodeList nodes = new XMLNodeList();

        foreach (XMLNode node in _allPartNodes) {

            string partSet = node.GetValue("@set");

            // Junk parts are those whose set is "junk" in any letter case. Junk and normal parts
            // are never mixed in one result.
            bool isNodeJunk = (partSet.ToLower() == "junk");

            // if junk doesn't match, skip node
            if(isJunk != isNodeJunk) {
                continue;
            }

            // The part's orientation attribute for this location must be exactly "true"; a missing
            // attribute excludes the part.
            bool orientation = (node.GetValue("orientation>0>" + "@" + locationId) == "true");

            // check to see if the part can be attached
            if(orientation == false) {
                continue;
            }

            string clipOnSocketName = Socket.GetSocketName(Socket.SocketTypes.ClipOn);
            string singlePostSocketName = Socket.GetSocketName(Socket.SocketTypes.SinglePost);

            string currSocketName = node.GetValue("@socket_type");

            bool addPart;
            // A ClipOrPost socket accepts both ClipOn and SinglePost parts. Any other socket needs
            // an exact name match.
            if (socketId == Socket.GetSocketName(Socket.SocketTypes.ClipOrPost))
            {
                addPart = ((currSocketName == clipOnSocketName) || (currSocketName == singlePostSocketName));
            }
            else
            {
                addPart = (currSocketName == socketId);
            }

            if (addPart == true)
            {
                nodes.Add(node);
            }
        }

        return nodes;
    }

    XMLNode GetPart(string id, string socket_id, uint color) {
        // getPart node
        XMLNode part = GetPartById(id);
        // Works on a copy so the socket and color changes don't alter the shared node in the part
        // list.
        XMLNode copyOfPart = part.Clone() as XMLNode; // make a copy

        // setup part

        // socket id
        copyOfPart["@socketId"] = socket_id;

        // The packed color becomes channels from 0 to 1, stored as strings. A part with no color
        // node gets no color written.
        Color newColor = NGUIMath.HexToColor(color);
        XMLNode partColorNode = copyOfPart.GetNode("color>0");
        if (partColorNode != null) {
            partColorNode["@r"] = newColor.r.ToString();
            partColorNode["@g"] = newColor.g.ToString();
            partColorNode["@b"] = newColor.b.ToString();
            partColorNode["@a"] = newColor.a.ToString();
        }

        return copyOfPart;

    }

    public XMLNode GetPartById(string id) {
        // Linear scan over all loaded parts on every call.
        foreach (XMLNode node in _allPartNodes) {
            if(node.GetValue("@id") == id) {
                return node;
            }
        }

        return null;
    }

    public List<PartData> GetBot(string json) {
        Hashtable botHash = (Hashtable)MiniJSON.JsonDecode(json);

        // Expects the count as a string, plus one entry per part under keys part_0 to
        // part_{count-1}. For example, "parts":"2" reads part_0 and part_1. Every value is read as
        // a string.
        int partCount = int.Parse((string)botHash["parts"]);

        List<PartData> parts = new List<PartData>();
        for (int i = 0; i < partCount; ++i) {
            Hashtable partHash = (Hashtable)botHash[string.Format("part_{0}", i)];

            string id = (string)partHash["part_id"];
            string socket_id = (string)partHash["socket_id"];
            int color = int.Parse((string)partHash["part_color"]);

            // An unknown part id passes a null node on to PartData.
            XMLNode part = GetPartById(id);

            PartData pd = new PartData(part, socket_id, color);
            parts.Add(pd);
        }

        return parts;
    }

    public List<PartData> GetBot(XMLNode xml) {
        List<PartData> parts = new List<PartData>();

        string id, socket_id;
        int color;
        XMLNode partNode;
        PartData pd;

        // Same result as the JSON overload, but read from the attributes of the child part
        // elements.
        XMLNodeList list = xml.GetNodeList("part");
        foreach(XMLNode part in list) {
            id = part.GetValue("@part_id");
            socket_id = part.GetValue("@socket_id");
            color = int.Parse(part.GetValue("@color"));

            partNode = GetPartById(id);
            pd = new PartData(partNode, socket_id, color);
            parts.Add(pd);
        }

        return parts;

    }

    public void StartNewMission()
    {
        // Replaces any mission already in progress.
        _currentMission = new CurrentMission();
    }

    public CurrentMission GetCurrentMission()
    {
        return _currentMission;
    }

    public void ClearMission()
    {
        // After this, GetCurrentMission returns null until StartNewMission runs again.
        _currentMission = null;
    }

}
