// Stand-in for NGUI's UIGrid, UITable and UIWrapContent (own code, written from the game's callers).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    public enum Arrangement { Horizontal, Vertical, CellSnap }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
    public delegate void OnReposition();

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>
    /// animateSmoothly and keepWithinPanel are never read in this stub: children jump straight to
    /// their cells, where NGUI's UIGrid can spring them into place and keep them inside the panel.
    /// </summary>
    public bool animateSmoothly = false;
    public bool hideInactive = true;
    public bool keepWithinPanel = false;
    public OnReposition onReposition;
    public System.Comparison<Transform> onCustomSort;

    [System.NonSerialized] protected bool mReposition = false;

    public bool repositionNow { get { return mReposition; } set { if (value) { mReposition = true; enabled = true; } } }

    public List<Transform> GetChildList()
    {
        return ChildList(transform, hideInactive, (int)sorting, onCustomSort);
    }

    // The children in the order a grid or table lays them out (sorting as UIGrid.Sorting's numbers).
    internal static List<Transform> ChildList(Transform t, bool hideInactive, int sorting, System.Comparison<Transform> custom)
    {
        var list = new List<Transform>();
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform c = t.GetChild(i);
            if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
        }
        if (sorting == (int)Sorting.Alphabetic) list.Sort(SortByName);
        else if (sorting == (int)Sorting.Horizontal) list.Sort(SortHorizontal);
        else if (sorting == (int)Sorting.Vertical) list.Sort(SortVertical);
        else if (sorting == (int)Sorting.Custom && custom != null) list.Sort(custom);
        return list;
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index >= 0 && index < list.Count ? list[index] : null;
    }

    public static int SortByName(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); }
    public static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }
    public static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }

    protected virtual void Start()
    {
        Reposition();
    }

    protected virtual void Update()
    {
        if (mReposition) Reposition();
    }

    public virtual void Reposition()
    {
        mReposition = false;
        List<Transform> list = GetChildList();
        int x = 0, y = 0, maxX = 0, maxY = 0;
        foreach (Transform t in list)
        {
            Vector3 pos = t.localPosition;
            float depth = pos.z;
            if (arrangement == Arrangement.CellSnap)
            {
                if (cellWidth > 0) pos.x = Mathf.Round(pos.x / cellWidth) * cellWidth;
                if (cellHeight > 0) pos.y = Mathf.Round(pos.y / cellHeight) * cellHeight;
            }
            else if (arrangement == Arrangement.Horizontal)
                pos = new Vector3(cellWidth * x, -cellHeight * y, depth);
            else
                pos = new Vector3(cellWidth * y, -cellHeight * x, depth);
            t.localPosition = pos;

            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }

        if (pivot != UIWidget.Pivot.TopLeft && list.Count > 0)
        {
            Vector2 po = NGUIMath.GetPivotOffset(pivot);
            float fx, fy;
            if (arrangement == Arrangement.Horizontal) { fx = Mathf.Lerp(0f, maxX * cellWidth, po.x); fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y); }
            else { fx = Mathf.Lerp(0f, maxY * cellWidth, po.x); fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y); }
            foreach (Transform t in list)
            {
                Vector3 pos = t.localPosition;
                pos.x -= fx;
                pos.y -= fy;
                t.localPosition = pos;
            }
        }

        if (onReposition != null) onReposition();
    }
}

public class UITable : UIWidgetContainer
{
    public enum Direction { Down, Up }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
    public delegate void OnReposition();

    public int columns = 0;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public UIWidget.Pivot cellAlignment = UIWidget.Pivot.TopLeft;
    public bool hideInactive = true;
    /// <summary>
    /// keepWithinPanel is never read in this stub; NGUI's UITable uses it to keep the table inside
    /// its panel.
    /// </summary>
    public bool keepWithinPanel = false;
    public Vector2 padding = Vector2.zero;
    public OnReposition onReposition;
    public System.Comparison<Transform> onCustomSort;

    [System.NonSerialized] protected bool mReposition = false;

    public bool repositionNow { get { return mReposition; } set { if (value) { mReposition = true; enabled = true; } } }

    public List<Transform> GetChildList()
    {
        return UIGrid.ChildList(transform, hideInactive, (int)sorting, onCustomSort);
    }

    protected virtual void Start() { Reposition(); }

    protected virtual void LateUpdate()
    {
        if (mReposition) Reposition();
    }

