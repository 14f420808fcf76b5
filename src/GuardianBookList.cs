/*
 * Shows cards as an endlessly scrolling list of rows, each holding up to lineCount cards. Start
 * registers CardInit as the wrap's item initializer, so each time the wrap places a row, CardInit
 * cuts that row's slice out of backupCardList and restarts the row's Reset coroutine.
 * CreateGuradianList and ResetGuradianList store the card list, blank atlas and sort type first
 * because CardInit reads them, and both pass atlasMgr.cardAtlas on instead of the atlas argument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuardianBookList : InfiniteList<mst_card, GuardianBookWrapItem, MenuCardData>
{
	private void Start()
	{
		// Wrap 초기화
		wrap.onInitializeItem = CardInit;
	}


	private void Update()
	{
	}


	private void OnDestroy()
	{
		Kill(true);
		blankAtlas = null;
	}


	public void CreatePossessionCardAtlas(List<mst_card> _list)
	{
		StartCoroutine(CreateAtlas(_list));
	}


	protected override IEnumerator CreateAtlas(List<mst_card> _list)
	{
		List<string> nameList = new List<string>();
		atlasMgr.CreateCardAtlas("CardAtlas");
		// Waits one frame after creating the atlas before the texture names are gathered.
		yield return null;

		nameList.Clear();
		// The blank thumbnail always leads the list, ahead of every card texture.
		nameList.Add("thumb_blank");

		string texName = string.Empty;
		foreach (mst_card _card in _list)
		{
			if (_card == null)
			{
				continue;
			}

			texName = GuardiansUtil.GetTexCardName(_card);
			// Cards sharing a texture add its name only once.
			if (nameList.Contains(texName))
			{
				continue;
			}
			else
			{
				nameList.Add(texName);
				texName = string.Empty;
			}
		}

		StartCoroutine(atlasMgr.AddTexCardAtlas(nameList));
	}


	public override IEnumerator CreateGuradianList(List<mst_card> _cardList, CardAtlas _cardAtlas, UIAtlas _blankAtlas, System.Action<MenuCardData> _tapCallback, System.Action<MenuCardData> _pressCallback, System.Action<MenuCardData> _dataCheckCallback)
	{
		blankAtlas = _blankAtlas;
		backupCardList = _cardList;
		yield return StartCoroutine(base.CreateGuradianList(backupCardList, atlasMgr.cardAtlas, blankAtlas, _tapCallback, _pressCallback, _dataCheckCallback));
	}


	public override IEnumerator ResetGuradianList(List<mst_card> _cardList, CardAtlas _cardAtlas, UIAtlas _blankAtlas, eSortType _eSortType, System.Action<MenuCardData> _tapCallback, System.Action<MenuCardData> _pressCallback, System.Action<MenuCardData> _dataCheckCallback)
	{
		blankAtlas = _blankAtlas;
		sortType = _eSortType;
		backupCardList = _cardList;
		yield return StartCoroutine(base.ResetGuradianList(backupCardList, atlasMgr.cardAtlas, blankAtlas, sortType, _tapCallback, _pressCallback, _dataCheckCallback));
	}


	public override void CardInit(GameObject _go, int _wrapIndex, int _realIndex)
	{
		// Example with lineCount 4 and 10 cards: real index -2 gives row 2, startIndex 8 and
		// cardCnt 2; real index 3 gives startIndex 12 and cardCnt -2, so that row is left
		// untouched.
		int index = Math.Abs(_realIndex);
		int startIndex = index * lineCount;
		int cardCnt = (backupCardList.Count - startIndex) < lineCount ? backupCardList.Count - startIndex : lineCount;

		if (startIndex < 0 || cardCnt <= 0)
		{
			return;
		}

		mst_card[] array = backupCardList.GetRange(startIndex, cardCnt).ToArray();
		if (_go != null)
		{
			_go.name = index.ToString("00");
			GuardianBookWrapItem wrap = _go.GetComponent<GuardianBookWrapItem>();
			if (wrap != null)
			{
				StartCoroutine(wrap.Reset(array, lineCount, 128f, sortType, atlasMgr.cardAtlas, blankAtlas, tapCallback, pressCallback, dataCheckCallback));
			}
		}
	}


	public override void UpdateDataCardlist(List<mst_card> _updateCardList)
	{
		// Row count is rounded up and capped at drawLineCount, e.g. 10 cards with lineCount 4
		// gives 2 + 1 = 3 rows; every row receives the whole list and picks out its own cards by
		// id.
		int cnt = backupCardList.Count / lineCount;
		cnt += (backupCardList.Count % lineCount == 0 ? 0 : 1);

		cnt = (cnt > drawLineCount ? drawLineCount : cnt);
		for (int j = 0; j < cnt; j++)
		{
			if (cardWrapList.Count <= j)
			{
				break;
			}
			cardWrapList[j].UpdateCardData(backupCardList.ToArray());
		}
	}
}
