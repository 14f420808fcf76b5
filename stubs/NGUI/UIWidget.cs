// Stand-in for NGUI's UIWidget (own code, written from the game's callers).
using UnityEngine;

/// <summary>
/// Imitates NGUI's widget classes, which keep a color, pivot, size and depth. UIBasicSprite adds
/// fill and flip settings, UISprite reads its border and size from its atlas entry, and UITexture
/// sizes itself from its texture's UV rect. Widgets join the widget list of the nearest parent
/// UIPanel when enabled and leave it when disabled.
/// </summary>
public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;
    [SerializeField] protected Material mMat;
    [SerializeField] protected Texture mTex;

    public bool autoResizeBoxCollider = false;
    public bool hideIfOffScreen = false;

    [System.NonSerialized] public UIPanel panel;
    [System.NonSerialized] UIDrawCall mDrawCall;
    // Set once the widget is drawn: here every active widget is drawn, each by a draw call of its own, made on first use.
    public UIDrawCall drawCall
    {
        get
        {
            if (mDrawCall == null && gameObject.activeInHierarchy) mDrawCall = new GameObject("_UIDrawCall [" + name + "]").AddComponent<UIDrawCall>();
            return mDrawCall;
        }
        set { mDrawCall = value; }
    }

    public Color color
    {
        get { return mColor; }
        // Only stores the color; NGUI's setter also invalidates the widget so that it is redrawn.
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { Color c = mColor; c.a = value; mColor = c; }
    }

    public override float finalAlpha
    {
        get
        {
            UIRect p = parent;
            return p != null ? p.finalAlpha * mColor.a : mColor.a;
        }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set { mPivot = value; }
    }

    public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    /// <summary>
    /// Gives only the widget's own depth; NGUI adds its panel's depth times 1000.
    /// </summary>
    public int raycastDepth { get { return mDepth; } }

    public virtual int minWidth { get { return 2; } }
    public virtual int minHeight { get { return 2; } }

    public int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(value, minWidth); if (autoResizeBoxCollider) ResizeCollider(); }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(value, minHeight); if (autoResizeBoxCollider) ResizeCollider(); }
    }

    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

    public virtual Material material { get { return mMat; } set { mMat = value; } }
    public virtual Texture mainTexture { get { return mTex; } set { mTex = value; } }
    public virtual Shader shader { get { Material m = material; return m != null ? m.shader : null; } set { } }
    public virtual Vector4 border { get { return Vector4.zero; } set { } }
    public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols) { }
    public virtual Vector4 drawingDimensions
    {
        get
        {
            Vector2 o = pivotOffset;
            float x0 = -o.x * mWidth, y0 = -o.y * mHeight;
            return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
        }
    }

    public bool isVisible { get { return mColor.a > 0.001f && gameObject.activeInHierarchy; } }

    public Vector3[] localCorners
    {
        get
        {
            Vector2 o = pivotOffset;
            float x0 = -o.x * mWidth, y0 = -o.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }

    public Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            for (int i = 0; i < 4; ++i) c[i] = transform.TransformPoint(c[i]);
            return c;
        }
    }

    protected virtual void OnEnable()
    {
        if (panel == null) panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel != null && !panel.widgets.Contains(this)) panel.widgets.Add(this);
    }

    protected virtual void OnDisable()
    {
        if (panel != null) panel.widgets.Remove(this);
        panel = null;
    }

    public void SetDimensions(int w, int h)
    {
        mWidth = Mathf.Max(w, minWidth);
        mHeight = Mathf.Max(h, minHeight);
        if (autoResizeBoxCollider) ResizeCollider();
    }

    public override void SetRect(float x, float y, float width, float height)
    {
        Vector2 po = pivotOffset;
        float fx = Mathf.Lerp(x, x + width, po.x);
        float fy = Mathf.Lerp(y, y + height, po.y);
        int finalWidth = Mathf.FloorToInt(width + 0.5f);
        int finalHeight = Mathf.FloorToInt(height + 0.5f);
        if (po.x == 0.5f) finalWidth = (finalWidth >> 1) << 1;
        if (po.y == 0.5f) finalHeight = (finalHeight >> 1) << 1;
        Transform t = transform;
        Vector3 pos = t.localPosition;
        pos.x = Mathf.Floor(fx + 0.5f);
        pos.y = Mathf.Floor(fy + 0.5f);
        if (finalWidth < minWidth) finalWidth = minWidth;
        if (finalHeight < minHeight) finalHeight = minHeight;
        t.localPosition = pos;
        mWidth = finalWidth;
        mHeight = finalHeight;
    }

    public virtual void MakePixelPerfect()
    {
        Transform t = transform;
        Vector3 pos = t.localPosition;
        pos.x = Mathf.Round(pos.x);
        pos.y = Mathf.Round(pos.y);
        pos.z = Mathf.Round(pos.z);
        t.localPosition = pos;
    }

    /// <summary>
    /// Empty here, so nothing is marked for rebuilding; in NGUI this flags the widget's geometry to
    /// be filled again.
    /// </summary>
    public virtual void MarkAsChanged() { }
    /// <summary>
    /// Empty here, so autoResizeBoxCollider has no effect; NGUI's version fits an attached
    /// BoxCollider to the widget's size.
    /// </summary>
    public void ResizeCollider() { }
    public void CheckLayer() { }
    public void ParentHasChanged(bool dummy) { }
    public override void ParentHasChanged() { panel = NGUITools.FindInParents<UIPanel>(gameObject); }
}

