/*
 * Builds one box per battle of a mission under a parent transform, locking boxes past the first
 * unfinished battle, and re-raises each box's selection as this panel's BattleSelectEvent. When
 * the panel finishes showing, it scrolls to a clamped battle index through MoveToChild.
 */
using UnityEngine;

public class BattleSelectController : PanelAbstract 
{
	
	public delegate void BattleSelectHandler(BattleMissionBoxController source, BattleData data);
	public event BattleSelectHandler BattleSelectEvent;
	
	public Transform battleMissionBoxPrefab;
	public Transform battleBoxParent;
	
	public MoveToChild moveToChild;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	public void Init(MissionData data)
	{		
		_battleCount = data.GetBattleCount();
		
		_battleCount = data.GetBattleCount();
		_battlesComplete = data.BattlesComplete;
		
		for (int i=0; i<_battleCount; i++)
		{
			BattleData battleData = data.GetBattle(i);
			// A battle is locked only when its index exceeds the completed count, so the first
			// unfinished one stays open: with 2 complete, indices 0 to 2 are open.
			bool locked = i > data.BattlesComplete;
			AddBattlePanel(battleData, locked);			
		}
	}
	
	private void AddBattlePanel(BattleData data, bool locked)
	{
		Transform box = Instantiate(battleMissionBoxPrefab) as Transform;
		
		// Local position and scale are read before reparenting and written back after, so the
		// prefab's local layout holds under the new parent.
		Vector3 pos = box.localPosition;
		Vector3 scale = box.localScale;
		
		box.parent = battleBoxParent;
		
		box.localPosition = pos;
		box.localScale = scale;
		
		BattleMissionBoxController wrapper = box.gameObject.GetComponent<BattleMissionBoxController>();
		
		wrapper.BattleSelectEvent += HandleControllerBattleSelectEvent;
		wrapper.Init(data, locked);
	}
	
	private void HandleControllerBattleSelectEvent(BattleMissionBoxController source, BattleData data)
	{
		// Passes the source box and its battle data to this panel's listeners unchanged.
		BattleSelectEvent(source, data);
	}
	
	private int _battlesComplete;
	private int _battleCount;
	
	public override void OnShowComplete ()
	{		
		// With 3 battles and 5 complete, Min gives 2; with 0 complete, Max raises the index to 1,
		// so index 0 is never chosen.
		int battleIndex = Mathf.Min(_battlesComplete, _battleCount-1);
		battleIndex = Mathf.Max(battleIndex, 1);
		
		
		print ("time to move things!");
		moveToChild.ShowIndex(battleIndex);
		
		base.OnShowComplete ();
	}
}
