/*
 * Builds one mission from a descriptor node. The node supplies the id and path; Load reads the
 * mission XML at that path for the background and predaking image paths, the reward and the
 * battles, and the completion count is derived from battle wins. Title and Description are
 * localization lookups keyed by the upper-cased id, so id m1 gives "MissionTitle.M1".
 */
using UnityEngine;
using System.Collections.Generic;
public class MissionData {
	
	int _battles_complete=0;
	
	List<BattleData> _battles;


	private const string KEY_TITLE="MissionTitle";
	private const string KEY_DESC="MissionDescription";
	
	private string _path = string.Empty;
	
	private int _battle_count;
	private string _id = string.Empty;
	private string _bg_image_path = string.Empty;
	private string _predaking_image_path = string.Empty;
	private int _mission_index;
	/// <summary>
	/// _battles_complete is zeroed before Load so every battle starts with Completed false; it is
	/// then recounted from the loaded battles' wins.
	/// </summary>
	public MissionData(XMLNode descNode, int index)
	{
		_battles_complete=0;
		_id = descNode.GetValue("@id");
		_path = descNode.GetValue("@path");
		_mission_index = index;
		Load();
		UpdateBattlesComplete();
	}

	public string Title{
		get{ 
				return Localization.Localize (string.Format ("{0}.{1}",KEY_TITLE,_id.ToUpper()));
			}
	}
	public string Description {
		get { 
			return Localization.Localize (string.Format ("{0}.{1}",KEY_DESC,_id.ToUpper())); 
		} 
	}
	public int MissionIndex {
		get { return _mission_index; }
	}

	public int Reward {
		get { return _reward; }
	}
	public string ID {
		get { return _id; }
	}
	
	public void Load()
	{
		_battles = new List<BattleData>();
		TextAsset textAsset =AssetManager.Instance.LoadText(_path);
		XMLParser parser = new XMLParser ();
		XMLNode node =	parser.Parse (textAsset.text);
		
		XMLNode root = node.GetNode ("root>0");

		_bg_image_path = root.GetValue("@bg_image_path");
		_predaking_image_path = root.GetValue("@predaking_image_path");
		
		
		// The reward is the @value of root's first reward child and must parse as an int.
		_reward = int.Parse(root.GetValue("reward>0>@value"));
		
		XMLNodeList battleNodes = node.GetNodeList ("root>0>battle");
		_battle_count = battleNodes.Count;
		for (int i = 0; i < battleNodes.Count; i++) {
			XMLNode battleNode = battleNodes [i] as XMLNode;
			
			BattleData data = new BattleData (battleNode, i);
			
			// Marks the first _battles_complete battles as done, treating completed battles as a
			// leading run; with a count of 2, battles 0 and 1 are marked.
			data.Completed = i<_battles_complete;
			
			_battles.Add(data);
		}
		
	}
	/// <summary>
	/// Recounts first, then compares with _battle_count, which SetBattleCount can change
	/// independently of the loaded list.
	/// </summary>
	public bool GetMissionComplete()
	{
		UpdateBattlesComplete();
		return _battles_complete==_battle_count;
	}

	public string GetPredakingImagePath()
	{
		return _predaking_image_path;
	}
	public string GetBGImagePath()
	{
		return _bg_image_path;
	}

	public int GetBattleCount()
	{
		return _battle_count;
	}
	
	public void SetBattleCount(int val)
	{
		_battle_count=val;
	}
	
	public BattleData GetBattle(int index)
	{
		return _battles[index];
	}

	private int _reward;

	public int BattlesComplete {
		get { return _battles_complete; }
		set{ 
			Debug.LogWarning("This should only be set during the \"DecodeFromJson\" session. "
			                 +"At other times use the UpdateBattlesComplete()");
			_battles_complete = value; }
	}

	/// <summary>
	/// Counts battles with at least one win; each battle's Completed flag is not updated here.
	/// </summary>
	public void UpdateBattlesComplete()
	{
		int count=0;
		foreach(BattleData bd in _battles)
		{
			if(bd.Wins>0)
			{
				count++;
			}
		}
		_battles_complete=count;
	}
	
	public override string ToString ()
	{
		return string.Format ("[Mission Data: {0}, {1}, {2}, {3}, {4}, {5}, {6} ]", 
		                      _battles_complete, 
		                      _path, _battle_count,
		                      _id, _bg_image_path, 
		                      _predaking_image_path, 
		                      _mission_index);
	}
}
