// Stand-in for NGUI 2.x controls (UIButtonColor, UIImageButton, UICheckbox, UISlider, UIInput, UIPopupList), driven by messages.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public GameObject tweenTarget;
    public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
    public Color pressed = Color.grey;
    public float duration = 0.2f;
    protected Color mColor = Color.white;
    protected bool mStarted;
    protected bool mHighlighted;

    public Color defaultColor
    {
        get { Start(); return mColor; }
        set { Start(); mColor = value; }
    }

    void Start()
    {
        if (!mStarted)
        {
            mStarted = true;
            Init();
        }
    }

    // Reads the colour to return to from the target's widget or renderer.
    protected void Init()
    {
        if (tweenTarget == null) tweenTarget = gameObject;
        UIWidget widget = tweenTarget.GetComponent<UIWidget>();
        if (widget != null)
        {
            mColor = widget.color;
        }
        else
        {
            Renderer ren = tweenTarget.GetComponent<Renderer>();
            if (ren != null) mColor = ren.material.color;
        }
        OnEnable();
    }

    protected virtual void OnEnable()
    {
        if (mStarted && mHighlighted) OnHover(UICamera.IsHighlighted(gameObject));
    }

    void OnDisable()
    {
        if (mStarted && tweenTarget != null)
        {
            TweenColor tc = tweenTarget.GetComponent<TweenColor>();
            if (tc != null)
            {
                tc.color = mColor;
                tc.enabled = false;
            }
        }
    }

    public virtual void OnHover(bool isOver)
    {
        if (enabled)
        {
            Start();
            TweenColor.Begin(tweenTarget, duration, isOver ? hover : mColor);
            mHighlighted = isOver;
        }
    }

    public virtual void OnPress(bool isPressed)
    {
        if (enabled)
        {
            Start();
            TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : (UICamera.IsHighlighted(gameObject) ? hover : mColor));
        }
    }
}

// Enabled means an enabled collider; the target sprite shows the normal, hover, pressed or disabled image.
public class UIImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;

    public bool isEnabled
    {
        get
        {
            Collider col = GetComponent<Collider>();
            return col != null && col.enabled;
        }
        set
        {
            Collider col = GetComponent<Collider>();
            if (col == null) return;
            if (col.enabled != value)
            {
                col.enabled = value;
                UpdateImage();
            }
        }
    }

    void Awake()
    {
        if (target == null) target = GetComponentInChildren<UISprite>();
    }

    void OnEnable()
    {
        UpdateImage();
    }

    void UpdateImage()
    {
        if (target != null)
        {
            target.spriteName = isEnabled ? (UICamera.IsHighlighted(gameObject) ? hoverSprite : normalSprite) : disabledSprite;
        }
    }

    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            if (target != null) target.spriteName = pressedSprite;
        }
        else
        {
            UpdateImage();
        }
    }
}

public class UICheckbox : MonoBehaviour
{
    public delegate void OnStateChange(bool state);

    // The checkbox whose onStateChange is running; null otherwise.
    public static UICheckbox current;

    public UISprite checkSprite;
    public bool startsChecked = true;
    public Transform radioButtonRoot;
    public bool optionCanBeNone;
    [System.NonSerialized] public OnStateChange onStateChange;
    bool mChecked = true;
    bool mStarted;

    // In a radio group a checked box can only be unchecked by checking another (unless optionCanBeNone).
    public bool isChecked
    {
        get { return mChecked; }
        set
        {
            if (radioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value);
        }
    }

    void Awake()
    {
        mChecked = startsChecked;
        if (checkSprite != null) checkSprite.alpha = startsChecked ? 1f : 0f;
    }

    void Start()
    {
        mChecked = !startsChecked;
        mStarted = true;
        Set(startsChecked);
    }

    void OnClick()
    {
        if (enabled) isChecked = !isChecked;
    }

    // Before Start only the value is stored; Start then applies it and fires.
    void Set(bool state)
    {
        if (!mStarted)
        {
            mChecked = state;
            startsChecked = state;
            if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
            return;
        }
        if (mChecked == state) return;
        if (radioButtonRoot != null && state)
        {
            List<UICheckbox> group = new List<UICheckbox>();
            NGUITools.FindAll(radioButtonRoot, group);
            foreach (UICheckbox cb in group)
            {
                if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
            }
        }
        mChecked = state;
        if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
        current = this;
        // This stub sends no message to an event receiver, unlike NGUI's UICheckbox, which also
        // sends functionName (OnActivate by default).
        if (onStateChange != null) onStateChange(state);
        current = null;
    }
}

