/*
 * Builds and maintains an NGUI scroll list. One prefab is cloned into a UITable for each row, and
 * the clip panel, scroll bar and collider box are sized to fit between two anchor transforms. Each
 * item's laid-out position is saved in basePos. Initialize must run first. AddListItem and
 * RemoveListItem then grow or shrink the same list, lay the table out again and refresh basePos
 * for the rows they touch. resetItemPos puts every item back at its saved position with unit
 * scale.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Guardians;

public class MenuList : MonoBehaviour
{
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private UIScrollBar scrollBar;
    [SerializeField]
    private UITable table;
    [SerializeField]
    private BoxCollider2D tableBox;
    [SerializeField]
    private GameObject fore;
    [SerializeField]
    private GameObject back;

    /// <summary>
    /// Holds the items currently in the table, in row order. It stays null until the first
    /// Initialize, and AddListItem, RemoveListItem and resetItemPos check for that before doing
    /// anything.
    /// </summary>
    public List<MenuListItem> list { get; private set; }

    //=========================================================================
    private void Start()
    {
    }

    //=========================================================================
    private void Update()
    {
    }

    //=========================================================================
    public void Initialize<T>(MenuBehaviour menu, Transform top, Transform bottom, T itemObj, int itemNum, Action<T, int> initBack, Transform barTop = null, Transform barBottom = null, bool isVertical = true) where T : MenuListItem
    {
        //現アイテムを初期化
        if (list != null)
        {
            // A repeated Initialize destroys every previous item immediately, so the table lays
            // out only the new set. The same list object is reused.
            foreach (var item in list)
            {
                DestroyImmediate(item.gameObject);
            }
            list.Clear();
        }
        else
        {
            list = new List<MenuListItem>();
        }

        //スクロールバー初期化
        if (scrollBar != null)
        {
            // The bar returns to its start because the new rows replace the old content.
            scrollBar.value = 0;
        }

        //アイテムの初期化
        for (int i = 0; i < itemNum; ++i)
        {
            var item = (GameObject.Instantiate(itemObj) as T);
            Util.Attach(table.transform, item.transform);
            item.transform.localPosition -= new Vector3(0, 0, 1);
            item.gameObject.SetActive(true);
            // The suffix is the zero-padded row index, so row 7 of a prefab named Item becomes
            // Item(Clone)_007.
            item.gameObject.name += "_" + i.ToString("000");
            // initBack receives the clone and its row index before the item joins the list. This
            // is where the caller fills in content specific to that row.
            initBack(item, i);//子でしかできない固有個所
            list.Add(item);
        }

        //スクロールビューの初期化
        InitScrollView(menu, top, bottom, itemObj.column == 0 ? itemNum : itemObj.column, itemObj.padding, (isVertical ? itemObj.height : itemObj.width), itemNum, barTop, barBottom, isVertical);

        //アイテムの初期位置
        foreach (var item in list)
        {
            // basePos is read only after InitScrollView has run table.Reposition. It therefore
            // holds the laid-out position that resetItemPos restores, not the spawn position.
            item.basePos = item.transform.localPosition;
        }
    }

    //=========================================================================
    private void InitScrollView(MenuBehaviour menu, Transform top, Transform bottom, int column, Vector2 padding, float itemSize, int itemNum, Transform barTop = null, Transform barBottom = null, bool isVertical = true)
    {
        //テーブルの設定
        table.columns = column;
        // Initialize passes the item's column count here. A column of 0 becomes the item count,
        // which puts every row side by side.
        table.padding = padding;

        if (isVertical)
        {
            //クリッピングの設定
            float height = menu.menuRoot.GetY(top, bottom);
            menu.menuRoot.SetPosY(scrollView.transform, top);
            // The clip region is centred half its height below the view's origin, which SetPosY
            // places at top, so the visible area runs downward. A 600-unit gap gives a centre of
            // -300 and a height of 600.
            scrollView.panel.baseClipRegion = new Vector4(scrollView.panel.baseClipRegion.x, -(height / 2), scrollView.panel.baseClipRegion.z, height);
            // The list panel draws one step above the owning menu and the bar panel two steps
            // above it, so the bar stays over the items.
            scrollView.panel.depth = menu.panel.depth + 1;

            if (scrollBar != null)
            {
                //スクロールバーの設定
                if (scrollBar.GetComponent<UIPanel>() == null)
                {
                    // The bar needs its own UIPanel before its depth can be set, so one is added
                    // when missing.
                    scrollBar.gameObject.AddComponent<UIPanel>();
                }
                scrollBar.GetComponent<UIPanel>().depth = menu.panel.depth + 2;

                // The bar anchors default to the list anchors, which makes the bar as long as the
                // visible area.
                if (barTop == null)
                {
                    barTop = top;
                }
                if (barBottom == null)
                {
                    barBottom = bottom;
                }
                float barHeight = menu.menuRoot.GetY(barTop, barBottom);
                menu.menuRoot.SetPosY(scrollBar.transform, barTop);
                // Widget sizes are integers, so the bar length is truncated.
                scrollBar.foregroundWidget.height = (int)barHeight;
                scrollBar.backgroundWidget.height = (int)barHeight;
            }

            //ビューの設定
            float viewSize = itemSize * list.Count + table.padding.y * list.Count * 2;
            // Content length is the item size plus padding on both sides, for each row. For
            // example, 5 rows of height 100 with padding.y 10 give 5*100 + 10*5*2 = 600.
            tableBox.size = new Vector2(tableBox.size.x, viewSize);
            tableBox.center = new Vector2(tableBox.center.x, -(viewSize / 2));//クリッピング枠の反対側にゲームオブジェクトを置く
        }
        else
        {
            //スクロールビューの位置を初期化
            var transBase = scrollView.transform.localPosition;
            // The horizontal path first zeroes the view's x position and the clip offset's x. The
            // clip region is then re-anchored from a fresh left edge.
            scrollView.transform.localPosition = new Vector3(0, transBase.y, transBase.z);

            //上部はくり抜いているので、左にそのオフセットを適応
            UIPanel panel = scrollView.GetComponent<UIPanel>();
            Vector4 clipReagin = panel.finalClipRegion;
            clipReagin.x = 0;
            panel.clipOffset = new Vector2(0, panel.clipOffset.y);
            panel.baseClipRegion = clipReagin;

            //横表示設定
            float width = menu.menuRoot.GetX(top, bottom);
            menu.menuRoot.SetPosX(scrollView.transform, top);

            //クリッピングの設定
            scrollView.panel.baseClipRegion = new Vector4(width / 2, scrollView.panel.baseClipRegion.y, width, scrollView.panel.baseClipRegion.w);
            scrollView.panel.depth = menu.panel.depth + 1;


            if (scrollBar != null)
            {
                //スクロールバーの設定
                if (scrollBar.GetComponent<UIPanel>() == null)
                {
                    scrollBar.gameObject.AddComponent<UIPanel>();
                }
                scrollBar.GetComponent<UIPanel>().depth = menu.panel.depth + 2;

                if (barTop == null)
                {
                    barTop = top;
                }
                if (barBottom == null)
                {
                    barBottom = bottom;
                }
                float barWidth = menu.menuRoot.GetX(barTop, barBottom);
                menu.menuRoot.SetPosX(scrollBar.transform, barTop);
                scrollBar.foregroundWidget.width = (int)barWidth;
                scrollBar.backgroundWidget.width = (int)barWidth;
            }

            //ビューの設定
            float viewSize = itemSize * list.Count + table.padding.x * list.Count * 2;
            tableBox.size = new Vector2(viewSize, tableBox.size.y);
            // A positive centre places the box to the right of the origin, because horizontal
            // content extends rightward from the anchor.
            tableBox.center = new Vector2(viewSize / 2, tableBox.center.y); 
        }

        //テーブルの再整列
        table.Reposition();

        //スクロールビューの設定
        scrollView.ResetPosition();

        //スクロールバーフォアグラウンド
        if (fore != null)
        {
            // When fore is set, back must also be set, since both sprites are read. Turning off
            // autoResizeBoxCollider stops NGUI from resizing the colliders, so the fixed size
            // below holds.
            var foreWidget = fore.GetComponent<UISprite>();
            foreWidget.autoResizeBoxCollider = false;
            var backWidget = back.GetComponent<UISprite>();
            backWidget.autoResizeBoxCollider = false;
            // The back collider is 30 units across and as long as the foreground sprite along the
            // scroll axis.
            back.GetComponent<BoxCollider2D>().size = isVertical ? new Vector2(30, foreWidget.height) : new Vector2(foreWidget.width, 30);
        }
    }

    //=========================================================================
    public void AddListItem<T>(MenuBehaviour menu, T itemObj, int itemNum, Action<T, int> initBack) where T : MenuListItem
    {
        //既に無いとき
        if(list == null)
        {
            // Nothing is added before the first Initialize.
            return;
        }

        //追加アイテムの初期化
        int baseItemNum = list.Count;
        int newItemNum = list.Count + itemNum;
        // Indices continue from the current count, so names and initBack indices extend the
        // existing numbering. Adding 3 rows to 5 uses indices 5, 6 and 7.
        for (int i = baseItemNum; i < newItemNum; ++i)
        {
            var item = (GameObject.Instantiate(itemObj) as T);
            Util.Attach(table.transform, item.transform);
            item.transform.localPosition -= new Vector3(0, 0, 1);
            item.gameObject.SetActive(true);
            item.gameObject.name += "_" + i.ToString("000");
            initBack(item, i);//子でしかできない固有個所
            list.Add(item);
        }

        //ビューの設定
        float viewSize = itemObj.height * list.Count + table.padding.y * list.Count * 2;
        // The box is resized along y from the item height and padding.y, as in the vertical branch
        // of InitScrollView.
        tableBox.size = new Vector2(tableBox.size.x, viewSize);
        tableBox.center = new Vector2(tableBox.center.x, -(viewSize / 2));//クリッピング枠の反対側にゲームオブジェクトを置く

        //テーブルの再整列
        table.Reposition();

        //アイテムの初期位置
        for (int i = baseItemNum; i < newItemNum; ++i)
        {
            // Only the new rows get basePos recorded here. Earlier rows keep the value taken when
            // they were placed.
            var item = (list[i] as T);
            item.basePos = item.transform.localPosition;
        }
    }

    //=========================================================================
    public void RemoveListItem<T>(MenuBehaviour menu, int itemIndex, Action<T, int> updateBack) where T : MenuListItem
    {
        //既に無いとき
        if (list == null || itemIndex < 0 || itemIndex >= list.Count)
        {
            // An index outside the list, or a list that was never initialised, is ignored without
            // error.
            return;
        }

        // The item is unparented before Destroy because Unity destroys objects only at the end of
        // the frame. If it stayed under the table, the Reposition below would still lay it out.
        MenuListItem rmItem = list[itemIndex];

        //切り離し
        rmItem.transform.parent = null;

        //リストから除去
        list.RemoveAt(itemIndex);

        //アイテムを削除
        UnityEngine.Object.Destroy(rmItem.gameObject);

        //Indexの修正
        for (int i = itemIndex; i < list.Count; ++i)
        {
            MenuListItem item = list[i];
            item.transform.localPosition -= new Vector3(0, 0, 1);
            item.gameObject.name.Replace("_" + (i - 1).ToString("000"), "_" + i.ToString("000"));
        }

        //ビューの設定
        if (list.Count > 0)
        {
            // When the last row is removed the box keeps its old size, since no item is left to
            // take a height from.
            float viewSize = list[0].height * list.Count + table.padding.y * list.Count * 2;
            tableBox.size = new Vector2(tableBox.size.x, viewSize);
            tableBox.center = new Vector2(tableBox.center.x, -(viewSize / 2));//クリッピング枠の反対側にゲームオブジェクトを置く
        }

        //テーブルの再整列
        table.Reposition();

        //アイテムの初期位置
        for (int i = itemIndex; i < list.Count; ++i)
        {
            // Rows from the removed index onward have moved up by one. Their basePos is taken
            // after Reposition, and updateBack, which may be null, receives each row's new index.
            T item = (list[i] as T);
            item.basePos = item.transform.localPosition;
            if (updateBack != null)
            {
                updateBack(item, i);
            }
        }

        //スクロールビューの設定
        scrollView.UpdatePosition();
    }

    //=========================================================================
    public void resetItemPos()
    {
        // Does nothing before the first Initialize.
        if (this.list != null)
        {
            foreach (MenuListItem item in this.list)
            {
                item.gameObject.transform.localPosition = item.basePos;
                item.gameObject.transform.localScale = Vector3.one;
            }
        }
    }
}
