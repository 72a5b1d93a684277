/*
 * Toggles which sprite a mission map location shows and keeps every initialized location in one
 * shared static list, so a single location can be selected at a time. Init stores the mission
 * data, registers the instance, clears its selection and sets it Unlocked. OnDestroy unregisters
 * it and drops the list once it is empty. The static helpers walk that list to select one
 * location, enable or disable every button, or find the selected mission's data. Init must run
 * before a location appears to those helpers and before GetIsComplete, which reads the stored
 * mission data.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls changing the sprite on the mission select map to reflect locked/unlocked/cleared status.
/// </summary>
public class MissionLocationController : MonoBehaviour
{

    #region CONSTANTS

    public enum States
    {
        Locked,
        Unlocked,
        Complete
    };

    #endregion


    #region MEMBERS

    public string xmlID;

    public GameObject clearedSprite;
    public GameObject lockedSprite;
    public GameObject selectedSprite;
    public GameObject unlockedSprite;

    private MissionData _data;
    private States _state;

    private bool _selected;

    /// <summary>
    /// Shared by all instances; null until the first Init and reset to null after the last
    /// registered location is destroyed, so each static helper checks for null first.
    /// </summary>
    private static List<MissionLocationController> _allControllers;

    #endregion

    #region STATIC

    // there is an all or nothing mode for clicking a mission location
    private bool _btnEnabled = true;

    public bool ButtonEnabled
    {
        get
        {
            return _btnEnabled;
        }
    }

    public States State
    {
        get
        {
            return _state;
        }
    }

    public MissionData GetData()
    {
        return _data;
    }
    #endregion

    void Start()
    {
    }

    public void Init(MissionData data)
    {
        _data = data;

        if(null == _allControllers)
        {
            _allControllers = new List<MissionLocationController>();
        }

        _allControllers.Add(this);

        SetSelected(false);
        // Each location starts Unlocked; Locked or Complete take effect only through a later
        // SetState call.
        SetState(States.Unlocked);
    }

    public bool GetIsComplete()
    {
        // For example, 3 completed battles out of 3 gives true; a mission with zero battles is
        // complete only while BattlesComplete is also 0.
        return (_data.BattlesComplete == _data.GetBattleCount());
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetState(States state)
    {
        _state = state;

        // Each case turns on exactly one of the three state sprites; selectedSprite is left alone,
        // so selection shows independently of state.
        switch (state)
        {
            case States.Complete:
                lockedSprite.SetActive(false);
                unlockedSprite.SetActive(false);
                clearedSprite.SetActive(true);
                break;
            case States.Locked:
                lockedSprite.SetActive(true);
                unlockedSprite.SetActive(false);
                clearedSprite.SetActive(false);
                break;
            case States.Unlocked:
                lockedSprite.SetActive(false);
                unlockedSprite.SetActive(true);
                clearedSprite.SetActive(false);
                break;
        }
    }

    public void OnDestroy()
    {
        if (null != _allControllers)
        {
            _allControllers.Remove(this);
        }

        // Dropping the empty list lets the next Init create a fresh one.
        if((null != _allControllers) && (_allControllers.Count == 0))
        {
            _allControllers = null;
        }
    }

    /// <summary>
    /// Marks this location as selected or not and shows or hides the selected sprite.
    /// </summary>
    /// <param name="selected"></param>
    public void SetSelected(bool selected)
    {
        _selected = selected;

        selectedSprite.SetActive(selected);
    }

    public bool GetIsSelected()
    {
        return _selected;
    }

    public void SetBtnEnabled(bool btnEnabled)
    {
        _btnEnabled = btnEnabled;
    }

    public static void SetAllEnabled(bool btnEnabled)
    {
        if(null == _allControllers)
        {
            return;
        }

        foreach(MissionLocationController controller in _allControllers)
        {
            controller.SetBtnEnabled(btnEnabled);
        }
    }

    // static helpers

    public static void SetSelected(MissionLocationController controller)
    {
        if (null == _allControllers)
        {
            return;
        }

        foreach (MissionLocationController loc in _allControllers)
        {
            // Deselects every other location; passing null or an unregistered controller deselects
            // them all.
            loc.SetSelected(loc == controller);
        }
    }

    public static MissionData GetCurrentlySelectedData()
    {
        if (null == _allControllers)
        {
            return null;
        }

        // Returns the first selected location in registration order, or null when none is
        // selected.
        foreach (MissionLocationController loc in _allControllers)
        {
            if(true == loc.GetIsSelected())
            {
                return loc.GetData();
            }
        }

        return null;
    }
}
