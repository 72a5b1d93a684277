/*
 * Lists the parts that can go in one socket as a vertical column of part info views, with a color
 * panel as a child. Init(parent, socket) comes first: it reparents the panel, hooks the close
 * button, finds the scene script and part manager, saves the scroll clip range, builds the color
 * panel and starts AdditionalInits. That coroutine waits for the shopping cart, subscribes to bot
 * changes, and builds one PartData per XML node. It lays out parts that prefer this socket first,
 * each group sorted by price, and ends the column with a spacer. Closing the panel commits the
 * choice through the part manager. The _infoViews list is shared by the layout, the equip queries
 * and ClearParts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuildScenePartPanel : PanelAbstract {
	public Transform colorPanelPrefab;
	public Transform partInfoView;
	public Transform partInfoSpacerView;
	public Transform partInfoViewParent;
	public GameObject closeButton;
	public UILabel bankLabel;
	public UIPanel partHolder;
	public UIScrollBar _scrollBar;
	
	BuildSceneColorPanel _colorPanel;
	BuildBotSceneScript _sceneScript;
	BotPartManager _botPartManager;
	/// <summary>
	/// Captured in Init so ClearParts can restore the scroll area to its starting clip.
	/// </summary>
	Vector4 _clipRange;
	List<Transform> _infoViews = new List<Transform>();
	string _currentSocketId;
	Socket _socket;
	
	public BuildSceneColorPanel colorPanel {
		get {
			return _colorPanel;
		}
	}
	
	void Awake () {
	}	
	
	void Start () {
	}	
	
	public void Init(Transform parent, Socket socket) {
		_socket = socket;
		transform.parent = parent;
		base.Init();
		if (closeButton != null) {
			UIEventListener.Get(closeButton).onPress += OnButtonPress;
		}
			_sceneScript = GameObject.Find("Main Game Object").GetComponent<BuildBotSceneScript>();
			
			_botPartManager = _sceneScript.botPartManager;
			_clipRange = partHolder.clipRange;
			// The prefab's local scale, position and rotation are saved before reparenting.
			// Setting Transform.parent keeps the world transform and so changes the local values;
			// they are reapplied afterwards.
			Transform col = (Instantiate(colorPanelPrefab) as Transform);
			Vector3 scale = col.localScale;
			Vector3 pos = col.localPosition;
			Quaternion rot = col.localRotation;
			_colorPanel = col.gameObject.GetComponent<BuildSceneColorPanel>();
			UIAnchor ui = col.gameObject.GetComponent<UIAnchor>();
			// Anchors the color panel to this panel's UIPanel instead of to whatever it would find
			// itself.
			ui.panelContainer = gameObject.GetComponent<UIPanel>();
			col.parent = transform;
			col.localScale = scale;
			col.localPosition = pos;
			col.localRotation = rot;
			_colorPanel.Init();
			
			StartCoroutine("AdditionalInits");
	}
	
	IEnumerator AdditionalInits() {
        while (_sceneScript.GetShoppingCart() == null) {
			yield return null;
		}
		
		
		_sceneScript.BotChangeEvent += HandleBotChangeEvent;
			
			XMLNodeList parts = DataManager.Instance.GetPartsForSocket(_socket);
			List<PartData> partsList = new List<PartData>();
            
	
			foreach (XMLNode node in parts) {
					// When the node's id matches the part attached to this socket, that attached
					// PartData object is listed instead of a new one built from the node. This
					// lets the object comparisons in AddPart and HandleBotChangeEvent find it.
					PartData equippedPart = _sceneScript.GetPartFromAttached(_socket.id);					
				if (equippedPart != null && equippedPart.id == node.GetValue("@id")) {
						partsList.Add(equippedPart);
					} else {
						PartData part = new PartData(node, _socket.id);
						partsList.Add(part);
					}
			}
            
		// Parts whose preferred socket is this one are placed before all others.
		List<PartData> matchingList = new List<PartData>();
		List<PartData> unmatchingList = new List<PartData>();
		foreach (PartData p in partsList) {
			if (p.GetMatchesPreferredSocketId(_socket.id)) {
				matchingList.Add(p);
			} else {
				unmatchingList.Add(p);
			}
		}
		
		matchingList.Sort ( ComparePartsByPrice );
		unmatchingList.Sort ( ComparePartsByPrice );
		
		foreach (PartData p in matchingList) {
			AddPart(p);
		}
		
		foreach (PartData p in unmatchingList) {
			AddPart(p);
		}
			
            AddSpacer();
	}
	
    /// <summary>
    /// Nulls sort first, and non-null parts sort by price from highest to lowest. For example,
    /// prices 100, 300 and 200 sort to 300, 200, 100, because x.price &lt; y.price returns 1 and
    /// places x after y.
    /// </summary>
    private int ComparePartsByPrice(PartData x, PartData y) {
        if (x == null) {
		    if (y == null) {
			    return 0;
		    } else {
			    return -1;
            }
        } else {
            if (y == null) {
                return 1;
            } else {
                if (x.price == y.price) {
                    return 0;
                } else {
                    if (x.price < y.price) {
				        return 1;
			        } else {
				        return -1;
                    }
                }
            }
        }
	}
	
	/// <summary>
	/// Each view is marked equipped exactly when the cart's part list contains its part, and the
	/// bank label is then refreshed.
	/// </summary>
	void HandleBotChangeEvent () {
		ShoppingCart cart = _sceneScript.GetShoppingCart();
		List<PartData> parts = cart.GetParts();
		foreach (Transform current in _infoViews) {
			PartInfoViewScript view = current.gameObject.GetComponent<PartInfoViewScript>();
			view.SetEquipped(parts.Contains(view.GetPartData()));
		}
		
		UpdateBank();
	}
	
	void OnDestroy () {
		_sceneScript.BotChangeEvent -= HandleBotChangeEvent;
	}
	
	public override void Show () {
		// A repeated Show while already showing skips both the bank refresh and the base show.
		if (_isShowing) {
			return;
		}
		UpdateBank();
		base.Show();
	}
	
	public void UpdateBank() {
		bankLabel.text = _sceneScript.GetMoneyAvailable().ToString();
	}
	
	/// <summary>
	/// A null part clears every view. Otherwise views are matched by id, so every view with that id
	/// is marked equipped.
	/// </summary>
	public void SetEquipped (PartData part) {
		foreach (Transform current in _infoViews) {
			PartInfoViewScript cur = current.gameObject.GetComponent<PartInfoViewScript>();
			if (part == null) {
				cur.SetEquipped(false);
			} else {
				cur.SetEquipped(cur.GetPartData().id == part.id);
			}
		}
	}
	
	private PartData FindEquippedPart() {
		foreach (Transform current in _infoViews) {
			PartInfoViewScript cur = current.gameObject.GetComponent<PartInfoViewScript>();
			if (cur.GetIsEquipped()) {
				return cur.GetPartData();
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Finds the first view that was equipped when the panel opened but is no longer equipped,
	/// which is the part being swapped out.
	/// </summary>
	private PartData FindPreviouslyEquippedPart() {
		foreach (Transform current in _infoViews) {
			PartInfoViewScript cur = current.gameObject.GetComponent<PartInfoViewScript>();
			if (cur.equippedAtStart && !cur.GetIsEquipped()) {
				return cur.GetPartData();
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Acts on release of the close button. The old part goes back to inventory first. The new part
	/// is then taken from inventory, the socket is cleared, and the new part is added.
	/// </summary>
	void OnButtonPress(GameObject btn, bool isDown) {
		if (!isDown && btn == closeButton) {
					PartData currentPart = FindEquippedPart();
					PartData prevPart = FindPreviouslyEquippedPart();
					
					if (prevPart != null) {
						_botPartManager.MoveToInventory(prevPart);
						
					}
					
					if (currentPart != null) {
						_botPartManager.RemoveFromInventory(currentPart);
						_botPartManager.ClearParts(currentPart.socketId, true);
						_botPartManager.AddPart(currentPart);
						
						//animate
						if (Random.value > .6f) {
							_sceneScript.PlayBotPartAnimationAfterDelay(_socket);
						} else {
							HotSpot.SetAllVisible(true);
						}
						
						TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_PART_ADD, 
							TrackingUtilWrapper.SECTION_BUILD,
							currentPart.id, string.Empty);
					} else {
						HotSpot.SetAllVisible(true);
					}
				
Hide();
			
		}
	}

	/// <summary>
	/// Destroys every part view and returns the scroll holder to its starting position and clip
	/// range, ready for a new list.
	/// </summary>
	public void ClearParts() {
		foreach (Transform part in _infoViews) {
			Destroy(part.gameObject);
		}
		_infoViews.Clear();

		partHolder.gameObject.transform.localPosition = Vector3.zero;
		partHolder.clipRange = _clipRange;
	}
    
	void AddPart(PartData part) {
        
        if (part != null) {
			if (_currentSocketId != part.socketId) {
				_currentSocketId = part.socketId;
			}
		}
		
        Transform instance = (Transform)Instantiate(partInfoView);
		_infoViews.Add(instance);
        // Rows stack downward from y 223 in steps of 189: the first view sits at 223, the second
        // at 34 and the third at -155.
        float newY = 223f + (-189f * (_infoViews.Count - 1));
        Vector3 pos = instance.transform.localPosition;
        pos.y = newY;
        
            instance.parent = partInfoViewParent;
            instance.localPosition = pos;
            instance.localScale = new Vector3(1,1,1);

            PartInfoViewScript script = instance.gameObject.GetComponent<PartInfoViewScript>();
            // A view starts equipped only when the cart's part in this socket is this same
            // PartData compared with ==, which the reuse in AdditionalInits makes possible.
            bool equipped = (_sceneScript.GetShoppingCart().GetPartInSocket(part.socketId) == part);
            script.Init(part, this, _botPartManager,equipped);
            script.OnInsufficientFunds += OnInsufficientFunds;
	}
	
	/// <summary>
	/// Opens the need-funds panel beside this one, under the same parent, and listens for its
	/// request to view product codes.
	/// </summary>
	private void OnInsufficientFunds() {
		// enable the fund panel.
		
		GameObject needFundsPanel = ConstructBotsUI.PanelUtil.instance.instantiateAndScalePanel(ConstructBotsUI.PrefabList.instance.needFundsPrefab, transform.parent);
		Vector3 pos = needFundsPanel.transform.localPosition;
		pos.z = -101f;
		needFundsPanel.transform.localPosition = pos;
		
		ConstructBotsUI.NeedFundsController nfc = needFundsPanel.GetComponent<ConstructBotsUI.NeedFundsController>();
		nfc.onViewProductCodes += OnViewProductCodes;
	}
	
	/// <summary>
	/// Closes the need-funds panel that raised the request, then opens the product codes panel one
	/// unit further along z at -102.
	/// </summary>
	private void OnViewProductCodes(GameObject gObj) {
		ConstructBotsUI.PanelUtil.instance.closePanel(gObj);
		ConstructBotsUI.PanelUtil.instance.instantiateAndScalePanel(ConstructBotsUI.PrefabList.instance.productCodesPrefab, transform.parent, new Vector3(0,0,-102f));
	}
	
	void AddSpacer () {
		Transform instance = (Transform)Instantiate(partInfoSpacerView);
		// Takes the slot after the last view. With three views, y is 223 - 3 × 189 = -344.
		float newY = 223f + (-189f * (_infoViews.Count));
		Vector3 pos = instance.transform.localPosition;
		pos.y = newY;
		
		instance.parent = partInfoViewParent;
		instance.localPosition = pos;
		instance.localScale = new Vector3(1,1,1);
	}
}
