// Stand-in for NGUI's UIPanel, UIDrawCall and UIRoot (own code, written from the game's callers).
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
    public delegate void OnGeometryUpdated();
    public delegate void OnClippingMoved(UIPanel panel);
    public enum RenderQueue { Automatic, StartAt, Explicit }

    public static List<UIPanel> list = new List<UIPanel>();

    public OnGeometryUpdated onGeometryUpdated;
    public OnClippingMoved onClipMove;
    public bool showInPanelTool = true;
    public bool generateNormals = false;
    public bool widgetsAreStatic = false;
    public bool cullWhileDragging = true;
    public bool alwaysOnScreen = false;
    public bool anchorOffset = false;
    public bool softBorderPadding = true;
    public RenderQueue renderQueue = RenderQueue.Automatic;

    [System.NonSerialized] public List<UIWidget> widgets = new List<UIWidget>();
    [System.NonSerialized] public List<UIDrawCall> drawCalls = new List<UIDrawCall>();

    [SerializeField] float mPanelAlpha = 1f;
    [SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] Vector2 mClipSoftness = Vector2.zero;
    [SerializeField] int mDepth = 0;
    [SerializeField] int mSortingOrder = 0;
    [SerializeField] int mStartingRenderQueue = 3000;
    [SerializeField] Vector2 mClipOffset = Vector2.zero;

    public override float alpha
    {
        get { return mPanelAlpha; }
        set { mPanelAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }
    public int startingRenderQueue { get { return mStartingRenderQueue; } set { mStartingRenderQueue = value; } }

    public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }

    public bool hasClipping { get { return mClipping == UIDrawCall.Clipping.SoftClip || mClipping == UIDrawCall.Clipping.TextureMask; } }
    public bool hasCumulativeClipping { get { return hasClipping; } }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set
        {
            if (mClipOffset.x == value.x && mClipOffset.y == value.y) return;
            mClipOffset = value;
            if (onClipMove != null) onClipMove(this);
        }
    }

    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    public Vector4 clipRange { get { return baseClipRegion; } set { baseClipRegion = value; } }

    public Vector4 finalClipRegion
    {
        get
        {
            Vector2 size = GetViewSize();
            if (mClipping != UIDrawCall.Clipping.None)
                return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
            return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
        }
    }

    public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }

    public float width { get { return GetViewSize().x; } }
    public float height { get { return GetViewSize().y; } }

    public Vector2 GetViewSize()
    {
        if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
        UIRoot rt = root;
        float h = rt != null ? rt.activeHeight : Screen.height;
        float w = Screen.height > 0 ? h * Screen.width / Screen.height : h;
        return new Vector2(w, h);
    }

    public Vector3[] localCorners
    {
        get
        {
            Vector4 r = finalClipRegion;
            float x0 = r.x - 0.5f * r.z, y0 = r.y - 0.5f * r.w, x1 = x0 + r.z, y1 = y0 + r.w;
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

    protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    protected virtual void OnDisable() { list.Remove(this); }

    /// <summary>
    /// Refresh, RebuildAllDrawCalls and SetDirty are empty here, while in NGUI they rebuild the
    /// panel's draw calls or mark them for rebuilding.
    /// </summary>
    public void Refresh() { }
    public void RebuildAllDrawCalls() { }
    public void SetDirty() { }
    public void SortWidgets() { widgets.Sort((a, b) => a.depth.CompareTo(b.depth)); }
    public bool IsVisible(UIWidget w) { return w != null && w.gameObject.activeInHierarchy; }
    /// <summary>
    /// Every point counts as visible here, while NGUI's panel returns false for a point outside its
    /// clipping region.
    /// </summary>
    public bool IsVisible(Vector3 worldPos) { return true; }

    public void AddWidget(UIWidget w) { if (w != null && !widgets.Contains(w)) widgets.Add(w); }
    public void RemoveWidget(UIWidget w) { widgets.Remove(w); }
}

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }

    public int renderQueue { get; set; }
    public int sortingOrder { get; set; }
    public int depthStart { get; set; }
    public int depthEnd { get; set; }
    public UIPanel manager;
    public UIPanel panel;
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles, PixelPerfect = Flexible, FixedSize = Constrained, FixedSizeOnMobiles = ConstrainedOnMobiles }

    public static List<UIRoot> list = new List<UIRoot>();

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualWidth = 1280;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;
    public bool fitWidth = false;
    public bool fitHeight = true;
    public bool adjustByDPI = false;
    public bool shrinkPortraitUI = false;

    public int activeHeight
    {
        get
        {
            // adjustByDPI and shrinkPortraitUI are never read in this stub, while NGUI's
            // activeHeight takes both into account.
            if (scalingStyle == Scaling.Flexible)
            {
                int h = Screen.height > 0 ? Screen.height : manualHeight;
                return Mathf.Clamp(h, minimumHeight, maximumHeight);
            }
            if (fitWidth && !fitHeight && Screen.width > 0 && Screen.height > 0)
                return Mathf.RoundToInt(manualWidth * (float)Screen.height / Screen.width);
            return manualHeight;
        }
    }

    public float pixelSizeAdjustment
    {
        get
        {
            int h = Screen.height;
            return h > 0 ? (float)activeHeight / h : 1f;
        }
    }

    public static float GetPixelSizeAdjustment(GameObject go)
    {
        UIRoot r = NGUITools.FindInParents<UIRoot>(go);
        return r != null ? r.pixelSizeAdjustment : 1f;
    }

    public float GetPixelSizeAdjustment(int height)
    {
        return height > 0 ? (float)activeHeight / height : 1f;
    }

    protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    protected virtual void OnDisable() { list.Remove(this); }

    public static void Broadcast(string funcName)
    {
        foreach (UIRoot r in list.ToArray()) if (r != null) r.gameObject.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver);
    }

    public static void Broadcast(string funcName, object param)
    {
        foreach (UIRoot r in list.ToArray()) if (r != null) r.gameObject.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
    }
}
