/*
 * Virtualised variant of MenuList. The base list is filled with empty PoolMenuListDummy rows that
 * only take up layout space. A fixed pool of poolNum real items moves into whichever rows fall
 * inside the clip range. UpdateViewObject works out that range from the first row's position
 * relative to clipTop. It takes items back from rows that left the range and fills rows that
 * entered it, calling the caller's callback with the row index. Items move between poolItems and
 * activeItems through AttachItem and DetachItem.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class PoolMenuList : MenuList
{
    [HeaderAttribute("---表示する範囲")]
    [SerializeField] UIPanel clippingRect = null;

    [SerializeField]
    [HeaderAttribute("---プールするオブジェクトの数")]
    private int poolNum;
    [HeaderAttribute("---ダミーのアイテム")]
    [SerializeField]
    private PoolMenuListDummy dummyPrefab = default(PoolMenuListDummy);

    private bool isVertical;
    private Transform clipTop;
    private float itemSize, clipSize, padding;
    /// <summary>
    /// dispIndex and dispNum hold the row window filled by the previous UpdateViewObject call. They
    /// start at 0, so the first call detaches nothing.
    /// </summary>
    private int dispIndex, dispNum;

    //実体プールリスト
    private List<MenuListItem> _poolItems = new List<MenuListItem>();
    public List<MenuListItem> poolItems { get { return _poolItems; } }
    //アクティブリスト
    private List<MenuListItem> _activeItems = new List<MenuListItem>();
    public List<MenuListItem> activeItems { get { return _activeItems; } }

    //=========================================================================
    public void Initialize<T>(MenuBehaviour menu, Transform top, Transform bottom, T itemObj, int itemNum, Action<T, int> initBack, Transform barTop = null, Transform barBottom = null, bool isVertical = true) where T : MenuListItem
    {
        //実体プールの初期化
        InitializePoolObjects(itemObj);
        clipTop = top;
        //高さ情報
        if (isVertical)
        {
            // itemSize is one row's step, the item size plus padding on both sides, matching the
            // spacing InitScrollView uses. clipSize is the visible length between top and bottom.
            itemSize = (itemObj.height + itemObj.padding.y * 2);
            clipSize = menu.menuRoot.GetY(top, bottom);
            padding = itemObj.padding.y;
        }
        else
        {
            itemSize = (itemObj.width + itemObj.padding.x * 2);
            clipSize = menu.menuRoot.GetX(top, bottom);
            padding = itemObj.padding.y;
        }

        //ダミーの初期化
        base.Initialize<PoolMenuListDummy>(menu, top, bottom, this.dummyPrefab, itemNum,
            (item, cnt) =>
            {
                //内容は空
            }, barTop, barBottom, isVertical);

        //表示するさしあたりのアイテムの初期化
        this.isVertical = isVertical;
        // isVertical must be set before this first fill because UpdateViewObject reads it. Only
        // rows inside the initial window receive initBack.
        this.UpdateViewObject<T>(initBack, null);
    }

    //=========================================================================
    private void InitializePoolObjects(MenuListItem itemObj)
    {
        // Each call adds poolNum more clones to the pool, parented under this object.
        for (int i = 0; i < poolNum; ++i)
        {
            var item = (GameObject.Instantiate(itemObj) as MenuListItem);
            Util.Attach(this.transform, item.transform);
            this.poolItems.Add(item);
        }
    }

    //=========================================================================
    public void AttachItem(PoolMenuListDummy dummyItem, MenuListItem item)
    {
        // The dummy deactivates and reparents the item first, and the item is then activated under
        // its row.
        dummyItem.AttachItem(item);

        item.gameObject.SetActive(true);
        this.poolItems.Remove(item);
        this.activeItems.Add(item);
    }

    //=========================================================================
    public void DetachItem(PoolMenuListDummy dummyItem)
    {
        // Requires dummyItem.child to be set, and callers check this first. The item is hidden and
        // parked under this object before the dummy drops it.
        var item = dummyItem.child;

        item.gameObject.SetActive(false);
        Util.Attach(this.transform, item.transform);
        this.poolItems.Add(item);
        this.activeItems.Remove(item);

        dummyItem.DetachItem();
    }

    //=========================================================================
    public void AddListItem<T>(MenuBehaviour menu, T itemObj, int itemNum, Action<T, int> initBack) where T : MenuListItem
    {

        //追加ダミーの初期化
        base.AddListItem(menu, dummyPrefab, itemNum,
            (item, num) =>
            {

            });

        //表示リストにないアイテムを初期化
        this.UpdateViewObject<T>(initBack, null);
    }

    //=========================================================================
    public void RemoveListItem<T>(MenuBehaviour menu, int itemIndex, Action<T, int> updateBack) where T : MenuListItem
    {
        //既に無いとき
        if (list == null || itemIndex < 0 || itemIndex >=list.Count)
        {
            return;
        }

        
        // The row's real item goes back to the pool before the dummy is destroyed. Otherwise it
        // would be destroyed along with its parent.
        PoolMenuListDummy item = list[itemIndex] as PoolMenuListDummy;
        if (item.child != null)
        {
            this.DetachItem(item);
        }

        // Removing a row inside the window shrinks dispNum, so the stored window still covers only
        // rows that hold items.
        if (itemIndex >= dispIndex && itemIndex < dispIndex + dispNum)
        {
            dispNum--;
        }

        //アイテム削除
        base.RemoveListItem<PoolMenuListDummy>(menu, itemIndex, null);

        //Indexの修正
        for (int i = itemIndex; i < list.Count; ++i)
        {
            // Rows after the removed one have moved up by one index. updateBack receives each
            // attached item with its new index, so it must be non-null whenever such a row exists.
            item = list[i] as PoolMenuListDummy;
            if (item.child != null)
            {
                updateBack(item.child as T, i);
            }
        }
    }

    //=========================================================================
    public void UpdateViewObject<T>(Action<T, int> updateCallback, Func<T, int, bool> match) where T : MenuListItem
    {
        //既に無いとき
        if (list == null || list.Count <= 0)
        {
            return;
        }

        MenuListItem head = list[0];
        // basePos is the head's laid-out position. Mapping it through its parent into clipTop's
        // space makes headPos follow the scroll.
        Vector3 headPos = clipTop.InverseTransformPoint(head.transform.parent.TransformPoint(head.basePos));

        int baseDispIndex = dispIndex, baseDispNum = dispNum;
        float viewPos = (isVertical ? (headPos.y + itemSize * 0.5f) : (headPos.x - itemSize * 0.5f));

        //-tが上に上がる。座標は下。
        if (isVertical)
        {
            // With itemSize 120, clipSize 600 and headPos.y 300, viewPos is 360, dispIndex is 3,
            // firstItemPosModify is 0 and dispNum is 600/120 + 1 = 6. Rows 3 to 8 are therefore
            // shown. The cast truncates toward zero, so content pulled past the start gives 0 or a
            // negative index.
            dispIndex = (int)((viewPos) / (itemSize));
            float firstItemPosModify = -viewPos + dispIndex * (itemSize);
            dispNum = (int)((clipSize - firstItemPosModify) / itemSize) + 1;
        }
        else
        {
            // Horizontal content scrolls toward negative x, which is why viewPos is divided by
            // -itemSize.
            dispIndex = (int)((viewPos) / (-itemSize));
            float firstItemPosModify =viewPos + dispIndex * (itemSize);
            dispNum = (int)((clipSize - firstItemPosModify) / itemSize) + 1;
        }

        // The window is clipped at the end of the list. With 7 rows, dispIndex 3 and dispNum 6,
        // dispNum becomes 4.
        if (dispIndex + dispNum >= list.Count)
        {
            dispNum = list.Count - dispIndex;
        }

        //ビュー範囲外の物を取り除く
        for (int i = baseDispIndex; i < baseDispIndex + baseDispNum && i < list.Count; ++i)
        {
            // Negative indices, from content pulled past the start, are skipped in both loops.
            if (i < 0)
            {
            }
            else if (i < dispIndex || i >= dispIndex + dispNum)
            {
                // Only rows that were in the old window but are outside the new one give their
                // item back.
                PoolMenuListDummy item = this.list[i] as PoolMenuListDummy;
                if (item.child != null)
                {
                    this.DetachItem(item);
                }
            }
        }

        //ビュー範囲内の物で再落とし込み
        for (int i = dispIndex; i < dispIndex + dispNum && i < list.Count; ++i)
        {
            if (i < 0)
            {
            }
            else if (i < baseDispIndex || i >= baseDispIndex + baseDispNum)
            {
                // Only rows that just entered the window are filled. Rows that stayed in view keep
                // their item untouched.
                PoolMenuListDummy item = this.list[i] as PoolMenuListDummy;

                {
                    MenuListItem child = null;
                    if (match != null)
                    {
                        // match lets the caller prefer a pooled item suited to row i. Failing
                        // that, the first free item is taken.
                        child = poolItems.Find(x => match(x as T, i));
                    }
                    if (child != null)
                    {
                        // The callback runs while the item is still in the pool, before it is
                        // attached to its row.
                        updateCallback(child as T, i);
                        this.AttachItem(item, child);
                    }
                    else
                    {
                        //なければ先頭を持ってくる
                        child = this.poolItems.FirstOrDefault();
                        // With every pooled item in use the row stays empty, as rows out of view do.
                        if (child != null)
                        {
                            updateCallback(child as T, i);
                            this.AttachItem(item, child);
                        }
                    }
                }
            }
        }
    }
}
