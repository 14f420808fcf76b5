/// <summary>
/// Holds one row of card views, MenuCardData objects laid out side by side and centred on this row.
/// Init builds the row from scratch, while Reset reuses existing views, creates missing ones and
/// destroys extras, so a row can be refilled as the list scrolls. Card images load only while the
/// row is active: loading waits until the GameObject is active and stops once OnDestroy has set
/// isDestroy. OnEnable reloads the images after isInitEnd is set and both atlases are known. The
/// other methods restyle or update views matched by usr_user_card_id.
/// </summary>
public class MenuCardWrapItem : InfiniteWrapItem<Data_card, MenuCardData>
{
	private void OnDestroy()
	{
		// Set first so the Init and Reset loops waiting for activation end instead of touching a
		// destroyed row.
		isDestroy = true;
		
		Kill();
		
		cardAtlas = null;
		blankAtlas = null;
	}
	
	public override System.Collections.IEnumerator Init(
		Data_card[] _cards,
		int _maxCount,
		float _cardWidth,
		CardAtlas _utilCard,
		UIAtlas _blankAtlas,
		System.Action<MenuCardData> _tapCallback,
		System.Action<MenuCardData> _pressCallback,
		System.Action<MenuCardData> _dataCheckCallback)
	{
		dataCheckCallback = _dataCheckCallback;

		cardAtlas = _utilCard;
		blankAtlas = _blankAtlas;
		
		// Centres a full row on x = 0: with _maxCount 4 and width 128 the first card sits at -(3 *
		// 128 / 2) = -192, then -64, 64 and 192. A row with fewer cards keeps the same slots, so
		// it is not recentred.
		float startPosition = ((_maxCount - 1) * _cardWidth / 2f) * -1f;
		
		// Builds at most _maxCount views, and no more than the cards supplied.
		int loopCount = _maxCount > _cards.Length ? _cards.Length : _maxCount;
		
		UnityEngine.GameObject obj = null;
		MenuCardData data = null;
		int i = 0;
		
		for (; i < loopCount; i++)
		{
			obj = Instantiate(cardDataPrefab) as UnityEngine.GameObject;
			// A missing instance or component skips that slot but keeps its index, so later cards
			// keep their positions.
			if (obj == null) continue;
			
			data = obj.GetComponent<MenuCardData>();
			if (data == null) continue;
			
			data.name = "Card_" + i;
			
			Util.Attach(transform, data.transform);
			
			data.transform.localPosition = new UnityEngine.Vector3(startPosition + _cardWidth * i, 0f);
			
			// Init always uses eSortType.Element; only Reset takes a sort type from the caller.
			data.Init(_cards[i], eSortType.Element, _tapCallback, _pressCallback, false);

			if (dataCheckCallback != null) dataCheckCallback(data);
			
			cardDataObjList.Add(data);
			
			while (isDestroy == false && gameObject.activeSelf == false) yield return null;
			
			// Ends without setting isInitEnd, so OnEnable will not reload a row destroyed
			// mid-build.
			if (isDestroy) yield break;
			
			StartCoroutine(data.LoadingCard(_utilCard, _blankAtlas));
			
			obj = null;
			data = null;
			
		}
		
		isInitEnd = true;
	}
	
	public override System.Collections.IEnumerator Reset(
		Data_card[] _cards,
		int _maxCount,
		float _cardWidth,
		eSortType _eSortType,
		CardAtlas _utilCard,
		UIAtlas _blankAtlas,
		System.Action<MenuCardData> _tapCallback,
		System.Action<MenuCardData> _pressCallback,
		System.Action<MenuCardData> _dataCheckCallback)
	{
		// Cleared while refilling so that OnEnable does not start loading a half-built row.
		isInitEnd = false;

		cardAtlas = _utilCard;
		blankAtlas = _blankAtlas;
		dataCheckCallback = _dataCheckCallback;
		
		bool isDup = false;
		
		float startPosition = ((_maxCount - 1) * _cardWidth / 2f) * -1f;
		
		UnityEngine.GameObject obj = null;
		MenuCardData data = null;
		
		for (int i = 0; i < _cards.Length; i++)
		{
			// Slots below the current view count reuse an existing view and the rest instantiate;
			// 3 views and 5 cards reuse slots 0 to 2 and create 3 and 4.
			isDup = i < cardDataObjList.Count;
			
			if (isDup)
			{
				obj = cardDataObjList[i].gameObject;
				obj.SetActive(true);
			}
			else
			{
				obj = Instantiate(cardDataPrefab) as UnityEngine.GameObject;
			}
			
			if (obj == null) continue;
			
			data = obj.GetComponent<MenuCardData>();
			if (data == null) continue;
			
			data.name = "Card_" + i;
			
			Util.Attach(transform, data.transform);
			
			data.transform.localPosition = new UnityEngine.Vector3(startPosition + _cardWidth * i, 0f);
			
			data.Init(_cards[i], _eSortType, _tapCallback, _pressCallback, false);

			if (dataCheckCallback != null) dataCheckCallback(data);

			if (isDup == true) cardDataObjList[i] = data;
			else cardDataObjList.Add(data);

			// Views whose isStop is set are placed and initialised but not loaded here.
			if (data.isStop == false)
			{
				while (isDestroy == false && gameObject.activeSelf == false) yield return null;
				
				if (isDestroy) yield break;
				
				StartCoroutine(data.LoadingCard(_utilCard, _blankAtlas));
			}
			
			obj = null;
			data = null;
		}

		// Views left over from a longer previous fill are destroyed from the end down to index
		// _cards.Length, nulled, then removed; 6 views and 4 cards destroy indexes 5 and 4.
		if (cardDataObjList.Count > _cards.Length)
		{
			for (int i = cardDataObjList.Count - 1; i >= 0; i--)
			{
				if (i < _cards.Length) break;

				DestroyImmediate(cardDataObjList[i].gameObject);
				
				cardDataObjList[i] = null;
			}

			cardDataObjList.RemoveAll(n => n == null);
			cardDataObjList.TrimExcess();
		}

		foreach (MenuCardData card_data in cardDataObjList)
		{
			card_data.gameObject.SetActive(true);
		}
		
		isInitEnd = true;
	}
	
