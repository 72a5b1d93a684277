/*
 * Holds two offline flags and converts them to and from JSON through MiniJSON, writing each flag
 * as the string "true" or "false" rather than as a JSON boolean.
 */
using UnityEngine;
using System.Collections;

public class OfflineData {

	private const string KEY_IS_OFFLINE = "isOffline";
	private const string KEY_OFFLINE_DATA_EXISTS = "offlineDataExists";
	
	private const string TRUE = "true";
	private const string FALSE = "false";
	
	
	
	public bool isOffline = false;
	
	public bool offlineDataExists = false;
	
	
	
	public static OfflineData Deserialize( string json )
	{
		Hashtable table = MiniJSON.JsonDecode(json) as Hashtable;
		OfflineData data = new OfflineData();
		// bool.Parse needs a string: a missing key or a non-string value becomes null and makes it
		// throw.
		data.isOffline = bool.Parse(table[KEY_IS_OFFLINE] as string);
		data.offlineDataExists = bool.Parse(table[KEY_OFFLINE_DATA_EXISTS] as string);
		return data;
	}
	
	public Hashtable GetSimpleHashTable()
	{
		Hashtable table = new Hashtable();
		table.Add(KEY_IS_OFFLINE, isOffline? TRUE : FALSE);
		table.Add(KEY_OFFLINE_DATA_EXISTS, offlineDataExists? TRUE : FALSE);
		return table;
	}
		
	public string EncodeAsJson()
	{
		return MiniJSON.JsonEncode(GetSimpleHashTable());
	}
}
