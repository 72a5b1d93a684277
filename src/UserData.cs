using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The class to hold all of the information that is saved per user
/// </summary>
public class UserData
{
    private const string KEY_VIEWED_INSTRUCTIONS = "viewed_instructions";
    private const string KEY_EXPERIENCE = "experience";
    private const string KEY_MONEY = "money";
    private const string KEY_MISSIONS = "missions";
    private const string KEY_BOTS = "bots";
    private const string KEY_UNUSEDPARTS = "unused_parts";
    private const string KEY_USERNAME = "username";
    private const string KEY_USERID = "user_id";

    private const string KEY_INVENTORY_DATA = "inventory_data";
    private const string KEY_PARTID = "part_id";
    private const string KEY_PARTCOLOR = "part_color";
    private const string KEY_HEALTH = "health";
    private const string KEY_ISNEW = "isNew";

    private List<PartData> _unusedParts;
    private List<BotData> _bots;
    public Hashtable missions;
    private int _experience;
    private int _money;
    private bool _viewedBotBuildInstruction;
    private string _username;
    private BotData _currentBot;

    public UserData()
    {
		// Only this flag lives in PlayerPrefs; everything else arrives later through Init.
		if(!PlayerPrefs.HasKey(KEY_VIEWED_INSTRUCTIONS))
		{
			ViewedBuildInstructions = false;
		}
		else
		{		
			// bool.Parse accepts the "True"/"False" text written by the setter's value.ToString(),
			// and throws on any other stored string.
			ViewedBuildInstructions = bool.Parse(PlayerPrefs.GetString(KEY_VIEWED_INSTRUCTIONS));
		}
        _unusedParts = new List<PartData>();
        _bots = new List<BotData>();
        missions = new Hashtable();
    }
    
	public delegate void DataUpdateHandler(UserData data, UpdateType type);
	public event DataUpdateHandler DataUpdateEvent;
	public enum UpdateType
	{
		BotSaved,
		BankChanged,
	}

	/// <summary>
	/// Rejects a null bot or one with a null or empty name, logs it and returns false; otherwise
	/// saves all user data before raising BotSaved.
	/// </summary>
	private bool SaveBot(BotData data)
	{
		if(data == null || data.Name == null || data.Name == string.Empty)
		{
			Debug.LogError(string.Format("missing required parts to save bot. name: {0} bot: {1}", data == null ? null : data.Name, _currentBot));
			return false;
		}
		// Contains stops the same instance being listed twice when an already-owned bot is saved
		// again.
		if(!_bots.Contains(data))
			_bots.Add(data);

		DataManager.Instance.SaveUserData();
		
		if(DataUpdateEvent != null)
			DataUpdateEvent(this, UpdateType.BotSaved);
		
		return true;
	}
	public void ClearDeadBotParts()
	{
		foreach(BotData bd in _bots)
		{
			bd.RemoveDeadParts();
		}
	}
	/// <summary>
	/// Removes the old entry before saving, so an edited bot replaces its previous copy instead of
	/// sitting beside it.
	/// </summary>
	public bool UpdateBotData(BotData origData, BotData newData)
	{
		if(_bots.Contains(origData))
		{
			_bots.Remove(origData);
		}
		else if(newData.BotId != -1) //if we don't find it, and the data assigned to us has an ID, then search for it just to clear it out. assert data integrity
		{
			int id = newData.BotId;
			foreach(BotData data in _bots)
			{
				if(data.BotId == id)
				{
					_bots.Remove(data);
					// Break is required: removing from _bots while the foreach keeps going would
					// throw on the next step. Only the first bot with the id is removed.
					break;
				}
			}
		}


		return SaveBot(newData);
    }
	/// <summary>
	/// Names are compared exactly and case-sensitively.
	/// </summary>
	public bool IsBotNameInUse(string name)
	{
		bool result = false;
		foreach(BotData bd in _bots)
		{
			if(bd.Name == name)
			{
				result = true;
				break;
			}
		}
		return result;
	}
	public string UserName
	{
		get
		{
			return _username;
		}
		set
		{
			_username = value;
		}
	}
    public bool IsRegistered
    {
        get
        {
            // -1 is the unset value, kept until Init reads a user_id or UserID is assigned.
            return _user_id != -1;
        }
    }
    private int _user_id = -1;
    public int UserID
    {
        get
        {
            return _user_id;
        }
        set
        {
            _user_id = value;
        }
    }
    /// <summary>
    /// If the user has viewed the bot build instructions, this will return true
    /// </summary>
    public bool ViewedBuildInstructions 
    {
        get
        {
            return _viewedBotBuildInstruction;
        }
        set
        {
		
       		// Written to PlayerPrefs straight away, so the flag survives even if user data is
       		// never saved.
       		PlayerPrefs.SetString(KEY_VIEWED_INSTRUCTIONS, value.ToString());
            _viewedBotBuildInstruction = value;
        }
    }

