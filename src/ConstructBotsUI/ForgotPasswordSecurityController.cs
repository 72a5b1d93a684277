/*
 * Second step of password recovery. Start shows the text of the question whose id was set through
 * securityQuestionID, or an empty label if no id matches. Forward requires a non-empty answer and
 * then raises onComplete. securityAnswer returns the raw input text.
 */
using UnityEngine;

namespace ConstructBotsUI {
	public class ForgotPasswordSecurityController : BaseUserPanel {
		public delegate void	WindowEventHandler(GameObject gObj);
		public event			WindowEventHandler onComplete;
		
		public UIInput			_securityAnswer;
		public UILabel 			_labelQuestion;
		
		int _question_id;
		
		public int securityQuestionID {
			set {
				_question_id = value;
			}
		}
		
		// Use this for initialization
		void Start () {
			string questionText = string.Empty;
			// Linear search; the first question with a matching id wins.
			foreach(QuestionData qData in Questions.instance.GetQuestions()) {
				if(qData.id == _question_id) {
					questionText = qData.text;
					break;
				}
			}
			_labelQuestion.text = questionText;
		}
		
		public override void Back() {
		}
		
		public override void Forward() {
			VerifyForm();
		}
		
		void VerifyForm() { 
			if(_securityAnswer.text.Length <= 0) {
				ErrorHandler.DisplayError("Error.InvalidSecurityAnswer");
				return;
			}
			onComplete(gameObject);
		}
		
		public string securityAnswer {
			get {
				return _securityAnswer.text;
			}
		}
	}
}
