using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//ガーディアン一覧.返還
public class MenuGuardianListReturn : MenuBehaviour
{
    #region serealize
    /// <summary>
    /// Instantiated in Start only when menuCardListObj has not already been assigned in the
    /// inspector.
    /// </summary>
    [Header("---カード一覧表示用リストPrefab")]
    [SerializeField]
    private GameObject menuCardListPrefab;
    /// <summary>
    /// The scrolling card list view; every list build, reset and count update goes through it, and
    /// OnDestroy destroys its GameObject.
    /// </summary>
    [SerializeField]
    private MenuCardList menuCardListObj;

    [Header("---ソート&フィルタ用プレハブ")]
    [SerializeField]
    private GameObject menuGuardianSortFilterPrefab;
    /// <summary>
    /// Created on the first OnSortFilterClicked under menuRoot.global and reused afterwards.
    /// </summary>
    private MenuGuardianSortFilter sortFilter;

    [Header("---ソートフィルタ用ボタン")]
    [SerializeField]
    private UIButton sortFilterButton;
    [Header("---返還遷移ボタン")]
    [SerializeField]
    private UIButton returnGuardianButton;

    [Header("---リスト表示範囲上")]
    [SerializeField]
    private UIWidget topWidget;
    [Header("---リスト表示範囲下")]
    [SerializeField]
    private UIWidget bottomWidget;

    [Header("---リストより前面に表示するパネル")]
    [SerializeField]
    private UIPanel frontPanel;

    [Header("初期化中に画面を押させないようにするオブジェクト")]
    [SerializeField]
    private GameObject LockObj;

    [SerializeField]
    private GuardianOrganization _organizationGroup;
    /// <summary>
    /// Created on first access: the prefab is loaded from Resources, instantiated under frontPanel
    /// and cached, so later reads return the same instance; null is returned if the resource cannot
    /// be loaded.
    /// </summary>
    public GuardianOrganization organizationGroup
    {
        get
        {
            if (_organizationGroup == null)
            {
                var res = Resources.Load("Menu/MenuGuardianOrganizationGroup") as GameObject;
                if (res == null)
                {
                    return null;
                }
                var obj = Instantiate(res) as GameObject;

                Util.Attach(frontPanel.transform, obj.transform);
                _organizationGroup = obj.GetComponent<GuardianOrganization>();
                obj = null;
                res = null;
                // The local references are cleared first so the loaded prefab is no longer
                // referenced here when unused assets are released; the instance made from it is
                // kept through _organizationGroup.
                Resources.UnloadUnusedAssets();
            }
            return _organizationGroup;
        }
    }

    [Header("---売却などで使用するサブウィンドウ")]
    [SerializeField]
    private SubWindowParamGroup paramGroupPrefab;
    private SubWindowParamGroup _paramGroup;
    /// <summary>
    /// Instantiated from paramGroupPrefab on first access, attached under frontPanel and placed 432
    /// units below its centre; used as the bottom window of Return mode.
    /// </summary>
    private SubWindowParamGroup paramGroup
    {
        get
        {
            if (_paramGroup == null)
            {
                var obj = Instantiate(paramGroupPrefab.gameObject) as GameObject;
                Util.Attach(frontPanel.transform, obj.transform);
                obj.transform.localPosition = new Vector3(0f, -432f, 0f);
                _paramGroup = obj.GetComponent<SubWindowParamGroup>();
                obj = null;
            }
            return _paramGroup;
        }
    }

    [Header("---強化・進化などで使用するサブウィンドウ")]
    [SerializeField]
    private SubParamReinforceGroup reinforceGroupPrefab;
    private SubParamReinforceGroup _reinforce;
    /// <summary>
    /// Same lazy pattern as paramGroup, built from reinforceGroupPrefab; used as the bottom window
    /// of Reinforcement_MaterialList mode.
    /// </summary>
    private SubParamReinforceGroup reinforce
    {
        get
        {
            if (_reinforce == null)
            {
                var obj = Instantiate(reinforceGroupPrefab.gameObject) as GameObject;
                Util.Attach(frontPanel.transform, obj.transform);
                obj.transform.localPosition = new Vector3(0f, -432f, 0f);
                _reinforce = obj.GetComponent<SubParamReinforceGroup>();
                obj = null;
            }
            return _reinforce;
        }
    }

    [Header("---強化時に使用するリストの表示範囲下")]
    [SerializeField]
    private UIWidget materialListBottom;

    [Header("---警告ポップアップ")]
    [SerializeField]
    private GameObject rarityPopupPrefab;
    /// <summary>
    /// Created from rarityPopupPrefab on the first ApiSellGuardian call and reused for later
    /// confirmations.
    /// </summary>
    private RarityWarningPopup rarityPopupObj;
    #endregion serealize

    //「持ってる武具」のAtlasは持っていないので、「持っていない武具」のAtlasを使う
    private UIAtlas blankAtlas = null;

    /// <summary>
    /// The mode of this screen; set in Awake and overwritten in Start when returning after a battle
    /// give-up. Almost every method branches on it.
    /// </summary>
    private GuardianListPattern guardianListPattern;
    /// <summary>
    /// Filled from the "Data_card" entry of the last data in Start; it is the reinforcement base
    /// card and is excluded from the material list.
    /// </summary>
    private Data_card baseCard = new Data_card();

    /// <summary>
    /// Per-card callback handed to the list; each mode picks its own in SetStartData or its setup
    /// method, and Evolution_Check leaves it unset.
    /// </summary>
    private Action<MenuCardData> datacheckCallback;

    /// <summary>
    /// Created once in SetupReinforcementMaterial; holds the material selection and its calculated
    /// level, exp, skill rate, mana and limit-break values.
    /// </summary>
    private GuardianReinforcement reinforcement;

    /// <summary>
    /// Created once in SetStartData for Return mode; tracks the selected cards, their ids and the
    /// mana they return.
    /// </summary>
    private GuardianReturn returnScene;

    /// <summary>
    /// Write-only; sets the text of the first UILabel found under the right-hand button.
    /// </summary>
    public string setRightButtonLabel
    {
        set
        {
            returnGuardianButton.GetComponentInChildren<UILabel>().text = value;
        }
    }

    /// <summary>
    /// Runs before Start, so the mode and object name are settled before any setup reads them.
    /// </summary>
    private void Awake()
    {
        base.Awake();
        LockObj.SetActive(true);
        // The stored value is unboxed as int and then cast to the enum, which works for a boxed
        // int or a boxed enum of int type; with no stored value the mode falls back to List.
        object _lPattern = menuRoot.LastData("GuardianListPattern");
        if (_lPattern != null)
        {
            guardianListPattern = (GuardianListPattern)((int)_lPattern);
        }
        else
        {
            guardianListPattern = GuardianListPattern.List;
        }
        this.gameObject.name = guardianListPattern.GetPatternObjectName();

        // Loaded here so Start and OnEnable can clear new flags on the current card list.
        utilFlagCtrl = new UtilNewFlagControl();
        utilFlagCtrl.Load();
    }