    public virtual void Reposition()
    {
        mReposition = false;
        List<Transform> children = GetChildList();
        int count = children.Count;
        if (count == 0) { if (onReposition != null) onReposition(); return; }

        int cols = columns > 0 ? columns : count;
        int rows = (count + cols - 1) / cols;
        var bounds = new Bounds[count];
        var colWidth = new float[cols];
        var rowHeight = new float[rows];
        for (int i = 0; i < count; ++i)
        {
            bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(children[i], !hideInactive);
            int c = i % cols, r = i / cols;
            colWidth[c] = Mathf.Max(colWidth[c], bounds[i].size.x);
            rowHeight[r] = Mathf.Max(rowHeight[r], bounds[i].size.y);
        }

        Vector2 align = NGUIMath.GetPivotOffset(cellAlignment);
        float y = 0f;
        for (int r = 0; r < rows; ++r)
        {
            float x = 0f;
            for (int c = 0; c < cols; ++c)
            {
                int i = r * cols + c;
                if (i >= count) break;
                Bounds b = bounds[i];
                Transform t = children[i];
                Vector3 pos = t.localPosition;
                float cellLeft = x + padding.x;
                float cellTop = y - padding.y;
                pos.x = cellLeft - b.min.x + pos.x + (colWidth[c] - b.size.x) * align.x;
                if (direction == Direction.Down)
                    pos.y = cellTop - b.max.y + pos.y - (rowHeight[r] - b.size.y) * (1f - align.y);
                else
                    pos.y = -cellTop - b.min.y + pos.y + (rowHeight[r] - b.size.y) * align.y;
                t.localPosition = pos;
                x += colWidth[c] + padding.x * 2f;
            }
            y -= rowHeight[r] + padding.y * 2f;
        }

        if (onReposition != null) onReposition();
    }
}

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    /// <summary>
    /// cullContent is never read in this stub, so items outside the panel's clip region stay
    /// active; NGUI's UIWrapContent deactivates the ones that cannot be seen.
    /// </summary>
    public bool cullContent = true;
    public int minIndex = 0;
    public int maxIndex = 0;
    public bool hideInactive = false;
    public OnInitializeItem onInitializeItem;

    [System.NonSerialized] protected UIPanel mPanel;
    [System.NonSerialized] protected UIScrollView mScroll;
    [System.NonSerialized] protected bool mHorizontal = false;
    [System.NonSerialized] protected bool mFirstTime = true;
    [System.NonSerialized] protected List<Transform> mChildren = new List<Transform>();

    protected virtual void Start()
    {
        SortBasedOnScrollMovement();
        WrapContent();
        if (mScroll != null) mScroll.GetComponent<UIPanel>().onClipMove = OnMove;
        mFirstTime = false;
    }

    protected virtual void OnMove(UIPanel panel) { WrapContent(); }

    protected bool CacheScrollView()
    {
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        mScroll = mPanel != null ? mPanel.GetComponent<UIScrollView>() : null;
        if (mScroll != null)
        {
            if (mScroll.movement == UIScrollView.Movement.Horizontal) mHorizontal = true;
            else if (mScroll.movement == UIScrollView.Movement.Vertical) mHorizontal = false;
            else return false;
            return true;
        }
        // No scroll view above: guess the direction from how the game laid the children out.
        Transform t = transform;
        // NGUI's UIWrapContent returns false here and does no sorting or wrapping; this stub
        // guesses the direction and goes on.
        float spreadX = 0f, spreadY = 0f;
        for (int i = 0; i < t.childCount; ++i)
        {
            Vector3 p = t.GetChild(i).localPosition;
            spreadX = Mathf.Max(spreadX, Mathf.Abs(p.x));
            spreadY = Mathf.Max(spreadY, Mathf.Abs(p.y));
        }
        mHorizontal = spreadX > spreadY;
        return true;
    }

    void CollectChildren()
    {
        mChildren.Clear();
        Transform t = transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform c = t.GetChild(i);
            if (hideInactive && !c.gameObject.activeInHierarchy) continue;
            mChildren.Add(c);
        }
    }

    public virtual void SortBasedOnScrollMovement()
    {
        if (!CacheScrollView()) return;
        CollectChildren();
        if (mHorizontal) mChildren.Sort(UIGrid.SortHorizontal);
        else mChildren.Sort(UIGrid.SortVertical);
        ResetChildPositions();
    }

    public virtual void SortAlphabetically()
    {
        if (!CacheScrollView()) return;
        CollectChildren();
        mChildren.Sort(UIGrid.SortByName);
        ResetChildPositions();
    }

    protected virtual void ResetChildPositions()
    {
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
            UpdateItem(t, i);
        }
    }

    int RealIndexOf(Transform t)
    {
        if (itemSize == 0) return 0;
        return mHorizontal ? Mathf.RoundToInt(t.localPosition.x / itemSize) : Mathf.RoundToInt(t.localPosition.y / itemSize);
    }

    bool InRange(int realIndex) { return minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex); }

    public virtual void WrapContent()
    {
        if (mChildren.Count == 0 || mPanel == null) { CacheScrollView(); CollectChildren(); }
        int count = mChildren.Count;
        if (count == 0 || itemSize == 0) return;

        float extents = itemSize * count * 0.5f;
        Vector3 center = Vector3.zero;
        if (mPanel != null)
        {
            Vector4 clip = mPanel.finalClipRegion;
            Vector3 panelCenter = new Vector3(clip.x, clip.y, 0f);
            Vector3 wrapInPanel = NGUIMath.RelativePosition(mPanel.transform, transform);
            Vector3 s = transform.localScale;
            center = panelCenter - wrapInPanel;
            if (s.x != 0f) center.x /= s.x;
            if (s.y != 0f) center.y /= s.y;
        }

        for (int i = 0; i < count; ++i)
        {
            Transform t = mChildren[i];
            if (t == null) continue;
            Vector3 pos = t.localPosition;
            float distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
            bool moved = false;
            if (distance < -extents)
            {
                Vector3 p2 = pos;
                if (mHorizontal) p2.x += extents * 2f; else p2.y += extents * 2f;
                int real = mHorizontal ? Mathf.RoundToInt(p2.x / itemSize) : Mathf.RoundToInt(p2.y / itemSize);
                if (InRange(real)) { t.localPosition = p2; moved = true; }
            }
            else if (distance > extents)
            {
                Vector3 p2 = pos;
                if (mHorizontal) p2.x -= extents * 2f; else p2.y -= extents * 2f;
                int real = mHorizontal ? Mathf.RoundToInt(p2.x / itemSize) : Mathf.RoundToInt(p2.y / itemSize);
                if (InRange(real)) { t.localPosition = p2; moved = true; }
            }
            if (moved) UpdateItem(t, i);
        }
    }

    protected virtual void UpdateItem(Transform item, int index)
    {
        if (onInitializeItem == null) return;
        onInitializeItem(item.gameObject, index, RealIndexOf(item));
    }
}