public class UISlider : MonoBehaviour
{
    public delegate void OnValueChange(float val);

    public Transform foreground;
    public int numberOfSteps;
    [System.NonSerialized] public OnValueChange onValueChange;
    [SerializeField] float rawValue = 1f;
    Vector3 mSize;
    bool mInit;

    public float sliderValue
    {
        get
        {
            float val = rawValue;
            if (numberOfSteps > 1) val = Mathf.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
            return val;
        }
        set { Set(value); }
    }

    void Init()
    {
        mInit = true;
        if (foreground != null) mSize = foreground.localScale;
    }

    void Start()
    {
        if (!mInit) Init();
        UpdateForeground();
    }

    // A drag along x moves the value by the dragged share of the foreground's full width.
    void OnDrag(Vector2 delta)
    {
        if (!mInit) Init();
        // Only horizontal drags move this stub slider, unlike NGUI's UISlider, which also has a
        // vertical direction and a thumb.
        if (enabled) Set(rawValue + delta.x / mSize.x);
    }

    // A change scales the foreground and calls onValueChange.
    void Set(float input)
    {
        if (!mInit) Init();
        float val = Mathf.Clamp01(input);
        if (val < 0.001f) val = 0f;
        float before = sliderValue;
        rawValue = val;
        float after = sliderValue;
        if (before == after) return;
        UpdateForeground();
        if (onValueChange != null) onValueChange(after);
    }

    void UpdateForeground()
    {
        if (foreground == null) return;
        Vector3 s = mSize;
        s.x *= sliderValue;
        foreground.localScale = s;
    }
}

// Text typed into a field; the label shows the text, or defaultText while it is empty.
public class UIInput : MonoBehaviour
{
    /// <summary>
    /// This stub has no key, caret or submit handling, unlike NGUI's UIInput, which takes typed
    /// text while selected; text changes only through the property.
    /// </summary>
    public UILabel label;
    string mText = "";
    string mDefaultText = "";
    bool mDoInit = true;

    public string text
    {
        get
        {
            if (mDoInit) Init();
            return mText;
        }
        set
        {
            if (mDoInit) Init();
            mText = value ?? "";
            UpdateLabel();
        }
    }

    public string defaultText
    {
        get
        {
            if (mDoInit) Init();
            return mDefaultText;
        }
        set
        {
            if (mDoInit) Init();
            mDefaultText = value ?? "";
            UpdateLabel();
        }
    }

    void Init()
    {
        mDoInit = false;
        if (label == null) label = GetComponentInChildren<UILabel>();
        if (label != null) mDefaultText = label.text;
    }

    void UpdateLabel()
    {
        if (label != null) label.text = mText.Length == 0 ? mDefaultText : mText;
    }
}

public class UIPopupList : MonoBehaviour
{
    public delegate void OnSelectionChange(string item);

    public List<string> items = new List<string>();
    public UILabel textLabel;
    public GameObject eventReceiver;
    public string functionName = "OnSelectionChange";
    [System.NonSerialized] public OnSelectionChange onSelectionChange;
    [SerializeField] string mSelectedItem;

    // A change shows the item on textLabel, sends functionName(item) to eventReceiver and calls onSelectionChange.
    public string selection
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            if (textLabel != null) textLabel.text = value;
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            {
                eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
            }
            if (onSelectionChange != null) onSelectionChange(mSelectedItem);
        }
    }

    /// <summary>
    /// Clicking never opens a list in this stub, unlike NGUI, where the popup shows the items to
    /// pick from; selection changes only by assignment.
    /// </summary>
    void Start()
    {
        if (textLabel == null) return;
        if (string.IsNullOrEmpty(mSelectedItem))
        {
            if (items.Count > 0) selection = items[0];
        }
        else
        {
            string s = mSelectedItem;
            mSelectedItem = null;
            selection = s;
        }
    }
}
