/*
 * An on-screen debug console drawn with IMGUI: text accumulates through AddLine or ShowLine, a key
 * toggles it, and buttons clear the text or copy it to the clipboard.
 */
using UnityEngine;

public class ConsoleOverlay : MonoBehaviour 
{
	public KeyCode toggleKey = KeyCode.Escape;
	
	private string _copy = string.Empty;
	private bool _isOn = false;

	// Use this for initialization
	void Start ()
	{	
	}
	
	public bool IsVisible {
		get {
			return _isOn;
		}
		set {
			_isOn = value;
		}
	}
	
	private static ConsoleOverlay _instance = null;
	// Using Mono Psuedo SingleTon Instance Method
	public static ConsoleOverlay Instance { get { return _instance; } }
	
	public static void Show()
	{
		Instance.IsVisible = true;
	}
	
	public static void Hide()
	{
		Instance.IsVisible = false;
	}
	
	void Awake()
	{
		// Each instance replaces the previous one, so the static methods use whichever woke last.
		_instance = this;
	}

	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown(toggleKey))
		{ 
       		_isOn = !_isOn;
		}
	}
	
	void OnGUI()
	{	
		// Nothing is drawn while hidden, but text still accumulates.
		if (!_isOn) return;
		
		GUI.Box(new Rect(10, 10, 600, 500), "Console");
		GUI.Label(new Rect(20, 20, 560, 490), _copy);

		// Clear button
		if(GUI.Button(new Rect(560, 20, 40, 20), "Clear")) 
		{
			ClearText();
		}
		
		// Copy button
		if(GUI.Button(new Rect(560, 50, 40, 20), "Copy")) 
		{
			// A throwaway TextEditor reaches the system clipboard: select all its content, then
			// copy.
			TextEditor t = new TextEditor();
    		t.content = new GUIContent(_copy);
			t.SelectAll();
			t.Copy();
		}
	}
	
	public static void ShowLine(string text)
	{
		Instance.AddLine(text);
		Show();
	}
	
	public void AddLine(string text)
	{
		// Each line is prefixed with a newline, so AddLine("a") on empty text gives "\na".
		_copy += "\n";
		_copy += text;
	}
	
	public void ClearText()
	{
		_copy = string.Empty;
	}
}
