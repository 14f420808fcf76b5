/*
 * Pages through the children of a UIGrid inside a UIScrollView and centers the chosen child with
 * the scroll view's centerOnChild. pageIndex is the logical page number announced through
 * onUpdatePage, while m_PageLimitCount is the slot in the cached pages array that is centered. In
 * loop mode, stepping past either end moves the page from the opposite end across and rotates the
 * array, so the row wraps without jumping back. Update can advance one page every m_AutoScroolPace
 * seconds, and each ScrollPage or SetPage call that gets past its guards restarts that countdown.
 */
using UnityEngine;
using UnityEngine.Events;

public class UIScrollPage : MonoBehaviour
{
    [SerializeField]
    private UIScrollView m_ScrollView;

    [SerializeField]
    private UIGrid m_Grid;

    [SerializeField]
    [Header("---自動でページ移動するか")]
    private bool m_IsAutoScroolPage;

    [Header("---ページ更新時に呼ばれるイベント")]
    [SerializeField]
    private UnityEvent m_OnUpdatePage;
    
    [Header("---自動ページ移動の間隔")]
    public float m_AutoScroolPace = 4.0f;

    [Header("---ページを終端でループさせるか")]
    public bool m_IsLoopPage = true;

    private int m_PageLimitCount;
    private float m_ScrollPaceCount;

    private Transform[] m_Pages;
    /// <summary>
    /// Filled from the grid's children on first use and then cached, so children added to the grid
    /// later are not picked up; in loop mode ScrollPage reorders this array.
    /// </summary>
    private Transform[] pages
    {
        get
        {
            if (m_Pages == null || m_Pages.Length <= 0)
            {
                m_Pages = this.m_Grid.GetChildList().ToArray();
            }
            return m_Pages;
        }
    }

    public int pageCount
    {
        get { return pages.Length; }
    }

    public int pageIndex
    {
        private set;
        get;
    }

    public UnityEvent onUpdatePage
    {
        get { return this.m_OnUpdatePage; }
    }

    public UIScrollView scrollView
    {
        get { return this.m_ScrollView; }
    }

    public UIGrid grid
    {
        get {return this.m_Grid; }
    }

    void Start()
    {
        this.m_ScrollPaceCount = this.m_AutoScroolPace;
    }

    void Update()
    {
        if (!this.enabled) return;

        // 自動ページ移動.
        if (this.m_IsAutoScroolPage)
        {
            // ScrollPage resets the countdown itself; with fewer than two pages it returns before
            // the reset, so the call repeats each frame with no effect.
            this.m_ScrollPaceCount -= Time.deltaTime;
            if (m_ScrollPaceCount <= 0f)
            {
                this.ScrollPage(1);
            }
        }
    }

    /// <summary>
    /// 指定した方向にページを移動させます.
    /// </summary>
    /// <param name="directoin"></param>
    public void ScrollPage(int directoin)
    {
        if (this.pages == null ||
            this.pages.Length < 2)
        {
            return;
        }

        // temp collects the new logical index, which is compared with pageIndex at the end to
        // decide whether the event fires.
        int temp = this.pageIndex;

        this.m_PageLimitCount += directoin;

        // ループ
        if (this.m_IsLoopPage)
        {
            // A page needs to be moved across only when the slot leaves the array.
            if (this.m_PageLimitCount < 0 ||
                this.m_PageLimitCount >= this.pageCount)
            {
                // 現在のページを保持.
                Transform _firstPage = this.pages[0];
                Transform _lastPage = this.pages[this.pageCount - 1];

                // 移動量を計算.
                Vector3 _movePace = Vector3.right * (directoin * this.grid.cellWidth);

                // For a backward step, the last page is placed one cell before the first and moved
                // to the front of the array; a forward step is the mirror image.
                if(directoin < 0)
                {
                    // 一番後ろに持ってくる.
                    _lastPage.localPosition = _firstPage.localPosition + _movePace;

                    // Arrayの持ち方を更新する.
                    for (int i = this.pageCount - 1; i >= 1; i--)
                    {
                        this.pages[i] = this.pages[i - 1];
                    }
                    this.pages[0] = _lastPage;
                }
                else if (directoin > 0)
                {
                    _firstPage.localPosition = _lastPage.localPosition + _movePace;

                    for (int i = 0; i < this.pageCount - 1; i++)
                    {
                        this.pages[i] = this.pages[i + 1];
                    }
                    this.pages[pageCount - 1] = _firstPage;
                }

                // ページの調整.
                foreach(var _p in this.pages)
                {
                    // Every page, including the one just moved, shifts back one cell, so with
                    // evenly spaced cells the row covers the same span it did before the rotation.
                    _p.localPosition -= _movePace;
                }

                // スクロールビューを調整.
                this.scrollView.MoveRelative(_movePace);
            }

            // 循環.
            temp += directoin % this.pageCount;
            // Wraps into 0…count-1: with 3 pages, index 2 plus 1 gives 3 and (3 + 3) % 3 = 0,
            // while index 0 minus 1 gives -1 and (-1 + 3) % 3 = 2.
            temp = (temp + this.pageCount) % this.pageCount;
        }
        else
        {
            // Without looping, the index stops at the first or last page.
            temp = Mathf.Clamp(temp + directoin, 0, this.pageCount - 1);
        }

        if (temp != this.pageIndex)
        {
            this.pageIndex = temp;

            // ページ更新イベントを呼ぶ.
            if (this.onUpdatePage != null)
            {
                this.onUpdatePage.Invoke();
            }
        }

        // カウントの調整.
        this.m_PageLimitCount = Mathf.Clamp(this.m_PageLimitCount, 0, this.pageCount - 1);

        // スクロール設定.
        this.scrollView.centerOnChild.CenterOn(this.pages[this.m_PageLimitCount]);

        // ページスクロールのタイミング初期化.
        this.m_ScrollPaceCount = m_AutoScroolPace;
    }

    /// <summary>
    /// Jumps at once to a logical page, clamped to the valid range, and fires onUpdatePage only if
    /// it changed. The scroll view is moved by the difference between the page position and the
    /// panel's clip offset, with no centering animation.
    /// </summary>
    public void SetPage(int index)
    {
        index = Mathf.Clamp(index, 0, this.pageCount - 1);

        if (index != this.pageIndex)
        {
            this.pageIndex = index;
            
            // ページ更新イベントを呼ぶ.
            if (this.onUpdatePage != null)
            {
                this.onUpdatePage.Invoke();
            }
        }

        this.m_PageLimitCount = this.pageIndex;

        Vector3 _diff = this.pages[this.pageIndex].localPosition - (Vector3)this.scrollView.panel.clipOffset;
        this.scrollView.MoveRelative(-_diff);

        // ページスクロールのタイミング初期化.
        this.m_ScrollPaceCount = m_AutoScroolPace;
    }
}
