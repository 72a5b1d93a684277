/*
 * First step of password recovery. The username button opens a name picker in NAME_SELECTOR mode,
 * and the name picked there is shown on the button. Forward validates that a name was picked and
 * that exactly four digits were entered. It then builds username as the name, a space and the
 * digits, and raises onComplete.
 */
using UnityEngine;

namespace ConstructBotsUI {
	public class ForgotPasswordController : BaseUserPanel {
		public delegate void    WindowEventHandler(GameObject gObj);
		public event            WindowEventHandler onComplete;

		public UIButton _buttonUsername;
		public UIInput _digits;

		string _username = string.Empty;
		string _pickedName = string.Empty;

		public string username {
			get {
				return _username;
			}
		}

		// Use this for initialization
		void Start () {
			EventDelegateHelper edh = _buttonUsername.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick += showNamePicker;
		}
		
		public override void Back() {
		}
		
		public override void Forward() {
			VerifyForm();
		}
		
		/// <summary>
		/// int.TryParse drops leading zeros. For example, "0042" parses to 42, and
		/// guaranteeFourDigits pads it back to "0042", so the digits are kept as typed.
		/// </summary>
		public void VerifyForm() {
			int d = 0;
			if(_pickedName.Trim().Length <= 0) {
				ErrorHandler.DisplayError("Error.InvalidUsername");
				return;
			} else if(!int.TryParse(_digits.text, out d) || _digits.text.Length != 4) {
				ErrorHandler.DisplayError("Error.Need4Digits");
				return;
			}
			
			_username = _pickedName + " " + guaranteeFourDigits(d);
			
			print("_username="+_username);
			
			onComplete(gameObject);
		}
		
		string guaranteeFourDigits(int val) {
			string token = val.ToString();
			while(token.Length < 4) {
				token = "0" + token;
			}
			return token;
		}

		void showNamePicker() {
			GameObject go = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.NamePicker, transform);
			CBUI_PickNamePanel np = go.GetComponent<CBUI_PickNamePanel>();
			np.InitWithLocalizationPrefix(CBUI_PickNamePanel.NAME_SELECTOR);
			np.PanelStateChangeEvent += HandlePanelPanelStateChangeEvent;
		}
		
		/// <summary>
		/// Both close and next read SelectedName. On close, the picker has reset it to its
		/// OriginalName, which this code never sets, so closing clears the picked name.
		/// </summary>
		private void HandlePanelPanelStateChangeEvent (object source, PanelAbstract.PanelState state)
		{
			if (state == PanelAbstract.PanelState.CloseRequested || state == PanelAbstract.PanelState.NextPanelRequested) {
				
				GameObject go = (source as CBUI_PickNamePanel).gameObject;
				UILabel lbl = _buttonUsername.GetComponentInChildren<UILabel>();
				_pickedName = (source as CBUI_PickNamePanel).SelectedName;
				lbl.text = _pickedName;
				PanelUtil.instance.closePanel(go);
			}
		}
	}
}
