/*
 * A name picker built from two snapping scroll columns of words, where the chosen name is the left
 * word and the right word joined by a space. Awake fills both columns, Start wires the listeners
 * and initializes the snap panels, and each snap change raises NameChangedEvent with the new name.
 * Closing sends the name set through SetOriginalName instead, then asks for the panel to close.
 */
using UnityEngine;

public class PickNamePanel : PanelAbstract
{
	public GameObject closeButton;
	public GameObject forwardButton;
	public GameObject background;
	
	public UIDraggablePanelSnap leftPanelSnap;
	public UIDraggablePanelSnap rightPanelSnap;
	
	public UIDraggablePanel leftPanel;
	public UIDraggablePanel rightPanel;

	public UIGrid leftGrid;
	public UIGrid rightGrid;
	
	public GameObject textItemPrefab;
	
	private string _originalName = string.Empty;
	private string _selectedName = string.Empty;
	
	public event ConstructBotsUI.NameChangedHandler NameChangedEvent;
	public string SelectedName { get { return _selectedName; } }
	
	void Awake()
	{
		// Filled in Awake so the items exist before Start initializes the snap panels that pick
		// from them.
		PopulateColumn(leftGrid, GetLeftList(), leftPanel);
		PopulateColumn(rightGrid, GetRightList(), rightPanel);
	}
	
	// Use this for initialization
	void Start ()
	{
		Init();
		
		// add close button listener
		UIEventListener.Get(closeButton).onPress += OnButtonPress;
		UIEventListener.Get(forwardButton).onPress += OnButtonPress;
		leftPanelSnap.SnapDragPanelChangeEvent += HandleSnapSnapDragPanelChangeEvent;
		rightPanelSnap.SnapDragPanelChangeEvent += HandleSnapSnapDragPanelChangeEvent;
		
		// The background is optional and shares the button handler.
		if(background != null) {
			UIEventListener.Get(background).onPress += OnButtonPress;
		}
		
		// initialize our left and right snap panels
		leftPanelSnap.Init();
		rightPanelSnap.Init();
		
		// update our selected name to be the default selected values of our columns
		dispatchName(getSelectedName());
	}
	
	public void SetOriginalName(string name)
	{
		_originalName = name;
	}
	
	private void HandleSnapSnapDragPanelChangeEvent (UIDraggablePanelSnap panel, GameObject selectedItem)
	{
		dispatchName(getSelectedName());
	}
	
	private void dispatchName(string name)
	{
		if(NameChangedEvent != null) {
			// _selectedName is refreshed from the current columns, not from name, and only while
			// someone listens; on close it keeps the columns' words while listeners receive the
			// original name.
			_selectedName = getSelectedName();
			NameChangedEvent(this, name);
		}
	}
	
	private string getSelectedName()
	{
		string first = leftPanelSnap.selectedItem.GetComponent<UILabel>().text;
		string second = rightPanelSnap.selectedItem.GetComponent<UILabel>().text;
		
		// "Robo" on the left and "Tank" on the right give "Robo Tank".
		return string.Format("{0} {1}", first, second);
	}
	
	private void CleanupButton(GameObject btn)
	{
		// Removes the press listener from a single button.
		UIEventListener.Get(btn).onPress -= OnButtonPress;
	}

	private void OnDestroy()
	{
		UIEventListener.Get(closeButton).onPress -= OnButtonPress;
		UIEventListener.Get(forwardButton).onPress -= OnButtonPress;
		if(background != null) {
			UIEventListener.Get(background).onPress -= OnButtonPress;
		}
		
		leftPanelSnap.SnapDragPanelChangeEvent -= HandleSnapSnapDragPanelChangeEvent;
		rightPanelSnap.SnapDragPanelChangeEvent -= HandleSnapSnapDragPanelChangeEvent;
	}
	
	private void OnButtonPress(GameObject go, bool isDown)
	{
		// Acts on release only, and only for the close button; forward and background presses
		// arrive here but change nothing.
		if(!isDown) {
			if (go == closeButton) {
				// dispatch place holder name
				dispatchName(_originalName);
				dispatchPanelStateEvent(PanelState.CloseRequested);
			}		
		}
	}
	
	private void PopulateColumn(UIGrid grid, string[] names, UIDraggablePanel panel)
	{
		foreach(string str in names) {
			GameObject go = Instantiate(textItemPrefab) as GameObject;
			UILabel lbl = go.GetComponent<UILabel>();
			lbl.text = str;
			// Each label is parented to the grid, scaled to 30 and set slightly forward on z;
			// Reposition then lays the children out.
			go.transform.parent = grid.gameObject.transform;
			go.transform.localScale = new Vector3(30f, 30f, 1f);
			go.transform.localPosition = new Vector3(0, 0, -1f);
		}
		
		grid.Reposition();
	}
	
	private string[] GetLeftList()
	{
        // A new array is built on each call, and the words are shown exactly as written.
        return new string[] {
        	"Agent", "Basher", "Burrito", "Butter", "Carbon", "Circuit",
            "Coconut", "Courageous", "Cranky", "Crush", "Cyber", "Demolish",
            "Dill", "Electro", "Engine", "Galactic", "Gear", "Inferno",
            "Loyal", "Magno", "Masher", "Mega", "Metallic", "Noble", "Pickle",
            "Plasma", "Power", "Pro", "Professor", "Red", "Rhino", 
            "Road", "Robo", "Rocket", "Sergeant", "Shiny", "Shred",
            "Smash", "Smelly", "Solus", "Speed", "Steadfast", "Stealth",
            "Swift", "Thump", "Thunder", "Turbo", "Ukelele", "Ultimate",
            "Ultra", "Wrench",
        };
	}
	
	private string[] GetRightList()
	{
		return new string[] {
			"Armor", "Arms", "Auto", "Banish", "Beast", "Blaster ", "Bolt",
			"Bot", "Construct", "Crusher ", "Destroyer ", "Doom", "Exploder ",
			"Fire", "Guard ", "Hunter", "Infantry ", "Leader", "Legend",
			"Lieutenant ", "Lightning", "Lock", "Machine", "Master", "Matrix",
			"Noodles", "Pancake", "Prime ", "Racer", "Rash", "Recruit",
			"Scout ", "Shock", "Shot", "Side", "Slam", "Soldier", "Soldier ",
			"Spy", "Squash", "Tacos", "Tank", "Toast", "Tron ", "Voyager ", "Warrior ",
			"Wave", "Winder", "Wing", "Wired", "Wrecker"
		};
	}
}
