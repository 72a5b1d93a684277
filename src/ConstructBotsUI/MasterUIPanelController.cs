/*
 * Runs the account flows for registration, login and password recovery inside one container,
 * keeping up to three panels: the current one, the one slid out to the left, and the one slid out
 * to the right by Back. Each public Start method swaps in a form prefab and subscribes to that
 * form's completion event. Completion handlers attach callbacks to the shared ServerHandler and
 * then send a request. The success and error handlers call ClearServerHandlers first, so a reply
 * from an earlier step does not drive a later one. After a successful login or registration, the
 * user Hashtable returned by the server is passed to OnSuccess.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ConstructBotsUI
{
	public class MasterUIPanelController : MonoBehaviour
	{
		public GameObject panelContainer;

		public UIImageButton buttonHome;

		public UIImageButton buttonBack;

		public UIImageButton buttonForward;

		/// <summary>
		/// Raised with the server's user Hashtable when registration is confirmed and when login
		/// completes.
		/// </summary>
		public UserEvent OnSuccess;

		/// <summary>
		/// _previousPanel holds a panel slid out to the left and kept for Back; _nextPanel holds a
		/// panel slid out to the right by Back and kept so the next step can reuse it.
		/// </summary>
		GameObject _currentPanel;

		GameObject _previousPanel;

		GameObject _nextPanel;

		Hashtable _user;

		int _userID;

		string _username;

		string _password;

		int _age;

		int _securityQuestionID;

		string _securityAnswer;

		int _coins;

		/// <summary>
		/// Set by the Start methods and by ContinueForgotPassword. HandleServerError reads these
		/// flags to decide whether to show Back and Forward again after the submit handlers hid
		/// them.
		/// </summary>
		bool _doesBackRenableOnServerError;

		bool _doesForwardRenableOnServerError;

		ServerActivityNotification _serverActivityPanel;

		/// <summary>
		/// The first registration form that raised onComplete; HandleOnNameTakenEvent uses it in
		/// preference to the component on _previousPanel.
		/// </summary>
		RegisterController _prevController;

		/// <summary>
		/// Leftward moves slide the outgoing panel to x -4 and bring the incoming one in from x 2,
		/// each over 1.5 s; the right-hand values mirror this.
		/// </summary>
		public float slideFromX_LeftAnim = 2f;

		public float slideToX_LeftAnim = -4f;

		public float slideFromDuration = 1.5f;

		public float slideToDuration = 1.5f;

		public float slideFromX_RightAnim = -4f;

		public float slideToX_RightAnim = 2f;

		private void Start()
		{
			print("MasterUIPanelController.Start()");

			// The Back and Forward buttons are shared by every step, and Forward passes the click
			// to whatever BaseUserPanel is current.
			EventDelegateHelper eventDelegateHelper = buttonForward.gameObject.AddComponent<EventDelegateHelper>();
			eventDelegateHelper.onClick += Forward;
			eventDelegateHelper = buttonBack.gameObject.AddComponent<EventDelegateHelper>();
			eventDelegateHelper.onClick += Back;
			eventDelegateHelper = buttonHome.gameObject.AddComponent<EventDelegateHelper>();
			eventDelegateHelper.onClick += Home;
		}
		
		private void OnDestroy()
		{
			if (_currentPanel != null)
			{
				UnityEngine.Object.Destroy(_currentPanel);
			}
			if (_previousPanel != null)
			{
				UnityEngine.Object.Destroy(_previousPanel);
			}
			if (_nextPanel != null)
			{
				UnityEngine.Object.Destroy(_nextPanel);
			}
			ClearServerHandlers();
		}
		
		/// <summary>
		/// Removing a delegate that was never added has no effect, so every step calls this before
		/// adding its own handlers.
		/// </summary>
		private void ClearServerHandlers()
		{
			ServerHandler instance = ServerHandler.instance;
			instance.onError -= HandleServerError;
			instance.onSuccess -= ConfirmRegistration;
			instance.onSuccess -= CompleteLogin;
			instance.onSuccess -= ContinueForgotPassword;
			instance.onSuccess -= ConfirmForgotPassword;
			instance.onError -= OnNameAvailableError;
			instance.onSuccess -= OnNameAvailableSuccess;
		}
		
		private void HandleServerError(Hashtable hash)
		{
			ClearServerHandlers();
			CloseServerStatusPanel();
			buttonHome.isEnabled = true;
			// Formatting makes a numeric or string code comparable with "200"; a missing code
			// becomes an empty string.
			string code = string.Format("{0}", hash["code"]);
			if (code.Equals("200"))
			{
				// A "200" code that carries a usernames ArrayList opens the name-taken panel at z
				// -40 with that list. The method returns before the generic error, leaving Back
				// and Forward as they were.
				ArrayList usernames = hash["usernames"] as ArrayList;
				if (usernames != null)
				{
					GameObject nameTakenPanel = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.NameTakenPrefab, panelContainer.transform, new Vector3(0f, 0f, -40f));
					NameTakenController component = nameTakenPanel.GetComponent<NameTakenController>();
					component.Init(usernames);
					component.OnNameTakenEvent += HandleOnNameTakenEvent;
					return;
				}
			}
			// Every other case shows the localized "Error.Server" message with the code and its
			// looked-up text as bindings.
			string errorFromCode = Errors.instance.GetErrorFromCode(code);
			string[] bindings = new string[]
			{
				code,
				errorFromCode
			};
			ErrorHandler.DisplayError("Error.Server", bindings);
			if (_doesBackRenableOnServerError)
			{
				buttonBack.gameObject.SetActive(true);
			}
			if (_doesForwardRenableOnServerError)
			{
				buttonForward.gameObject.SetActive(true);
			}
		}
		
		private void HandleOnNameTakenEvent(NameTakenController controller, NameTakenController.Type eventType, string name)
		{
			print("name taken! event: " + eventType);
			switch (eventType)
			{
			// Writes the chosen name into the registration form and copies its credentials. When
			// _prevController is set, Forward submits the current form again so the new name goes
			// through the check.
			case NameTakenController.Type.Submit:
			{
				PanelUtil.instance.closePanel(controller.gameObject);
				RegisterController registerController;
				if (_prevController != null)
				{
					registerController = _prevController;
				}
				else
				{
					// Without _prevController, the first registration form is expected to be the
					// panel kept offscreen in _previousPanel.
					registerController = _previousPanel.GetComponent<RegisterController>();
				}
				registerController.username = name;
				_username = registerController.username;
				_password = registerController.password;
				_age = registerController.age;
				buttonBack.gameObject.SetActive(true);
				buttonForward.gameObject.SetActive(true);
				if (_prevController != null)
				{
					Forward();
				}
				break;
			}
			// Hides Back, shows Forward, and calls Back, which slides back only if a previous
			// panel exists.
			case NameTakenController.Type.TryAgain:
				PanelUtil.instance.closePanel(controller.gameObject);
				buttonForward.gameObject.SetActive(true);
				buttonBack.gameObject.SetActive(false);
				Back();
				break;
			}
		}
		
		private void StartRegistration(GameObject go)
		{
			StartRegistration();
		}
		
		public void StartRegistration()
		{
			ClearServerHandlers();
			// During registration an error shows both buttons again. The old current panel becomes
			// _previousPanel and is destroyed by AnimatePanelsLeft, which also clears that slot.
			_doesBackRenableOnServerError = true;
			_doesForwardRenableOnServerError = true;
			_nextPanel = null;
			buttonBack.gameObject.SetActive(false);
			buttonForward.gameObject.SetActive(true);
			_previousPanel = _currentPanel;
			_currentPanel = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.registerFormPrefab, panelContainer.transform, Vector3.zero);
			RegisterController component = _currentPanel.GetComponent<RegisterController>();
			component.onComplete += ContinueRegistration;
			AnimatePanelsLeft(_previousPanel, _currentPanel, true);
			
			TrackingUtilWrapper.trackPage(
				TrackingUtilWrapper.SECTION_HOME, TrackingUtilWrapper.PAGE_REGISTRATION, String.Empty);
		}
		
		/// <summary>
		/// Only asks the server whether the name is available; the panels move in
		/// OnNameAvailableSuccess.
		/// </summary>
		private void ContinueRegistration(GameObject go)
		{
			buttonBack.gameObject.SetActive(true);
			buttonForward.gameObject.SetActive(true);
			_prevController = go.GetComponent<RegisterController>();
			ServerHandler instance = ServerHandler.instance;
			instance.onError += OnNameAvailableError;
			instance.onSuccess += OnNameAvailableSuccess;
			instance.CheckUserName(_prevController.username);
		}
		
		private void OnNameAvailableError(Hashtable result)
		{
			ServerHandler instance = ServerHandler.instance;
			instance.onError -= OnNameAvailableError;
			instance.onSuccess -= OnNameAvailableSuccess;
			// Unhooks its own pair and then defers to HandleServerError, which clears the
			// remaining handlers.
			HandleServerError(result);
		}
		
		private void OnNameAvailableSuccess(Hashtable result)
		{
			ServerHandler instance = ServerHandler.instance;
			instance.onError -= OnNameAvailableError;
			instance.onSuccess -= OnNameAvailableSuccess;
			// Unhooked while the second form is showing; Back hooks it again so the first form can
			// be submitted once more.
			_prevController.onComplete -= ContinueRegistration;
			_username = _prevController.username;
			_password = _prevController.password;
			_age = _prevController.age;
			_previousPanel = _prevController.gameObject;
			RegisterForm2Controller registerForm2Controller;
			// _nextPanel is set only after Back from the second form, so its inputs are kept and
			// it is moved back to x 0, y 0 with its z unchanged.
			if (_nextPanel == null)
			{
				_currentPanel = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.registerForm2Prefab, panelContainer.transform, Vector3.zero);
				registerForm2Controller = _currentPanel.GetComponent<RegisterForm2Controller>();
			}
			else
			{
				_nextPanel.transform.localPosition = new Vector3(0f, 0f, _nextPanel.transform.localPosition.z);
				registerForm2Controller = _nextPanel.GetComponent<RegisterForm2Controller>();
				_currentPanel = _nextPanel;
				_nextPanel = null;
			}
			// Added each time the second form becomes current; Back removes both, so coming back
			// to this form does not subscribe twice.
			registerForm2Controller.onViewUserAgreement += ShowUserAgreement;
			registerForm2Controller.onComplete += SendRegistrationToServer;
			// Passing false keeps the first form offscreen as _previousPanel so that Back can
			// return to it.
			AnimatePanelsLeft(_previousPanel, _currentPanel, false);
		}
		
		private void ShowUserAgreement(GameObject go)
		{
			GameObject userAgreementPanel = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.userAgreementPrefab, base.transform);
			PrefabList.instance.LocalizeTextInGameObject(userAgreementPanel);
		}
		
		private void SendRegistrationToServer(GameObject go)
		{
            // A submit while the server is busy is ignored, and buttons and handlers are left as
            // they were.
            if (ServerHandler.IsBusy) {
                return;
            }
			buttonBack.gameObject.SetActive(false);
			buttonForward.gameObject.SetActive(false);
			RegisterForm2Controller component = go.GetComponent<RegisterForm2Controller>();
			_securityQuestionID = component.securityQuestionID;
			_securityAnswer = component.securityAnswer;
			buttonHome.isEnabled = false;
			ShowServerStatusPanel(Localization.Localize("Confirm.SigningUp"));
			ClearServerHandlers();
			ServerHandler.instance.onSuccess += ConfirmRegistration;
			ServerHandler.instance.onError += HandleServerError;
			// The username, password and age come from the first form; the security fields come
			// from the second.
			ServerHandler.instance.Register(_username, _password, _age, _securityQuestionID, _securityAnswer);
		}
		
		private void ConfirmRegistration(Hashtable user)
		{
			ClearServerHandlers();
			CloseServerStatusPanel();
			buttonHome.isEnabled = true;
			_user = user;
			buttonBack.gameObject.SetActive(false);
			buttonForward.gameObject.SetActive(false);
			// Once registration succeeds the first form is destroyed here, and the second is slid
			// out and destroyed by AnimatePanelsLeft.
			if (_previousPanel != null)
			{
				UnityEngine.Object.Destroy(_previousPanel);
			}
			_previousPanel = _currentPanel;
			_currentPanel = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.registerConfirmationPrefab, panelContainer.transform, Vector3.zero);
			RegisterConfirmationController component = _currentPanel.GetComponent<RegisterConfirmationController>();
			component.username = _username;
			component.password = _password;
			component.onStartBuilding += CompleteRegistration;
			AnimatePanelsLeft(_previousPanel, _currentPanel, true);
			// OnSuccess fires as soon as the confirmation panel appears; CompleteRegistration
			// later only closes this controller.
			OnSuccess(_user);
		}
		
		private void CompleteRegistration(GameObject go)
		{
			PanelUtil.instance.closePanel(base.gameObject, slideToX_LeftAnim, slideToDuration);
			
			TrackingUtilWrapper.trackPage(
				TrackingUtilWrapper.SECTION_HOME, TrackingUtilWrapper.PAGE_REGISTRATION_SUCCESS, 
				String.Empty);
		}
		
		private void StartLogin(GameObject go)
		{
			StartLogin();
		}
		
		public void StartLogin()
		{
			ClearServerHandlers();
			// On a login error both shared buttons stay hidden, since the login form submits
			// through its own buttons.
			_doesBackRenableOnServerError = false;
			_doesForwardRenableOnServerError = false;
			_nextPanel = null;
			buttonBack.gameObject.SetActive(false);
			buttonForward.gameObject.SetActive(false);
			_previousPanel = _currentPanel;
			_currentPanel = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.loginFormPrefab, panelContainer.transform, Vector3.zero);
			LoginFormController component = _currentPanel.GetComponent<LoginFormController>();
			component.onComplete += AttemptLogin;
			component.onRegister += StartRegistration;
			component.onForgot += StartForgotPassword;
			AnimatePanelsLeft(_previousPanel, _currentPanel, true);
			
			TrackingUtilWrapper.trackPage(
				TrackingUtilWrapper.SECTION_HOME, TrackingUtilWrapper.PAGE_LOGIN, String.Empty);
		}
		
		private void AttemptLogin(GameObject go)
		{
			ClearServerHandlers();
			LoginFormController component = go.GetComponent<LoginFormController>();
			// This is the combined name-and-digits string built by LoginFormController.
			_username = component.username;
			_password = component.password;
			buttonHome.isEnabled = false;
			ShowServerStatusPanel(Localization.Localize("Confirm.SigningIn"));
			ServerHandler.instance.onSuccess += CompleteLogin;
			ServerHandler.instance.onError += HandleServerError;
			ServerHandler.instance.Login(_username, _password);
		}
		
		private void CompleteLogin(Hashtable user)
		{
			ClearServerHandlers();
			CloseServerStatusPanel();
			buttonHome.isEnabled = true;
			OnSuccess(user);
			// Any leftover previous panel is destroyed before this controller is closed.
			if (_previousPanel != null)
			{
				UnityEngine.Object.Destroy(_previousPanel);
			}
			PanelUtil.instance.closePanel(base.gameObject);
		}
		
		private void StartForgotPassword(GameObject go)
		{
			StartForgotPassword();
		}
		
		public void StartForgotPassword()
		{
			_doesBackRenableOnServerError = false;
			// On an error Back stays hidden and Forward is shown again so the username can be
			// resubmitted.
			_doesForwardRenableOnServerError = true;
			_nextPanel = null;
			buttonBack.gameObject.SetActive(false);
			buttonForward.gameObject.SetActive(true);
			_previousPanel = _currentPanel;
			_currentPanel = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.forgotPasswordFormPrefab, panelContainer.transform, Vector3.zero);
			ForgotPasswordController component = _currentPanel.GetComponent<ForgotPasswordController>();
			component.onComplete += AttemptUserIDRetrieval;
			AnimatePanelsLeft(_previousPanel, _currentPanel, true);
			
			TrackingUtilWrapper.trackPage(
				TrackingUtilWrapper.SECTION_HOME, TrackingUtilWrapper.PAGE_FORGOT_PASSWORD, String.Empty);
		}
		
		private void AttemptUserIDRetrieval(GameObject go)
		{
			ForgotPasswordController component = go.GetComponent<ForgotPasswordController>();
			_username = component.username;
			ClearServerHandlers();
			ServerHandler.instance.onSuccess += ContinueForgotPassword;
			ServerHandler.instance.onError += HandleServerError;
			buttonHome.isEnabled = false;
			ServerHandler.instance.ForgotPasswordStep1(_username);
		}
		
		private void ContinueForgotPassword(Hashtable user)
		{
			ClearServerHandlers();
			buttonHome.isEnabled = true;
			// Each value is formatted to text and parsed; int.Parse throws if the key is missing
			// or the value is not numeric.
			_userID = int.Parse(string.Format("{0}", user["user_id"]));
			_securityQuestionID = int.Parse(string.Format("{0}", user["challenge_question"]));
			// From this step on, errors show both buttons again so the user can go back to the
			// username form.
			_doesBackRenableOnServerError = true;
			_doesForwardRenableOnServerError = true;
			buttonBack.gameObject.SetActive(true);
			buttonForward.gameObject.SetActive(true);
			_previousPanel = _currentPanel;
			// As in registration, a panel kept by Back is reused and recentred instead of making a
			// new one.
			if (_nextPanel == null)
			{
				_currentPanel = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.forgotPasswordSecurityPrefab, panelContainer.transform, Vector3.zero);
			}
			else
			{
				_nextPanel.transform.localPosition = new Vector3(0f, 0f, _nextPanel.transform.localPosition.z);
				_currentPanel = _nextPanel;
				_nextPanel = null;
			}
			ForgotPasswordSecurityController component = _currentPanel.GetComponent<ForgotPasswordSecurityController>();
			component.securityQuestionID = _securityQuestionID;
			component.onComplete += AttemptForgotPassword;
			AnimatePanelsLeft(_previousPanel, _currentPanel, false);
		}
		
		private void AttemptForgotPassword(GameObject go)
		{
			ForgotPasswordSecurityController component = go.GetComponent<ForgotPasswordSecurityController>();
			_securityAnswer = component.securityAnswer;
			ClearServerHandlers();
			ServerHandler.instance.onSuccess += ConfirmForgotPassword;
			ServerHandler.instance.onError += HandleServerError;
			ServerHandler.instance.ForgotPasswordStep2(_userID, _username, _securityQuestionID, _securityAnswer);
		}
		
		private void ConfirmForgotPassword(Hashtable user)
		{
			ClearServerHandlers();
			buttonHome.isEnabled = true;
			_user = user;
			// A value that is not a string becomes null through the as cast; the value is passed
			// to the confirmation panel for display.
			_password = (user["password"] as string);
			buttonBack.gameObject.SetActive(false);
			buttonForward.gameObject.SetActive(false);
			if (_previousPanel != null)
			{
				UnityEngine.Object.Destroy(_previousPanel);
			}
			_previousPanel = _currentPanel;
			_currentPanel = PanelUtil.instance.instantiateAndScalePanel(PrefabList.instance.forgotPasswordConfirmationPrefab, panelContainer.transform, Vector3.zero);
			ForgotPasswordConfirmationController component = _currentPanel.GetComponent<ForgotPasswordConfirmationController>();
			component.username = _username;
			component.password = _password;
			// Signing in starts the login flow, which slides the confirmation panel out and
			// destroys it.
			component.onSignIn += StartLogin;
			AnimatePanelsLeft(_previousPanel, _currentPanel, true);
		}
		
		private void CompleteForgotPassword()
		{
			OnSuccess(_user);
			PanelUtil.instance.closePanel(base.gameObject);
		}
		
		/// <summary>
		/// When there is no outgoing panel, nothing slides and the incoming panel stays where it
		/// was created, as on the first Start call, when _currentPanel is still null.
		/// </summary>
		private void AnimatePanelsLeft(GameObject outgoingPanel, GameObject incomingPanel, bool destroyOutgoing)
		{
			if (outgoingPanel != null)
			{
				if (destroyOutgoing)
				{
					PanelUtil.instance.slideOutToAndDestroy(slideToX_LeftAnim, slideToDuration, outgoingPanel);
					// Callers pass _previousPanel as the outgoing panel, so this clears the slot
					// of the panel being destroyed.
					_previousPanel = null;
				}
				else
				{
					PanelUtil.instance.slideOutTo(slideToX_LeftAnim, slideToDuration, outgoingPanel);
				}
				PanelUtil.instance.slideInFrom(slideFromX_LeftAnim, slideFromDuration, incomingPanel);
			}
		}
		
		/// <summary>
		/// Used by Back: the outgoing panel slides to x 2 and the incoming one comes in from x -4.
		/// </summary>
		private void AnimatePanelsRight(GameObject outgoingPanel, GameObject incomingPanel, bool destroyOutgoing)
		{
			if (outgoingPanel != null)
			{
				if (destroyOutgoing)
				{
					PanelUtil.instance.slideOutToAndDestroy(slideToX_RightAnim, slideToDuration, outgoingPanel);
				}
				else
                {
					PanelUtil.instance.slideOutTo(slideToX_RightAnim, slideToDuration, outgoingPanel);
				}
				PanelUtil.instance.slideInFrom(slideFromX_RightAnim, slideFromDuration, incomingPanel);
			}
		}
		
		private void ShowNotificationPanel(string msg, string title)
		{
			PanelNotification panelNotification = PanelNotification.Make(msg, title, new Vector3(0f, 0f, -60f), base.transform.parent, -1f);
			panelNotification.Show();
		}
		
		private void ShowServerStatusPanel(string msg)
		{
			// Kept in a field so CloseServerStatusPanel can hide it; the null check covers paths
			// that never opened one.
			_serverActivityPanel = ServerActivityNotification.Make(msg, new Vector3(0f, 0f, -60f), base.transform.parent);
			_serverActivityPanel.Show();
		}
		
		private void CloseServerStatusPanel()
		{
			if (_serverActivityPanel == null)
			{
				return;
			}
			_serverActivityPanel.Hide();
			_serverActivityPanel = null;
		}
		
		private void Back()
		{
			// Returns only from the second registration form or the security-question form; any
			// other current panel takes the else branch.
			if (_previousPanel != null)
			{
				RegisterController registerController = _previousPanel.GetComponent<RegisterController>();
				RegisterForm2Controller registerForm2Controller = _currentPanel.GetComponent<RegisterForm2Controller>();
				if (registerForm2Controller != null)
				{
					registerForm2Controller.onComplete -= SendRegistrationToServer;
					registerForm2Controller.onViewUserAgreement -= ShowUserAgreement;
					// Hooks the first form again so that submitting it repeats the name check.
					registerController.onComplete += ContinueRegistration;
				}
				else
				{
					_currentPanel.GetComponent<ForgotPasswordSecurityController>().onComplete -= AttemptForgotPassword;
				}
				// The current panel slides out to the right and is kept for reuse by
				// OnNameAvailableSuccess or ContinueForgotPassword.
				_nextPanel = _currentPanel;
				_currentPanel = _previousPanel;
				_previousPanel = null;
				// Recentres the returning panel before it slides in, keeping its z.
				_currentPanel.transform.localPosition = new Vector3(0f, 0f, _currentPanel.transform.localPosition.z);
				AnimatePanelsRight(_nextPanel, _currentPanel, false);
			}
		}
		
		private void Forward()
		{
			print("forward clicked");
			BaseUserPanel component = _currentPanel.GetComponent<BaseUserPanel>();
			component.Forward();
		}
		
		private void Home()
		{
			print("Home()");
			// Destroys every panel slot that is set, then closes the controller itself.
			if (_previousPanel != null)
			{
				UnityEngine.Object.Destroy(_previousPanel);
			}
			if (_currentPanel != null)
			{
				UnityEngine.Object.Destroy(_currentPanel);
			}
			if (_nextPanel != null)
			{
				UnityEngine.Object.Destroy(_nextPanel);
			}
			PanelUtil.instance.closePanel(base.gameObject);
		}

		public delegate void UserEvent(Hashtable user);
	}
}
