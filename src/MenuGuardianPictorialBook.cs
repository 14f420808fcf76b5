/*
 * Shows the guardian card book. Start pushes the menu, restores sort and filter settings from
 * PlayerPrefs, requests the user's book entries and polls until they arrive. It then builds the
 * book's card list, the atlases and the list view. Each list cell is styled by CardCheck, which
 * looks up the book entry by card id: cards without an entry show as blanks, and entries not owned
 * are greyed. Tapping or pressing a registered card opens the detail menu and records its id. When
 * this menu is enabled again, Wait clears that entry's new flag and refreshes the list. Sort and
 * filter choices are saved back to PlayerPrefs and rebuild the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuGuardianPictorialBook : MenuBehaviour
{
	[HeaderAttribute("---前面パネル")]
	[SerializeField]
	private UIPanel frontPanel;

	[HeaderAttribute("---リストパネル")]
	[SerializeField]
	private UIPanel listPanel;

	[HeaderAttribute("---図鑑用リスト")]
	[SerializeField]
	private GuardianBookList bookList;

	[SerializeField]
	[HeaderAttribute("---ソート&フィルタ用プレハブ")]
	private GameObject menuGuardianSortFilterPrefab;

	private MenuGuardianSortFilter sortFilter;

	private UIAtlas blankAtlas;

	/// <summary>
	/// Entries from book/cardList; a card with an entry here is registered in the book, and
	/// have_flag marks whether it is owned.
	/// </summary>
	private List<Data_book> dataBookList = new List<Data_book>();

	/// <summary>
	/// Copy of the master cards with nonzero sort_no; its count is the book total shown in the
	/// header.
	/// </summary>
	private List<mst_card> workMstCardList;

	/// <summary>
	/// Set by the API callback; Start polls it each frame.
	/// </summary>
	private bool isApiFinish;

	/// <summary>
	/// Set after the list is built. OnEnable does nothing before then, because workMstCardList is
	/// still null.
	/// </summary>
	private bool isInit;

	/// <summary>
	/// Set when a detail menu is opened from this list, so OnEnable knows to refresh on return.
	/// </summary>
	private bool isDetail;

	private ulong mstCardId;

	private SortFilterGroup group;

	private void Awake()
	{
		base.Awake();
	}

	private IEnumerator Start()
	{
		base.Start();
		this.menuRoot.PushMenu(this, null, true);
		this.group = new SortFilterGroup();
		// A missing sortType reads as 0, and missing bit strings fall back to 63 and 4095, which
		// have the low 6 and 12 bits set. uint.Parse throws if a stored string is not a number.
		this.group.sortType = (eSortType)PlayerPrefs.GetInt("sortType");
		this.group.elementBit = uint.Parse(PlayerPrefs.GetString("elementBit", 63.ToString()));
		this.group.weaponBit = uint.Parse(PlayerPrefs.GetString("weaponBit", 4095.ToString()));
		this.header = UtilText.GetText("Common_Book");
		this.menuRoot.global.SetHeader(this.header);
		this.exitCallback = new Action<Action>(this.Exit);
		// Orders the panels so that the list sits above the menu panel and the front panel above
		// the list.
		this.listPanel.depth = this.panel.depth + 1;
		this.frontPanel.depth = this.listPanel.depth + 1;
		Hashtable _param = new Hashtable();
		_param["usr_user_id"] = Global.user.id;
		Api.Request("book/cardList", _param, delegate(object result)
		{
			DataBase dataBase = new DataBase(result);
			this.dataBookList = dataBase.CreateList<Data_book>("book_card_list", null);
			this.isApiFinish = true;
		}, null, null);
		while (!this.isApiFinish)
		{
			yield return null;
		}
		if (this.workMstCardList != null)
		{
			this.workMstCardList.Clear();
			this.workMstCardList.TrimExcess();
			this.workMstCardList = null;
		}
		// ToArray copies the master list, so the RemoveAll below leaves the master data untouched.
		this.workMstCardList = new List<mst_card>(Global.master<mst_card>().list.ToArray());
		this.workMstCardList.RemoveAll((mst_card n) => n.sort_no == 0UL);
		this.workMstCardList.TrimExcess();
		// Shows the registered count against the book total, for example 40 entries out of 300
		// cards.
		this.menuRoot.global.DrawBookCount(true, this.dataBookList.Count, this.workMstCardList.Count);
		// Collects the master record for each book entry, in book order; entries whose id is not
		// in the work list are skipped. The result is passed to CreatePossessionCardAtlas.
		List<mst_card> temp = new List<mst_card>();
		using (List<Data_book>.Enumerator enumerator = this.dataBookList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Data_book bookData = enumerator.Current;
				mst_card mstCard = this.workMstCardList.FirstOrDefault((mst_card n) => n.mst_card_id == bookData.mst_card_id);
				if (mstCard != null)
				{
					temp.Add(mstCard);
				}
			}
		}
		// The blank atlas has to exist before the list is built, because the list creation takes
		// it as an argument.
		yield return base.StartCoroutine(this.CreateBlankCardAtlas());
		this.bookList.CreatePossessionCardAtlas(temp);
		yield return base.StartCoroutine(this.bookList.CreateGuradianList(this.CreateDefaultMstCardList(), null, this.blankAtlas, new Action<MenuCardData>(this.OnTap), new Action<MenuCardData>(this.OnPress), new Action<MenuCardData>(this.CardCheck)));
		this.isInit = true;
		yield break;
	}

	private void OnDestroy()
	{
		this.blankAtlas = null;
		this.menuRoot.global.DrawCardCount(false);
	}

	private void OnEnable()
	{
		if (!this.isInit)
		{
			return;
		}
		this.menuRoot.global.DrawBookCount(true, this.dataBookList.Count, this.workMstCardList.Count);
		if (this.isDetail)
		{
			base.StartCoroutine(this.Wait());
		}
	}

	private IEnumerator Wait()
	{
		// Polls every frame until the menu's x scale reaches 1, then clears the opened card's new
		// flag.
		while (base.transform.localScale.x < 1f)
		{
			yield return null;
		}
		this.isDetail = false;
		Data_book book = this.dataBookList.FirstOrDefault((Data_book n) => n.mst_card_id == this.mstCardId);
		if (book != null)
		{
			book.new_flag = false;
		}
		// Rebuilds from the full work list so CardCheck reads the updated new_flag.
		this.bookList.UpdateDataCardlist(this.workMstCardList);
		yield break;
	}

	private List<mst_card> CreateDefaultMstCardList()
	{
		SortFilterLogic_MstCard sortFilterLogic_MstCard = new SortFilterLogic_MstCard(this.workMstCardList);
		// Filters and sorts the work list with the saved element bits, weapon bits and sort type.
		sortFilterLogic_MstCard.LogicStart(this.group.GetElementBit(), this.group.GetWeaponBit(), this.group.sortType);
		return sortFilterLogic_MstCard.cardList;
	}

	public IEnumerator CreateBlankCardAtlas()
	{
		List<string> nameList = new List<string>();
		nameList.Add("blank_card");
		this.atlasMgr.CreateBlankCardAtlas();
		yield return base.StartCoroutine(this.atlasMgr.AddTexBlankCardAtlas(nameList));
		this.blankAtlas = this.atlasMgr.blankAtlas.GetAtlas("blank_card");
		yield break;
	}

	public void OnTap(MenuCardData _cardData)
	{
		// Only registered cards open the detail menu; blank cards ignore taps. OnPress does the
		// same without the sound.
		Data_book book = this.dataBookList.FirstOrDefault((Data_book n) => n.mst_card_id == _cardData.card_id);
		if (book == null)
		{
			return;
		}
		SoundManager.PlaySE(38u, false);
		Hashtable hashtable = new Hashtable();
		hashtable["mst_card_id"] = _cardData.card_id;
		hashtable["eGuardianDetailPattern"] = eGuardianDetailPattern.Init;
		this.menuRoot.LoadMenu("MenuGuardianDetail", hashtable);
		this.mstCardId = _cardData.card_id;
		this.isDetail = true;
	}

	public void OnPress(MenuCardData _cardData)
	{
		Data_book book = this.dataBookList.FirstOrDefault((Data_book n) => n.mst_card_id == _cardData.card_id);
		if (book == null)
		{
			return;
		}
		Hashtable hashtable = new Hashtable();
		hashtable["mst_card_id"] = _cardData.card_id;
		hashtable["eGuardianDetailPattern"] = eGuardianDetailPattern.Init;
		this.menuRoot.LoadMenu("MenuGuardianDetail", hashtable);
		this.mstCardId = _cardData.card_id;
		this.isDetail = true;
	}

	public void CardCheck(MenuCardData _cardData)
	{
		Data_book book = this.dataBookList.FirstOrDefault((Data_book n) => n.mst_card_id == _cardData.card_id);
		// Status display follows the current sort type for both registered and blank cards.
		_cardData.SetStatusData(this.group.sortType, false);
		if (book != null)
		{
			_cardData.newSpriteEnable(book.new_flag);
			_cardData.isBookBlankData = false;
			_cardData.isWeaponIconActive = true;
			_cardData.isElementFrameActive = true;
			_cardData.statusLabelEnable = true;
			// Registered but not owned cards, along with their jewel and key sprites, are tinted
			// gray; owned cards stay white.
			_cardData.CardColor = ((!book.have_flag) ? Color.gray : Color.white);
			_cardData.jewelSprite.color = ((!book.have_flag) ? Color.gray : Color.white);
			_cardData.keySprite.color = ((!book.have_flag) ? Color.gray : Color.white);
		}
		else
		{
			_cardData.newSpriteEnable(false);
			_cardData.isBookBlankData = true;
			_cardData.isWeaponIconActive = false;
			_cardData.isElementFrameActive = false;
			_cardData.CardColor = Color.white;
			_cardData.jewelSprite.color = Color.white;
			_cardData.keySprite.color = Color.white;
		}
	}

	public void OnSortFilterClicked()
	{
		// The sort and filter panel is created on the first click, attached under the global UI,
		// and reused afterwards.
		if (this.sortFilter == null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(this.menuGuardianSortFilterPrefab) as GameObject;
			Util.Attach(this.menuRoot.global.transform, gameObject.transform);
			this.sortFilter = gameObject.GetComponent<MenuGuardianSortFilter>();
		}
		if (this.sortFilter != null)
		{
			// With mypage data present, Open receives the current group and work list. Its
			// callback stores the chosen settings and rebuilds the list from a copy of the edited
			// cards. Without mypage data, the panel is only reopened.
			if (this.menuRoot.global.mypage != null)
			{
				this.sortFilter.Open(this.group, this.workMstCardList, delegate(List<mst_card> _editCardList, SortFilterGroup _group)
				{
					this.group = _group;
					PlayerPrefs.SetInt("sortType", (int)_group.sortType);
					PlayerPrefs.SetString("elementBit", _group.elementBit.ToString());
					PlayerPrefs.SetString("weaponBit", _group.weaponBit.ToString());
					List<mst_card> param = new List<mst_card>(_editCardList.ToArray());
					base.StartCoroutine(this.bookList.ResetGuradianList(param, null, this.blankAtlas, _group.sortType, new Action<MenuCardData>(this.OnTap), new Action<MenuCardData>(this.OnPress), new Action<MenuCardData>(this.CardCheck)));
				});
			}
			else
			{
				this.sortFilter.OnOpen();
			}
		}
	}

	public void Exit(Action _end)
	{
		this.menuRoot.global.DrawCardCount(false);
		if (_end != null)
		{
			_end();
		}
	}

	private void Update()
	{
	}
}
