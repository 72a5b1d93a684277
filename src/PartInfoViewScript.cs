/*
 * Shows one part in the build scene's part list: a 3D thumbnail, the dominant-stat icon, the owned
 * count, the price, and buttons that change with the part's state (unowned, owned or equipped).
 * Init must run before the buttons are used, since it supplies the part data, the owning panel and
 * the part manager. Releasing a button routes to purchase, equip, remove or recolor. These go
 * through the build scene script and the panel. The shared color panel's events recolor the part
 * and rebuild its thumbnail.
 */
using ConstructBotsUI;
using UnityEngine;

public class PartInfoViewScript : MonoBehaviour
{
    /// <summary>
    /// Raised by PurchasePart when the scene's available money is below the part's price.
    /// </summary>
    public delegate void InsufficientFundsHandler();

    /// <summary>
    /// Set by Init; every button action and thumbnail rebuild reads it.
    /// </summary>
    private PartData _data = null;

	private DataManager                     _dataManager;
	private BotPartManager					_partManager = null;
	private BuildBotSceneScript				_sceneScript;
	private BuildScenePartPanel				_panel;
    /// <summary>
    /// True when the part was attached at Init and not merely sitting in the shopping cart.
    /// </summary>
    private bool _isInitiallyEquipped = false;
    /// <summary>
    /// Set when the part is attached at Init, so the next purchase or equip does not pop up the
    /// color panel; either action clears it again.
    /// </summary>
    private bool _overrideColorPanelOpenEvent = false;

    public GameObject purchaseButton;
    public GameObject equipButton;
    public GameObject removeButton;
    public GameObject editColorButton;

    public GameObject armorIcon;
    public GameObject speedIcon;
    public GameObject attackIcon;
    public GameObject newItemIndicator;
	public GameObject itemCountBG;
	
    public Transform partHolder;
    public UITexture partTexture;
    public UILabel itemCountLabel;
    public UILabel itemNameLabel;
    public UILabel itemCostLabel;

    private enum State
    {
        Unowned,
        Owned,
        Equipped
    }

    public event InsufficientFundsHandler OnInsufficientFunds;

    #region Properties

    /// <summary>
    /// Reads the Remove button's visibility, which SetStateView turns on only in the Equipped
    /// state.
    /// </summary>
    public bool GetIsEquipped()
    {
        return removeButton.activeSelf;
    }

    public PartData GetPartData()
    {
        return _data;
    }

    #endregion Properties

    #region Unity

    // Use this for initialization
    private void Start()
    {
        // Needs an object named "Main Game Object" with a BuildBotSceneScript in the scene, or the
        // lookup fails here.
        _sceneScript = GameObject.Find("Main Game Object").GetComponent<BuildBotSceneScript>();
        UIEventListener.Get(purchaseButton).onPress += OnButtonPress;
		UIEventListener.Get(editColorButton).onPress += OnButtonPress;
		UIEventListener.Get(removeButton).onPress += OnButtonPress;
		UIEventListener.Get(equipButton).onPress += OnButtonPress;
    }

    // Update is called once per frame
    private void Update()
    {
    }

    #endregion Unity

    #region Private Functions

    /// <summary>
    /// Each state shows a fixed button set: Equipped shows Remove and Edit Color, Owned shows
    /// Equip, Unowned shows Purchase.
    /// </summary>
    private void SetStateView(State state)
    {
        switch (state)
        {
            case State.Equipped:
                equipButton.SetActive(false);
                purchaseButton.SetActive(false);
                removeButton.SetActive(true);
                editColorButton.SetActive(true);
                break;

            case State.Owned:
                equipButton.SetActive(true);
                purchaseButton.SetActive(false);
                removeButton.SetActive(false);
                editColorButton.SetActive(false);
                break;

            case State.Unowned:
                equipButton.SetActive(false);
                purchaseButton.SetActive(true);
                removeButton.SetActive(false);
                editColorButton.SetActive(false);
                break;

            default:
                break;
        }
    }

