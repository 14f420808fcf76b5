/*
 * Builds a scrolling result window for obtained cards, items or materials, covers each entry with
 * a back-face sprite and then reveals the entries one by one with particles. InitResultOpen sizes
 * and places the window, then starts InitList, which loads the back atlas, creates the list items
 * and their covers, and sets waitFlag. StartOpenEffect waits for that flag and runs StartOpen for
 * each index. A new card of rarity 4 or higher pauses the run in NewEffectStart, which resumes
 * from the next index when its production closes. A tap reveals everything through OnTipScreen,
 * and the completion callback is run once and then cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class MenuResultOpen : MonoBehaviour 
{
	[SerializeField]
	private MenuList menulist;

	[SerializeField]
	private UISprite window;

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private Transform listTop;

	[SerializeField]
	private Transform listBottom;

	[SerializeField]
	[Header("---フェードに使用する所要時間(In, Out共通)")]
	private float fadeTime = 1.0f;
	[SerializeField]
	private GameObject[] particles;

	[SerializeField]
	private UIScrollView scroll;

	[SerializeField]
	private UITable table;

	/// <summary>
	/// UIListのUITableコンポーネントを返す
	/// </summary>
	public UITable Table { get { return table; } }

	[SerializeField]
	private GameObject lockObj;

	/// <summary>
	/// True from the start of the reveal sequence until the sequence or a tap-reveal finishes; taps
	/// are ignored while it is false.
	/// </summary>
	private bool is_effect = false;
	public bool is_Effect
	{
		get { return is_effect; }
	}

	/// <summary>
	/// particleのTYPE
	/// </summary>
	public enum eParticleType
	{
		White = 0,	// 白、1年星相当
		Card_Rarity_12 = 1, // 1、2年星
		Card_Rarity_34 = 2, // 3、4年星
		Card_Rarity_56 = 3, // 5、6年星
	}

	/// <summary>
	/// 開封演出のタイプ
	/// </summary>
	public enum eResultType
	{
		// 通常ガチャ
		NormalGacha,
		// 11連(10+1)ガチャ
		ElevenContinuityGacha,
		/// <summary>
		/// The aliases reuse the values 0 and 1, so QuestGet is 2 and Max is 3.
		/// </summary>
		SUMMON_NORMAL = NormalGacha, SUMMON_PREMIUM = ElevenContinuityGacha,
		// クエストによるカードの獲得
		QuestGet,
		Max,
	}

	private AtlasManager atlasMgr { get { return SingletonMonoBehaviour<AtlasManager>.Instance; } }

	/// <summary>
	/// Back-face atlas chosen in CreateAtlas from the first entry only, so every cover in one
	/// result uses the same atlas.
	/// </summary>
	private UIAtlas backAtlas;
	/// <summary>
	/// backObjList, particleList and itemChildList are filled in the same per-item callback, so one
	/// index refers to the same entry in all three.
	/// </summary>
	private List<GameObject> backObjList;
	private List<ParticleSystem[]> particleList;

	private List<List<GameObject>> itemChildList;

	private MenuBehaviour menu;

	/// <summary>
	/// Key of the card texture loaded by NewEffectStart; zero means nothing is loaded, and
	/// OnDestroy unloads it when it is set.
	/// </summary>
	private ulong texKey = 0;

	private void OnDestroy()
	{
		if (texKey != 0)
		{
			ResourcesLoad.Unload(texKey);
			texKey = 0;
		}
	}

	private void Update()
	{
		// Taps are ignored while a new-card production is showing or while no reveal is running;
		// otherwise tapFlag stops StartOpenMana's loop and OnTipScreen reveals the rest.
		if (Input.GetMouseButtonDown(0))
		{
			if(m_newProductFlag || is_effect == false)
			{
				return;
			}
			tapFlag = true;
			StartCoroutine(OnTipScreen());
		}
	}

	bool waitFlag = false;

	private List<DataBase> list;
	private Action call;

	/// <summary>
	/// Count of rows that lie beyond the window height; StartOpen scrolls the table one row per
	/// step while it is above zero.
	/// </summary>
	private int nonActiveLine = 0;

	private int itemColum = 0;
	private int itemSize = 0;
	private int maxLine = 0;

	private List<DataBase> mDataList;
	private List<MenuListItem> mItemList;

	private bool tapFlag = false;

	private bool m_newProductFlag = false;

	private eResultType m_type = eResultType.NormalGacha;
	
	// 結果オープン
	public void InitResultOpen<T, L>(MenuBehaviour menubehavior, Transform Top, Transform Bottom, string title, T itemObj, List<L> itemList, eResultType type, Action<MenuListItem, int, DataBase> initItem, Action callBack = null, bool autStart = true, bool is_center = false) where T : MenuListItem where L : DataBase
	{
		lockObj.SetActive(true);

		m_type = type;

		window.transform.localPosition = Top.localPosition;
		titleLabel.text = title;
		menu = menubehavior;
		call = callBack;

		// DataBaseのリストに保存
		mDataList = new List<DataBase>();
		foreach(L p in itemList)
		{
			mDataList.Add(p);
		}

		// 横に並ぶ数
		itemColum = itemObj.column;
		// UIの高さ+Globalで指定した空白の長さ
		if(itemObj as MenuCardData != null)
		{
			// Card items use boundsHeight plus top and bottom padding plus 5, e.g. boundsHeight
			// 140 and padding.y 5 give 140 + 10 + 5 = 155.
			itemSize = (int)itemObj.boundsHeight + (int)(itemObj.padding.y * 2) + 5;
		}
		else
		{
			itemSize = (int)itemObj.height + (int)(itemObj.padding.y * 2);
		}
		// 必要な縦の桁数
		maxLine = (mDataList.Count - 1) / itemColum + 1;

		// 描画すべき全体の大きさ
		int topposY = (int)System.Math.Abs(listTop.localPosition.y);
		int list_height = itemSize * maxLine;
		int allposY = list_height + topposY;

		// 窓の大きさを描画に必要な大きさに調整
		// 遺伝データの場合は、枠外の描画で時間が掛かるので窓の大きさに合わせる
		if(Bottom != null)
		{
			// Length taken from Bottom's x and the y gap between Bottom and Top; when the list is
			// taller than this, the window is capped and the rows that do not fit are counted.
			int pos_len = (int)System.Math.Sqrt(System.Math.Pow(Bottom.localPosition.x, 2) + System.Math.Pow(Bottom.localPosition.y - Top.localPosition.y, 2));
			if(allposY > pos_len)
			{
				window.height = pos_len;
				// E.g. pos_len 600, itemSize 150 and maxLine 5 give 5 - 600 / 150 = 1 hidden row.
				nonActiveLine = maxLine - pos_len / itemSize;
			}
			else
			{
				window.height = allposY;
			}
		}
		else
		{
			window.height = allposY;
		}
		// With listTop at y -40 and a window height of 600 this gives -40 + 40 - 600 = -600;
		// listBottom goes there, so the scroll range matches the window and not the full list.
		int assstPos = (int)listTop.localPosition.y + topposY - window.height;
		// アイテムの終わりまで行かなくてもスクロール出来るようにList本体の大きさを調節
		listBottom.localPosition = new Vector3 (0f, assstPos, 0f);

		// The 20-unit margin is added only after listBottom is placed, so it does not change the
		// scroll range.
		window.height += 20;

		if(is_center)
		{
			// 結果開封の場合中央にする
			Vector3 pos = window.transform.localPosition;
			// Moves the window down by half of the gap between its lower edge and Bottom. With y
			// 300, height 400 and Bottom -300 the window moves to 200, which leaves 100 above and
			// 100 below.
			float AssstPosY = Bottom.localPosition.y - (pos.y - window.height);
			pos.y = pos.y + AssstPosY /2;
			window.transform.localPosition = pos;
		}
		
		// 初期化処理
		StartCoroutine(InitList<T>(mDataList, itemObj, initItem, autStart));
	}

	/// <summary>
	/// Runs as a coroutine, so the menulist items exist only after the atlas load has finished.
	/// </summary>
	private IEnumerator InitList<T>(List<DataBase> itemList, T itemObj, Action<MenuListItem, int, DataBase> initItem, bool autStart) where T : MenuListItem
	{
		backObjList = new List<GameObject>();
		particleList = new List<ParticleSystem[]>();
		itemChildList = new List<List<GameObject>>();
		// 別のインターフェースにすると取れなくなるので、ここで取得
		mItemList = new List<MenuListItem>();

		// The atlas type is picked from the first entry alone, and it has to be loaded before the
		// covers below set their atlas.
		yield return StartCoroutine(CreateAtlas(itemList[0]));

		menulist.Initialize(menu, listTop, listBottom,
				    itemObj, (itemList == null ? 0 : itemList.Count),
				    (item, cnt) => {
			
				mItemList.Add(item as MenuListItem);

			string cnt_str = cnt.ToString("000");
			// 11連の11個目は余白用ダミー(010、011)の後ろに並べる為
			if (cnt == 10 && m_type == eResultType.ElevenContinuityGacha)
			{
				cnt_str = "012";
			}

			item.gameObject.name = "item_" + cnt_str;

			DataBase _item = itemList [cnt];

			initItem.Invoke (item as MenuListItem, cnt, _item);

			List<GameObject> ChildList = new List<GameObject>();
			// The children are collected before the cover and the particle object are attached, so
			// those two are not hidden at the later deactivation step. GetComponentsInChildren
			// without includeInactive skips children that are already inactive, so those children
			// are never re-enabled either.
			Transform[] childs = item.gameObject.transform.GetComponentsInChildren<Transform>();
			foreach (var obj in childs) 
			{
				if (obj.gameObject == item.gameObject) 
				{
					// 親の場合は保存しない
					continue;
				}
				ChildList.Add (obj.gameObject);
			}
			// 最後に保存
			itemChildList.Add (ChildList);

			// 回転演出用に保存し、裏のダミーを作成する
			GameObject dummy = new GameObject ("dummy");

			// レイヤーを同じにしてTransformを上げる
			dummy.layer = menulist.gameObject.layer;
			Util.Attach(item.transform, dummy.transform);
			// スプライトでダミーを作る
			var dummySprite = dummy.AddComponent<UISprite> ();
			dummySprite.atlas = backAtlas;
			dummySprite.spriteName = getBackName(itemList[cnt]);
			// Drawn at depth 100 so the cover sits over the item's own widgets until StartOpen
			// hides it.
			dummySprite.depth = 100;
			dummySprite.type = UIBasicSprite.Type.Sliced;
			dummySprite.height = (int)itemObj.height;
			dummySprite.width = (int)itemObj.width;
			// エフェクトを生成する
			GameObject particleObj = GameObject.Instantiate (particles [GetParticleType(_item)]) as GameObject;
			particleObj.SetActive (true);

			// エフェクトを変更
			Util.Attach (item.transform, particleObj.transform);

			backObjList.Add(dummy);
			particleList.Add (particleObj.GetComponentsInChildren<ParticleSystem> ());
		}, null, null, true);

		// Two blank sprites named item_010 and item_011 fill the grid gap, and the eleventh result
		// is renamed item_012 to follow them; Reposition then lays out the table again.
		if (m_type == eResultType.ElevenContinuityGacha && itemList.Count >= 11)
		{
			// 11連12~13がもらえる為余白演出表示用
			for (int i=0; i<2; ++i) {

				GameObject dummy = new GameObject ("item_" + (10 + i).ToString ("000"));

				// レイヤーを同じにしてTransformを上げる
				dummy.layer = menulist.gameObject.layer;
				Util.Attach (table.gameObject.transform, dummy.transform);
				// スプライトでダミーを作る
				var dummySprite = dummy.AddComponent<UISprite> ();
				dummySprite.depth = 100;
				dummySprite.height = (int)itemObj.height;
				dummySprite.width = (int)itemObj.width;
			}
			table.Reposition ();
		}

		list = new List<DataBase> ();
		for (int i=0; i < itemList.Count; i++) 
		{
			list.Add (itemList [i]);
		}

		// アイテムはすでに見えているので、裏に備わっているコンポーネントは非アクティブにする
		foreach (var objlist in itemChildList) 
		{
			foreach (var obj in objlist) 
			{
				obj.SetActive (false);
			}
		}

		// Releases StartOpenMana, which may already be waiting on this flag if StartOpenEffect was
		// called early.
		waitFlag = true;

		if (autStart) {
			StartOpenEffect ();
		}
	}
	
	// 開封演出を開始する
	public void StartOpenEffect(int itemNum = 0)
	{
		StartCoroutine(StartOpenMana(itemNum));
	}

	private IEnumerator StartOpenMana(int itemNum)
	{
		while (!waitFlag) 
		{
			yield return null;
		}

		// エフェクトの開始でフラグを立てる
		is_effect = true;

		yield return new WaitForSeconds (0.5f);

		int cnt = itemNum;

		// The loop exits on a tap, because OnTipScreen then finishes the reveal. It also exits
		// when a new-card production starts, because that production's callback calls
		// StartOpenEffect(nowNum + 1). In both cases the end-of-run code below is skipped here.
		while(cnt < backObjList.Count)
		{
			if(tapFlag)
			{
				yield break;
			}

			// アイテムの裏を再生したらアイテムのPrefabを開く
			yield return StartCoroutine(StartOpen(cnt));

			if (m_newProductFlag)
			{
				yield break;
			}

			yield return new WaitForSeconds (0.2f);
			cnt++;
		}

		// エフェクトの終了でフラグを立てる
		is_effect = false;
		lockObj.SetActive(false);

		if (call != null) 
		{
			call ();
			call = null;
		}
	}

	/// <summary>
	/// 開封演出
	/// </summary>
	/// <returns>The open.</returns>
	private IEnumerator StartOpen(int cnt)
	{
		List<DataBase> dataList = list;

		// The table scrolls up one itemSize only at the first column of the fourth or later row,
		// e.g. index 15 with 5 columns, and only while hidden rows remain.
		bool is_indention = cnt % itemColum == 0;
		bool is_LineCnt = cnt / itemColum > 2;

		if (is_LineCnt && is_indention && nonActiveLine != 0) 
		{
			table.gameObject.transform.localPosition += new Vector3(0, itemSize);
			nonActiveLine--;
		}

		foreach (var ps in particleList[cnt]) 
		{
			if (ps != null) {
				ps.Play ();
			}
		}

		// After a tap the delay is skipped, and the new-card check below is skipped too.
		if (!tapFlag)
		{
			yield return new WaitForSeconds(0.2f);
		}

		SoundManager.PlaySE (44);

		// 新製品であれば演出
		var card = dataList [cnt] as Data_card;
		if (card != null)
		{
			// _tapFlagがtrueだとスルー出来る
			if (!tapFlag && card.new_flag && card.mst.rarity >= 4) 
			{
				yield return StartCoroutine (NewEffectStart (card, cnt, m_type == eResultType.QuestGet ? true : false));
			}
		}

		// プレハブを開いたらアイテムに必要なコンポーネントを開く
		backObjList[cnt].SetActive (false);
		foreach (var obj in itemChildList[cnt]) 
		{
			obj.SetActive (true);
		}
	}

	// アトラスを作成する
	private IEnumerator CreateAtlas<L>(L data)
	{
		// カード抽選
		Data_card card = data as Data_card;
		if (card != null)
		{
			List<string> nameList = new List<string> ();
			nameList.Add("back_card_01");
			// 裏面3枚のアトラス
			nameList.Add("back_card_02");
			nameList.Add("back_card_03");
			atlasMgr.CreateBlankCardAtlas ();
			yield return StartCoroutine (atlasMgr.AddTexBlankCardAtlas (nameList));
			// atlasなので1枚のみ取得
			backAtlas = atlasMgr.blankAtlas.GetAtlas (nameList [0]);
		}

		// アイテムか素材か
		var item = data as Data_item;
		var mate = data as Data_material;
		if (item != null || mate != null)
		{
			List<string> nameList = new List<string> ();
			nameList.Add("blank_item");
			atlasMgr.CreateItemAtlas ("ItemAtlas");
			yield return StartCoroutine (atlasMgr.AddTexItemAtlas (nameList));
			// atlasなので1枚のみ取得
			backAtlas = atlasMgr.itemAtlas.GetAtlas (nameList [0]);
		}
	}

	// パーティクルのタイプを返す
	private int GetParticleType(DataBase _db)
	{
		var card = _db as Data_card;
		if(card != null)
		{
			switch(card.mst.rarity)
			{
			case 1:
			case 2:
				return (int)eParticleType.Card_Rarity_12;

			case 3:
			case 4:
				return (int)eParticleType.Card_Rarity_34;

			case 5:
			case 6:
				return (int)eParticleType.Card_Rarity_56;
			}
		}
		return (int)eParticleType.White;
	}

	/// <summary>
	/// Gives the cover sprite name from the same rarity bands as GetParticleType. Card rarities
	/// outside 1–6 keep back_card_01, items and materials get blank_item, and other types get an
	/// empty name.
	/// </summary>
	private string getBackName(DataBase Titem)
	{
		var card = Titem as Data_card;
		if(card != null)
		{
			var cardBack = "back_card_01";
			switch(card.mst.rarity)
			{
			case 1:
			case 2:
				cardBack = "back_card_01";
				break;
			case 3:
			case 4:
				cardBack = "back_card_02";
				break;
			case 5:
			case 6:
				cardBack = "back_card_03";
				break;
			}
			return cardBack;
		}

		var item = Titem as Data_item;
		var mate = Titem as Data_material;
		if(item != null || mate != null)
		{
			return "blank_item";
		}

		return "";
	}

	/// <summary>
	///	新製品演出
	/// </summary>
	private IEnumerator NewEffectStart(Data_card _newCard, int nowNum, bool isQuest)
	{
		// 非選択オブジェクトに対してのインプットを禁止することが出来るのでここで設定する。(探索できなくなるので)
		if (isQuest)
		{
			// For quest results the global buttons are switched for the production, and
			// exitCallback restores the other setting before running the menu's exit action.
			menu.menuRoot.global.SetButtonActive(true, false, true);
			menu.exitCallback = (action) => {
				menu.menuRoot.global.SetButtonActive(false, true, true);
				action();
			};
		}

		// Stops tap handling in Update and makes StartOpenMana leave its loop after the current
		// StartOpen finishes.
		m_newProductFlag = true;

		// Atlasを読み込む
		Texture2D tex2D = null;
		string cardName = GuardiansUtil.GetTexCardName (_newCard);
		yield return StartCoroutine(ResourcesLoad.LoadCardTexture(cardName, (key, tex) => { 
			// The key is stored so that OnDestroy can unload the texture.
			texKey = key;
			tex2D = tex; 
		}));

		// フェードアウトさせる
		Fade.Out (fadeTime, Color.white);
		while (Fade.isFade) 
		{
			yield return null;
		}

		// 演出開始
		GameObject obj = Resources.Load("Menu/ProductionNewCard") as GameObject;

		if (obj == null) {
			yield break;
		}
		GameObject go = Instantiate(obj) as GameObject;
		if (go == null)
		{
			yield break;
		}
		obj = null;
		go.SetActive(true);
		Util.Attach(transform.parent, go.transform);
		ProductionNewCard production = go.GetComponent<ProductionNewCard>();
		// Placed two depths above the global panel so the production draws over it.
		production.PanelDepth = menu.menuRoot.global.panel.depth + 2;
		// The close callback reveals this entry, clears the pause flag and restarts the reveal
		// sequence at the following index.
		production.Init(_newCard, tex2D, false, () => {
			backObjList[nowNum].SetActive (false);
			foreach (var child in itemChildList[nowNum]) 
			{
				child.SetActive (true);
			}

			// フラグをfalseにして休止させている処理を再開
			m_newProductFlag = false;
			StartOpenEffect(nowNum + 1);
		});
	}

	/// <summary>
	/// Reveals every entry whose cover is still active; entries that were already opened are
	/// skipped.
	/// </summary>
	private IEnumerator OnTipScreen()
	{
		// エフェクト中じゃなかったら処理しない
		if (!is_effect)
		{
			yield break;
		}

		for (int cnt = 0; cnt < backObjList.Count; cnt++) 
		{
			if (!backObjList [cnt].activeSelf) 
			{
				// 非アクティブの場合は偽で処理をしない
				continue;
			}
			if (nonActiveLine != 0)
			{
				// Particles play only in rows that fit in the window: with maxLine 5 and
				// nonActiveLine 1, rows 0–3 play. The lower rows are still uncovered, just without
				// particles.
				int nowNonActive = maxLine - nonActiveLine;
				if (cnt / itemColum < nowNonActive) 
				{
					foreach (var ps in particleList [cnt]) {
						if (ps != null) {
							ps.Play ();
						}
					}
				}
			} 
			else 
			{
				foreach (var ps in particleList [cnt]) 
				{
					if (ps != null) 
					{
						ps.Play ();
					}
				}
			}
			// プレハブを開いたらアイテムに必要なコンポーネントを開く
			backObjList [cnt].SetActive (false);
			foreach (var obj in itemChildList [cnt]) 
			{
				obj.SetActive (true);
			}
		}

		SoundManager.PlaySE (44);

		// エフェクトの終了でフラグを立てる
		is_effect = false;

		// The lock stays on and the callback waits for this half second after the reveal.
		yield return new WaitForSeconds (0.5f);
		
		lockObj.SetActive(false);

		if (call != null) 
		{
			call ();
			call = null;
		}
	}
}