    #region BankAndCoins
    /// <summary>
    /// Sets the coins.
    /// </summary>
    /// <param name="coins">Coins.</param>
    public void SetCoins(int coins)
    {
        // Any value is stored, negatives included; every coin change goes through here so
        // listeners always get BankChanged.
        _money = coins;
        if (DataUpdateEvent != null)
			DataUpdateEvent(this, UpdateType.BankChanged);
    }

    /// <summary>
    /// Adds coins.
    /// </summary>
    /// <param name="coins">Coins.</param>
    public void AddCoins(int coins)
    {
        SetCoins(_money + coins);
    }
    /// <summary>
    /// Deducts the coins.
    /// </summary>
    /// <param name="coins">Coins.</param>
    public void DeductCoins(int coins)
    {
        // There is no balance check, so deducting 30 from 20 leaves -10.
        SetCoins(_money - coins);
    }
    /// <summary>
    /// Gets the available coins.
    /// </summary>
    /// <returns>The available coins.</returns>
    public int GetAvailableCoins()
    {
        return _money;
    }

    #endregion

    #region BotManagement
    /// <summary>
    /// Gets the current bot.
    /// </summary>
    /// <returns>The current bot.</returns>
    public BotData GetCurrentBot()
    {
        // Creates an empty bot on first access, so callers never get null unless null was passed
        // to SetCurrentBot.
        if (_currentBot == null)
        {
            _currentBot = new BotData();
        }
        return _currentBot; 
    }

    /// <summary>
    /// Sets the currently used bots to one of the owned bots
    /// </summary>
    /// <param name="index">Index.</param>
    public void SetCurrentBot(int index)
    {
        // An out-of-range index makes GetBot return null, which then becomes the current bot.
        SetCurrentBot(GetBot(index));
    }

    /// <summary>
    /// Sets the currently used bot to an arbitrary bot
    /// </summary>
    /// <param name="bot">Bot.</param>
    public void SetCurrentBot(BotData bot)
    {
        _currentBot = bot;
    }

    #endregion

    #region PartManagement
    /// <summary>
    ///  Returns the number of robots that the user owns
    /// </summary>
    /// <returns>The bot count.</returns>
    public int GetBotCount()
    {
        return _bots.Count;
    }

    /// <summary>
    /// checks to see if the parts in the users inventory
    /// </summary>
    /// <returns><c>true</c>, if part id in user data, <c>false</c> otherwise.</returns>
    /// <param name="part">Part.</param>
    public bool GetPartAvailable(PartData part)
    {
        foreach (PartData p in _unusedParts)
        {
            // Matches on id only, so any copy of the same part type counts.
            if (p.id == part.id)
                return true;
        }
        return false;

    }
    /// <summary>
    /// Marks the part as available.
    /// </summary>
    /// <param name="part">Part.</param>
    public void MarkPartAvailable(PartData part)
    {
        _unusedParts.Add(part);
    }
    /// <summary>
    /// Marks a part as used.
    /// </summary>
    /// <param name="part">Part.</param>
    public void MarkPartUsed(PartData part)
    {
        if (GetPartAvailable(part))
        {
            // Remove uses the list's equality, while the check above matches by id, so a different
            // instance with the same id may leave the list unchanged.
            _unusedParts.Remove(part);
        }
    }

    public void SetPartAvailableList(List<PartData> parts)
    {
        _unusedParts = parts;
    }

    public bool GetTest()
    {
        return true;
    }
    /// <summary>
    /// Gets the number of parts owned of the species
    /// </summary>
    /// <returns>The number of parts owned.</returns>
    /// <param name="part">Part.</param>
    public int GetNumberOfPartsOwned(PartData part)
    {
        int totalParts = 0;
        foreach (BotData bot in _bots)
        {
            PartData[] parts = bot.GetParts();
            foreach (PartData p in parts)
            {
                if (part.id == p.id)
                {
                    totalParts++;
                }
            }
        }
        foreach (PartData p in _unusedParts)
        {
            if (part.id == p.id)
            {
                totalParts++;
            }
        }
        return totalParts;
    }
    /// <summary>
    /// Gets the list of Parts the user has that are currently not in the bot
    /// </summary>
    /// <returns>The unused parts.</returns>
    public PartData[] GetUnusedParts()
    {
        PartData[] parts = new PartData[_unusedParts.Count];
        _unusedParts.CopyTo(parts);
        return parts;
    }
    /// <summary>
    /// Gets a bot in the list
    /// </summary>
    /// <returns>The bot.</returns>
    /// <param name="index">Index.</param>
    public BotData GetBot(int index)
    {
        // Only the upper bound is checked; a negative index throws from the list indexer.
        if (index < _bots.Count)
        {
            return _bots[index];
        }
        else
        {
            Debug.Log(String.Format("Bot Access Error: Index of {0} is out of range {1}.", index, GetBotCount()));
            return null;
        }
    }
    #endregion

