/*
 * Confirmation dialog built on PanelAbstract that shows a title, a message and localized yes/no
 * buttons. It reports the choice through ConfirmEvent and destroys itself once hidden.
 */
using UnityEngine;

public class PanelConfirm : PanelAbstract {
    private const string CONFIRM_NO = "Confirm.No";
    private const string CONFIRM_YES = "Confirm.Yes";

    public delegate void ConfirmPanelHandler(PanelConfirm panel, bool confirmed);

    public event ConfirmPanelHandler ConfirmEvent;

    public GameObject _noButton;
    public GameObject _yesButton;

    public UILabel _title;
    public UILabel _message;
    public UILabel _noLabel;
    public UILabel _yesLabel;
    
    public void Init(string msg, string title="") {
        _message.text = msg;
        _title.text = title;

        _noLabel.text = Localization.Localize(CONFIRM_NO);

        _yesLabel.text = Localization.Localize(CONFIRM_YES);
        base.Init();
    }

    /// <summary>
    /// Either button can be hidden, and an empty key falls back to the default Confirm.Yes or
    /// Confirm.No localization key.
    /// </summary>
    public void Init(string msg, string title, bool showYes, bool showNo, string confirmKey = "", string denyKey = "") {
        _message.text = msg;
        _title.text = title;

        _yesLabel.gameObject.SetActive(showYes);
        _noLabel.gameObject.SetActive(showNo);


        _yesButton.SetActive(showYes);
        _noButton.SetActive(showNo);

        if (showYes) {
            _yesLabel.text = Localization.Localize((confirmKey == string.Empty) ? CONFIRM_YES : confirmKey);
        }
        if (showNo) {
            _noLabel.text = Localization.Localize((denyKey == string.Empty) ? CONFIRM_NO : denyKey);
        }

        base.Init();
    }
	
	// Use this for initialization
	void Start () {
	    UIEventListener.Get(_noButton).onClick += OnButtonClick;
	    UIEventListener.Get(_yesButton).onClick += OnButtonClick;

	    // The panel listens to its own state event so that a finished Hide destroys it.
	    PanelStateChangeEvent += HandleHandlePanelStateChangeEvent;
	}

    private void HandleHandlePanelStateChangeEvent(object source, PanelState state) {
        if (state == PanelState.Hidden) Destroy(gameObject);
    }
	
	// Update is called once per frame
	void Update () {
	}

    void OnButtonClick (GameObject go) {
        // Any click that is not the yes button counts as a refusal.
        bool confirm = go == _yesButton;
        ConfirmEvent(this, confirm);
    }

    void OnDestroy() {
        // Detaches everything Start attached.
        PanelStateChangeEvent -= HandleHandlePanelStateChangeEvent;
        UIEventListener.Get(_noButton).onClick -= OnButtonClick;
        UIEventListener.Get(_yesButton).onClick -= OnButtonClick;
    }
}
