/*
 * Serializable container grouping one mission's data with its bots and battle data.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CurrentMission
{
	private MissionData _missionData;
	
	public List<BotData> bots;
	
	public BattleData battleData;

	public MissionData missionData
	{
		get { return _missionData; }
		set { _missionData = value; }
	}
}
