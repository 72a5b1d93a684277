// Stand-in for NGUI 2.x tweens (UITweener, TweenPosition, TweenColor) and UISpriteAnimation, run on simulated time.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public enum Style { Once, Loop, PingPong }

    public delegate void OnFinished(UITweener tween);

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    [System.NonSerialized] public OnFinished onFinished;

    bool mStarted;
    float mStartTime;
    float mFactor;
    float mDirection = 1f;
    int mBegins;

    void Awake()
    {
        NGUITools.Track(this);
    }

    float amountPerDelta { get { return (duration > 0f ? 1f / duration : 1000f) * mDirection; } }

    void Update()
    {
        // Reads Time.time and Time.deltaTime, so Time.timeScale slows or pauses these tweens;
        // NGUI's UITweener ignores the time scale by default (ignoreTimeScale).
        float time = Time.time;
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = time + delay;
        }
        if (time < mStartTime) return;
        mFactor += amountPerDelta * Time.deltaTime;
        if (style == Style.Loop)
        {
            if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
            mDirection = -mDirection;
        }
        if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            int begins = mBegins;
            if (onFinished != null) onFinished(this);
            // A Begin from inside onFinished keeps the tween running.
            if (begins == mBegins) enabled = false;
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        if (method == Method.EaseIn)
        {
            val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
        }
        else if (method == Method.EaseOut)
        {
            val = Mathf.Sin(0.5f * Mathf.PI * val);
        }
        else if (method == Method.EaseInOut)
        {
            val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
        }
        OnUpdate(val, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    // Reuses the object's tween of that type, clears onFinished and starts it again.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        UITweener tw = comp;
        tw.mStarted = false;
        tw.mFactor = 0f;
        tw.mDirection = 1f;
        tw.mBegins++;
        tw.duration = duration;
        tw.style = Style.Once;
        tw.onFinished = null;
        tw.enabled = true;
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 position { get { return transform.localPosition; } set { transform.localPosition = value; } }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        position = from * (1f - factor) + to * factor;
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
        comp.from = comp.position;
        comp.to = pos;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

// Tweens the object's widget colour, or its renderer's material colour when it has no widget.
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;
    Color mColor = Color.white;
    UIWidget mWidget;
    Material mMat;
    bool mCached;

    void Cache()
    {
        mCached = true;
        mWidget = GetComponentInChildren<UIWidget>();
        if (mWidget == null)
        {
            Renderer ren = GetComponent<Renderer>();
            if (ren != null) mMat = ren.material;
        }
    }

    public Color color
    {
        get
        {
            if (!mCached) Cache();
            if (mWidget != null) return mWidget.color;
            if (mMat != null) return mMat.color;
            return mColor;
        }
        set
        {
            if (!mCached) Cache();
            mColor = value;
            if (mWidget != null) mWidget.color = value;
            else if (mMat != null) mMat.color = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        color = Color.Lerp(from, to, factor);
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
        comp.from = comp.color;
        comp.to = color;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

// Steps the sprite through the atlas names that start with the prefix; with no names it holds one frame.
[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
    [SerializeField] int mFPS = 30;
    [SerializeField] string mPrefix = "";
    [SerializeField] bool mLoop = true;
    UISprite mSprite;
    float mDelta;
    int mIndex;
    bool mActive = true;
    List<string> mSpriteNames = new List<string>();

    public int frames { get { return Mathf.Max(1, mSpriteNames.Count); } }

    public bool loop { get { return mLoop; } set { mLoop = value; } }

    public bool isPlaying { get { return mActive; } }

    void Awake()
    {
        NGUITools.Track(this);
    }

    void Start()
    {
        RebuildSpriteList();
    }

    void Update()
    {
        if (!mActive || mFPS <= 0) return;
        mDelta += Time.deltaTime;
        float rate = 1f / mFPS;
        if (mDelta < rate) return;
        mDelta -= rate;
        // frames is at least 1, so with no sprite names the animation still counts down and a
        // non-looping one stops after one frame time; NGUI's UISpriteAnimation only advances with
        // more than one name, so there it keeps playing.
        if (++mIndex >= frames)
        {
            mIndex = 0;
            mActive = mLoop;
        }
        if (mActive && mSpriteNames.Count > 0) mSprite.spriteName = mSpriteNames[mIndex];
    }

    void RebuildSpriteList()
    {
        mSprite = GetComponent<UISprite>();
        mSpriteNames.Clear();
        UIAtlas atlas = mSprite != null ? mSprite.atlas : null;
        while (atlas != null && atlas.replacement != null)
        {
            atlas = atlas.replacement;
        }
        if (atlas == null) return;
        foreach (string name in atlas.spriteNames)
        {
            if (string.IsNullOrEmpty(mPrefix) || name.StartsWith(mPrefix)) mSpriteNames.Add(name);
        }
        // Sorted ordinally, so "B" comes before "a"; NGUI's list uses the default culture-aware
        // Sort, which can order mixed-case names differently.
        mSpriteNames.Sort(string.CompareOrdinal);
    }
}
