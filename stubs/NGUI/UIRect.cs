// Stand-in for NGUI's UIRect (own code, written from the game's callers).
using System;
using UnityEngine;

public class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative = 0f;
        public int absolute = 0;
        [NonSerialized] public UIRect rect;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }

        public void Set(float relative, float absolute)
        {
            target = null;
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }

        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }
    }

    public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint(1f);
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    protected float mAlpha = 1f;

    public virtual float alpha { get { return mAlpha; } set { mAlpha = value; } }

    public virtual float finalAlpha
    {
        get
        {
            UIRect p = parent;
            return p != null ? p.finalAlpha * alpha : alpha;
        }
    }

    public GameObject cachedGameObject { get { return gameObject; } }
    public Transform cachedTransform { get { return transform; } }

    public bool isAnchored
    {
        get
        {
            return (leftAnchor.target || rightAnchor.target || topAnchor.target || bottomAnchor.target);
        }
    }

    public UIRect parent
    {
        get
        {
            Transform t = transform != null ? transform.parent : null;
            while (t != null)
            {
                UIRect r = t.GetComponent<UIRect>();
                if (r != null) return r;
                t = t.parent;
            }
            return null;
        }
    }

    public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(gameObject); } }

    /// <summary>
    /// Does nothing in this stub, while in NGUI each rect type sets its own position and size from
    /// these values.
    /// </summary>
    public virtual void SetRect(float x, float y, float width, float height) { }

    public void SetAnchor(Transform t)
    {
        leftAnchor.target = t; rightAnchor.target = t; topAnchor.target = t; bottomAnchor.target = t;
        ResetAnchors();
        UpdateAnchors();
    }

    public void SetAnchor(GameObject go) { SetAnchor(go != null ? go.transform : null); }

    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.Set(t, 0f, left);
        rightAnchor.Set(t, 1f, right);
        bottomAnchor.Set(t, 0f, bottom);
        topAnchor.Set(t, 1f, top);
        ResetAnchors();
        UpdateAnchors();
    }

    public void ResetAnchors()
    {
        leftAnchor.rect = leftAnchor.target != null ? leftAnchor.target.GetComponent<UIRect>() : null;
        rightAnchor.rect = rightAnchor.target != null ? rightAnchor.target.GetComponent<UIRect>() : null;
        bottomAnchor.rect = bottomAnchor.target != null ? bottomAnchor.target.GetComponent<UIRect>() : null;
        topAnchor.rect = topAnchor.target != null ? topAnchor.target.GetComponent<UIRect>() : null;
    }

    public void ResetAndUpdateAnchors()
    {
        ResetAnchors();
        UpdateAnchors();
    }

    public void UpdateAnchors() { OnAnchor(); }

    /// <summary>
    /// Empty here, so anchor targets are looked up by ResetAnchors but never applied, while NGUI's
    /// anchoring moves the rect's edges to follow its targets.
    /// </summary>
    protected virtual void OnAnchor() { }

    public virtual void ParentHasChanged() { }

    public virtual void Invalidate(bool includeChildren) { }
}
