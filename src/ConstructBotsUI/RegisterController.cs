/*
 * Collects the first registration form: a name chosen from a picker panel, four digits, an age,
 * and a password typed twice. Start fills the digits field with a random four-digit code, and the
 * picker's close or next request writes the chosen name back. Forward validates every field and,
 * only if all pass, stores the username, password and age and raises onComplete.
 */
using UnityEngine;

namespace ConstructBotsUI
{
    public class RegisterController : BaseUserPanel
    {
		public delegate void WindowEventHandler(GameObject gObj);
		public event WindowEventHandler onComplete;

        private string _username = string.Empty;
        private string _password = string.Empty;
        
        // identifier + 4 digits
        public string username { 
            get { return _username; } 
            set { 
                print("set username!");
                _username = value;
                
                // The value needs at least three space-separated parts, or indexing throws. For
                // example, "Red Robot 1234" puts "Red Robot" on the picker button and "1234" in
                // the digits field.
                _digits.text = string.Format("{0}", value.Split(' ')[2]);
                UILabel buttonLabel = _buttonShowNamePicker.GetComponentInChildren<UILabel>();
                buttonLabel.text = string.Format("{0} {1}", value.Split(' ')[0], value.Split(' ')[1]);
            }
        }

        public string password { 
            get { return _password; } 
        }

		private string _pickedName = string.Empty;
        public UIInput _digits;
		public UIInput _password1;
		public UIInput _password2;
		public UIInput _ageInput;
		public UIButton _buttonShowNamePicker;
		
		#region initialization
		// Use this for initialization
        private int _age;
		public int age { get { return _age; } }

		void Start () 
		{
			EventDelegateHelper edh = _buttonShowNamePicker.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick += ShowNamePicker;
			
			// The upper bound of Random.Range for ints is exclusive, so each digit is 0 to 9.
			int d1 = Random.Range(0,10);
			int d2 = Random.Range(0,10);
			int d3 = Random.Range(0,10);
			int d4 = Random.Range(0,10);
			// Each digit is formatted separately, so leading zeros stay: 0, 4, 0, 9 gives "0409".
			_digits.text = string.Format("{0}{1}{2}{3}", d1, d2, d3, d4);
		}

		#endregion
		public override void Back() 
		{
		}

		public override void Forward()
		{
			VerifyData();
		}
		
		#region data-verification
		private void VerifyData()
		{
			print ("--\tVerifyData");
            int age = 0;
            int digits = 0;

			// Checks run in order and only the first failure is shown; nothing is stored until all
			// of them pass.
			if(_pickedName.Trim().Length <= 0)
			{
				ErrorHandler.DisplayError("Error.InvalidUsername");
			}
			else if(!int.TryParse(_digits.text, out digits) || _digits.text.Length != 4)
			{
				// Reached when the text isn't an integer or isn't exactly four characters long;
				// "0042" passes because the length is counted on the text.
				ErrorHandler.DisplayError("Error.Need4Digits");
			}
			else if(!int.TryParse(_ageInput.text, out age) || age <= 0 || age >= 120)
			{
				// Accepted ages are 1 to 119. When the text doesn't parse, TryParse leaves age at
				// 0, which is the value the message shows.
				string[] paramList = new string[]{age.ToString()};
				ErrorHandler.DisplayError("Error.InvalidAge", paramList);
			}
			else if(_password1.text != _password2.text)
			{
				ErrorHandler.DisplayError("Error.PasswordMismatch");
			}
			else if(_password1.text.Length < 5 || _password1.text.Length > 16)
			{
				// Password length must be 5 to 16 characters, checked only after the two entries
				// match.
				ErrorHandler.DisplayError("Error.InvalidPassword");
			}
			else
			{
                // Joins the picked name and the digits with a space, the shape the username setter
                // splits apart again.
                _username = string.Format("{0} {1}", _pickedName, _digits.text);
				_password = _password2.text;

                _age = age;
				
                onComplete(this.gameObject);
			}
		}

		#endregion

        void ShowNamePicker()
        {
            GameObject panel = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.NamePicker, this.transform, new Vector3(0 , 0 , -200 ));
            CBUI_PickNamePanel nameScript = panel.GetComponent<CBUI_PickNamePanel>();
            nameScript.PanelStateChangeEvent += HandlePanelPanelStateChangeEvent;
            nameScript.randomizeNameSelection = true;
            nameScript.InitWithLocalizationPrefix(CBUI_PickNamePanel.NAME_SELECTOR);
        }
		
        void HandlePanelPanelStateChangeEvent (object source, PanelAbstract.PanelState state)
        {
            // Both closing and moving on keep the picker's selection; other panel states are
            // ignored.
            if (state == PanelAbstract.PanelState.CloseRequested || state == PanelAbstract.PanelState.NextPanelRequested)
            {
                GameObject panel = (source as CBUI_PickNamePanel).gameObject;
                UILabel buttonLabel = _buttonShowNamePicker.GetComponentInChildren<UILabel>();
                _pickedName = (source as CBUI_PickNamePanel).SelectedName;
                buttonLabel.text = _pickedName;
                print("HandlePanelPanelStateChangeEvent: name=" + _pickedName);
                PanelUtil.instance.closePanel(panel);
            }
        }
    }
}
