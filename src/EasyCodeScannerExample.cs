/*
 * Demo screen where a button launches the scanner and a text area shows the latest result. Start
 * initializes the scanner and subscribes three handlers to its static events, and OnDestroy
 * removes the same handlers, so the static events stop referencing this destroyed component. Scan
 * results are decoded a second time, and that result overwrites the text.
 */
using UnityEngine;

public class EasyCodeScannerExample : MonoBehaviour {

	/// <summary>
	/// Static, so it is shared by every instance and reset by each Start.
	/// </summary>
	private static string dataStr;
	public Renderer PlaneRender;
	
	void Start()
	{
		dataStr = string.Empty;
		EasyCodeScanner.Initialize();
		
		EasyCodeScanner.OnScannerMessage += onScannerMessage;
		EasyCodeScanner.OnScannerEvent += onScannerEvent;
		EasyCodeScanner.OnDecoderMessage += onDecoderMessage;
		
	}
	
	void OnDestroy()
	{
		EasyCodeScanner.OnScannerMessage -= onScannerMessage;
		EasyCodeScanner.OnScannerEvent -= onScannerEvent;
		EasyCodeScanner.OnDecoderMessage -= onDecoderMessage;
		
	}
	
	public void Update()
	{
		// On Android the back key arrives as Escape.
		if(Input.GetKeyDown(KeyCode.Escape)){
			Application.Quit();
		}
	}
	
	void OnGUI() {
		
		if(GUI.Button (new Rect (10, 125, 300, 100), "Launch scanner")){
			EasyCodeScanner.launchScanner(true,"Scanning...",-1,true);
		}
		
		// Reassigning the return value keeps any edits the user types into the box.
		dataStr = GUI.TextArea(new Rect (10, 275, 300, 100), dataStr);
	}
	
	void onScannerMessage(string data)
	{
		Debug.Log("EasyCodeScannerExample - onScannerMessage data=:"+data);
		dataStr = data;
		// The 200 by 200 image is shown on the plane and then passed to decodeImage, whose result
		// arrives in onDecoderMessage.
		Texture2D img = EasyCodeScanner.getScannerImage(200,200);
		PlaneRender.material.mainTexture = img;
		EasyCodeScanner.decodeImage(-1, img);
	}
	
	void onScannerEvent(string eventStr)
	{
		Debug.Log("EasyCodeScannerExample - onScannerEvent:"+eventStr);
	}
	
	void onDecoderMessage(string data)
	{
		Debug.Log("EasyCodeScannerExample - onDecoderMessage data:"+data);
		dataStr = data;
	}
}
