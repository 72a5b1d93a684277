/*
 * Adapts the EasyCodeScanner native scanner to the IScanPlugin interface. StartPlugin initializes
 * the scanner, subscribes to its message, event and decoder callbacks, opens the native scanner
 * window and clears the paused flag; OnDestroy unsubscribes. Decoded text is stored as LastValue,
 * and scanner events are passed on through OnScanEvent.
 */
using UnityEngine;

public class EasyCodeScannerPlugin : MonoBehaviour, IScanPlugin
{
	public const string NO_RESULT = "";
	public const int DEFAULT_CAMERA_WIDTH = 640;
	public const int DEFAULT_CAMERA_HEIGHT = 480;

	public const string EVENT_CLOSED = "EVENT_CLOSED";
	public const string EVENT_OPENED = "EVENT_OPENED";

	public delegate void EasyScanEvent(string state);
	public event EasyScanEvent OnScanEvent;

	private int _millisecondsBetweenScans;
	private float _secondsBetweenScans;

	private string _lastValue = string.Empty;

	private bool _paused = true;

	public string LastValue
	{
		get { return _lastValue; }
	}

	public int MillisecondsBetweenScans
	{
		get{return _millisecondsBetweenScans;}
	}

	public WebCamTexture CurrentWebCamTexture
	{
		get
		{
			return null;
		}
	}

	public bool Paused
	{
		get { return _paused; }
	}

	/// <summary>
	/// A second call subscribes the three handlers again, so each callback would then run twice per
	/// message.
	/// </summary>
	public void StartPlugin(int millisecondsBetweenScans = 50, int requestedCameraWidth = DEFAULT_CAMERA_WIDTH, int requestedCameraHeight = DEFAULT_CAMERA_HEIGHT)
	{
		_millisecondsBetweenScans = millisecondsBetweenScans;
		EasyCodeScanner.Initialize();
		// Add Event Listeners with delegates.
		EasyCodeScanner.OnScannerMessage += onScannerMessage;
		EasyCodeScanner.OnScannerEvent   += onScannerEvent;
		EasyCodeScanner.OnDecoderMessage += onDecoderMessage;

		// Open Pop-up Native Window with Camera Scanner
		EasyCodeScanner.launchScanner(true, "Scanning...", -1, true);

		_paused = false;
	}

	void OnDestroy()
	{
		EasyCodeScanner.OnScannerMessage -= onScannerMessage;
		EasyCodeScanner.OnScannerEvent   -= onScannerEvent;
		EasyCodeScanner.OnDecoderMessage -= onDecoderMessage;
	}

	/// <summary>
	/// Stopping and pausing only set the flag; the native scanner window is not closed here.
	/// </summary>
	public void StopPlugin()
	{
		_paused = true;
	}

	public void ResumeScan()
	{
		_paused = false;
	}

	public void PauseScan()
	{
		_paused = true;
	}

	// Callback to Receive Message
	void onScannerMessage(string data)
	{
		Debug.Log("EasyCodeScannerExample - onScannerMessage data:" + data);
		// Scanner and decoder messages both overwrite LastValue, so it holds whichever arrived
		// last; before any message it is the empty string.
		_lastValue = data;
	}

	// Callback to Receive Event
	void onScannerEvent(string eventStr)
	{
		Debug.Log("EasyCodeScannerExample - onScannerEvent:" + eventStr);

		if (OnScanEvent != null)
		{
			OnScanEvent(eventStr);
		}
	}

	void onDecoderMessage(string data)
	{
		Debug.Log("EasyCodeScannerExample - onDecoderMessage data:" + data);
		_lastValue = data;
	}
}
