/*
 * Shows the new account's username and password after registration, raises onStartBuilding when
 * the start button is pressed, and saves a screenshot on request. The username and password
 * setters must run before Start, which copies them into the labels once. Saving shows a
 * notification panel, subscribes to the shared screenshot taker, and hides the panel when the shot
 * arrives. SaveScreenShot instead renders the main camera into its own texture, encodes it as PNG
 * and sends it to the server under the current user's id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ConstructBotsUI
{
	public class RegisterConfirmationController: MonoBehaviour 
	{
		public delegate void WindowEventHandler(GameObject gObj);
		public event WindowEventHandler onStartBuilding;
		
		public UIButton _buttonStart;

		public UIButton _saveImage;
		public UILabel _labelUsername;
		public UILabel _labelPassword;
		
		private string _username = null;
		private string _password = null;

		private int _coins;
		private RenderTexture _previousRt = null;
		private RenderTexture _previousTargetTexture = null;
		private PanelNotification _notifyPanel = null;

		/// <summary>
		/// Write-only; the value reaches the label only if it is set before Start runs.
		/// </summary>
		public string username 
		{
			set { _username = value; }
		}

		public string password 
		{
			set { _password = value; }
		}

		// Use this for initialization
		void Start () {
			EventDelegateHelper edh = _buttonStart.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick += startClicked;
			
			edh = _saveImage.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick += saveImageClicked;

			_labelUsername.text = _username;
			_labelPassword.text = _password;
		}

		void startClicked()
		{
			onStartBuilding(this.gameObject);
		}
		
		void saveImageClicked()
		{
			
			showImageSavedPanel(-1);
			
			// Subscribes again on every click; each handler removes itself once the shot is taken.
			ScreenshotTaker.instance.onScreenshotTaken += OnScreenshotTaken;
			ScreenshotTaker.instance.TakeScreenshot();
		}
		
		void showImageSavedPanel(float delay)
		{
			string message = Localization.Localize("Confirm.ImageSaved");
			_notifyPanel = PanelNotification.Make(message, string.Empty, new Vector3(0, 0, -70), this.transform.parent, -1);
			_notifyPanel.ShowDelay = delay;
			_notifyPanel.Show();
		}

		void OnScreenshotTaken( GameObject gObj )
		{
			ScreenshotTaker.instance.onScreenshotTaken -= OnScreenshotTaken;
			// The field holds the latest panel made by showImageSavedPanel, so only that panel is
			// hidden.
			if(_notifyPanel != null)
			{
				_notifyPanel.Hide();
			}
		}
		
		IEnumerator SaveScreenShot() 
		{
			RenderTexture rt = new RenderTexture(960, 640, 16);

			Camera cam = Camera.mainCamera;
			// The camera's target and the active render texture are saved so both can be put back
			// after the 960x640 capture.
			this._previousTargetTexture = cam.targetTexture;
			this._previousRt = RenderTexture.active;
			
			cam.targetTexture = rt;
			RenderTexture.active = rt;
			cam.Render();
			
			// Reading happens after the frame ends; the camera and the active texture stay
			// redirected until then.
			yield return new WaitForEndOfFrame();
			
			// generate image data
			byte[] imagedata = GenerateImageDataFromRenderTexture(rt);

			// restore the camera
			RenderTexture.active = this._previousRt;
			cam.targetTexture = this._previousTargetTexture;
			
			this._previousRt = null;
			this._previousTargetTexture = null;

			// send png bytes back to the server
			showImageSavedPanel(3);
			ServerHandler.instance.SaveImage(DataManager.User.UserID, imagedata);
		}
		
		byte[] GenerateImageDataFromRenderTexture(RenderTexture rt) 
		{
			RenderTexture currentActiveRT = RenderTexture.active;
			// ReadPixels copies from whichever render texture is active, so rt is made active for
			// the read and the previous one is restored afterwards.
			RenderTexture.active = rt;
			
			Texture2D image = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
			image.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
			image.Apply();
			
			// Reset the active RenderTexture
			RenderTexture.active = currentActiveRT;
			
			// Get the PNG encoded data(bytes) from the texture
			byte[] pngData = image.EncodeToPNG();
			
			// Destroy the texture to free up memory
			Destroy(image);

			return pngData;
		}
		

	}
}
