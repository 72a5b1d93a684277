/*
 * Base panel that slides between a hidden and a showing anchor offset with an iTween value tween.
 * When the tween finishes it reports Showing or Hidden to PanelStateChangeEvent. Init must be
 * called first, because it fetches the UIAnchor and places the panel at its starting offset.
 * Subclasses and owners also use the event to request the next, previous or closing panel.
 */
using UnityEngine;
using System.Collections;
using BotPartEditor;

[RequireComponent(typeof(UIAnchor))]
public class PanelAbstract : MonoBehaviour {
    
    public enum PanelState {Showing, Hidden, CloseRequested, NextPanelRequested, PreviousPanelRequested}

    public delegate void PanelHandler(object source, PanelState state);
    
    public event PanelHandler PanelStateChangeEvent;

    public bool hiddenOnStart = true;
    /// <summary>
    /// The panel's position when it is visible.
    /// </summary>
    public Vector2 showingAnchorOffset = new Vector2(0f, 0f);
    /// <summary>
    /// The panel's position when it is off screen.
    /// </summary>
    public Vector2 hiddenAnchorOffset = new Vector2(0f, 0f);

    public GameObject backgroundBlocker;

    // how long it will take to show hide
    public float animationTime = 0.5f;

    public bool isHideable;

    /// <summary>
    /// Animate refuses to tween until Init has set this.
    /// </summary>
    private bool _isInitialized = false;
    protected UIAnchor anchor;
    protected bool _isShowing = false;

    #region Accessors
    public bool GetHasPanelStateChangeEvent() {
        return PanelStateChangeEvent != null;
    }

    public bool GetIsShowing() {
        return _isShowing;
    }
    
    public void ClearIsShowing()
    {
        _isShowing = false;
    }

    #endregion

    #region Monobehaviours

    void Start() {
    }

    void Update() {
    }
    #endregion

    #region Functions

    public virtual void Init() {
        _isInitialized = true;

        anchor = gameObject.GetComponent<UIAnchor>();

        // With hiddenOnStart false the panel starts at the showing offset and already counts as
        // showing, so a later Show does nothing.
        if (hiddenOnStart ) {
            anchor.relativeOffset = hiddenAnchorOffset;
        }
        else {
            anchor.relativeOffset = showingAnchorOffset;
        }

        if (!hiddenOnStart) {
            _isShowing = true;
        }
    }

    public virtual void Show() {
        if (_isShowing) return;
        
        if (backgroundBlocker != null) backgroundBlocker.SetActive(true);

        // create tweener hash
        Hashtable args = iTween.Hash("from", anchor.relativeOffset, "to", showingAnchorOffset, "time", animationTime, 
            "onupdate", "OnTweenUpdate", "onupdatetarget", gameObject, "oncomplete", "OnShowComplete", "oncompletetarget", gameObject);
        // iTween calls the named methods on this gameObject: OnTweenUpdate for each step, then
        // OnShowComplete at the end.
        Animate(args);

        // The flag flips before the tween ends, so a repeated Show during the animation is
        // ignored.
        _isShowing = true;
    }

    public void Hide() {
        if (!_isShowing) return;

        // Cleared immediately so a second Hide while animating returns early.
        _isShowing = false;

        if (backgroundBlocker != null) backgroundBlocker.SetActive(false);

        // create tweener hash
        Hashtable args = iTween.Hash("from", anchor.relativeOffset, "to", hiddenAnchorOffset, "time", animationTime, 
            "onupdate", "OnTweenUpdate", "onupdatetarget", gameObject, "oncomplete", "OnHideComplete", "oncompletetarget", gameObject);
        Animate(args);
    }

    public virtual void OnHideComplete() {
        dispatchPanelStateEvent(PanelState.Hidden);
    }

    public virtual void OnShowComplete() {
        dispatchPanelStateEvent(PanelState.Showing);
    }

    protected void dispatchPanelStateEvent(PanelState state){
        if (PanelStateChangeEvent != null) PanelStateChangeEvent(this, state);
    }

    //ignore VS saying this is not used, it is used by iTween
    public void OnTweenUpdate(Vector2 newValue) {
        anchor.relativeOffset = newValue;
    }

    protected void Animate(Hashtable args) {
        // Tweens run only on hideable, initialised panels; otherwise the offset does not move and
        // no Showing or Hidden event is dispatched, though _isShowing has already changed.
        if (isHideable && _isInitialized) {
            iTween.ValueTo(gameObject, args);
        }
        else {
            Debug.LogWarning(string.Format("Panel.Show cannot be called. hideable: {0} initialized: {1}", isHideable, _isInitialized));
        }
    }
    #endregion
}
