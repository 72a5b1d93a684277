/*
 * Validates a login made of a name chosen in a picker panel, a four-digit suffix and a password,
 * then raises events for a parent controller to act on. Start hooks each of the four buttons
 * through an EventDelegateHelper component and OnDestroy unhooks them. The name-picker button
 * opens a child panel, and when that panel asks to close or advance, its selected name is stored
 * and shown on the button. Forward, called by the login button or by a parent, runs the checks and
 * raises onComplete only if all of them pass.
 */
using UnityEngine;

namespace ConstructBotsUI
{
	public class LoginFormController : BaseUserPanel
	{
		public event WindowEventHandler onComplete;
		
		public event WindowEventHandler onRegister;
		
		public event WindowEventHandler onForgot;
		
		public UIButton _buttonForgot;
		
		public UIButton _buttonShowNamePicker;
		
		public UIImageButton _buttonLogin;
		
		public UIImageButton _buttonRegister;
		
		public UIInput _digits;
		
		public UIInput _password;
		
		/// <summary>
		/// Joins the picked name and the digits with one space, so picked name "Red Bolt" and
		/// digits "0427" give "Red Bolt 0427".
		/// </summary>
		public string username
		{
			get
			{
				return _pickedName + " " + _digits.text;
			}
		}
		
		public string password
		{
			get
			{
				return _password.text;
			}
		}
		
		private void Start()
		{
			// Each helper is added at runtime, and OnDestroy finds it again with GetComponent to
			// remove the same handlers.
			EventDelegateHelper eventDelegateHelper = _buttonLogin.gameObject.AddComponent<EventDelegateHelper>();
			eventDelegateHelper.onClick += Forward;
			eventDelegateHelper = _buttonRegister.gameObject.AddComponent<EventDelegateHelper>();
			eventDelegateHelper.onClick += registerClicked;
			eventDelegateHelper = _buttonForgot.gameObject.AddComponent<EventDelegateHelper>();
			eventDelegateHelper.onClick += forgotClicked;
            eventDelegateHelper = _buttonShowNamePicker.gameObject.AddComponent<EventDelegateHelper>();
            eventDelegateHelper.onClick += showNamePicker;
		}
		
		public override void Back()
		{
		}
		
		public override void Forward()
		{
			VerifyLogin();
		}
		
		public void OnDestroy()
		{
			EventDelegateHelper eventDelegateHelper = _buttonLogin.gameObject.GetComponent<EventDelegateHelper>();
			eventDelegateHelper.onClick -= Forward;
			eventDelegateHelper = _buttonRegister.gameObject.GetComponent<EventDelegateHelper>();
			eventDelegateHelper.onClick -= registerClicked;
			eventDelegateHelper = _buttonForgot.gameObject.GetComponent<EventDelegateHelper>();
			eventDelegateHelper.onClick -= forgotClicked;
            eventDelegateHelper = _buttonShowNamePicker.gameObject.GetComponent<EventDelegateHelper>();
            eventDelegateHelper.onClick -= showNamePicker;
		}
		
		private void VerifyLogin()
		{
			// _pickedName stays empty until the picker reports a choice, so a login attempt before
			// any pick fails here, as does a name of only spaces.
			if (_pickedName.Trim().Length <= 0)
			{
				ErrorHandler.DisplayError("Error.InvalidUsername");
				return;
			}

			var parsedNum = 0;
			// The text must parse as an int and be exactly four characters, so "0427" passes,
			// "427" fails the length test and "12a4" fails the parse.
			if (!int.TryParse(_digits.text, out parsedNum) || _digits.text.Length != 4)
			{
				ErrorHandler.DisplayError("Error.Need4Digits");
				return;
			}

			if (_password.text.Length == 0)
			{
				ErrorHandler.DisplayError("Error.InvalidPassword");
				return;
			}
			
			// Reached only after all three checks; the listener then reads username and password
			// from this component.
			onComplete(base.gameObject);
		}
		
		private void registerClicked()
		{
			onRegister(base.gameObject);
		}
		
		private void forgotClicked()
		{
			onForgot(base.gameObject);
		}

        /// <summary>
        /// Starts empty so VerifyLogin rejects a login until the picker has supplied a name.
        /// </summary>
        private string _pickedName = string.Empty;
        private void showNamePicker() {
            // The picker is parented under this form, and its state changes arrive in
            // HandlePanelPanelStateChangeEvent.
            GameObject go = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.NamePicker, transform);
            CBUI_PickNamePanel nameScript = go.GetComponent<CBUI_PickNamePanel>();
            nameScript.PanelStateChangeEvent += HandlePanelPanelStateChangeEvent;
            nameScript.InitWithLocalizationPrefix(CBUI_PickNamePanel.NAME_SELECTOR);

        }
        private void HandlePanelPanelStateChangeEvent (object source, PanelAbstract.PanelState state) {
            // A close request and a next request are both taken as accepting the selection; every
            // other state is ignored.
            if(state == PanelAbstract.PanelState.CloseRequested || state == PanelAbstract.PanelState.NextPanelRequested) {
                if(source is CBUI_PickNamePanel) {
                    GameObject go = (source as CBUI_PickNamePanel).gameObject;
                    UILabel buttonLabel = _buttonShowNamePicker.GetComponentInChildren<UILabel>();
                    // The selected name feeds both the username property and the button label, and
                    // then the picker panel is closed.
                    _pickedName = (source as CBUI_PickNamePanel).SelectedName;
                    buttonLabel.text = _pickedName;
                    print("HandlePanelPanelStateChangeEvent: name=" + _pickedName);
                    PanelUtil.instance.closePanel(go);
                }
            }
        }


		public delegate void WindowEventHandler(GameObject gObj);
	}
}
