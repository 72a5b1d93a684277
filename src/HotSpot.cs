using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tappable marker for a socket. Every instance is kept in a static list so all of them can be
/// shown or locked together.
/// </summary>
public class HotSpot : MonoBehaviour {
	public delegate void HotSpotHandler ( HotSpot hotspot ,Socket socket );
	public event HotSpotHandler OnHotSpotEvent;	
	public BotPartManager botPartManager;
	public Transform socket;
	public AudioClip clickSound;
	static List<HotSpot> _allHotspots;
	Socket _socket;
	int _childCount;
	float _volume;
	bool _touchEnabled = true;
	
	public bool touchEnabled {
		set {
			_touchEnabled = value;
		}
	}
	
	public bool isRequired {
		get {
		    return _socket.isRequired;
		}
	}
	
	void Awake () {
		renderer.enabled = false;
		_socket = socket.GetComponent<Socket>();
		// Reparenting under the socket's parent moves the hotspot along with the bot.
		transform.parent = _socket.parent;
		
		if (_allHotspots == null) {
			_allHotspots = new List<HotSpot>();
		}
		_allHotspots.Add(this);

		
	}
	
	void Start () {
	}
	
	// make sure the panel always faces the camera so it will always show
	// because we're using a plane, we need to rotate on the basis that 
	// planes face in the opposite direction of what we expect
	void Update () {
        // The view is a plane, so it looks along the camera's forward with the camera's back as
        // up, keeping its visible face toward the camera.
        Vector3 newvec = transform.position + ( Camera.main.transform.rotation * Vector3.forward );
		Vector3 newup = Camera.main.transform.rotation * Vector3.back;
		transform.LookAt( newvec, newup );
		
		// Hidden while the socket holds one part and shown while it is empty; more than one child
		// is logged as an error.
		if (socket.childCount != _childCount) {
			_childCount = socket.childCount;
			if (_childCount == 1) {
				renderer.enabled = false;
			} else if (_childCount == 0) {
				renderer.enabled = true;
			} else {
				Debug.LogError ("Child count is greater than 1. count" + _childCount);
			}
		}
	}
	
	void OnMouseUpAsButton() {
		if (_touchEnabled && OnHotSpotEvent != null) {
			// Locks every hotspot after a tap so a second one cannot open another panel.
			SetAllTouchEnabled(false);
			OnHotSpotEvent(this, _socket);
			AudioMananger.PlayOneShot(clickSound);
		}
	}
	
	void OnDestroy () {
		if (_allHotspots != null) {
			_allHotspots.Remove(this);
			// The list is dropped once empty so the next scene starts a new one.
			if (_allHotspots.Count == 0) {
				_allHotspots = null;
			}
		}
	}
	
	public static void SetAllTouchEnabled (bool b) {
		if (_allHotspots == null) {
			return;
		}
		
		foreach (HotSpot current in _allHotspots) {
			current.touchEnabled = b;
		}
	}
	
	// used for showing the parts panel (all should be hidden)
	// used for showing after a part was added successfully (this one should be visible if it doesn't have a socket)
	// used after the animation has completed (this should be visible if it doesn't have a first upgrade)
	// logic has a few inverses
	public static void SetAllVisible (bool b) {
		if (_allHotspots == null) {
			return;
		}
		
		foreach (HotSpot current in _allHotspots) {
			bool vis = b;
			bool canAttachTouch = b;
			// A filled socket stays touchable but unseen; optional sockets only appear once every
			// required socket is full.
			if (current.socket.childCount > 0 && b) {
				vis = false;
				canAttachTouch = true;
			} else if (!b) {
				vis = false;
				canAttachTouch = false;
			} else if (b && !current.isRequired) {
				vis = current.botPartManager.GetAllRequiredSocketsFull();
				canAttachTouch = vis;
			} else { 
				canAttachTouch = vis;
			}
			current.touchEnabled = canAttachTouch;
			current.renderer.enabled = vis;
		}
	}
}
