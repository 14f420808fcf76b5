// Stand-in for NGUI's UILabel (own code, written from the game's callers).
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
    public enum Crispness { Never, OnDesktop, Always }

    [SerializeField] string mText = "";
    [SerializeField] UIFont mFont;
    [SerializeField] int mFontSize = 16;
    [SerializeField] FontStyle mFontStyle = FontStyle.Normal;
    [SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
    [SerializeField] bool mApplyGradient = false;
    [SerializeField] Color mGradientTop = Color.white;
    [SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
    [SerializeField] Effect mEffectStyle = Effect.None;
    [SerializeField] Color mEffectColor = Color.black;
    [SerializeField] Vector2 mEffectDistance = Vector2.one;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] int mSpacingX = 0;
    [SerializeField] int mSpacingY = 0;
    [SerializeField] int mMaxLineCount = 0;
    [SerializeField] bool mEncoding = true;

    public Crispness keepCrispWhenShrunk = Crispness.OnDesktop;

    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight)
            {
                Vector2 s = printedSize;
                if (mOverflow == Overflow.ResizeFreely) mWidth = Mathf.Max(minWidth, Mathf.RoundToInt(s.x));
                mHeight = Mathf.Max(minHeight, Mathf.RoundToInt(s.y));
            }
        }
    }

    /// <summary>
    /// Returns the raw text here, while in NGUI this is the text after it has been wrapped and
    /// shrunk to fit the label.
    /// </summary>
    public string processedText { get { return mText; } }

    public UIFont bitmapFont { get { return mFont; } set { mFont = value; } }
    public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Clamp(value, 0, 256); } }
    public int defaultFontSize { get { return mFontSize; } }
    public FontStyle fontStyle { get { return mFontStyle; } set { mFontStyle = value; } }
    public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }
    public bool applyGradient { get { return mApplyGradient; } set { mApplyGradient = value; } }
    public Color gradientTop { get { return mGradientTop; } set { mGradientTop = value; } }
    public Color gradientBottom { get { return mGradientBottom; } set { mGradientBottom = value; } }
    public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
    public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
    public Vector2 effectDistance { get { return mEffectDistance; } set { mEffectDistance = value; } }
    public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; } }
    public int spacingX { get { return mSpacingX; } set { mSpacingX = value; } }
    public int spacingY { get { return mSpacingY; } set { mSpacingY = value; } }
    public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = Mathf.Max(value, 0); } }
    public bool multiLine { get { return mMaxLineCount != 1; } set { mMaxLineCount = value ? 0 : 1; } }
    public bool supportEncoding { get { return mEncoding; } set { mEncoding = value; } }
    /// <summary>
    /// Always true in this stub, while NGUI's label is valid only when a bitmap or dynamic font is
    /// assigned.
    /// </summary>
    public bool isValid { get { return true; } }

    public Vector2 printedSize
    {
        get
        {
            UpdateNGUIText();
            return NGUIText.CalculatePrintedSize(mText);
        }
    }

    public void ProcessText() { text = mText; }

    public void UpdateNGUIText()
    {
        NGUIText.fontSize = mFontSize;
        NGUIText.fontStyle = mFontStyle;
        NGUIText.spacingX = mSpacingX;
        NGUIText.spacingY = mSpacingY;
        NGUIText.alignment = mAlignment;
        NGUIText.encoding = mEncoding;
        NGUIText.maxLines = mMaxLineCount;
        NGUIText.rectWidth = mWidth;
        NGUIText.rectHeight = mHeight;
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        AssumeNaturalSize();
    }

    public void AssumeNaturalSize()
    {
        Vector2 s = printedSize;
        mWidth = Mathf.Max(minWidth, Mathf.RoundToInt(s.x));
        mHeight = Mathf.Max(minHeight, Mathf.RoundToInt(s.y));
    }

    /// <summary>
    /// Both MarkAsChanged overloads do nothing here, unlike NGUI, where they flag the label so that
    /// its text is processed again and its geometry rebuilt.
    /// </summary>
    public void MarkAsChanged(bool dummy) { }
    public override void MarkAsChanged() { }
}
