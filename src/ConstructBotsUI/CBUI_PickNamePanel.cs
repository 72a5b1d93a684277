/*
 * Two-column name picker. The labels centered in each column are joined with the localized
 * "NameSelector.NameFormat" format into SelectedName. InitWithLocalizationPrefix fills the columns
 * with server name lists when the prefix is NAME_SELECTOR, and with localized comma-separated
 * lists otherwise or when the server reports an error. Update shows the forward button only while
 * a name is selected. Releasing forward raises NameChangedEvent (when sendChangeEvents is on) and
 * requests the next panel. Releasing close restores OriginalName and requests close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ConstructBotsUI {
	public delegate void	NameChangedHandler(object source, string name);

	public class CBUI_PickNamePanel : PanelAbstract {
		public GameObject closeButton;
		public GameObject forwardButton;
		public GameObject background;
		public UIDraggablePanel leftPanel;
		public UIDraggablePanel rightPanel;
		public UIGrid leftGrid;
		public UIGrid rightGrid;
		public UIScrollBar scrollBarLeft;
		public UIScrollBar scrollBarRight;
		public string localizationPrefix;
		public static string NAME_SELECTOR = "NameSelector";
		public static string BOT_SELECTOR = "BotSelector";
		
		UICenterOnChild _leftCenter;
		UICenterOnChild _rightCenter;
		
		public event NameChangedHandler NameChangedEvent;
		
		/// <summary>
		/// Value that SelectedName is reset to when the close button is released.
		/// </summary>
		public string OriginalName {
			set {
				_originalName = value;
			}
		}
		
		public string SelectedName {
			get {
				return _selectedName;
			}
		}
		
		string _originalName = string.Empty;
		string _selectedName = string.Empty;
		string _format = string.Empty;
		
		public bool sendChangeEvents;
		public bool randomizeNameSelection;
		
		void Awake() {
			forwardButton.SetActive(false);
			_format = Localization.instance.Get("NameSelector.NameFormat");
		}
		
		void Start() {
			Init();
			
			UIEventListener.Get(closeButton).onPress += OnButtonPress;
			UIEventListener.Get(forwardButton).onPress += OnButtonPress;
			if (background != null) {
				UIEventListener.Get(background).onPress += OnButtonPress;
			}
			
			_leftCenter = leftGrid.gameObject.GetComponent<UICenterOnChild>();
			_rightCenter = rightGrid.gameObject.GetComponent<UICenterOnChild>();
			
			_leftCenter.onFinished += OnCenteringFinished;
			_rightCenter.onFinished += OnCenteringFinished;
			
			scrollBarLeft.gameObject.SetActive(false);
			scrollBarRight.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Runs when either column finishes centering and recomputes the name from both centered
		/// labels. If either column has nothing centered, or either word is empty, the result is
		/// empty, which hides the forward button.
		/// </summary>
		public void OnCenteringFinished() {
			GameObject leftEntry = _leftCenter.centeredObject;
			GameObject rightEntry = _rightCenter.centeredObject;
			
			string result = string.Empty;
			
			if (leftEntry != null && rightEntry != null) {
				string leftWord = leftEntry.GetComponent<UILabel>().text;
				string rightWord = rightEntry.GetComponent<UILabel>().text;
				
				if (leftWord != string.Empty && rightWord != string.Empty) {
					result = string.Format(_format, leftWord, rightWord);
				}
			}
			
			_selectedName = result;
		}
		
		public void InitWithLocalizationPrefix(string prefix) {
			localizationPrefix = prefix;
			StartCoroutine(ReallyInitWithLocalizationPrefix());
		}
		
		/// <summary>
		/// Waits for the end of the frame before filling the columns. Recenter skips any centerer
		/// that Start has not fetched yet.
		/// </summary>
		IEnumerator ReallyInitWithLocalizationPrefix() {
			
			yield return new WaitForEndOfFrame();
			
			if (localizationPrefix == NAME_SELECTOR) {
				ServerHandler server = ServerHandler.instance;
				
				server.onError += OnGetUserNameError;
				server.onSuccess += OnGetUserNameSuccess;
				server.GetUserNameLists();
			}
			else {
				PopulateColumn(leftGrid, GetLeftList(), leftPanel);
				PopulateColumn(rightGrid, GetRightList(), rightPanel);
				Recenter();
			}
		} 
		
		/// <summary>
		/// The server response is expected to hold ArrayLists under "part1" and "part2". Copying at
		/// index 1 leaves index 0 of each column array null.
		/// </summary>
		void OnGetUserNameSuccess(Hashtable response) {
			ArrayList leftNames = response["part1"] as ArrayList;
			ArrayList rightNames = response["part2"] as ArrayList;
			string[] leftColumn = new string[leftNames.Count + 1];  // Note the extra element because the grabbing ignores the 1st element
			string[] rightColumn = new string[rightNames.Count + 1]; 
			leftNames.CopyTo(leftColumn, 1);
			rightNames.CopyTo(rightColumn, 1);
			PopulateColumn(leftGrid, leftColumn, leftPanel);
			PopulateColumn(rightGrid, rightColumn, rightPanel);
			Recenter();
		}
		
		/// <summary>
		/// On a server failure, falls back to the localized lists for the current prefix.
		/// </summary>
		void OnGetUserNameError(Hashtable response) {
			PopulateColumn(leftGrid, GetLeftList(), leftPanel);
			PopulateColumn(rightGrid, GetRightList(), rightPanel);
			Recenter();
		}
		
		void Recenter() {
			if (_leftCenter != null) {
				_leftCenter.Recenter();
			}
			if (_rightCenter != null) {
				_rightCenter.Recenter();
			}
		}

		void Update() {
			forwardButton.SetActive(_selectedName != string.Empty);
		}
		
		void dispatchName(string name) {
			if (sendChangeEvents && NameChangedEvent != null) {
				NameChangedEvent(this, name);
			}
		}
		
		void CleanupButton(GameObject btn) {
			UIEventListener.Get(btn).onPress -= OnButtonPress;			
		}
		
		/// <summary>
		/// Removing a handler that was never added leaves a C# event unchanged, so the server
		/// handlers are removed whether or not the name-selector path subscribed them.
		/// </summary>
		void OnDestroy() {
			UIEventListener.Get(closeButton).onPress -= OnButtonPress;
			UIEventListener.Get(forwardButton).onPress -= OnButtonPress;
			if (background != null) {
				UIEventListener.Get(background).onPress -= OnButtonPress;
			}
			_leftCenter.onFinished -= OnCenteringFinished;
			_rightCenter.onFinished -= OnCenteringFinished;
			
			ServerHandler server = ServerHandler.instance;
			server.onError -= OnGetUserNameError;
			server.onSuccess -= OnGetUserNameSuccess;
		}
		
		/// <summary>
		/// Acts only on release (isDown false). A background press matches neither branch and does
		/// nothing.
		/// </summary>
		void OnButtonPress(GameObject go, bool isDown) {
			if (!isDown) {
				if (go == closeButton) {
					_selectedName = _originalName;
					dispatchPanelStateEvent(PanelState.CloseRequested);
				}
				else if (go == forwardButton) {
					dispatchName(_selectedName);
					dispatchPanelStateEvent(PanelState.NextPanelRequested);
				}
			}
		}
		
		/// <summary>
		/// With randomizeNameSelection, index 0 of names is dropped. For example, ["x","a","b"]
		/// shows "a" and "b". Otherwise every entry is shown. Each entry becomes one PickerTextItem
		/// label under the grid, at scale 30 and local z of -1.
		/// </summary>
		void PopulateColumn(UIGrid grid, string[] names, UIDraggablePanel panel) {
			string[] shownNames;
			if (randomizeNameSelection) {
				shownNames = new string[names.Length - 1];
				for (int i = 1; i < names.Length; i++) {
					shownNames[i-1] = names[i];
				}
			} else {
				shownNames = new string[names.Length];
				names.CopyTo(shownNames, 0);
			}
			
			foreach (string name in shownNames) {
				GameObject go = Object.Instantiate(PrefabList.instance.PickerTextItem) as GameObject;
				UILabel lbl = go.GetComponent<UILabel>();
				lbl.text = name;
				go.transform.parent = grid.gameObject.transform;
				go.transform.localScale = new Vector3(30, 30, 1);
				go.transform.localPosition = new Vector3(0, 0, -1);
			}
			
			grid.Reposition();
			
			if (randomizeNameSelection) {
				// Random.Range with int arguments excludes the upper bound, so index runs from 0
				// to Length-1. For example, with 4 names and index 3, the drag amount is 0.75, so
				// it never reaches 1.
				int index = Random.Range(0, shownNames.Length);
				float dragAmount = (index * 1.0f)/shownNames.Length;
				
				panel.SetDragAmount(0, dragAmount, false);
			}
		}
		
		/// <summary>
		/// Reads "&lt;prefix&gt;.Names_Left" and splits it on the comma character (","[0] is that
		/// char). Spaces around entries are kept.
		/// </summary>
		string[] GetLeftList() {
			string list = Localization.instance.Get(string.Format("{0}.Names_Left", localizationPrefix));
			return list.Split(","[0]);
		}
		
		string[] GetRightList() {
			string list = Localization.instance.Get(string.Format("{0}.Names_Right", localizationPrefix));
			return list.Split(","[0]);
		}
	}
}
