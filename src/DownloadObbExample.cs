using UnityEngine;

#if UNITY_ANDROID
/// <summary>
/// Shows a background and loads the first level once the device is known to be supported.
/// </summary>

public class DownloadObbExample : MonoBehaviour
{
	public Texture2D background;
	private bool _deviceSupported;
	private bool _levelLoading;
	
	void Start()
	{
		bool deviceSupported = DeviceDetector.IsSupportedDevice();

		if(!deviceSupported) {
			DeviceDetector.DisplayAlertPopup("title", "message", "okLabel");
		}
		_deviceSupported = deviceSupported;
	}
	
	void OnGUI()
	{
		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), background, ScaleMode.ScaleAndCrop);

		if(!_deviceSupported || _levelLoading){ return ; }
		_levelLoading = true;
		Application.LoadLevel(1);
	}
}
#endif
