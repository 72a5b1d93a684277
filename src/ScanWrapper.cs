/*
 * Wraps a barcode scanner plugin component. StartScan adds and starts it, and Update polls its
 * last value each frame, raising onScan whenever that value changes. The plugin's closed event
 * raises onScan with an empty string. Disabling and enabling the object pause and resume scanning,
 * and StopScan stops the plugin and drops it.
 */
using UnityEngine;

public class ScanWrapper : MonoBehaviour
{
	public const string NO_RESULT = "";
	public delegate void ScanEvent(string value);
	public event ScanEvent onScan;
	
	private IScanPlugin _plugin;
	private bool _scanActive = false;
	public int _millisecondsBetweenScans = 50;
	public int _requestedCameraWidth = 960;
	public int _requestedCameraHeight = 720;
	
	private string _lastValue = string.Empty;
	public string LastValue { get { return _lastValue; } }
    public bool ScanActive { get { return _scanActive; } }

	public void StartScan()
	{
		// Reset so that the first value the plugin reports differs from it and is raised.
		_lastValue = string.Empty;
		_plugin = this.gameObject.AddComponent<EasyCodeScannerPlugin>();
		((EasyCodeScannerPlugin)_plugin).OnScanEvent += OnScanEvent;
		_plugin.StartPlugin(_millisecondsBetweenScans, EasyCodeScannerPlugin.DEFAULT_CAMERA_WIDTH, EasyCodeScannerPlugin.DEFAULT_CAMERA_HEIGHT);
		_scanActive = true;
	}
	
	void OnScanEvent(string state)
	{
		if(state == "EVENT_CLOSED")
		{
			// stop listening to this event now that we've been notified
			((EasyCodeScannerPlugin)_plugin).OnScanEvent -= OnScanEvent;
			
			// notify that the scan was aborted by the user
			if(onScan != null)
			{
				// An empty string, equal to NO_RESULT, tells listeners the scan was closed rather
				// than read.
				onScan(string.Empty);
			}
		}
	}
	
	public void StopScan()
	{
		disposePlugin();
	}
	
	void OnEnable()
	{
		if(_plugin != null)
		{
			_plugin.ResumeScan();
			_scanActive = true;
		}
	}
	
	void OnDisable()
	{
		if(_plugin != null)
		{
			_plugin.PauseScan();
			_scanActive = false;
		}
	}
	
	void OnDestroy()
	{
		if(_plugin != null)
		{
			_plugin.StopPlugin();
			_scanActive = false;
		}
	}
	
	void OnApplicationExit()
	{
		disposePlugin();
	}
	
	void disposePlugin()
	{
		if(_plugin != null)
		{
			_plugin.StopPlugin();
			_scanActive = false;
			// Clearing the reference stops Update from polling and makes OnEnable, OnDisable and
			// OnDestroy do nothing.
			_plugin = null;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(_plugin != null && _plugin.LastValue != _lastValue)
		{
			_lastValue = _plugin.LastValue;

			// all done!!
			if(onScan != null)
			{
				onScan(_lastValue);
			}
		}
	}
}