    /// <summary>
    /// Initializes the user data based on a given json string
    /// </summary>
    /// <param name="json">Json.</param>
    public void Init(string json)
    {
        // Throws if the JSON does not decode to an object; experience, money, bots and missions
        // must be present, while username, user_id and unused_parts may be absent.
        Hashtable data = (Hashtable)MiniJSON.JsonDecode(json);
        string dataDetails = "json: " + json;
        foreach (DictionaryEntry de in data)
        {
            dataDetails += string.Format("\n\tkey: {0} value: {1}\n", de.Key, de.Value);
        }
        Debug.Log(dataDetails);
        if (data.ContainsKey(KEY_USERNAME))
        {
            _username = data[KEY_USERNAME] as string;
        }
        if(data.ContainsKey(KEY_USERID))
        {
            // Concatenating with "" turns a number or a string into text before parsing.
            _user_id = int.Parse("" + data[KEY_USERID]);
        }
        // Experience and money may be numbers (the save file) or strings (the server's copy).
        _experience = int.Parse("" + data[KEY_EXPERIENCE]);
        _money = int.Parse("" + data[KEY_MONEY]);
        ArrayList parts = (ArrayList)data[KEY_UNUSEDPARTS];
        _unusedParts = MakeUnusedPartsList(parts);

        List<BotData> bots = new List<BotData>();
        ArrayList botList = (ArrayList)data[KEY_BOTS];
        // Each bot is stored as its own JSON string inside the array, matching EncodeAsJson in
        // GetSimpleHashTable.
        foreach (string botData in botList)
        {
            BotData bot = BotData.CreateFromJson(botData);
            bots.Add(bot);
        }
        _bots = bots;
        Hashtable missionData = (Hashtable)data[KEY_MISSIONS];
        missions = missionData;
        // Mission wins are also passed to DataManager, which is what GetSimpleHashTable reads back
        // when saving.
        DataManager.Instance.SetBattleWins(missionData);
    }

	public void ReplaceUnusedPartsList(ArrayList partList)
	{
		_unusedParts.Clear();
		List<PartData> newParts = MakeUnusedPartsList(partList);

		foreach(PartData part in newParts)
		{
			// Only parts priced above zero are kept; the rest of the replacement list is dropped.
			if(part.price > 0)
			{
				_unusedParts.Add(part);
			}
		}
	}
	
	private List<PartData> MakeUnusedPartsList(ArrayList partList)
	{
		List<PartData> parts = new List<PartData>();

		// A missing list yields an empty list rather than an error.
		if(partList == null)
			return parts;
        PartData part;
        string partId;
        int color;
        float health;
        bool isNew;
        foreach (Hashtable part_data in partList)
        {
            partId = (string)part_data[KEY_PARTID];
            color = int.Parse(part_data[KEY_PARTCOLOR] as string);
            // Health is a number in the decoded data; colour and isNew must be strings.
            health = System.Convert.ToSingle(part_data[KEY_HEALTH]);
            isNew = bool.Parse(part_data[KEY_ISNEW] as string);
            // Each part copies the catalogue entry for its id and then takes the saved colour,
            // health and new flag.
            part = new PartData(DataManager.Instance.GetPartById(partId));
            part.SetColor(NGUIMath.IntToColor(color));
            part.Health = health;
            part.isNew = isNew;
            parts.Add(part);
        }

		return parts;
	}
    
    /// <summary>
    /// Deserialize the specified json.
    /// </summary>
    /// <param name="json">Json.</param>
    public static UserData Deserialize(string json)
    {
        UserData data = new UserData();
        data.Init(json);
        return data;
    }

    /// <summary>
    /// Returns a Hashtable that describes the user data.
    /// </summary>
    /// <returns>The simple hash table.</returns>
    public Hashtable GetSimpleHashTable()
    {
        Hashtable data = new Hashtable();
        Hashtable[] parts = GetPartsInventoryArray();
        data.Add(KEY_UNUSEDPARTS, parts);
        int botCount = _bots.Count;
        string[] bots = new string[botCount];
        for (int i = 0; i < botCount; i++)
        {
            bots[i] = _bots[i].EncodeAsJson();
        }
        data.Add(KEY_BOTS, bots);
        data.Add(KEY_MISSIONS, DataManager.Instance.GetBattleWins());
        data.Add(KEY_EXPERIENCE, _experience);
        data.Add(KEY_MONEY, _money);
        data.Add(KEY_USERID, _user_id);
        // A null username is written as an empty string so the key is always present.
        data.Add(KEY_USERNAME, (_username == null ? string.Empty : _username));
        return data;
    }

    public string EncodeAsJson()
    {
        return MiniJSON.JsonEncode(GetSimpleHashTable());
    }

    public Hashtable GetPartInventory()
    {
        Hashtable[] parts = GetPartsInventoryArray();
        Hashtable data = new Hashtable();
        data.Add(KEY_INVENTORY_DATA, parts);
        return data;
    }

    /// <summary>
    /// Gets the parts inventory array.
    /// </summary>
    /// <returns>The parts inventory array.</returns>
    private Hashtable[] GetPartsInventoryArray()
    {
        // Parts are written in list order, one table per spare part.
        Hashtable[] parts = new Hashtable[_unusedParts.Count];
        int i = 0;
        foreach (PartData part in _unusedParts)
        {
            parts[i] = part.GetSimpleHashTable();
            i++;
        }
        return parts;
    }
}
