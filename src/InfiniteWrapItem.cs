/*
 * Base component for a scrolling list of card items, generic over a data type T and a list item
 * component U. It keeps the spawned items, a row-check callback, init and destroy flags, and the
 * card and blank atlases. Init, Reset and UpdateCardData do nothing here and finish at once, so
 * derived classes supply that behaviour. Kill tears the item list down.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using Guardians;

/// <summary>
/// アイテムを無限に並べて、スクロール出来るクラス
/// </summary>
public class InfiniteWrapItem<T, U> : MonoBehaviour where T : DataBase, new() where U : MenuListItem
{
    /// <summary> カードデータオブジェクト </summary>
    [HeaderAttribute("---カードデータオブジェクト")]
    [SerializeField]
    protected GameObject cardDataPrefab = null;

    // 表示するカードデータ
    protected List<U> cardDataObjList = new List<U>();
    // カードデータのreallistを調べるときに使うデリゲート
    protected System.Action<U> dataCheckCallback;

    // 初期化完了フラグ
    protected bool isInitEnd;
    // 破棄フラグ
    protected bool isDestroy;

    public InfiniteWrapItem()
    {

    }

    /// <summary>
    /// 破棄
    /// </summary>
    protected virtual void Kill()
    {
        // Unity's overloaded null check skips entries that were already destroyed.
        // DestroyImmediate removes each item component at once instead of at the end of the frame.
        foreach(U data in cardDataObjList)
        {
            if(data != null)
            {
                DestroyImmediate(data);
            }
        }
        this.cardDataObjList.Clear();
        this.cardDataObjList.TrimExcess();
        // The list itself is set to null, so nothing may read cardDataObjList after Kill.
        this.cardDataObjList = null;
    }

    // テクスチャ
    protected CardAtlas cardAtlas;
    /// <summary>
    /// Atlases for card textures and blank slots are kept here for derived classes. Nothing in this
    /// class creates or releases them.
    /// </summary>
    protected UIAtlas blankAtlas;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <returns></returns>
    public virtual IEnumerator Init(T[] _cards, int _maxCount, float _cardWidth, CardAtlas _utilCard, UIAtlas _blankAtlas,
                                    System.Action<U> _tapCallback, System.Action<U> _pressCallback, System.Action<U> _dataCheckCallback) { yield break; }

    /// <summary>
    /// リセットで再スタート
    /// </summary>
    /// <returns></returns>
    public virtual IEnumerator Reset(T[] _cards, int _maxCount, float _cardWidth, eSortType _eSortType, CardAtlas _utilCard, UIAtlas _blankAtlas,
                                    System.Action<U> _tapCallback, System.Action<U> _pressCallback, System.Action<U> _dataCheckCallback) { yield break; }

    /// <summary>
    /// カードデータのアップデート
    /// </summary>
    public virtual void UpdateCardData(T[] _cardArray)
    {

    }

}
