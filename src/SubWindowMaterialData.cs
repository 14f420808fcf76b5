/*
 * Drives a sub window's material panel: a scrollable grid of card thumbnails plus a tab showing
 * the limit-break item a card needs. One Setup overload lays out evolution materials, where each
 * entry is either a Data_card or a bare card id drawn grayed. The other lays out reinforcement
 * materials, whose taps send the player back to the guardian list. Both Setup coroutines wait for
 * Start to find the grid, reuse thumbnails cached in materialCardList, pause while the object is
 * inactive and stop once OnDestroy has run. The Update methods then refresh those thumbnails in
 * place, and the tab handlers report the chosen tab through the callback given to SetupItem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SubWindowMaterialData : MonoBehaviour
{
    /// <summary>
    /// Stored by both Setup overloads; OnListclicked uses it to open the guardian list.
    /// </summary>
    public System.Action<System.Collections.Hashtable, string> menuLoadCallback
    {
        private get;
        set;
    }

    /// <summary>
    /// スクロールビュー
    /// </summary>
	[SerializeField, Header("---スクロールビュー")] private UIScrollView scrollView;

	/// <summary>
	/// Found among the scroll view's children in Start; both Setup coroutines wait until it is set.
	/// </summary>
	private UIGrid grid;

    /// <summary>
    /// カードサムネイル用プレハブ
    /// </summary>
	[Header("---カードサムネイル用プレハブ")]
	[SerializeField]
    private GameObject cardPrefab;

    /// <summary>
    /// 素体ガーディアン文字
    /// </summary>
    [SerializeField, Header("---素体ガーディアン文字")]
    private UILabel materialGuardianLabel;

    /// <summary>
    /// 矢印アニメーション用パネル
    /// </summary>
    [Header("---矢印アニメーション用パネル")]
    [SerializeField]
    private UIPanel arrowPanel;
    
    /// <summary>
    /// 暗い奴の背景
    /// </summary>
	[SerializeField, Header("---暗い奴の背景")]
	private GameObject bg;
    
    /// <summary>
    /// 素材カード部分グループ
    /// </summary>
    [Header("素材カード部分グループ")]
    [SerializeField]
    private GameObject materialGroup;

    /// <summary>
    /// 限界突破アイテム部分グループ
    /// </summary>
    [Header("限界突破アイテム部分グループ")]
    [SerializeField]
    private GameObject itemGroup;

    /// <summary>
    /// アイテムアイコン
    /// </summary>
    [Header("アイテムアイコン")]
    [SerializeField]
    private UISprite itemIcon;

    /// <summary>
    /// アイテム名
    /// </summary>
    [Header("アイテム名")]
    [SerializeField]
    private UILabel itemName;

    /// <summary>
    /// アイテム説明文
    /// </summary>
    [Header("アイテム説明文")]
    [SerializeField]
    private UILabel itemDescription;

    /// <summary>
    /// 所持個数
    /// </summary>
    [Header("所持個数")]
    [SerializeField]
    private UILabel possessionItem;

    /// <summary>
    /// 限界突破タブのコライダー
    /// </summary>
    [Header("限界突破タブのコライダー")]
    [SerializeField]
    private BoxCollider2D tabItemCollider;
       
    /// <summary>
    /// 必要個数
    /// </summary>
    [Header("必要個数")]
    [SerializeField]
    private UILabel necessaryItem;

	/// <summary>
	/// Copy of the reinforcement materials sent along when the list is reopened; only the
	/// Data_card[] Setup creates it, and UpdateReinforcementMaterial relies on that.
	/// </summary>
	private List<Data_card> materialArray;

	/// <summary>
	/// True only after the reinforcement Setup; OnListclicked does nothing while it is false.
	/// </summary>
	private bool isReinforcement;

	/// <summary>
	/// Raised by a card's detail callback so that the next OnListclicked call returns without
	/// opening the list.
	/// </summary>
	private bool isCallDetail;

	public bool arrowPanelActive {
		set { arrowPanel.gameObject.SetActive(value); }
	}

	private bool bgActive { 	// 暗い奴を表示非表示にする
		set { bg.SetActive(value); } 
	}

    public GameObject tabItem { get { return tabItemCollider.gameObject; } }

    /// <summary>
    /// 所持限界突破アイテムの個数
    /// </summary>
    private uint possessionItemNum
    {
        set
        {
            // Appends the localized counter suffix, falling back to 個 when the text entry is
            // missing.
            string num = GuardiansUtil.GetItem(value) + UtilText.GetText("Common_Num", "個");
            possessionItem.text = num;
        }
    }

    /// <summary>
    /// 必要な限界突破アイテム数
    /// </summary>
    private uint necessaryItemNum
    {
        set
        {
            string num = GuardiansUtil.GetItem(value) + UtilText.GetText("Common_Num", "個");
            necessaryItem.text = num;
        }
    }

    /// <summary>
    /// 素材カードのリスト
    /// </summary>
	public List<MenuCardData> materialCardList { get; private set; }

	public int panelDepth
	{
		set
		{
			// Shows the scroll view's parent if hidden, then places the arrow panel one depth
			// above the scroll panel, so depth 10 puts the arrows at 11.
			if (scrollView.transform.parent.gameObject.activeSelf == false)
			{
				// 一瞬描画する対策
				scrollView.transform.parent.gameObject.SetActive(true);
			}
			// スクロールバーの位置設定
			scrollView.panel.depth = value;
			arrowPanel.depth = scrollView.panel.depth + 1;
		}
	}

	private bool isPush;
    /// <summary>
    /// Set in OnDestroy so pending Setup coroutines exit instead of touching destroyed objects.
    /// </summary>
    private bool isDestroy;

    void Start()
    {
		// DragEffect
		scrollView.dragEffect = UIScrollView.DragEffect.Momentum;
		// 子にあるGrid検索
		grid = scrollView.GetComponentInChildren<UIGrid>();

		// During the reinforcement tutorial step the tutorial is advanced and the item tab cannot
		// be tapped.
		if (TutorialManager.isNowProgress( TutorialManager.eDegreeOfProgress.Reinforcement)) {
			SingletonMonoBehaviour<MenuTutorial>.Instance.Reinforcement_Detail(); 
			tabItemCollider.enabled = false;
		}
    }

    void Update()
    {
		
	}

    void OnDestroy()
    {
        // Flagged first so running Setup coroutines exit at their next check; then every cached
        // thumbnail object is destroyed immediately.
        isDestroy = true;
        if (materialCardList != null)
        {
            foreach (MenuCardData card in materialCardList)
            {
                DestroyImmediate(card.gameObject);
            }
            materialCardList.Clear();
            materialCardList.TrimExcess();
            materialCardList = null;
        }
    }

	 // 素材タブ選択
    public void OnClickTabMtrl()
    {
		// Card tab: the grid is repositioned once its group is shown, and the callback learns
		// whether any material card is set.
		reinMtrlType = ReinforcementMtrl.Card;
        itemGroup.SetActive(false);
		materialGroup.SetActive(true);
        grid.Reposition();
        if (callBackTabTap != null)
        {
            callBackTabTap.Invoke(reinMtrlType, isCardNum);
        }
    }

    // 限界突破アイテムタブ選択
    public void OnClickTabItem()
    {
		// Item tab: the callback receives isPush, whether enough limit-break items are held.
		reinMtrlType = ReinforcementMtrl.Item;
        itemGroup.SetActive(true);
		materialGroup.SetActive(false);
        if (callBackTabTap != null)
        {
            callBackTabTap.Invoke(reinMtrlType, isPush);
        }
    }

	/// <summary>
	/// Set only by SetupItem when both arguments are non-null; the tab handlers skip it while null.
	/// </summary>
	private System.Action<ReinforcementMtrl, bool> callBackTabTap;

    public void SetupItem(DataBase _item, mst_card _mst_card, System.Action<ReinforcementMtrl, bool> _callback)
    {
        // Without an item or card the tab reports items as lacking and the callback keeps its
        // earlier value.
        if (_item == null || _mst_card == null)
        {
            isPush = false;
            return;
        }
        callBackTabTap = _callback;
        // The required item count comes from the limit-break table keyed by the card's rarity.
        mst_limit_break_item_count mst_needitem = Global.master<mst_limit_break_item_count>()[_mst_card.rarity];
        uint needCnt = mst_needitem.num;
        // A Data_item supplies its held count; a bare mst_item is treated as holding none.
        if (_item is Data_item)
        {
            Data_item item = _item as Data_item;
            if (item != null)
                SetItem(item.mst, item.count, needCnt);
        }
        else
        {
            mst_item item = _item as mst_item;
            if (item != null)
									SetItem(item, needCnt);
        }
    }
    private void SetItem(mst_item _item, uint _needCnt)
    {
        SetItem(_item, 0, _needCnt);
    }
		private void SetItem(mst_item _item, uint _count, uint _needCnt)
    {
        //ガーディアン限界突破に必要な個数
        uint needCnt = _needCnt;
        uint itemCnt = _count;
        itemName.text = _item.item_name;
        itemDescription.text = _item.item_desc;
        possessionItemNum = itemCnt;
        necessaryItemNum = needCnt;
        itemIcon.color = Color.white;
        StartCoroutine(SetItemIcon(_item));
				// Enough items once the held count reaches the requirement; 2 held against 3
				// needed gives false.
				isPush = (itemCnt >= needCnt);
    }

    private IEnumerator SetItemIcon(mst_item _mst_item)
    {
        AtlasManager atlasMgr = SingletonMonoBehaviour<AtlasManager>.Instance;
        string itemIconName = GuardiansUtil.GetTexItemName(_mst_item.mst_item_id);

        // The blank card atlas is loaded first and shown as a placeholder.
        atlasMgr.CreateBlankCardAtlas();
        yield return StartCoroutine(atlasMgr.AddTexBlankCardAtlas("blank_card"));
        itemIcon.atlas = atlasMgr.blankAtlas.GetAtlas("blank_card");
        atlasMgr.CreateItemAtlas();
        // The item texture load starts without being awaited, and the loop polls each frame until
        // its atlas exists.
        StartCoroutine(atlasMgr.AddTexItemAtlas(itemIconName));
        ItemAtlas itemAtlas = atlasMgr.itemAtlas;
        while (itemAtlas.GetAtlas(itemIconName) == null)
        {
            yield return null;
        }
        itemIcon.atlas = atlasMgr.itemAtlas.GetAtlas(itemIconName);

        itemIcon.spriteName = itemIconName;
    }

    /// <summary>
    /// 素材カードの最新情報表示
    /// </summary>
    /// <param name="_materialList">素材カードリスト</param>
    /// <param name="_cardAtlas">カードのアトラス</param>
	public void UpdateEvolutionMaterial(ArrayList _materialList, CardAtlas _cardAtlas)
	{
		// Indexes both lists up to EVOLUTION_MATERIAL_MAX, so Setup must already have filled
		// materialCardList that far.
		for (int i = 0; i < Configuration.EVOLUTION_MATERIAL_MAX; i++)
		{
			Data_card card = _materialList[i] as Data_card;
			// A non-Data_card entry is a boxed card id for a material not held, drawn grayed
			// without status or rarity.
			if (card == null)
			{
                ulong mst_card_id = (ulong)_materialList[i];
                materialCardList[i].UpdateDataCard(mst_card_id);
                materialCardList[i].CardAtlas = _cardAtlas.GetAtlas(GuardiansUtil.GetTexCardName(mst_card_id));
                materialCardList[i].CardColor = Color.gray;
				materialCardList[i].CardNameColor = Color.gray;
				materialCardList[i].statusLabelEnable = false;
				materialCardList[i].raritySpriteEnable(false);
				materialCardList[i].jewelSprite.color = Color.gray;
                materialCardList[i].keySprite.color = Color.gray;
			}
			else
			{
				materialCardList[i].UpdateDataCard(card);
				materialCardList[i].CardAtlas = _cardAtlas.GetAtlas(GuardiansUtil.GetTexCardName(card));
                // A card with user card id 0 is grayed and labeled as in use; other cards get
                // normal colors back.
                if (card.usr_user_card_id == 0)
				{
                    materialCardList[i].CardColor = Color.gray;
                    materialCardList[i].jewelSprite.color = Color.gray;
                    materialCardList[i].keySprite.color = Color.gray;
                    materialCardList[i].CardName = UtilText.GetText("Common_Occupied", "使用中");
                    materialCardList[i].CardNameEnable = true;
					materialCardList[i].statusLabelEnable = false;
					materialCardList[i].raritySpriteEnable(false);
				}
				else
				{
					materialCardList[i].CardColor = Color.white;
                    materialCardList[i].jewelSprite.color = Color.white;
                    materialCardList[i].keySprite.color = Color.white;
                }
			}

			materialCardList[i].newSpriteEnable(false);
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="_materialCardArray">素材カードリスト</param>
    /// <param name="_atlas">カードのアトラス</param>
    /// <param name="_menuLoadCallback">メニュー遷移用コールバック</param>
    /// <returns></returns>
    public IEnumerator Setup(ArrayList _materialCardArray, CardAtlas _atlas, System.Action<System.Collections.Hashtable, string> _menuLoadCallback)
	{
		// Evolution mode: no material type selected, arrows and dark background hidden, item group
		// closed.
		reinMtrlType = ReinforcementMtrl.None;
        arrowPanelActive = false;
		transform.localPosition = new Vector3 (0f, -85.7f, 0f);
        bgActive = false;
		itemGroup.SetActive(false);

		if (materialCardList == null)
		{
			materialCardList = new List<MenuCardData>(Configuration.EVOLUTION_MATERIAL_MAX);
		}

        menuLoadCallback = _menuLoadCallback;
		// ガーディアン素材
		materialGuardianLabel.text = UtilText.GetText("Guardian_GradeUp_Material");

		// Opens the detail menu with the card data when present, otherwise with the card id.
		System.Action<MenuCardData> cardTapCallback = (_card) =>
		{
			System.Collections.Hashtable hash = new System.Collections.Hashtable();
			if (_card.GetData != null)
			{
				hash["Data_card"] = _card.GetData;
			}
			else
			{
				hash["mst_card_id"] = _card.card_id;
			}
            _menuLoadCallback(hash, "MenuGuardianDetail");
        };

        bool isDup = false;
		GameObject go = null;
		MenuCardData menuCard = null;
        ulong id = 0;

		// grid is assigned in Start, which may not have run yet when this coroutine begins.
		while (grid == null)
		{
			yield return null;
		}
		// カード設定
		for (int i = 0; i < Configuration.EVOLUTION_MATERIAL_MAX; i++)
		{
			// Cach済みかどうか
			isDup = (i < materialCardList.Count);

            // A slot that already has a thumbnail reuses its object; otherwise a fresh prefab
            // instance is made, and either is attached to the grid and renamed by index.
            go = !isDup ? Instantiate(cardPrefab) as GameObject : materialCardList[i].gameObject;
            if (go == null)
			{
				continue;
			}
			Util.Attach(grid.transform, go.transform);
			go.name = "Card_" + i;
			menuCard = go.GetComponent<MenuCardData>();
			if (menuCard == null)
			{
				continue;
			}
			Data_card card = _materialCardArray[i] as Data_card;
			if (card != null)
			{
                // A held card keeps full colors; user card id 0 means the card is shown grayed and
                // labeled as in use.
                if (card.usr_user_card_id != 0)
                {
                    menuCard.Init(card, eSortType.Level, null, ((_card) =>
                    {
                        if (_menuLoadCallback != null)
                        {
                            cardTapCallback(_card);
                        }
                    }), false);
                    menuCard.CardColor = Color.white;
                }
                else
                {
                    menuCard.Init(card.mst_card_id, eSortType.Level, null, ((_card) =>
                   {
                       if (_menuLoadCallback != null)
                       {
                           cardTapCallback(_card);
                       }
                   }), false);
                    menuCard.CardColor = Color.gray;
                    menuCard.jewelSprite.color = Color.gray;
                    menuCard.keySprite.color = Color.gray;
                    menuCard.CardName = UtilText.GetText("Common_Occupied", "使用中");
                    menuCard.CardNameEnable = true;
					menuCard.statusLabelEnable = false;
					menuCard.raritySpriteEnable(false);
				}
            }
			else
			{
                // Entries that are not Data_card must be boxed ulong card ids, since the unboxing
                // cast throws otherwise.
                id = (ulong)_materialCardArray[i];
                menuCard.Init(id, eSortType.Level, null, ((_card) =>
                {
                    if (_menuLoadCallback != null)
                    {
                        cardTapCallback(_card);
                    }
                }), false);
                menuCard.CardColor = Color.gray;
				menuCard.CardNameColor = Color.gray;
				menuCard.statusLabelEnable = false;
				menuCard.raritySpriteEnable(false);
                // Only a slot cached from an earlier Setup already has a thumbnail to gray out
                // here.
                if (materialCardList.Count > i)
                {
                    if (materialCardList[i].isJewelEquip)
                    {
                        materialCardList[i].jewelSprite.color = Color.gray;
                    }
                    materialCardList[i].keySprite.color = Color.gray;
                }
            }

            menuCard.newSpriteEnable(false);

            // Waits while the panel is inactive, and quits for good if the component was destroyed
            // meanwhile.
            while (!isDestroy && !gameObject.activeSelf)
			{
				yield return null;
			}
			if (isDestroy)
			{
				yield break;
			}

            // Loading runs as its own coroutine, so the loop moves on without waiting for the
            // textures.
            StartCoroutine(menuCard.LoadingCard(_atlas, SingletonMonoBehaviour<AtlasManager>.Instance.blankAtlas.GetAtlas("blank_card")));
            if (!isDup)
			{
				materialCardList.Add(menuCard);
			}
			else
			{
				materialCardList[i] = menuCard;
			}
			go = null;
			menuCard = null;
            id = 0;
        }
        // Pivot and reposition are applied after all slots exist, so the view starts from the top.
        scrollView.contentPivot = UIWidget.Pivot.Top;
        grid.Reposition();
		scrollView.ResetPosition();
	}

    /// <summary>
    /// 素材カード残り数
    /// </summary>
	public bool isCardNum
	{
		// materialCnt is counted only by the reinforcement Setup and UpdateReinforcementMaterial.
		get { return materialCnt > 0; }
	}

	private int materialCnt;
    private ReinforcementMtrl reinMtrlType;

    public ReinforcementMtrl reinMtrl
    {
        get { return reinMtrlType; }
    }

    /// <summary>
    /// 素材カードの最新情報表示
    /// </summary>
    /// <param name="_materialCardArray">素材カードリスト</param>
    /// <param name="_cardAtlas">カードのアトラス</param>
    public void UpdateReinforcementMaterial(Data_card[] _materialCardArray, CardAtlas _cardAtlas)
	{
        materialCnt = 0;
        string cardSpriteName = string.Empty;
        // Walks the existing thumbnails, so _materialCardArray must be at least as long as
        // materialCardList.
        for (sbyte ii = 0; ii < materialCardList.Count; ii++)
		{
			materialCardList[ii].UpdateDataCard (_materialCardArray[ii]);
			// An empty slot adds nothing to the count and shows the blank card sprite.
			if (_materialCardArray[ii] == null)
			{
				// 背景のみ
				cardSpriteName = Configuration.CARD_BLANK_NAME;
			}
			else // nullでない
			{
				materialCnt++;
				// カードの特訓回数の画像のアセット名が返されます
				cardSpriteName = GuardiansUtil.GetTexCardName(_materialCardArray[ii]);
			}
			// 現在と違ったら
			if (materialCardList [ii].CardSpriteName != cardSpriteName)
			{
				// Atlas and sprite are swapped only when the sprite name changed, so unchanged
				// slots are not reloaded.
				materialCardList [ii].CardAtlas = _cardAtlas.GetAtlas (cardSpriteName);
				materialCardList [ii].CardSpriteName = cardSpriteName;
				if (_materialCardArray[ii] == null)
				{
					materialCardList[ii].statusLabelEnable = false;
					materialCardList[ii].raritySpriteEnable(false);
				}
				materialCardList[ii].newSpriteEnable(false);
			}
		}
		// ソージン用配列へ追加
		materialArray.Clear();
        // materialArray must already exist from the reinforcement Setup.
        materialArray.AddRange(_materialCardArray);
	}

	public IEnumerator Setup(Data_card[] _materialCardArray, CardAtlas _atlas, System.Action<System.Collections.Hashtable, string> _menuLoadCallback)
	{
		// Reinforcement mode: card type selected, arrows and dark background shown.
		reinMtrlType = ReinforcementMtrl.Card;
		transform.localPosition = new Vector3 (0f, -25f, 0f);
		itemGroup.SetActive(false);
		arrowPanelActive = true;
		bgActive = true;
		if (materialCardList == null) 
		{
			materialCardList = new List<MenuCardData>();
		}

		isReinforcement = true;
		materialArray = new List<Data_card>(_materialCardArray);
		menuLoadCallback = _menuLoadCallback;
		
        while (grid == null)
		{
			yield return null;
		}
        materialCnt = 0;
        bool isDup = false;
        GameObject go = null;
        MenuCardData menuCard = null;
        // Fills CARD_SELECT_MAX slots, so _materialCardArray needs at least that many entries;
        // nulls mark empty slots.
        for (int i = 0; i < Configuration.CARD_SELECT_MAX; i++)
		{
			isDup = (i < materialCardList.Count);
			
			go = !isDup ? Instantiate(cardPrefab) as GameObject : materialCardList[i].gameObject;
			if (go == null)
			{
				continue;
			}
            
			Util.Attach(grid.transform, go.transform);
			go.name = "Card_" + i;
			menuCard = go.GetComponent<MenuCardData>();
			if (menuCard == null)
			{
				continue;
			}

            // Raises isCallDetail before opening the details, so OnListclicked's next call only
            // clears the flag.
            System.Action<MenuCardData> detailIn = (_card) =>
            {
                isCallDetail = true;
                if (_menuLoadCallback != null)
                {
                    System.Collections.Hashtable hash = new System.Collections.Hashtable();
                    if (_card.GetData != null)
                    {
                        hash["Data_card"] = _card.GetData;
                    }
                    else
                    {
                        hash["mst_card_id"] = _card.card_id;
                    }
                    _menuLoadCallback(hash, "MenuGuardianDetail");
                }
            };

            // コマ待ち中は使わせない
            if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Reinforcement) || TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.ReinforcementEnd))
            {
                // During the reinforcement tutorial steps no detail callback is passed, leaving
                // only the list tap.
                menuCard.Init(_materialCardArray[i], eSortType.Level, _card => { OnListclicked(); }, null, false);
            }
            else
            {
                    menuCard.Init(_materialCardArray[i], eSortType.Level, _card => { OnListclicked(); }, detailIn, false);
            }
            
			menuCard.newSpriteEnable(false);

			while (!isDestroy && !gameObject.activeSelf)
			{
				yield return null;
			}
			if (isDestroy)
			{
				yield break;
			}

            StartCoroutine(menuCard.LoadingCard(_atlas, SingletonMonoBehaviour<AtlasManager>.Instance.blankAtlas.GetAtlas("blank_card")));
			// Counts slots whose thumbnail holds card data, which feeds isCardNum and the tutorial
			// check below.
			if (menuCard.GetData != null)
			{
				materialCnt++;
			}
			if (!isDup)
			{
				materialCardList.Add(menuCard);
			}
			else
			{
				materialCardList[i] = menuCard;
			}
			go = null;
			menuCard = null;
		}

		scrollView.contentPivot = UIWidget.Pivot.TopLeft;
		grid.Reposition();
		scrollView.ResetPosition();
        // 素材が１つ以上つけられていたら
        if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Reinforcement) && materialCnt > 0) { 
            // Called only when the reinforcement tutorial step is active and at least one material
            // is set.
            SingletonMonoBehaviour<MenuTutorial>.Instance.Reingorcement_Wait();
        }
	}

    public void OnListclicked()
	{
        // Ignored once the reinforcement tutorial step has a material, and throughout its end
        // step.
        if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Reinforcement) && materialCnt > 0 ||
       TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.ReinforcementEnd))
        {
            return;
        }

        // Outside reinforcement mode, or right after a detail callback, the click is dropped and
        // the detail flag cleared.
        if (!isReinforcement || isCallDetail)
		{
			isCallDetail = false;
            return;
		}
        SoundManager.PlaySE(6u, false);
        System.Collections.Hashtable hash = new System.Collections.Hashtable();
        // Reopens the guardian list in the material-list pattern, passing the current materials as
        // an array.
        hash[typeof(GuardianListPattern).Name] = GuardianListPattern.Reinforcement_MaterialList;
        hash["MaterialCardArray"] = materialArray.ToArray();
        menuLoadCallback(hash, "MenuGuardianListReturn");
	}
}
