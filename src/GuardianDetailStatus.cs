/*
 * Fills a guardian detail panel with a card's level and max level, cost, HP, ATK, DEF, energy,
 * action type, jewel bonus and experience gauge. Each value label is built on its first read by a
 * lazy property, parented under an inspector-assigned background sprite, and destroyed in
 * OnDestroy. Setup either takes master card and jewel ids, showing level 1 and an empty gauge, or
 * takes a Data_card, showing its own level, stats and experience. The evolution flag sends the
 * Data_card form to the master-id form. Each Setup hides the four bonus labels first, then reveals
 * only the one the equipped jewel boosts.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

public class GuardianDetailStatus : MonoBehaviour
{
    /// <summary>
    /// Each background sprite below is set in the inspector and becomes the parent of the labels
    /// built at runtime, so a label getter fails on its first read if its sprite is unassigned.
    /// </summary>
    [Header("---ガーディアンのレベル")]
    [SerializeField]
    private UISprite LvBG = null;
    /// <summary>
    /// Backing fields stay null until their property is first read; OnDestroy and the enable
    /// setters read them directly so that they never create a label.
    /// </summary>
    private UILabel _guardianLvLabel = null;
    private UILabel _guardianMaxLvLabel = null;

    [SerializeField]
    [Header("---ガーディアンのコスト")]
    private UISprite CostBG = null;
    private UILabel _guardianCost = null;

    [Header("---ガーディアンのHP")]
    [SerializeField]
    private UISprite HP_BG = null;
    private UILabel _guardianHP = null;
    /// <summary>
    /// Bonus labels sit on the same background as the stat value, to its right, and show either a
    /// jewel bonus or the values passed to the public SetBonusParam.
    /// </summary>
    private UILabel _bonusHP = null;

    [SerializeField]
    [Header("---ガーディアンのATK")]
    private UISprite ATK_BG = null;
    private UILabel _guardianATK = null;
    private UILabel _bonusATK = null;

    [Header("---ガーディアンのDEF")]
    [SerializeField]
    private UISprite DEF_BG = null;
    private UILabel _guardianDEF = null;
    private UILabel _bonusDEF = null;

    [SerializeField]
    [Header("---ガーディアンのENG")]
    private UISprite ENG_BG = null;
    private UILabel _guardianENG = null;
	/// <summary>
	/// Shows the bonus beside the energy value; the SPD and ENG names in this file all refer to
	/// that one row.
	/// </summary>
	private UILabel _bonusSPD = null;
    
	[Header("---ガーディアンのタイプ")]
    [SerializeField]
    private UISprite TYP_BG = null;
    private UILabel _guardianTYP = null;
    
    [SerializeField]
    private UtilGauge expGauge = null;

    [SerializeField]
    private UIFont uiFont = null;

    /// <summary>
    /// One settings object is shared by every label this panel creates.
    /// </summary>
    private UILabelSetting labelSetting = new UILabelSetting();

    /// <summary>
    /// Public so that other code can overwrite the level text after Setup.
    /// </summary>
    public UILabel guardianLvLabel
    {
        get
        {
            if (_guardianLvLabel == null)
            {
                _guardianLvLabel = GuardiansUtil.CreateWidget<UILabel>("Lv", LvBG.transform);
                labelSetting.SetLabelStatus(1,_guardianLvLabel);
                GuardiansUtil.SetupLabel(_guardianLvLabel, uiFont, 24, new Vector2(39, 26), 10);
                // The level's right edge ends at x 99 and the max label's bottom-left corner
                // starts at x 101, so the two read together as one text such as "12/50".
                _guardianLvLabel.pivot = UIWidget.Pivot.Right;
                // Asks NGUI to rebuild the label after its pivot has changed.
                _guardianLvLabel.MarkAsChanged();
                _guardianLvLabel.transform.localPosition = new Vector3(99, 0, 0);
            }
            return _guardianLvLabel;
        }
    }

    public UILabel guardianMaxLvLabel
    {
        get
        {
            if (_guardianMaxLvLabel == null)
            {
                _guardianMaxLvLabel = GuardiansUtil.CreateWidget<UILabel>("MaxLv", LvBG.transform);
                labelSetting.SetLabelStatus(1, _guardianMaxLvLabel);
                GuardiansUtil.SetupLabel(_guardianMaxLvLabel, uiFont, 20, new Vector2(46, 26), 10);
                _guardianMaxLvLabel.pivot = UIWidget.Pivot.BottomLeft;
                _guardianMaxLvLabel.MarkAsChanged();
                _guardianMaxLvLabel.transform.localPosition = new Vector3(101, -13, 0);
            }
            return _guardianMaxLvLabel;
        }
    }

    private UILabel guardianCost
    {
        get
        {
            if (_guardianCost == null)
            {
                _guardianCost = GuardiansUtil.CreateWidget<UILabel>("CostValue", CostBG.transform);
                labelSetting.SetLabelStatus(1,_guardianCost);
                GuardiansUtil.SetupLabel(_guardianCost, uiFont,24, new Vector2(55, 26), 10);
                _guardianCost.transform.localPosition = new Vector3(111, 0, 0);
            }
            return _guardianCost;
        }
    }

    private UILabel guardianHP
    {
        get
        {
            if(_guardianHP == null)
            {
                // The value label sits at x 174 and the bonus label at x 260 on the same
                // background, so the bonus appears after the value.
                _guardianHP = GuardiansUtil.CreateWidget<UILabel>("HPValue", HP_BG.transform);
                labelSetting.SetLabelStatus(1, _guardianHP);
                GuardiansUtil.SetupLabel(_guardianHP, uiFont, 24, new Vector2(100, 30), 10);
                _guardianHP.transform.localPosition = new Vector3(174, 0, 0);
            }
            return _guardianHP;
        }
    }

    private UILabel bonusHP
    {
        get
        {
            if(_bonusHP == null)
            {
                _bonusHP = GuardiansUtil.CreateWidget<UILabel>("HP_BonusParam", HP_BG.transform);
                labelSetting.SetLabelStatus(1, _bonusHP);
                GuardiansUtil.SetupLabel(_bonusHP, uiFont, 20, new Vector2(72, 24), 10);
                _bonusHP.transform.localPosition = new Vector3(260, -3, 0);
            }
            return _bonusHP;
        }
    }

    /// <summary>
    /// Write-only. It touches only a label that already exists, so hiding never creates one, and
    /// showing a label not yet built does nothing; in that case the getter read afterwards builds
    /// it.
    /// </summary>
    private bool isBonusHPEnable
    {
        set
        {
            if (_bonusHP != null)
            {
                _bonusHP.enabled = value;
            }
        }
    }
    
    private UILabel guardianATK
    {
        get
        {
            if (_guardianATK == null)
            {
                _guardianATK = GuardiansUtil.CreateWidget<UILabel>("ATKValue", ATK_BG.transform);
                labelSetting.SetLabelStatus(1, _guardianATK);
                GuardiansUtil.SetupLabel(_guardianATK, uiFont, 24, new Vector2(100, 30), 10);
                _guardianATK.transform.localPosition = new Vector3(174, 1, 0);
            }
            return _guardianATK;
        }
    }

    private UILabel bonusATK
    {
        get
        {
            if (_bonusATK == null)
            {
                _bonusATK = GuardiansUtil.CreateWidget<UILabel>("ATK_BonusParam", ATK_BG.transform);
                labelSetting.SetLabelStatus(1, _bonusATK);
                GuardiansUtil.SetupLabel(_bonusATK, uiFont, 20, new Vector2(72, 24), 10);
                _bonusATK.transform.localPosition = new Vector3(260, -2, 0);
            }
            return _bonusATK;
        }
    }
    
    private bool isBonusATKEnable
    {
        set
        {
            if (_bonusATK != null)
            {
                _bonusATK.enabled = value;
            }
        }
    }

    private UILabel guardianDEF
    {
        get
        {
            if(_guardianDEF == null)
            {
                _guardianDEF = GuardiansUtil.CreateWidget<UILabel>("DEFValue", DEF_BG.transform);
                labelSetting.SetLabelStatus(1, _guardianDEF);
                GuardiansUtil.SetupLabel(_guardianDEF, uiFont, 24, new Vector2(100, 30), 10);
                _guardianDEF.transform.localPosition = new Vector3(174, 1, 0);
            }
            return _guardianDEF;
        }
    }

    private UILabel bonusDEF
    {
        get
        {
            if(_bonusDEF == null)
            {
                _bonusDEF = GuardiansUtil.CreateWidget<UILabel>("DEF_BonusParam", DEF_BG.transform);
                labelSetting.SetLabelStatus(1, _bonusDEF);
                GuardiansUtil.SetupLabel(_bonusDEF, uiFont, 20, new Vector2(72, 24), 10);
                _bonusDEF.transform.localPosition = new Vector3(260, -2, 0);
            }
            return _bonusDEF;
        }
    }

    private bool isBonusDEFEnable
    {
        set
        {
            if (_bonusDEF != null)
            {
                _bonusDEF.enabled = value;
            }
        }
    }

    private UILabel guardianENG
    {
        get
        {
            if (_guardianENG == null)
            {
                // The energy value label is named "SPDValue" in the hierarchy.
                _guardianENG = GuardiansUtil.CreateWidget<UILabel>("SPDValue", ENG_BG.transform);
                labelSetting.SetLabelStatus(1, _guardianENG);
                GuardiansUtil.SetupLabel(_guardianENG, uiFont, 24, new Vector2(100, 30), 10);
                _guardianENG.transform.localPosition = new Vector3(174, 1, 0);
            }
            return _guardianENG;
        }
    }

    private UILabel bonusSPD
    {
        get
        {
            if (_bonusSPD == null)
            {
                _bonusSPD = GuardiansUtil.CreateWidget<UILabel>("ENG_BonusParam", ENG_BG.transform);
                labelSetting.SetLabelStatus(1, _bonusSPD);
                GuardiansUtil.SetupLabel(_bonusSPD, uiFont, 20, new Vector2(72, 24), 10);
                _bonusSPD.transform.localPosition = new Vector3(260, -2, 0);
            }
            return _bonusSPD;
        }
    }

    private bool isBonusSPDEnable
    {
        set
        {
            if (_bonusSPD != null)
            {
                _bonusSPD.enabled = value;
            }
        }
    }

    private UILabel guardianTYP
    {
        get
        {
            if (_guardianTYP == null)
            {
                _guardianTYP = GuardiansUtil.CreateWidget<UILabel>("TYPValue", TYP_BG.transform);
                labelSetting.SetLabelStatus(1, _guardianTYP);
                GuardiansUtil.SetupLabel(_guardianTYP, uiFont, 24, new Vector2(100, 30), 10);
                _guardianTYP.transform.localPosition = new Vector3(174, 1, 0);
            }
            return _guardianTYP;
        }
    }

    public UtilGauge ExpGauge
    {
        get { return expGauge; }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Works through the backing fields so that no label is created during teardown.
    /// </summary>
    void OnDestroy()
    {
        GuardiansUtil.DestroyWidget(_bonusHP);
        GuardiansUtil.DestroyWidget(_bonusATK);
        GuardiansUtil.DestroyWidget(_bonusDEF);
        GuardiansUtil.DestroyWidget(_bonusSPD);
        GuardiansUtil.DestroyWidget(_guardianHP);
        GuardiansUtil.DestroyWidget(_guardianATK);
        GuardiansUtil.DestroyWidget(_guardianDEF);
        GuardiansUtil.DestroyWidget(_guardianENG);
        GuardiansUtil.DestroyWidget(_guardianTYP);
        GuardiansUtil.DestroyWidget(_guardianCost);
        GuardiansUtil.DestroyWidget(_guardianLvLabel);
        GuardiansUtil.DestroyWidget(_guardianMaxLvLabel);
    }

    /// <summary>
    /// Same as the four-argument form with no limit breaks.
    /// </summary>
    public void Setup(ulong _mst_card_id, ulong _mst_jewel_id, eGuardianDetailPattern _ePattren)
    {
        Setup(_mst_card_id, _mst_jewel_id, 0, _ePattren);

    }
    public void Setup(ulong _mst_card_id, ulong _mst_jewel_id,uint _limitBreakCount, eGuardianDetailPattern _ePattren)
    {
        // Clears any bonus left from an earlier Setup, because the new jewel may boost a different
        // stat or none at all.
        isBonusHPEnable = false;
        isBonusATKEnable = false;
        isBonusDEFEnable = false;
        isBonusSPDEnable = false;

        var mst_card = Global.master<mst_card>()[_mst_card_id];

        // A card shown from master data has no progress, so it always shows level 1.
        guardianLvLabel.text = "1";
        Debug.Log(ActionCd.Get(mst_card.action_cd));

        // The cap rises by LIMITBREAK_UP_LEVEL for each limit break and is clamped to MAX_LEVEL.
        // For example, max_lv 50 with two breaks and a step of 5 gives 60, unless MAX_LEVEL is
        // lower.
        uint maxLv = mst_card.max_lv + _limitBreakCount * Configuration.LIMITBREAK_UP_LEVEL;
        if (maxLv > Configuration.MAX_LEVEL)
        {
            maxLv = Configuration.MAX_LEVEL;
        }
        SetMaxLv(maxLv);
        // A jewel id of 0 leaves every bonus hidden.
        SetBonusParam(_mst_jewel_id);

        guardianCost.text = mst_card.cost.ToString();
        // With master data only the Init pattern yields real stats; any other pattern shows "0".
        guardianHP.text    = GetHp(mst_card, _ePattren);
        guardianATK.text   = GetAtk(mst_card, _ePattren);
        guardianENG.text = GetEng(mst_card, _ePattren);
        guardianDEF.text   = GetDef(mst_card, _ePattren);
        guardianTYP.text   = ActionCd.Get(mst_card.action_cd);

        // With no card, the gauge starts at zero.
        SetExpGauge();
    }

    /// <summary>
    /// With _isEvolution, the panel shows the evolved master card at level 1, keeping this card's
    /// jewel and limit breaks.
    /// </summary>
    public void Setup(Data_card _card, eGuardianDetailPattern _ePattren, bool _isEvolution = false)
    {
        if (_isEvolution)
        {
            Setup(_card.mst.evolution_mst_card_id, _card.mst_jewel_id, _card.limit_break_count, _ePattren);
            return;
        }

        isBonusHPEnable = false;
        isBonusATKEnable = false;
        isBonusDEFEnable = false;
        isBonusSPDEnable = false;

        // The shown level never exceeds the limit: lv 55 with limit_lv 50 shows "50".
        guardianLvLabel.text = _card.lv >= _card.limit_lv ? _card.limit_lv.ToString() : _card.lv.ToString();
        Debug.Log(ActionCd.Get(_card.mst.action_cd));

        // Uses the card's own limit_lv, which this path does not clamp.
        SetMaxLv(_card.limit_lv);
        SetBonusParam(_card);

        guardianCost.text = _card.mst.cost.ToString();
        guardianHP.text    = GetHp(_card, _ePattren);
        guardianATK.text   = GetAtk(_card, _ePattren);
        guardianENG.text = GetEng(_card, _ePattren);
        guardianDEF.text   = GetDef(_card, _ePattren);
        guardianTYP.text   = ActionCd.Get(_card.mst.action_cd);

        SetExpGauge(_card);
    }

    /// <summary>
    /// Produces text such as "/60", which the level label's right pivot places just after the
    /// current level.
    /// </summary>
    private void SetMaxLv(uint _maxLv)
    {
        guardianMaxLvLabel.text = "/" + _maxLv;
    }

    /// <summary>
    /// A jewel with param 30 yields "(+30)".
    /// </summary>
    private string GetBonusData(mst_jewel _mst_jewel)
    {
        return "(+" + _mst_jewel.param + ")";
    }

    private void SetBonus(UILabel _label, string _strBonus)
    {
        _label.text = _strBonus;
    }

    /// <summary>
    /// Enables and fills the bonus label for the one stat the jewel code names; any other code
    /// shows no bonus.
    /// </summary>
    private void SetBonusParam(mst_jewel _mst_jewel)
    {
        var jewel_cd = _mst_jewel.jewel_cd;
        switch (jewel_cd)
        {
            case eJewelCd.Hp:
                isBonusHPEnable = true;
                SetBonus(bonusHP, GetBonusData(_mst_jewel));
                break;
            case eJewelCd.Atk:
                isBonusATKEnable = true;
                SetBonus(bonusATK, GetBonusData(_mst_jewel));
                break;
            case eJewelCd.Def:
                isBonusDEFEnable = true;
                SetBonus(bonusDEF, GetBonusData(_mst_jewel));
                break;
            case eJewelCd.Energy:
                isBonusSPDEnable = true;
                SetBonus(bonusSPD, GetBonusData(_mst_jewel));
                break;
        }
    }

    /// <summary>
    /// Shows all four bonus labels at once, left-aligned, each text starting with an NGUI colour
    /// tag, e.g. hp 12 gives "[33ccff]+12".
    /// </summary>
    public void SetBonusParam(uint hp, uint atk, uint def, uint spd)
    {
        isBonusHPEnable = true;
        bonusHP.alignment = NGUIText.Alignment.Left;
        SetBonus(bonusHP, "[33ccff]+"+ hp.ToString());
        isBonusATKEnable = true;
        bonusATK.alignment = NGUIText.Alignment.Left;
        SetBonus(bonusATK, "[33ccff]+" + atk.ToString());
        isBonusDEFEnable = true;
        bonusDEF.alignment = NGUIText.Alignment.Left;
        SetBonus(bonusDEF, "[33ccff]+" + def.ToString());
        isBonusSPDEnable = true;
        bonusSPD.alignment = NGUIText.Alignment.Left;
        SetBonus(bonusSPD, "[33ccff]+" + spd.ToString());
    }

    /// <summary>
    /// Undoes the public SetBonusParam by restoring Automatic alignment and hiding the labels. The
    /// getters here build any label that does not exist yet.
    /// </summary>
    public void DisableBonusParam()
    {
        bonusHP.alignment = NGUIText.Alignment.Automatic;
        isBonusHPEnable = false;
        bonusATK.alignment = NGUIText.Alignment.Automatic;
        isBonusATKEnable = false;
        bonusDEF.alignment = NGUIText.Alignment.Automatic;
        isBonusDEFEnable = false;
        bonusSPD.alignment = NGUIText.Alignment.Automatic;
        isBonusSPDEnable = false;
    }

    private void SetBonusParam(Data_card _card)
    {
        // A null card or a jewel id of 0 means nothing is equipped, so no bonus is shown.
        if (_card == null || _card.mst_jewel_id == 0)
        {
            return;
        }
        SetBonusParam(_card.mstJewel);
    }
    private void SetBonusParam(ulong _mst_jewel_id)
    {
        if (_mst_jewel_id == 0)
        {
            return;
        }
        // Looks the jewel up in the master table by its id.
        var mst_jewel = Global.master<mst_jewel>()[_mst_jewel_id];
        SetBonusParam(mst_jewel);
    }
    private string GetHp(mst_card _mst_card, eGuardianDetailPattern _ePattren)
    {
        switch (_ePattren)
        {
            case eGuardianDetailPattern.Init:
                return _mst_card.init_hp.ToString();
            default:
                return "0";
        }
    }

    /// <summary>
    /// Init shows the master's base value and Now shows the card's current value; any other pattern
    /// shows "0". GetAtk, GetDef and GetEng follow the same rule.
    /// </summary>
    private string GetHp(Data_card _card, eGuardianDetailPattern _ePattren)
    {
        switch (_ePattren)
        {
            case eGuardianDetailPattern.Init:
                return _card.mst.init_hp.ToString();
            case eGuardianDetailPattern.Now:
                return _card.hp.ToString();
            default:
                return "0";
        }
    }

    private string GetAtk(mst_card _mst_card, eGuardianDetailPattern _ePattren)
    {
        switch (_ePattren)
        {
            case eGuardianDetailPattern.Init:
                return _mst_card.init_atk.ToString();
            default:
                return "0";
        }
    }

    private string GetAtk(Data_card _card, eGuardianDetailPattern _ePattren)
    {
        switch (_ePattren)
        {
            case eGuardianDetailPattern.Init:
                return _card.mst.init_atk.ToString();
            case eGuardianDetailPattern.Now:
                return _card.atk.ToString();
            default:
                return "0";
        }
    }
    private string GetDef(Data_card _card, eGuardianDetailPattern _ePattren)
    {
        switch (_ePattren)
        {
            case eGuardianDetailPattern.Init:
                return _card.mst.init_def.ToString();
            case eGuardianDetailPattern.Now:
                return _card.def.ToString();
            default:
                return "0";
        }
    }

    private string GetDef(mst_card _mst_card, eGuardianDetailPattern _ePattren)
    {
        switch (_ePattren)
        {
            case eGuardianDetailPattern.Init:
                return _mst_card.init_def.ToString();
            default:
                return "0";
        }
    }

    private string GetEng(mst_card _mst_card, eGuardianDetailPattern _ePattren)
    {
        switch (_ePattren)
        {
            case eGuardianDetailPattern.Init:
                return _mst_card.init_energy.ToString();
            default:
                return "0";
        }
    }
    private string GetEng(Data_card _card, eGuardianDetailPattern _ePattren)
    {
        switch (_ePattren)
        {
			case eGuardianDetailPattern.Init:
				return _card.mst.init_energy.ToString ();
			case eGuardianDetailPattern.Now:
				return _card.energy.ToString ();
            default:
                return "0";
        }
    }

    private void SetExpGauge()
    {
        SetExpGauge(null);
    }

    /// <summary>
    /// Builds a gauge for progress within the current level. The first argument passed to
    /// Initialize is the experience span of this level and the second is the experience gained in
    /// it; a null card gives (0, 0).
    /// </summary>
    private void SetExpGauge(Data_card _card)
    {
        if (_card == null)
        {
            expGauge.Initialize(0, 0);
            return;
        }

        // Level rows are shared by all cards with the same growth speed and rarity, so the list is
        // filtered on both.
        List<mst_card_level> cardLvList = Global.master<mst_card_level>().list.
                                            Where((n) => n.growth_speed_cd == _card.mst.growth_speed_cd && n.rarity == _card.mst.rarity).ToList();
        // Sorting by id decides which row FirstOrDefault picks if two rows share a level: the
        // lower id.
        cardLvList.Sort((x, y) => x.mst_card_level_id.CompareTo(y.mst_card_level_id));
                
        mst_card_level cardLvData = cardLvList.FirstOrDefault((n) => n.lv == _card.lv);

        uint nextLv = _card.lv + 1;
        // At or beyond the limit level, no next row is looked up, so the gauge is treated as
        // complete.
        mst_card_level cardNextLvData = nextLv > _card.limit_lv ? null : cardLvList.FirstOrDefault(n => n.lv ==nextLv);

        float nowValue = 0;
        float nextValue = 0;

        if (cardNextLvData == null)
        {
            // A full gauge: 1 out of 1.
            nowValue = nextValue = 1;
        }
        else
        {
            // For example, card exp 150, current row exp 100 and next row exp 300 give nowValue 50
            // and nextValue 200.
            nowValue = _card.exp - cardLvData.exp;
            nextValue = cardNextLvData.exp - cardLvData.exp;
        }
        expGauge.Initialize(nextValue, nowValue);
    }

    /// <summary>
    /// Maps an action code to the display text for that guardian type.
    /// </summary>
    public class ActionCd
    {
        /// <summary>
        /// Holds the text returned by UtilText.GetText, not the lookup key itself.
        /// </summary>
        private string key = string.Empty;
        
        private ActionCd(string _key)
        {
            this.message = _key;
        }
        /// <summary>
        /// Each instance runs its text lookup once, when these static fields are initialized.
        /// </summary>
        private static readonly ActionCd Attack = new ActionCd("Ability_Attack");    //アタッカー
        private static readonly ActionCd Break = new ActionCd("Ability_Break");     //ブレイカー
        private static readonly ActionCd Rapid = new ActionCd("Ability_Rapid");     //ラピッド
        private static readonly ActionCd Defense = new ActionCd("Ability_Defense");   //ディフェンダー
        private static readonly ActionCd Magic = new ActionCd("Ability_Magic");     //マジシャン
        private static readonly ActionCd Jamming = new ActionCd("Ability_Jamming");   //ジャマー
        private static readonly ActionCd Enhancement = new ActionCd("Ability_Enhance");  //エンハンサー
        private static readonly ActionCd Heal = new ActionCd("Ability_Heal");        //ヒーラー
        private static readonly ActionCd Mtrl = new ActionCd("Common_Material_Jp");        //Material
        
        public string message
        {
            get
            {
                return key;
            }
            // Passes the given key to UtilText.GetText along with a second argument, and stores
            // the result.
            private set
            {
                key = UtilText.GetText(value,"Dammy");
            }
        }

        /// <summary>
        /// Returns the text for a known action code and the material text for any other code.
        /// </summary>
        public static string Get(byte _action_cd)
        {
            // The byte is used directly as an index here, so each listed enum member's numeric
            // value must equal its position in this array; slot 0 is null.
            ActionCd[] actionCdList = new ActionCd[]
            {
                null,
                Attack,
                Break,
                Defense,
                Jamming,
                Enhancement,
                Heal,
                Rapid,
                Magic
            };
            
            // Only the eight codes listed reach the array, so 0 and any code above them return the
            // material text and never the null slot.
            switch ((eActionCd)_action_cd)
            {
                case eActionCd.Attack:
                case eActionCd.Break:
                case eActionCd.Defence:
                case eActionCd.Jamming:
                case eActionCd.Enhancement:
                case eActionCd.Cure:
                case eActionCd.Rapid:
                case eActionCd.Magic:
                    return actionCdList[_action_cd].message;
                default:
                    return Mtrl.message;
            }
        }
    }
}
