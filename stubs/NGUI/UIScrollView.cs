// Stand-in for NGUI's UIScrollView, UIDragScrollView, SpringPanel and UICenterOnChild (own code, written from the game's callers).
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public enum DragEffect { None, Momentum, MomentumAndSpring }
    public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }
    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    public bool disableDragIfFits = false;
    public bool smoothDragStart = true;
    public bool iOSDragEmulation = true;
    public float scrollWheelFactor = 0.25f;
    public float momentumAmount = 35f;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;
    public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    public OnDragNotification onMomentumMove;
    public OnDragNotification onStoppedMoving;
    [System.NonSerialized] public UICenterOnChild centerOnChild = null;

    [System.NonSerialized] public Vector3 currentMomentum = Vector3.zero;
    [System.NonSerialized] protected bool mPressed = false;

    public UIPanel panel
    {
        get
        {
            UIPanel p = GetComponent<UIPanel>();
            if (p == null) p = gameObject.AddComponent<UIPanel>();
            return p;
        }
    }

    public bool isDragging { get { return mPressed; } }

    public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform, false); } }

    public bool canMoveHorizontally
    {
        get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
    }

    public bool canMoveVertically
    {
        get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
    }

    public virtual bool shouldMoveHorizontally
    {
        get
        {
            if (!canMoveHorizontally) return false;
            float size = bounds.size.x;
            UIPanel p = panel;
            if (p.clipping == UIDrawCall.Clipping.SoftClip) size += p.clipSoftness.x * 2f;
            return Mathf.RoundToInt(size - p.GetViewSize().x) > 0;
        }
    }

    public virtual bool shouldMoveVertically
    {
        get
        {
            if (!canMoveVertically) return false;
            float size = bounds.size.y;
            UIPanel p = panel;
            if (p.clipping == UIDrawCall.Clipping.SoftClip) size += p.clipSoftness.y * 2f;
            return Mathf.RoundToInt(size - p.GetViewSize().y) > 0;
        }
    }

    public void DisableSpring()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }

    public bool RestrictWithinBounds(bool instant) { return RestrictWithinBounds(instant, true, true); }
    /// <summary>
    /// Always returns false and never moves the content here, while NGUI's version pulls the
    /// content back inside the panel's clip region and returns true when it had to move it.
    /// </summary>
    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical) { return false; }

    public void InvalidateBounds() { }
    /// <summary>
    /// Both UpdateScrollbars overloads are empty here, so attached scroll bars never follow the
    /// content, unlike NGUI, which sets their value and bar size from the content bounds.
    /// </summary>
    public void UpdateScrollbars() { }
    public virtual void UpdateScrollbars(bool recalculateBounds) { }

    public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        UIPanel p = panel;
        DisableSpring();
        Bounds b = bounds;
        if (b.min.x == b.max.x || b.min.y == b.max.y) return;
        Vector4 clip = p.finalClipRegion;
        float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
        float left = b.min.x + hx, right = b.max.x - hx;
        float bottom = b.min.y + hy, top = b.max.y - hy;
        if (p.clipping == UIDrawCall.Clipping.SoftClip)
        {
            left -= p.clipSoftness.x; right += p.clipSoftness.x;
            bottom -= p.clipSoftness.y; top += p.clipSoftness.y;
        }
        float ox = Mathf.Lerp(left, right, x);
        float oy = Mathf.Lerp(top, bottom, y);
        Vector3 pos = transform.localPosition;
        Vector2 co = p.clipOffset;
        if (canMoveHorizontally) { pos.x += clip.x - ox; co.x = ox - p.baseClipRegion.x; }
        if (canMoveVertically) { pos.y += clip.y - oy; co.y = oy - p.baseClipRegion.y; }
        transform.localPosition = pos;
        p.clipOffset = co;
    }

    /// <summary>
    /// This stub only clears momentum, while NGUI's ResetPosition also moves the content back to
    /// its starting edge through SetDragAmount.
    /// </summary>
    public void ResetPosition()
    {
        currentMomentum = Vector3.zero;
    }

    public void UpdatePosition() { }

    public virtual void MoveRelative(Vector3 relative)
    {
        transform.localPosition = transform.localPosition + relative;
        UIPanel p = panel;
        Vector2 co = p.clipOffset;
        co.x -= relative.x;
        co.y -= relative.y;
        p.clipOffset = co;
    }

    public void MoveAbsolute(Vector3 absolute)
    {
        Transform parent = transform.parent;
        Vector3 a = parent != null ? parent.InverseTransformPoint(absolute) : absolute;
        Vector3 b = parent != null ? parent.InverseTransformPoint(Vector3.zero) : Vector3.zero;
        MoveRelative(a - b);
    }

    public void Press(bool pressed)
    {
        mPressed = pressed;
        if (pressed)
        {
            currentMomentum = Vector3.zero;
            DisableSpring();
            if (onDragStarted != null) onDragStarted();
        }
        else
        {
            // On release NGUI also keeps the content within bounds and lets its momentum carry it
            // on, while this stub only fires the callback and recenters.
            if (onDragFinished != null) onDragFinished();
            if (centerOnChild != null) centerOnChild.Recenter();
        }
    }

    /// <summary>
    /// This stub moves the content only by the raw touch delta, while NGUI's drag also builds up
    /// momentum and follows smoothDragStart and dragEffect.
    /// </summary>
    public void Drag()
    {
        if (!mPressed || UICamera.currentTouch == null) return;
        Vector2 d = UICamera.currentTouch.delta;
        Vector3 offset = new Vector3(canMoveHorizontally ? d.x : 0f, canMoveVertically ? d.y : 0f, 0f);
        if (movement == Movement.Custom) offset = new Vector3(d.x * customMovement.x, d.y * customMovement.y, 0f);
        MoveRelative(offset);
    }

    /// <summary>
    /// Empty here, while NGUI turns the wheel delta into momentum scaled by scrollWheelFactor.
    /// </summary>
    public void Scroll(float delta) { }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    UIScrollView Find()
    {
        if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        return scrollView;
    }

    void OnPress(bool pressed) { UIScrollView sv = Find(); if (sv != null && sv.enabled && enabled) sv.Press(pressed); }
    void OnDrag(Vector2 delta) { UIScrollView sv = Find(); if (sv != null && sv.enabled && enabled) sv.Drag(); }
    void OnScroll(float delta) { UIScrollView sv = Find(); if (sv != null && sv.enabled && enabled) sv.Scroll(delta); }
}

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPanel current;

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    [System.NonSerialized] bool mMoving = false;
    [System.NonSerialized] Vector2 mSum;

    UIPanel Panel()
    {
        UIPanel p = GetComponent<UIPanel>();
        if (p == null) p = gameObject.AddComponent<UIPanel>();
        return p;
    }

    void Capture()
    {
        UIPanel p = Panel();
        Vector3 pos = transform.localPosition;
        mSum = new Vector2(p.clipOffset.x + pos.x, p.clipOffset.y + pos.y);
        mMoving = true;
    }

    protected virtual void OnDisable() { mMoving = false; }

    protected virtual void Update() { AdvanceTowardsPosition(); }

    protected virtual void AdvanceTowardsPosition()
    {
        if (!mMoving) Capture();
        UIPanel p = Panel();
        float delta = RealTime.deltaTime;
        Vector3 before = transform.localPosition;
        Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);
        bool done = strength <= 0f || (after - target).sqrMagnitude < 0.0001f;
        if (done) after = target;
        transform.localPosition = after;
        p.clipOffset = new Vector2(mSum.x - after.x, mSum.y - after.y);

        if (done)
        {
            enabled = false;
            mMoving = false;
            if (onFinished != null)
            {
                current = this;
                try { onFinished(); }
                finally { current = null; }
            }
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        if (!sp.enabled || !sp.mMoving) sp.Capture();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public float nextPageThreshold = 0f;
    public SpringPanel.OnFinished onFinished;
    public OnCenterCallback onCenter;

    [System.NonSerialized] UIScrollView mScrollView;
    [System.NonSerialized] GameObject mCenteredObject;

    public GameObject centeredObject { get { return mCenteredObject; } }

    protected virtual void Start() { Recenter(); }

    protected virtual void OnEnable()
    {
        if (mScrollView != null) mScrollView.centerOnChild = this;
    }

    protected virtual void OnDisable()
    {
        if (mScrollView != null && mScrollView.centerOnChild == this) mScrollView.centerOnChild = null;
    }

    UIScrollView FindScrollView()
    {
        if (mScrollView == null)
        {
            mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
            if (mScrollView != null) mScrollView.centerOnChild = this;
        }
        return mScrollView;
    }

    /// <summary>
    /// nextPageThreshold is never read in this stub, while NGUI's Recenter uses it to move to the
    /// next or previous child after a long enough drag.
    /// </summary>
    public void Recenter()
    {
        UIScrollView sv = FindScrollView();
        Transform trans = transform;
        if (trans.childCount == 0) return;
        Transform closest = null;
        if (sv != null)
        {
            UIPanel p = sv.panel;
            Vector4 clip = p.finalClipRegion;
            Vector3 center = new Vector3(clip.x, clip.y, 0f);
            float best = float.MaxValue;
            for (int i = 0; i < trans.childCount; ++i)
            {
                Transform t = trans.GetChild(i);
                if (!t.gameObject.activeInHierarchy) continue;
                Vector3 pos = NGUIMath.RelativePosition(p.transform, t);
                float d = (pos - center).sqrMagnitude;
                if (d < best) { best = d; closest = t; }
            }
        }
        else
        {
            for (int i = 0; i < trans.childCount && closest == null; ++i)
                if (trans.GetChild(i).gameObject.activeInHierarchy) closest = trans.GetChild(i);
        }
        if (closest != null) CenterOn(closest);
    }

    public void CenterOn(Transform target)
    {
        if (target == null) return;
        UIScrollView sv = FindScrollView();
        mCenteredObject = target.gameObject;

        if (sv == null)
        {
            if (onCenter != null) onCenter(mCenteredObject);
            if (onFinished != null) onFinished();
            return;
        }

        UIPanel p = sv.panel;
        Vector4 clip = p.finalClipRegion;
        Vector3 rel = NGUIMath.RelativePosition(p.transform, target);
        Vector3 offset = rel - new Vector3(clip.x, clip.y, 0f);
        if (!sv.canMoveHorizontally) offset.x = 0f;
        if (!sv.canMoveVertically) offset.y = 0f;
        offset.z = 0f;

        Transform pt = p.transform;
        SpringPanel sp = SpringPanel.Begin(p.gameObject, pt.localPosition - offset, springStrength);
        sp.onFinished = onFinished;

        if (onCenter != null) onCenter(mCenteredObject);
    }
}