    #endregion Private Functions

    #region Public Functions

    public void SetEquipped(bool equipped)
    {
        if (equipped)
        {
            SetStateView(State.Equipped);
        }
        else
        {
            // A part that started out equipped counts as available even if the manager reports it
            // unavailable, so removing it offers Equip rather than Purchase.
            bool available = _partManager.GetPartAvailable(_data) || _isInitiallyEquipped;

            if (available)
            {
                SetStateView(State.Owned);
            }
            else
            {
                SetStateView(State.Unowned);
            }
        }
    }

    public bool equippedAtStart
    {
        get
        {
            return _isInitiallyEquipped;
        }
    }

    public void Init(
        PartData data,
        BuildScenePartPanel panel,
        BotPartManager partManager,
        bool inShoppingCart
        )
    {
		_partManager = partManager;
        _panel = panel;
        _dataManager = DataManager.Instance;
        _data = data;


        // An icon shows only for a positive stat strictly greater than both others. For example,
        // armor 3, attack 3 and speed 1 tie, so no icon is shown.
        armorIcon.SetActive(_data.GetArmor() > 0 && _data.GetArmor() > _data.GetSpeed() && _data.GetArmor() > _data.GetAttack());
        attackIcon.SetActive(_data.GetAttack() > 0 && _data.GetAttack() > _data.GetSpeed() && _data.GetAttack() > _data.GetArmor());
        speedIcon.SetActive(_data.GetSpeed() > 0 && _data.GetSpeed() > _data.GetArmor() && _data.GetSpeed() > _data.GetAttack());

        bool available = _partManager.GetPartAvailable(_data);
        purchaseButton.SetActive(!available);
        equipButton.SetActive(available);

        bool attached = _partManager.GetIsPartAttached(_data);
        // Being attached while in the shopping cart does not count as initially equipped, so an
        // unpurchased cart part can still fall back to Unowned.
        _isInitiallyEquipped = attached && !inShoppingCart;

        if (attached)
        {
            _overrideColorPanelOpenEvent = true;
        }

        SetEquipped(attached);
        
        // Finally, set the label to be the same as the part name in the spreadsheet
        itemNameLabel.text = _data.partSet;

        // item count and new indicators
        int itemCount = _dataManager.GetUserData().GetNumberOfPartsOwned(_data);
        // A count of zero hides the count, its background and the new marker. Otherwise a new part
        // shows the new marker instead of the count background.
        itemCountLabel.gameObject.SetActive(itemCount > 0);
        if (itemCount == 0)
        {
            newItemIndicator.SetActive(false);
            itemCountBG.SetActive(false);
        }
        else
        {
            itemCountLabel.text = string.Format("{0}", itemCount);
            bool isNew = _partManager.GetPartIsNew(_data);
            newItemIndicator.SetActive(isNew);
            itemCountBG.SetActive(!isNew);
        }

        // Update the thumbnail image
        UpdatePartThumbnail();

        // Show the individual part cost
        itemCostLabel.text = string.Format("{0:n0}", _data.price);
    }

	void RemovePartThumbnail()
	{
		// Collects every child of partHolder before destroying any, so the old thumbnail goes away
		// before UpdatePartThumbnail builds a new one.
		if(partHolder.childCount > 0)
		{
			Transform[] allChildren = new Transform[partHolder.childCount];
			for(int i = 0; i < partHolder.childCount; i++)
			{
				allChildren[i] = partHolder.GetChild(i);
			}
			foreach(Transform child in allChildren)
			{
				Destroy(child.gameObject);
			}
        }
    }