	/// <summary>
	/// Reloads every view's images each time a filled row becomes active again, since loading is
	/// held back while the row is inactive.
	/// </summary>
	private void OnEnable()
	{
		if (isInitEnd == false) return;
		
		if (cardAtlas == null || blankAtlas == null) return;
		
		foreach (MenuCardData card_data in cardDataObjList)
		{
			StartCoroutine(card_data.LoadingCard(cardAtlas, blankAtlas));
		}
	}
	
	public void DisableCard()
	{
		foreach (MenuCardData card_data in cardDataObjList)
		{
			if (card_data.GetData == null && card_data.card_id == 0){
				continue;
			}
		}
	}
	
	/// <summary>
	/// For each view, finds the card in the array with the same usr_user_card_id, hands it over and
	/// runs dataCheckCallback. updateIdList lets an id update only the first view holding it. Null
	/// entries and empty views are skipped.
	/// </summary>
	public void UpdateCardData(Data_card[] _cardArray)
	{
		System.Collections.Generic.List<ulong> updateIdList = new System.Collections.Generic.List<ulong>();
		
		foreach (MenuCardData card_data in cardDataObjList)
		{
			for (int i = 0; i < _cardArray.Length; i++)
			{
				if (_cardArray[i] == null) continue;
				
				if (card_data.GetData == null) continue;
				
				if (updateIdList.Contains(card_data.GetData.usr_user_card_id)) continue;
				
				if (card_data.GetData.usr_user_card_id == _cardArray[i].usr_user_card_id)
				{
					card_data.UpdateDataCard(_cardArray[i]);
					
					if (updateIdList.Contains(card_data.GetData.usr_user_card_id) == false) updateIdList.Add(card_data.GetData.usr_user_card_id);
					
					if (dataCheckCallback != null) dataCheckCallback(card_data);
					
					break;
				}
			}
		}
	}
	
	public System.Collections.IEnumerator UpdateAtlas(CardAtlas _cardAtlas, UIAtlas _blankAtlas)
	{
		cardAtlas = _cardAtlas;
		blankAtlas = _blankAtlas;
		
		while (gameObject.activeSelf == false) yield return null;
		
		if (isDestroy) yield break;
		
		foreach (MenuCardData _menuCard in cardDataObjList)
		{
			// Empty views, with no data and card_id 0, are not loaded.
			if (_menuCard.GetData == null && _menuCard.card_id == 0) continue;
			StartCoroutine(_menuCard.LoadingCard(_cardAtlas, blankAtlas));
		}
	}
	
