/*
 * Tracks which user cards the player has picked to return. It keeps the picks as a list of card
 * ids alongside the sub-window's list of copied card data. The constructor gathers every card id
 * used by the given decks, without duplicates, so those cards can be shown as occupied and
 * refused. ReturnCardClicked toggles a card into or out of both lists, recalculates mana through
 * the sub-window utility, and passes the current picks and deck ids to a callback. ReturnDataCheck
 * redraws one card tile from that shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class GuardianReturn
{
	private List<ulong> returnCardIdList;
	private List<ulong> deckCardIdList;

	private SubWindowAccessUtility _subWindowUtil;

	public GuardianReturn(List<Data_deck> _deck_list)
	{
		// The capacity given here doubles as the selection limit, because IsCapacityCheck and
		// ReturnCardClicked compare Count against Capacity rather than against the constant.
		returnCardIdList = new List<ulong>(Configuration.CARD_SELECT_MAX);
		deckCardIdList = new List<ulong>();

		foreach (var deck in _deck_list)
		{
			if (deck == null) continue;
			foreach (var card in deck.card)
			{
				if (card == null) continue;
				// Skipping ids already present keeps the list free of duplicates when the same
				// card sits in several decks.
				if (deckCardIdList.Contains(card.usr_user_card_id)) continue;
				deckCardIdList.Add(card.usr_user_card_id);
			}
		}

		_subWindowUtil = new SubWindowAccessUtility();
	}

	public int returnCardCount
	{
		get { return returnCardIdList.Count; }
	}

	public SubWindowAccessUtility subWindowUtil
	{
		get { return _subWindowUtil; }
	}

	/// <summary>
	/// サブ画面とリストの初期化
	/// </summary>
	public void Reset()
	{
		if (returnCardIdList != null)
		{
			returnCardIdList.Clear();
		}

		_subWindowUtil.Kill();
	}

	public void UpdateReturnList()
	{
		// Rebuilds the ids from the sub-window card list and skips null slots, so the ids follow
		// the sub-window's slot order.
		returnCardIdList.Clear();

		foreach (Data_card card in _subWindowUtil.cardList)
		{
			if (card == null) continue;
			returnCardIdList.Add(card.usr_user_card_id);
		}
	}

	// カードがデッキで使用されているか
	private bool IsSelectCardDeck(MenuCardData _menuCard)
	{
		// A deck card also has its name label replaced with the localized occupied text, so this
		// check changes the tile as a side effect.
		var b = deckCardIdList.Contains(_menuCard.GetData.usr_user_card_id);
		if(b)
		{
			_menuCard.CardName = UtilText.GetText("Common_Occupied", "使用中");
			_menuCard.CardNameEnable = true;
		}
		return b;
	}

	private bool IsSelectCardFavoriteCheck(MenuCardData _menuCard)
	{
		return _menuCard.GetData.favorite_flag;
	}

	private bool IsCapacityCheck(MenuCardData _menuCard)
	{
		// True only when the list is full and this card is not already in it, so picked cards stay
		// clickable for removal once the limit is reached.
		return (returnCardIdList.Count >= returnCardIdList.Capacity ) && !returnCardIdList.Contains(_menuCard.GetData.usr_user_card_id); 
	}

	/// <summary>
	/// Returns true when the card cannot be picked because it is in a deck, is a favorite, or the
	/// limit is reached. The deck check runs first, so it sets the occupied label even when a later
	/// check would also fail.
	/// </summary>
	private bool IsSelect(MenuCardData _menuCard)
	{
		// カードがデッキで使用されているか
		if (IsSelectCardDeck(_menuCard)) return true;

		// カードが登録されているか
		if (IsSelectCardFavoriteCheck(_menuCard)) return true;

		// 返却する枚数が最大より多くないか
		if (IsCapacityCheck(_menuCard)) return true;

		return false;
	}

	public void ReturnDataCheck(MenuCardData _menuCard)
	{
		// The sort type comes from the saved "sortType" preference and defaults to 0.
		var sortTypeInt = PlayerPrefs.GetInt("sortType", 0);
		var sortType = (eSortType)sortTypeInt;
		// 状態調整
		_menuCard.SetStatusData(sortType, false);

		// 選択されているか
		if (IsSelect(_menuCard))
		{
			_menuCard.SetSellCount();
			_menuCard.CardColor = Color.gray;
			_menuCard.jewelSprite.color = Color.gray;
			_menuCard.keySprite.color = Color.gray;
		}
		else
		{
			if(_menuCard.CardNameEnable) _menuCard.CardNameEnable = false;

			_menuCard.CardColor = Color.white;

			bool check = false;

			// The pick's position in the list plus one becomes its displayed number, so the third
			// id shows 3.
			for (sbyte i = 0; i < returnCardIdList.Count; ++i )
			{
				if (returnCardIdList[i] != _menuCard.GetData.usr_user_card_id) continue;
				check = true;
				_menuCard.SetSellCount(i + 1);
				break;
			}

			if (!check)
			{
				_menuCard.SetSellCount();
			}
		}
	}

	public void ReturnCardClicked(MenuCardData _menuCard, Action<ulong[], List<ulong>> _listUpdateCallback)
	{
		if (IsSelectCardDeck(_menuCard)) return;

		if (returnCardIdList.Contains(_menuCard.GetData.usr_user_card_id))
		{
			// Removing the matching slot and then appending null keeps the sub-window list length
			// fixed while moving later picks forward.
			for (sbyte i = 0; i < _subWindowUtil.cardList.Count; ++i)
			{
				if (_subWindowUtil.cardList[i] == null) continue;
				if (_menuCard.GetData.usr_user_card_id != _subWindowUtil.cardList[i].usr_user_card_id) continue;

				_subWindowUtil.cardList.RemoveAt(i);
				break;
			}

			_subWindowUtil.cardList.Add(null);
			returnCardIdList.Remove(_menuCard.GetData.usr_user_card_id);
			SoundManager.PlaySE(7);
			_menuCard.SetSellCount();
		}
		else
		{
			//	お気に入りなら選択できない
			if (IsSelectCardFavoriteCheck(_menuCard))
			{
				PopupAlert.CreateOk(UtilText.GetText("Guardian_Return"), UtilText.GetText("Guardian_Favorite_Message"), null);
				SoundManager.PlaySE(7);
				return;
			}

			// A click at the limit is ignored without any message.
			if (returnCardIdList.Count >= returnCardIdList.Capacity) return;

			SoundManager.PlaySE(5);
			Data_card cardData = new Data_card();
			cardData.CopyFrom(_menuCard.GetData);

			// Reuses the first empty slot, so new picks fill gaps left by removals before the list
			// grows.
			int emptySlot = _subWindowUtil.cardList.IndexOf(null);
			if (emptySlot >= 0) _subWindowUtil.cardList[emptySlot] = cardData;
			else _subWindowUtil.cardList.Add(cardData);

			returnCardIdList.Add(_menuCard.GetData.usr_user_card_id);
			// The count after adding is the new pick's number.
			_menuCard.SetSellCount(returnCardIdList.Count);
		}

		_subWindowUtil.Calculate_SellMana();

		_listUpdateCallback.Invoke(returnCardIdList.ToArray(), deckCardIdList);
	}

	public string GetReturnCardIds()
	{
		// Joins the ids with commas, stops at the first zero id, and drops the trailing comma. For
		// example, ids 11 and 12 give "11,12".
		if (returnCardIdList == null || returnCardIdList.Count == 0)
		{
			return string.Empty;
		}

		StringBuilder builder = new StringBuilder();

		foreach (ulong id in returnCardIdList)
		{
			if (id == 0) break;

			builder.Append(id + ",");
		}
		// １文字削る
		builder.Remove(builder.Length - 1, 1);
		
		return builder.ToString();
	}

	public List<Data_card> GetRarityOverCards()
	{
		// Returns the picks whose master rarity is 4 or above, read from the sub-window list.
		return _subWindowUtil.cardList.Where(n => n != null && n.mst.rarity >= 4).ToList();
	}
}
