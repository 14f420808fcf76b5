/*
 * Confirms the sub slot of a deck. Start reads the deck number and button number handed over
 * through LastData. When mypage data exists, it fills the deck list in Sub mode and shows the deck
 * number, counted from 1, with the size of the chosen sub slot. btnNum is static, so the selected
 * slot is shared across instances. OnSubClicked switches the slot based on the clicked button's
 * name and redraws, and OnEnable redraws the deck when the menu becomes active again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuGuardianSubConfirmation : MenuBehaviour
{
	[HeaderAttribute("---トップ位置")]
	[SerializeField]
	private Transform tsTop;

	[SerializeField]
	[HeaderAttribute("---デッキリスト")]
	private MenuDeckSelect deckSelect;

	[SerializeField]
	private MenuItemSelect itemSelect;

	[SerializeField]
	private GameObject button;

	private uint deckNo;

	private List<string> save_item_id;

	private Action<int> mButtonCallBack;

	private void Awake()
	{
		base.Awake();
	}

	private void Start()
	{
		base.Start();
		this.menuRoot.PushMenu(this, null, true);
		this.exitCallback = new Action<Action>(this.ExitCallback);
		this.header = UtilText.GetText("Guardian_Sub_Confirmation_title");
		this.menuRoot.global.SetHeader(this.header);
		// These casts unbox, so LastData must return boxed uint values; any other type throws.
		MenuGuardianSubConfirmation.btnNum = (uint)this.menuRoot.LastData("buttonNo");
		this.deckNo = (uint)this.menuRoot.LastData("deckNo");
		if (this.menuRoot.global.mypage != null)
		{
			this.deckNo = (uint)this.menuRoot.LastData("deckNo");
			this.deckSelect.Initialize(this.menuRoot.global.mypage.deck_list, null, this.deckNo, null, DeckDrawPattern.Sub, this.menuRoot.global.mypage.user_data.max_cost, null);
			// The deck number is shown counted from 1, so deckNo 0 displays as 1.
			SingletonMonoBehaviour<MenuUIRoot>.Instance.global.DrawDeckNo((int)(this.deckNo + 1u));
			this.menuRoot.global.mypage.deck_list[(int)this.deckNo].SetSubCard(null);
			// Displays the length of the selected sub slot's array in this deck.
			string text = this.menuRoot.global.mypage.deck_list[(int)this.deckNo].sub[(int)MenuGuardianSubConfirmation.btnNum].Length.ToString();
			SingletonMonoBehaviour<MenuUIRoot>.Instance.global.DrawSubNo(text, true);
		}
	}

	public static uint btnNum { get; set; }

	private void Update()
	{
	}

	private void OnEnable()
	{
		if (this.menuRoot.global.mypage != null)
		{
			this.menuRoot.global.DrawCardCount(false);
			SingletonMonoBehaviour<MenuUIRoot>.Instance.global.DrawDeckNo((int)(this.deckNo + 1u));
			base.StartCoroutine(this.deckSelect.ResetDeck(this.menuRoot.global.mypage.deck_list, this.deckNo, null, false));
		}
	}

	public void OnDeckSelected(int _newIndex)
	{
		// Selecting the deck that is already current changes nothing.
		if ((int)this.deckNo == _newIndex)
		{
			return;
		}
		this.deckNo = (uint)_newIndex;
	}

	public void OnSubClicked()
	{
		SoundManager.PlaySE(6u, false);
		// The slot index is the text after the first underscore in the clicked button's name, so
		// "sub_2" gives 2. A name without an underscore or a number there throws.
		byte b = byte.Parse(UIButton.current.name.Split(new char[]
		{
			'_'
		})[1]);
		// Reselecting the current slot returns early without redrawing.
		if (MenuGuardianSubConfirmation.btnNum == b)
		{
			return;
		}
		MenuGuardianSubConfirmation.btnNum = (uint)b;
		base.StartCoroutine(this.deckSelect.ResetDeck(this.menuRoot.global.mypage.deck_list, this.deckNo, null, false));
		this.menuRoot.global.mypage.deck_list[(int)this.deckNo].SetSubCard(null);
		string text = this.menuRoot.global.mypage.deck_list[(int)this.deckNo].sub[(int)MenuGuardianSubConfirmation.btnNum].Length.ToString();
		SingletonMonoBehaviour<MenuUIRoot>.Instance.global.DrawSubNo(text, true);
	}

	public void ExitCallback(Action _end)
	{
		this.menuRoot.global.DrawCardCount(false);
		// Clears the card count and the title before running the exit continuation, when one is
		// given.
		this.menuRoot.global.DrawTitle(false, string.Empty);
		if (_end != null)
		{
			_end();
		}
	}
}
