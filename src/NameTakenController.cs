/*
 * Offers up to three alternative usernames as checkboxes and reports the player's choice through
 * OnNameTakenEvent. Init fills the options and Start wires the buttons. Checking an option stores
 * its label text and reveals the forward button. Forward then sends Submit with that name, while
 * try again sends TryAgain with no name.
 */
using System;
using System.Collections;
using UnityEngine;

public class NameTakenController : MonoBehaviour {
    public delegate void NameTakenPanelHandler(NameTakenController controller, NameTakenController.Type eventType, string name = null);
    public enum Type {TryAgain, Submit}

    public event NameTakenPanelHandler OnNameTakenEvent;

    public GameObject _tryAgainButton;
    public GameObject _forwardButton;
    public UICheckbox _option1Button;
    public UICheckbox _option2Button;
    public UICheckbox _option3Button;

    /// <summary>
    /// Holds the label of the last checked option; emptied whenever an option is unchecked.
    /// </summary>
    private string _selectedName = string.Empty;
	// Use this for initialization
	void Start () {
	    UIEventListener.Get(_tryAgainButton).onClick += OnButtonClick;
	    UIEventListener.Get(_forwardButton).onClick += OnButtonClick;

	    _option1Button.onStateChange += OnRadioButtonStateChange;
	    _option2Button.onStateChange += OnRadioButtonStateChange;
	    _option3Button.onStateChange += OnRadioButtonStateChange;

        // Forward stays hidden until an option is checked.
        _forwardButton.SetActive(false);

	}

    public void Init(ArrayList usernames) {
        // Options beyond the list are hidden: two names show options one and two and hide the
        // third, and names past the third are ignored.
        _option1Button.gameObject.SetActive(usernames.Count > 0);
        _option2Button.gameObject.SetActive(usernames.Count > 1);
        _option3Button.gameObject.SetActive(usernames.Count > 2);

        if (usernames.Count > 0) {
            _option1Button.GetComponentInChildren<UILabel>().text = string.Format("{0}", usernames[0]);
        }
        if (usernames.Count > 1) {
            _option2Button.GetComponentInChildren<UILabel>().text = string.Format("{0}", usernames[1]);
        }

        if (usernames.Count > 2) {
            _option3Button.GetComponentInChildren<UILabel>().text = string.Format("{0}", usernames[2]);
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    private void OnButtonClick(GameObject btn) {
        if (btn == _tryAgainButton) {
            print("try again clicked");
            if (OnNameTakenEvent != null) OnNameTakenEvent(this, Type.TryAgain);
            return;
        }
        if (btn == _forwardButton) {
            print("forward button clicked");
            if (OnNameTakenEvent != null) OnNameTakenEvent(this, Type.Submit, _selectedName);
            return;
        }
    }

    private void OnRadioButtonStateChange(bool state) {
        if (state) {
            // UICheckbox.current identifies which option raised the change, so all three
            // checkboxes share this handler.
            _selectedName = UICheckbox.current.GetComponentInChildren<UILabel>().text;
            _forwardButton.SetActive(true);
        }
        else
        {
            _selectedName = string.Empty;
            _forwardButton.SetActive(false);
        }
    }
}
