/*
 * Drives the build screen's main controls: back and next navigation, the bank and bot cost labels,
 * the faction logos and the stat sliders. Start wires both buttons, finds the scene script, calls
 * Init and starts InitPanel. InitPanel waits frame by frame until the data manager, the current
 * bot and the shopping cart all exist, then subscribes to cart changes and fills the labels. After
 * that, Update polls the current bot every frame, copies its stats to the sliders, marks it clean,
 * and refreshes which navigation buttons are shown from the scene script's state.
 */
using UnityEngine;
using System.Collections;

public class BuildSceneMainPanel : PanelAbstract {
	
	public GameObject backButton;
	public GameObject nextButton;
	public UISlider armorSlider;
	public UISlider firePowerSlider;
	public UISlider speedSlider;
	public UILabel partCostLabel;
	public GameObject decepticonLogo;
	public GameObject autobotLogo;
	public UILabel bankLabel;
	public UILabel botCostLabel;
	
	BuildBotSceneScript _sceneScript;
	BotData _currentBot;
	UserData _user;
	/// <summary>
	/// Holds whether next was available at the last check, so the log line prints only when next
	/// changes from unavailable to available.
	/// </summary>
	bool nextActiveReported = false;
	
	void Start () {
		UIEventListener.Get(backButton).onPress += OnButtonPress;
		UIEventListener.Get(nextButton).onPress += OnButtonPress;
		_sceneScript = GameObject.Find("Main Game Object").GetComponent<BuildBotSceneScript>();
		Init ();
		StartCoroutine("InitPanel");
	}
	
	IEnumerator InitPanel() {
		// Any one of these can still be missing when Start runs, so setup waits a frame at a time
		// until all are present.
		while (!DataManager.GetIsReady() || DataManager.User.GetCurrentBot() == null || _sceneScript.GetShoppingCart() == null) {
    		yield return null;
		}
		
		_sceneScript.GetShoppingCart().CartChangeEvent += HandleCartChangeEvent;
		
		_user = DataManager.User;
		bankLabel.text = string.Format("{0:n0}", _user.GetAvailableCoins());
		botCostLabel.text = string.Format("{0:n0}", 0);
		ShowPreviousAndNextStates();
		HotSpot.SetAllVisible(true);
	}
	
	void HandleCartChangeEvent (object source, int cost) {
		botCostLabel.text = string.Format("{0:n0}", cost);
		// Shows coins left after the cart. For example, 5000 available with a cart cost of 1200
		// shows 3800, written with group separators by the "n0" format.
		bankLabel.text = string.Format("{0:n0}", (_user.GetAvailableCoins() - cost));
	}
	
	// Update is called once per frame
	void Update () {
		// The first non-null current bot is cached, and once it is set this line no longer
		// reassigns it.
		if (_currentBot == null && DataManager.User.GetCurrentBot() != null) {
			_currentBot = DataManager.User.GetCurrentBot();
		}
		
		if (_currentBot != null) {
			UpdateStats();
			// Stats are copied to the sliders every frame whether or not the bot changed, and the
			// bot is then marked clean.
			_currentBot.MarkAsClean();
		}

		ShowPreviousAndNextStates();
	}
	
	void UpdateStats() {
		decepticonLogo.SetActive(_currentBot.Faction == BotData.Factions.Decepticon);
		autobotLogo.SetActive(_currentBot.Faction == BotData.Factions.Autobot);
		armorSlider.sliderValue = _currentBot.GetShield();
		firePowerSlider.sliderValue = _currentBot.GetFirePower();
		speedSlider.sliderValue = _currentBot.GetSpeed();
	}
	
	/// <summary>
	/// Acts on release only. It refreshes the buttons at once instead of waiting for the next
	/// Update.
	/// </summary>
	void OnButtonPress(GameObject go, bool isDown) {
		if (!isDown) {
			if (go == backButton) {
				_sceneScript.PreviousState();
				ShowPreviousAndNextStates();
			} else if (go == nextButton) {
				_sceneScript.NextState();
				ShowPreviousAndNextStates();
			}
		}
	}
	
	public void ShowPreviousAndNextStates() {
		bool prev = _sceneScript.GetPreviousStateAvailable();
		bool next = _sceneScript.GetNextStateAvailable();
		BuildBotSceneScript.States curState = _sceneScript.GetCurrentState();
		
		if (next && !nextActiveReported) {
			print("enabled next button.  state: "+curState);
		}
		nextActiveReported = next;
		
		backButton.SetActive(prev);
		
		// Next stays hidden in the SaveBot, ChooseName and SaveBotConfirmation states, even when
		// the scene script reports a next state.
		nextButton.SetActive(next
			&& curState != BuildBotSceneScript.States.SaveBot
			&& curState != BuildBotSceneScript.States.ChooseName
				&& !(curState == BuildBotSceneScript.States.SaveBotConfirmation)
			);
	}
	
	void CleanupButton(GameObject btn) {
		if (btn == null) {
			return;
		}
		UIEventListener.Get(btn).onPress -= OnButtonPress;
	}
	
	void OnDestroy () {
		UIEventListener.Get(backButton).onPress -= OnButtonPress;
		UIEventListener.Get(nextButton).onPress -= OnButtonPress;
	}
	
}
