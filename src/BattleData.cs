/*
 * Holds one battle's definition, parsed from an XML battle node: the requirement the player's bots
 * must meet, the opponents' stats, and a base money reward that shrinks with wins. The requirement
 * is kept as raw type and value strings, and one of the *Needed flags tells the caller which
 * accessor (stat value, parts list or faction) reads that value meaningfully. Only the id and
 * completed state are written out as JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class BattleData
{
	private List<BotData> _userBots;
	private int _botCount;

	private BotData.Factions _faction;
	private string _requiredType;
	private string _requiredTypeValue;
	private bool _completed;
	private string _id;
	private int _index;
	private int _maxMonetaryReward;
	private int _wins;
	private string _opponentImage;
	private List<BotFightData> _opponents;
	private int _rewardEarned;

	public BattleData() {
    }

    /// <summary>
    /// Paths use XMLNode's '&gt;' syntax, where a number picks a list element, so "required&gt;0"
    /// is the first required node. Stats are parsed with the invariant culture so "1.5" reads the
    /// same under any device locale.
    /// </summary>
    public BattleData(XMLNode battleNode, int index) {
        _id = battleNode.GetValue("@id");
        _index = index;
        XMLNode requiredNode = battleNode.GetNode("required>0");
        _requiredType = requiredNode.GetValue("@type");
        _requiredTypeValue = requiredNode.GetValue("@value");
        _maxMonetaryReward = int.Parse(battleNode.GetValue("rewards>0>@money"));
        _opponentImage = battleNode.GetValue("opponents>0>@image_path");

        _opponents = new List<BotFightData>();
        XMLNodeList opponentsList = battleNode.GetNodeList("opponents>0>opponent");
        // One bot is needed per opponent node.
        _botCount = opponentsList.Count;

        foreach (XMLNode opponent in opponentsList) {
            BotFightData data = new BotFightData();
            data.Armor = float.Parse(opponent.GetValue("@armor"), CultureInfo.InvariantCulture);
            data.Speed = float.Parse(opponent.GetValue("@speed"), CultureInfo.InvariantCulture);
            data.FirePower = float.Parse(opponent.GetValue("@firepower"), CultureInfo.InvariantCulture);
            _opponents.Add(data);
        }
    }

    public bool Completed {
        get { return _completed; }
        set { _completed = value; }
    }

    public int Wins {
        get { return _wins; }
        set { _wins = value; }
    }

    /// <summary>
    /// Type comparisons ignore case, and at most one of these five flags is true, none if the type
    /// is something else. They need the XML constructor to have set _requiredType.
    /// </summary>
    public bool SpeedBotNeeded {
        get { return _requiredType.ToLower() == "speed"; }
    }

    public bool ArmorBotNeeded {
        get { return _requiredType.ToLower() == "armor"; }
    }

    public bool FirepowerBotNeeded {
        get { return _requiredType.ToLower() == "firepower"; }
    }

    public bool FactionSpecificBotNeeded {
        get { return _requiredType.ToLower() == "faction"; }
    }

    public bool SpecificBotPartsNeeded {
        get { return _requiredType.ToLower() == "parts"; }
    }

    public float RequiredStatValue() {
        return float.Parse(_requiredTypeValue, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Splits on commas with no trimming, so "a, b" yields "a" and " b".
    /// </summary>
    public string[] RequiredParts() {
        return _requiredTypeValue.Split(',');
    }

    public BotData.Factions RequiredFaction() {
        return BotData.StringToFaction(_requiredTypeValue);
    }

    public string Id {
        get { return _id; }
    }

    /// <summary>
    /// Wins 0 and 1 both pay the full reward and each later win halves it, with 50 as a floor: 300
    /// at three wins gives 300*2^-2 = 75, and in the five-win case the 18.75 (ceiling 19) becomes
    /// 50.
    /// </summary>
    public int MonetaryReward {
        //e.g. reward_5 = 300*(2^(0-(5-1))) = 300*(2^-4) = 300*(0.0625) = 18.75 rounding (up to whole number)
	    get { return Mathf.Max(50,Mathf.CeilToInt(_maxMonetaryReward * Mathf.Pow(2f, 0-Mathf.Max(0,_wins-1)))); }
    }

    public int RewardEarned {
        get { return _rewardEarned; }
        set { _rewardEarned = value; }
    }

    public string OpponentImagePath {
        get { return _opponentImage; }
    }

    public int BattleIndex {
        get { return _index; }
    }

    public int BotsNeeded {
        get { return _botCount; }
    }

    public int GetOpponentCount()     
    {
        return _opponents.Count;
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException outside 0..GetOpponentCount()-1.
    /// </summary>
    public BotFightData GetOpponent(int index) 
    {
        return _opponents[index];
    }

    /// <summary>
    /// Wins and RewardEarned are not included.
    /// </summary>
    public Hashtable GetSimpleHashTable() {
        Hashtable data = new Hashtable();
        data.Add("id", _id);
        data.Add("completed", _completed);
        return data;
    }

    public string EncodeAsJson() {
        return MiniJSON.JsonEncode(GetSimpleHashTable());
    }

    public override string ToString()
    {
        return string.Format("[BattleData: completed={0}, SpeedBotNeeded={1}, ArmorBotNeeded={2}, FirepowerBotNeeded={3}, Id={4}, MonetaryReward={5}, OpponentImagePath={6}, BotsNeeded={7}]", Completed, SpeedBotNeeded, ArmorBotNeeded, FirepowerBotNeeded, Id, MonetaryReward, OpponentImagePath, BotsNeeded);
    }
}