    private void UpdatePartThumbnail()
    {
        // Parts with thumbnail data get their stored position, scale and rotation; others are only
        // centered on the holder.
        GameObject thumbPart = BotPartManager.BuildPart(_data, partHolder);

        if (_data.GetHasThumbData())
        {
            thumbPart.transform.localPosition = _data.GetThumbLoc();
            thumbPart.transform.localScale = _data.GetThumbScale();
            thumbPart.transform.localRotation = _data.GetThumbRot();
        }
        else
        {
            thumbPart.transform.localPosition = Vector3.zero;
        }
        
        // Squashes the holder's depth to 0.01 so the 3D part draws almost flat in the UI.
        partHolder.localScale = new Vector3(1f, 1f, 0.01f);
    }

    private void OnButtonPress(GameObject btn, bool isDown)
    {
        // Acts only on release, so one tap triggers one action.
        if (isDown)
        {
            return;
        }
    
        if (btn == editColorButton)
        {
            ShowColorPanel();
        }
        else if (btn == removeButton)
        {
            _sceneScript.RemovePart(_data);
        }
        else if (btn == purchaseButton)
        {
            PurchasePart();
        }
        else if (btn == equipButton)
        {
            EquipPart();
        }
    }

    private void PurchasePart()
    {
        // If money is short, nothing else changes; listeners are told only if any are subscribed.
        if(_sceneScript.GetMoneyAvailable() < _data.price)
        {
            if(OnInsufficientFunds != null)
            {
                OnInsufficientFunds();
            }
        }
        else
        {
            // Clears whatever occupies the same socket before adding this part to the cart. The
            // panel then marks it equipped and refreshes the bank.
            _sceneScript.ClearParts(_data.socketId);
            _sceneScript.AddPartToCart(_data);
            _panel.SetEquipped(_data);
            _panel.UpdateBank();

            if (!_overrideColorPanelOpenEvent)
            {
                ShowColorPanel();
            }

            _overrideColorPanelOpenEvent = false;
        }
    }

    private void EquipPart()
    {
        if (!_overrideColorPanelOpenEvent)
        {
            ShowColorPanel();
        }

        _overrideColorPanelOpenEvent = false;

        _panel.SetEquipped(_data);

        // Equipping clears the part's new flag.
        _data.isNew = false;
    }

    private void ShowColorPanel()
    {
        // remove first in case it is already listening, so we don't get two events
        _panel.colorPanel.ColorPanelEvent -= OnColorPanelEvent;
        // Removing the handler first keeps it registered once even if the panel is opened
        // repeatedly.
        _panel.colorPanel.ColorPanelEvent += OnColorPanelEvent;
        Color partColor = _data.GetColor();
        _panel.colorPanel.Show(Colors.GetColorName(partColor));
    }
    
    private void OnColorPanelEvent(object source, BuildSceneColorPanel.ColorPanelEventType type, Color color, Colors.ColorNames colorName)
    {
        switch (type)
        {
            // A color change stores the color on the part data, tracks it, and rebuilds the
            // thumbnail in the new color.
            case BuildSceneColorPanel.ColorPanelEventType.ColorChanged:
                _data.SetColor(color);
                TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_COLOR, TrackingUtilWrapper.SECTION_BUILD, colorName.ToString (), string.Empty);
                RemovePartThumbnail();
                UpdatePartThumbnail();
                break;
            case BuildSceneColorPanel.ColorPanelEventType.PanelClosed:
                // Stops listening once the panel closes, so later color changes made for other
                // parts do not reach this one.
                _panel.colorPanel.ColorPanelEvent -= OnColorPanelEvent;
                break;
            default:
                break;
        }
    }
    #endregion Public Functions

    void OnDestroy()
    {
        UIEventListener.Get(purchaseButton).onPress   -= OnButtonPress;
        UIEventListener.Get(equipButton).onPress  -= OnButtonPress;
        UIEventListener.Get(editColorButton).onPress  -= OnButtonPress;
        UIEventListener.Get(removeButton).onPress     -= OnButtonPress;
        _panel.colorPanel.ColorPanelEvent     -= OnColorPanelEvent;
    }
}
