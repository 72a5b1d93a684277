/*
 * Shows a recovered username and password, which must be set through their setters before Start
 * copies them into the labels. The login button raises onSignIn with this panel's object. The
 * save-image button disables itself, shows a notification, and asks ScreenshotTaker for a
 * screenshot. The callback then unsubscribes and hides that notification.
 */
using UnityEngine;
using System.Collections;

namespace ConstructBotsUI {
	public class ForgotPasswordConfirmationController : MonoBehaviour {
		public delegate void	WindowEventHandler(GameObject gObj);
		public event			WindowEventHandler onSignIn;
		
		public UIImageButton	_buttonLogin;
		public UILabel			_labelUsername;
		public UILabel			_labelPassword;
		public UIImageButton	_saveImage;
		
		string				_username;
		string				_password;
		RenderTexture		_previousRt;
		RenderTexture		_previousTargetTexture;
		PanelNotification	_notifyPanel;
		
		public string username {
			set {
				_username = value;
			}
		}
		
		public string password {
			set {
				_password = value;
			}
		}

		// Use this for initialization
		void Start () {
			EventDelegateHelper edh = _buttonLogin.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick += loginClicked;
			
			edh = _saveImage.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick += saveImageClicked;
			
			_labelUsername.text = _username;
			_labelPassword.text = _password;
		}
		
		void loginClicked() {
			onSignIn(gameObject);
		}
		
		/// <summary>
		/// Subscribes before requesting the screenshot so the callback is in place when
		/// TakeScreenshot reports completion.
		/// </summary>
		void saveImageClicked()
		{
			_saveImage.isEnabled = false;
			ShowImageSavedNotification(-1);
			ScreenshotTaker.instance.onScreenshotTaken += OnScreenshotTaken;
			ScreenshotTaker.instance.TakeScreenshot();
		}

		/// <summary>
		/// Unsubscribes first, so a later screenshot taken elsewhere does not reach this panel.
		/// </summary>
		void OnScreenshotTaken(GameObject gObj) {
			ScreenshotTaker.instance.onScreenshotTaken -= OnScreenshotTaken;
			if(null != _notifyPanel)
				_notifyPanel.Hide();
		}

		void ShowImageSavedNotification(float delay)
		{
			string msg = Localization.Localize("Confirm.ImageSaved");
			_notifyPanel = PanelNotification.Make(msg, string.Empty, new Vector3(0, 0, -1), transform.parent, -1);
			_notifyPanel.ShowDelay = delay;
			_notifyPanel.Show();
		}
		
		/// <summary>
		/// Renders the main camera into a 960x640 render texture with a 16-bit depth buffer, and
		/// makes it active so that ReadPixels reads from it. The previous camera target and active
		/// texture are restored only after the pixels are read. The PNG bytes are then sent to the
		/// server under the current user's id.
		/// </summary>
		IEnumerator SaveScreenShot()
		{
			RenderTexture rt = new RenderTexture(960, 640, 16);
			Camera cam = Camera.mainCamera;
			_previousTargetTexture = cam.targetTexture;
			_previousRt = RenderTexture.active;
			cam.targetTexture = rt;
			RenderTexture.active = rt;
			
			cam.Render();
			
			yield return new WaitForEndOfFrame();
			
			byte[] imagedata = GenerateImageDataFromRenderTexture(rt);
			
			RenderTexture.active = _previousRt;
			cam.targetTexture = _previousTargetTexture;
			_previousRt = null;
			_previousTargetTexture = null;
			
			ShowImageSavedNotification(3.0f);
			
			ServerHandler.instance.SaveImage(DataManager.User.UserID, imagedata);
		}
		
		/// <summary>
		/// ReadPixels copies from whatever render texture is currently active, so this must run
		/// while rt is active. The temporary Texture2D is destroyed after encoding, and only the
		/// PNG bytes are kept.
		/// </summary>
		byte[] GenerateImageDataFromRenderTexture(RenderTexture rt)
		{
			Texture2D tex = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
			tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
			tex.Apply();
			
			byte[] imagedata = tex.EncodeToPNG();
			Destroy(tex);
			
			return imagedata;
		}
	}
}
