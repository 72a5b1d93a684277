/*
 * Single-column picker for security questions from Questions.instance. Each label gets an
 * IDComponent carrying the question id, so the selection is identified by id rather than by text.
 * Setting id fills both the selected and the original value. Update shows the forward button
 * whenever the selected id is not -1. When centering finishes, and again when forward is released,
 * the centered label's id and text are stored and QuestionChangedEvent is raised (when
 * sendChangeEvents is on). Both buttons request close rather than a next panel.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ConstructBotsUI {
	public delegate void    QuestionChangedHandler(object source, string question, int id);

	public class CBUI_PickQuestionPanel : PanelAbstract {
		public GameObject closeButton;
		public GameObject forwardButton;
		public GameObject background;
		public UIDraggablePanel leftPanel;
		public UIGrid leftGrid;
		public UIScrollBar _scrollbar;

		private UICenterOnChild _leftCenter;

		public event QuestionChangedHandler QuestionChangedEvent;

		/// <summary>
		/// The getter returns the current selection, which centering can change. The setter also
		/// records the starting value.
		/// </summary>
		public int id {
			get {
				return _selectedID;
			}
			set
			{
				_selectedID = value;
				_originalID = value;
			}
		}

		public string question {
			get
			{
				return _selectedQuestionText;
			}
		}

		int _originalID = -1;
		int _selectedID = -1;
		string _selectedQuestionText = string.Empty;
		string _format = string.Empty;

		public bool sendChangeEvents;

		void Awake()
		{
			forwardButton.SetActive(false);
			_format = Localization.instance.Get("NameSelector.NameFormat");
		}

		void Start()
		{
			Init();

			UIEventListener.Get(closeButton).onPress += OnButtonPress;
			UIEventListener.Get(forwardButton).onPress += OnButtonPress;
			if (background != null) {
				UIEventListener.Get(background).onPress += OnButtonPress;
			}

			_leftCenter = leftGrid.gameObject.GetComponent<UICenterOnChild>();
			
			_leftCenter.onFinished += OnCenteringFinished;
			
			PopulateColumn(leftGrid, GetLeftList(), leftPanel);
			
			_scrollbar.gameObject.SetActive(false);
		}

		void Update()
		{
			// -1 means nothing has been selected or assigned yet, so the forward button stays
			// hidden.
			forwardButton.SetActive(id != -1);
		}

		/// <summary>
		/// Assumes a centered object exists and carries both an IDComponent and a UILabel, which
		/// PopulateColumn adds to every item.
		/// </summary>
		void OnCenteringFinished()
		{
			_selectedID = _leftCenter.centeredObject.GetComponent<IDComponent>().id;
			_selectedQuestionText = _leftCenter.centeredObject.GetComponent<UILabel>().text;

			dispatchName(_selectedQuestionText, _selectedID);
		}

		void dispatchName(string name, int id) {
			if (sendChangeEvents && QuestionChangedEvent != null) {
				QuestionChangedEvent(this, name, id);
			}
		}

		int getSelectedID()
		{
			return _leftCenter.centeredObject.GetComponent<IDComponent>().id;
		}

		void CleanupButton(GameObject btn) {
			UIEventListener.Get(btn).onPress -= OnButtonPress;			
		}
		
		void OnDestroy() {
			UIEventListener.Get(closeButton).onPress -= OnButtonPress;
			UIEventListener.Get(forwardButton).onPress -= OnButtonPress;
			if (background != null) {
				UIEventListener.Get(background).onPress -= OnButtonPress;
			}
			_leftCenter.onFinished -= OnCenteringFinished;
		}
		
		/// <summary>
		/// On release of forward, re-reads the centered item so the dispatched id and text match
		/// what is on screen, even without a prior centering callback.
		/// </summary>
		void OnButtonPress(GameObject go, bool isDown) {
			if (!isDown) {
				if (go == closeButton) {
					dispatchPanelStateEvent(PanelState.CloseRequested);
				}
				else if (go == forwardButton) {
					_selectedID = getSelectedID();
					_selectedQuestionText = _leftCenter.centeredObject.GetComponent<UILabel>().text;
					dispatchName(_selectedQuestionText, _selectedID);
					dispatchPanelStateEvent(PanelState.CloseRequested);
				}
			}
		}
		
		void PopulateColumn(UIGrid grid, List<QuestionData> questions, UIDraggablePanel panel) {
			
			foreach (QuestionData question in questions) {
				GameObject go = Object.Instantiate(PrefabList.instance.PickerTextItem) as GameObject;
				UILabel lbl = go.GetComponent<UILabel>();
				// A line width of 700 wraps long question texts inside the label.
				lbl.lineWidth = 700;
				lbl.text = question.text;

				//add an id component so the selection is identified by id instead of the text.
				IDComponent idComponent = go.AddComponent<IDComponent>();
				idComponent.id = question.id;

				go.transform.parent = grid.gameObject.transform;
				go.transform.localScale = new Vector3(30, 30, 1);
				go.transform.localPosition = new Vector3(0, 0, -1);
			}
			
			grid.Reposition();
		}
		
		List<QuestionData> GetLeftList() {
			return Questions.instance.GetQuestions();
		}
		
	}
}
