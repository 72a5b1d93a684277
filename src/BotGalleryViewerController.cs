/*
 * Shows one bot's faction logo, stat sliders and name, and turns clicks on its three buttons into
 * a single BotGalleryEvent carrying this viewer, its bot data and which button was pressed. Awake
 * blanks the display, Init stores the data, hooks the buttons and fills the display when data is
 * present, and OnDestroy unhooks the buttons.
 */
using UnityEngine;



public class BotGalleryViewerController : MonoBehaviour {
	
	public delegate void BotGalleryHandler(object source, BotData data, EventTypes eventType);
	
	public enum EventTypes
	{
		Null,
		Build,
		Battle,
		ViewParts
	}
	
	public event BotGalleryHandler BotGalleryEvent;
	
	public GameObject buildButton;
	public GameObject battleButton;
	public GameObject partListButton;
	public UISlider armorStatSlider;
	public UISlider firepowerStatSlider;
	public UISlider speedStatSlider;
	public UILabel botNameLabel;
	public UILabel winLossLabel;
	
	public MeshRenderer planeMeshRenderer;
	
	public UITexture botTextureHolder;
	
	public GameObject autobotLogo;
	public GameObject decepticonLogo;
	
	private BotData _data;
	
	void Awake()
	{
		autobotLogo.SetActive(false);
		decepticonLogo.SetActive(false);
		
		winLossLabel.text = string.Empty;
		botNameLabel.text = string.Empty;
		
		armorStatSlider.sliderValue = 0;
		firepowerStatSlider.sliderValue = 0;
		speedStatSlider.sliderValue = 0;
	}
	
	void Start()
	{
		
	}
	
	public void Init(BotData data)
	{
		_data = data;
		
		UIEventListener.Get(buildButton).onClick += OnButtonClick;
		UIEventListener.Get(battleButton).onClick += OnButtonClick;
		UIEventListener.Get(partListButton).onClick += OnButtonClick;
			
		// The buttons are hooked even when data is null, so clicks still raise events carrying
		// null data.
		if (_data == null)
			return;
						
		// Each logo appears only for its own faction; a bot of any other faction shows neither.
		autobotLogo.SetActive(_data.Faction == BotData.Factions.Autobot);
		decepticonLogo.SetActive(_data.Faction == BotData.Factions.Decepticon);
		
		armorStatSlider.sliderValue = _data.GetShield();
		firepowerStatSlider.sliderValue = _data.GetFirePower();
		speedStatSlider.sliderValue = _data.GetSpeed();
		
		botNameLabel.text = _data.Name;
	}
		
	private void OnButtonClick(GameObject go)
	{
		// A click from any other object raises the event with type Null.
		EventTypes type = EventTypes.Null;
		
		if (go == buildButton)
		{
			type = EventTypes.Build;
		}
		else if (go == battleButton)
		{
			type = EventTypes.Battle;
		}
		else if (go == partListButton)
		{
			type = EventTypes.ViewParts;
		}
		
		// Raising is skipped when nothing has subscribed.
		if (BotGalleryEvent != null)
		{
			BotGalleryEvent(this, _data, type);
		}
	}
	
	void OnDestroy()
	{
		UIEventListener.Get(buildButton).onClick -= OnButtonClick;
		UIEventListener.Get(battleButton).onClick -= OnButtonClick;
		UIEventListener.Get(partListButton).onClick -= OnButtonClick;
	}
}
