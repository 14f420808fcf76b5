/*
 * Drives the lower panel of the guardian detail menu, which shows either a card's description and
 * illustrator or a scrollable list of jewels to equip. The Setup overloads fill the description
 * side. SetupJewelEquipList sorts the jewel data, builds the jewel atlas, creates up to eight
 * reusable rows and hooks JewelInit into the wrap content, so recycled rows are refilled during
 * scrolling. A row click goes through JewelItemClicked to the callback stored by
 * SetupJewelEquipList, so that coroutine must run before any click or UpdateJewelList call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MenuGuardianDetailLower : MonoBehaviour
{
	/// <summary>
	/// Write-only property that sets the scroll view panel's draw depth.
	/// </summary>
	public int scrollViewDepth{set {jewelList.panel.depth = value;}}
	private AtlasManager atlasMgr{get {return SingletonMonoBehaviour<AtlasManager>.Instance;}}
	/// <summary>
	/// Activating or hiding this component's own GameObject shows or hides the whole lower panel.
	/// </summary>
	public bool IsActive{get {return gameObject.activeSelf;} set {gameObject.SetActive(value);}}
	
	[SerializeField]
	[Header("---説明文の親オブジェクト")]
	private GameObject		guardianDescriptionBG		= null;

	[Header("---ガーディアンの説明文")]
	[SerializeField]
	private UILabel			guardianDescriptionLabel	= null;

	[SerializeField]
	[Header("---ガーディアンのデザイン者")]
	private UILabel			illustedByName				= null;

	[Header("---リストの親オブジェクト")]
	[SerializeField]
	private GameObject		jewelListParentObj			= null;

	[SerializeField]
	[Header("---ジュエルリスト")]
	private UIScrollView	jewelList					= null;

	/// <summary>
	/// Found lazily among the scroll view's children on the first SetupJewelEquipList call, then
	/// cached.
	/// </summary>
	private GuardianWrapContent	wrap					= null;

	[SerializeField]
	[Header("---ジュエル装備用リストアイテム")]
	private GameObject		jewelListItemObj			= null;

	[Header("---所持ジュエル空っぽ")]
	[SerializeField]
	private UILabel	emptyJewelListLabel = null;

	/// <summary>
	/// Caps how many row objects are instantiated. Rows beyond this count are covered by the wrap
	/// content recycling these objects through JewelInit.
	/// </summary>
	private readonly int listDrawCount = 8;	//!< 最大描画数

	//! ジュエル装備リスト
	List<GuardianJewelEquipList>	equipList		= null;
	//! ガーディアンのカードデータ( [ジュエルのユーザーID] = カードデータ )
	Dictionary<ulong,Data_card>		equipCardDictionary = null;
	//! ジュエルのデータリスト
	List<Data_jewel>				dataJewelList		= null;

	//! Api通信のコールバック
	Action<Hashtable> callApiCallback;

	/// <summary>
	/// Destroys every row GameObject created for the list and then drops the list. A null list
	/// means SetupJewelEquipList never built any rows.
	/// </summary>
	void OnDestroy()
	{
		if(null != equipList)
		{
			foreach(GuardianJewelEquipList item in equipList)
			{
				GameObject.DestroyImmediate(item.gameObject);
			}
			equipList.Clear();
			equipList.TrimExcess();
			equipList = null;
		}
	}

	/// <summary>
	/// A master card id of 0 means no card, so the panel is left as it is.
	/// </summary>
	public void Setup(ulong _mst_card_id)
	{
		if(_mst_card_id == 0)
			return;
		jewelListParentObj.SetActive(false);

		//説明文を出す
		mst_card			card = Global.master<mst_card>()[_mst_card_id];
		LowerActive(true);
		guardianDescriptionLabel.text = card.description;
		illustedByName.text = card.illustrator;
	}
	
	//! カードのセットアップ
	public void Setup(ulong _mst_card_id , uint _skillLv)
	{
		if(_mst_card_id == 0)
			return;
		jewelListParentObj.SetActive(false);
		
		//説明文を出す
		mst_card	card = Global.master<mst_card>()[_mst_card_id];
		LowerActive(true);
		guardianDescriptionLabel.text = card.description;
		illustedByName.text = card.illustrator;
	}
	
	//! カードのセットアップ
	public void Setup(Data_card _baseCard , bool _isEvolution)
	{
		if(null == _baseCard)
			return;
		jewelListParentObj.SetActive(false);

		// The evolution path shows the evolved card's master text. When the card has no evolution
		// target (id 0), the method returns with only the jewel list hidden.
		if(_isEvolution)
		{
			if(_baseCard.mst.evolution_mst_card_id == 0)
				return;

			Setup(_baseCard.mst.evolution_mst_card_id,_baseCard.skill_lv);
		}
		else
		{
			Setup(_baseCard);
		}

	}

	//! カードのセットアップ
	public void Setup(Data_card _baseCard)
	{
		if(null == _baseCard)
			return;
		jewelListParentObj.SetActive(false);

		//説明文を出す
		guardianDescriptionLabel.text = _baseCard.mst.description;
		// LowerActive also hides the jewel list and the empty-list label, so the panel ends up in
		// description mode.
		LowerActive(true);
		illustedByName.text = _baseCard.mst.illustrator;
	}

	/// <summary>
	/// 装備している宝石のセットアップ
	/// </summary>
	/// <param name="_baseCard">Data_card.かならず合成元。</param>
	/// <returns>The equip jewel data.</returns>
	public IEnumerator SetupEquipJewelData(Data_card _baseCard)
	{
		// 装備している宝石の取得
		if(_baseCard.mst_jewel_id != 0)
		{
			mst_jewel	mst = Global.master<mst_jewel>()[_baseCard.mst_jewel_id];

			yield return StartCoroutine(CreateJewelAtlas(mst));
		}
	}

	//! パターンに使用する画像を生成
	private IEnumerator CreateJewelAtlas(mst_jewel _jewelData)
	{
		if(null == _jewelData) yield break;
		
		// アトラスにセットするテクスチャの名前を指定
		List<string>	itemName	= new List<string>();
		// The list box background texture is always requested first, followed by the jewel's own
		// texture if its name differs.
		itemName.Add("box_list01");

		// 画像の名前取得
		if(_jewelData != null)
		{
			string name = GuardiansUtil.GetTexJewelName(_jewelData.mst_jewel_id);

			if(!itemName.Contains(name))
				itemName.Add(name);
		}
		
		// パターンのアトラスを生成
		atlasMgr.CreateJewelAtlas("jewelAtlas");
		// ジュエルテクスチャを事前にコピー
		yield return StartCoroutine(atlasMgr.AddTexJewelAtlas(itemName));
	}
	
	/// <summary>
	/// 使用するジュエルの画像事前構築
	/// </summary>
	/// <returns>The jewel atlas.</returns>
	/// <param name="_jewelDataList">全ジュエルのデータリスト</param>
	private IEnumerator CreateJewelAtlas(List<Data_jewel> _jewelDataList)
	{
		// アトラスにセットするテクスチャの名前を指定
		List<string>	itemName	= new List<string>();
		itemName.Add("box_list01");
		
		// Works on a copy, so a null input just yields a list with only the background texture.
		List<Data_jewel>	equipJewelData = new List<Data_jewel>();

		if(null != _jewelDataList) equipJewelData.AddRange(_jewelDataList);

		// 画像の名前取得
		if(null != equipJewelData)
		{
			foreach(Data_jewel item in equipJewelData)
			{
				if(item == null) continue;

				string name = GuardiansUtil.GetTexJewelName(item);

				// Several jewels can share a texture name, so each name is requested only once.
				if(!itemName.Contains(name))
					itemName.Add(name);
			}
		}
		
		// パターンのアトラスを生成
		atlasMgr.CreateJewelAtlas("JewelAtlas");
		// ジュエルテクスチャを事前にコピー
		yield return StartCoroutine(atlasMgr.jewelAtlas.AddTexture(itemName, null));
	}

	public void LowerActive(bool _isActive)
	{
		// Description and jewel list are mutually exclusive. True shows the description and false
		// shows the list. The empty-list label is always hidden here, and SetupJewelEquipList
		// shows it again when needed.
		guardianDescriptionBG.SetActive(_isActive);
		jewelListParentObj.SetActive(!_isActive);

		emptyJewelListLabel.gameObject.SetActive(false);
	}

	//! ジュエルの装備リストの更新
	public IEnumerator SetupJewelEquipList(List<Data_card> _jewelEquipCard , List<Data_jewel> _jewelList , int _menuDepth , Action<Hashtable> _callApiCallback)
	{
		callApiCallback = _callApiCallback;

		// With no jewels, only the empty label is shown. The callback has already been stored, and
		// the rows, atlas and data are left untouched.
		if(null == _jewelList || _jewelList.Count == 0)
		{
			//	装備できる宝石が一つも無い
			emptyJewelListLabel.gameObject.SetActive(true);
			yield break;
		}

		emptyJewelListLabel.gameObject.SetActive(false);
		scrollViewDepth = _menuDepth - 1;	//親コンポーネントから-1(大中小)の深度にしないと他オブジェクトが出てこない

		//ジュエルの画像事前構築
		StartCoroutine(CreateJewelAtlas(_jewelList));

		// 表示用データ更新
		UpdateJewelListData(_jewelEquipCard , _jewelList);

		if(null == wrap)
			wrap = jewelList.GetComponentInChildren<GuardianWrapContent>();
		
		wrap.onInitializeItem	= JewelInit;
		// Indices run from 0 down to a negative value. For example, 20 jewels give minIndex -19
		// and maxIndex 0, and JewelInit turns the real index back into a data index with Math.Abs.
		wrap.minIndex	= (_jewelList.Count - 1) * -1;
		wrap.maxIndex	= 0;

		if(null == equipList)
			equipList = new List<GuardianJewelEquipList>();

		// Instantiates at most eight rows. For example, 3 jewels give 3 rows and 20 jewels give 8
		// rows.
		int loopCount = _jewelList.Count > listDrawCount ? listDrawCount : _jewelList.Count;
		GameObject go	= null;
		GuardianJewelEquipList	item = null;
		for(int i = 0 ; i < loopCount ; i++)
		{
			//	すでに描画済みかどうかをチェック
			bool isDup = equipList.Count > i;

			//	表示用オブジェクトがに対応する描画済みオブジェクトが存在していたらそれを、なかったら生成する
			if(isDup)
			{
				// Rows built by an earlier call are reused in place instead of being instantiated
				// again.
				go = equipList[i].gameObject;
			}
			else
			{
				go = GameObject.Instantiate(jewelListItemObj)	as	GameObject;
			}

			//	追加用オブジェクトが存在しない場合は飛ばす
			if(null == go)
				continue;

			//	描画済み出ない場合は描画用オブジェクトに追加
			if(!isDup)
				Util.Attach(wrap.transform, go.transform);

			//	コンポーネントの取得
			item = go.GetComponent<GuardianJewelEquipList>();

			//	追加用コンポーネントが存在しない場合は飛ばす
			if(null == item)
				continue;

			// Stacks rows downward by item size. For example, with an item size of 100, row 3 sits
			// at y = -300.
			go.transform.localPosition = new Vector3(0, (wrap.itemSize * -1) * i, 0.0f);
			// オブジェクトを表示
			go.SetActive(true);
			// Waits one frame after activation before naming and filling the row.
			yield return null;

			// 名前を付け直す
			item.name = i.ToString("000");

			// Row i shows the i-th jewel after sorting by sort_no, not in the caller's order. A
			// jewel absent from the equip dictionary gets a null card, meaning it is not equipped.
			Data_jewel jewel = dataJewelList[i];
			string name = GuardiansUtil.GetTexJewelName(jewel);
			StartCoroutine(item.Setup(jewel , equipCardDictionary.ContainsKey(jewel.usr_user_jewel_id) ? equipCardDictionary[jewel.usr_user_jewel_id] : null,atlasMgr.jewelAtlas.GetAtlas(name) , JewelItemClicked));
			
			//	表示用コンポーネントを取得しておく
			if(isDup)
			{
				equipList[i] = item;
			}
			else
			{
				equipList.Add(item);
			}

			wrap.SortAlphabetically();      // リストの名前ソート
			jewelList.ResetPosition();

			yield return null;
		}

		// Wrapping and recycling are enabled only when there are more than four rows.
		wrap.isUpdate	= equipList.Count > 4;
		wrap.SortAlphabetically();
		wrap.WrapContent();

		jewelList.restrictWithinPanel = true;
		jewelList.ResetPosition();
		
		yield break;
	}

	private void UpdateJewelListData(List<Data_card> _jewelEquipCard , List<Data_jewel> _jewelList)
	{
		// 装備しているカード情報の辞書
		if(null == equipCardDictionary)
			equipCardDictionary = new Dictionary<ulong, Data_card>();

		equipCardDictionary.Clear();

		foreach(Data_card card in _jewelEquipCard)
		{
			// Keys cards by the jewel they hold. Dictionary.Add throws if two cards share the same
			// jewel id.
			equipCardDictionary.Add(card.usr_user_jewel_id , card);
		}

		// 描画用データ更新
		if(null != dataJewelList)
		{
			dataJewelList.Clear();
			dataJewelList	= null;
		}
		dataJewelList = new List<Data_jewel>(_jewelList);
		dataJewelList.TrimExcess();

		//!< ジュエルをソート
		dataJewelList.Sort((x,y) => x.mst.sort_no.CompareTo(y.mst.sort_no));
	}
		
	/// <summary>
	/// Requires equipList to have been built by SetupJewelEquipList, and refreshes only the
	/// existing rows from the rebuilt equip dictionary.
	/// </summary>
	public void UpdateJewelList(List<Data_card> _jewelEquipCard , List<Data_jewel> _jewelList)
	{
		// 表示用データ更新
		UpdateJewelListData(_jewelEquipCard , _jewelList);
		for(int i = 0 ; i < equipList.Count ; i++)
		{
			equipList[i].UpdateData(equipCardDictionary);
		}
	}

	//データ初期化
	public void JewelInit(GameObject _go, int _wrapIndex, int _realIndex)
	{
		// Wrap indices are zero or negative, so the absolute value gives the data index. For
		// example, real index -5 selects dataJewelList[5], and indices past the end are ignored.
		int index = Math.Abs(_realIndex);
		if(dataJewelList.Count <= index)
			return;

		Data_jewel	dataJewel	= dataJewelList[index];

		Data_card card = equipCardDictionary.ContainsKey(dataJewel.usr_user_jewel_id) ? equipCardDictionary[dataJewel.usr_user_jewel_id] : null;

		string name = GuardiansUtil.GetTexJewelName(dataJewel);

		if(null == _go)
			return;
		// Renames the recycled row with the same zero-padded index so sorting stays consistent.
		_go.name = index.ToString("000");
		
		if(null == _go.GetComponent<GuardianJewelEquipList>())
			return;
		StartCoroutine(_go.GetComponent<GuardianJewelEquipList>().Setup(dataJewel , card , atlasMgr.jewelAtlas.GetAtlas(name) , JewelItemClicked));
	}

	//! ジュエルを装備ボタン
	public void JewelItemClicked(Data_jewel _jewel , Data_card _card)
	{
		// キーバリュー
		Hashtable prm = new Hashtable();

		prm["Before_Card"] = _card;
		prm["Select_Jewel"] = _jewel;

		callApiCallback(prm);
	}
}
