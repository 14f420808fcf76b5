/*
 * Builds a horizontally scrolling row of deck views, one per Data_deck, with a matching row of
 * badge sprites, and lets the user change the selected deck by swiping or by NGUI centering.
 * Initialize stores the list, the callbacks and the starting deck index, then starts the DeckInit
 * coroutine, which loads card and jewel textures into atlases before it creates the deck objects.
 * initEnd stays false until that coroutine ends, so Update ignores input until then. OnCenter is
 * where the selection changes: it updates the badges, deckNo and pageIndex, fires the change
 * callback and redraws the deck number. ResetDeck later reuses the existing deck objects to show
 * new data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// デッキ選択クラス
/// </summary>
public class MenuDeckSelect : MonoBehaviour
{
	/// <summary>
	/// デッキ
	/// </summary>
	[SerializeField]
	private	MenuDeck		preDeck;

	/// <summary>
	/// 選択者
	/// </summary>
	[SerializeField]
	private UISprite selectIcon;

	/// <summary>
	/// 選択位置とってるやつ
	/// </summary>
	[SerializeField]
	private UIGrid selectGrid;

	[SerializeField]
	private UICenterOnChild centerChild;

	[SerializeField]
	private UIScrollView scroll;

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private UIScrollView scrollView;

	/// <summary>
	/// 左右ボタン関連の親オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject vecButton;

	/// <summary>
	/// Deck data being shown; its Count bounds pageIndex during swipes and sets how many badges
	/// OnCenter updates.
	/// </summary>
	List<Data_deck> mDeckList;

	/// <summary>
	/// Receives the zero-based index of the newly selected deck from OnCenter.
	/// </summary>
	System.Action<int> mChangeCallback;

	AtlasManager atlasMgr { get { return SingletonMonoBehaviour<AtlasManager>.Instance; } }

	/// <summary>
	/// スクロールオブジェクト
	/// </summary>
	public GameObject scrollObj { get { return scroll.gameObject; } }

	/// <summary>
	/// One MenuDeck per deck, created in DeckInit; it stays null until then, which is why Update
	/// returns early on null.
	/// </summary>
	List<MenuDeck> mDeck;
	public List<MenuDeck> deckObj { get { return mDeck; } }

	/// <summary>
	/// Passed unchanged to every MenuDeck.Initialize call.
	/// </summary>
	uint deckCost;
	DeckDrawPattern deckPattern;
	
	/// <summary>
	/// Badge sprites, index-aligned with mDeck; OnCenter swaps their sprite names between active
	/// and inactive.
	/// </summary>
	UISprite[] selectDeckObj;
	
	//選択中のデッキNO
	int deckNo;

	/// <summary>
	/// Set after the one-time scroll snap in Update so non-Sub patterns stop repositioning the row.
	/// </summary>
	bool flag = false;
	
	//初期化終わったか
	bool initEnd = false;

	/// <summary>
	/// 終了時にコールするやつ 現在EVOのみ
	/// </summary>
	System.Action call;

	/// <summary>
	/// Camera used to turn touch positions into world points for the Physics2D hit tests in Update.
	/// </summary>
	Camera mainCamera;

	/// <summary>
	/// Screen position where a swipe began; isDrag stays true from a tap on a tracked collider
	/// until the swipe is decided or the finger lifts.
	/// </summary>
	Vector2 startPos = Vector2.zero;
	bool isDrag = false;
	int pageIndex = 0; // 現在見ているデッキ配列Index

	//各オブジェクトの持つスワイプ用のコライダー
	Collider2D[] checkColliderList;

	/// <summary>
	/// Maps deck index to deck GameObject for CenterOn during swipes; a key is added only once, so
	/// ResetDeck never replaces an existing entry.
	/// </summary>
	Dictionary<int, GameObject> swaipObjDic = new Dictionary<int, GameObject>();

	/// <summary>
	/// Takes the Camera from a UICamera in the scene and seeds pageIndex from the saved deck
	/// number, which is one higher than the array index.
	/// </summary>
	void Awake()
	{
		UICamera uiCamera = FindObjectOfType<UICamera>();
		mainCamera = uiCamera.GetComponent<Camera>();
		// 初期デッキの設定
		pageIndex = (int)SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.user_data.deck_no - 1;
	}

	/// <summary>
	/// Turns off every UIDragScrollView present under this object at Start so NGUI's own dragging
	/// does not move the row; swipes are handled in Update instead.
	/// </summary>
	void Start()
	{
		foreach( var obj in GetComponentsInChildren<UIDragScrollView>() )
		{
			obj.enabled = false;
		}
	}
    
	bool IsTouchPlatform()
	{		
		return App.platform == RuntimePlatform.Android || RuntimePlatform.IPhonePlayer == App.platform;
	}

	/// <summary>
	/// True only in the frame the first touch begins, or the left mouse button goes down; on touch
	/// platforms with no touches it returns false.
	/// </summary>
	bool IsTapCheck()
	{
		if(IsTouchPlatform()) {
			if(Input.touchCount > 0)
			{
				return Input.touches[0].phase == TouchPhase.Began;
			}
		}
		else {
			return Input.GetMouseButtonDown(0);
		}

		return false;
	}

	/// <summary>
	/// Counts a cancelled touch as a release so a drag cannot stay stuck on.
	/// </summary>
	bool IsTapUpCheck()
	{
		if(IsTouchPlatform()) {
			if(Input.touchCount > 0)
			{
				return Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled;
			}
		}
		else {
			return Input.GetMouseButtonUp(0);
		}

		return false;
	}

	/// <summary>
	/// On touch platforms this reads the first touch.
	/// </summary>
	Vector3 GetTouchPosition()
	{
		if(IsTouchPlatform()) {
			return new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, 0);
		}
		else {
			return Input.mousePosition;
		}
	}

	void Update()
	{
		// Places the row so deck deckNo sits at the origin: with a cellWidth of 640 and deckNo 2,
		// localPosition.x becomes -1280 and the clip region x becomes 1280, keeping the clip
		// window over the moved content.
		if(scroll.canMoveHorizontally && !flag && initEnd) {
			
			if(mDeck == null) {
				return;
			}
			
			//抜けデッキスクロール
			if(deckPattern == DeckDrawPattern.Sub)
			{
				// The Sub pattern fixes the clip size to 640 by 950 and, since flag is never set
				// here, repeats this snap every frame.
				UIPanel sc = scroll.gameObject.GetComponent<UIPanel>();
				sc.baseClipRegion = new Vector4(0, 0, 640, 950);
				
				Vector3 pos = scroll.gameObject.transform.localPosition;
				pos.x = -grid.cellWidth * deckNo;
				scroll.gameObject.transform.localPosition = pos;
				Vector4 prifcr = scroll.gameObject.GetComponent<UIPanel>().finalClipRegion;
				prifcr.x = -pos.x;	//こっちのカメラは内部が左がプラス値になぜかなる
				scroll.gameObject.GetComponent<UIPanel>().baseClipRegion = prifcr;
			}
			else {
				Vector3 pos = scroll.gameObject.transform.localPosition;
				pos.x = -grid.cellWidth * deckNo; 
				scroll.gameObject.transform.localPosition = pos;

				Vector4 prifcr = scroll.gameObject.GetComponent<UIPanel>().finalClipRegion;
				prifcr.x = -pos.x;	//こっちのカメラは内部が左がプラス値になぜかなる
				scroll.gameObject.GetComponent<UIPanel>().baseClipRegion = prifcr;
				
				flag = true;
			}			
		}
		
		//ドラッグスワイプ処理
		if(initEnd) {
			// タップチェック
			if(IsTapCheck())
			{
				// ポップアップ開いている場合は処理しない
				if(SingletonMonoBehaviour<MenuUIRoot>.Instance.global.popupMenuPropaty.isOpen){
					// Returning ends the whole Update, so the release check below is also skipped
					// this frame.
					return;
				}

				// カメラがない時も処理しない
				if(mainCamera == null){
					return;
				}

				// Mouse座標からワールド座標を求める
				Vector2 touchPos = mainCamera.ScreenToWorldPoint(GetTouchPosition());

				// 該当の位置にコライダーがあるか
				Collider2D[] colls = Physics2D.OverlapPointAll(touchPos);

				// colliderチェック
				if(colls != null && checkColliderList != null){
					//新方式コライダーの親にスクリプトがつけられていて
					//子オブジェクトにも同名のスクリプトがついているものはそのまま親にヒットする
					//完全一致のコライダーにスワイプしているか調べる
					RaycastHit2D[] hitData = Physics2D.RaycastAll(touchPos, Vector2.zero);

					// Matches by collider name, not by reference, so any hit collider that shares
					// a name with one of this object's child colliders starts a drag.
					for(int i = 0; i < checkColliderList.Length; i++){
						for(int j = 0; j < hitData.Length; j++){

							if(checkColliderList[i].name == hitData[j].collider.name){
								startPos = GetTouchPosition();
								isDrag = true;
								break;
							}
						}	
					}
				}
			}

			// ドラッグチェック
			if(isDrag)
			{
				//ここでスワイプしているかチェックする
				float totalMove = GetTouchPosition().x - startPos.x;

				// Example: a drag that starts at x 300 and is now at 250 gives -50, past the
				// 40-pixel threshold, so it counts as a right flick and pageIndex rises by one.
				if(System.Math.Abs(totalMove) > 40){ // スワイプのしきい値
					isDrag = false;
					bool isSwaipDecided = false; // スワイプが決定したか

					if(totalMove > 0) // 左はじき
					{
						isSwaipDecided = true;
						pageIndex--;

						// At the first deck the index is clamped and the method returns without
						// centering; isDrag is already false, so a new tap is needed.
						if(pageIndex < 0){
							pageIndex = 0;
							return;
						}
					}
					else if(totalMove < 0) // 右はじき
					{
						isSwaipDecided = true;
						pageIndex++;
						
						if(pageIndex > mDeckList.Count - 1){
							pageIndex = mDeckList.Count - 1;
							return;
						}
					}

					// 次の座標へ移動
					if(isSwaipDecided && scrollView.centerOnChild != null){
						// Centers the target deck; the onCenter handler registered in DeckInit
						// then routes to OnCenter, which syncs deckNo and pageIndex.
						scrollView.centerOnChild.CenterOn( swaipObjDic[pageIndex].transform );
					}
				}
			}


			
			if(IsTapUpCheck())
			{
				isDrag = false;
			}
		}
	}

	void OnDestroy()
	{
		swaipObjDic.Clear();
	}

	
	/// <summary>
	/// Drops any half-finished swipe so re-enabling does not resume it.
	/// </summary>
	void OnDisable()
	{
		isDrag = false;
	}

	/// <summary>
	/// No is a zero-based deck index and must be below deckList.Count, since DeckInit centers on
	/// mDeck[No]. The deck objects are built later by the coroutine, while CalcMaxHp and the deck
	/// number display run at once.
	/// </summary>
	public void Initialize(List<Data_deck> deckList, System.Action<int> changeCallback, uint No, System.Action endCall, DeckDrawPattern _pattern, uint _deckCost, System.Action<bool> detailCallBack = null)
	{
		mDeckList = deckList;
		mChangeCallback = changeCallback;

		deckNo = (int)No;
		call = endCall;

		deckPattern = _pattern;
		deckCost = _deckCost;

		UIPanel parentPanel = GetComponentInParent<UIPanel>();
		// Puts the scroll panel one step above the parent panel and the arrows one step above
		// that.
		scroll.panel.depth = parentPanel.depth + 1;

		MenuArrowAnimetion[] arrow = GetComponentsInChildren<MenuArrowAnimetion>();
		if(arrow != null){
			foreach(MenuArrowAnimetion a in arrow){
				a.SetDepth( parentPanel.depth + 2 );
			}
		}
		StartCoroutine(DeckInit(deckList, detailCallBack));
		
		for(int i = 0; i < mDeckList.Count; i++) {
			mDeckList[i].CalcMaxHp();
		}
		
		SingletonMonoBehaviour<MenuUIRoot>.Instance.global.DrawDeckNo(deckNo + 1);

		// Sub hides the badges and arrows and disables centering on the grid, leaving the position
		// to the per-frame snap in Update.
		switch(_pattern) {
		case DeckDrawPattern.Organization:
			selectGrid.transform.localPosition = new Vector3(0, 7, 0);
			break;
		case DeckDrawPattern.Single:
			selectGrid.transform.localPosition = new Vector3(0, -24, 0);
			break;
		case DeckDrawPattern.Sub:
			selectGrid.gameObject.SetActive(false);
			vecButton.gameObject.SetActive(false);
			grid.GetComponent<UICenterOnChild>().enabled = false;
			break;
		}		
	}

	public void Initialize(List<Data_deck> deckList, System.Action<int> changeCallback, uint No, System.Action endCall, DeckDrawPattern _pattern, System.Action<bool> _detailCallback)
	{
		// Same as the main overload with a deck cost of 0.
		Initialize(deckList,changeCallback,No,endCall,_pattern,0 , _detailCallback);
	}

	/// <summary>
	/// カードアトラスに必要になるリストの作成
	/// </summary>
	/// <returns>The card name list.</returns>
	/// <param name="_deckList">Deck list.</param>
	private List<string> CreateCardNameList(List<Data_deck> _deckList)
	{
		List<string> req = new List<string>();

		foreach( Data_deck d in _deckList )
		{
			foreach( Data_card cd in d.card )
			{
				if( cd != null )
				{
					string name = GuardiansUtil.GetTexCardName(cd);
					if( req.Contains(name) == false )
					{
						req.Add(name);
					}
				}
				else 
				{
					string name = "blank_card";
					if( req.Contains(name) == false )
					{
						req.Add(name);
					}
				}
			}
		}

		return req;
	}



	/// <summary>
	/// ジュエルアトラスの作成
	/// </summary>
	/// <returns>The jewel atlas.</returns>
	/// <param name="_cardDataList">Card data list.</param>
	IEnumerator CreateJewelAtlas(List<Data_deck> _cardDataList)
	{
		// The base sprite is always included, so a null list still yields a one-name atlas; null
		// decks and empty slots are skipped.
		List<string> itemName = new List<string>();
		itemName.Add("box_list01");
		
		List<Data_deck> itemList = new List<Data_deck>();
		if(_cardDataList != null) {
			itemList.AddRange(_cardDataList);
		}
		foreach(Data_deck item in itemList) {
			if(item == null) {
				continue;
			}

			foreach( var card in item.card )
			{
				if(card == null) {
					continue;
				}
				
				string name = GuardiansUtil.GetTexJewelName(card.mst_jewel_id);
				if(!itemName.Contains(name)) {
					itemName.Add(name);
				}
			}
		}
		
		atlasMgr.CreateJewelAtlas("JewelAtlas");
		yield return StartCoroutine(atlasMgr.AddTexJewelAtlas(itemName));
	}
	
	/// <summary>
	/// Both atlases must finish loading before the decks are built, because each
	/// MenuDeck.Initialize receives atlasMgr.cardAtlas and jewelAtlas.
	/// </summary>
	IEnumerator DeckInit(List<Data_deck> deckList, System.Action<bool> detailCallback)
	{		
		//カードアトラスの作成
		//必要になるカード画像の名取得
		var req = CreateCardNameList(deckList);
		atlasMgr.CreateCardAtlas("CardAtlas");
		yield return StartCoroutine(atlasMgr.AddTexCardAtlas(req));

		yield return StartCoroutine(CreateJewelAtlas(deckList));
		
		mDeck = new List<MenuDeck>();
		
		selectDeckObj = new UISprite[deckList.Count];
		for(int i = 0; i < deckList.Count; ++i) {
			// Each copy is attached to the grid, moved one unit back in z and given a three-digit
			// suffix, for example "_002" for index 2.
			MenuDeck deck = Instantiate(preDeck) as MenuDeck;
			Util.Attach(grid.transform, deck.gameObject.transform);
			deck.transform.localPosition -= new Vector3(0.0f, 0.0f, 1.0f);
			deck.gameObject.name += "_" + i.ToString("000");
			deck.gameObject.SetActive(true);
			mDeck.Add(deck);
			
			//報酬で解放したらカードの数値が0でも出やすい用に
			int decNum = i;
			if(deckList.Count <= i) {
				decNum = deckList.Count - 1;
			}
			
			//合成の時のみ抜けが分かれるので分岐
			if(deckPattern != DeckDrawPattern.Single) {
				deckList[decNum].SetSubCard(null);
			}
			
			deck.Initialize(deckList[decNum], atlasMgr.cardAtlas, atlasMgr.jewelAtlas, deckPattern, deckCost, 
			                this, detailCallback);
			
			// The first badge is the existing selectIcon and later ones are clones, so selectGrid
			// ends up with deckList.Count badges.
			GameObject selectIconObj = selectIcon.gameObject;
			if(i > 0) {
				selectIconObj = Instantiate(selectIconObj) as GameObject;
			}
			
			Util.Attach(selectGrid.transform, selectIconObj.transform);
			
			selectDeckObj[i] = selectIconObj.GetComponent<UISprite>();

			if(!swaipObjDic.ContainsKey(i)){
				swaipObjDic.Add(i, deck.gameObject);
			}
		}
		
		grid.Reposition();
		
		selectGrid.Reposition();
		
		if(null != scroll.centerOnChild) {
			// Each DeckInit run adds another handler to onCenter.
			scroll.centerOnChild.onCenter += (go) => OnCenter(go);
		}
		
		//最初の選択したデッキをセンターに
		OnCenter(mDeck[deckNo].gameObject, true);

		if(null != call) {
			call();
		}

		//今現在のコライダーを取得
		checkColliderList = GetComponentsInChildren<Collider2D>();
		// The ScrollRect collider is enlarged to cover the swipe area for Organization and Single;
		// other patterns keep its size.
		Collider2D coll = checkColliderList.FirstOrDefault(n=>n.name == "ScrollRect");

		if(coll != null){
			var boxColl = coll as BoxCollider2D;

			if(boxColl != null){
				// 部分部分によって当たり判定の領域を設定
				if(deckPattern == DeckDrawPattern.Organization){
					// オーガナイズ位置に当たり判定を拡大
					boxColl.center = new Vector2(0, 0);
					boxColl.size = new Vector2(640, 610);
				}
				else if(deckPattern == DeckDrawPattern.Single){
					// シングル選択位置に当たり判定を拡大
					boxColl.center = new Vector2(0, 120);
					boxColl.size = new Vector2(640, 250);
				}
			}
		}
		
		// From here on Update acts on input and ResetDeck is allowed to run.
		initEnd = true;
	}
	
	/// <summary>
	/// Ignores objects without a MenuDeck and selects by that deck's own index, so deckNo follows
	/// whichever deck NGUI centered.
	/// </summary>
	public void OnCenter(GameObject gobj, bool first = false)
	{
		MenuDeck mdeck = gobj.GetComponent<MenuDeck>();
		if(null == mdeck) { return; }
		
		if(deckNo != mdeck.index || first) {
			if(!first) {
				//決定ONじゃないと音を鳴らさない
				SoundManager.PlaySE(SoundManager.eSoundId.SE_011);
			}			
			
			for(int i = 0; i < mDeckList.Count; ++i) {
				if(i == mdeck.index) {
					selectDeckObj[i].spriteName = "control_badge_active01";
				} else {
					selectDeckObj[i].spriteName = "control_badge_inactive01";
				}
			}
			
			deckNo = mdeck.index;
			pageIndex = deckNo;
			
			if(null != mChangeCallback) {
				mChangeCallback(deckNo);
			}
			
			SingletonMonoBehaviour<MenuUIRoot>.Instance.global.DrawDeckNo(deckNo + 1);
		}
	}
	
	/// <summary>
	/// Does nothing until DeckInit has finished. It rebuilds both atlases, reuses deck objects by
	/// position, creates extras when the new list is longer and repositions the grid; it creates no
	/// badges and does not recenter.
	/// </summary>
	public IEnumerator ResetDeck(List<Data_deck> deckList, uint _deckNo, System.Action<bool> detailCallback = null , bool isDeckSingle = false)
	{
		if(!initEnd) {
			yield break;
		}
		
		deckNo = (int)_deckNo;
		
		//カードアトラスの作成
		//必要になるカード画像の名取得
		var req = CreateCardNameList(deckList);
		atlasMgr.CreateCardAtlas("CardAtlas");
		yield return StartCoroutine(atlasMgr.AddTexCardAtlas(req));

		yield return StartCoroutine(CreateJewelAtlas(deckList));

		// mDeckList is replaced only when empty or null, so otherwise swipe bounds and the badge
		// loop keep the earlier list's count.
		if(mDeckList == null || mDeckList.Count == 0)
		{
			mDeckList = null;
			mDeckList = new List<Data_deck>( deckList );
		}

		bool isCheck = false;
		for(int i = 0; i < deckList.Count; ++i) {
			
			isCheck = i < mDeck.Count;
			
			MenuDeck deck = null;
			if(isCheck) {
				deck = mDeck[i];
			} else {
				deck = Instantiate(preDeck) as MenuDeck;
			}			
			Util.Attach(grid.transform, deck.gameObject.transform);
			deck.transform.localPosition -= new Vector3(0.0f, 0.0f, 1.0f);
			deck.gameObject.name += "_" + i.ToString("000");
			deck.gameObject.SetActive(true);
			if(isCheck) {
				mDeck[i] = deck;
			} else {
				mDeck.Add(deck);
			}
			
			//整理の画面ならデッキの枚数が足りなくなるとデタッチで戻ってきたときにL3でnullが発生するので
			int decNum = i;
			if(deckList.Count <= i) {
				decNum = deckList.Count - 1;
			}
			
			//合成の時のみ抜けが分かれるので分岐
			if(!isDeckSingle) {
				deckList[decNum].SetSubCard(null);
			}
			
			deck.Initialize(deckList[decNum], atlasMgr.cardAtlas, atlasMgr.jewelAtlas, deckPattern, deckCost, 
			                this, detailCallback);

			if(!swaipObjDic.ContainsKey(i)){
				swaipObjDic.Add(i, deck.gameObject);
			}
		}
	
		grid.Reposition();
	}

	// 子オブジェクトから、同期でColliderを取得してメンバにセットします
	public void ColliderSet(){
		checkColliderList = GetComponentsInChildren<Collider2D>();
	}
}