    /// <summary>
    /// Coroutine that builds the screen; isInitEnd is set only at its end, and until then Update
    /// keeps the menu locked.
    /// </summary>
    private IEnumerator Start()
    {
        base.Start();
        //強化から戻ってきた場合は強化用に書き換える
        if (BattleManager.isGiveup)
        {
            SoundManager.PlayBGM(1013);
            object _lPattern = GuardianListPattern.Reinforcement_BaseList;
            if (_lPattern != null)
            {
                guardianListPattern = (GuardianListPattern)((int)_lPattern);
            }
            else
            {
                guardianListPattern = GuardianListPattern.List;
            }
            this.gameObject.name = guardianListPattern.GetPatternObjectName();

            BattleManager.isGiveup = false;
        }

        // Everything below reads menuRoot.global.mypage, so this waits one frame at a time until
        // it exists.
        while (true)
        {
            if (menuRoot.global.mypage != null)
            {
                break;
            }
            yield return null;
        }

        // The push callback sets pushEnd; Update releases the lock only when both pushEnd and
        // isInitEnd are true.
        menuRoot.PushMenu(this, () => {
            pushEnd = true;
            menuRoot.Lock();
        }, true);
        yield return null;

        //デフォルト値入力
        group = new SortFilterGroup();
        // During the reinforcement tutorial the stored sort type and masks are overwritten with
        // fixed values before being read, so the tutorial always sees the same order; they stay in
        // PlayerPrefs afterwards.
        if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Reinforcement))
        {
            PlayerPrefs.SetInt("sortType", 4);
            PlayerPrefs.SetString("elementBit", 63.ToString());
            PlayerPrefs.SetString("weaponBit", 4095.ToString());
            group.sortType = (eSortType)PlayerPrefs.GetInt("sortType", 4);
        }
        else
        {
            group.sortType = (eSortType)PlayerPrefs.GetInt("sortType", 0);
        }
        // The masks are stored as strings and parsed back to uint; 63 and 4095 are the defaults
        // when nothing has been stored.
        group.elementBit = uint.Parse(PlayerPrefs.GetString("elementBit", 63.ToString()));
        group.weaponBit = uint.Parse(PlayerPrefs.GetString("weaponBit", 4095.ToString()));

        // exitCallback is an inherited member; pointing it at ExitCallback lets Organization and
        // material modes run their own steps on exit.
        exitCallback = new Action<System.Action>(ExitCallback);

        if (menuRoot.global.mypage != null)
        {
            SortFilterButtonActive(guardianListPattern);
            ReturnButtonActive(guardianListPattern);
            menuRoot.global.DrawSubNo(string.Empty, false);

            if (menuCardListObj == null)
            {
                var obj = Instantiate(menuCardListPrefab) as GameObject;
                Util.Attach(this.gameObject.transform, obj.transform);

                menuCardListObj = obj.GetComponent<MenuCardList>();
            }

            yield return null;

            // A card passed in by the previous screen becomes the base card; without one, baseCard
            // keeps its default instance.
            var _card = menuRoot.LastData("Data_card") as Data_card;
            if (_card != null)
            {
                baseCard.CopyFrom(_card);
            }

            //「使用中」の武具を二枚以上取得することがあったので、カードのMstIDをキャッシュしておいて被りを防ぐよう仕様を決定
            List<string> readCardName_ = new List<string>();
            if (guardianListPattern == GuardianListPattern.Organization)
            {
                var obj = menuRoot.LastData("deckNo");
                // Without a stored deckNo the user's 1-based deck_no is turned into a 0-based
                // index, e.g. deck_no 3 gives index 2, and DrawDeckNo(deckNo + 1) shows 3 again. A
                // stored value must be a boxed uint for this cast.
                int deckNo = (int)((obj == null) ? menuRoot.global.mypage.user_data.deck_no - 1u : (uint)obj);

                foreach (var _Card in menuRoot.global.mypage.deck_list[deckNo].card)
                {
                    if (_Card == null)
                    {
                        continue;
                    }
                    readCardName_.Add(_Card.GetTexCardName());
                }

                if (_card != null)
                {
                    // The passed-in card's texture is added too, since it may not be in the deck.
                    readCardName_.Add(baseCard.GetTexCardName());
                }

                menuRoot.global.DrawDeckNo(deckNo + 1);
            }

            // The card atlas coroutine is awaited so blankAtlas is set before SetStartData uses
            // it; the jewel atlas is started without waiting.
            yield return StartCoroutine(CreateCardAtlas(readCardName_.ToArray()));
            StartCoroutine(CreateJewelAtlas(menuRoot.global.mypage.jewel_list));

            SetStartData(guardianListPattern);

            // Keeps the order menu panel < list scroll panel < front panel, so sub-windows and the
            // organization group stay over the cards.
            menuCardListObj.ScrollViewPanel.depth = this.panel.depth + 1;
            frontPanel.depth = menuCardListObj.ScrollViewPanel.depth + 1;

            menuRoot.global.SetBackButton(true);

            menuRoot.Lock();

            utilFlagCtrl.CheckCardList(menuRoot.global.mypage.card_list);

            // The long-press detail action is given to the list only after the tutorial has ended;
            // during the tutorial it is null.
            System.Action<MenuCardData> detailAction = (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End)) ? CreateGuardianDetail : (System.Action<MenuCardData>)null;

            // The initial list is built from the filtered card list with the callbacks chosen by
            // SetStartData.
            yield return StartCoroutine(menuCardListObj.CreateGuradianList(
                CreateDefaultCardList(),
                atlasMgr.cardAtlas,
                blankAtlas,
                OnGuardianCardClicked,
                detailAction,
                datacheckCallback
                ));
            //チュートリアル処理
            if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Reinforcement))
            {
                // Both reinforcement patterns call the same tutorial step, passing whether the
                // first card of a freshly filtered list has an id other than 1000001.
                if (guardianListPattern == GuardianListPattern.Reinforcement_BaseList)
                {
                    bool isMuyokuRight = (CreateDefaultCardList()[0].mst_card_id != 1000001);
                    SingletonMonoBehaviour<MenuTutorial>.Instance.Reinforcement_MaterialList(isMuyokuRight);
                }
                else if (guardianListPattern == GuardianListPattern.Reinforcement_MaterialList)
                {
                    bool isMuyokuRight = (CreateDefaultCardList()[0].mst_card_id != 1000001);
                    SingletonMonoBehaviour<MenuTutorial>.Instance.Reinforcement_MaterialList(isMuyokuRight);
                }
            }
            // The organization tutorial is continued only when a MenuTutorial instance exists and
            // is in its organization phase.
            if(guardianListPattern == GuardianListPattern.Organization)
            {
                if (SingletonMonoBehaviour<MenuTutorial>.isInstance)
                {
                    if (SingletonMonoBehaviour<MenuTutorial>.Instance.isOrganization)
                    {
                        SingletonMonoBehaviour<MenuTutorial>.Instance.OrganizationTuto2(organizationGroup.gameObject, menuCardListObj.gameObject, returnGuardianButton.gameObject);
                    }
                }
            }
            // Marks initialization as done; Update then unlocks the menu once the push has also
            // ended.
            isInitEnd = true;
        }
    }

    private void Update()
    {
        // The unlock happens only once, guarded by isEnd; until both flags are set the menu is
        // locked again every frame.
        if (pushEnd && isInitEnd && !isEnd)
        {
            menuRoot.Unlock();
            isEnd = true;
        }
        else if (!isEnd)
        {
            LockObj.SetActive(false);
            menuRoot.Lock();
        }

        // OnEnable clears isUpdate before a full rebuild, and the next Update sets it back.
        if (!isUpdate)
        {
            isUpdate = true;
        }
    }

    private void OnDestroy()
    {
        if (menuCardListObj != null)
        {
            // The list object is destroyed immediately together with this menu, whether it came
            // from the inspector or was created in Start.
            DestroyImmediate(menuCardListObj.gameObject);
        }
        utilFlagCtrl = null;
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// フィルターボタンの表示非表示切り替え
    /// </summary>
    /// <param name="_ePattern"></param>
    private void SortFilterButtonActive(GuardianListPattern _ePattern)
    {
        // The sort/filter button is hidden in the material-selection and return modes and shown in
        // all the others.
        switch (_ePattern)
        {
            case GuardianListPattern.Reinforcement_MaterialList:
            case GuardianListPattern.Return:
                sortFilterButton.gameObject.SetActive(false);
                break;
            default:
                sortFilterButton.gameObject.SetActive(true);
                break;
        }
    }

    private void ReturnButtonActive(GuardianListPattern _ePattern)
    {
        // List mode labels the button with the "GuardianList_Return" text and Organization with
        // "Common_Decision"; every other mode hides it.
        switch (_ePattern)
        {
            case GuardianListPattern.List:
                returnGuardianButton.gameObject.SetActive(true);
                setRightButtonLabel = UtilText.GetText("GuardianList_Return");
                break;
            case GuardianListPattern.Organization:
                returnGuardianButton.gameObject.SetActive(true);
                setRightButtonLabel = UtilText.GetText("Common_Decision");
                break;
            default:
                returnGuardianButton.gameObject.SetActive(false);
                break;
        }
    }

    //----------------------------------------------------------------------
    ///<summary>設定されているフィルタをかけた後のカードリスト作成</summary>
    //----------------------------------------------------------------------
    private List<Data_card> CreateDefaultCardList()
    {
        // Starts from the full owned card list; SortFilterLogic_DataCard builds a filtered and
        // sorted cardList from the group's element and weapon masks and sort type.
        var BeforeCardList = menuRoot.global.mypage.card_list;

        SortFilterLogic_DataCard sortFilterLogic = new SortFilterLogic_DataCard(BeforeCardList);
        sortFilterLogic.LogicStart(group.GetElementBit(), group.GetWeaponBit(), group.sortType);

        // Draws the plain card count first; Evolution_list redraws it inside PreparationList with
        // the count of cards that remain.
        menuRoot.global.DrawCardCount(true);

        // PreparationList removes entries from sortFilterLogic.cardList in place, so the returned
        // list already has the mode's removals.
        PreparationList(sortFilterLogic.cardList);

        return sortFilterLogic.cardList;
    }

    /// <summary>
    /// Mutates the given list with RemoveAll; the sort/filter dialog callback passes false so
    /// Evolution_list does not redraw the count.
    /// </summary>
    private void PreparationList(List<Data_card> _cardList, bool _isSetCardCount = true)
    {
        //部隊編成用リスト
        if (guardianListPattern == GuardianListPattern.Organization)
        {
            // Cards whose master cost is 999 or more never appear in the organization list.
            _cardList.RemoveAll(n => n.mst.cost >= 999);
        }

        //未欲球.Vを除外したリスト
        if (guardianListPattern == GuardianListPattern.Return)
        {
            // Return mode drops every card with a master id from 1000001 to 1000009.
            _cardList.RemoveAll(n => (n.mst_card_id >= 1000001 && n.mst_card_id <= 1000009));
        }

        //強化素材選択.ベースリスト
        if (guardianListPattern == GuardianListPattern.Reinforcement_BaseList)
        {
            // Removes cards that reinforcement cannot improve: level at limit_lv and limit break
            // either at MAX_LIMITBREAK_COUNT or zero on a master that cannot limit break, and for
            // cards with a skill also skill_lv at max_skill_lv. E.g. a skill-less card at lv 50 of
            // limit_lv 50 with a maxed limit break is removed; the same card one limit break short
            // stays.
            _cardList.RemoveAll(n => 
                ((n.mstSkill == null && n.lv >= n.limit_lv && 
                (n.limit_break_count == Configuration.MAX_LIMITBREAK_COUNT || (n.limit_break_count == 0 && n.mst.limit_break_flag == false)) )|| 
                (n.mstSkill != null && n.lv >= n.limit_lv && n.skill_lv >= n.mstSkill.max_skill_lv &&
                (n.limit_break_count == Configuration.MAX_LIMITBREAK_COUNT || (n.limit_break_count == 0 && n.mst.limit_break_flag == false)))) );
        }

        //強化素材選択.マテリアルリスト
        if (guardianListPattern == GuardianListPattern.Reinforcement_MaterialList)
        {
            // The material list never offers the base card itself or any card with a master id
            // from 1000001 to 1000009.
            _cardList.RemoveAll(n => n.usr_user_card_id == baseCard.usr_user_card_id || (n.mst_card_id >= 1000001 && n.mst_card_id <= 1000009));
        }

        if (guardianListPattern == GuardianListPattern.Evolution_list)
        {
            // Only cards whose master names an evolution target (a non-zero id) stay in the
            // evolution list.
            _cardList.RemoveAll(n => n.mst.evolution_mst_card_id == 0);

            if (_isSetCardCount == true)
            {
                menuRoot.global.DrawCardCount(true, _cardList.Count);
            }
        }
    }


    /// <summary>
    /// Awaits the blank atlas so blankAtlas can be read right after it; the card atlas textures are
    /// added by a coroutine that is not awaited, so callers continue while that atlas fills.
    /// </summary>
    private IEnumerator CreateCardAtlas(string[] _readCardName)
    {
        atlasMgr.CreateBlankCardAtlas();
        yield return StartCoroutine(atlasMgr.AddTexBlankCardAtlas(new List<string>() { "blank_card" }));
        blankAtlas = atlasMgr.blankAtlas.GetAtlas("blank_card");

        atlasMgr.CreateCardAtlas("CardAtlas");
        StartCoroutine(atlasMgr.AddTexCardAtlas(new List<string>(_readCardName)));
    }

    /// <summary>
    /// List-mode check: a card with no data is skipped, otherwise status values for the current
    /// sort type are shown and a card found in any deck gets the "Common_Occupied" text, with "使用中"
    /// as the fallback.
    /// </summary>
    public void DeckCheck(MenuCardData _menuCard)
    {
        if (_menuCard.GetData == null)
        {
            return;
        }

        _menuCard.SetStatusData(group.sortType);
        //サブ情報で表示しているため色は無し

        if (menuRoot.global.mypage.deck_list.IsDeckMember(_menuCard.GetData.usr_user_card_id))
        {
            _menuCard.CardName = UtilText.GetText("Common_Occupied","使用中") as string;
            _menuCard.CardNameEnable = true;
        }
        else
        {
            // Cards in no deck hide the name text that may be left from an earlier check.
            if (_menuCard.CardNameEnable)
            {
                _menuCard.CardNameEnable = false;
            }
        }

        

    }


    /// <summary>
    /// Organization-mode check: status values first, then the organization group marks the card for
    /// the deck being edited.
    /// </summary>
    public void StatusCheck(MenuCardData _menuCard)
    {
        _menuCard.SetStatusData(group.sortType);

        organizationGroup.DataCheck(_menuCard);
    }
    //----------------------------------------------------------------------
    ///<summary>値のセット</summary>
    //----------------------------------------------------------------------
    /// <summary>
    /// パターンごとの初期値挿入
    /// </summary>
    /// <param name="_pattern"></param>
    private void SetStartData(GuardianListPattern _pattern)
    {
        // The header text comes from the pattern; most cases pass it to SetHeader, Evolution_Check
        // does not.
        header = _pattern.GetPatternName();

        switch (_pattern)
        {
            //カード一覧
            case GuardianListPattern.List:
                menuCardListObj.SetAnchorTopButtom(topWidget, bottomWidget);
                datacheckCallback = DeckCheck;
                menuRoot.global.SetHeader(header);
                break;
            //編成
            case GuardianListPattern.Organization:
                // SetupOrganization sets datacheckCallback to organizationGroup.DataCheck, but the
                // next line replaces it with StatusCheck, which adds the status values before
                // calling the same check.
                SetupOrganization();
                datacheckCallback = StatusCheck;
                break;
            //返還
            case GuardianListPattern.Return:
                // The return helper is created once per screen and reads the deck list to know
                // which cards are in use.
                if (returnScene == null)
                {
                    returnScene = new GuardianReturn( menuRoot.global.mypage.deck_list );
                }
                datacheckCallback = returnScene.ReturnDataCheck;
                menuCardListObj.SetAnchorTopButtom(topWidget, materialListBottom);
                // Reading paramGroup instantiates the return sub-window on first use;
                // SetupReturnList then sets it up.
                paramGroup.gameObject.SetActive(true);
                SetupReturnList();
                menuRoot.global.SetHeader(header);
                break;
            //強化素材選択.ベースリスト
            case GuardianListPattern.Reinforcement_BaseList:
                menuCardListObj.SetAnchorTopButtom(topWidget, bottomWidget);
                datacheckCallback = DeckCheck;
                menuRoot.global.SetHeader(header);
                break;
            //強化素材選択.マテリアルリスト
            case GuardianListPattern.Reinforcement_MaterialList:
                // The material mode sets its own anchors, header and datacheckCallback inside
                // SetupReinforcementMaterial.
                SetupReinforcementMaterial();
                break;
            //進化.選択リスト
            case GuardianListPattern.Evolution_list:
                menuCardListObj.SetAnchorTopButtom(topWidget, bottomWidget);
                datacheckCallback = EvolutiolnDataCheck;
                menuRoot.global.SetHeader(header);
                break;
            //進化.ベース
            case GuardianListPattern.Evolution_Check:
                // Only the anchors are set here; datacheckCallback and the header keep whatever
                // they held before.
                menuCardListObj.SetAnchorTopButtom(topWidget, bottomWidget);
                break;
            case GuardianListPattern.Jewel:
                menuCardListObj.SetAnchorTopButtom(topWidget, bottomWidget);
                datacheckCallback = DeckCheck;
                menuRoot.global.SetHeader(header);
                break;
            case GuardianListPattern.PictorialBook:
                menuCardListObj.SetAnchorTopButtom(topWidget, bottomWidget);
                // The picture book list runs no per-card check.
                datacheckCallback = null;
                menuRoot.global.SetHeader(header);
                break;
        }
    }

    private void SetupOrganization()
    {
        // Shows the organization group (creating it on first access) and anchors the list under
        // its TopWidget.
        organizationGroup.SetActive(true);
        datacheckCallback = organizationGroup.DataCheck;
        menuCardListObj.SetAnchorTopButtom(organizationGroup.TopWidget, bottomWidget);
        // The stored deckNo is passed as it came from the last data, possibly null. The deck view
        // reports back through the three lambdas: remaining cost and ids recolour the list, a
        // removed member is taken out, and a card frame is switched on.
        StartCoroutine(organizationGroup.SetNowDeck(menuRoot.LastData("deckNo"), 
                                                        menuRoot.global.mypage,
                                                        blankAtlas,
                                                        CreateGuardianDetail,
                                                        (_restCost, _ids) =>
                                                        {                                                            
                                                            menuCardListObj.SetColor(_restCost, _ids); 
                                                        },
                                                        (_id, _index) => 
                                                        {
                                                            menuCardListObj.TeamMemberOut(_id, _index);
                                                        },
                                                        _id => 
                                                        {
                                                            menuCardListObj.CardFrameActive(_id);
                                                        }));

		
		menuRoot.global.SetHeader(header);
    }
    

    private void SetupReinforcementMaterial()
    {
        // The material list hides the sort/filter button, since the sub-window covers the bottom
        // area.
        sortFilterButton.gameObject.SetActive(false);
        reinforce.gameObject.SetActive(true);
        // reinforce is instantiated on first access, then moved to the shared bottom point.
        menuRoot.SetPosY(reinforce.transform, menuRoot.global.pointBottom2);
        menuCardListObj.SetAnchorTopButtom(topWidget, materialListBottom);
        menuRoot.global.SetHeader(header);

        // The reinforcement helper is kept across re-entries so an earlier selection is not lost.
        if (reinforcement == null)
        {
            reinforcement = new GuardianReinforcement();
        }

        // The base card and deck list must be set before Calculcate, which derives the sub-window
        // values from them.
        reinforcement.subWindowAccessUtility.baseCard = baseCard;
        reinforcement.SetDeckData(menuRoot.global.mypage.deck_list);
        reinforcement.subWindowAccessUtility.Calculcate();
        datacheckCallback = reinforcement.DataChange;

        reinforce.Setup(menuRoot.global.mypage.user_data, baseCard, null, MenuGuardianDetail.eDrawPattern.Reinforcement_Material,
            (hash, _sceneName) =>
            {
                reinforce.gameObject.SetActive(false);
                if (_sceneName == "BackStep")
                {
                    ReinforcementBackStep(hash);
                }
                else
                {
                    MenuBehaviour _tmp = menuRoot.menuStack.Pop();
                    DestroyImmediate(_tmp.gameObject);
                    menuRoot.global.OnBackClicked(false);
                }
            });

        // A material array in the last data restores an earlier selection, for example when coming
        // back from the confirmation screen; it is applied only if its first element is set.
        var _lMaterialList = menuRoot.LastData("MaterialCardArray");
        if (_lMaterialList != null)
        {
            Data_card[] cardArray = _lMaterialList as Data_card[];
            if (cardArray[0] != null)
            {
                // The materials go to both the calculation utility and the id list, then
                // everything is recalculated and pushed to the sub-window.
                reinforcement.subWindowAccessUtility.SetMaterialCard(cardArray);
                reinforcement.SetIdList(cardArray);
                reinforcement.subWindowAccessUtility.Calculcate();

                reinforce.SetLevel(reinforcement.subWindowAccessUtility.level);
                reinforce.SetExp(reinforcement.subWindowAccessUtility.totalExp);
                reinforce.SetSkillRate(reinforcement.subWindowAccessUtility.skillRate);
                reinforce.NecessarySumMana(reinforcement.subWindowAccessUtility.nsMana);
                reinforce.SetSkillRate(reinforcement.subWindowAccessUtility.skillRate);
                reinforce.UpdateLimitBreak(reinforcement.subWindowAccessUtility.limitBreakCnt);
            }
        }
    }

    /// <summary>
    /// Goes back to the detail screen in Reinforcement_Check mode, carrying the base card and the
    /// current calculation so the selection survives.
    /// </summary>
    private void ReinforcementBackStep(Hashtable _hash)
    {
        if (_hash == null)
        {
            // A null table is allowed; ExitCallback passes null when the back button is pressed.
            _hash = new Hashtable();
        }
        _hash["Data_card"] = baseCard;
        _hash["eDrawPattern"] = MenuGuardianDetail.eDrawPattern.Reinforcement_Check;
        _hash["SubWindowAccessUtility"] = reinforcement.subWindowAccessUtility;

        // Two menus are popped and destroyed before the detail screen is loaded, so the back step
        // skips over both.
        var obj = menuRoot.menuStack.Pop();
        DestroyImmediate(obj.gameObject);
        obj = menuRoot.menuStack.Pop();
        DestroyImmediate(obj.gameObject);
        menuRoot.LoadMenu("MenuGuardianDetail", _hash);
        menuRoot.global.DrawCardCount(false);
    }

    //返還
    private void SetupReturnList()
    {
        // The return sub-window reports through scene names: "Sort" opens the sort/filter dialog
        // and "ApiRequset" starts the sell flow.
        paramGroup.Setup(menuRoot.global.mypage.user_data, null, MenuGuardianDetail.eDrawPattern.Return,
            (hasn, _scene) =>
            {
                if (_scene == "Sort")
                {
                    OnSortFilterClicked();
                }
                else if (_scene == "ApiRequset")
                {
                    ApiSellGuardian();
                }
            }
        );

        // The right-hand button stays disabled until at least one card is selected (see
        // OnGuardianCardClicked and EnableListUpdate).
        paramGroup.rightButtonEnable = false;
    }

    /// <summary>
    /// Evolution-list check: a card is greyed unless it is at its level limit and every required
    /// material can be matched to a different owned card.
    /// </summary>
    public void EvolutiolnDataCheck(MenuCardData _menuCard)
    {
        Data_card card = _menuCard.GetData;
        DeckCheck(_menuCard);

        // Below limit_lv the card cannot evolve yet, so it and its jewel and key sprites are
        // greyed.
        if (card.lv < card.limit_lv)
        {
            _menuCard.CardColor = Color.gray;
            _menuCard.jewelSprite.color = Color.gray;
            _menuCard.keySprite.color = Color.gray;
            return;
        }

        var BeforeCardList = menuRoot.global.mypage.card_list;
        List<ulong> checkId = new List<ulong>();

        // Each required material id must match its own owned card. E.g. materials [A, A] need two
        // distinct A cards: the first match goes into checkId and the second search skips it.
        foreach (uint id in card.mst.material_mst_card_ids)
        {
            // A match must have the right master id, must not be the card being evolved, not
            // already used for an earlier material, not marked favourite, and not have a master id
            // from 1000001 to 1000009.
            Data_card data = BeforeCardList.FirstOrDefault(n =>
                         n.mst_card_id == id &&
                         n.usr_user_card_id != card.usr_user_card_id &&
                         checkId.Contains(n.usr_user_card_id) == false &&
                         n.favorite_flag == false &&
                         ((n.mst_card_id >= 1000001 && n.mst_card_id <= 1000009) == false));

            if (data == null)
            {
                _menuCard.CardColor = Color.gray;
                _menuCard.jewelSprite.color = Color.gray;
                _menuCard.keySprite.color = Color.gray;
                return;
            }

            checkId.Add(data.usr_user_card_id);
        }

        // Reached only when every material was found.
        _menuCard.CardColor = Color.white;
    }


    /// <summary>
    /// Collects unique jewel texture names, always starting with "box_list01", skipping null
    /// entries, then creates the jewel atlas and waits until the textures are added.
    /// </summary>
    private IEnumerator CreateJewelAtlas(System.Collections.Generic.List<Data_jewel> _jewelDataList)
    {
        List<string> itemName = new List<string>();
        itemName.Add("box_list01");
        System.Collections.Generic.List<Data_jewel> itemList = new System.Collections.Generic.List<Data_jewel>();

        if (_jewelDataList != null)
        {
            itemList.AddRange(_jewelDataList);
        }

        if (itemList != null)
        {
            foreach (var item in itemList)
            {
                if (item == null)
                {
                    continue;
                }

                string name = item.GetTexJewelName();
                // Contains keeps a texture name from being added twice when several jewels share
                // it.
                if (!itemName.Contains(name))
                {
                    itemName.Add(name);
                }
            }
        }

        atlasMgr.CreateJewelAtlas("JewelAtlas");
        yield return StartCoroutine(atlasMgr.AddTexJewelAtlas(itemName));
    }

    /// <summary>
    /// Passed as the failure handler to Api.Request in ApiSellGuardian; it ends at once without
    /// touching any state.
    /// </summary>
    public IEnumerator Failed()
    {
        yield break;
    }


    /// <summary>
    /// Locks the menu, waits half a second, then starts a list rebuild from a freshly filtered card
    /// list; the rebuild is started, not awaited, so Unlock runs right after it begins.
    /// </summary>
    private IEnumerator ListReset()
    {
        menuRoot.Lock();
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(menuCardListObj.ResetGuradianList(
               CreateDefaultCardList(),
               null,
                blankAtlas,
                group.sortType,
                OnGuardianCardClicked,
                CreateGuardianDetail,
                datacheckCallback));
        menuRoot.Unlock();
    }

    /// <summary>
    /// Tracks new flags: Start, OnEnable and the sell response check the card list against it, and
    /// EnableListUpdate removes the id of a card opened in the detail screen.
    /// </summary>
    private UtilNewFlagControl utilFlagCtrl;

    /// <summary>
    /// Sell flow for Return mode: a confirmation popup opens first, with a card list when some
    /// selected cards are over the rarity check, and the request runs only when the popup reports
    /// true.
    /// </summary>
    public void ApiSellGuardian()
    {
        System.Action request_action = () =>
        {
            //確認ポップアップを表示して問題がないので売却apiを叩く
            Hashtable hash = new Hashtable();
            // The request sends the user's id and the ids of the cards selected in returnScene.
            hash["usr_user_id"] = Global.user.id;
            hash["usr_user_card_ids"] = returnScene.GetReturnCardIds();
            //Apiを叩く
            Api.Request("card/sell", hash,
                (result) =>
                {
                    DataBase database = new DataBase(result);

                    if (database.Contains("total_sell_mana"))
                    {
                    }

                    // User data is updated and pushed to the mypage display when the response
                    // carries it.
                    if (database.Contains("user_data"))
                    {
                        menuRoot.global.mypage.UpdateData(database, Api_mypage.eUpdateType.User_data);
                        menuRoot.global.updateMypage(menuRoot.global.mypage);
                    }
                    // After a card list update the selection is cleared, the mana shown is set to
                    // 0, the sub-window is set up again (which disables the right button) and the
                    // list is rebuilt.
                    if (database.Contains("card_list"))
                    {
                        menuRoot.global.mypage.UpdateData(database, Api_mypage.eUpdateType.Card_list);

                        utilFlagCtrl.CheckCardList(menuRoot.global.mypage.card_list);

                        //残ったカードリストで他の更新
                        returnScene.Reset();
                        paramGroup.NecessarySumMana(0);
                        SetupReturnList();
                        StartCoroutine(ListReset());
                    }
                },
                Failed
            );
        };

        // Cards from the selection that fall under returnScene's rarity check; a non-empty list
        // decides which popup text is used.
        List<Data_card> rarityOverCardList = returnScene.GetRarityOverCards();
        

        if (rarityPopupObj == null)
        {
            GameObject _tmpObj = Instantiate(rarityPopupPrefab) as GameObject;
            if (_tmpObj != null)
            {
                rarityPopupObj = _tmpObj.GetComponent<RarityWarningPopup>();
                _tmpObj = null;
            }
        }

        if (rarityOverCardList.Count > 0)
        {
            if (rarityPopupObj != null)
            {
                // The rarity popup shows the flagged cards with the card atlas; the request runs
                // only if the user confirms.
                rarityPopupObj.Open(menuRoot.global, rarityOverCardList.ToArray(), atlasMgr.cardAtlas, UtilText.GetText("Guardian_Return"), 
                    (result) =>
                    {
                        if (result)
                        {
                            request_action();
                        }
                    });
                rarityPopupObj.okButtonLabel = UtilText.GetText("Common_Decision");

                string strCheck = UtilText.GetText("Guardian_Return_Rarity_Check");
                // The message template is filled with the mana the selection returns.
                rarityPopupObj.setMessage = string.Format(strCheck, GuardiansUtil.GetMana(returnScene.subWindowUtil.nsMana));
            }
        }
        else
        {


            // With no flagged cards the same popup opens without a card list and with the plain
            // confirmation text.
            rarityPopupObj.Open(menuRoot.global, null, null, UtilText.GetText("Guardian_Return"),
                (_is) =>
                {
                    if (_is)
                    {
                        request_action();
                    }
                }
                );

            rarityPopupObj.okButtonLabel = UtilText.GetText("Common_Decision");

            string strCheck = UtilText.GetText("Guardian_Return_Check");
            rarityPopupObj.setMessage = string.Format(strCheck, GuardiansUtil.GetMana(returnScene.subWindowUtil.nsMana));
        }
    }

    /// <summary>
    /// Rebuilds the card atlas from the cards now in the organization deck, or from an empty list
    /// in other modes, then restarts the jewel atlas.
    /// </summary>
    private IEnumerator ResetCreateAtlas()
    {
        List<string> nameList = new List<string>();
        if (guardianListPattern == GuardianListPattern.Organization)
        {
            foreach (Data_card _card in organizationGroup.DeckCards)
            {
                if (_card == null)
                {
                    continue;
                }
                nameList.Add(_card.GetTexCardName());
            }
        }

        yield return StartCoroutine(CreateCardAtlas(nameList.ToArray()));
        StartCoroutine(CreateJewelAtlas(menuRoot.global.mypage.jewel_list));
    }

    /// <summary>
    /// After the atlases are rebuilt, the list's card images are pointed at the new card atlas and
    /// blankAtlas.
    /// </summary>
    private IEnumerator Reset()
    {
        yield return StartCoroutine(ResetCreateAtlas());
        menuCardListObj.ReUpdateAtlas(atlasMgr.cardAtlas, blankAtlas);
    }

    #region 状態変化
    private bool isUpdate;          //シーンに戻ってきた場合はUpdateが必ず一度通ることを利用：モーダル出したりポップアップ出したり
    private bool isInitEnd;         //Init完了しているか
    /// <summary>
    /// Set by the PushMenu callback in Start.
    /// </summary>
    private bool pushEnd;
    /// <summary>
    /// Set once the post-initialization unlock has happened, so Update stops touching the lock.
    /// </summary>
    private bool isEnd;
    #endregion

    /// <summary>
    /// Set when the detail screen is opened from this list; OnEnable then updates in place and
    /// EnableListUpdate clears the new flag of the tapped card.
    /// </summary>
    private bool isDetailCall;

    /// <summary>
    /// The current sort type and element/weapon masks; Start loads it from PlayerPrefs and the
    /// sort/filter dialog saves it back there.
    /// </summary>
    private SortFilterGroup group;

    /// <summary>
    /// Runs when this menu becomes active again after another screen; before Start finishes
    /// (isInitEnd false) it does nothing.
    /// </summary>
    private void OnEnable()
    {
        if (menuRoot.global != null && menuRoot.global.mypage != null && isInitEnd)
        {
            utilFlagCtrl.CheckCardList(menuRoot.global.mypage.card_list);

            menuRoot.global.SetBackButton(true);

            // The previous screen's draw pattern decides the branch; without one it counts as
            // Detail. The boxed value is unboxed as int, like the pattern in Awake.
            var _eDrawPatter = menuRoot.LastData("eDrawPattern");
            MenuGuardianDetail.eDrawPattern _currentPanttern = MenuGuardianDetail.eDrawPattern.Detail;
            if (_eDrawPatter != null)
            {
                _currentPanttern = (MenuGuardianDetail.eDrawPattern)(int)_eDrawPatter;
            }

            // Coming back from the detail screen keeps the list and only refreshes it; the
            // organization deck view also re-reads its cards.
            if (isDetailCall)
            {
                StartCoroutine(EnableListUpdate());
                if (guardianListPattern == GuardianListPattern.Organization)
                {
                    organizationGroup.SetNowDeckCard();
                }
            }
            //強化→素材選択
            else if (_currentPanttern == MenuGuardianDetail.eDrawPattern.Reinforcement_Result ||
                _currentPanttern == MenuGuardianDetail.eDrawPattern.Evolution_Result ||
                guardianListPattern == GuardianListPattern.Return)

            {
                // Coming back from a reinforcement or evolution result, or any return to Return
                // mode, rebuilds the whole list, since cards may have changed or disappeared.
                isUpdate = false;
                StartCoroutine(EnableListData(CreateDefaultCardList()));
            }
            else
            {
                switch (guardianListPattern)
                {
                    case GuardianListPattern.List:
                    case GuardianListPattern.Reinforcement_BaseList:
                    case GuardianListPattern.Evolution_list:
                        // The stored sort/filter values may have been changed by another instance
                        // of this screen, so they are read again here.
                        SortFilterGroup tmpGroup = new SortFilterGroup();
                        tmpGroup.sortType = (eSortType)PlayerPrefs.GetInt("sortType", 0);
                        tmpGroup.elementBit = uint.Parse(PlayerPrefs.GetString("elementBit", 63.ToString()));
                        tmpGroup.weaponBit = uint.Parse(PlayerPrefs.GetString("weaponBit", 4095.ToString()));

                        // The group object is replaced only when one of its three values differs,
                        // so an unchanged filter keeps the same instance.
                        if (IsChangedGroup(group, tmpGroup))
                        {
                            group = tmpGroup;
                        }
                        
                        List<Data_card> _tmpCardList = CreateDefaultCardList();

                        //ガーディアン一覧
                        int listCount = menuCardListObj.listCount;
                        // Only the counts are compared. E.g. 120 rows shown and 118 cards after
                        // filtering (two sold elsewhere) causes a full rebuild; equal counts
                        // update the existing rows in place.
                        int cardListCount = _tmpCardList.Count;
                        if (listCount != cardListCount)
                        {
                            isUpdate = false;
                            StartCoroutine(EnableListData(_tmpCardList));
                        }
                        else
                        {
                            StartCoroutine(EnableListUpdate());
                        }
                        break;
                    default:
                        StartCoroutine(EnableListUpdate());
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Returns true when the sort type, element mask or weapon mask differ.
    /// </summary>
    private bool IsChangedGroup(SortFilterGroup oldGroup, SortFilterGroup newGroup)
    {
        //ソートか属性かスキルが変わったら別物
        if (oldGroup.sortType != newGroup.sortType ||
            oldGroup.elementBit != newGroup.elementBit ||
            oldGroup.weaponBit != newGroup.weaponBit)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Full rebuild with the lock held; it first waits until the menu's scale has reached 1, so the
    /// rebuild starts after the opening scale-up.
    /// </summary>
    private IEnumerator EnableListData(List<Data_card> _tmpCardList)
    {
        menuRoot.Lock();

        while (this.transform.localScale.x < 1)
        {
            yield return null;
        }

        // As in Start, the detail callback is given only after the tutorial has ended.
        if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End))
        {
            yield return StartCoroutine(menuCardListObj.ResetGuradianList
               (_tmpCardList,
                null,
                blankAtlas,
                group.sortType,
                OnGuardianCardClicked,
                CreateGuardianDetail,
                datacheckCallback));
        }
        else
        {
            yield return StartCoroutine(menuCardListObj.ResetGuradianList
               (_tmpCardList,
               null,
                blankAtlas,
                group.sortType,
                OnGuardianCardClicked,
                null,
                datacheckCallback));
        }
        menuRoot.Unlock();
    }

    /// <summary>
    /// In-place refresh: waits for the menu to reach full scale, clears the new flag of a card just
    /// shown in detail, refilters the cards, refreshes the mode's sub-window and hands the new data
    /// to the existing rows.
    /// </summary>
    private IEnumerator EnableListUpdate()
    {
        while (this.transform.localScale.x < 1)
        {
            yield return null;
        }

        if (isDetailCall)
        {
            // The tapped card's new_flag is cleared on the owned list and in utilFlagCtrl, and the
            // stored id goes back to 0.
            var card = menuRoot.global.mypage.card_list.FirstOrDefault(n => n.usr_user_card_id == tapUsrUserCardId);

            if (card != null)
            {
                card.new_flag = false;
            }

            utilFlagCtrl.DelId(tapUsrUserCardId);
            tapUsrUserCardId = 0;
        }

        //Update
        List<Data_card> tmpList = CreateDefaultCardList();

        isDetailCall = false;

        // The material utility is fed the refreshed card list, then recalculated so the sub-window
        // shows values for the current cards.
        if (guardianListPattern == GuardianListPattern.Reinforcement_MaterialList)
        {
            reinforcement.subWindowAccessUtility.UpdateMaterialCard(tmpList);
            reinforcement.UpdateListdata();
            reinforcement.subWindowAccessUtility.Calculcate();
            
            
            reinforce.SetLevel(reinforcement.subWindowAccessUtility.level);
            reinforce.SetExp(reinforcement.subWindowAccessUtility.totalExp);
            reinforce.SetSkillRate(reinforcement.subWindowAccessUtility.skillRate);
            reinforce.NecessarySumMana(reinforcement.subWindowAccessUtility.nsMana);
            reinforce.SetSkillRate(reinforcement.subWindowAccessUtility.skillRate);
            reinforce.UpdateLimitBreak(reinforcement.subWindowAccessUtility.limitBreakCnt);
        }
        else if (guardianListPattern == GuardianListPattern.Return)
        {
            // The return sell mana and selection are recomputed from the refreshed list; the right
            // button is enabled only while at least one card is still selected.
            returnScene.subWindowUtil.UpdateMaterialCard(tmpList);
            returnScene.subWindowUtil.Calculate_SellMana();
            returnScene.UpdateReturnList();
            paramGroup.NecessarySumMana(returnScene.subWindowUtil.nsMana);

            paramGroup.SetSelectCount(returnScene.returnCardCount);

            paramGroup.rightButtonEnable = (returnScene.returnCardCount > 0);
        }
        else if (guardianListPattern == GuardianListPattern.Organization)
        {
            // Reads the backing field so this refresh does not create the organization group when
            // it has never been opened.
            if (_organizationGroup != null)
            {
                StartCoroutine(organizationGroup.ResetCardAtlas(blankAtlas));
            }
        }

        menuCardListObj.UpdateDataCardlist(tmpList);
    }
    #region ゲッージ変化

    /// <summary>
    /// Id of the card last opened in the detail screen; 0 when none is pending.
    /// </summary>
    ulong tapUsrUserCardId;
    /// <summary>
    /// Opens the detail screen for a card, except during the reinforcement tutorial steps or while
    /// the organization tutorial is running.
    /// </summary>
    private void CreateGuardianDetail(MenuCardData _card)
    {
        if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Reinforcement) ||
            TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.ReinforcementEnd))
        {
            return;
        }
        else if (SingletonMonoBehaviour<MenuTutorial>.isInstance)
        {
            if (SingletonMonoBehaviour<MenuTutorial>.Instance.isOrganization) { return; }
        }

        isDetailCall = true;

        // Reading organizationGroup here loads and attaches the organization group if it does not
        // exist yet, in every mode.
        organizationGroup.isApi = true;

        // Saved so EnableListUpdate can clear this card's new flag after the detail screen closes.
        tapUsrUserCardId = _card.GetData.usr_user_card_id;



        Hashtable hash = new Hashtable();
        hash["Data_card"] = _card.GetData;
        hash["eGuardianDetailPattern"] = eGuardianDetailPattern.Now;
        menuRoot.LoadMenu("MenuGuardianDetail", hash);
    }

    private void OnGuardianCardClicked(MenuCardData _card)
    {
        // The tap action depends on the mode; Evolution_Check and PictorialBook have no case, so
        // taps there do nothing.
        switch (guardianListPattern)
        {
            case GuardianListPattern.List:

                SoundManager.PlaySE(38);
                CreateGuardianDetail(_card);
                break;
            case GuardianListPattern.Organization:
                organizationGroup.ClickOrganization(_card);
                break;
            case GuardianListPattern.Return:
                // Return taps toggle the card in returnScene; the callback updates the list's
                // count marks, the selected count and the right button, and the mana is redrawn
                // after the call.
                if (returnScene == null)
                {
                    return;
                }

                returnScene.ReturnCardClicked(_card, (ids, _deck) => { 
                    menuCardListObj.SetCardCount(ids , _deck );

                    paramGroup.SetSelectCount(ids.Length);
                    paramGroup.rightButtonEnable = (ids.Length > 0);
                });
                paramGroup.NecessarySumMana(returnScene.subWindowUtil.nsMana);
                break;
            case GuardianListPattern.Reinforcement_BaseList:
                SoundManager.PlaySE(6);

                // In the reinforcement tutorial a tap on the card with master id 1000001 is
                // ignored after the sound plays.
                if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Reinforcement) &&
                _card.GetData.mst_card_id == 1000001)//無名がきたら返す
                {
                    break;
                }

                // The base card choice goes to the detail screen in Reinforcement_Check mode
                // rather than straight to the material list.
                Hashtable hash = new Hashtable();
                hash["Data_card"] = _card.GetData;
                hash["eDrawPattern"] = MenuGuardianDetail.eDrawPattern.Reinforcement_Check;
                menuRoot.LoadMenu("MenuGuardianDetail", hash);
                break;
            case GuardianListPattern.Reinforcement_MaterialList:
                if (reinforcement == null)
                {
                    break;
                }

                // During the reinforcement tutorial MenuTutorial decides whether a material tap is
                // accepted.
                if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Reinforcement)
                    && !SingletonMonoBehaviour<MenuTutorial>.Instance.Reinforcement_MaterialSellect())
                {
                    break;
                }

                // Each accepted material tap updates the selection, and the callback redraws the
                // count marks and every sub-window value.
                reinforcement.ClickMaterialList(_card, (ids, _deck) => 
                {
                    menuCardListObj.SetCardCount(ids, _deck);
                    reinforce.SetLevel(reinforcement.subWindowAccessUtility.level);
                    reinforce.SetExp(reinforcement.subWindowAccessUtility.totalExp);
                    reinforce.SetSkillRate(reinforcement.subWindowAccessUtility.skillRate);
                    reinforce.NecessarySumMana(reinforcement.subWindowAccessUtility.nsMana);
                    reinforce.UpdateLimitBreak(reinforcement.subWindowAccessUtility.limitBreakCnt);
                });
                break;
            case GuardianListPattern.Evolution_list:
                SoundManager.PlaySE(6);
                // Evolution candidates open the detail screen in Evolution_Check mode with
                // isEvolution set.
                Hashtable hash_ = new Hashtable();
                hash_["Data_card"] = _card.GetData;
                hash_["eDrawPattern"] = MenuGuardianDetail.eDrawPattern.Evolution_Check;
                hash_["eGuardianDetailPattern"] = eGuardianDetailPattern.Init;
                hash_["isEvolution"] = true;
                menuRoot.LoadMenu("MenuGuardianDetail", hash_);
                break;

            case GuardianListPattern.Jewel:
                SoundManager.PlaySE(6);
                // Jewel mode opens the detail screen in its jewel pattern for the tapped card.
                Hashtable hash2 = new Hashtable();
                hash2["Data_card"] = _card.GetData;
                hash2["eDrawPattern"] = MenuGuardianDetail.eDrawPattern.Jewel;
                hash2["eGuardianDetailPattern"] = eGuardianDetailPattern.Now;
                menuRoot.LoadMenu("MenuGuardianDetail", hash2);
                break;
        }

    }


    #endregion ゲッージ
    #region フィルタ・ソート

    /// <summary>
    /// Opens the sort/filter dialog; it plays its sound even when the reinforcement tutorial then
    /// blocks it.
    /// </summary>
    public void OnSortFilterClicked()
    {
        SoundManager.PlaySE(5);

        //強化中にフィルタは変更させない
        if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Reinforcement))
        {
            return;
        }

        if (sortFilter == null)
        {
            var obj = Instantiate(menuGuardianSortFilterPrefab) as GameObject;
            Util.Attach(menuRoot.global.transform, obj.transform);
            sortFilter = obj.GetComponent<MenuGuardianSortFilter>();
        }

        if (sortFilter != null)
        {
            // Without mypage the dialog opens without card data and no result callback.
            if (menuRoot.global.mypage == null)
            {
                sortFilter.OnOpen();
                return;
            }

            // The dialog gets the current group and the full card list; its callback receives an
            // edited list and the new group.
            sortFilter.Open(group, menuRoot.global.mypage.card_list, (_editCardList, _group) =>
            {
                // The edited list still has to pass the mode's removals; the count is not redrawn
                // here, and the new group is saved to PlayerPrefs so other screens and later
                // visits load it.
                menuCardListObj.Reset();
                PreparationList(_editCardList, false);
                group = _group;
                PlayerPrefs.SetInt("sortType", (int)_group.sortType);
                PlayerPrefs.SetString("elementBit", _group.elementBit.ToString());
                PlayerPrefs.SetString("weaponBit", _group.weaponBit.ToString());

                StartCoroutine(ListLock(_editCardList));
            });
        }
    }

    /// <summary>
    /// Rebuilds the list from the dialog's result while the menu is locked, releasing the lock only
    /// after the rebuild has finished.
    /// </summary>
    private IEnumerator ListLock(List<Data_card> _editCardList)
    {
        menuRoot.Lock();
        yield return StartCoroutine(menuCardListObj.ResetGuradianList(
               _editCardList,
               null,
                blankAtlas,
                group.sortType,
                OnGuardianCardClicked,
                CreateGuardianDetail,
                datacheckCallback));
        menuRoot.Unlock();
    }

    /// <summary>
    /// Ignored until initialization has finished.
    /// </summary>
    public void OnRightButtonClicked()
    {
        if (isInitEnd == false)
        {
            return;
        }
        Hashtable hash = new Hashtable();
        switch (guardianListPattern)
        {
            case GuardianListPattern.List:
                SoundManager.PlaySE(6);
                // List mode opens this same menu again; Awake of the new instance reads the Return
                // pattern from this table.
                hash["GuardianListPattern"] = GuardianListPattern.Return;
                menuRoot.LoadMenu("MenuGuardianListReturn", hash);
                break;
            case GuardianListPattern.Organization:
                SoundManager.PlaySE(6);
                // Organization marks the group for its API call and triggers the back step.
                organizationGroup.isApi = true;
                menuRoot.global.OnBackClicked(true);
                break;
        }
    }

    /// <summary>
    /// Called on exit; finishCallback hides the card count and then calls the given end action, if
    /// any.
    /// </summary>
    public void ExitCallback(Action _end)
    {
        System.Action finishCallback = ()=>{
            menuRoot.global.DrawCardCount(false);
            
            if (_end != null)
            {
                _end();
            }
        };
        

        switch (guardianListPattern)
        {
            case GuardianListPattern.Organization:
                // Organization sends the deck list first. Returned data updates the stored decks
                // and the user's deck number (DeckNo is 0-based, so +1); the menu closes only when
                // the group reports the end.
                organizationGroup.ApiRequest(menuRoot.global.mypage.deck_list, (_database, _isEnd) =>
                {
                    if (_database != null)
                    {
                        menuRoot.global.mypage.UpdateData(_database, Api_mypage.eUpdateType.Deck_list);
                        menuRoot.global.mypage.user_data.UpdateDeckNo((uint)organizationGroup.DeckNo + 1);
                    }

                    if (_isEnd)
                    {
                        finishCallback();
                    }

                    // The organization tutorial is notified on every callback from the deck
                    // request.
                    if (SingletonMonoBehaviour<MenuTutorial>.isInstance)
                    {
                        SingletonMonoBehaviour<MenuTutorial>.Instance.ReturnOrganization();
                    }
                });
                break;
            case GuardianListPattern.Reinforcement_MaterialList:

                // NGUI's current button tells a back-button exit apart from any other: a
                // back-button exit returns to the reinforcement check screen through
                // ReinforcementBackStep and never calls the end action.
                if (UIButton.current.name == "BackButton")
                {
                    ReinforcementBackStep(null);
                    return;
                }

                finishCallback();

                break;
            default:
                finishCallback();
                break;
        }
    }
    #endregion フィルタ・ソート
}
