/*
 * Drives a guardian detail screen built from an upper card and status section, a lower section and
 * a sub window. It shows or hides each part for the chosen eDrawPattern and plays the
 * reinforcement and limit-break effects. The lower section and sub window load from Resources on
 * first access, and Awake forces both loads. ReinforcementAnimation locks the menu, then chains
 * coroutines and animation-end callbacks: material particles, exp gauge level by level, skill
 * effect, limit-break effect, then Finish, whose callback ends the wait and unlocks. A click
 * during the chain sets isSkip, jumps active effects to their end and routes to Finish.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuGuardianDetail : MonoBehaviour
{

    #region アニメーション関連

    [Header("---上半分の詳細情報")]
    [SerializeField]
    private MenuGuardianDetailUpper detailUpper;
    public MenuGuardianDetailUpper DetailUpper { get { return detailUpper; } }
    public Transform TsDetailUpper { get { return DetailUpper.transform; } }

    [Header("---センターラインのアクティブ制御用")]
    [SerializeField]
    private GameObject centerLineTop;
    public Transform TsCenterLine { get { return centerLineTop.transform; } }

    [SerializeField]
    private UITexture mainBG;

    /// <summary>
    /// Particle effects launched toward the upper card, kept in launch order;
    /// OnCompleteReinforcement finds them by launch index and nulls slots rather than removing them
    /// so later indices still match.
    /// </summary>
    private List<Animation> fxAnimList = new List<Animation>();

    [SerializeField]
    private UIScrollView paramView;

    /// <summary>
    /// Write-only; forwards the value to the parameter scroll view's panel depth.
    /// </summary>
    public int setParamDepth
    {
        set
        {
            paramView.panel.depth = value;
        }
    }

    [Header("---強化演出用パーティクル")]
    [SerializeField]
    private GameObject particlePrefab;

    [SerializeField]
    [Header("---LvUPエフェクトプレハブ")]
    private GameObject lvUpEffectPrefab;
    /// <summary>
    /// Level-up effect instance, created on the first level-up and reactivated for later ones.
    /// </summary>
    private GameObject lvUpEffect;
    /// <summary>
    /// Set when the current gauge pass reached the next level; LvUpEffectEnd reads it to choose
    /// between another gauge pass and the skill step.
    /// </summary>
    private bool isLvUp;

    [SerializeField]
    [Header("---スキルLvUpエフェクトプレハブ")]
    private GameObject skillLvUpEffectPrefab;
    private GameObject skillLvUpEffect;

    [Header("---限界突破エフェクトプレハブ")]
    [SerializeField]
    private GameObject limitBreakEffectPrefab;
    private GameObject lbEffect;

    /// <summary>
    /// Card states before and after reinforcement; SkillLvUp, LimitBreak, Finish and
    /// ShowReinforceParam compare them to decide which effects run and what gains to show.
    /// </summary>
    private Data_card beforeCard;
    private Data_card afterCard;
    private GuardianDetailCardFrame cardFrame;

    /// <summary>
    /// Kept so LvUpEffectEnd can restart ReinforcementParamAnimation; addExp shrinks by the amount
    /// each level pass consumes.
    /// </summary>
    private uint successRank;
    private uint addExp;
    /// <summary>
    /// Level the gauge animation is currently on; 0 means it has not yet been taken from
    /// beforeCard.
    /// </summary>
    private uint lv;
    private System.Action callback;

    /// <summary>
    /// Set by OnCompleteReinforcement when the first material particle arrives;
    /// ReinforcementAnimation waits on it before starting the exp gauge.
    /// </summary>
    private bool startCalc;
    /// <summary>
    /// Set by the first click in Update; the animation loops check it to jump to Finish.
    /// </summary>
    private bool isSkip;
    private bool isFinished;
    /// <summary>
    /// True while the stat gains from ShowReinforceParam are shown, so the next click hides them.
    /// </summary>
    private bool isShowBonusParam;

    #endregion


    private MenuGuardianDetailLower _detailLower;
    /// <summary>
    /// Loads and instantiates the lower section prefab on first access; if the prefab cannot be
    /// loaded it returns null, and each later access tries the load again.
    /// </summary>
    private MenuGuardianDetailLower detailLower
    {
        get
        {
            if (_detailLower == null)
            {
                GameObject prefab = Resources.Load("Menu/MenuGuardianDetailLower") as GameObject;
                if (prefab == null)
                {
                    return null;
                }
                GameObject go = Instantiate(prefab) as GameObject;
                // The local position is read before Util.Attach and written back after it, so the
                // attached lower section keeps the offset the prefab carries.
                Vector3 pos = go.transform.localPosition;
                Util.Attach(this.transform, go.transform);
                go.transform.localPosition = pos;
                _detailLower = go.GetComponent<MenuGuardianDetailLower>();
                // _detailLower is already assigned here, so this goes through the property without
                // loading a second time.
                detailLower.LowerActive(false);

                // Local references are dropped before UnloadUnusedAssets so this method's locals
                // no longer hold the loaded prefab.
                go = null;
                prefab = null;
                Resources.UnloadUnusedAssets();
            }

            return _detailLower;
        }
    }
    public Transform TsDetailLower { get { return detailLower.transform; } }

    private GuardianSubWindow _subWindow;
    /// <summary>
    /// Same lazy load as detailLower for the sub window prefab, without restoring its local
    /// position.
    /// </summary>
    public GuardianSubWindow subWindow
    {
        get
        {
            if (_subWindow == null)
            {
                GameObject prefab = Resources.Load("Menu/SubWindowGroup") as GameObject;
                if (prefab == null)
                {
                    return null;
                }
                GameObject go = Instantiate(prefab) as GameObject;
                Util.Attach(this.transform, go.transform);
                _subWindow = go.GetComponent<GuardianSubWindow>();

                go = null;
                prefab = null;
                Resources.UnloadUnusedAssets();
            }
            return (_subWindow == null) ? null : _subWindow;
        }
    }
    public Transform TsSubWindow { get { return subWindow.transform; } }

    public int depth { get; set;}

    private System.Action<bool> clickedCallback;
    /// <summary>
    /// Reading detailLower and subWindow here loads both during Awake, so they exist hidden before
    /// any Open or DrawChange call; CreateChildObject runs before the sub window is deactivated.
    /// </summary>
    void Awake()
    {
        detailLower.gameObject.SetActive(false);
        subWindow.CreateChildObject();
        subWindow.gameObject.SetActive(false);

        MenuUIRoot menuRoot = SingletonMonoBehaviour<MenuUIRoot>.Instance;
        menuRoot.global.DrawCardCount(false);
    }

    void Start()
    {
    }

    void Update()
    {
        // A click both triggers the skip the first time in a run and hides the bonus parameters if
        // they are shown.
        if (Input.GetMouseButtonDown(0))
        {
            if (isSkip == false)
            {
                isSkip = true;
                SkipEffect();
            }

            if(isShowBonusParam)
            {
                DisableReinforceParam();
                isShowBonusParam = false;
            }
        }
    }

    private void OnDestroy()
    {
        DisableReinforceParam();
    }

    private Data_card card;
    public Data_card cardData
    {
        get
        {
            return card;
        }
        // A null value is ignored, so the current card stays in place.
        set
        {
            if(value != null)
                card = value;
        }
    }
    private bool isEvolution;

    /// <summary>
    /// Fills only the upper card frame, from the master table entry for the id and the given
    /// limit-break count.
    /// </summary>
    public void SetMasterData(ulong _mst_card_id, eDrawPattern _eDrawPattern, uint _limitBreakCnt = 0)
    {
        DetailUpper.CreateChildObject();
        mst_card cardMst = Global.master<mst_card>()[_mst_card_id];
        DetailUpper.SetCardFrameData(cardMst, _limitBreakCnt, _eDrawPattern);
    }


    private eDrawPattern _drawPattern;
    public eDrawPattern drawPattern
    {
        get { return _drawPattern; }
    }
    /// <summary>
    /// Stores the pattern and evolution flag, replaces card with a new Data_card filled from _card,
    /// and starts the upper section setup as a separate coroutine that this one does not wait for.
    /// Reinforcement_Check, Evolution_Check and Jewel also start their tutorial step, passing upper
    /// section and sub window objects to it.
    /// </summary>
    public IEnumerator Open(Data_card _card,
                            eGuardianDetailPattern _ePattern,
                            eDrawPattern _eDrawPattern,
                            bool _isEvolution,
                            System.Action<System.Collections.Hashtable> _menuLoadScene)
    {
        _drawPattern = _eDrawPattern;
        card = new Data_card();
        card.CopyFrom(_card);
        isEvolution = _isEvolution;

        StartCoroutine(detailUpper.Setup(_card, _ePattern, _eDrawPattern, OnClicked, _isEvolution, _menuLoadScene));

        if (drawPattern == eDrawPattern.Reinforcement_Check)
        {
            MenuTutorial.secondTutoRun(
                TutorialManager.eDegreeOfProgressSecond.Reinforcement,
                detailUpper.gameObject,
                detailUpper.scrollObj,
                detailUpper.cardGroup.gameObject,
                detailUpper.dragObj,
                subWindow.subWindowMtrlData.tabItem);
        }
        if (drawPattern == eDrawPattern.Evolution_Check)
        {
            MenuTutorial.secondTutoRun(
                TutorialManager.eDegreeOfProgressSecond.Evolution,
                detailUpper.gameObject,
                detailUpper.scrollObj,
                detailUpper.cardGroup.gameObject,
                detailUpper.dragObj,
                subWindow.traiangle,
                subWindow.isLvMax,
                subWindow.isMate);
        }
        if (drawPattern == eDrawPattern.Jewel)
        {
            MenuTutorial.secondTutoRun(TutorialManager.eDegreeOfProgressSecond.Jewel, null);
        }
        // Yields one frame so callers can yield on this method.
        yield return null;
    }
    public IEnumerator Open(Data_card _card,
                            eGuardianDetailPattern _ePattern,
                            eDrawPattern _eDrawPattern)
    {
        // Delegates to the full overload with no evolution flag and no scene loader; that
        // coroutine is started, not awaited.
        StartCoroutine(Open(_card, _ePattern, _eDrawPattern, false, null));
        yield return null;
    }

    /// <summary>
    /// Opens from a master id only; card is left unchanged, so later reads of card see the previous
    /// value or null.
    /// </summary>
    public IEnumerator Open(ulong _mst_card_id,
                            eGuardianDetailPattern _ePattern,
                            eDrawPattern _eDrawPattern)
    {
        _drawPattern = _eDrawPattern;
        StartCoroutine(detailUpper.Setup(_mst_card_id, _ePattern, _eDrawPattern, OnClicked));
        yield return null;
    }

    public void DrawChange(Data_card _card)
    {
        // Redraws with the stored pattern and evolution flag and no master id.
        DrawChange(_card, _drawPattern, this.isEvolution, 0);
    }
    /// <summary>
    /// Sets which sections are visible for the pattern, refreshes the lower section where that
    /// pattern shows it, and sets the background border. A null _card keeps the current card;
    /// patterns with no case here (Reinforcement_Material, Return) only update _drawPattern and the
    /// border.
    /// </summary>
    public void DrawChange(Data_card _card,
                           eDrawPattern _eDrawPattern,
                           bool _isEvolution,
                           ulong _mst_card_id)
    {
        // Background border y value: 512 for every pattern except Evolution_Check, which uses 420.
        int bgBorder = 512;

        if (_card != null)
        {
            if (card == null)
                card = new Data_card();
            card.CopyFrom(_card);
        }

        _drawPattern = _eDrawPattern;
        switch (_eDrawPattern)
        {
            case eDrawPattern.Detail:
            case eDrawPattern.Evolution_Result:
                TsDetailUpper.gameObject.SetActive(true);
                TsDetailLower.gameObject.SetActive(true);
                TsCenterLine.gameObject.SetActive(true);
                TsSubWindow.gameObject.SetActive(false);
                // The lower section is filled from the card when one is given, otherwise from a
                // non-zero master id; with neither it keeps its previous content.
                if(_card != null)
                {
                    detailLower.Setup(_card, _isEvolution);
                } else if (_mst_card_id != 0){
                    detailLower.Setup(_mst_card_id);
                }
                break;
            case eDrawPattern.Reinforcement_Check:
                detailUpper.toggleActive = false;
                TsDetailUpper.gameObject.SetActive(true);
                TsDetailLower.gameObject.SetActive(false);
                TsCenterLine.gameObject.SetActive(true);
                // The sub window's scroll view takes this screen's depth; showing the sub window
                // is left to ReinforceSetup.
                subWindow.scrollViewDepth = depth;
                break;
            case eDrawPattern.Reinforcement_Result:
                detailUpper.toggleActive = false;
                TsDetailUpper.gameObject.SetActive(true);
                TsDetailLower.gameObject.SetActive(false);
                TsCenterLine.gameObject.SetActive(true);
                break;
            case eDrawPattern.Evolution_Check:
                bgBorder = 420;
                detailUpper.toggleActive = false;
                TsDetailUpper.gameObject.SetActive(true);
                TsDetailLower.gameObject.SetActive(false);
                TsCenterLine.gameObject.SetActive(false);
                subWindow.scrollViewDepth = depth;
                break;
            case eDrawPattern.Jewel:
                detailUpper.toggleActive = false;
                TsDetailUpper.gameObject.SetActive(true);
                TsDetailLower.gameObject.SetActive(true);
                TsCenterLine.gameObject.SetActive(true);
                TsSubWindow.gameObject.SetActive(false);
                break;
            // Fills the lower section from the master id only, even when _card is given.
            case eDrawPattern.PictorialBook:
                detailUpper.toggleActive = false;
                TsDetailUpper.gameObject.SetActive(true);
                TsDetailLower.gameObject.SetActive(true);
                TsCenterLine.gameObject.SetActive(true);
                TsSubWindow.gameObject.SetActive(false);
                detailLower.Setup(_mst_card_id);
                break;
            case eDrawPattern.Other_User:
                detailUpper.toggleActive = false;
                TsDetailUpper.gameObject.SetActive(true);
                TsDetailLower.gameObject.SetActive(true);
                TsCenterLine.gameObject.SetActive(true);
                TsSubWindow.gameObject.SetActive(false);
                // The evolution flag is always false for another player's card.
                detailLower.Setup(_card, false);
                break;
        }

        mainBG.border = new Vector4(0, bgBorder, 0, 0);
    }

    /// <summary>
    /// Shows the sub window instead of the lower section and fills it for reinforcement. Without
    /// saved state (null _subUtil or empty first slot) it starts from ten empty material slots;
    /// otherwise it restores the saved materials, level, exp, skill rate, mana cost and limit-break
    /// count.
    /// </summary>
    public void ReinforceSetup(Data_user _user,
                                CardAtlas _cardAtlas,
                                DataBase _item,
                                SubWindowAccessUtility _subUtil,
                                System.Action<System.Collections.Hashtable, string> _menuLoadCallback)
    {
        TsSubWindow.gameObject.SetActive(true);
        TsDetailLower.gameObject.SetActive(false);

        // When _subUtil is null, the || stops before cardList is read.
        if (_subUtil == null || _subUtil.cardList[0] == null)
        {
            subWindow.Setup(new Data_card[10], _user, card, _cardAtlas, drawPattern, _menuLoadCallback);
        }
        else
        {
            subWindow.Setup(_subUtil.cardList.ToArray(), _user, card, _cardAtlas, drawPattern, _menuLoadCallback);
            subWindow.subParamReinforce.SetLevel(_subUtil.level);
            subWindow.subParamReinforce.SetExp(_subUtil.totalExp);
            subWindow.subParamReinforce.SetSkillRate(_subUtil.skillRate);
            subWindow.subParamReinforce.NecessarySumMana(_subUtil.nsMana);
            subWindow.subParamReinforce.SetSkillRate(_subUtil.skillRate);
            subWindow.subParamReinforce.UpdateLimitBreak(_subUtil.limitBreakCnt);
        }

        // The callback receives which material tab was pressed and whether it can be used, and
        // sets the right button's enabled state from that.
        subWindow.subWindowMtrlData.SetupItem(_item, cardData.mst, (reinMtrl, isPush) => {
            switch (reinMtrl)
            {
                case ReinforcementMtrl.Card:
                    subWindow.subParamReinforce.rightButtonEnable = isPush;
                    subWindow.subParamReinforce.ActiveMaterialCardData();
                    break;
                case ReinforcementMtrl.Item:

                    // Item materials enable the button only for cards that allow limit break and
                    // are below Configuration.MAX_LIMITBREAK_COUNT; a card already at the maximum
                    // gets false whatever isPush was.
                    if (card.mst.limit_break_flag)
                    {
                        isPush = (card.limit_break_count >= Configuration.MAX_LIMITBREAK_COUNT) ? false : isPush;
                    }
                    else
                    {
                        isPush = false;
                    }

                        subWindow.subParamReinforce.rightButtonEnable = isPush;
                    subWindow.subParamReinforce.SetupLimitBreakItem();
                    break;
                default:
                    break;
            }
        });
    }

    /// <summary>
    /// Rebuilds the sub window for Reinforcement_Check around _afterCard and the user data held by
    /// MenuUIRoot, then refreshes the materials and reapplies the saved parameters; _subUtil is
    /// read without a null check, so it must be set.
    /// </summary>
    public void UpdateReinforcementMaterial(
        SubWindowAccessUtility _subUtil,
        Data_card _afterCard,
        CardAtlas _cardAtlas,
        System.Action<System.Collections.Hashtable, string> _menuLoadCallback)
    {

        subWindow.Setup(_subUtil.cardList.ToArray(),
            SingletonMonoBehaviour<MenuUIRoot>.Instance.global.udata,
            _afterCard,
            _cardAtlas,
            eDrawPattern.Reinforcement_Check,
            _menuLoadCallback);
        subWindow.UpdateReinforcementMaterial(_subUtil.cardList.ToArray(),
            _cardAtlas);

        subWindow.subParamReinforce.SetLevel(_subUtil.level);
        subWindow.subParamReinforce.SetExp(_subUtil.totalExp);
        subWindow.subParamReinforce.SetSkillRate(_subUtil.skillRate);
        subWindow.subParamReinforce.NecessarySumMana(_subUtil.nsMana);
        subWindow.subParamReinforce.SetSkillRate(_subUtil.skillRate);
        subWindow.subParamReinforce.UpdateLimitBreak(_subUtil.limitBreakCnt);

    }

    /// <summary>
    /// Locks the menu for the whole effect run and returns only once isFinished is set, then
    /// unlocks and calls _endCallBack. With materials it waits for the first particle to land
    /// before the exp gauge starts; with none it plays the item limit-break path, which reaches
    /// Finish and runs the callback set here.
    /// </summary>
    public IEnumerator ReinforcementAnimation(Data_card _beforeCard, Data_card _afterCard, List<Data_card> materialCardList, uint _successRank, uint _addExp, System.Action _endCallBack)
    {

        //ロック開始
        MenuUIRoot menuRoot = SingletonMonoBehaviour<MenuUIRoot>.Instance;
        menuRoot.Lock();

        isFinished = false;
        isSkip = false;
        beforeCard = _beforeCard;
        afterCard = _afterCard;

        if (materialCardList.Count > 0)
        {
            StartCoroutine(ReinforcementCardAnimation(materialCardList));

            // OnCompleteReinforcement sets startCalc when particle 0 arrives, about 1.3 s (0.8 s
            // delay plus 0.5 s move) after launch.
            while (!startCalc)
            {
                yield return null;
            }

            // The gauge chain ends in Finish, which calls this delegate;
            // ReinforcementParamAnimation stores it in callback after its first 0.1 s wait.
            StartCoroutine(ReinforcementParamAnimation(_beforeCard, _afterCard, _successRank, _addExp, delegate() {
                isFinished = true;
            }));
        }
        else
        {
            callback = delegate() {
                isFinished = true;
            };
            StartCoroutine(ItemLimitBreakAnimation());
        }

        // On a skip, Finish is started and isFinished ends the loop on the next frame, so unlock
        // and _endCallBack can run while Finish is still destroying particles one per frame.
        while (!isFinished)
        {
            if (isSkip)
            {
                isFinished = true;
                StartCoroutine(Finish());
            }

            yield return null;
        }

        //ロック解除
        menuRoot.Unlock();

        _endCallBack();
    }


    /// <summary>
    /// Sends a particle from the limit-break item sprite to the card frame's limit-break sprite at
    /// index beforeCard.limit_break_count, the slot the new count fills; a card at count 1 targets
    /// slot 1.
    /// </summary>
    private IEnumerator ItemLimitBreakAnimation()
    {

        Vector3 upperCardPos = detailUpper.cardGroup.detailCardFrame.LimitBreakSpriteArray[beforeCard.limit_break_count].transform.position;

        SoundManager.PlaySE(104);
        Vector3 itemPos = subWindow.LimitBreakItemSprite.transform.position;
        GameObject go = Instantiate(particlePrefab, itemPos, Quaternion.identity) as GameObject;
        Animation fx = go.transform.GetComponent<Animation>();
        fxAnimList.Add(fx);
        Util.Attach(subWindow.LimitBreakItemSprite.gameObject.transform, go.transform);

        // iTween waits 0.8 s, moves linearly for 0.5 s, then calls OnCompleteLimitBreak on this
        // object.
        System.Collections.Hashtable hash = new System.Collections.Hashtable();
        hash.Add("delay", 0.8f);
        hash.Add("easeType", iTween.EaseType.linear);
        hash.Add("position", upperCardPos);
        hash.Add("time", 0.5f);
        hash.Add("oncomplete", "OnCompleteLimitBreak");
        hash.Add("oncompletetarget", gameObject);
        iTween.MoveTo(fx.gameObject, hash);

        // At 0.7 s the item sprite is hidden, just before the particle starts moving at 0.8 s; the
        // further 0.6 s brings the total to 1.3 s, when the particle arrives and the slot sprite
        // is switched on.
        yield return new WaitForSeconds(0.7f);

        subWindow.limitBreakItemSpriteActive = false;

        yield return new WaitForSeconds(0.6f);

        detailUpper.cardGroup.detailCardFrame.LimitBreakSpriteArray[beforeCard.limit_break_count].enabled = true;

        //限界突破
        yield return StartCoroutine(LimitBreak());
    }

    /// <summary>
    /// Removes the item particle; this path launches one particle, so the first entry is the one
    /// that finished.
    /// </summary>
    private void OnCompleteLimitBreak()
    {
        if (fxAnimList.Count > 0)
        {
            DestroyImmediate(fxAnimList.FirstOrDefault().gameObject);
            fxAnimList.Clear();
        }
    }

    /// <summary>
    /// Launches one particle per non-null material, 0.05 s apart, from the on-screen material slot
    /// at the same index to the upper card, and blanks each slot at 0.7 s. Slots are matched by
    /// position, so with three non-null materials slots 0, 1 and 2 are used.
    /// </summary>
    private IEnumerator ReinforcementCardAnimation(List<Data_card> materialCardList)
    {
        Vector3 upperCardPos = detailUpper.cardGroup.cardButton.transform.position;
        List<MenuCardData> materialMenuCardList = subWindow.subWindowMtrlData.materialCardList;
        int idx = 0;
        // The non-null count is recounted on each pass.
        while (idx < materialCardList.Where(n => n != null).Count())
        {
            SoundManager.PlaySE(104);
            Vector3 matPos = materialMenuCardList[idx].gameObject.transform.position;
            GameObject go = Instantiate(particlePrefab, matPos, Quaternion.identity) as GameObject;
            Animation fx = go.transform.GetComponent<Animation>();
            fxAnimList.Add(fx);
            Util.Attach(materialMenuCardList[idx].gameObject.transform, go.transform);

            System.Collections.Hashtable hash = new System.Collections.Hashtable();
            hash.Add("delay", 0.8f);
            hash.Add("easeType", iTween.EaseType.linear);
            hash.Add("position", upperCardPos);
            hash.Add("time", 0.5f);
            hash.Add("oncomplete", "OnCompleteReinforcement");
            hash.Add("oncompletetarget", gameObject);
            // The launch index goes to OnCompleteReinforcement, which uses it as the start signal
            // (index 0) and as the fxAnimList position; the two agree when fxAnimList is empty at
            // the start, as Finish leaves it.
            hash.Add("oncompleteparams", idx);
            iTween.MoveTo(fx.gameObject, hash);

            StartCoroutine(ReinforcementChangeTextureBlank(materialMenuCardList[idx]));

            yield return new WaitForSeconds(0.05f);
            ++idx;
        }
    }

    private void OnCompleteReinforcement(int idx)
    {
        if (idx == 0 && startCalc == false)
            startCalc = true;

        // The entry is nulled rather than removed so later indices stay aligned; Finish destroys
        // anything left and clears the list.
        if (idx < fxAnimList.Count && fxAnimList[idx] != null)
        {
            DestroyImmediate(fxAnimList[idx].gameObject);
            fxAnimList[idx] = null;
        }
    }

    /// <summary>
    /// Waits 0.7 s, just before the particle leaves, then switches the material slot to the blank
    /// card look and hides its icons and labels.
    /// </summary>
    private IEnumerator ReinforcementChangeTextureBlank(MenuCardData _card)
    {
        yield return new WaitForSeconds(0.7f);

        _card.CardSpriteName = "blank_card";
        _card.CardAtlas = SingletonMonoBehaviour<AtlasManager>.Instance.blankAtlas.GetAtlas("blank_card");
        _card.isElementFrameActive = false;
        _card.isWeaponIconActive = false;
        _card.isJewelEquip = false;
        _card.statusLabelEnable = false;
        _card.raritySpriteEnable(false);
        _card.keySpriteEnable(false);
        _card.newSpriteEnable(false);
    }

    /// <summary>
    /// Animates the exp gauge for one level per call. If the added exp reaches the next level, the
    /// level-up effect plays and LvUpEffectEnd calls this again with the rest. Otherwise, or once
    /// there is no next level row or lv reaches afterCard.limit_lv, it moves on to SkillLvUp.
    /// </summary>
    private IEnumerator ReinforcementParamAnimation(Data_card _beforeCard, Data_card _afterCard, uint _successRank, uint _addExp, System.Action _callback)
    {
        GuardianDetailStatus status = detailUpper.swaipObjDictionary[0].GetComponent<GuardianDetailStatus>();

        yield return new WaitForSeconds(0.1f);
        beforeCard = _beforeCard;
        afterCard = _afterCard;
        successRank = _successRank;
        addExp = _addExp;
        callback = _callback;

        if (isSkip)
        {
            isFinished = true;
            StartCoroutine(Finish());

            yield break;
        }

        // Level rows for the card's rarity and growth speed; the code treats each row's exp as the
        // total needed to reach that level.
        IEnumerable<mst_card_level> mstCardLevel = Global.master<mst_card_level>().list.Where(n => n.rarity == _beforeCard.mst.rarity && n.growth_speed_cd == _beforeCard.mst.growth_speed_cd);

        if (lv == 0)
            lv = beforeCard.lv;

        mst_card_level _mst_card_level_now = mstCardLevel.Where(n => n.lv == lv).FirstOrDefault();
        mst_card_level _mst_card_level_next = mstCardLevel.Where(n => n.lv == lv + 1).FirstOrDefault();

        // Shows a full gauge at the cap: there is no next row, or lv is already at the card's
        // limit level.
        if (_mst_card_level_next == null || lv >= _afterCard.limit_lv)
        {
            status.ExpGauge.Initialize(1, 1);
            StartCoroutine(SkillLvUp());
            yield break;
        }

        float max = 1f;
        float now = 1f;

        lv = (lv == 0) ? _beforeCard.lv : lv;

        // Only the first pass starts from the card's real exp; later passes start at the level's
        // own threshold, so the gauge starts empty.
        uint nowExp = (lv == beforeCard.lv) ? beforeCard.exp : _mst_card_level_now.exp;

        isLvUp = false;

        // Example: rows at 100 for lv and 250 for lv+1, beforeCard.exp 180, addExp 200, gives max
        // 150, now 80, next 70 and modExp 130, so the gauge fills by 70, lv goes up, and addExp
        // becomes 130 for the next pass, which starts at now 0.
        max = _mst_card_level_next.exp - _mst_card_level_now.exp;
        now = nowExp - _mst_card_level_now.exp;

        status.ExpGauge.Initialize(max, now);

        float next = max - now;
        // Both values are cast to int so that a shortfall comes out negative instead of wrapping
        // as uint.
        int modExp = (int)addExp - (int)next;

        SoundManager.PlaySE(107);

        if (modExp >= 0)
        {
            ++lv;
            isLvUp = true;
            status.ExpGauge.AddValue(next);
            addExp = (uint)modExp;
        }
        else
        {
            status.ExpGauge.AddValue(addExp);
        }

        // Each frame while the gauge moves, a skip ends this pass and goes to Finish.
        while (status.ExpGauge.isMove)
        {
            if (isSkip)
            {
                isFinished = true;
                StartCoroutine(Finish());

                yield break;
            }
            yield return null;
        }

        SoundManager.StopSEGroup(107);

        if (isLvUp)
        {
            SoundManager.PlaySE(108);
            // The new label is the shown level plus one, capped at the max label read without its
            // first character; with a max of 50, a level of 49 shows 50 and 30 shows 31.
            uint level = ((uint.Parse(status.guardianLvLabel.text) + 1) >= uint.Parse(status.guardianMaxLvLabel.text.Substring(1))) ? uint.Parse(status.guardianMaxLvLabel.text.Substring(1)) : uint.Parse(status.guardianLvLabel.text) + 1;
            status.guardianLvLabel.text = level.ToString();

            Animator animator = null;
            AnimationEndCallback animEnd = null;
            // The first level-up creates the effect and its end callback. Later ones reactivate
            // it, replay its particles and restart the animator's current state from time 0.
            if (lvUpEffect == null)
            {
                Vector3 upperCardPos = detailUpper.cardGroup.cardButton.transform.position;
                lvUpEffect = Instantiate(lvUpEffectPrefab, upperCardPos, Quaternion.identity) as GameObject;
                Util.Attach(detailUpper.cardGroup.cardButton.transform, lvUpEffect.transform);
                lvUpEffect.SetActive(true);
                animator = lvUpEffect.GetComponent<Animator>();
                animEnd = lvUpEffect.AddComponent<AnimationEndCallback>();
                animEnd.SetupAnimEvent(LvUpEffectEnd);
            }
            else
            {
                lvUpEffect.SetActive(true);
                animator = lvUpEffect.GetComponent<Animator>();
                animEnd = lvUpEffect.GetComponent<AnimationEndCallback>();
                if (animEnd == null)
                {
                    animEnd = lvUpEffect.AddComponent<AnimationEndCallback>();
                }

                ParticleSystem[] children = lvUpEffect.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem pSys in children) pSys.Play();

                AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
                animator.Play(state.nameHash, 0, 0.0f);
            }

        }
        else
        {
            // With no level-up there is no effect, so control goes straight to the skill step.
            StartCoroutine(SkillLvUp());
        }
    }

    /// <summary>
    /// Runs when the level-up effect ends; isLvUp still holds the value from the pass that started
    /// it, so another gauge pass runs with the remaining addExp.
    /// </summary>
    private void LvUpEffectEnd(GameObject obj)
    {
        lvUpEffect.SetActive(false);

        if (isLvUp)
        {
            StartCoroutine(ReinforcementParamAnimation(beforeCard, afterCard, successRank, addExp, callback));
        }
        else
        {
            StartCoroutine(SkillLvUp());
        }
    }

    /// <summary>
    /// Plays the skill level effect only when the skill level changed, and its end callback goes on
    /// to LimitBreak; otherwise LimitBreak starts at once.
    /// </summary>
    private IEnumerator SkillLvUp()
    {
        if (beforeCard.skill_lv != afterCard.skill_lv)
        {
            SoundManager.PlaySE(108);
            Vector3 upperCardPos = detailUpper.cardGroup.cardButton.transform.position;
            skillLvUpEffect = Instantiate(skillLvUpEffectPrefab, upperCardPos, Quaternion.identity) as GameObject;
            Util.Attach(detailUpper.cardGroup.cardButton.transform, skillLvUpEffect.transform);
            AnimationEndCallback animEnd = skillLvUpEffect.AddComponent<AnimationEndCallback>();
            animEnd.SetupAnimEvent(SkillLvUpEffectEnd);
            skillLvUpEffect.SetActive(true);
            yield return new WaitForSeconds(0.2f);
        }
        else
        {
            StartCoroutine(LimitBreak());
        }
    }

    public void SkillLvUpEffectEnd(GameObject obj)
    {
        skillLvUpEffect.SetActive(false);

        //限界突破
        StartCoroutine(LimitBreak());
    }

    /// <summary>
    /// Runs only when the limit-break count rose: it plays the effect and, after 0.2 s, sets the
    /// card frame's count, and LimitBreakEnd then goes to Finish. Without a rise it goes straight
    /// to Finish.
    /// </summary>
    private IEnumerator LimitBreak()
    {
        if (beforeCard.limit_break_count < afterCard.limit_break_count)
        {
            SoundManager.PlaySE(108);
            Vector3 upperCardPos = detailUpper.cardGroup.cardButton.transform.position;
            if (lbEffect == null)
            {
                lbEffect = Instantiate(limitBreakEffectPrefab, upperCardPos, Quaternion.identity) as GameObject;
            }

            Util.Attach(detailUpper.cardGroup.cardButton.transform, lbEffect.transform);
            AnimationEndCallback animEnd = lbEffect.AddComponent<AnimationEndCallback>();
            animEnd.SetupAnimEvent(LimitBreakEnd);
            lbEffect.SetActive(true);
            yield return new WaitForSeconds(0.2f);

            // The card frame is looked up under the card button once and cached until Finish
            // clears it.
            if (cardFrame == null)
            {
                cardFrame = detailUpper.cardGroup.cardButton.gameObject.GetComponentInChildren<GuardianDetailCardFrame>();
            }
            cardFrame.SetLimitBreakCount(afterCard.limit_break_count);
        }
        else
        {
            StartCoroutine(Finish());
        }
    }

    /// <summary>
    /// Shows the item sprite again after ItemLimitBreakAnimation hid it.
    /// </summary>
    public void LimitBreakEnd(GameObject obj)
    {
        lbEffect.SetActive(false);
        subWindow.limitBreakItemSpriteActive = true;
        StartCoroutine(Finish());
    }

    /// <summary>
    /// Shows stat gains as after minus before for hp, atk, def and energy; hp 1200 to 1350 gives
    /// 150. The next click in Update hides them.
    /// </summary>
    public void ShowReinforceParam()
    {
        GuardianDetailStatus status = detailUpper.swaipObjDictionary[0].GetComponent<GuardianDetailStatus>();

        uint hpBonus = afterCard.hp - beforeCard.hp;
        uint atkBonus = afterCard.atk - beforeCard.atk;
        uint defBonus = afterCard.def - beforeCard.def;
        uint engBonus = afterCard.energy - beforeCard.energy;

        status.SetBonusParam(hpBonus, atkBonus, defBonus, engBonus);

        isShowBonusParam = true;
    }

    private void DisableReinforceParam()
    {
        GuardianDetailStatus status = detailUpper.swaipObjDictionary[0].GetComponent<GuardianDetailStatus>();
        status.DisableBonusParam();
    }

    /// <summary>
    /// Final state for both a normal end and a skip: the status group is redrawn from afterCard and
    /// the frame's limit-break count is set, so a skipped run still shows the result. Leftover
    /// particles are then destroyed one per frame, and callback runs last.
    /// </summary>
    private IEnumerator Finish()
    {
        // Cleared so the frame is looked up again below.
        cardFrame = null;
        detailUpper.statusGroup.Setup(afterCard, eGuardianDetailPattern.Now, false);

        if (beforeCard.limit_break_count < afterCard.limit_break_count)
        {
            if (cardFrame == null)
            {
                cardFrame = detailUpper.cardGroup.cardButton.gameObject.GetComponentInChildren<GuardianDetailCardFrame>();
            }
            cardFrame.SetLimitBreakCount(afterCard.limit_break_count);
        }

        for (int i = 0; i < fxAnimList.Count; ++i)
        {
            if (fxAnimList[i] != null)
            {
                DestroyImmediate(fxAnimList[i].gameObject);
                fxAnimList[i] = null;
            }

            yield return null;
        }
        fxAnimList.Clear();

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Jumps each active effect's current animator state to normalized time 1, its end.
    /// </summary>
    public void SkipEffect()
    {
        Animator animator = null;
        AnimatorStateInfo state = new AnimatorStateInfo();
        if (lvUpEffect != null && lvUpEffect.activeSelf)
        {
            animator = lvUpEffect.GetComponent<Animator>();
            state = animator.GetCurrentAnimatorStateInfo(0);
            animator.Play(state.nameHash, 0, 1.0f);

        }
        if (skillLvUpEffect != null && skillLvUpEffect.activeSelf)
        {
            animator = skillLvUpEffect.GetComponent<Animator>();
            state = animator.GetCurrentAnimatorStateInfo(0);
            animator.Play(state.nameHash, 0, 1.0f);
        }
        if (lbEffect != null && lbEffect.activeSelf)
        {
            animator = lbEffect.GetComponent<Animator>();
            state = animator.GetCurrentAnimatorStateInfo(0);
            animator.Play(state.nameHash, 0, 1.0f);
        }
    }

    /// <summary>
    /// Shows the sub window and fills it for Evolution_Check with the current card as the base.
    /// </summary>
    public void EvolutionSetup(System.Collections.ArrayList _materialArray, Data_user _user, CardAtlas _cardAtlas, System.Action<System.Collections.Hashtable, string> _menuLoadCallback)
    {
        TsSubWindow.gameObject.SetActive(true);

        subWindow.EvolutionSetup(_materialArray, _user, card, _cardAtlas, eDrawPattern.Evolution_Check, _menuLoadCallback);
    }

    public void UpdateEvolutionCard(Data_card _beforeCard)
    {
        subWindow.UpdateEvolutionBaseCard(_beforeCard);
    }

    public void UpdateEvolutionMaterialList(System.Collections.ArrayList _materialList, CardAtlas _cardAtlas)
    {
        subWindow.UpdateEvolutionMaterial(_materialList, _cardAtlas);
    }

    /// <summary>
    /// Refreshes the upper status, waits for the lower section's equipped-jewel data, then starts
    /// the equip list without waiting for it. Only cards whose usr_user_jewel_id and mst_jewel_id
    /// are both non-zero are passed on.
    /// </summary>
    public IEnumerator JewelSetup(Data_card _baseCard, List<Data_jewel> _jewelList, List<Data_card> _cardList, int _menuDepth, System.Action<System.Collections.Hashtable> _callApiCallback)
    {
        detailUpper.UpdateStatus(_baseCard);

        yield return StartCoroutine(detailLower.SetupEquipJewelData(_baseCard));

        StartCoroutine(detailLower.SetupJewelEquipList(
            _cardList.Where(n => n.usr_user_jewel_id != 0 && n.mst_jewel_id != 0).ToList(),
            _jewelList,
            _menuDepth,
            _callApiCallback));
    }

    /// <summary>
    /// Same steps as JewelSetup, but the existing list is updated in place.
    /// </summary>
    public IEnumerator JewelUpdate(Data_card _baseCard, List<Data_jewel> _jewelList, List<Data_card> _cardList)
    {
        detailUpper.UpdateStatus(_baseCard);

        yield return StartCoroutine(detailLower.SetupEquipJewelData(_baseCard));

        detailLower.UpdateJewelList(
            _cardList.Where(n => n.usr_user_jewel_id != 0 && n.mst_jewel_id != 0).ToList(),
            _jewelList);
    }

    /// <summary>
    /// 上半分の詳細画面展開時に呼ばれる
    /// </summary>
    /// <param name="_isExpansion">true:拡大中 false:縮小中</param>
    public void OnClicked(bool _isExpansion)
    {
        if (clickedCallback != null)
        {
            clickedCallback(_isExpansion);
        }

        // The upper toggle is switched off first and turned back on below only for Detail without
        // evolution or for Evolution_Result, each with a card, and only when the section is not
        // expanded.
        detailUpper.toggleActive = false;
        switch (_drawPattern)
        {
            case eDrawPattern.Detail:
            case eDrawPattern.Evolution_Result:
            case eDrawPattern.Jewel:
            case eDrawPattern.Other_User:
                // While the upper section is expanded, the lower section and center line are
                // hidden; collapsing it shows them again.
                TsDetailLower.gameObject.SetActive(!_isExpansion);
                TsCenterLine.gameObject.SetActive(!_isExpansion);
                if ((_drawPattern == eDrawPattern.Detail && this.isEvolution == false && card != null)
                    || (_drawPattern == eDrawPattern.Evolution_Result && card != null))
                {
                    //詳細表示,進化結果表示の時だけ許可する
                    detailUpper.toggleActive = !_isExpansion;
                }
                break;
            case eDrawPattern.Reinforcement_Check:
                TsSubWindow.gameObject.SetActive(!_isExpansion);
                TsCenterLine.gameObject.SetActive(!_isExpansion);
                break;
            case eDrawPattern.Evolution_Check:
                TsSubWindow.gameObject.SetActive(!_isExpansion);
                break;
        }
    }

    /// <summary>
    /// Returns false after collapsing an expanded upper section, so the first close only shrinks
    /// it; true means nothing was expanded and the screen may close.
    /// </summary>
    public bool CloseScene()
    {
        if (detailUpper.IsExpansion)
        {
            detailUpper.IsExpansion = false;
            detailUpper.GuardianSpriteExpansion();
            return false;
        }

        return true;
    }

	/// <summary>
	/// Edit has the same value as Detail, so every switch and comparison on Detail also applies to
	/// Edit.
	/// </summary>
	public enum eDrawPattern
    {
        Detail,                 //ガーディアンの詳細を表示
        Reinforcement_Check,    //強化画面表示
        Reinforcement_Material, //強化ガーディアン表示
        Reinforcement_Result,   //強化結果画面表示
        Evolution_Check,        //進化画面表示
        Evolution_Result,       //進化結果画面
        Jewel,                  //装備設定
        PictorialBook,          //図鑑詳細
        Return,                 //Returnボタン
        Other_User,             //他プレイヤー詳細
        Edit = Detail,
    }

}
