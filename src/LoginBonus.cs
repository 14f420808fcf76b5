/*
 * Shows the player's pending login bonuses one at a time, then opens my page. Start pushes the
 * menu and requests "user/loginBonus", and the response's clusters go into loginBonusList.
 * CreateDispData takes the first enabled cluster, builds a texture atlas for its present icons,
 * and fills either the daily layout (loginBonusCd 1) or the event layout. Each OK press runs
 * CreateDispData again on what remains. Once no enabled cluster is left, or the request fails, the
 * screen fades out and MenuMypage loads with a reset flag. AddEx supports the atlas step by
 * keeping the first code stored for each icon name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class LoginBonusEx
{
    /// <summary>
    /// Adds only when the key is absent, so the first code for a key wins and a duplicate is
    /// skipped instead of throwing as Dictionary.Add would.
    /// </summary>
    public static void AddEx(this Dictionary<string, uint> _dictionary, string _key, uint _code)
    {
        if (_dictionary.ContainsKey(_key))
        {
            return;
        }
        _dictionary.Add(_key, _code);
    }
}

public class LoginBonus : MenuBehaviour
{
    [Header("---共通パラメータ")]
    [SerializeField]
    private Transform listTop;
    [SerializeField]
    private Transform listButtom;

    /// <summary>
    /// Clusters still to show; CreateDispData removes each shown cluster along with any disabled
    /// ones before it.
    /// </summary>
    private List<Data_login_bonus_cluster> loginBonusList;
    private Data_login_bonus_cluster dispLoginBonus;
    /// <summary>
    /// Maps icon name to present code for the atlas. It is never cleared, so entries from earlier
    /// clusters stay in later atlas builds.
    /// </summary>
    private Dictionary<string, uint> codeDictionary = new Dictionary<string, uint>();

    [Header("---共通表示項目")]
    [SerializeField]
    private UILabel lblTitleType;
    [SerializeField]
    private UILabel[] lblTitleNames;
    [SerializeField]
    private UILabel lblGetMessage;
    [SerializeField]
    private UILabel lblBtnNext;

    [Header("---デイリーログインボーナス専用表示項目")]
    [SerializeField]
    private GameObject dailyLoginBonus;
    [SerializeField]
    private EventLoginBonusListItem getDailyLoginBonus;

    [Header("---イベントログインボーナス専用表示項目")]
    [SerializeField]
    private GameObject eventLoginBonus;
    [SerializeField]
    private EventLoginBonusListItem orgLoginBonusListItem;
    [SerializeField]
    private MenuList eventLoginBonusList;

    [SerializeField]
    private UILabel lblNextSpecialDay;
    [SerializeField]
    private UILabel lblEndDate;
    [SerializeField]
    private EventLoginBonusListItem nextSpecialLoginBonus;

    [SerializeField]
    private UICenterOnChild centerChild;

    /// <summary>
    /// Keeps OnClickNext from starting CreateDispData twice; it is cleared after each new bonus is
    /// set up.
    /// </summary>
    private bool isNextButtonClick;

    private void Awake()
    {
        // Instant fade to black, so nothing shows until CreateDispData fades a bonus in.
        Fade.Out(0f, Color.black);

        base.Awake();
    }

    void Start()
    {
        isMenuDisp = false;
   
       
        base.Start();

        menuRoot.PushMenu(this);

        // The flow starts here; like CreateDispData inside the response callback, this coroutine
        // is started by name.
        StartCoroutine("InitEventLogiBonusList");
    }
    void Update()
    {
    }

    /// <summary>
    /// ログインボーナス情報の取得(ここから処理が開始される)
    /// </summary>
    private IEnumerator InitEventLogiBonusList()
    {
        //WebRequstで情報取得する
        Hashtable req_hash = new Hashtable();
        req_hash["usr_user_id"] = Global.user.id;
        // The result arrives through callbacks; this coroutine itself only waits one frame and
        // ends.
        Api.Request("user/loginBonus", req_hash,
                // 正常時のコールバック
                response =>
                {
                    Api_user_login_bonus loginBonusData = new Api_user_login_bonus(response);

                    loginBonusList = loginBonusData.loginBonusClusterList;
                    StartCoroutine("CreateDispData");

                    // Sets the flag GetUpdate reads to route to MenuMypage instead of LoginBonus.
                    Global.isLoginBonus = true;
                },
                apiUserLoginBonusFailed);

        yield return null;
    }

    /// <summary>
    /// ログインボーナスの表示データ作成
    /// </summary>
    private IEnumerator CreateDispData()
    {
        dispLoginBonus = null;
        int i = 0;
        // Finds the first enabled cluster, leaving i at its index.
        for (; i < loginBonusList.Count; i++)
        {
            if (!loginBonusList[i].isEnable)
            {
                continue;
            }

            dispLoginBonus = loginBonusList[i];
            break;
        }

        if (dispLoginBonus != null)
        {
            Fade.In(0.5f, Color.black);

            // Example: for [disabled, enabled A, enabled B], i is 1, so RemoveRange(0, 2) drops
            // the disabled entry and A, leaving B for the next OK press.
            loginBonusList.RemoveRange(0, (1 + i));

            // The atlas must be complete before the Init methods run, since they look up icons in
            // it by name.
            yield return StartCoroutine(CreateLoginBonusAtlas());

            BaseLoginBonusInit();

            if (dispLoginBonus.loginBonusCd == 1)
            {
                DailyLoginBonusInit();
            }
            else
            {
                EventLoginBonusInit();
            }

            isNextButtonClick = false;
        }
        else
        {
            // No enabled cluster remains, or the list was empty: fade out, then load my page when
            // the fade ends. isNextButtonClick stays true, so further presses are ignored.
            Fade.Out(0.5f, Color.black);

            StartCoroutine(NextCoroutine());
        }
    }

    /// <summary>
    /// 全種類のログインボーナス共通の初期化
    /// </summary>
    private void BaseLoginBonusInit()
    {
        // todayNormalLoginBonus is read here without a null check, so every shown cluster must
        // have it.
        lblGetMessage.text = dispLoginBonus.todayNormalLoginBonus.message;
        GuardiansUtil.SetLabelM(lblBtnNext, UtilText.GetText("PopUp_Ok", "OK"), UtilColor.Black);
    }

    /// <summary>
    /// デイリーログインボーナスの初期化
    /// </summary>
    private void DailyLoginBonusInit()
    {
        dailyLoginBonus.SetActive(true);
        eventLoginBonus.SetActive(false);

        // タイトル部分のテキスト設定
        GuardiansUtil.SetLabelM(lblTitleType, UtilText.GetText("LoginBonus_DailyTitle", "デイリー"));
        // Both title labels get the same text.
        GuardiansUtil.SetLabelLL(lblTitleNames[0], dispLoginBonus.loginBonusTitle);
        GuardiansUtil.SetLabelLL(lblTitleNames[1], dispLoginBonus.loginBonusTitle);
        
        // 本日もらえるログインボーナスの設定
        Data_user_login_bonus user_login_bonus = dispLoginBonus.todayNormalLoginBonus;
        if (user_login_bonus != null)
        {
            // The present code is cast to the icon type to choose the name, and the atlas is
            // looked up by that name.
            string name = GetLoginBonusName((EventLoginBonusListItem.eIconType)user_login_bonus.presentCd, user_login_bonus.presentId);
            UIAtlas atlas = atlasMgr.loginBonusAtlas.GetAtlas(name);

            getDailyLoginBonus.SetType(user_login_bonus.presentCd);
            getDailyLoginBonus.Initialize(atlas, nextSpecialLoginBonus.gameObject.transform, name, 0, true, true, true);
        }
    }

    /// <summary>
    /// イベントログインボーナスの初期化
    /// </summary>
    private void EventLoginBonusInit()
    {
        dailyLoginBonus.SetActive(false);
        eventLoginBonus.SetActive(true);

        GuardiansUtil.SetLabelM(lblTitleType, UtilText.GetText("LoginBonus_Limited_Time", "期間限定"));
        GuardiansUtil.SetLabelLL(lblTitleNames[0], dispLoginBonus.loginBonusTitle);
        GuardiansUtil.SetLabelLL(lblTitleNames[1], dispLoginBonus.loginBonusTitle);

        int listItemIndex = 0;

        int status = -1;

        // DateTime.MinValue means there is no end date, so the whole end-date group (the label's
        // parent) is hidden.
        if (dispLoginBonus.endDate == DateTime.MinValue)
        {
            lblEndDate.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            // With the default formats, an end on March 15 at 18:30 reads "3月15日 18:30 まで". The
            // trailing text sits inside the custom format string and is copied literally.
            lblEndDate.text =
                string.Format(UtilText.GetText("Common_Month_Day", "{0}月{1}日"), dispLoginBonus.endDate.Month, dispLoginBonus.endDate.Day) + " "
                + dispLoginBonus.endDate.ToString(UtilText.GetText("Common_Time_Minutes", "HH:mm") + " " + UtilText.GetText("Common_Limited", "まで"));
        }

        eventLoginBonusList.Initialize<EventLoginBonusListItem>(this, listTop, listButtom, orgLoginBonusListItem, dispLoginBonus.normalLoginBonusList.Count,
            (item, cnt) =>
        {
            // Each item is filled from normalLoginBonusList[cnt] and numbered cnt + 1. Its two
            // flags compare that day's login count with today's: one for at or before today, one
            // for exactly today.
            Data_user_login_bonus user_login_bonus = dispLoginBonus.normalLoginBonusList[cnt];
            Data_user_login_bonus today_bonus = dispLoginBonus.todayNormalLoginBonus;

            string name = GetLoginBonusName((EventLoginBonusListItem.eIconType)user_login_bonus.presentCd, user_login_bonus.presentId);
            UIAtlas atlas = atlasMgr.loginBonusAtlas.GetAtlas(name);

            item.SetType(user_login_bonus.presentCd);
            item.Initialize(atlas, this.eventLoginBonusList.transform, name, (uint)(cnt + 1), (user_login_bonus.loginBonusCount <= today_bonus.loginBonusCount) ? true : false, false,
                (user_login_bonus.loginBonusCount == today_bonus.loginBonusCount)
            );

            if (user_login_bonus.loginBonusCount == today_bonus.loginBonusCount)
            {
                // listItemIndex ends as the index of today's entry, or 0 if none matches; the
                // scroll below uses it.
                listItemIndex = cnt;
            }

            if (listItemIndex < today_bonus.loginBonusCount - 4)
            {
                status = 0;
            }
            else
            {
                status = 0;
            }
        });

        

        // The handler is assigned only once, so repeated bonuses don't stack handlers; it disables
        // centering when centering finishes.
        if (this.centerChild.onFinished == null) this.centerChild.onFinished = delegate() { centerChild.enabled = false; };
        
        

        switch (status)
        {
            case 0:
                // Centering is turned off so it does not pull the list away from the spring
                // target.
                centerChild.enabled = false;
                UIScrollView scrollView = eventLoginBonusList.GetComponentInChildren<UIScrollView>();
                // Springs the panel to x = -238 - 125 * listItemIndex at strength 8; for example,
                // index 3 gives -613.
                SpringPanel.Begin(scrollView.panel.cachedGameObject, new Vector3(-238 + (-125 * listItemIndex), scrollView.transform.position.y, 1), 8);
                break;
            case 1:
                centerChild.enabled = false;
                UIScrollView scrollView2 = eventLoginBonusList.GetComponentInChildren<UIScrollView>();
                // Pins the content to its right edge and resets the position, which shows the end
                // of the list.
                scrollView2.contentPivot = UIWidget.Pivot.Right;
                scrollView2.ResetPosition();
                break;
            default:
                break;
        }



        // 次回の貰えるスペシャルログインボーナスの設定
        Data_user_login_bonus next_bonus = dispLoginBonus.neerSpecialLoginBonus;
        if (next_bonus != null)
        {
            string name = GetLoginBonusName((EventLoginBonusListItem.eIconType)next_bonus.presentCd, next_bonus.presentId);
            UIAtlas atlas = atlasMgr.loginBonusAtlas.GetAtlas(name);

            nextSpecialLoginBonus.SetType(next_bonus.presentCd);
            nextSpecialLoginBonus.Initialize(atlas, nextSpecialLoginBonus.gameObject.transform, name, 0, false, false, true);

            // Days until the next special reward: a count of 10 against today's 7 shows 3.
            lblNextSpecialDay.text = (next_bonus.loginBonusCount - dispLoginBonus.todayNormalLoginBonus.loginBonusCount).ToString();
        }
        else
        {
            // With no upcoming special, today's special fills the slot when present, and the day
            // difference is measured against today's normal count.
            if (dispLoginBonus.todaySpecialLoginBonus != null)
            {
                Data_user_login_bonus today_bonus = dispLoginBonus.todaySpecialLoginBonus;
                string name = GetLoginBonusName((EventLoginBonusListItem.eIconType)today_bonus.presentCd, today_bonus.presentId);
                UIAtlas atlas = atlasMgr.loginBonusAtlas.GetAtlas(name);

                nextSpecialLoginBonus.SetType(today_bonus.presentCd);
                nextSpecialLoginBonus.Initialize(atlas, nextSpecialLoginBonus.gameObject.transform, name, 0, true, false, true);

                lblNextSpecialDay.text = (today_bonus.loginBonusCount - dispLoginBonus.todayNormalLoginBonus.loginBonusCount).ToString();
            }
        }
    }


    private IEnumerator NextCoroutine()
    {
        yield return null;

        while (Fade.isFade) yield return null;

        SoundManager.StopBGM(false);
        Hashtable lastdata = new Hashtable();
        lastdata["reset"] = true;
        menuRoot.LoadMenu("MenuMypage", lastdata);
    }

    public void OnClickNext()
    {
        // The sound plays even for ignored presses, because the guard comes after it.
        SoundManager.PlaySE(5);
        if (isNextButtonClick) return;
        isNextButtonClick = true;
        StartCoroutine(CreateDispData());
    }
    
    /// <summary>
    /// ログインボーナスの出現種別に応じたデータベースからアイコン名を取得
    /// </summary>
    /// <param name="_type">アイテムの出現種別</param>
    /// <param name="_mstId">アイテムマスターID</param>
    /// <returns>atlas名</returns>
    private string GetLoginBonusName(EventLoginBonusListItem.eIconType _type, ulong _mstId)
    {
        string result = string.Empty;
        switch (_type)
        {
            case EventLoginBonusListItem.eIconType.card: result = GuardiansUtil.GetTexCardName(_mstId); break;
            case EventLoginBonusListItem.eIconType.item: result = GuardiansUtil.GetTexItemName(_mstId); break;
            case EventLoginBonusListItem.eIconType.material: result = GuardiansUtil.GetTexMaterialName(_mstId); break;
            case EventLoginBonusListItem.eIconType.jewel: result = GuardiansUtil.GetTexJewelName(_mstId); break;
            case EventLoginBonusListItem.eIconType.linestone: result = "item_icon_01_"; break;
            case EventLoginBonusListItem.eIconType.fp: result = "item_icon_02_"; break;
            // Any other type falls back to "box_list01", a name CreateLoginBonusAtlas always
            // loads.
            default: result = "box_list01"; break;
        }
        return result;
    }

    private void SetPresentData(Data_user_login_bonus _dataLogin, List<string> _nameList, Dictionary<string, uint> _codeDic)
    {
        // Only card, jewel, material and item presents get atlas textures, so linestone and fp
        // names never enter the load list.
        if (!CheckCreateAtlas((EventLoginBonusListItem.eIconType)_dataLogin.presentCd))
        {
            return;
        }

        if (_nameList == null)
        {
            _nameList = new List<string>();
        }

        if (_codeDic == null)
        {
            _codeDic = new Dictionary<string, uint>();
        }


        string iconName = GetLoginBonusName((EventLoginBonusListItem.eIconType)_dataLogin.presentCd, _dataLogin.presentId);
        // Each icon name is loaded once, however many days give the same present.
        if (!_nameList.Contains(iconName))
        {
            _nameList.Add(iconName);
            _codeDic.AddEx(iconName, _dataLogin.presentCd);
        }
    }


    /// <summary>
    /// アトラス作成
    /// </summary>
    private IEnumerator CreateLoginBonusAtlas()
    {
        List<string> loadList = new List<string>();

        if (dispLoginBonus.normalLoginBonusList != null)
        {
            foreach (var dataLogin in dispLoginBonus.normalLoginBonusList)
            {
                SetPresentData(dataLogin, loadList, this.codeDictionary);
            }
        }

        if (dispLoginBonus.specialLoginBonusList != null)
        {
            foreach (var dataLogin in dispLoginBonus.specialLoginBonusList)
            {
                SetPresentData(dataLogin, loadList, this.codeDictionary);
            }
        }

        if (dispLoginBonus.todayNormalLoginBonus != null)
        {
            SetPresentData(dispLoginBonus.todayNormalLoginBonus, loadList, this.codeDictionary);
        }

        if (dispLoginBonus.todaySpecialLoginBonus != null)
        {
            SetPresentData(dispLoginBonus.todaySpecialLoginBonus, loadList, this.codeDictionary);
        }

        if (dispLoginBonus.neerSpecialLoginBonus != null)
        {
            SetPresentData(dispLoginBonus.neerSpecialLoginBonus, loadList, this.codeDictionary);
        }

        // Always added so the default name from GetLoginBonusName has a texture; AddEx skips the
        // code if an earlier build already stored it.
        loadList.Add("box_list01");
        this.codeDictionary.AddEx("box_list01", 0);


        // The atlas is created first, then the coroutine waits while the textures are added.
        atlasMgr.CreateLoginBonusAtlas("LoginBonusAtlas");
        yield return StartCoroutine(atlasMgr.AddTexLoginBonusAtlas(loadList, this.codeDictionary));
    }

    /// <summary>
    /// アトラス作成必要があるか
    /// </summary>
    /// <returns>アトラスリソースがあるか、アトラスを作成する場合はtrue</returns>
    private bool CheckCreateAtlas(EventLoginBonusListItem.eIconType _type)
    {
        // Any type not listed, including a code outside the enum, returns false.
        switch(_type)
        {
            case EventLoginBonusListItem.eIconType.card:
            case EventLoginBonusListItem.eIconType.jewel:
            case EventLoginBonusListItem.eIconType.material:
            case EventLoginBonusListItem.eIconType.item:
                return true;
            case EventLoginBonusListItem.eIconType.linestone:
            case EventLoginBonusListItem.eIconType.mana:
            case EventLoginBonusListItem.eIconType.jil:
            case EventLoginBonusListItem.eIconType.fp:
            case EventLoginBonusListItem.eIconType.exp:
                return false;
        }
        return false;
    }

    /// <summary>
    /// Failure handler fades the screen out and goes to my page.
    /// </summary>
    private IEnumerator apiUserLoginBonusFailed()
    {
        Fade.Out(0.5f, Color.black);
        StartCoroutine(NextCoroutine());
        yield break;
    }
}
