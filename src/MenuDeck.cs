/*
 * Builds and fills one deck entry of a menu list: it lays out the deck's main guardian cards, and
 * for the Sub pattern the sub guardians attached to one chosen main card. It also writes
 * leader-skill text, HP and cost totals and per-card stats into the labels. Initialize stores the
 * deck, the atlases, the draw pattern and the callbacks, then starts the InitDeck coroutine, which
 * creates or reuses card objects and positions them for the current DeckDrawPattern. After that it
 * writes the stat labels. The static MenuGuardianSubConfirmation.btnNum is read throughout as the
 * index of the main card whose subs are shown, so every sub-related method depends on it being set
 * before Initialize or CheckSubButton runs. In the Sub pattern InitDeck swaps the shared card
 * atlas, waits for sub-card textures to load, and only then gives sub cards their final images.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuDeck : MenuListItem{

	/// ガーディアン一覧　リーダースキル名
	[SerializeField] private UILabel lSkill;

	/// ガーディアン一覧　リーダースキル詳細
	[SerializeField] private UILabel lSKillDescription;

	/// ガーディアン一覧　フレンドリーダースキル名
	[SerializeField] private UILabel lSkillSuppoters;

	/// ガーディアン一覧　フレンドリーダースキル詳細
	[SerializeField] private UILabel lSkillSuppotersDescription;

	/// カード生成用プレハブ
	[Header("---カード生成用プレハブ")]
	[SerializeField] private GameObject cardDataPrefab; // カード生成用プレハブ

	/// 現在のデッキカードリスト
	private List<MenuCardData> cardList = null;

	/// 現在のサブガーディアンデッキカードリスト
	private List<MenuCardData> subCardList = null;

	/// <summary>カード1 ~ 5枚目までの親オブジェクト</summary>
	[Header("---カード1 ~ 5枚目までの親オブジェクト")]
	[SerializeField] private Transform tsCardParent; // カード1 ~ 5枚目までの親オブジェクト

	/// 背景
	[SerializeField] private UISprite DeckBG;

	/// サポートバナー
	[SerializeField] private UILabel extraLabel;

	/// <summary>サブカード1 ~ 5枚目までの親オブジェクト</summary>
	[Header("---サブカード1 ~ 5枚目までの親オブジェクト")]
	[SerializeField] private Transform tsSubCardParent; // サブカード1 ~ 5枚目までの親オブジェクト

	/// <summary>サブガーディアン確認画面テキスト</summary>
	[Header("---サブガーディアン確認画面テキスト")]
	[SerializeField] private GameObject subText;

	/// デッキタイトル
	[Header("---デッキタイトル")]
	[SerializeField] private GameObject deckTitle;

	/// 合計HP
	[Header("---合計HP")]
	[SerializeField] private UILabel sumHpLabel;

	/// サブ合計HP
	[Header("---サブの合計HP")]
	[SerializeField] private UILabel sumHpSubLabel;

	/// 合計コスト
	[Header("---総コスト")]
	[SerializeField] private UILabel sumCostLabel;

	/// 各ガーディアンの武器
	[Header("---各ガーディアンの武器")]
	[SerializeField] private UILabel[] weaponParamArray;

	/// 各サブガーディアンの体力
	[Header("---各サブガーディアンの体力")]
	[SerializeField] private UILabel[] hpEachSubParamArray;

	/// 各ガーディアンの攻撃力
	[Header("---各ガーディアンの攻撃力")]
	[SerializeField] private UILabel[] atkParamArray;

	/// 各ガーディアンのサブの合計攻撃力
	[Header("---各ガーディアンのサブの合計攻撃力")]
	[SerializeField] private UILabel[] atkSubParamArray;

	/// 各サブガーディアンの攻撃力
	[Header("---各サブガーディアンの攻撃力")]
	[SerializeField] private UILabel[] atkEachSubParamArray;

	/// 各ガーディアンの防御力
	[Header("---各ガーディアンの防御力")]
	[SerializeField] private UILabel[] defParamArray;

	/// 各ガーディアンのサブの合計防御力
	[Header("---各ガーディアンのサブの合計防御力")]
	[SerializeField] private UILabel[] defSubParamArray;

	/// 各サブガーディアンの防御力
	[Header("---各サブガーディアンの防御力")]
	[SerializeField] private UILabel[] defEachSubParamArray;

	/// <summary>Subボタン</summary>
	[Header("---Subボタン")]
	[SerializeField] private GameObject[] subButton;

	/// <summary>Subボタンのラベル</summary>
	[Header("---Subボタンのラベル")]
	[SerializeField] private UILabel[] subButtonLabel;

	/// <summary>メインカードテキスト</summary>
	[Header("---メインカードテキスト")]
	[SerializeField] private UILabel[] mainText;

	/// <summary>パラメータグループ</summary>
	[Header("---パラメータグループ")]
	[SerializeField] private GameObject paramGroup;

	/// <summary>サブのパラメータグループ</summary>
	[Header("---サブのパラメータグループ")]
	[SerializeField] private GameObject subParamGroup;

	/// <summary>パラメータ表示においてサイズや位置を変化させるオブジェクト群</summary>
	[Header("パラメータ表示においてサイズや位置を変化させるオブジェクト群")]
	[SerializeField] private UISprite paramBG;
	/// <summary>
	/// Together with paramBG, these objects are moved only by Resize, and only for the Single
	/// pattern; other patterns keep the prefab's layout.
	/// </summary>
	[SerializeField] private UISprite line;
	[SerializeField] private GameObject totalHpGroup;
	[SerializeField] private GameObject costGroup;
	[SerializeField] private GameObject atkLeaderGroup;
	[SerializeField] private GameObject atk1Group;
	[SerializeField] private GameObject atk2Group;
	[SerializeField] private GameObject atk3Group;
	[SerializeField] private GameObject atkExtraGroup;
	[SerializeField] private UILabel atkExtraTitle;

	/// <summary>サブガーディアン確認画面用</summary>
	[Header("サブガーディアン確認画面用")]
	[SerializeField] private UILabel sumHpSubConfLabel;
	/// <summary>
	/// Written only in the Sub pattern, with the summed attack and defence of the selected main
	/// card's subs.
	/// </summary>
	[SerializeField] private UILabel sumAtkSubConfLabel;
	[SerializeField] private UILabel sumDefSubConfLabel;

	/// <summary>サブガーディアン番号</summary>
	[Header("サブガーディアン番号")]
	[SerializeField] private UILabel[] subNumber;

	/// ガーディアンのアトラス
	private CardAtlas cardAtlas;

	/// 所持ジュエルアトラス
	private JewelAtlas jewelAtlas;

	/// サブカード管理アトラス
	private CardAtlas subCardAtlas;

	/// 保持情報
	private Data_deck mDeck = null;

	/// 使用シーン
	private DeckDrawPattern drawPattern;

	/// <summary>
	/// Owning deck selector; its ColliderSet is called once the sub cards of the selected slot have
	/// been built.
	/// </summary>
	private MenuDeckSelect deckSelect;
	
	/// <summary>
	/// Optional listener that receives true just before a card tap opens the guardian detail menu.
	/// </summary>
	private System.Action<bool> DetailCallBack;

	/// <summary>
	/// Each setter here writes only when its target is assigned, so a prefab may leave any of these
	/// labels or groups empty.
	/// </summary>
	public string setSumHpText{
		set{
			if(sumHpLabel != null){ sumHpLabel.text = value; }
		}
	}

	public string setSumHpSubText{
		set{
			if(sumHpSubLabel != null){ sumHpSubLabel.text = value; }
		}
	}

	public string setSumCostText{
		set{
			if(sumCostLabel != null){ sumCostLabel.text = value; }
		}
	}

	public bool SetParamActive{
		set{
			if(paramGroup != null){ paramGroup.SetActive(value); }
		}
	}

	/// <summary>
	/// Unlike the setters around it this getter has no null check, so paramGroup must be assigned
	/// before it is read.
	/// </summary>
	public GameObject param
	{
		get 
		{
			return paramGroup.gameObject;
		}
	}
	public bool SetSubParamActive{
		set{
			if(subParamGroup != null){ subParamGroup.SetActive(value); }
		}
	}

	public string SetSumHpSubConfText{
		set{
			if(sumHpSubConfLabel != null){ sumHpSubConfLabel.text = value; }
		}
	}

	public string SetSumAtkSubConfText{
		set{
			if(sumAtkSubConfLabel != null){ sumAtkSubConfLabel.text = value; }
		}
	}

	public string SetSumDefSubConfText{
		set{
			if(sumDefSubConfLabel != null){ sumDefSubConfLabel.text = value; }
		}
	}


	/// AtlasManager
	private AtlasManager atlasMgr{ get{ return SingletonMonoBehaviour<AtlasManager>.Instance;} }

	/// <summary>初期化ボタンのインデックスを指します。参照を渡しているのに、CS_Define.cs内でEnumを生成するとコンパイルエラーになってしまうので・・・</summary>
	public int index{
		// deck_no counts from 1, so deck 1 gives index 0.
		get{
			return (int)mDeck.deck_no - 1;
		}
	}

	/// <summary>
	/// Keeps mDeck null until Initialize supplies a deck.
	/// </summary>
	void Awake(){
		mDeck = null;
	}

	/// <summary>
	/// Write-only; setting it forwards the value to DetailCallBack when one is registered.
	/// </summary>
	private bool isDetailCall
	{
		set
		{
			if (DetailCallBack != null)
			{
				DetailCallBack(value);
			}
		}
	}

	/// <summary>
	/// The method is called when the component is destroyed
	/// </summary>
	void OnDestroy()
	{
		// Destroys the main card objects held in cardList and drops the list.
		if (cardList != null)
		{
			foreach (MenuCardData card in cardList)
			{
				Destroy(card.gameObject);
			}
			cardList.Clear();
			cardList.TrimExcess();
			cardList = null;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="deckList">デッキデータ</param>
	/// <param name="atlas">カードのアトラス</param>
	public void Initialize(Data_deck deckList , CardAtlas atlas , JewelAtlas _jewelAtlas , DeckDrawPattern _pattern ,uint _deckCost, MenuDeckSelect _menuDeckSelect ,System.Action<bool> _isDetailCallBack = null)
	{
		// These fields are stored before InitDeck starts because the coroutine reads all of them.
		mDeck = null;
		mDeck = deckList;
		cardAtlas = atlas;
		jewelAtlas = _jewelAtlas;
		drawPattern = _pattern;
		deckSelect = _menuDeckSelect;
		DetailCallBack = _isDetailCallBack;
		// Puts dashes in all five per-sub stat slots first, so slots that the SetEachSub methods
		// do not overwrite still show a placeholder.
		if (drawPattern == DeckDrawPattern.Sub) {
			InitSubParam ();//パラメータ表示初期化
		}

		// Started by name, so the string must match the method name. A coroutine runs at once up
		// to its first yield. Outside the Sub pattern, with a deck set, InitDeck has no yield and
		// finishes inside this call. In Sub it pauses at the atlas load, so the labels below are
		// written before the sub cards get their textures.
		StartCoroutine("InitDeck");
		//視認性向上のためset.インデックスを挿入。
		uint idx = MenuGuardianSubConfirmation.btnNum;
		// CalcMaxHp refreshes maxHp before it is read. The main label excludes the sub
		// contribution, which gets its own label: maxHp 5000 with 600 from subs shows 4400 and
		// +600.
		deckList.CalcMaxHp();
		uint hp = deckList.maxHp - deckList.GetTotalSubHp();

		if (hp <= 0)
		{
			hp = 0;
		}

		setSumHpText = hp.ToString();
		setSumHpSubText = "+" + deckList.GetTotalSubHp().ToString();
		// The cost mode is the pattern's numeric value minus one, falling back to Single when that
		// is negative; a pattern with value 0 gives -1 and so Single.
		eCostCalcType calcType = (eCostCalcType)((int)_pattern - 1);
		calcType = (int)calcType < 0 ? eCostCalcType.Single : calcType;

		uint currentCost = deckList.CalculateCost(calcType);
		// Uses NGUI colour markup: a cost of 52 against a limit of 50 gives "[ff0000]52[-] / 50"
		// (red), and 48 gives the same text in white.
		setSumCostText = (currentCost > _deckCost ? "[ff0000]" : "[ffffff]") + currentCost + "[-] / " + _deckCost;

		// パラメータ表示をセットする
		SetWeaponParam(deckList.card);
		// These run for every pattern; the sub-attack, defence and sub-defence setters branch on
		// drawPattern themselves.
		SetAttackParam (deckList.card);
		SetSubAttackParam(deckList.card);
		SetDefenceParam (deckList.card);
		SetSubDefenceParam(deckList.card);

		// 下部、詳細情報表示
		if (drawPattern == DeckDrawPattern.Sub) {
			// 表示するサブガーディアンを指定
			SetEachSubAttackParam (deckList.card);
			// Unlike the totals above, these fill the per-sub rows from the selected slot's sub
			// list.
			SetEachSubDefenceParam (deckList.card);
			SetEachSubHpParam(deckList.card);
			SetSumSubHpParam();
			// Highlights the selected main card and its Sub button. CheckSubButton then clears
			// every highlight and reapplies it to the same index, so the final look comes from
			// CheckSubButton.
			mainText[idx].applyGradient = true;

			// Subボタンの色を変更
			subButtonLabel[idx].color = new Color(1.0f,1.0f,1.0f);
			// Subボタンの画像を変更
			subButton[idx].GetComponent<UIButton>().normalSprite = "btn_word_04";

			// 現在ポイントしているカードを照会
			CheckSubButton ();
		}

		// Runs for all patterns, but returns without changes when the selected slot has no sub
		// list.
		SetSubIndex (deckList.card);
	}


	/// <summary>
	/// デッキ表示初期化
	/// </summary>
	private IEnumerator InitDeck()
	{
		// Waits one frame when no deck has been set.
		if (mDeck == null)
		{
			yield return null;
		}

		// 何か入っていたら解放
		if (subCardList != null)
		{
			// Sub cards are rebuilt on every run, while main cards are reused, so the old sub
			// objects are destroyed here.
			foreach (MenuCardData card in subCardList)
			{
				Destroy(card.gameObject);
			}
			subCardList.Clear();
			subCardList.TrimExcess();
			subCardList = null;
		}

		// サブ番号初期化
		foreach (UILabel subLabel in subNumber)
		{
			// All sub numbers start hidden; only those for filled sub slots are shown again after
			// the atlas load.
			subLabel.gameObject.SetActive(false);
		}

		// デフォルト画像のファイル名
		string defaultFileName = "blank_card";
		uint idx = MenuGuardianSubConfirmation.btnNum;

		// ユーザーデータがnullだったら、画像名をブランクにする
		System.Func<Data_card, string> funcGetFileName = (card) =>
		{
			// A missing card or a card without master data falls back to the "blank_card" image.
			if (card == null)
			{
				return defaultFileName;
			}

			if (card.mst != null)
			{
				return GuardiansUtil.GetTexCardName(card);
			}

			return defaultFileName;
		};

		// A null card shows "なし" with no description; a card without a leader skill leaves both
		// labels empty.
		System.Action<Data_card, UILabel, UILabel> funcSetLeaderSkill = (card, ls, lsd) =>
		{
			string cardName = string.Empty;
			string description = string.Empty;
			if (card == null)
			{
				cardName = "なし";
			}
			else
			{
				if (card.mstLeaderSkill != null)
				{
					cardName = card.mstLeaderSkill.leader_skill_name;
					description = card.mstLeaderSkill.description;
				}
			}

			if (ls != null)
			{
				ls.text = cardName;
			}

			if (lsd != null)
			{
				lsd.text = description;
			}
		};
		
		// Resize runs before cards are placed, so the Single layout's anchors and group positions
		// are already in effect.
		this.Resize(drawPattern);

		// カード準備
		if (cardList == null)
		{
			cardList = new List<MenuCardData>();
		}

		if (subCardList == null)
		{
			subCardList = new List<MenuCardData>();
		}

		bool isCreated = false;
		bool isCreatedSub = false;
		// Card y is cardBasePos + 20: 30 for Single, 0 for Multi, and 20 for any other pattern,
		// where the base stays 0.
		float cardBasePos = 0.0f;

		switch (drawPattern)
		{
			case DeckDrawPattern.Single: cardBasePos = 10.0f; break;
			case DeckDrawPattern.Multi: cardBasePos = -20.0f; break;
		}

		for (int n = 0; n < mDeck.card.Length; ++n)
		{
			// Existing entries in cardList are reused up to its count; any further slots get a new
			// prefab instance named Card_n.
			isCreated = n < cardList.Count;

			GameObject nCardObj = null;

			if (isCreated)
			{
				nCardObj = cardList[n].gameObject;
			}
			else
			{
				nCardObj = Instantiate(cardDataPrefab) as GameObject;
				nCardObj.name = "Card_" + n;
			}

			MenuCardData nCard = null;
			if (nCardObj != null)
			{
				nCard = nCardObj.GetComponent<MenuCardData>();
			}

			// In Single the last card is the support card and is placed on its own at x 242, away
			// from the row.
			if (n == mDeck.card.Length - 1 && drawPattern == DeckDrawPattern.Single)
			{
				Util.Attach(this.tsCardParent, nCard.transform);
				nCard.transform.localPosition = new Vector3(242.0f, cardBasePos + 20.0f, 0.0f);
			}
			else
			{
				Util.Attach(this.tsCardParent, nCard.transform);
				if (drawPattern != DeckDrawPattern.Single)
				{
					// Spacing of 190 from -190: cards 0, 1 and 2 sit at -190, 0 and 190.
					nCard.transform.localPosition = new Vector3(-190 + (n * 190), cardBasePos + 20.0f, 0f);
				}
				else
				{
					// Single uses a spacing of 130: x of -190, -60, 70 and 200. Each card's Sub
					// button is then moved 117 below it, so subButton needs an entry for every
					// non-support card.
					nCard.transform.localPosition = new Vector3(-190 + (n * 130), cardBasePos + 20.0f, 0f);

					// 位置補正
					subButton[n].transform.localPosition = new Vector3(nCard.transform.localPosition.x, nCard.transform.localPosition.y - 117.0f, 0f);
				}

			}

			nCard.isDragScrollViewEnable = false;

			if (isCreated)
			{
				cardList[n] = nCard;
			}
			else
			{
				cardList.Add(nCard);
			}

		}

		for (int n = 0; n < mDeck.card.Length; ++n)
		{
			Data_card card = mDeck.card[n];
			string fileName = funcGetFileName(card);

			// The image comes from cardAtlas passed to Initialize. Tapping a card opens
			// MenuGuardianDetail with that card's data.
			cardList[n].Init(card, eSortType.Level, cardAtlas.GetAtlas(fileName), fileName, null, (obj) =>
			{
				isDetailCall = true;
				Hashtable args = new Hashtable();
				args["Data_card"] = obj.GetData;

				// Only in Single, a tapped card whose user card id matches the last card's id
				// opens in the Other_User detail mode.
				if (drawPattern == DeckDrawPattern.Single && obj.GetData.usr_user_card_id == mDeck.card[mDeck.card.Length - 1].usr_user_card_id)
				{
					args["eDrawPattern"] = MenuGuardianDetail.eDrawPattern.Other_User;
				}

				args["eGuardianDetailPattern"] = eGuardianDetailPattern.Now;

				// The quest name and card count are hidden while the detail menu is open.
				SingletonMonoBehaviour<MenuUIRoot>.Instance.LoadMenu("MenuGuardianDetail", args);
				SingletonMonoBehaviour<MenuUIRoot>.Instance.global.questNameObj.SetActive(false);
				SingletonMonoBehaviour<MenuUIRoot>.Instance.global.DrawCardCount(false);
			});

			if (card != null)
			{
				// A non-zero mst_jewel_id marks a card with an equipped jewel; SetJewelIcon later
				// assigns the icon itself.
				cardList[n].SetJewelEquipIcon(card.mst_jewel_id != 0);
			}

			// Every main card gets a 104 by 131 sprite, whatever the pattern.
			cardList[n].setSpriteSize = new Vector2(104.0f, 131.0f);

			if (n == (mDeck.card.Length - 1) && drawPattern == DeckDrawPattern.Single)
			{
				// The support card in Single does not show the key sprite.
				cardList[n].keySpriteEnable(false);
			}

			if (drawPattern != DeckDrawPattern.Multi)
			{
				// Moves the status label for every pattern except Multi.
				cardList[n].statusLabelPos = new Vector3(-15.0f, -50.0f, 0.0f);
			}
		}

		// サブガーディアン
		if (drawPattern == DeckDrawPattern.Sub)
		{
			// In the Sub view both leader-skill names are hidden.
			lSkill.gameObject.SetActive(false);
			lSkillSuppoters.gameObject.SetActive(false); // デッキ編成以外非表示

			// テクスチャ切り替え
			atlasMgr.CreateCardAtlas("SubCardAtlas");

			// With no sub list for the selected slot nothing is built, and the coroutine ends at
			// the yield break below.
			if (mDeck.sub[idx] != null)
			{
				for (int n = 0; n < mDeck.sub[idx].Length; n++)
				{
					// The list was emptied above, so each pass instantiates a new object named
					// SubCard_n.
					isCreatedSub = n < subCardList.Count;

					GameObject subObj = null;

					if (isCreatedSub)
					{
						subObj = subCardList[n].gameObject;
					}
					else
					{
						subObj = Instantiate(cardDataPrefab) as GameObject;
						subObj.name = "SubCard_" + n;
					}

					MenuCardData subCard = null;
					if (subObj != null)
					{
						subCard = subObj.GetComponent<MenuCardData>();
					}

					// テクスチャ切り替えが終わったらここが動く・・・
					subCard.Init(mDeck.sub[idx][n], eSortType.Atk,null,(obj) =>
					{
						isDetailCall = true;
						Hashtable args = new Hashtable();
						args["Data_card"] = obj.GetData;
						args["eGuardianDetailPattern"] = eGuardianDetailPattern.Now;
						SingletonMonoBehaviour<MenuUIRoot>.Instance.LoadMenu("MenuGuardianDetail", args);
						SingletonMonoBehaviour<MenuUIRoot>.Instance.global.questNameObj.SetActive(false);
						SingletonMonoBehaviour<MenuUIRoot>.Instance.global.DrawCardCount(false);
					});

					subCard.transform.localPosition = new Vector3(0f, 0f, 0f);
					// Attached under tsSubCardParent and then spaced 110 apart from -200: sub 0 at
					// -200, sub 4 at 240.
					Util.Attach(this.tsSubCardParent, subCard.transform);
					if (subObj != null)
					{
						subCard.transform.localPosition = new Vector3(-200 + (n * 110), 0f, 0f);
					}

					subCard.isDragScrollViewEnable = false; // 横幅1000のパネルに乗せると端っこのスクロールバーが不可視領域にいく

					if (isCreatedSub)
					{
						subCardList[n] = subCard;
					}
					else
					{
						subCardList.Add(subCard);

					}
				}

				// テクスチャ切り替えが終わると、リソースがリロードされるのでテクスチャ切り替えがおわったらリロード

				// 名前設定
				List<string> resources = new List<string>();
				// 元に戻す
				atlasMgr.CreateCardAtlas("CardAtlas");

				resources.Clear();
				string name = string.Empty;

				foreach (MenuCardData card in subCardList)
				{
					if (card == null)
					{
						continue;
					}

					// Collects each texture name once; two subs using the same texture add one
					// entry.
					name = GuardiansUtil.GetTexCardName(card.GetData);

					if (resources.Contains(name))
					{
						continue;
					}

					resources.Add(name);
					name = string.Empty;
				}

				// Sub cards are initialised again only after this yields back, using
				// atlasMgr.cardAtlas rather than the cardAtlas passed to Initialize.
				yield return StartCoroutine(atlasMgr.AddTexCardAtlas(resources));// <-waitが効かない

				// Shows the number label for each sub slot, so subNumber needs at least as many
				// entries as the sub list.
				for (int n = 0; n < mDeck.sub[idx].Length; n++)
				{
					subNumber[n].gameObject.SetActive(true);

					Data_card card = mDeck.sub[idx][n];
					string fileName = funcGetFileName(card);
					// Sub cards sort by rarity here. This tap handler opens the detail menu
					// without raising isDetailCall.
					subCardList[n].Init(card, eSortType.Rarity, atlasMgr.cardAtlas.GetAtlas(fileName), fileName
						, null, (obj) =>
						{
							Hashtable args = new Hashtable();
							args["Data_card"] = obj.GetData;
							args["eGuardianDetailPattern"] = eGuardianDetailPattern.Now;
							SingletonMonoBehaviour<MenuUIRoot>.Instance.LoadMenu("MenuGuardianDetail", args);
							SingletonMonoBehaviour<MenuUIRoot>.Instance.global.questNameObj.SetActive(false);
							SingletonMonoBehaviour<MenuUIRoot>.Instance.global.DrawCardCount(false);
						});

					if(card != null)
					{
						subCardList[n].SetJewelEquipIcon(card.mst_jewel_id != 0);
					}

					subCardList[n].setSpriteSize = new Vector2(104.0f, 131.0f);
				}

				// Called once every sub card object exists.
				deckSelect.ColliderSet();
			}
			else
			{
				// Ending here also skips the jewel icons, the leader skill text and the
				// pattern-specific toggles below.
				yield break;
			}
		}

		// ジュエルアイコン設定
		SetJewelIcon();

		// The leader skill always comes from the first main card.
		funcSetLeaderSkill(mDeck.card[0], lSkill, lSKillDescription);


		switch (drawPattern)
		{
			// Organization shows the main stats only and hides the friend leader skill and the sub
			// view.
			case DeckDrawPattern.Organization:
			{
				lSkillSuppoters.gameObject.SetActive(false); // デッキ編成以外非表示
				this.SetParamActive = true;
				this.SetSubParamActive = false;
				subText.gameObject.SetActive(false);
			}
			break;

			case DeckDrawPattern.Single:
			{
				// カード説明キャプション(サポートとか)
				extraLabel.text = UtilText.GetText("Quest_Start_Support_Title", "サポート");

				// Single shows the friend leader skill taken from the last (support) card.
				lSkillSuppoters.gameObject.SetActive(true); // デッキ編成以外非表示
				funcSetLeaderSkill(mDeck.card[mDeck.card.Length - 1], lSkillSuppoters, lSkillSuppotersDescription);

				//カードを色付きに戻してます
				cardList[cardList.Count-1].CardColor = Color.white;
				// Turns the main parameter group on and, below, the sub parameter group off.
				this.SetParamActive = true;
				// ステータス表示時Sにする
				atkExtraTitle.text = UtilText.GetText("Guardian_Detail_Skill_Title", "S");
				deckTitle.gameObject.SetActive(false);
				subText.gameObject.SetActive(false);
				this.SetSubParamActive = false;
			}
			break;
			
			// Multi changes only the deck title and leaves the other groups as they were.
			case DeckDrawPattern.Multi:
			{
				deckTitle.gameObject.SetActive(false);
			}
			break;

			// Sub swaps the main parameter group for the sub group and shows the sub explanation
			// text.
			case DeckDrawPattern.Sub:
			{
				this.SetParamActive = false;
				this.SetSubParamActive = true;
				subText.gameObject.SetActive(true);
			}
			break;
		}
	}

	/// <summary>
	/// パラメータ（サブランク）初期化メソッド
	/// </summary>
	private void InitSubParam()
	{
		// 表示箇所をアンドゥしてハイフンに。
		for (sbyte i = 0;i < 5;i++) {
			// Always fills five slots, so each per-sub array must have at least five labels.
			hpEachSubParamArray[i].text = UtilText.GetText("Common_Line","---");
			atkEachSubParamArray[i].text = UtilText.GetText("Common_Line","---");
			defEachSubParamArray[i].text = UtilText.GetText("Common_Line","---");
		}
	}

	/// <summary>
	/// サブ番号設定メソッド
	/// </summary>
	/// <param name="_cards">_cards.</param>
	private void SetSubIndex(Data_card[] _cards)
	{
		//視認性向上のためset.インデックスを挿入
		uint idx = MenuGuardianSubConfirmation.btnNum;
		// Returns when there are no Sub labels or the selected slot has no sub list.
		if (subButtonLabel == null || subButtonLabel.Length == 0 || mDeck.sub[idx] == null) {
			return;
		}

		// カードが存在しなければnull
		for (sbyte i = 0;i < _cards.Length; i++) {

			// The loop only runs over slots that sub has, and the label text is built from
			// mDeck.sub[i] for each main card, so a null entry there counts as no subs.
			if (i >= mDeck.sub.Length) {
				continue;
			}

			// A missing main card hides its Sub button; otherwise the label counts that card's
			// subs: three subs gives "Sub3/5", and a null list gives "Sub0/5".
			if (_cards [i] == null) {
				subButton[i].gameObject.SetActive (false);
			} else {
				subButton[i].gameObject.SetActive (true);
				subButtonLabel[i].text = "Sub"+ (mDeck.sub[i] == null ? 0 : mDeck.sub[i].Length) + "/5";
			}
		}
	}

	/// <summary>
	/// ウェポンパラメータセットメソッド
	/// </summary>
	/// <param name="_cards">_cards.</param>
	private void SetWeaponParam(Data_card[] _cards)
	{
		// The weapon row is skipped when no labels are assigned; otherwise weaponParamArray needs
		// one label per main card.
		if (weaponParamArray == null || weaponParamArray.Length == 0) {
			return;
		}
		
		// 武器名を取得して表示
		for (sbyte i = 0; i < _cards.Length; i++)
		{
			// 各カードのパラメータが空かどうかで判定して表示
			if (_cards[i] == null)
			{
				weaponParamArray[i].text = UtilText.GetText("Common_Line","---");
			} else 
			{
				// weapon_cd from the card's master data is cast to eWeaponCd and turned into a
				// display name by GetWeponName.
				weaponParamArray[i].text = GetWeponName((Configuration.eWeaponCd)_cards[i].mst.weapon_cd);
			}
		}
	}

	/// <summary>
	/// サブパラメータセットメソッド
	/// </summary>
	private void SetSumSubHpParam()
	{

		// Writes the summed HP of the selected slot's subs, e.g. "+600".
		int idx = (int)MenuGuardianSubConfirmation.btnNum;
		// サブ番号のHP表示
		SetSumHpSubConfText = "+" + mDeck.GetSubHp(idx).ToString();

	}

	/// <summary>
	/// アタックパラメータセットメソッド
	/// </summary>
	/// <param name="_cards">_cards.</param>
	private void SetAttackParam(Data_card[] _cards)
	{
		// Shows each main card's atk, or the dash text for an empty slot.
		if (atkParamArray == null || atkParamArray.Length == 0) {
			return;
		}
		
		// 重複文言を減らすためにきれいにする
		for (sbyte i = 0; i < _cards.Length; i++)
		{
			if (_cards[i] == null)
			{
				atkParamArray[i].text = UtilText.GetText("Common_Line","---");
			} else 
			{
				atkParamArray[i].text = _cards[i].atk.ToString();
			}
		}
	}

	/// <summary>
	/// サブアタックパラメータセットメソッド
	/// </summary>
	/// <param name="_cards">_cards.</param>
	private void SetSubAttackParam(Data_card[] _cards)
	{
		//視認性向上のためset.インデックスを挿入
		int idx = (int)MenuGuardianSubConfirmation.btnNum;
		if (atkSubParamArray == null || atkSubParamArray.Length == 0) {
			return;
		}

		// Outside Sub, each main card gets its own sub-attack total; in Sub, only the selected
		// slot's total is shown in the confirmation label.
		if (drawPattern != DeckDrawPattern.Sub) {
			for (sbyte i = 0; i < _cards.Length; i++)
			{
				if (_cards[i] == null)
				{
					atkSubParamArray[i].text = UtilText.GetText("Common_Line","---");
				} else 
				{
					// GetSubAtk is given the main card's index, so row i shows the subs attached
					// to card i.
					atkSubParamArray[i].text = "+" + mDeck.GetSubAtk(i).ToString();//カードのインデックス毎のサブランクを足す
				}
			}
		} else {
			// サブ番号のAtk表示
			SetSumAtkSubConfText = "+" + mDeck.GetSubAtk (idx).ToString ();
		}
	}

	/// <summary>
	/// 各サブ攻撃力表示
	/// </summary>
	/// <param name="_cards">_cards.</param>
	private void SetEachSubAttackParam(Data_card[] _cards)
	{
		// Each sub adds a tenth of its base value, truncated: defaultAtk 1234 gives 123.4 and
		// shows "+123".
		uint value = 0;
		
		uint idx = MenuGuardianSubConfirmation.btnNum;//視認性向上のためset.インデックスを挿入
		if (atkEachSubParamArray == null || atkEachSubParamArray.Length == 0 || mDeck.sub[idx] == null) {
			return;
		}
		for (sbyte i = 0; i < mDeck.sub[idx].Length; i++)
		{
			// 生成された各カードのパラメータが空かどうかで判定して表示
			if (mDeck.sub[idx][i] == null)
			{
				atkEachSubParamArray[i].text = UtilText.GetText("Common_Line","---");
			} else 
			{
				// The float product is cast to uint, dropping any fraction; a base of 9 gives
				// "+0".
				value = (uint)(mDeck.sub[idx][i].defaultAtk * 0.1f);//サブランクの補正値を実装
				atkEachSubParamArray[i].text = "+" + value.ToString();
			}
		}
	}

	/// <summary>
	/// ディフェンスパラメータセットメソッド
	/// </summary>
	/// <param name="_cards">_cards.</param>
	private void SetDefenceParam(Data_card[] _cards)
	{
		// Defence rows are written only outside the Sub pattern; in Sub they keep whatever they
		// held.
		if (defParamArray == null || defParamArray.Length == 0) {
			return;
		}
		
		// 重複文言を減らすためにきれいにする
		if (drawPattern != DeckDrawPattern.Sub)
		{
			// Shows each main card's def, or the dash text for an empty slot.
			for (sbyte i = 0; i < _cards.Length; i++)
			{
				if (_cards[i] == null)
				{
					defParamArray[i].text = UtilText.GetText("Common_Line","---");
				} else 
				{
					defParamArray[i].text = _cards[i].def.ToString();
				}
			}
		}

	}

	/// <summary>
	/// サブディフェンスパラメータセットメソッド
	/// </summary>
	/// <param name="_cards">_cards.</param>
	private void SetSubDefenceParam(Data_card[] _cards)
	{
		int idx = (int)MenuGuardianSubConfirmation.btnNum;
		if (defSubParamArray == null || defSubParamArray.Length == 0) {
			return;
		}

		// Same split as the attack version: per-card totals outside Sub, one total for the
		// selected slot in Sub.
		if (drawPattern != DeckDrawPattern.Sub) {
			for (sbyte i = 0; i < _cards.Length; i++)
			{
				if (_cards[i] == null)
				{
					defSubParamArray[i].text = UtilText.GetText("Common_Line","---");
				} else 
				{
					// サブカード全ての防御力分加算して表示
					defSubParamArray[i].text = "+" + mDeck.GetSubDef(i).ToString();
				}
			}
		} else {
			// サブ番号のDef表示
			SetSumDefSubConfText = "+" + mDeck.GetSubDef (idx).ToString ();
		}
	}

	/// <summary>
	/// 各サブ防御力
	/// </summary>
	/// <param name="_cards">_cards.</param>
	private void SetEachSubDefenceParam(Data_card[] _cards)
	{
		// 変数受け皿を0で初期化。
		uint value = 0;
		// Same rule as attack: defaultDef 850 gives 85.0, shown as "+85".
		uint idx = MenuGuardianSubConfirmation.btnNum;//視認性向上のためset.インデックスを挿入

		if (defEachSubParamArray == null || defEachSubParamArray.Length == 0 || mDeck.sub[idx] == null) {
			return;
		}
		for (sbyte i = 0; i < mDeck.sub[idx].Length; i++)
		{
			// 生成された各カードのパラメータが空かどうかで判定して表示
			if (mDeck.sub[idx][i] == null)
			{
				defEachSubParamArray[i].text = UtilText.GetText("Common_Line","---");
			} else 
			{
				value = (uint)(mDeck.sub[idx][i].defaultDef * 0.1f);//サブランクの補正値を実装
				defEachSubParamArray[i].text = "+" + value.ToString();
			}
		}
	}

	/// <summary>
	/// 各サブHP
	/// </summary>
	/// <param name="_cards">_cards.</param>
	private void SetEachSubHpParam(Data_card[] _cards)
	{
		// 変数受け皿を0で初期化。
		uint value = 0;
		// Same rule for HP: defaultHp 2005 gives 200.5, shown as "+200".
		uint idx = MenuGuardianSubConfirmation.btnNum;//視認性向上のためset.インデックを挿入

		if (hpEachSubParamArray == null || hpEachSubParamArray.Length == 0 || mDeck.sub[idx] == null) {
			return;
		}
		for (sbyte i = 0; i < mDeck.sub[idx].Length; i++)
		{
			// 生成された各カードのパラメータが空かどうかで判定して表示
			if (mDeck.sub[idx][i] == null)
			{
				hpEachSubParamArray[i].text = UtilText.GetText("Common_Line","---");
			} else 
			{
				value = (uint)(mDeck.sub[idx][i].defaultHp * 0.1f);//サブランクの補正値を実装
				hpEachSubParamArray[i].text = "+" + value.ToString();
			}
		}
	}
		
	/// <summary>
	/// 選択中のサブボタン表示更新メソッド
	/// </summary>
	public void CheckSubButton()
	{
		// Clears every main-text gradient, Sub-label colour and Sub-button sprite, then highlights
		// only index btn; btn must be below the length of all three arrays.
		uint btn = MenuGuardianSubConfirmation.btnNum;
		

		// サブガーディアンボタンAからE
		MenuGuardianSubConfirmation.btnNum = btn;
		// サブボタンにカーソルを合わせたらデフォルトの白に戻す
		// テクスチャ・テキストメッシュなど均一に処理できないので命令型です
		foreach (UILabel maintext in mainText)
		{
			// メインのAからO文字の色を白へ
			maintext.applyGradient = false;
		}

		foreach (UILabel label in subButtonLabel)
		{
			// サブボタンの文字色を黒へ
			label.color = new Color (0.0f,0.0f,0.0f);
		}

		foreach (GameObject button in subButton)
		{
			// サブボタンのNormalスプライト変更（白へ）
			button.GetComponent<UIButton>().normalSprite = "btn_word_03";
		}

		//ポイントされている文字を視認しやすくするとこ
		mainText[btn].applyGradient = true;
		// サブボタンのラベル変更（黒から白へ）
		subButtonLabel[btn].color = new Color(1.0f,1.0f,1.0f);
		// サブボタンの画像サーチ（白から黒へ）
		subButton[btn].GetComponent<UIButton>().normalSprite = "btn_word_04";
	}

	/// <summary>
	/// ジュエルアイコン設定
	/// </summary>
	void SetJewelIcon()
	{
		// Cards without data or with jewel id 0 get no jewel icon; the others get the icon for
		// their jewel from jewelAtlas.
		foreach(MenuCardData card in cardList)
		{
			if(card.GetData == null)
			{
			}
			else
			{
				if(card.GetData.mst_jewel_id == 0)
				{
					continue;
				}
				card.SetJewelAtlas(jewelAtlas , card.GetData.mst_jewel_id);
			}
		}
	}

	/// <summary>
	/// リサイズメソッド
	/// </summary>
	/// <param name="_pattern"></param>
	private void Resize(DeckDrawPattern _pattern)
	{
		// Only Single changes anything; all other patterns keep the prefab layout.
		Dictionary<string, Transform> target = new Dictionary<string, Transform>();
		switch (_pattern)
		{
		case DeckDrawPattern.Organization: break;
		case DeckDrawPattern.Single:
			// Shrinks this item's own sprite to 640 by 72 before anchoring the background to it.
			GetComponent<UISprite>().SetDimensions(640, 72);
			target.Add("Bottom", this.transform);
			target.Add("Top", this.transform);
			// Only Bottom and Top are anchored, so the background's left and right anchors are
			// cleared. With relative 0 for both, both edges are measured from this item's bottom
			// edge: the top sits on it and the bottom 270 units below.
			this.SetAnchors(DeckBG, target, new Vector4(0.0f, 1.0f, 0.0f, 0.0f), new Vector4(0.0f, 0.0f, -270.0f, 0.0f));
			paramBG.SetDimensions(630, 177);
			// Places the parameter background 336 units below the item's centre.
			paramBG.transform.localPosition = new Vector3(0.0f, -(108.0f + 228.0f), 0.0f);
			line.transform.localPosition = new Vector3(0.0f, -(18.0f + 26.0f), 0.0f);
			totalHpGroup.transform.localPosition = new Vector3(-153.0f, -24.0f, 0.0f);
			costGroup.transform.localPosition = new Vector3(153.0f, -24.0f, 0.0f);
			atkLeaderGroup.transform.localPosition = new Vector3(-213.0f, 65.0f, 0.0f);
			atk1Group.transform.localPosition = new Vector3(-213.0f, 25.0f, 0.0f);
			atk2Group.transform.localPosition = new Vector3(-213.0f, -15.0f, 0.0f);
			atk3Group.transform.localPosition = new Vector3(90.0f, 25.0f, 0.0f);
			atkExtraGroup.transform.localPosition = new Vector3(-213.0f, -15.0f, 0.0f);
			break;

		default: break;
		}
	}

	/// <summary>
	/// アンカー制御
	/// </summary>
	/// <param name="_widget"></param>
	/// <param name="_target"></param>
	/// <param name="_relative"></param>
	/// <param name="_absolute"></param>
	private void SetAnchors(UIWidget _widget, Transform _target, Vector4 _relative, Vector4 _absolute)
	{
		// Anchors all four edges to the same transform.
		Dictionary<string, Transform> target = new Dictionary<string, Transform>();
		target.Add("Left", _target); target.Add("Right", _target); target.Add("Bottom", _target); target.Add("Top", _target);
		this.SetAnchors(_widget, target, _relative, _absolute);
	}

	/// <summary>
	/// アンカー制御2
	/// </summary>
	/// <param name="_widget"></param>
	/// <param name="_target"></param>
	/// <param name="_relative"></param>
	/// <param name="_absolute"></param>
	private void SetAnchors(UIWidget _widget, Dictionary<string, Transform> _target, Vector4 _relative, Vector4 _absolute)
	{
		// An edge without a key has its anchor target set to null, so that edge is no longer
		// anchored.
		if (_target.ContainsKey("Left"))
		{
			_widget.leftAnchor.target = _target["Left"];
			_widget.leftAnchor.relative = this.CheckRelative(_relative.x);
			_widget.leftAnchor.absolute = (int)_absolute.x;
		}
		else _widget.leftAnchor.target = null;

		if (_target.ContainsKey("Right"))
		{
			_widget.rightAnchor.target = _target["Right"];
			_widget.rightAnchor.relative = this.CheckRelative(_relative.y);
			_widget.rightAnchor.absolute = (int)_absolute.y;
		}
		else _widget.rightAnchor.target = null;

		if (_target.ContainsKey("Bottom"))
		{
			_widget.bottomAnchor.target = _target["Bottom"];
			_widget.bottomAnchor.relative = this.CheckRelative(_relative.z);
			_widget.bottomAnchor.absolute = (int)_absolute.z;
		}
		else _widget.bottomAnchor.target = null;

		if (_target.ContainsKey("Top"))
		{
			_widget.topAnchor.target = _target["Top"];
			_widget.topAnchor.relative  = this.CheckRelative(_relative.w);
			_widget.topAnchor.absolute = (int)_absolute.w;
		}
		else _widget.topAnchor.target = null;

		// ResetAnchors makes the widget take up the new targets before UpdateAnchors applies the
		// positions.
		_widget.ResetAnchors();
		_widget.UpdateAnchors();
	}

	/// <summary>
	/// アンカー内の相対参照制御
	/// </summary>
	/// <param name="_value"></param>
	/// <returns></returns>
	private float CheckRelative(float _value) { return this.CheckRelative(_value, 0.0f, 1.0f); }
	private float CheckRelative(float _value, float _min, float _max)
	{
		// Clamps to the range from _min to _max: with the default 0 to 1, 1.5 becomes 1 and -0.2
		// becomes 0.
		return _value < _min ? _min : _value > _max ? _max : _value;
	}

	/// <summary>
	/// 武器名取得メソッド
	/// </summary>
	/// <param name="weponCd">ウェポンcd</param>
	/// <returns>武器名</returns>
	private string GetWeponName(Configuration.eWeaponCd weponCd)
	{
		// Turns a weapon code into its display name; None gives an empty string.
		switch(weponCd)
		{
			// 武器未使用
			case Configuration.eWeaponCd.None: return string.Empty;

			// 大剣
			case Configuration.eWeaponCd.Sword: return "大剣";

			// 斧
			case Configuration.eWeaponCd.Axe: return "斧";

			// 槍
			case Configuration.eWeaponCd.Spear: return "槍";

			// 長剣
			case Configuration.eWeaponCd.Longsword: return "長剣";

			// 弓矢
			case Configuration.eWeaponCd.Bow: return "弓";

			// 盾
			case Configuration.eWeaponCd.Shield:
			// Both shield codes show the same name.
			case Configuration.eWeaponCd.AttackShield: return "盾";

			// 杖
			case Configuration.eWeaponCd.Cane:
			case Configuration.eWeaponCd.Enhance:
			case Configuration.eWeaponCd.Jamming:
			// The cane and the enhance, jamming and heal codes all show "杖".
			case Configuration.eWeaponCd.heal: return "杖";


		}

		// Any code not listed in the switch also gives an empty string.
		return string.Empty;
	}
}
