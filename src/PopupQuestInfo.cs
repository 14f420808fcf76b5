/*
 * Shows a popup with a quest's details: AP or BP cost and recommended rank, step progress, the
 * boss, the first-clear reward, and lists of dropped cards, items and materials. Create loads one
 * persistent root the first time it runs, puts a new popup prefab under it and calls Initialize.
 * Initialize fills the header from master data, then posts the quest's last step id to
 * "quest/info". Inside that request's callback, the id lists in the response are matched to master
 * rows and coroutines build the card, item and material atlases. The display coroutines poll every
 * frame until the textures they need are in those atlases. Keys of loaded boss textures go into a
 * static list, which OnDestroy releases before it runs the close callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;

/// <summary>
/// クエスト情報確認ポップアップ
/// </summary>
public class PopupQuestInfo : Popup
{
	////////////////////////////////////////////////////////
	// module instance

	// AtlasMgrはここにしか出てこないっぽいので保険でインスタンスを持っておく
	private AtlasManager atlasMgr { get{ return AtlasManager.Instance; } }
	////////////////////////////////////////////////////////

	/* 上部 */
	[Header("上部----------------------------")]
	[Header("---NEWラベル")][SerializeField] private GameObject m_NewLabelObj = null;
	/// <summary>
	/// Filled in Initialize with the cost, which is campaign-adjusted and either AP or BP, plus the
	/// recommended rank when one is set.
	/// </summary>
	[Header("---消費AP・推奨RANKラベル")][SerializeField] private UILabel m_ApRankLabel = null;
	[Header("---クエスト名ラベル")][SerializeField] private UILabel m_QuestTitleLabel = null;
	/// <summary>
	/// Shows cleared steps over total steps, for example "3/5".
	/// </summary>
	[Header("---進行度ラベル")][SerializeField] private UILabel m_ProgressLabel = null;
	[Header("---進行度ゲージ")][SerializeField] private UtilGauge m_ProgressGauge = null;

	/* BOSS */
	[Header("BOSS---------------------------")]
	[Header("---BOSS名ラベル")][SerializeField] private UILabel m_BossNameLabel = null;
	[Header("---BOSS属性アイコン")][SerializeField] private UISprite m_BossAttrSprite = null;
	[Header("---攻略ヒントラベル")][SerializeField] private UILabel m_HintMessageLabel = null;
	[Header("---BOSSサムネのフレーム")][SerializeField] private UISprite m_BossFrameSprite = null;
	[Header("---BOSSサムネ")][SerializeField] private UITexture m_BossTex = null;
	
	/* 初回クリア報酬 */
	[Header("初回クリア報酬---------------------")]
	[Header("---報酬\u0008名ラベル")][SerializeField] private UILabel m_RewardNameLabel = null;
	[Header("---報酬サムネのフレーム")][SerializeField] private UISprite m_RewardFrameSprite = null;
	[Header("---報酬サムネ")][SerializeField] private UISprite m_RewardSprite = null;

	/* ドロップ情報 */
	[Header("ドロップ情報-----------------------")]
	[Header("---ドロップガーディアンのリスト")][SerializeField] private UIScrollView m_DropGuardianScrollView = null;
	[SerializeField] private UITable m_DropGuardianUITable = null;
	[Header("---ドロップガーディアンリストのスクロールバー")][SerializeField] private UIScrollBar m_DropGuardianScrollBar = null;
	/// <summary>
	/// Two panels: index 0 is hidden at the scroll start and index 1 at the scroll end. Update
	/// reads both, so the array needs at least two entries.
	/// </summary>
	[Header("---ドロップガーディアンリストの矢印")][SerializeField] private UIPanel[] m_DropGuardianArrows = null;
	[Header("---その他ドロップのリスト")][SerializeField] private UIScrollView m_DropOtherScrollView = null;
	[SerializeField] private UITable m_DropOtherUITable = null;
	[Header("---その他ドロップリストのスクロールバー")][SerializeField] private UIScrollBar m_DropOtherScrollBar = null;
	/// <summary>
	/// Same layout as m_DropGuardianArrows: index 0 is the start arrow and index 1 is the end
	/// arrow.
	/// </summary>
	[Header("---その他ドロップリストの矢印")][SerializeField] private UIPanel[] m_DropOtherArrows = null;

	/* コールバック */
	private System.Action m_CallBack = null;

	/// <summary>
	/// Supplies the world type, which chooses AP or BP, and the campaign list used to adjust the
	/// cost.
	/// </summary>
	private MenuQuest m_Quest = null;
	private Data_quest m_Data = null;
	/// <summary>
	/// Instantiated for each dropped card, and once under m_RewardSprite when the first-clear
	/// reward is a card.
	/// </summary>
	[Header("---カードプレハブ")][SerializeField] private MenuCardData cardDataPrefab = null;  //ドロップ用カード単体

	/// <summary>
	/// Template icon cloned for each dropped item and material in SetDropOtherList.
	/// </summary>
	[Header("---アイテムオブジェクト")][SerializeField] protected UISprite itemObj = null;
	[SerializeField]
	private GameObject GetOut;

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// time loops from 0 up to 1 once per second. It drives the blink of all four arrows.
		time = Mathf.Repeat(time + Time.deltaTime, 1.0f);

		// Alpha fades from 1 to 0 over the first third of each second and stays at 0 for the rest.
		// For example, time 0.2 gives alpha 0.4, and time 0.5 gives 0.
		float alpha = Mathf.Max(1.0f - time * 3.0f, 0.0f);
		m_DropGuardianArrows[0].alpha = alpha;
		m_DropGuardianArrows[1].alpha = alpha;
		// When the list is scrolled to its start, the start arrow is hidden because there is
		// nothing before it. At the end, the end arrow is hidden instead.
		if (m_DropGuardianScrollBar.value <= 0.01f)
		{
			m_DropGuardianArrows[0].alpha = 0.0f;
		}
		else if (m_DropGuardianScrollBar.value >= 0.99f)
		{
			m_DropGuardianArrows[1].alpha = 0.0f;
		}

		m_DropOtherArrows[0].alpha = alpha;
		m_DropOtherArrows[1].alpha = alpha;
		if (m_DropOtherScrollBar.value <= 0.01f)
		{
			m_DropOtherArrows[0].alpha = 0.0f;
		}
		else if (m_DropOtherScrollBar.value >= 0.99f)
		{
			m_DropOtherArrows[1].alpha = 0.0f;
		}
	}
	/// <summary>
	/// Phase of the arrow blink in seconds, kept between 0 and 1 by Mathf.Repeat.
	/// </summary>
	private float time = 0.0f;

	// シングルトンにするために記述するルートオブジェクト
	private static GameObject sRoot = null;
	
	// ルートオブジェクトなどの削除
	public static void Delete()
	{
		// Destroying the root also destroys every popup attached under it, so each one runs
		// OnDestroy.
		if (sRoot != null)
		{
			Destroy(sRoot);
		}
	}
	/// <summary>
	/// Static, so the list is shared by every instance of this popup. Any instance's Unload
	/// releases every key recorded so far.
	/// </summary>
	private static List<ulong> resKeys = new List<ulong>();
	
	/// <summary>
	/// Resources are released before the callback runs. CallBack clears m_CallBack after invoking
	/// it, so CallBack itself fires it at most once.
	/// </summary>
	void OnDestroy()
	{
		Unload();
		CallBack();
	}

	/// <summary>
	/// 生成
	/// </summary>
	/// <param name="quest">クエストメニュー</param>
	/// <param name="data">クエスト情報</param>
	/// <param name="callback">閉じた時のコールバック</param>
	/// <returns></returns>
	public static PopupQuestInfo Create(
		MenuQuest quest,
		Data_quest data,
		System.Action callback = null)
	{
		// ルートがまだ生成されていなければ生成
		if (null == sRoot)
		{
			// The root is loaded only when sRoot is null. DontDestroyOnLoad keeps it alive across
			// scene loads, so later popups reuse it until Delete is called.
			Object root = Resources.Load("UI/UI Root",typeof(GameObject));
			sRoot = Instantiate(root) as GameObject;
			sRoot.name = "UI Root(Popup)";
			DontDestroyOnLoad(sRoot);
		}

		Object prefab = Resources.Load("Popup/PopupQuestInfo",typeof(GameObject));
		// Each call makes a new popup instance. Repeated calls stack popups under the same root.
		GameObject instObj = Instantiate(prefab) as GameObject;
		Util.Attach(sRoot,instObj);

		// パラメータを設定する
		PopupQuestInfo popup = instObj.GetComponent<PopupQuestInfo>();
		// Initialize sends the info request and opens the popup. The returned popup is not yet
		// filled from the response.
		popup.Initialize(quest,data,callback);

		// SE：ポップアップ開く
		SoundManager.PlaySE(6);
		return popup;
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Open()
	{
		OnOpen();
	}

	protected override void openEnd()
	{
		base.openEnd();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Initialize(MenuQuest quest, Data_quest data, System.Action callback = null)
	{
		m_CallBack = callback;
		m_Quest = quest;
		m_Data = data;

		m_NewLabelObj.SetActive(m_Data.new_flag);

		//BPとAPの区別テキスト(ローカライズ)
		string ct = Global.GetText("Menu_Header_AP");
		// The cost comes from the quest's last step. Multiplayer event and multiplayer normal
		// worlds use BP instead of AP.
		uint cost = m_Data.GetLastStep().mst.use_ap;
		if (
			m_Quest.mWorldTypeCd == WorldTypeCd.MultiEvent ||  
			m_Quest.mWorldTypeCd == WorldTypeCd.MultiNormal
			){
			ct = Global.GetText("Menu_Header_BP");
			cost = m_Data.GetLastStep().mst.use_bp;
		}

		//キャンペーンの有無で消費AP(BP)の計算を行う
		UtilGetTime getTime = new UtilGetTime();

		// Adjusts the cost by the active campaigns that match this world type, stage and quest.
		cost = getTime.CampaignCheckApBp(
			cost,
			m_Quest.menuRoot.global.mypage.campaign_list,
			(byte)m_Quest.mWorldTypeCd,
			m_Data.mst.mst_stage_id,
			m_Data.mst.mst_quest_id
			);

		StringBuilder sb = new StringBuilder();
		// [bfbfbf] and [-] are NGUI color tags. They grey out the caption and leave the number in
		// the label's own color.
		sb.Append("[bfbfbf]" + Global.GetText("Quest_Consumption") + ct + " : [-]" + cost.ToString());	//消費ap

		// The recommended rank is added only when the master value is not an empty string.
		if (m_Data.mst.recommend_lv != string.Empty) { sb.Append("　[bfbfbf]" + Global.GetText("Quest_Recommend_Rank") + "[-]" + m_Data.mst.recommend_lv);}
		m_ApRankLabel.text = sb.ToString();
		
		// クエスト名
		m_QuestTitleLabel.text = m_Data.mst.quest_name;
		// 進行度
		Data_master<mst_quest_step> questListMst = Global.master<mst_quest_step>();
		// Total steps is the number of master step rows for this quest. Cleared is the number of
		// this player's steps with clear_flag set. For example, 5 master rows and 3 cleared steps
		// give "3/5" and a gauge of 3 out of 5.
		int nowProgress = questListMst.list.Where(s => s.mst_quest_id == m_Data.mst_quest_id).Count();
		int clearProgress = m_Data.quest_step_list.Where(s => s.clear_flag).Count();

		m_ProgressLabel.text = "[bfbfbf]" + Global.GetText("Quest_Progress") + "[-]" + clearProgress + "/" + nowProgress;
		m_ProgressGauge.Initialize(nowProgress, clearProgress);

		// マスターリストから必要なものを引っ張ってくる
		List<mst_quest> mstQuest = Global.master<mst_quest>().list;
		List<mst_enemy> mstEnemy = Global.master<mst_enemy>().list;
		List<mst_card> mstCard = Global.master<mst_card>().list;
		List<mst_item> mstItem = Global.master<mst_item>().list;
		List<mst_material> mstMtrl = Global.master<mst_material>().list;

		// クエスト詳細情報の取得
		Hashtable postData = new Hashtable();

		// クエストのボスと、ステップの報酬、ドロップカード、ドロップアイテムを
		// 取ってくるためには、クエストステップidが必要
		mst_quest_step questStep = (from s in questListMst.list 
			                       where s.mst_quest_id == m_Data.mst_quest_id 
			                       select s).ToList().Last();
		// The request needs the id of this quest's last master step. Last() throws if the quest
		// has no step rows, so at least one row must exist.
		postData["mst_quest_step_id"] = questStep.mst_quest_step_id;

		// All boss, reward and drop display happens inside this response handler.
		Api.Request("quest/info", postData, (res) => 
            {
			DataBase apiDB = new DataBase(res);
		
			// If apiDB is null, nothing below is filled, and the callback passed to Create runs
			// immediately.
			if (apiDB != null)
			{
				// ボスモンスターのIDを取得
				ulong bossId = apiDB.getValue<ulong>("boss_mst_enemy_id");

				// 見つかったものを引っ張ってくる
				//　カードのドロップ
				var hoge = apiDB.getValue<List<object>>("mst_card_id");

				List<mst_card> mstDropCardList = new List<mst_card>();

				foreach(var card_id in hoge)
				{
					// The response ids arrive as generic objects, so each one is turned into a
					// string and parsed as a ulong. An id with no master row adds null to the
					// list.
					mst_card mst = mstCard.FirstOrDefault(c => c.mst_card_id == ulong.Parse(card_id.ToString()));
					mstDropCardList.Add(mst);
				}
				//アイテムのドロップ
				var huga = apiDB.getValue<List<object>>("mst_item_id");

				List<mst_item> mstDropItemList = new List<mst_item>();

				foreach(var item_id in huga)
				{
					mst_item mst = mstItem.FirstOrDefault(i => i.mst_item_id == ulong.Parse(item_id.ToString()));
					mstDropItemList.Add(mst);
				}
				//素材のドロップ
				var hougaMat = apiDB.getValue<List<object>>("mst_material_id");

				List<mst_material> mstDropMtrlList = new List<mst_material>();

				foreach(var material_id in hougaMat)
				{
					mst_material mst = mstMtrl.FirstOrDefault(m => m.mst_material_id == ulong.Parse(material_id.ToString()));
					mstDropMtrlList.Add(mst);
				}

				//カードとアイテムを読み込む
				CreateQuestInfoAtlas(mstDropCardList, mstDropItemList, mstDropMtrlList);

				// クエスト報酬
				mst_quest Questmst = mstQuest.FirstOrDefault(q => q.mst_quest_id == m_Data.mst_quest_id);
				// The atlas builders above were started first, so the display coroutines started
				// here only poll until the atlases hold their textures.
				StartCoroutine(SetFirstRewardInfo(Questmst));

				// ボス情報
				mst_enemy Bossmst = mstEnemy.FirstOrDefault(e => e.mst_enemy_id == bossId);
				StartCoroutine(SetBossInfo(Bossmst));

				// ドロップカードリスト
				StartCoroutine(SetDropGuardianList(mstDropCardList));

				// その他ドロップリスト
				StartCoroutine(SetDropOtherList(mstDropItemList, mstDropMtrlList));
			}
			else
			{
				if (callback != null)
				{
					callback();
				}
			}
		});

		// GetOut is shown only for quests this player has already cleared.
		GetOut.SetActive(data.clear_flag);

		// 開く
		Open();
	}

	/// <summary>
	/// Clears the callback after invoking it so a second call does nothing.
	/// </summary>
	private void CallBack()
	{
		if (m_CallBack != null)
		{
			m_CallBack();
			m_CallBack = null;
		}
	}

	/// <summary>
	/// クリックされたとき
	/// </summary>
	public void OnClicked()
	{
		// SE：選択
		SoundManager.PlaySE(6);

		OnClose();
	}

	/// <summary>
	/// リソースの破棄
	/// </summary>
	private void Unload()
	{
		foreach (ulong key in resKeys)
		{
			// A key of 0 is skipped, not passed to ResourcesLoad.Unload.
			if(key == 0)continue;
			ResourcesLoad.Unload(key);
		}
		resKeys.Clear();
	}

	/// <summary>
	/// ボス情報
	/// </summary>
	/// <param name="boss"></param>
	/// <returns></returns>
	private IEnumerator SetBossInfo(mst_enemy boss)
	{
		// A missing boss hides the frame, attribute icon, name and hint. m_BossTex is left as it
		// is.
		if (boss == null)
		{
			m_BossFrameSprite.enabled = false;		//BOSSサムネのフレーム
			m_BossAttrSprite.enabled = false;		//属性アイコン
			m_BossNameLabel.enabled = false;		//ボス名
			m_HintMessageLabel.enabled = false;		//攻略ヒント
			yield break;
		}
		
		//BOSSサムネ
		string texName = "boss_thum_" + boss.model_name + "_" + boss.element_cd;

		// The load runs on the ResourcesManager singleton, not on this popup. The key it returns
		// is stored so Unload can release the texture.
		SingletonMonoBehaviour<ResourcesManager>.Instance.StartCoroutine(ResourcesLoad.LoadEnemyThum(texName, (key, tex) => {
			resKeys.Add(key);
			m_BossTex.mainTexture = tex;
		}));

		//BOSSサムネのフレーム
		m_BossFrameSprite.enabled = true;
		// The frame sprite uses the element code as two digits, so element 3 gives "card_thum_03".
		m_BossFrameSprite.spriteName = "card_thum_" + boss.element_cd.ToString("00");

		//属性アイコン
		m_BossAttrSprite.enabled = true;
		// The attribute icon name is "mk_" followed by the lower-cased name of the eAttrCd value
		// for the boss's element.
		m_BossAttrSprite.spriteName = "mk_" + ((Configuration.eAttrCd)boss.element_cd).ToString().ToLower();

		//ボス名
		m_BossNameLabel.text = boss.enemy_name;

		//攻略ヒント
		m_HintMessageLabel.text = boss.hint;
		yield break;
	}

	/// <summary>
	/// 初回クリア報酬情報
	/// </summary>
	/// <param name="quest"></param>
	/// <returns></returns>
	private IEnumerator SetFirstRewardInfo(mst_quest quest)
	{
		// present_cd selects how the reward is drawn. Unknown codes hide the icon and clear the
		// name.
		switch ((ePresentCD)quest.present_cd)
		{
		case ePresentCD.Card:

			// For a card reward, the plain icon is hidden and a card prefab is attached under it
			// instead, with its art taken from the card atlas.
			m_RewardFrameSprite.enabled = false;
			m_RewardSprite.enabled = false;

			GameObject obj = (GameObject)Instantiate(cardDataPrefab.gameObject);
			Util.Attach(m_RewardSprite.gameObject, obj);
			MenuCardData cardData = obj.GetComponent<MenuCardData>();

			string texName = GuardiansUtil.GetTexCardName(quest.present_id);
			while(atlasMgr.cardAtlas == null) yield return null;
			while(atlasMgr.cardAtlas.GetAtlas(texName) == null) yield return null;
			UIAtlas cardAtlas = atlasMgr.cardAtlas.GetAtlas(texName);
			cardData.Init(quest.present_id, eSortType.None, cardAtlas, texName);

			cardData.statusLabelEnable = false;
			cardData.raritySpriteEnable(false);
			cardData.newSpriteEnable(false);

			mst_card mst = Global.master<mst_card>().list
								.FirstOrDefault(c => c.mst_card_id == quest.present_id);
			m_RewardNameLabel.text = mst.card_name + " x " + quest.present_count;
			break;
		case ePresentCD.Item:
			m_RewardFrameSprite.enabled = true;
			m_RewardSprite.enabled = true;

			// Items, materials and ore draw a 96x96 icon inside the visible frame.
			m_RewardSprite.width = 96;
			m_RewardSprite.height = 96;
			string itemVessel = GuardiansUtil.GetTexItemName(quest.present_id);
			while(atlasMgr.itemAtlas == null || atlasMgr.itemAtlas.GetAtlas(itemVessel) == null) yield return null;
			m_RewardSprite.atlas = atlasMgr.itemAtlas.GetAtlas(itemVessel);
			m_RewardSprite.spriteName = itemVessel;

			mst_item itemMst = Global.master<mst_item>().list
								.FirstOrDefault(c => c.mst_item_id == quest.present_id);
			m_RewardNameLabel.text = itemMst.item_name + " x " + quest.present_count;
			break;
		case ePresentCD.Material:
			m_RewardFrameSprite.enabled = true;
			m_RewardSprite.enabled = true;

			m_RewardSprite.width = 96;
			m_RewardSprite.height = 96;
			string mtrlVessel = GuardiansUtil.GetTexMaterialName(quest.present_id);
			while(atlasMgr.materialAtlas == null || atlasMgr.materialAtlas.GetAtlas(mtrlVessel) == null) yield return null;
			m_RewardSprite.atlas = atlasMgr.materialAtlas.GetAtlas(mtrlVessel);
			m_RewardSprite.spriteName = mtrlVessel;

			mst_material mtrlMst = Global.master<mst_material>().list
				.FirstOrDefault(c => c.mst_material_id == quest.present_id);
			m_RewardNameLabel.text = mtrlMst.material_name + " x " + quest.present_count;
			break;
		case ePresentCD.Ore:
			m_RewardFrameSprite.enabled = true;
			m_RewardSprite.enabled = true;

			m_RewardSprite.width = 96;
			m_RewardSprite.height = 96;
			// Ore takes its icon from the frame sprite's own atlas, so it does not wait on any
			// generated atlas.
			m_RewardSprite.atlas = m_RewardFrameSprite.atlas;
			m_RewardSprite.spriteName = "item_icon_01_";
			m_RewardNameLabel.text = Global.GetText("Common_Orb") + " x " + quest.present_count;
			break;
		default:
			m_RewardFrameSprite.enabled = false;
			m_RewardSprite.enabled = false;
			m_RewardNameLabel.text = string.Empty;
			break;
		}
		yield break;
	}
	
	/// <summary>
	/// ドロップガーディアンのリスト
	/// </summary>
	/// <param name="dropCardMstList"></param>
	/// <returns></returns>
	private IEnumerator SetDropGuardianList(List<mst_card> dropCardMstList)
	{
		// 5件以下なら矢印を無効にする
		if (dropCardMstList.Count <= 5)
		{
			// With five or fewer cards the arrows are disabled, so they never blink. With six
			// cards they stay enabled.
			m_DropGuardianArrows[0].enabled = false;
			m_DropGuardianArrows[1].enabled = false;
		}

		// ソートし直す
		dropCardMstList = dropCardMstList.OrderBy(mst => mst.mst_card_id).ToList();

		foreach (var dropCard in dropCardMstList)
		{
			GameObject obj = (GameObject)Instantiate(cardDataPrefab.gameObject);
			// Each card is created inactive so it does not appear before its atlas is ready and
			// Init has run.
			Util.Attach(m_DropGuardianUITable.transform, obj.transform);
			obj.SetActive(false);
			MenuCardData cardData = obj.GetComponent<MenuCardData>();

			// Each wait yields one frame, so the cards fill in one per frame as their atlas
			// textures arrive.
			while(atlasMgr.cardAtlas == null){
				yield return null;
			}
			while(GuardiansUtil.GetTexCardName(dropCard.mst_card_id) == null){
				yield return null;
			}
			string texName = GuardiansUtil.GetTexCardName(dropCard.mst_card_id);
			while(atlasMgr.cardAtlas.GetAtlas(texName) == null){
				yield return null;
			}
			UIAtlas cardAtlas = atlasMgr.cardAtlas.GetAtlas(texName);
			cardData.Init(dropCard.mst_card_id, eSortType.None, cardAtlas, texName);

			cardData.statusLabelEnable = false;
			cardData.raritySpriteEnable( false );
			cardData.newSpriteEnable(false);
			yield return null;
		}

		// カード情報を持たせた後にonにする
		foreach (Transform child in m_DropGuardianUITable.transform)
		{
			// Activation has to happen before Reposition, because the table lays out only its
			// active children.
			child.gameObject.SetActive(true);
		}

		m_DropGuardianUITable.Reposition();
		// ResetPosition runs after Reposition so the scroll view measures the final layout and
		// starts at the top.
		m_DropGuardianScrollView.ResetPosition();
	}


	/// <summary>
	/// その他ドロップリストセット
	/// </summary>
	/// <param name="dropItemMstList"></param>
	/// <param name="dropMtrlMstList"></param>
	/// <returns></returns>
	private IEnumerator SetDropOtherList(List<mst_item> dropItemMstList, List<mst_material> dropMtrlMstList)
	{
		// 5件以下なら矢印を無効にする
		if (dropItemMstList.Count + dropMtrlMstList.Count <= 5)
		{
			// Items and materials are counted together, so 3 items and 3 materials give 6 and keep
			// the arrows.
			m_DropOtherArrows[0].enabled = false;
			m_DropOtherArrows[1].enabled = false;
		}

		// ソートし直す
		dropItemMstList = dropItemMstList.OrderBy(mst => mst.mst_item_id).ToList();
		// Items come first in the table and materials after them, each group sorted by its own id.
		dropMtrlMstList = dropMtrlMstList.OrderBy(mst => mst.mst_material_id).ToList();

		foreach (var dropItem in dropItemMstList)
		{
			GameObject obj = (GameObject)Instantiate(itemObj.gameObject);
			UISprite icon = obj.GetComponent<UISprite>();
			Util.Attach(m_DropOtherUITable.transform, obj.transform);

			while(atlasMgr.itemAtlas == null){
				yield return null;
			}
			while(GuardiansUtil.GetTexItemName(dropItem.mst_item_id) == null){
				yield return null;
			}
			string texName = GuardiansUtil.GetTexItemName(dropItem.mst_item_id);
			while(atlasMgr.itemAtlas.GetAtlas(texName) == null){
				yield return null;
			}
			icon.atlas = atlasMgr.itemAtlas.GetAtlas(texName);
			icon.spriteName = texName;

			// Item icons are activated as soon as their sprite is set. Material icons are
			// activated by the loop below.
			obj.SetActive(true);
			yield return null;
		}
		foreach (var dropMtrl in dropMtrlMstList)
		{
			GameObject obj = (GameObject)Instantiate(itemObj.gameObject);
			UISprite icon = obj.GetComponent<UISprite>();
			Util.Attach(m_DropOtherUITable.transform, obj.transform);

			while(atlasMgr.materialAtlas == null){
				yield return null;
			}
			while(GuardiansUtil.GetTexMaterialName(dropMtrl.mst_material_id) == null){
				yield return null;
			}
			string texName = GuardiansUtil.GetTexMaterialName(dropMtrl.mst_material_id);
			while(atlasMgr.materialAtlas.GetAtlas(texName) == null){
				yield return null;
			}
			icon.atlas = atlasMgr.materialAtlas.GetAtlas(texName);
			icon.spriteName = texName;
			yield return null;
		}

		// カード情報を持たせた後にonにする
		foreach (Transform child in m_DropOtherUITable.transform)
		{
			// Activates every icon, including the material icons, before the layout is
			// recalculated.
			child.gameObject.SetActive(true);
		}

		m_DropOtherUITable.Reposition();
		m_DropOtherScrollView.ResetPosition();
	}

	/// <summary>
	/// カードとアイテムのアトラス作成関数
	/// </summary>
	/// <param name="InfoCardList">ドロップカードリスト</param>
	/// <param name="InfoItemList">ドロップアイテムリスト</param>
	/// <param name="InfoMaterialList">ドロップ素材リスト</param>
	private void CreateQuestInfoAtlas(List<mst_card> InfoCardList, List<mst_item> InfoItemList, List<mst_material> InfoMaterialList)
	{
		// All three atlases are built in parallel. The display coroutines wait on whichever atlas
		// they need.
		StartCoroutine(CreateCardAtlas(InfoCardList));
		StartCoroutine(CreateMaterialAtlas(InfoMaterialList));
		StartCoroutine(CreateItemAtlas(InfoItemList));
	}

	/// <summary>
	/// カードアトラスを作成
	/// </summary>
	/// <param name="infoCardList"></param>
	/// <returns></returns>
	private IEnumerator CreateCardAtlas(List<mst_card> infoCardList)
	{
		List<string> cardName = new List<string>();
		// "blank_card" is always included. The first-clear reward card is added when present_cd is
		// Card.
		cardName.Add( "blank_card" );
		// The first-clear reward's card is shown from the same atlas.
		if ((ePresentCD)m_Data.mst.present_cd == ePresentCD.Card) cardName.Add(GuardiansUtil.GetTexCardName(m_Data.mst.present_id));

		List<mst_card> cardList = new List<mst_card>();
		if (infoCardList != null) cardList.AddRange(infoCardList);
		foreach(var card in cardList)
		{
			// Null entries are skipped here; they come from ids with no master row.
			if (card == null) continue;

			string name = GuardiansUtil.GetTexCardName(card);
			// Each texture name is added only once, so repeated drops do not enlarge the atlas.
			if (!cardName.Contains(name))
			{
				cardName.Add(name);
			}
			// Yields after each named card, so gathering names takes one frame per card.
			yield return null;
		}

		// The atlas is created only after every name is gathered. The coroutine then waits until
		// AddTexCardAtlas has added the textures.
		atlasMgr.CreateCardAtlas("CardAtlas");
		yield return StartCoroutine(atlasMgr.AddTexCardAtlas(cardName));
	}

	/// <summary>
	/// 素材アトラスを作成
	/// </summary>
	/// <param name="infoMaterialList"></param>
	/// <returns></returns>
	private IEnumerator CreateMaterialAtlas(List<mst_material> infoMaterialList)
	{
		List<string> materialName = new List<string>();
		// Always includes "box_list01". The reward material's texture is added when present_cd is
		// Material.
		materialName.Add( "box_list01" );
		if ((ePresentCD)m_Data.mst.present_cd == ePresentCD.Material) materialName.Add(GuardiansUtil.GetTexMaterialName(m_Data.mst.present_id));

		List<mst_material> materialList = new List<mst_material>();
		if (infoMaterialList != null) materialList.AddRange(infoMaterialList);
		foreach(var material in materialList)
		{
			if (material == null) continue;

			string name = GuardiansUtil.GetTexMaterialName(material);
			if (!materialName.Contains(name))
			{
				materialName.Add(name);
			}
			yield return null;
		}

		// Created only after the name list is complete, then filled through AddTexMaterialAtlas.
		atlasMgr.CreateMaterialAtlas("MaterialAtlas");
		yield return StartCoroutine(atlasMgr.AddTexMaterialAtlas(materialName));
	}

	/// <summary>
	/// アイテムアトラスを作成
	/// </summary>
	/// <param name="infoItemList"></param>
	/// <returns></returns>
	private IEnumerator CreateItemAtlas(List<mst_item> infoItemList)
	{
		List<string> itemName = new List<string>();
		// Always includes "box_list01". The reward item's texture is added when present_cd is
		// Item.
		itemName.Add( "box_list01" );
		if ((ePresentCD)m_Data.mst.present_cd == ePresentCD.Item) itemName.Add(GuardiansUtil.GetTexItemName(m_Data.mst.present_id));

		List<mst_item> itemList = new List<mst_item>();
		if (infoItemList != null) itemList.AddRange(infoItemList);
		foreach(var item in itemList)
		{
			if (item == null) continue;

			string name = GuardiansUtil.GetTexItemName(item);
			if (!itemName.Contains(name))
			{
				itemName.Add(name);
			}
			yield return null;
		}

		// Created only after the name list is complete, then filled through AddTexItemAtlas, which
		// SetDropOtherList and SetFirstRewardInfo wait on.
		atlasMgr.CreateItemAtlas("ItemAtlas");
		yield return StartCoroutine(atlasMgr.AddTexItemAtlas(itemName));
	}
}
