/*
 * Collects the second registration form: a security question picked from a panel, its answer, and
 * agreement to the user terms. The picker reports a question either through a change event or when
 * it asks to close. Either path stores the question id and puts the question text on the picker
 * button. Forward checks the three fields in order and raises onComplete only when all pass; the
 * agreement link raises onViewUserAgreement.
 */
using UnityEngine;
using Parse;
using System.Collections.Generic;

namespace ConstructBotsUI
{
    public class RegisterForm2Controller : BaseUserPanel
    {
		public delegate void WindowEventHandler(GameObject gObj);
		public event WindowEventHandler onComplete;
		public event WindowEventHandler onViewUserAgreement;
        
        /// <summary>
        /// -1 means no question has been chosen; VerifyRegistration rejects any negative id.
        /// </summary>
        private int _securityID = -1;
		private List<QuestionData> _questions;
		public int securityQuestionID { get { return _securityID; } }
		/// <summary>
		/// Read straight from the input field, so it reflects the text at the moment it is asked
		/// for.
		/// </summary>
		public string securityAnswer { get { return _secretAnswer.text; } }

		public UIInput _secretAnswer;
		public UICheckbox _checkbox;
		public UIButton _buttonShowQuestionPicker;
		public UILabel _linkUserAgree;
		
		#region initialization
		void Awake()
		{
		}

	    // Use this for initialization
		void Start () 
		{
			EventDelegateHelper edh = _buttonShowQuestionPicker.gameObject.AddComponent<EventDelegateHelper>();
				edh.onClick+= showQuestionPicker;

			edh = _linkUserAgree.gameObject.AddComponent<EventDelegateHelper>();
				edh.onClick+= Link;
		}
		#endregion
		public override void Back() 
		{
		}

		public override void Forward()
		{
            VerifyRegistration();
		}
		
		#region data-verification
		private void VerifyRegistration()
		{
            if(_securityID < 0)
			{
				ErrorHandler.DisplayError("Error.InvalidQuestion");
			}
			else if(_secretAnswer.text.Length <= 0)
			{
				ErrorHandler.DisplayError("Error.InvalidSecurityAnswer");
			}
			else if(!_checkbox.isChecked)
			{
				ErrorHandler.DisplayError("Error.UserAgreementNotChecked");
			}
			else
			{				
			    onComplete(this.gameObject);
			}
		}

		#endregion
		
		private void showQuestionPicker()
		{
            // Each press creates a new picker panel and subscribes to both of its events.
            GameObject panel = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.QuestionPicker, this.transform);
            CBUI_PickQuestionPanel questionScript = panel.GetComponent<CBUI_PickQuestionPanel>();
            questionScript.QuestionChangedEvent += HandlePanelQuestionChangedEvent;
            questionScript.PanelStateChangeEvent += HandlePanelPanelStateChangeEvent;
		}
		
		void HandlePanelPanelStateChangeEvent (object source, PanelAbstract.PanelState state)
		{
			if(state == PanelAbstract.PanelState.CloseRequested)
			{
				GameObject panel = (source as CBUI_PickQuestionPanel).gameObject;
	            UILabel buttonLabel = _buttonShowQuestionPicker.GetComponentInChildren<UILabel>();
	            string question = (source as CBUI_PickQuestionPanel).question;
	            buttonLabel.text = question;
	            // Unlike the change handler, this copies the panel's id even when it is negative;
	            // Forward then still reports an invalid question.
	            _securityID = (source as CBUI_PickQuestionPanel).id;
	            print("HandlePanelPanelStateChangeEvent: question=" + question);
	            print("HandlePanelPanelStateChangeEvent: securityID=" + _securityID);
	            PanelUtil.instance.closePanel(panel);
			}
		}
		
		void HandlePanelQuestionChangedEvent (object source, string question, int id)
		{
			// Negative ids are ignored, leaving the previous choice and its label as they were.
			if(id >= 0)
			{
	            _securityID = id;
	            UILabel buttonLabel = _buttonShowQuestionPicker.GetComponentInChildren<UILabel>();
	            buttonLabel.text = question;
	            print("securityID=" + _securityID);
	            print("question=" + question);
			}
		}
		
		void Link()
		{
			onViewUserAgreement(this.gameObject);
		}
    }
}
