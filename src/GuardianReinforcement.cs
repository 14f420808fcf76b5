/*
 * Tracks which cards are picked as power-up materials and colours the card list to match. Picks
 * are capped at `Configuration.CARD_SELECT_MAX`. Ids of cards in any deck, collected by
 * SetDeckData, are never selectable. Selected ids are kept in pick order in `listData`, and copies
 * of the same cards sit in `subWindowAccessUtility.cardList`, where a deselect removes one entry
 * and appends a null so the list keeps its length. ClickMaterialList changes both lists and
 * recalculates. DataChange then redraws each list card with its gray/white state and its pick
 * number.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

public class GuardianReinforcement
{
    private int maxCount;
    private int materialCnt = 0;
    /// <summary>
    /// Selected material ids in pick order. A card's position plus one is the number shown on it.
    /// </summary>
    private List<ulong> listData;

    /// <summary>
    /// Ids of cards placed in any deck, with duplicates skipped. These cards are always shown as
    /// occupied.
    /// </summary>
    private List<ulong> deckMemberlist = new List<ulong>();

    private SubWindowAccessUtility _subWindowAccessUtility = new SubWindowAccessUtility();
    public SubWindowAccessUtility subWindowAccessUtility { get { return this._subWindowAccessUtility; } }

    public GuardianReinforcement()
    {
        if (this.listData == null)
        {
            this.listData = new List<ulong>();
        }
        this.listData.Clear();
        this.listData.TrimExcess();
        this.maxCount = Configuration.CARD_SELECT_MAX;
    }

    /// <summary>
    /// Adds ids from an existing material array, skipping empty entries and ids already picked, and
    /// counts each new one.
    /// </summary>
    public void SetIdList(Data_card[] _materialCardArray)
    {
        if (this.listData == null)
        {
            this.listData = new List<ulong>();
        }

        for (int i = 0; i < _materialCardArray.Length; ++i)
        {
            if (_materialCardArray[i] == null) { continue; }

            var id = _materialCardArray[i].usr_user_card_id;

            if (listData.Contains(id))
            {
                continue;
            }
            else
            {
                ++this.materialCnt;
                listData.Add(id);
            }
        }
    }

    public void SetDeckData(List<Data_deck> _decklist)
    {
        foreach (var deck in _decklist)
        {
            if (deck == null)
            {
                continue;
            }

            foreach (var card in deck.card)
            {
                if (card == null)
                {
                    continue;
                }

                if (deckMemberlist.Contains(card.usr_user_card_id))
                {
                    continue;
                }
                deckMemberlist.Add(card.usr_user_card_id);
            }
        }
    }

    /// <summary>
    /// Checks run in order: deck member, then locked card, then list full and card not picked. A
    /// card matching none of these is white. Its number is its 1-based position in `listData`, or
    /// cleared if it is not picked.
    /// </summary>
    public void DataChange(MenuCardData _menuCard)
    {
        if (_menuCard.CardNameEnable == true)
        {
            _menuCard.CardNameEnable = false;
        }

        if (deckMemberlist.Contains(_menuCard.GetData.usr_user_card_id))
        {
            _menuCard.CardColor = Color.gray;
            _menuCard.CardName = UtilText.GetText("Common_Occupied", "使用中");
            _menuCard.CardNameEnable = true;
            _menuCard.jewelSprite.color = Color.gray;
            _menuCard.keySprite.color = Color.gray;
        }
        else if (_menuCard.GetData.favorite_flag == true)
        {
            _menuCard.CardColor = Color.gray;
            _menuCard.jewelSprite.color = Color.gray;
            _menuCard.keySprite.color = Color.gray;
        }
        else if (listData.Count >= Configuration.CARD_SELECT_MAX && !listData.Contains(_menuCard.GetData.usr_user_card_id))
        {
            _menuCard.CardColor = Color.gray;
            _menuCard.jewelSprite.color = Color.gray;
            _menuCard.keySprite.color = Color.gray;
        }
        else
        {
            _menuCard.CardColor = Color.white;
            _menuCard.jewelSprite.color = Color.white;
            _menuCard.keySprite.color = Color.white;
        }
        bool setEndFlag = false;
        for (int i = 0; i < listData.Count; ++i)
        {
            if (listData[i] == _menuCard.GetData.usr_user_card_id)
            {
                _menuCard.SetSellCount(i + 1);
                setEndFlag = true;
                break;
            }
        }

        if (!setEndFlag)
        {
            _menuCard.SetSellCount();
        }
    }

    /// <summary>
    /// マテリアル確定時にカードId更新（再度一覧に遷移したときに選択状態を保持するため）
    /// </summary>
    public void UpdateListdata()
    {
        // Rebuilds the picked ids from the sub-window card list, skipping null padding entries.
        this.listData.Clear();
        foreach (var x in subWindowAccessUtility.cardList)
        {
            if (x == null)
            {
                continue;
            }
            listData.Add(x.usr_user_card_id);

        }

        this.materialCnt = this.listData.Count;
    }

    public void ClickMaterialList(MenuCardData _menuCard, Action<ulong[], List<ulong>> _callback)
    {
        if (deckMemberlist.Contains(_menuCard.GetData.usr_user_card_id))
        {   // デッキに編成されていれば合成素材にはセットできない
            return;
        }

        // Deselect. It removes the first matching copy from the card list and appends a null. For
        // [A, B, C, null, null], deselecting B gives [A, C, null, null, null].
        if (listData.Contains(_menuCard.GetData.usr_user_card_id))
        {
            for (sbyte deckindex = 0; deckindex < subWindowAccessUtility.cardList.Count; deckindex++)
            {
                if (subWindowAccessUtility.cardList[deckindex] == null) { continue; }
                if (_menuCard.GetData.usr_user_card_id != subWindowAccessUtility.cardList[deckindex].usr_user_card_id) { continue; }

                subWindowAccessUtility.cardList.RemoveAt(deckindex);
                break;
            }
            SoundManager.PlaySE(7);

            subWindowAccessUtility.cardList.Add(null);
            this.listData.Remove(_menuCard.GetData.usr_user_card_id);
            this.materialCnt--;

            _menuCard.SetSellCount();
        }
        else
        {
            // Select. It is refused silently once the count reaches the cap, and a locked card
            // shows an alert instead.
            if (this.materialCnt >= this.maxCount) { return; }

            // ロック状態のカードは選択できない
            if (_menuCard.GetData.favorite_flag)
            {
                SoundManager.PlaySE(7);
                PopupAlert.CreateOk(UtilText.GetText("Guardian_PowerUp_SelectMaterial_Bar"), UtilText.GetText("Guardian_Favorite_Message"), null);
                return;
            }

            this.listData.Add(_menuCard.GetData.usr_user_card_id);

            SoundManager.PlaySE(5);

            // `materialCnt` is still the old count here, so it indexes the first free entry. With
            // [A, B, null, null, null], picking C writes a copy into entry 2 and C then shows
            // number 3.
            if (this.subWindowAccessUtility.cardList.Count >= this.listData.Count)
            {
                if (this.subWindowAccessUtility.cardList[materialCnt] == null)
                {
                    this.subWindowAccessUtility.cardList[materialCnt] = new Data_card();
                }
                this.subWindowAccessUtility.cardList[materialCnt].CopyFrom(_menuCard.GetData);
            }
            else
            {
                Data_card tmpData = new Data_card();
                tmpData.CopyFrom(_menuCard.GetData);
                this.subWindowAccessUtility.cardList.Add(tmpData);
            }

            ++this.materialCnt;

            _menuCard.SetSellCount(this.materialCnt);
        }

        // Recalculates the sub-window totals and passes the picked ids with the deck member ids.
        // Clicks on deck members return earlier without this callback.
        subWindowAccessUtility.Calculcate();
        _callback(this.listData.ToArray(), deckMemberlist);
    }
}