	/// <summary>
	/// isEmpty is true when any entry of ids is 0. Empty views go gray when ids[0] is 0 and white
	/// otherwise, so an empty ids array throws once an empty view is reached. Views holding a card
	/// go gray when no id is 0, or when their cost exceeds _restCost. The second pass then whitens
	/// every view whose card id is in ids. Example: ids {5, 0} and rest 3 gray a cost-4 card, but
	/// card 5 ends white whatever its cost.
	/// </summary>
	public void ChangeColor(uint _restCost, ulong[] ids)
	{
		bool isEmpty = false;
		for(int i = 0; i < ids.Length; i++)
		{
			if(ids[i] == 0)
			{
				isEmpty = true;
				break;
			}
		}
		
		for(int i = 0; i < cardDataObjList.Count; i++)
		{
			MenuCardData card = cardDataObjList[ i ];
			if(card.GetData == null)
			{
				if(ids[0] == 0)
				{
					card.CardColor = UnityEngine.Color.gray;
					
					// In this branch the jewel sprite is greyed only when a jewel is equipped;
					// every other branch sets it unconditionally.
					if(card.isJewelEquip)
					{
						card.jewelSprite.color = UnityEngine.Color.gray;
					}
					
					card.keySprite.color = UnityEngine.Color.gray;
				}
				else
				{
					card.CardColor = UnityEngine.Color.white;
					
					card.jewelSprite.color = UnityEngine.Color.white;
					
					card.keySprite.color = UnityEngine.Color.white;
				}
			}
			else
			{
				if(isEmpty)
				{
					if(card.GetData.mst.cost > _restCost)
					{
						card.CardColor = UnityEngine.Color.gray;
						card.jewelSprite.color = UnityEngine.Color.gray;
						card.keySprite.color = UnityEngine.Color.gray;
					}
					else
					{
						card.CardColor = UnityEngine.Color.white;
						
						card.jewelSprite.color = UnityEngine.Color.white;
						
						card.keySprite.color = UnityEngine.Color.white;
					}
				}
				else
				{
					card.CardColor = UnityEngine.Color.gray;
					card.jewelSprite.color = UnityEngine.Color.gray;
					card.keySprite.color = UnityEngine.Color.gray;
				}
			}
		}
		
		for(int j = 0; j < cardDataObjList.Count; j++)
		{
			foreach(ulong id in ids)
			{
				if(cardDataObjList[j].GetData == null){
					continue;
				}
				if(cardDataObjList[j].GetData.usr_user_card_id == id)
				{
					cardDataObjList[j].CardColor = UnityEngine.Color.white;
					cardDataObjList[j].jewelSprite.color = UnityEngine.Color.white;
					cardDataObjList[j].keySprite.color = UnityEngine.Color.white;
				}
			}
		}
	}

	/// <summary>
	/// An id of 0 changes nothing. A non-negative index sets that team number, and a negative one
	/// calls the parameterless SetTeamNumber.
	/// </summary>
	public void TeamMemberOut(ulong _id, int _index)
	{
		if (_id == 0) return;
		
		foreach (MenuCardData card_data in cardDataObjList)
		{
			if (card_data.GetData == null) continue;
			if (card_data.GetData.usr_user_card_id == _id)
			{
				if (_index >= 0) card_data.SetTeamNumber(_index);
				else card_data.SetTeamNumber();
			}
		}
	}
	
	/// <summary>
	/// A card listed in _ids gets its 1-based position as sell count, so the second id shows 2.
	/// Colour is then set in order: unselected cards go gray once _ids reaches
	/// Configuration.CARD_SELECT_MAX, deck or favourite cards go gray, and the rest go white. A
	/// selected card that is in the deck therefore ends gray.
	/// </summary>
	public void SetCardCount(ulong[] _ids, System.Collections.Generic.List<ulong> _deck)
	{
		bool isCheck = false;
		
		foreach (MenuCardData card_data in cardDataObjList)
		{
			if (card_data.GetData == null) continue;
			
			isCheck = false;

			
			for (int i = 0; i < _ids.Length; i++)
			{
				if (card_data.GetData.usr_user_card_id == _ids[i])
				{
					card_data.SetSellCount(i + 1);
					card_data.CardColor = UnityEngine.Color.white;
					
					isCheck = true;
					
					break;
				}
			}
			
			if (_ids.Length >= Configuration.CARD_SELECT_MAX && !isCheck)
			{
				card_data.CardColor = UnityEngine.Color.gray;
					
				card_data.jewelSprite.color = UnityEngine.Color.gray;
					
				card_data.keySprite.color = UnityEngine.Color.gray;
			}
			else if(_deck.Contains(card_data.GetData.usr_user_card_id)){
				card_data.CardColor = UnityEngine.Color.gray;
					
				card_data.jewelSprite.color = UnityEngine.Color.gray;
					
				card_data.keySprite.color = UnityEngine.Color.gray;
			}
			else if(card_data.GetData.favorite_flag)
			{
				card_data.CardColor = UnityEngine.Color.gray;
					
				card_data.jewelSprite.color = UnityEngine.Color.gray;
					
				card_data.keySprite.color = UnityEngine.Color.gray;
			}
			else
			{
				card_data.CardColor = UnityEngine.Color.white;
					
				card_data.jewelSprite.color = UnityEngine.Color.white;
					
				card_data.keySprite.color = UnityEngine.Color.white;
			}
		}
	}
	
	/// <summary>
	/// An id of 0 leaves every frame as it was; otherwise only views holding that card id get an
	/// active frame, and empty views lose theirs.
	/// </summary>
	public void CardFrameActive(ulong _id)
	{
		if (_id == 0) return;
		
		foreach (MenuCardData card_data in cardDataObjList)
		{
			if (card_data.GetData == null)
			{
				card_data.isFrameActive = false;
				continue;
			}
			
			card_data.isFrameActive = card_data.GetData.usr_user_card_id == _id;
		}
	}
}
