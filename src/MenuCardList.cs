/// <summary>
/// Shows a scrolling grid of cards in which each wrapped row object holds up to lineCount cards
/// taken from backupCardList. Creating or resetting the list first starts CreateAtlas alongside the
/// main work. CreateAtlas asks atlasMgr for a card atlas and queues each distinct texture name
/// once. The list then calls CopyCardList and hands backupCardList with atlasMgr.cardAtlas to the
/// base coroutine. Rows are filled on demand through CardInit, which Start installs as the wrap's
/// onInitializeItem callback, so Start must run before the wrap builds items. The remaining public
/// methods pass colour, team, count and frame changes to every row in cardWrapList.
/// </summary>
public class MenuCardList : InfiniteList<Data_card, MenuCardWrapItem, MenuCardData>
{
	public UIScrollView scroll {
		get { return cardList; }
	}
	
	public UnityEngine.GameObject listOne {
		// Indexing an empty cardWrapList throws, so read this only after rows exist.
		get { return cardWrapList[0].gameObject; }
	}
	
	private void Start()
	{
		// Without this the wrap would position row objects but never fill them with cards.
		wrap.onInitializeItem = this.CardInit;
	}

	private void Update()
	{

	}
	
	public void Reset()
	{
		scroll.ResetPosition();
	}

	private void OnDestroy()
	{
		Kill(true);
	}
	
	/// <summary>
	/// Creates the atlas, waits one frame, then collects distinct texture names from the non-null
	/// cards; names A, B, A give [A, B]. The method ends before the textures are added, because the
	/// adding coroutine is started, not awaited.
	/// </summary>
	protected override System.Collections.IEnumerator CreateAtlas(System.Collections.Generic.List<Data_card> _list)
	{
		System.Collections.Generic.List<string> nameList = new System.Collections.Generic.List<string>();
		
		atlasMgr.CreateCardAtlas("CardAtlas");
		yield return null;
		
		nameList.Clear();
		
		string texName = string.Empty;
		foreach (Data_card _card in _list)
		{
			if (_card == null) continue;
			
			texName = GuardiansUtil.GetTexCardName(_card);
			
			if (nameList.Contains(texName)) continue;
			
			nameList.Add(texName);
			
			texName = string.Empty;
		}
		
		StartCoroutine(atlasMgr.AddTexCardAtlas(nameList));
	}
	
	/// <summary>
	/// Pins the panel's top and bottom edges onto the given widgets with zero offset; a null widget
	/// leaves that edge's anchor as it was, and ResetAndUpdateAnchors applies the result at once.
	/// </summary>
	public void SetAnchorTopButtom(UIWidget _top, UIWidget _bottom)
	{
		if (_top != null)
		{
			ScrollViewPanel.topAnchor.target = _top.transform;
			ScrollViewPanel.topAnchor.relative = 0f;
			ScrollViewPanel.topAnchor.absolute = 0;
		}
		if (_bottom != null)
		{
			ScrollViewPanel.bottomAnchor.target = _bottom.transform;
			ScrollViewPanel.bottomAnchor.relative = 0f;
			ScrollViewPanel.bottomAnchor.absolute = 0;
		}
		
		ScrollViewPanel.ResetAndUpdateAnchors();
	}
	
	public void SetAnchor(UIWidget _top, UIWidget _bottom, UIWidget _left, UIWidget _right)
	{
		if (_left != null)
		{
			ScrollViewPanel.leftAnchor.target = _left.transform;
			ScrollViewPanel.leftAnchor.relative = 0f;
			ScrollViewPanel.leftAnchor.absolute = 0;
		}
		if (_right != null)
		{
			ScrollViewPanel.rightAnchor.target = _right.transform;
			ScrollViewPanel.rightAnchor.relative = 0f;
			ScrollViewPanel.rightAnchor.absolute = 0;
		}
		
		// Left and right are set first so the single anchor refresh inside SetAnchorTopButtom
		// covers all four edges.
		SetAnchorTopButtom(_top, _bottom);
	}
	
	public System.Collections.IEnumerator CreateGuradianList(
		System.Collections.Generic.List<Data_card> _cardList,
		CardAtlas _cardAtlas,
		UIAtlas _blankAtlas,
		int _lineCount,
		System.Action<MenuCardData> _tapCallback,
		System.Action<MenuCardData> _pressCallback,
		System.Action<MenuCardData> _dataCheckCallback)
	{
		// lineCount must be positive, since CardInit multiplies by it and UpdateDataCardlist
		// divides by it.
		lineCount = _lineCount;
		
		yield return StartCoroutine(CreateGuradianList(_cardList, _cardAtlas, _blankAtlas, _tapCallback, _pressCallback, _dataCheckCallback));
	}
	
