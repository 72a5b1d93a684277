// Stand-in for NGUI 2.x widgets (UIWidget, UILabel, UISprite, UISlicedSprite, UITexture, UIFont, UIAtlas): state, no rendering.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    // Numbered as NGUI's 3x3 grid (NGUIMath reads the number).
    public enum Pivot { Center = 4 }

    [SerializeField] Color mColor = Color.white;
    [SerializeField] Pivot mPivot = Pivot.Center;

    public Color color { get { return mColor; } set { mColor = value; } }

    public float alpha
    {
        get { return mColor.a; }
        set { Color c = mColor; c.a = value; mColor = c; }
    }

    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

    // Size before the transform's scale (NGUI 2.x sizes widgets through localScale).
    public virtual Vector2 relativeSize { get { return Vector2.one; } }

    public virtual void MakePixelPerfect()
    {
    }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    [SerializeField] int mMaxLineWidth;
    UIFont mFont;

    // As in 2.x, assigning null keeps the current text.
    public string text
    {
        get { return mText; }
        set { if (value != null) mText = value; }
    }

    public UIFont font { get { return mFont; } set { mFont = value; } }

    public int lineWidth { get { return mMaxLineWidth; } set { mMaxLineWidth = value; } }

    // No glyph data: half an em per character, one em per line.
    public override Vector2 relativeSize
    {
        get
        {
            string[] lines = mText.Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Mathf.Max(longest, line.Length);
            }
            return new Vector2(longest * 0.5f, lines.Length);
        }
    }
}

public class UISprite : UIWidget
{
    public enum Type { Simple, Tiled }

    [SerializeField] string mSpriteName = "";
    [SerializeField] Type mType = Type.Simple;
    UIAtlas mAtlas;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

    public virtual Type type { get { return mType; } set { mType = value; } }
}

public class UISlicedSprite : UISprite
{
}

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;

    public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

    // Scales the widget to the texture's pixel size, as NGUI does.
    public override void MakePixelPerfect()
    {
        if (mTexture != null)
        {
            transform.localScale = new Vector3(mTexture.width, mTexture.height, 1f);
        }
    }
}

public class UIFont : MonoBehaviour
{
}

public class UIAtlas : MonoBehaviour
{
    // Sprite names in the atlas (what UISpriteAnimation plays through).
    public List<string> spriteNames = new List<string>();
    UIAtlas mReplacement;

    public UIAtlas replacement
    {
        get { return mReplacement; }
        set { mReplacement = value == this ? null : value; }
    }
}
