/*
 * Loads error messages keyed by code from a text asset and looks them up, falling back to a
 * default message.
 */
using UnityEngine;
using System.Collections;

public class Errors : MonoBehaviour {
	private const string DEFAULT = "default";
	private const string MESSAGE = "message";
	private const string CODE = "code";
	
	private Hashtable _codeTable = new Hashtable();

	private static Errors _instance = null;

	public static Errors instance
	{
		get
		{
			return _instance;
		}
	}
	
	void Awake()
	{
		if (_instance == null) {
			_instance = this;
		}
	}
	
	public void ReadErrorsFromFile(TextAsset content)
	{
		// One JSON object per line with code and message fields; lines that don't decode to an
		// object are skipped, and a repeated code keeps its last message.
		string[] allLines = content.text.Split("\n"[0]);
		foreach (string line in allLines) {
			Hashtable data = MiniJSON.JsonDecode(line) as Hashtable;
			if (data == null) {
				continue;
			}
			_codeTable[data[CODE]] = data[MESSAGE];
		}
	}
	
	public string GetErrorFromCode(string code)
	{
		if(_codeTable.ContainsKey(code)) {
			return _codeTable[code] as string;	
		} else {
			// Falls back to the entry whose code is "default", or null if there is none.
			return _codeTable[DEFAULT] as string;	
		}
		
	}
}
