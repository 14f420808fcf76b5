/*
 * Builds and refreshes one row of cards, each a MenuCardData child spaced _cardWidth apart around
 * the row's centre. Init creates fresh cards up to _maxCount; Reset reuses the children already
 * held by position, instantiates any extras and destroys those beyond the new card count. Both
 * start each card's LoadingCard with the given atlases, and once Init has finished, OnEnable
 * restarts loading for all cards when the row is shown again. UpdateCardData refreshes cards in
 * place from an array matched by mst_card_id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuardianBookWrapItem : InfiniteWrapItem<mst_card, MenuCardData>
{
	private void Start()
	{
	}


	private void Update()
	{
	}


	private void OnDestroy()
	{
		// Ends any Init or Reset still waiting for the row to become active.
		isDestroy = true;
		Kill();
		cardAtlas = null;
		blankAtlas = null;
	}


	public override IEnumerator Init(mst_card[] _cards, int _maxCount, float _cardWidth, CardAtlas _utilCard, UIAtlas _blankAtlas, System.Action<MenuCardData> _tapCallback, System.Action<MenuCardData> _pressCallback, System.Action<MenuCardData> _dataCheckCallback)
	{
		dataCheckCallback = _dataCheckCallback;
		cardAtlas = _utilCard;
		blankAtlas = _blankAtlas;

		// Centres the row on the item's origin: with _maxCount 4 and width 128 the first card sits
		// at -192 and the rest at -64, 64 and 192.
		float startPosition = ((float)_maxCount - 1f) * _cardWidth / 2f * -1f;
		// Creates no more cards than the array holds.
		int loopCount = _maxCount > _cards.Length ? _cards.Length : _maxCount;

		GameObject obj = null;
		MenuCardData data = null;
		for (int i = 0; i < loopCount; i++)
		{
			obj = Instantiate(cardDataPrefab) as GameObject;
			if (obj == null)
			{
				continue;
			}
			data = obj.GetComponent<MenuCardData>();
			if (data == null)
			{
				continue;
			}

			data.name = "Card_" + i;
			Util.Attach(transform, data.transform);
			data.transform.localPosition = new Vector3(startPosition + (_cardWidth * i), 0f);
			data.Init(_cards[i].mst_card_id, eSortType.Card_Id, _tapCallback, _pressCallback, false);


			if (dataCheckCallback != null)
			{
				dataCheckCallback(data);
			}

			cardDataObjList.Add(data);

			// Holds while the row is inactive so the card's load starts only once it is shown;
			// destroying the row ends the coroutine instead.
			while (!isDestroy && !gameObject.activeSelf)
			{
				yield return null;
			}

			if (isDestroy)
			{
				yield break;
			}

			StartCoroutine(data.LoadingCard(_utilCard, _blankAtlas));

			obj = null;
			data = null;
		}

		// OnEnable reloads cards only after this flag is set, and only Init sets it.
		isInitEnd = true;
	}


	public override IEnumerator Reset(mst_card[] _cards, int _maxCount, float _cardWidth, eSortType _eSortType, CardAtlas _utilCard, UIAtlas _blankAtlas, System.Action<MenuCardData> _tapCallback, System.Action<MenuCardData> _pressCallback, System.Action<MenuCardData> _dataCheckCallback)
	{
		cardAtlas = _utilCard;
		blankAtlas = _blankAtlas;
		dataCheckCallback = _dataCheckCallback;

		bool isDup = false;
		float startPosition = ((float)_maxCount - 1f) * _cardWidth / 2f * -1f;

		GameObject obj = null;
		MenuCardData data = null;
		for (int i = 0; i < _cards.Length; i++)
		{
			// Reuses the existing card at the same position when there is one, otherwise
			// instantiates a new one.
			isDup = i < cardDataObjList.Count;
			if (isDup)
			{
				obj = cardDataObjList[i].gameObject;
				obj.SetActive(true);
			}
			else
			{
				obj = Instantiate(cardDataPrefab) as GameObject;
			}

			if (obj == null)
			{
				continue;
			}
			data = obj.GetComponent<MenuCardData>();
			if (data == null)
			{
				continue;
			}

			data.name = "Card_" + i;
			Util.Attach(transform, data.transform);
			data.transform.localPosition = new Vector3(startPosition + (_cardWidth * i), 0f);
			data.Init(_cards[i].mst_card_id, _eSortType, _tapCallback, _pressCallback, false);


			if (dataCheckCallback != null)
			{
				dataCheckCallback(data);
			}


			if (isDup)
			{
				cardDataObjList[i] = data;
			}
			else
			{
				cardDataObjList.Add(data);
			}

			while (!isDestroy && !gameObject.activeSelf)
			{
				yield return null;
			}

			if (isDestroy)
			{
				yield break;
			}

			StartCoroutine(data.LoadingCard(_utilCard, _blankAtlas));

			obj = null;
			data = null;
		}


		if (cardDataObjList.Count > _cards.Length)
		{
			// Walks back from the end, detaching and destroying cards past the new count; e.g. 5
			// cards held and 3 given destroys indices 4 and 3, then the emptied slots are removed.
			for (int i = cardDataObjList.Count - 1; i >= 0; i--)
			{
				if (i < _cards.Length)
				{
					break;
				}
				cardDataObjList[i].gameObject.transform.parent = null;
				DestroyImmediate(cardDataObjList[i].gameObject);

				cardDataObjList[i] = null;
			}

			cardDataObjList.RemoveAll(n => n == null);
			cardDataObjList.TrimExcess();
		}

		// Makes sure every remaining card is active.
		foreach (MenuCardData card_data in cardDataObjList)
		{
			card_data.gameObject.SetActive(true);
		}
	}

	void OnEnable()
	{
		if(!isInitEnd)
		{
			return;
		}

		if ( cardAtlas == null || blankAtlas == null )
		{
			return;
		}

		foreach (MenuCardData item in cardDataObjList)
		{
			StartCoroutine(item.LoadingCard(cardAtlas, blankAtlas));
		}
	}

	public override void UpdateCardData(mst_card[] _cardArray)
	{
		// mst_card_id가 동일한 객체만 갱신한다.
		List<ulong> checkIdList = new List<ulong>();
		foreach (MenuCardData card_data in cardDataObjList)
		{
			for (int i = 0; i < _cardArray.Length; i++)
			{
				if (_cardArray[i] == null || card_data.GetMstCard == null)
				{
					continue;
				}

				// If two cards share an id, only the earlier one in cardDataObjList is refreshed,
				// since the id enters checkIdList after the first match.
				if (checkIdList.Contains(card_data.GetMstCard.mst_card_id))
				{
					continue;
				}

				if (card_data.GetMstCard.mst_card_id == _cardArray[i].mst_card_id)
				{
					card_data.UpdateDataCard(_cardArray[i]);

					if (!checkIdList.Contains(card_data.GetMstCard.mst_card_id))
					{
						checkIdList.Add(card_data.GetMstCard.mst_card_id);
					}

					if (dataCheckCallback != null)
					{
						dataCheckCallback(card_data);
					}
					break;
				}
			}
		}
	}
}
