/*
 * Models one bot as a name, faction, win and loss record, numeric id and a list of attached parts.
 * Changes to the name, the faction or the part list raise a dirty flag, and only MarkAsClean
 * clears it. Fight stats are per-part sums capped at 1; AssignDamage spreads damage over up to six
 * randomly chosen parts, and RemoveDeadParts drops parts whose health is below zero. The bot
 * converts to a flat Hashtable or JSON and back, is built from XML through DataManager, and Clone
 * round-trips through JSON. For submission it works out which products must be bought to cover its
 * parts by repeatedly picking the product that covers the most remaining parts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BotData
{
	private const string KEY_BOT_ID = "bot_id";
	private const string KEY_FACTION = "faction";
	private const string KEY_WINS = "wins";
	private const string KEY_LOSSES = "losses";
	private const string KEY_NAME = "name";
	private const string KEY_PARTS = "parts";
	private const string KEY_COST = "cost";
	private const string KEY_FIREPOWER = "firepower";
	private const string KEY_SHIELD = "shield";
	private const string KEY_SPEED = "speed";
	private const string KEY_PRODUCT_IDS = "product_ids";
	private const string KEY_BOT_NAME = "bot_name";
	private const string KEY_USER_ID = "user_id";
	private const string KEY_USERNAME = "username";

	// --- dirty flag ----
	private bool _isDirty =true;
	private Factions _faction = Factions.Unknown;

	private string _name;
	private int _wins;
	private int _losses;
	/// <summary>
	/// -1 marks a bot with no id yet; CreateFromJson replaces it with the saved bot_id.
	/// </summary>
	private int _botId=-1;

	private List<PartData> _attachedParts = new List<PartData>();

	public BotData()
	{
	}
	public int Wins{
		get{ return _wins; }
		set{ _wins = value; }
	}
	public int Losses{
		get{ return _losses; }
		set{ _losses = value; }
	}

	/// <summary>
	/// Returns a new array, so reordering or resizing it leaves the bot's list alone, but its
	/// elements are the same PartData objects the bot holds.
	/// </summary>
	public PartData[] GetParts(){
		PartData[] list = new PartData[_attachedParts.Count];
		_attachedParts.CopyTo(list);
		return list;
	}
	public int BotId{
		get{ return _botId; }
		set{ _botId = value; }
	}
	/// <summary>
	/// A new bot starts dirty. Setting Wins, Losses or BotId leaves the flag unchanged, and so does
	/// AssignDamage.
	/// </summary>
	public bool IsDirty {
		get { return _isDirty; }
	}
	public void MarkAsClean()
	{
		_isDirty=false;
	}
	public string Name {
		get { return _name; }
	}
	public Factions Faction {
		get { return _faction; }
	}
	/// <summary>
	/// The flag is raised only when the name changes by string value, but the assignment happens
	/// either way.
	/// </summary>
	public void SetName(string n)
	{
		if(_name!=n)
		{
			_isDirty=true;
		}			
		_name = n;
	}

	public void SetFaction(Factions f)
	{
		if(_faction!=f)
		{
			_isDirty=true;
		}			
		_faction =f;
	}

	public enum Factions
	{
		Autobot,
		Decepticon,
		Unknown
	}
	public BotFightData GetFightData()
	{
		return new BotFightData{
			Armor = GetShield(),
			Speed =GetSpeed(),
			FirePower=GetFirePower()
		};
	}

	/// <summary>
	/// Sums each part's attack and caps the total at 1, with no lower bound: attacks 0.4, 0.5 and
	/// 0.3 give 1.2, returned as 1. A bot with no parts returns 0. GetSpeed and GetShield follow
	/// the same rule for speed and armor.
	/// </summary>
	public float GetFirePower()
	{
		float sum=0;
		foreach(PartData pd in _attachedParts)
		{
			sum+=pd.GetAttack();
		}
	
		sum = Mathf.Min(sum,1);
		return sum;
	}
	
	public float GetSpeed()
	{
		float sum=0;
		foreach(PartData pd in _attachedParts)
		{
			sum+=pd.GetSpeed();
		}
		
		sum = Mathf.Min(sum,1);
		return sum;
	}

	public float GetShield()
	{
		float sum=0;
		foreach(PartData pd in _attachedParts)
		{
			sum+=pd.GetArmor();
		}
		
		sum = Mathf.Min(sum,1);
		return sum;
	}
	/// <summary>
	/// Compares ids with exact, case-sensitive equality and returns on the first match; an empty
	/// list, or a bot without parts, gives false.
	/// </summary>
	public bool ContainsAnyPartFromList(string[] parts)
	{
		foreach(string partName in parts)
		{
			foreach(PartData pd in _attachedParts)
			{
				if(pd.id == partName)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Only parts with health strictly below 0 are removed, so a part at exactly 0 stays; the flag
	/// is raised only if at least one part went.
	/// </summary>
	public void RemoveDeadParts()
	{
		if(_attachedParts.RemoveAll(delegate(PartData part) { return part.Health < 0; }) > 0)
		{
			_isDirty=true;
		}
	}

	/// <summary>
	/// Shuffles a copy so the bot's own part order is untouched, then hits at most the first six
	/// shuffled parts, each taking 10% less than the one before: with 10 damage they lose 10, 9, 8,
	/// 7, 6 and 5 health. Parts beyond six take nothing. Nothing is removed or marked dirty here;
	/// RemoveDeadParts does that.
	/// </summary>
	public void AssignDamage(float damageAmount)
	{
		int numParts=_attachedParts.Count;

		PartData[] newOrder = new PartData[numParts];
		_attachedParts.CopyTo(newOrder);
		reshuffle(newOrder);
		int limit = Mathf.Min(numParts, 6);
		for(int i = 0; i < limit; i++)
		{
			PartData part =newOrder[i];
			float damageOffset = i*0.1f;
			float damage = damageAmount * (1-damageOffset);
			part.Health-=damage;
		}
	}
	
	/// <summary>
	/// In-place Fisher–Yates shuffle: Random.Range with int bounds excludes the upper bound, so r
	/// falls in t..Length-1 and a slot may swap with itself.
	/// </summary>
	private void reshuffle(PartData[] parts) {
		for (int t = 0; t < parts.Length; t++ ) {
			PartData tmp = parts[t];
			int r = UnityEngine.Random.Range(t, parts.Length);
			parts[t] = parts[r];
			parts[r] = tmp;
		}
	}

	/// <summary>
	/// Copies the references into the bot's own list, so later changes to the caller's list don't
	/// reach the bot.
	/// </summary>
	public void InitParts(List<PartData> parts)
	{
		_attachedParts.Clear();
		foreach(PartData part in parts )
		{
			_attachedParts.Add(part);
		}
		_isDirty=true;
	}
	/// <summary>
	/// Uses the one-argument PartData constructor, so the new part has an empty socket id.
	/// </summary>
	public void AddPart(XMLNode partNode)
	{
		PartData partData = new PartData(partNode);
		AddPart(partData);
	}
	public void AddPart(PartData part)
	{
		_attachedParts.Add(part);
		_isDirty=true;
	}

	/// <summary>
	/// Raises the dirty flag even when the part was not in the list.
	/// </summary>
	public void RemovePart(PartData part)
	{
		_attachedParts.Remove(part);
		_isDirty=true;
	}
	public void ClearParts()
	{
		_attachedParts.Clear();
		_isDirty=true;
	}

	/// <summary>
	/// Unknown and any other value map to "unknown"; these are the strings StringToFaction reads
	/// back.
	/// </summary>
	public static string FactionToString(Factions faction){
		switch(faction){
		case Factions.Autobot:
			return "autobot";
		case Factions.Decepticon:
			return "decepticon";
		}
		return "unknown";
	}
	/// <summary>
	/// Matching is case-sensitive, so "Autobot" gives Unknown; CreateFromNode lowercases first.
	/// Null or any unmatched text gives Unknown.
	/// </summary>
	public static Factions StringToFaction(string factionStr){
		
		if (factionStr == "autobot") {
			return Factions.Autobot;
		} else if (factionStr == "decepticon") {
			return Factions.Decepticon;
		}
		return Factions.Unknown;
	}

	/// <summary>
	/// Flat layout read back by CreateFromJson: "parts" holds the count, and part_0 to
	/// part_{count-1} hold each part's own table in list order. A null name is stored as an empty
	/// string.
	/// </summary>
	public Hashtable GetSimpleHashTable(){
		Hashtable ht = new Hashtable ();
		ht.Add (KEY_NAME, _name != null ? _name : string.Empty);
		//I am converting enum value to string
		ht.Add(KEY_FACTION,FactionToString(_faction));
		ht.Add (KEY_PARTS, _attachedParts.Count);
		ht.Add (KEY_WINS, _wins);
		ht.Add (KEY_LOSSES, _losses);
		ht.Add (KEY_BOT_ID, _botId);
		//starting at 0 to allow us to index back to chassis
		int i = 0;
		foreach (PartData pd in _attachedParts) {
			ht.Add (string.Format ("part_{0}", i), pd.GetSimpleHashTable ());
			i++;
		}
		return ht;
	}
	
	public string EncodeAsJson ()
	{
		return MiniJSON.JsonEncode (GetSimpleHashTable());
	}
	public override string ToString (){

		string value =  string.Format("[ BotData id={3} name={0} faction={1} partcount={2}", 
		                               _name, _faction==Factions.Autobot ? "autobot" : "decepticon",
		                              _attachedParts.Count, _botId);

		foreach (PartData pd in _attachedParts) {
			value +="\n\t";
			value += pd.ToString();
			value +="\n\t\t";
			value += pd.ToServerString();
			value +="\n\t\t";
			value += pd.GetColorString();
		}
		value +=" ]";
		return value;
	}

	public static BotData CreateFromNode(XMLNode node)
	{
		BotData data = new BotData ();
		List<PartData> list = DataManager.Instance.GetBot(node);
		data.InitParts (list);
		data.SetName(node.GetValue("@name"));
		data.SetFaction(StringToFaction(node.GetValue("@faction").ToLower()));
		return data;
	}
	
	/// <summary>
	/// Numbers are formatted as text and re-parsed, so the int parse works with whatever boxed
	/// numeric type the decoder returns, as long as it prints as a whole number. Parts are read
	/// from part_0 up to the saved count, each added through AddPart.
	/// </summary>
	public static BotData CreateFromJson(string json)
	{
		BotData data = new BotData ();
		Hashtable ht = (Hashtable)MiniJSON.JsonDecode (json);
		data.SetName((string)ht[KEY_NAME]);
		data.SetFaction(StringToFaction((string)ht[KEY_FACTION]));

		data.BotId = int.Parse(string.Format("{0}",ht[KEY_BOT_ID]));
		data.Wins = int.Parse(string.Format("{0}",ht[KEY_WINS]));
		data.Losses = int.Parse(string.Format("{0}",ht[KEY_LOSSES]));

		int numParts = int.Parse(string.Format("{0}",ht[KEY_PARTS]));
		//.0. begin at 0 because we assume this is chassis
		for (int i = 0; i < numParts; i++){
			PartData pd = PartData.CreateFromHash((Hashtable)ht[string.Format ("part_{0}", i)]);
			data.AddPart(pd);
		}
		return data;
	}
	
	//.0. used in testing for encoding decoding, but more importantly, used to validate that data was stored  
	//in bot workshop
	public BotData Clone ()
	{
		// Parts in the copy are rebuilt from their definitions by id, so only id, socket id, color
		// and isNew carry over; health and stats come from the definition.
		return CreateFromJson(this.EncodeAsJson());
	}

	/// <summary>
	/// Stats here are the capped sums; user id and name are read from DataManager.User at call
	/// time.
	/// </summary>
	public Hashtable GetDataForSubmission()
	{
		Hashtable ht= new Hashtable();
		ht.Add(KEY_BOT_ID,BotId);
		ht.Add (KEY_SPEED, GetSpeed());
		ht.Add (KEY_FIREPOWER, GetFirePower());
		ht.Add (KEY_SHIELD, GetShield());
		ht.Add (KEY_FACTION, FactionToString(_faction));
		ht.Add (KEY_BOT_NAME, Name);
		ht.Add (KEY_COST, GetCost());
		ht.Add (KEY_PRODUCT_IDS, GetProductIds ());
		ht.Add(KEY_USER_ID, DataManager.User.UserID );
		ht.Add(KEY_USERNAME, DataManager.User.UserName );

		return ht;
	}
	
	//in credits
	private int GetCost(){
		int cost=0;
		foreach(PartData part in _attachedParts)
		{
			cost+=part.price;
		}
		return cost;
	}
	
	private ArrayList GetProductIds(){
		ArrayList ids = new ArrayList ();
		List<ConstructBotsUI.ProductData> list = GetProductDataList ();
		foreach (ConstructBotsUI.ProductData data in list) {
			ids.Add(data.ProductID);
		}
		return ids;
	}
	
	//.0. this is the only way we're going to know which skus we have to purchase 
	//in order to unlock the parts attached to this bot.
	public List<ConstructBotsUI.ProductData> GetProductDataList ()
	{
		// Greedy cover: each round tallies products over the remaining parts, takes the top one
		// and removes the parts it covers. With parts A→[p1,p2], B→[p1], C→[p3], p1 scores 2 and
		// is taken first; if p1's set lists A and B, only C is left, and p3 comes next.
		List<ConstructBotsUI.ProductData> productIds = new List<ConstructBotsUI.ProductData> ();
		List<PartData> parts = new List<PartData> ();
		
		// Only parts that map to at least one product take part; the rest need no purchase.
		Hashtable partProductIdHT = DataManager.Instance.PartProductHash;
		foreach (PartData part in _attachedParts) {
			if (partProductIdHT.ContainsKey (part.id)) {
				parts.Add (part);
			}
		}
		
		Hashtable productTally;
		string productId;

		Hashtable productPartHash = DataManager.Instance.ProductPartHash;

		// Caps the loop at 5000 rounds, which bounds it when a chosen product removes no remaining
		// part.
		int iterLimit=5000;
		int iter=0;
		while (parts.Count > 0 && iter<iterLimit) {
			iter++;
			productTally = GenerateProductTally (parts);
			productId = GetMostPopularProduct (productTally);
			
			productIds.Add(new ConstructBotsUI.ProductData(productId));

			List<PartData> partsCopy = new List<PartData>();

			// If the product lists part ids, every remaining part with one of those ids is
			// removed; otherwise the product id is treated as a part id.
			if(productPartHash.ContainsKey(productId)&&((string [])productPartHash[productId]).Length>0){
					string [] idsForSet = (string [])productPartHash[productId];

					foreach(PartData part1 in parts)
					{
						foreach(string id2 in idsForSet)
						{
							if(part1.id==id2){
								partsCopy.Add (part1);
							}
						}
					}
			} else{
				foreach(PartData partCopy1 in parts ){
					if(partCopy1.id==productId){
						partsCopy.Add(partCopy1);
					}
				}
			}
			foreach(PartData pd1 in partsCopy){
				parts.Remove(pd1);
			}
		}

		if (iter == iterLimit) {
			ConstructBotsUI.ErrorHandler.DisplayError ("looped too many times.");
		}
		return productIds;
	}

	/// <summary>
	/// Counts, per product, how many remaining parts list it; two parts with the same id each
	/// count, and parts with no entry are skipped.
	/// </summary>
	private Hashtable GenerateProductTally (List<PartData> parts)
	{
		Hashtable partProductIdHT = DataManager.Instance.PartProductHash;
		
		List<string> productIds = null;
		Hashtable productTallyHT = new Hashtable ();
		int tally;
		foreach (PartData part in parts) {
			productIds = (List<string>)partProductIdHT[part.id];
			if (productIds != null){
				foreach (string productId in productIds) {      
					if (productTallyHT.ContainsKey (productId)) {
						tally = (int)productTallyHT[productId];
						productTallyHT[productId] = tally+1;
					} else {
						productTallyHT[productId] = 1;
					}
				}
			}
		}
		return productTallyHT;
	}
	//compare productDict
	//return most popular productId
	private string GetMostPopularProduct (Hashtable hash)
	{
		// Keeps the first entry with the strictly highest count, so on a tie the winner depends on
		// Hashtable enumeration order. An empty tally returns the empty string.
		string productId = string.Empty;
		int max = 0;
		foreach (DictionaryEntry entry in hash) {
			if ((int)entry.Value > max) {
				productId = (string)entry.Key;
				max = (int)entry.Value;
			}
		}
		return productId;
	}
}
