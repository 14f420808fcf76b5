/*
 * One row of the friend list: shows a supporter's name, rank, comment, follow status, time since
 * last login, a card thumbnail and a jewel icon, and passes taps to the list that owns it. The
 * list calls Initialize when it binds a supporter, and calls UpdateData again once missing atlases
 * are loaded. Follow and UnFollow change the supporter's follow code and relabel the row.
 * follow_cd is copied from mData at each of these steps and drives CheckFollow and CheckFollower.
 */
using UnityEngine;
using System.Collections;
using System;

public class MenuFriendListItem : MenuListItem
{
    [SerializeField]
    [Header("---カード生成用プレハブ")]
    private GameObject cardDataPrefab;
    [SerializeField]
    [Header("---カード配置位置Transform")]
    private Transform parent;
    [SerializeField]
    [Header("---ユーザー名Label")]
    private UILabel userName;
    [SerializeField]
    [Header("---ユーザーランクLabel")]
    private UILabel rank;
    [SerializeField]
    [Header("---ユーザーコメントLabel")]
    private UILabel comment;
    [SerializeField]
    [Header("---ジュエルアイコンSprite")]
    private UISprite jewelSprite;
    [SerializeField]
    [Header("---ジュエル名Label")]
    private UILabel jewelName;
    [SerializeField]
    [Header("---前回ログイン時間Label")]
    private UILabel loginTime;
    [SerializeField]
    [Header("---フォロー状態Label")]
    private UILabel followLabel;
    [SerializeField]
    [Header("---長押し判定クラス")]
    private ButtonLongPressCheckScroll longPress;

    /// <summary>
    /// The list's tap handler, set in Initialize and called from OnFriendClicked.
    /// </summary>
    private Action<MenuFriendListItem> callBack;

    private byte follow_cd;

    //今選択してるかどうか
    public bool clicked;

    private GameObject cardObject;

    /// <summary>
    /// The list compares this by reference to decide whether a row must be rebound.
    /// </summary>
    public Data_supporter mData { get; private set; }

    /// <summary>
    /// The row's position in the list's friendList, used to remove it and kept current through
    /// SetIndex.
    /// </summary>
    public int listIndex { get; private set; }

    private void Start()
    {
        longPress.Initalize();
        longPress.CheckLongPressInit(OnLongPress);
    }

    public void Initialize(Action<MenuFriendListItem> call, Data_supporter data, UIAtlas catras, UIAtlas jatras, int index)
    {
        callBack = call;
        listIndex = index;
        UpdateData(data, catras, jatras);
    }

    public void SetIndex(int index)
    {
        listIndex = index;
    }

    public void UpdateData(Data_supporter data, UIAtlas catras, UIAtlas jatras)
    {
        mData = data;
        follow_cd = data.follow_cd;
        userName.text = data.user_name;
        rank.text = string.Format("{0}", data.user_lv);
        comment.text = data.user_comment;
        followLabel.text = Data_supporter.Support_Status_Detail(follow_cd);

        string cardName = GuardiansUtil.GetTexCardName(data.card_data.mst_card_id);

        // The card object is created on the first bind and reused on later rebinds.
        if (cardObject == null)
        {
            cardObject = (Instantiate(cardDataPrefab) as GameObject);
            Util.Attach(parent, cardObject.transform);
        }

        // With no card atlas the card is hidden until UpdateData runs again with one.
        if (catras != null)
        {
            cardObject.SetActive(true);
            var cardData = cardObject.GetComponent<MenuCardData>();

            // Tapping the card opens the guardian detail menu in the mode for another user's card.
            cardData.Init(data.card_data, eSortType.Level, catras, cardName, null, 
                _cardData => {
                    Hashtable hash = new Hashtable();

                    hash["Data_card"] = _cardData.GetData;
                    hash["eGuardianDetailPattern"] = eGuardianDetailPattern.Now;
                    hash["eDrawPattern"] = MenuGuardianDetail.eDrawPattern.Other_User;
                    SingletonMonoBehaviour<MenuUIRoot>.Instance.LoadMenu("MenuGuardianDetail", hash);
                }
            ,false);

            cardData.keySpriteEnable(false);
        }
        else
        {
            cardObject.SetActive(false);
        }

        //前回ログイン時間
        TimeSpan la_login = DateTime.Now - data.last_login_date;

        // Shows the largest nonzero unit: 1 day 3 hours shows days, 2 hours 10 minutes shows
        // hours, 7 minutes shows minutes, and under 5 minutes shows the recent text.
        if (la_login.Days > 0)
        {
            loginTime.text = string.Format(UtilText.GetText("Common_Day_Ago", "{0}日前"), la_login.Days);
        }
        else if (la_login.Hours > 0)
        {
            loginTime.text = string.Format(UtilText.GetText("Common_Hours_Ago", "{0}時間前"), la_login.Hours);
        }
        else if (la_login.Minutes >= 5)
        {
            loginTime.text = string.Format(UtilText.GetText("Common_Minutes_Ago", "{0}分前"), la_login.Minutes);
        }
        else
        {
            loginTime.text = UtilText.GetText("Common_Little_While_Ago", "さっき");
        }

        //ジュエル処理
        if (data.card_data.mst_jewel_id != 0)
        {
            // The jewel name is shown even without an atlas; only the icon depends on jatras.
            jewelName.gameObject.SetActive(true);
            jewelName.text = data.card_data.mstJewel.jewel_name;

            if (jatras != null)
            {
                jewelSprite.gameObject.SetActive(true);
                jewelSprite.atlas = jatras;
                jewelSprite.spriteName = GuardiansUtil.GetTexJewelName(data.card_data.mst_jewel_id);
            }
            else
            {
                jewelSprite.gameObject.SetActive(false);
            }
        }
        else
        {
            jewelSprite.gameObject.SetActive(false);
            jewelName.gameObject.SetActive(false);
        }
    }

    //フォローする
    public void Follow()
    {
        // Copies the new code back so CheckFollow and the label match the supporter.
        mData.Follow();
        follow_cd = mData.follow_cd;
        followLabel.text = Data_supporter.Support_Status_Detail(follow_cd);
    }

    //フォロー解除
    public void UnFollow()
    {
        mData.UnFollow();
        follow_cd = mData.follow_cd;
        followLabel.text = Data_supporter.Support_Status_Detail(follow_cd);
    }

    public void OnFriendClicked()
    {
        // Sets the click flag and plays sound 5 before calling the list.
        clicked = true;
        SoundManager.PlaySE(5);

        if (callBack != null)
        {
            callBack(this);
        }
    }

    public void OnLongPress()
    {
        Debug.Log("ロングタップした");
    }

    //フォローしている
    public bool CheckFollow()
    {
        // Reads the cached code, which Follow and UnFollow keep in sync with mData.
        return Data_supporter.CheckFollow(follow_cd);
    }

    //フォローされている
    public bool CheckFollower()
    {
        return Data_supporter.CheckFollower(follow_cd);
    }

}