public class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }
    public enum AdvancedType { Invisible, Sliced, Tiled }
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    [SerializeField] protected Type mType = Type.Simple;
    [SerializeField] protected FillDirection mFillDirection = FillDirection.Radial360;
    [SerializeField] protected float mFillAmount = 1f;
    [SerializeField] protected bool mInvert = false;
    [SerializeField] protected Flip mFlip = Flip.Nothing;

    public AdvancedType centerType = AdvancedType.Sliced;
    public AdvancedType leftType = AdvancedType.Sliced;
    public AdvancedType rightType = AdvancedType.Sliced;
    public AdvancedType bottomType = AdvancedType.Sliced;
    public AdvancedType topType = AdvancedType.Sliced;

    public virtual Type type { get { return mType; } set { mType = value; } }
    public Flip flip { get { return mFlip; } set { mFlip = value; } }
    public FillDirection fillDirection { get { return mFillDirection; } set { mFillDirection = value; } }
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
    public bool invert { get { return mInvert; } set { mInvert = value; } }
    public bool hasBorder { get { Vector4 b = border; return b.x != 0f || b.y != 0f || b.z != 0f || b.w != 0f; } }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    public bool isValid { get { return GetAtlasSprite() != null; } }

    public override Material material
    {
        get { return mAtlas != null ? mAtlas.spriteMaterial : base.material; }
        set { base.material = value; }
    }

    public override Vector4 border
    {
        get
        {
            UISpriteData sp = GetAtlasSprite();
            return sp != null ? new Vector4(sp.borderLeft, sp.borderBottom, sp.borderRight, sp.borderTop) : Vector4.zero;
        }
        set { }
    }

    public UISpriteData GetAtlasSprite()
    {
        if (mAtlas == null || string.IsNullOrEmpty(mSpriteName)) return null;
        return mAtlas.GetSprite(mSpriteName);
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        UISpriteData sp = GetAtlasSprite();
        if (sp == null) return;
        if (mType == Type.Simple || mType == Type.Filled || !hasBorder)
        {
            int w = sp.width + sp.paddingLeft + sp.paddingRight;
            int h = sp.height + sp.paddingTop + sp.paddingBottom;
            if ((w & 1) == 1) ++w;
            if ((h & 1) == 1) ++h;
            width = w;
            height = h;
        }
    }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
    [SerializeField] Vector4 mBorder = Vector4.zero;

    public Rect uvRect { get { return mRect; } set { mRect = value; } }
    public override Vector4 border { get { return mBorder; } set { mBorder = value; } }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        Texture tex = mainTexture;
        if (tex == null) return;
        int w = Mathf.RoundToInt(tex.width * mRect.width);
        int h = Mathf.RoundToInt(tex.height * mRect.height);
        if ((w & 1) == 1) ++w;
        if ((h & 1) == 1) ++h;
        width = w;
        height = h;
    }
}