	public override System.Collections.IEnumerator CreateGuradianList(
		System.Collections.Generic.List<Data_card> _cardList,
		CardAtlas _cardAtlas,
		UIAtlas _blankAtlas,
		System.Action<MenuCardData> _tapCallback,
		System.Action<MenuCardData> _pressCallback,
		System.Action<MenuCardData> _dataCheckCallback)
	{
		blankAtlas = _blankAtlas;
		// The atlas build runs alongside; the base call below receives atlasMgr.cardAtlas, so the
		// _cardAtlas argument plays no part here.
		StartCoroutine(CreateAtlas(_cardList));
		
		CopyCardList(_cardList);
		
		yield return StartCoroutine(base.CreateGuradianList(backupCardList, atlasMgr.cardAtlas, blankAtlas, _tapCallback, _pressCallback, _dataCheckCallback));
	}
	
	public override System.Collections.IEnumerator ResetGuradianList(
		System.Collections.Generic.List<Data_card> _cardList,
		CardAtlas _cardAtlas,
		UIAtlas _blankAtlas,
		eSortType _eSortType,
		System.Action<MenuCardData> _tapCallback,
		System.Action<MenuCardData> _pressCallback,
		System.Action<MenuCardData> _dataCheckCallback)
	{
		blankAtlas = _blankAtlas;
		StartCoroutine(CreateAtlas(_cardList));
		
		sortType = _eSortType;
		
		CopyCardList(_cardList);
		
		yield return StartCoroutine(base.ResetGuradianList(backupCardList, atlasMgr.cardAtlas, blankAtlas, sortType, _tapCallback, _pressCallback, _dataCheckCallback));
	}
	
	/// <summary>
	/// Maps a row to its slice of backupCardList: the absolute real index times lineCount is the
	/// first card, and the count is lineCount or whatever remains. Example: 10 cards, lineCount 4,
	/// real index -2 gives id 2, index 8, count 2, so cards 8 and 9; real index 3 gives index 12,
	/// count -2, and the row is left untouched.
	/// </summary>
	public override void CardInit(UnityEngine.GameObject _go, int _wrapIndex, int _realIndex)
	{
		int id = System.Math.Abs(_realIndex);
		int index = id * lineCount;
		
		int count = backupCardList.Count - index < lineCount ? backupCardList.Count - index : lineCount;
		
		if (index < 0 || count <= 0) return;
		
		Data_card[] cardArray = backupCardList.GetRange(index, count).ToArray();
		
		if (_go != null)
		{
			// The row object is renamed by row id with two digits, so id 2 becomes "02".
			_go.name = id.ToString("00");
			
			MenuCardWrapItem wrapItem = _go.GetComponent<MenuCardWrapItem>();
			if (wrapItem != null) StartCoroutine(wrapItem.Reset(cardArray, lineCount, 128f, sortType, atlasMgr.cardAtlas, blankAtlas, tapCallback, pressCallback, dataCheckCallback));
		}
	}
	
	/// <summary>
	/// The number of rows to refresh is the card count divided by lineCount, rounded up; 9 cards
	/// with lineCount 4 give 2 + 1 = 3. It is capped by drawLineCount and by the existing rows, and
	/// each row gets the whole array and matches cards by id itself.
	/// </summary>
	public override void UpdateDataCardlist(System.Collections.Generic.List<Data_card> _updateCardList)
	{
		CopyCardList(_updateCardList);
		
		int idCount = _updateCardList.Count / lineCount;
		idCount +=  _updateCardList.Count % lineCount == 0 ? 0 : 1;
		
		idCount = idCount > drawLineCount ? drawLineCount : idCount;
		
		for (int i = 0; i < idCount; i++)
		{
			if (cardWrapList.Count <= i) break;
			
			cardWrapList[i].UpdateCardData(backupCardList.ToArray());
		}
	}
	
	public void ReUpdateAtlas(CardAtlas _cardAtlas, UIAtlas _blankAtlas)
	{
		blankAtlas = _blankAtlas;
		
		// Rebuilds from backupCardList and points every row at atlasMgr.cardAtlas; the _cardAtlas
		// argument is not read.
		StartCoroutine(CreateAtlas(backupCardList));
		
		foreach (MenuCardWrapItem wrapItem in cardWrapList)
		{
			StartCoroutine(wrapItem.UpdateAtlas(atlasMgr.cardAtlas, blankAtlas));
		}
	}
	
	/// <summary>
	/// This and the next three methods forward their arguments unchanged to every row, which
	/// applies them to its own card views.
	/// </summary>
	public void SetColor(uint _restCost, ulong[] ids)
	{
		foreach (MenuCardWrapItem wrapItem in cardWrapList)
		{
			wrapItem.ChangeColor(_restCost, ids);
		}
	}
	
	public void TeamMemberOut(ulong _id, int _index)
	{
		foreach (MenuCardWrapItem wrapItem in cardWrapList)
		{
			wrapItem.TeamMemberOut(_id, _index);
		}
	}
	
	public void SetCardCount(ulong[] _ids, System.Collections.Generic.List<ulong> _deck)
	{
		foreach (MenuCardWrapItem wrapItem in cardWrapList)
		{
			wrapItem.SetCardCount(_ids, _deck);
		}
	}
	
	public void CardFrameActive(ulong _id)
	{
		foreach (MenuCardWrapItem wrapItem in cardWrapList)
		{
			wrapItem.CardFrameActive(_id);
		}
	}
}
