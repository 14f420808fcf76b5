/*
 * A supporter or friend row. Initialize fills the labels according to cd: mode 0 shows friend
 * points, mode 1 shows the follow state. It also creates a card under parent whose detail callback
 * opens MenuGuardianDetail and sets detail. When the row is enabled again after the detail view,
 * OnEnable undoes the tutorial and global-button changes. OnFriendClicked passes the supporter
 * data to the callback.
 */
using UnityEngine;
using System.Collections;
using System;

public class MenuSupporterItem : MenuListItem
{
	[Header("---カード生成用プレハブ")]
	[SerializeField]
	private GameObject cardDataPrefab;
	[SerializeField]
	private Transform parent;
	[SerializeField]
	private UILabel userName;
	[SerializeField]
	private UILabel rank;
	[SerializeField]
	private UILabel comment;
	[SerializeField]
	private UILabel jewelName;
	[SerializeField]
	private UILabel point;
	[SerializeField]
	private UISprite confirmSprite;
	[SerializeField]
	private UILabel followLabel;
	[SerializeField]
	private UISprite jewelSprite;

	[SerializeField]
	private ButtonLongPressCheckScroll longPress;

	private Action<Data_supporter> callBack;

	private Data_supporter mData;

	// 友達表示か友達申請か判定用intタイプ
	int cd;

	public bool clicked = false;

    bool detail = false;

    private void Start()
	{
		// Long press is set up here, but OnLongPress only writes a log line.
		longPress.Initalize();
		longPress.CheckLongPressInit(OnLongPress);
	}

    void OnEnable()
    {
        // Acts only after the detail view was opened from this row, and detail is cleared so this
        // runs once.
        if (!detail) return;

        detail = false;

        if (!TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End))
        {
            SingletonMonoBehaviour<MenuTutorial>.Instance.FriendDetailClose(cd);
        }
        if (cd == 1)
        {
            // In mode 1 this restores the global buttons that the detail callback locked down to
            // Back.
            SingletonMonoBehaviour<MenuUIRoot>.Instance.global.SetButtonActive(false, true, true);
            SingletonMonoBehaviour<MenuUIRoot>.Instance.global.LockGlobalTypeExcepting(MenuGlobal.eGlobalButton.None);
        }
    }

	public void Initialize(Action<Data_supporter> call, Data_supporter data, UIAtlas catras, UIAtlas jatras, int type = 0)
	{
		callBack = call;
		mData = data;
		cd = type;

		userName.text = data.user_name;
		// The bracketed codes are NGUI colour tags, and [-] ends the colour.
		rank.text = "[a6a6a6]" + Global.GetText("Common_Rank_Jp") + " : [-]" + data.user_lv;
		comment.text = "[bfbfbf]" + data.user_comment;

		switch (cd)
		{
			case 0:
				point.text = data.Support_Status_Detail() + "(" + data.friend_point + Global.GetText("Common_Point") + ")";
				break;
			case 1:
				point.text = data.Support_Status_Detail();
				if (mData.CheckFollow())
				{
					followLabel.text = Global.GetText("Friend_Follow_Already");
				}
				else
				{
					followLabel.text = Global.GetText("Friend_Follow_Not");
				}

				break;
			default:
				break;
		}

		string cardName = GuardiansUtil.GetTexCardName(data.card_data.mst_card_id);

        var cardDataObj = Instantiate(cardDataPrefab) as GameObject;

        // アトラス本体とテクスチャ名を送る
        Util.Attach(parent, cardDataObj.transform);
        MenuCardData cardData = cardDataObj.GetComponent<MenuCardData>();

        Action<MenuCardData> onDetail = (_cardData) =>
        {
            if (!TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End))
            {
                SingletonMonoBehaviour<MenuTutorial>.Instance.FriendDetailOpen(cd);
            }

            detail = true;

            Hashtable table = new Hashtable();
            table["Data_card"] = _cardData.GetData;
            table["eGuardianDetailPattern"] = eGuardianDetailPattern.Now;
            table["eDrawPattern"] = MenuGuardianDetail.eDrawPattern.Other_User;
            SingletonMonoBehaviour<MenuUIRoot>.Instance.LoadMenu("MenuGuardianDetail", table);

            if (cd == 1)
            {
                SingletonMonoBehaviour<MenuUIRoot>.Instance.global.SetButtonActive(true, false, true);
                SingletonMonoBehaviour<MenuUIRoot>.Instance.global.LockGlobalTypeExcepting(MenuGlobal.eGlobalButton.Back);
            }
        };
        // The onDetail callback runs when the created card asks for its detail view.
        cardData.Init(data.card_data, eSortType.Level, catras, cardName, null, onDetail);
        cardData.keySpriteEnable(false);

		// A jewel id of 0 hides the jewel sprite and name.
		if (data.card_data.mst_jewel_id != 0)
        {
			jewelSprite.atlas = jatras;
			jewelSprite.spriteName = GuardiansUtil.GetTexJewelName(data.card_data.mst_jewel_id);
			jewelName.text = data.card_data.mstJewel.jewel_name;
        }
        else
        {
           jewelSprite.gameObject.SetActive(false);
           jewelName.gameObject.SetActive(false);
        }
	}

	public void OnFriendClicked()
	{
		clicked = true;

		// In mode 1, supporters who are already followed do not trigger the callback, although
		// clicked is still set.
		if (cd == 1 && mData.CheckFollow())
		{
			return;
		}
		// もし、親のScrollViewのFrictionをnullにして内容を表示したらListは止まる
		// 大丈夫だ。コールバックを使って表示する
		if (callBack != null)
		{
			callBack.Invoke(mData);
		}
	}

	// ロングタップ時
	public void OnLongPress()
	{
		Debug.Log("ロングタップした");
	}

	public void UnVisibleConfirmSprite()
	{
		confirmSprite.gameObject.SetActive(false);

		// With the confirm sprite hidden, the point label moves to y -20.
		var pos = point.transform.localPosition;
		pos.y = -20;
		point.transform.localPosition = pos;
	}
}
