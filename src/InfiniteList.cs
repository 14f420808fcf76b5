/*
 * Builds and rebuilds a vertically scrolling grid of card rows in which only a bounded number of
 * row objects exist, and the wrap component recycles them as the view scrolls. Cards are cut into
 * rows of lineCount items. Each row is a clone of cardWrapItemPrefab whose U component receives
 * its slice of cards, the atlases and the callbacks. CreateGuradianList builds rows from scratch,
 * one per frame, while ResetGuradianList reuses the rows already held in cardWrapList, rebinds
 * them and destroys any surplus in a single frame. Kill tears the rows down, and subclasses supply
 * atlas creation, per-row data on scroll and updates through the virtual methods.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 無限スクロールリスト
/// </summary>
public class InfiniteList<T, U, V> : MonoBehaviour
    where T : DataBase, new()
    where U : InfiniteWrapItem<T, V>
    where V : MenuListItem
{
    // カードプレハブ
    [SerializeField]
    [Header("---一列分のカードプレハブ")]
    protected GameObject cardWrapItemPrefab;

    // 一列のカード数
    [Header("---一列に表示するアイテム数")]
    [SerializeField]
    protected int lineCount = 5;

    // 描画対象列数
    [Header("---描画対象の列数")]
    [SerializeField]
    protected int drawLineCount = 8;

    // カードリスト
    [Header("---リスト")]
    [SerializeField]
    protected UIScrollView cardList;

    // GridとWrap
    [Header("---無限ループ用コンポーネント")]
    [SerializeField]
    protected GuardianWrapContent wrap;
    /// <summary>
    /// Consulted only after a build: when it is enabled, CalcWidget is called so the bounds reflect
    /// the newly created rows.
    /// </summary>
    [SerializeField]
    protected UIScrollBounds scrollBounds;

    /// <summary> ラップした各カードデータ </summary>
    protected List<U> cardWrapList = new List<U>();

    /// <summary> カードリストのバックアップ </summary>
    protected List<T> backupCardList = new List<T>();

    /// <summary> タップ時コールバック </summary>
    protected Action<V> tapCallback;
    /// <summary> プレス時コールバック </summary>
    protected Action<V> pressCallback;
    /// <summary> 比較判定時コールバック </summary>
    protected Action<V> dataCheckCallback;

    protected UIAtlas blankAtlas = null;

    /// <summary> ソートタイプ </summary>
    protected eSortType sortType;

    /// <summary> スクロールビュー </summary>
    public UIScrollView scrollView { get { return cardList; } }
    /// <summary> スクロールビューのパネル </summary>
    public UIPanel ScrollViewPanel { get { return cardList.panel; } }
    /// <summary> カードリストの総数 </summary>
    public int listCount { get { return backupCardList.Count; } }

    /// <summary> AtlasManagerエイリアス </summary>
    protected AtlasManager atlasMgr { get { return SingletonMonoBehaviour<AtlasManager>.Instance; } }

    /// <summary>
    /// The default does no work beyond waiting one frame; subclasses override it to prepare a
    /// single data item.
    /// </summary>
    protected virtual IEnumerator Init(T _data)
    {
        yield return null;
    }

    /// <summary> 破棄 </summary>
    public void Kill()
    {
        // Keeps the row list object so a later build can refill it.
        Kill(false);
    }

    public void Kill(bool _isDestroy)
    {
        if (cardWrapList != null)
        {
            foreach (U item in cardWrapList)
            {
                // DestroyImmediate removes each row at once rather than at the end of the frame.
                DestroyImmediate(item.gameObject);
            }
            cardWrapList.Clear();
            cardWrapList.TrimExcess();
            if (_isDestroy)
            {
                // With the list set to null, every later Kill skips the row loop because of the
                // null check above. The building methods add to this list, so it must be assigned
                // again before they run.
                cardWrapList = null;
            }
        }
        // Stops the wrap component from recycling rows.
        wrap.isUpdate = false;
    }

    /// <summary> カードリスト設定 </summary>
    protected virtual void CopyCardList(List<T> _srcCardList)
    {
        // カードリストをコピー
        if (backupCardList != null)
        {
            backupCardList.Clear();
            backupCardList.TrimExcess();
            backupCardList = null;
        }
        // The new list holds the same element references as the source, so later adds or removals
        // on the source list do not change backupCardList or listCount.
        backupCardList = new List<T>(_srcCardList);
    }

    /// <summary>　アトラス生成 </summary>
    protected virtual IEnumerator CreateAtlas(List<T> _list) { yield break; }

    #region リスト作成
    /// <summary> (通常)カードリストを作成 </summary>
    public virtual IEnumerator CreateGuradianList(List<T> _cardList,
                                    CardAtlas _cardAtlas,
                                    UIAtlas _blankAtlas,
                                    Action<V> _tapCallback,
                                    Action<V> _pressCallback,
                                    Action<V> _dataCheckCallback)
    {
        // Counts how many whole rows fit in the panel; with soft clipping the softness band is
        // removed from both edges first. For example, a view height of 600 with softness 20 and
        // itemSize 100 gives (600 - 40) / 100 = 5 rows.
        int line = (ScrollViewPanel.clipping == UIDrawCall.Clipping.SoftClip)
                    ? (int)(ScrollViewPanel.GetViewSize().y - (ScrollViewPanel.clipSoftness.y * 2)) / wrap.itemSize
                    : (int)ScrollViewPanel.GetViewSize().y / wrap.itemSize;

        // コールバックを保存
        tapCallback = _tapCallback;
        pressCallback = _pressCallback;
        dataCheckCallback = _dataCheckCallback;

        // WrapContent有効化
        wrap.enabled = true;

        // 描画範囲計算
        int loopCount = _cardList.Count / lineCount;
        // Rounds the row count up so a partial last row still gets a row: 23 cards with lineCount
        // 5 give 4 + 1 = 5 rows.
        loopCount += _cardList.Count % lineCount == 0 ? 0 : 1;

        // Row indices run from 0 down to -(rows - 1), matching the downward layout; with 5 rows
        // the wrap may address indices -4 through 0.
        wrap.minIndex = -(loopCount - 1);
        wrap.maxIndex = 0;
        // Only up to drawLineCount rows are instantiated, and the wrap reuses them for the rest of
        // the data: 30 rows with drawLineCount 8 still create 8 objects.
        loopCount = loopCount > drawLineCount ? drawLineCount : loopCount;

        // 描画
        yield return new WaitForSeconds(0.1f);
        int index = 0;
        int range = 0;
        GameObject obj = null;
        U item = null;
        T[] cards = null;
        for (int i = 0; i < loopCount; i++)
        {
            index = i * lineCount;
            // The last row may be short: with 23 cards, row 4 starts at index 20 and takes the
            // remaining 3.
            range = _cardList.Count - index < lineCount ? _cardList.Count - index : lineCount;
            cards = _cardList.GetRange(index, range).ToArray();

            // プレハブクローン
            obj = Instantiate(cardWrapItemPrefab) as GameObject;
            if (obj == null)
            {
                continue;
            }
            Util.Attach(wrap.transform, obj.transform);
            // Rows stack downward by itemSize each, so row i sits at y = -itemSize * i.
            obj.transform.localPosition = new Vector3(0, -1 * wrap.itemSize * i, 0);
            // Two-digit names keep alphabetical order equal to row order up to 99 rows, which the
            // alphabetical sort below depends on.
            obj.name = i.ToString("00");

            // ラップコンポーネント取得
            item = obj.GetComponent<U>();
            // A failed clone, or a prefab without the U component, skips that row, so cardWrapList
            // can end up shorter than loopCount.
            if (item == null)
            {
                continue;
            }
            // ラップ初期化
            StartCoroutine(item.Init(cards, lineCount, 128, _cardAtlas, _blankAtlas, _tapCallback, _pressCallback, dataCheckCallback));
            // Row initialization runs as its own coroutine, so this loop continues without waiting
            // for it to finish.
            cardWrapList.Add(item);

            // ソート
            wrap.SortAlphabetically();

            // 位置をリセット
            cardList.ResetPosition();

            // ローディングを解放
            yield return null;
        }

        // 無限スクロール有効化
        wrap.isUpdate = (cardWrapList.Count > 5);
        // Recycling is turned on only with more than 5 rows, and scrolling only when there are
        // more rows than the visible row count computed at the top.
        scrollView.enabled = (cardWrapList.Count > line);


        // 再度ソート
        wrap.SortAlphabetically();

        // scrollBoundsを再計算
        if (scrollBounds.enabled)
        {
            scrollBounds.CalcWidget();
        }

        // ドラッグ範囲制限ON
        scrollView.restrictWithinPanel = true;
    }

    /// <summary> (通常)カードリストを再作成する(既存のデータ用) </summary>
    public virtual IEnumerator ResetGuradianList(List<T> _cardList,
                                    CardAtlas _cardAtlas,
                                    UIAtlas _blankAtlas,
                                    eSortType _eSortType,
                                    Action<V> _tapCallback,
                                    Action<V> _pressCallback,
                                    Action<V> _dataCheckCallback)
    {
        int line = (ScrollViewPanel.clipping == UIDrawCall.Clipping.SoftClip)
                    ? (int)(ScrollViewPanel.GetViewSize().y - (ScrollViewPanel.clipSoftness.y * 2)) / wrap.itemSize
                    : (int)ScrollViewPanel.GetViewSize().y / wrap.itemSize;

        // コールバックを保存
        tapCallback = _tapCallback;
        pressCallback = _pressCallback;
        dataCheckCallback = _dataCheckCallback;

        // True when row i already exists in cardWrapList and can be reused instead of cloned.
        bool isDup = false;

        // 描画範囲計算
        int loopCount = _cardList.Count / lineCount;
        loopCount += _cardList.Count % lineCount == 0 ? 0 : 1;

        wrap.minIndex = -(loopCount - 1);
        wrap.maxIndex = 0;
        loopCount = loopCount > drawLineCount ? drawLineCount : loopCount;

        // リストを再生成
        int index = 0;
        int range = 0;
        T[] cards = null;
        GameObject obj = null;
        U item = null;
        // Unlike CreateGuradianList, this loop never yields, so all rows are rebound within one
        // frame.
        for (int i = 0; i < loopCount; i++)
        {
            index = i * lineCount;
            range = _cardList.Count - index < lineCount ? _cardList.Count - index : lineCount;
            cards = _cardList.GetRange(index, range).ToArray();

            // 対象が既存ならそのまま表示処理
            isDup = i < cardWrapList.Count;

            // プレハブクローン
            obj = null;
            if (isDup)
            {
                // SetActive(true) makes sure a reused row is shown; if its GameObject reads as
                // null, a fresh clone takes its place.
                if (cardWrapList[i].gameObject != null)
                {
                    obj = cardWrapList[i].gameObject;
                    obj.SetActive(true);
                }
                else
                {
                    obj = Instantiate(cardWrapItemPrefab) as GameObject;
                }
            }
            else
            {
                obj = Instantiate(cardWrapItemPrefab) as GameObject;
            }

            if (obj == null)
            {
                continue;
            }

            Util.Attach(wrap.transform, obj.transform);
            obj.transform.localPosition = new Vector3(0, -1 * wrap.itemSize * i, 0);
            obj.name = i.ToString("00");

            // ラップコンポーネント取得
            item = obj.GetComponent<U>();
            if (item == null)
            {
                continue;
            }
            // ラップ初期化
            StartCoroutine(item.Reset(cards, lineCount, 128, _eSortType, _cardAtlas, _blankAtlas, _tapCallback, _pressCallback, dataCheckCallback));
            // Reused slots are overwritten in place so row i keeps position i in cardWrapList,
            // while new rows are appended.
            if (isDup)
            {
                cardWrapList[i] = item;
            }
            else
            {
                cardWrapList.Add(item);
            }

            // ソート
            if (loopCount > 1)
            {
                // With a single row there is nothing to reorder, so sorting and repositioning are
                // skipped.
                wrap.SortAlphabetically();

                // 位置をリセット
                cardList.ResetPosition();
            }
        }

        // はみ出て描画された分を削る
        if (cardWrapList.Count > loopCount)
        {
            // Walks backward from the end and stops at index loopCount, destroying each surplus
            // row; with 8 rows held and 3 needed, indices 7 down to 3 are destroyed.
            for (int i = cardWrapList.Count - 1; i >= 0; i--)
            {
                if (i < loopCount)
                {
                    break;
                }
                // Detaching first takes the row out of the wrap's children before it is destroyed.
                cardWrapList[i].gameObject.transform.parent = null;
                DestroyImmediate(cardWrapList[i].gameObject);
                // Slots are nulled rather than removed during the loop so the indices stay valid;
                // RemoveAll then drops them all at once.
                cardWrapList[i] = null;
            }
            cardWrapList.RemoveAll(n => n == null);
            cardWrapList.TrimExcess();
        }

        // 無限スクロール有効化
        wrap.isUpdate = (cardWrapList.Count > 5);
        scrollView.enabled = (cardWrapList.Count > line);

        // 再度ソート
        wrap.SortAlphabetically();

        // scrollBoundsを再計算
        if (scrollBounds.enabled)
        {
            scrollBounds.CalcWidget();
        }

        // ドラッグ範囲制限ON
        scrollView.restrictWithinPanel = true;
        // Resets the scroll position again after the bounds and the drag restriction are set.
        cardList.ResetPosition();

        yield break;
    }
    /// <summary>
    /// 各カードに情報の設定
    /// GuardianWrapContent内のハンドラから作成する
    /// スクロール時のみ呼ばれる
    /// </summary>
    public virtual void CardInit(GameObject _go, int _wrapIndex, int _realIndex) { }

    #endregion

    /// <summary>
    /// リストを更新する
    /// 比較判定処理を強制更新
    /// 上昇下降が変わった場合の再描画用
    /// 描画されていないオブジェクトの色は反映されない
    /// </summary>
    public virtual void UpdateDataCardlist(List<T> _updateCardList) { }
}
