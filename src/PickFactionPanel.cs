/*
 * Lets the user choose a faction with two checkboxes and keeps the last checked one, which the
 * faction property exposes. Releasing the close button resets the choice to Unknown and asks the
 * panel to close. InitFaction presets a checkbox from a stored faction.
 */
using UnityEngine;
public delegate void FactionPanelHandler(object source, BotData.Factions faction);

public class PickFactionPanel : PanelAbstract
{
    #region Private Variables

    public UnityEngine.GameObject	closeButton;
    public UICheckbox			    autobotCheckbox;
    public UICheckbox			    decepticonCheckbox;

    /// <summary>
    /// Stays Unknown until a checkbox is checked.
    /// </summary>
    private BotData.Factions		_faction	= BotData.Factions.Unknown;
	
    #endregion

    #region Public Variables

    #endregion

    #region Public Functions

    #region Events
    
    public event FactionPanelHandler FactionChangeEvent;
    
    #endregion Events
    
    #region Properties
    
    public BotData.Factions faction
    {
        get { return _faction; }
    }
    
    #endregion Properties
    
    #endregion

    #region Unity Functions
    
    // Use this for initialization
    void Start()
    {
        // Init checkbox state
        autobotCheckbox.onStateChange += OnCheckBoxChange;
        decepticonCheckbox.onStateChange += OnCheckBoxChange;

        // Init Button State
        UIEventListener.Get(closeButton).onPress += OnCloseButtonPress;

        Init();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnDestroy()
    {
        autobotCheckbox.onStateChange -= OnCheckBoxChange;
        decepticonCheckbox.onStateChange -= OnCheckBoxChange;

        UIEventListener.Get(closeButton).onPress -= OnCloseButtonPress;
    }
		
    #endregion

    #region Private Functions

    void OnCheckBoxChange(bool state)
    {	// if not checked, ignore it
        // Unchecking is ignored, so _faction keeps the last checked value. UICheckbox.current
        // tells which checkbox fired.
        if (!state)
            return;

        UICheckbox source = UICheckbox.current;
        if (source == autobotCheckbox)
        {
            _faction = BotData.Factions.Autobot;
        }
        else if (source == decepticonCheckbox)
        {
            _faction = BotData.Factions.Decepticon;
        }
        else
        {
            _faction = BotData.Factions.Unknown;
        }
    }

    private void OnCloseButtonPress(GameObject go, bool isDown)
    {
        if (!isDown)
        {
            // Closing discards the choice before the close request is dispatched.
            _faction = BotData.Factions.Unknown;
            dispatchPanelStateEvent(PanelState.CloseRequested);
        }
    }

    public void InitFaction(BotData.Factions faction)
    {
        // Only Autobot and Decepticon check a box; any other value leaves both checkboxes as they
        // are.
        switch (faction)
        {
            case BotData.Factions.Autobot:
                autobotCheckbox.isChecked = true;
                break;
            case BotData.Factions.Decepticon:
                decepticonCheckbox.isChecked = true;
                break;
            default:
                break;
        }
    }

    #endregion
}
