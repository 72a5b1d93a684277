/*
 * Mission-reward panel: on Start it shows the mission's reward, adds it to the user's coins, saves
 * and uploads the user, and its forward button raises BattleRewardComplete.
 */
using UnityEngine;
using System.Collections;

public class BattleRewardController : PanelAbstract {

    public delegate void BattleRewardHandler();
    public event BattleRewardHandler BattleRewardComplete;
    
    public UILabel _moneyLabel;
    public GameObject _forwardButton;

    // Use this for initialization
    void Start () {

        CurrentMission mission = DataManager.Instance.GetCurrentMission();
        int rewardAmount = mission.missionData.Reward;
        // The format adds group separators and keeps at least one digit: 12500 shows as 12,500 and
        // 0 as 0.
        _moneyLabel.text = string.Format("{0:#,###0}", rewardAmount);
        
        DataManager.User.AddCoins(rewardAmount);
        DataManager.Instance.SaveUserData();
        
        ServerHandler.instance.UpdateUser(DataManager.User.UserID, "upload");

        UIEventListener.Get(_forwardButton).onClick += OnFowardClick;
    }

    private void OnUpdateUserSuccess(Hashtable response)
    {
        print("success");
    }

    void OnFowardClick(GameObject go)
    {
        // The event is raised only when a listener is attached.
        if (BattleRewardComplete != null)
        {
            BattleRewardComplete();
        }
    }

    void OnDestroy ()
    {
        UIEventListener.Get(_forwardButton).onClick -= OnFowardClick;
    }

    // Update is called once per frame
    void Update () {
	}
}
