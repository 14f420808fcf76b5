/*
 * Represents one status effect on a battle character: an ailment, a stat rise or drop, auto-heal,
 * an elemental guard or damage cut. The owning BattleChangeInStateManager creates it, and the
 * effect calls back into that manager for character data, percent damage and healing. Its lifetime
 * is tracked by one counter pair, currentCount against limitCount, advanced by whichever of
 * ActionUpdateCheck, ActionCheck, ActionEndCheck or DamageCheck matches limitJudge. Those
 * checkers, and the element and sleep rules, set deleteFlag, which DeleteCheck exposes. The Calc
 * methods return neutral values for unrelated states so a caller can combine them over every
 * active state, and Save/Resume round-trip the fields through a string-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトル　状態変化クラス
/// </summary>
public class BattleChangeInState
{
    /// <summary>
    /// Values fall into bands: 1–6 ailments, 51–72 stat drops, 101–122 stat rises, 151–171 heal and
    /// special states, 201–206 guards and damage cut. CreateEffect formats ailment values with "00"
    /// into effect names, so Burn (1) yields "ef_badadd_01". Save also stores these as ints, so
    /// renumbering changes both asset names and how saved data reads back.
    /// </summary>
    public enum eChangeInState
    {
        None = 0,               //未使用
        Burn = 1,               //炎上
        Frozen = 2,             //凍結
        Paralysis = 3,          //麻痺
        Darkness = 4,           //暗闇
        Sleep = 5,              //睡眠
        Poison = 6,             //毒
        AtkDownAdd = 51,        //攻撃力減少加算
        AtkDownMultiplication = 52, //攻撃力減少乗算
        DefDownAdd = 61,        //防御力減少加算
        DefDownMultiplication = 62, //防御力減少乗算
        SpdDownAdd = 71,        //速度減少加算
        SpdDownMultiplication = 72, //速度減少乗算
        AtkUPAdd = 101,         //攻撃力増加加算
        AtkUPMultiplication = 102, //攻撃力増加乗算
        DefUPAdd = 111,         //防御力増加加算
        DefUPMultiplication = 112, //防御力増加乗算
        SpdUPAdd = 121,         //速度増加加算
        SpdUPMultiplication = 122, //速度増加乗算
        AutoHealFix = 151,      //自動回復(一定値)
        AutoHealParsent = 152,  //自動回復(割合)
        ArmarBreak = 161,        //アーマーブレイク
        Provocation = 171,      //挑発
        ProtectFire = 201,    //ガード[炎]
        ProtectWater = 202,    //ガード[水]
        ProtectWind = 203,    //ガード[風]
        ProtectLight = 204,     //ガード[光]
        ProtectDark = 205,     //ガード[闇]
        DamageCut = 206,      //ダメージカット
    };

    /// <summary>
    /// 状態変化の消滅判定タイプ
    /// </summary>
    public enum eLimitJudge
    {
        /// <summary>
        /// Each judge type is advanced by exactly one checker: ActionCount in ActionCheck,
        /// ActionEndCount in ActionEndCheck, ActionSeconds in ActionUpdateCheck, DamageCount in
        /// DamageCheck. None is compared nowhere, so such a state ends only through element
        /// removal, a sleep wake roll or ReserveDelete.
        /// </summary>
        None,           //未使用
        ActionCount,    //アクション回数判定
        ActionEndCount,//アクション終了回数判定
        ActionSeconds,  //アクション秒数判定
        DamageCount,    //ダメージ回数判定
    };

    /// <summary>
    /// The maker type is stored, saved and returned by GetMakerState; nothing in this class
    /// branches on it.
    /// </summary>
    public enum eMakerState
    {
        Skill,          //スキル
        Item,           //アイテム
    };
    /// <summary>
    /// Effect ids for stat changes; each equals the Add member of its enum pair, so both Add and
    /// Multiplication variants build one name, e.g. AtkDownMultiplication (52) still uses "51".
    /// </summary>
    private const int ATK_DOWN_EFF = 51;
    private const int DEF_DOWN_EFF = 61;
    private const int SPD_DOWN_EFF = 71;
    private const int ATK_UP_EFF = 101;
    private const int DEF_UP_EFF = 111;
    private const int SPD_UP_EFF = 121;
    private const int AUTO_HEAL_EFF = 151;

    /// <summary>
    /// Element codes compared with the hit attribute byte in DamageCheck and CalcDamage and used as
    /// guard effect suffixes; the literals 2 and 1 in Burn_DCheck and Frozen_DCheck equal
    /// PROTECT_WATER and PROTECT_FIRE.
    /// </summary>
    private const int PROTECT_FIRE      = 1;
    private const int PROTECT_WATER     = 2;
    private const int PROTECT_WIND      = 3;
    private const int PROTECT_LIGHT     = 4;
    private const int PROTECT_DARK      = 5;

    /// <summary>
    /// One counter pair serves every judge type: seconds of battle time for ActionSeconds, counts
    /// of actions, action ends or hits otherwise; expiry happens when currentCount reaches
    /// limitCount.
    /// </summary>
    private float limitCount;
    private float currentCount;
    /// <summary>
    /// Meaning depends on the state: a flat amount for Add types and AutoHealFix, a percent for
    /// Multiplication types, guards, DamageCut and AutoHealParsent.
    /// </summary>
    private float effectParam;
    /// <summary>
    /// Both code arrays are only stored, saved and restored here; Save enumerates them, so they
    /// must be non-null by then.
    /// </summary>
    private byte[] targetElementCd;
    private byte[] targetWeaponCd;
    private bool deleteFlag;
    /// <summary>
    /// Separate accumulator for periodic poison and auto-heal ticks, so tick timing runs
    /// independently of the lifetime counter.
    /// </summary>
    private float calcSeconds;
    public float compareRate;
    /// <summary>
    /// sEffectObj is the one-shot effect at the waist, cEffectObj the effect at the state's attach
    /// node; each is replaced when a new load finishes.
    /// </summary>
    private GameObject sEffectObj;
    private GameObject cEffectObj;
    private eChangeInState changeInState;
    private eLimitJudge limitJudge;
    private eMakerState makerState;
    private BattleModelControl modelControl;
    private Transform addNode;
    private BattleChangeInStateManager bChgInSttMgr;
    private GameObject stateIcon;
    private string spriteName;

    /// <summary>
    /// Percentages handed to the manager's PercentDamage; DAMAGERATE_POISON is used by the poison
    /// time tick, the player and enemy values only by Poison_ACheck.
    /// </summary>
    private int DAMAGERATE_POISON_PLAYER    = 20;
    private int DAMAGERATE_POISON_ENEMY     = 8;
    private int DAMAGERATE_POISON           = 20;
    private int DAMAGERATE_BURN             = 16;
    private int DAMAGERATE_FROZEN           = 16;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="bcsm">状態変化管理クラス</param>
    /// <param name="stateType">状態異常種別</param>
    /// <param name="judgeType">判定タイプ</param>
    /// <param name="param">上昇値、下降値</param>
    /// <param name="limit">回数、秒数</param>
    public BattleChangeInState( BattleChangeInStateManager bcsm,eChangeInState stateType, eLimitJudge judgeType, eMakerState makerType, float param, float limit ,float rate,byte[] elementCd,byte[] weaponCd)
    {
        // The manager is stored first because the last step asks it for the character whose model
        // root supplies modelControl.
        bChgInSttMgr = bcsm;
        changeInState = stateType;
        limitJudge = judgeType;
        makerState = makerType;
        calcSeconds = 0.0f;
        // Shares the overwrite path so a new state and a refreshed one start identically: counter
        // at 0, effect creation pending, no delete reserved.
        OverwriteChangeInState(param, limit,rate, elementCd,weaponCd);
        modelControl = bcsm.GetBattleCharaData().modelRootCtr;
    }

    /// <summary>
    /// コンストラクタ　状態変化管理クラスロード時
    /// </summary>
    public BattleChangeInState(BattleChangeInStateManager bcsm, BattleModelControl bModelControl)
    {
        // Used when restoring: every state field stays at its default until Resume fills it from
        // saved data.
        bChgInSttMgr = bcsm;
        modelControl = bModelControl;
    }

    /// <summary>
    /// 状態変化エフェクト生成フラグ
    /// </summary>
    public bool effCreateFlag
    {
        // Set true by every OverwriteChangeInState and cleared at the start of CreateEffect, so a
        // new or refreshed state requests its visuals once.
        get;
        private set;
    }

    /// <summary>
    /// 状態変化タイプ取得
    /// </summary>
    public eChangeInState GetChangeInState()
    {
        return changeInState;
    }

    /// <summary>
    /// 状態変化種別取得
    /// </summary>
    public eMakerState GetMakerState()
    {
        return makerState;
    }

    /// <summary>
    /// 状態変化クラスセーブ
    /// </summary>
    public Dictionary<string, object> Save()
    {
        // Enum fields are stored as ints so Resume can cast them back; the key names must stay in
        // step with Resume.
        Dictionary<string, object> stateSave = new Dictionary<string, object>();

        stateSave.Add("changeInState", (int)changeInState);
        stateSave.Add("limitJudge", (int)limitJudge);

        stateSave.Add("limitJudgeMaxCount",limitCount);
        stateSave.Add("limitJudgeCount", currentCount);

        // The same two fields are also written under the seconds keys, since one pair holds both
        // count and seconds; Resume reads both pairs.
        stateSave.Add("limitJudgeMaxSeconds", limitCount);
        stateSave.Add("limitJudgeSeconds", currentCount);

        stateSave.Add("effectParam", effectParam);
        stateSave.Add("compareRate", compareRate);

        stateSave.Add("makerState",(int)makerState);

        // Codes are joined with a trailing comma, e.g. {1, 3} becomes "1,3,"; an empty array gives
        // "". Resume's RemoveEmptyEntries drops the empty piece after the last comma.
        string attrList = string.Empty;
        foreach( byte attr in targetElementCd )
        {
            attrList += attr.ToString() + ",";
        }
        stateSave.Add("targetAttr", attrList);

        string skillCdList = string.Empty;
        foreach( byte cd in targetWeaponCd )
        {
            skillCdList += cd.ToString() + ",";
        }
        stateSave.Add("targetWeaponCd", skillCdList);

        stateSave.Add("deleteFlag", deleteFlag);

        stateSave.Add("calcSeconds", calcSeconds);

        return stateSave;
    }

    /// <summary>
    /// クラスリゾーム
    /// </summary>
    public void Resume(object json)
    {
        // Reverses Save key by key; any key renamed in Save must be renamed here too.
        DataBase stateLoad = new DataBase(json);

        changeInState = (eChangeInState)stateLoad.getValue<int>("changeInState");
        limitJudge = (eLimitJudge)stateLoad.getValue<int>("limitJudge");

        limitCount = stateLoad.getValue<float>("limitJudgeMaxCount");
        currentCount = stateLoad.getValue<float>("limitJudgeCount");

        // These reads replace the values just read from the count keys, so the seconds keys decide
        // the restored counters.
        limitCount = stateLoad.getValue<float>("limitJudgeMaxSeconds");
        currentCount = stateLoad.getValue<float>("limitJudgeSeconds");

        effectParam = stateLoad.getValue<float>( "effectParam");
        compareRate = stateLoad.getValue<float>("compareRate");

        makerState = (eMakerState)stateLoad.getValue<int>("makerState");

        string attrList = stateLoad.getValue<string>("targetAttr");
        // Example: "1,3," splits to ["1","3"] and gives {1, 3}; "" gives an empty array.
        // byte.Parse throws on any piece outside 0–255 or not a number.
        string[] attrDataList = attrList.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        targetElementCd = new byte[attrDataList.Length];
        for (int i = 0; i < attrDataList.Length; i++)
        {
            targetElementCd[i] = byte.Parse(attrDataList[i]);
        }

        string skillCdList = stateLoad.getValue<string>("targetWeaponCd");
        string[] skillCdDataList = skillCdList.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        targetWeaponCd = new byte[skillCdDataList.Length];
        for (int i = 0; i < skillCdDataList.Length; i++)
        {
            targetWeaponCd[i] = byte.Parse(skillCdDataList[i]);
        }

        // Restoring deleteFlag keeps a state that was already due for removal marked for removal
        // after loading.
        deleteFlag = stateLoad.getValue <bool>("deleteFlag");

        calcSeconds = stateLoad.getValue <float> ("calcSeconds");
    }

    /// <summary>
    /// 上書き
    /// </summary>
    public void OverwriteChangeInState(float param ,float limit,float rate ,byte[] elementCd,byte[] weaponCd)
    {
        // Re-applying a state refreshes it: limit and strength are replaced and the counter
        // restarts. Example: ActionCount limit 3 with currentCount 2, overwritten with limit 3,
        // now needs three more actions. calcSeconds is left as is, so a pending heal or poison
        // tick keeps its progress.
        effectParam     = param;
        limitCount      = limit;
        compareRate     = rate;
        currentCount    = 0;
        targetElementCd = elementCd;
        targetWeaponCd  = weaponCd;
        // Requests new visuals and cancels any reserved deletion, so a refresh landing on the same
        // frame as expiry keeps the state alive.
        effCreateFlag   = true;
        deleteFlag = false;
    }

    /// <summary>
    /// エフェクト生成
    /// </summary>
    public void CreateEffect()
    {
        // Cleared first, since the effect loads below finish through callbacks that may run later.
        effCreateFlag = false;

        // Each character type's action control maps the state to an attach node name; any
        // character that is neither enemy nor player is cast to BattleTeamPlayer.
        BattleChara battleChara = bChgInSttMgr.GetBattleCharaData();
        Transform waistTrs = modelControl.WaistTrans;
        Transform centerTrs;
        if( battleChara is BattleEnemy )
        {
            BattleEnemy enemy = (BattleEnemy)battleChara;
            centerTrs = modelControl.GetAttachTrans( enemy.actionCtrl.GetNodeName( changeInState ), false );
        }
        else if( battleChara is BattlePlayer)
        {
            BattlePlayer player = (BattlePlayer)battleChara;
            centerTrs = modelControl.GetAttachTrans( player.actionCtr.GetNodeName( changeInState ), false );
        }
        else
        {
            BattleTeamPlayer teamPlayer = (BattleTeamPlayer)battleChara;
            centerTrs = modelControl.GetAttachTrans( teamPlayer.actionCtr.GetNodeName( changeInState ), false );
        }
        string sEffectName = string.Empty;
        string cEffectName = string.Empty;
        uint   seCode = 0;

        // Ailments and stat drops build both a waist effect "ef_badadd_NN" and a node effect
        // "ef_bad_NN_" plus GetCharaSize(); Frozen, for instance, gives "ef_badadd_02". Stat rises
        // and auto-heal build only the node effect, guards only "ef_use_resist_NN", and states
        // with no case build neither and play no sound.
        switch( changeInState )
        {
            //------------ 状態異常 ------------
            case eChangeInState.Burn:
                sEffectName = string.Format("ef_badadd_{0}", ((int)changeInState).ToString("00") );
                cEffectName = string.Format("ef_bad_{0}_{1}", ((int)changeInState).ToString("00"), bChgInSttMgr.GetCharaSize() );
                seCode = 3011;
            break;
            case eChangeInState.Frozen:
                sEffectName = string.Format("ef_badadd_{0}", ((int)changeInState).ToString("00"));
                cEffectName = string.Format("ef_bad_{0}_{1}", ((int)changeInState).ToString("00"), bChgInSttMgr.GetCharaSize() );
                seCode = 3012;
            break;
            case eChangeInState.Paralysis:
                sEffectName = string.Format("ef_badadd_{0}", ((int)changeInState).ToString("00"));
                cEffectName = string.Format("ef_bad_{0}_{1}", ((int)changeInState).ToString("00"), bChgInSttMgr.GetCharaSize() );
                seCode = 3013;
            break;
            case eChangeInState.Darkness:
                sEffectName = string.Format("ef_badadd_{0}", ((int)changeInState).ToString("00"));
                cEffectName = string.Format("ef_bad_{0}_{1}", ((int)changeInState).ToString("00"), bChgInSttMgr.GetCharaSize() );
                seCode = 3014;
            break;
            case eChangeInState.Sleep:
                sEffectName = string.Format("ef_badadd_{0}", ((int)changeInState).ToString("00"));
                cEffectName = string.Format("ef_bad_{0}_{1}", ((int)changeInState).ToString("00"), bChgInSttMgr.GetCharaSize() );
                seCode = 3015;
            break;
            case eChangeInState.Poison:
                sEffectName = string.Format("ef_badadd_{0}", ((int)changeInState).ToString("00"));
                cEffectName = string.Format("ef_bad_{0}_{1}", ((int)changeInState).ToString("00"), bChgInSttMgr.GetCharaSize() );
                seCode = 3016;
            break;

            //------------ 能力変動 ------------
            case eChangeInState.AtkDownAdd:
            case eChangeInState.AtkDownMultiplication:
                sEffectName = string.Format("ef_badadd_{0}", ATK_DOWN_EFF.ToString("00"));
                cEffectName = string.Format("ef_bad_{0}_{1}", ATK_DOWN_EFF.ToString("00"), bChgInSttMgr.GetCharaSize() );
                seCode = 3018;
            break;
            case eChangeInState.DefDownAdd:
            case eChangeInState.DefDownMultiplication:
                sEffectName = string.Format("ef_badadd_{0}", DEF_DOWN_EFF.ToString("00"));
                cEffectName = string.Format("ef_bad_{0}_{1}", DEF_DOWN_EFF.ToString("00"), bChgInSttMgr.GetCharaSize() );
                seCode = 3018;
            break;
            case eChangeInState.SpdDownAdd:
            case eChangeInState.SpdDownMultiplication:
                sEffectName = string.Format("ef_badadd_{0}", SPD_DOWN_EFF.ToString("00"));
                cEffectName = string.Format("ef_bad_{0}_{1}", SPD_DOWN_EFF.ToString("00"), bChgInSttMgr.GetCharaSize() );
                seCode = 3018;
            break;
            // Rises share one sound code and drops another, and no waist effect is made for rises.
            case eChangeInState.AtkUPAdd:
            case eChangeInState.AtkUPMultiplication:
                cEffectName = string.Format("ef_bad_{0}_{1}", ATK_UP_EFF.ToString("00"), bChgInSttMgr.GetCharaSize() );
                seCode = 3019;
            break;
            case eChangeInState.DefUPAdd:
            case eChangeInState.DefUPMultiplication:
                cEffectName = string.Format("ef_bad_{0}_{1}", DEF_UP_EFF.ToString("00"), bChgInSttMgr.GetCharaSize() );
                seCode = 3019;
            break;
            case eChangeInState.SpdUPAdd:
            case eChangeInState.SpdUPMultiplication:
                cEffectName = string.Format("ef_bad_{0}_{1}", SPD_UP_EFF.ToString("00"), bChgInSttMgr.GetCharaSize() );
                seCode = 3019;
            break;
            // Auto-heal builds only its node effect and leaves seCode at 0, so no sound plays.
            case eChangeInState.AutoHealFix:
            case eChangeInState.AutoHealParsent:
                cEffectName = string.Format("ef_bad_{0}_{1}", AUTO_HEAL_EFF.ToString("00"), bChgInSttMgr.GetCharaSize() );
            break;

            //ガード系
            case eChangeInState.ProtectFire:
                // The format has one placeholder, so the size argument is ignored and ProtectFire
                // always builds "ef_use_resist_01".
                cEffectName = string.Format("ef_use_resist_{0}", PROTECT_FIRE.ToString("00"), bChgInSttMgr.GetCharaSize() );
            break;
            case eChangeInState.ProtectWater:
                cEffectName = string.Format("ef_use_resist_{0}", PROTECT_WATER.ToString("00"), bChgInSttMgr.GetCharaSize() );
            break;
            case eChangeInState.ProtectWind:
                cEffectName = string.Format("ef_use_resist_{0}", PROTECT_WIND.ToString("00"), bChgInSttMgr.GetCharaSize() );
            break;
            case eChangeInState.ProtectLight:
                cEffectName = string.Format("ef_use_resist_{0}", PROTECT_LIGHT.ToString("00"), bChgInSttMgr.GetCharaSize() );
            break;
            case eChangeInState.ProtectDark:
                cEffectName = string.Format("ef_use_resist_{0}", PROTECT_DARK.ToString("00"), bChgInSttMgr.GetCharaSize() );
            break;
        };

        //デバフの場合だけ生成する
        if (!string.IsNullOrEmpty(sEffectName))
        {
            // On a non-null result the previous waist effect is destroyed before the new one is
            // kept, so repeated calls never leave two; a null result keeps the old object.
            SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateDebuffStateEff(sEffectName, waistTrs, delegate(GameObject obj)
                {
                    if (obj != null)
                    {
                        if (sEffectObj != null)
                        {
                            Object.Destroy(sEffectObj);
                            sEffectObj = null;
                        }
                        sEffectObj = obj;
                    }
                }
            );
        }

        // Same replace-then-keep rule for the node effect, tracked in cEffectObj.
        if (!string.IsNullOrEmpty(cEffectName))
        {
            SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateDebuffStateEff(cEffectName, centerTrs, delegate(GameObject obj)
                {
                    if (obj != null)
                    {
                        if (cEffectObj != null)
                        {
                            Object.Destroy(cEffectObj);
                            cEffectObj = null;
                        }
                        cEffectObj = obj;
                    }
                }
            );
        }

        //SE
        if( seCode != 0 )
        {
            SoundManager.PlaySE( seCode , false );
        }
    }

    /// <summary>
    /// エフェクト削除予約
    /// </summary>
    public void ReserveDelete()
    {
        // Only marks the state; its effects stay until Delete or DeleteEffect is called.
        deleteFlag = true;
    }
    
    /// <summary>
    /// エフェクト、アイコン削除
    /// </summary>
    public void Delete()
    {
        // Destroys both effect objects; the fields keep their references.
        Object.Destroy( sEffectObj );
        Object.Destroy( cEffectObj );
    }

    /// <summary>
    /// エフェクト削除
    /// </summary>
    public void DeleteEffect()
    {
        Object.Destroy(sEffectObj);
        Object.Destroy(cEffectObj);
    }

    /// <summary>
    /// アクション更新時のチェック
    /// </summary>
    public void ActionUpdateCheck( bool isHeal = true )
    {
        //設定時間の計算
        if ( limitJudge == eLimitJudge.ActionSeconds )
        {
            // Adds battle time since the last call to the lifetime counter. Example: limitCount 10
            // expires once accumulated time reaches 10 seconds.
            currentCount += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime( true );
            if ( currentCount >= limitCount )
            {
                deleteFlag = true;
            }
        }

        // Checked after the timer, so the call that expires the state gives no heal or poison
        // tick.
        if( deleteFlag == false )
        {
            switch( changeInState )
            {
            case eChangeInState.AutoHealFix:
                    // With isHeal false the heal methods are not called, so their calcSeconds also
                    // stops advancing and the heal period pauses instead of being lost.
                    if( isHeal == true )
                    {
                        AutoHealFix_AUCheck();
                    }
                break;
            case eChangeInState.AutoHealParsent:
                    if( isHeal == true )
                    {
                        AutoHealParsent_AUCheck();
                    }
                break;
            // Poison ticks here on battle time; ActionCheck does nothing for it.
            case eChangeInState.Poison:
                Poison_AUCheck();
                break;
            }
        }
    }
    
    /// <summary>
    /// アクション開始時のチェック
    /// </summary>
    public void ActionCheck()
    {
        //設定回数の計算
        if ( limitJudge == eLimitJudge.ActionCount )
        {
            // Counted before the effects below, and those effects ignore deleteFlag, so the action
            // that expires Burn or Frozen still deals damage. Example: limit 2 damages on both
            // actions and is flagged on the second.
            currentCount++;
            if ( currentCount >= limitCount )
            {
                deleteFlag = true;
            }
        }

        switch ( changeInState )
        {
            case eChangeInState.Burn:       //炎上
                Burn_ACheck();
                break;
            case eChangeInState.Frozen:     //凍結
                Frozen_ACheck();
                break;
            case eChangeInState.Paralysis:  //麻痺
                break;
            case eChangeInState.Darkness:   //暗闇
                break;
            case eChangeInState.Sleep:      //睡眠
                break;
            case eChangeInState.Poison:       //毒   
                break;
        }
    }

    /// <summary>
    /// アクション終了時のチェック
    /// </summary>
    public void ActionEndCheck()
    {
        //設定回数の計算
        if ( limitJudge == eLimitJudge.ActionEndCount )
        {
            // Only advances the end-of-action counter; no state acts at action end.
            currentCount++;
            if ( currentCount >= limitCount )
            {
                deleteFlag = true;
            }
        }
    }

    /// <summary>
    /// 被ダメ時のチェック
    /// </summary>
    public void DamageCheck( byte hitAttr )
    {
        // Guards only count hits of their own element; every other state counts each hit. Example:
        // ProtectFire with limit 3 ignores water hits and expires on the third fire hit.
        bool isElementCount = true;
        switch ( changeInState )
        {
            case eChangeInState.ProtectFire:
                if( hitAttr != PROTECT_FIRE)
                {   
                    isElementCount = false;
                }
                break;
            case eChangeInState.ProtectWater:
                if ( hitAttr != PROTECT_WATER)
                {
                    isElementCount = false;
                }
                break;
            case eChangeInState.ProtectWind:
                if ( hitAttr != PROTECT_WIND)
                {
                    isElementCount = false;
                }
                break;
            case eChangeInState.ProtectLight:
                if ( hitAttr != PROTECT_LIGHT )
                {
                    isElementCount = false;
                }
                break;
            case eChangeInState.ProtectDark:
                if ( hitAttr != PROTECT_DARK )
                {
                    isElementCount = false;
                }
                break;

        }
        //設定回数の計算
        if ( (limitJudge == eLimitJudge.DamageCount) && isElementCount == true)
        {
            currentCount++;
            if ( currentCount >= limitCount )
            {
                deleteFlag = true;
            }
        }
        

        // These removals apply whatever the judge type: water (2) ends Burn, fire (1) ends Frozen,
        // and each hit gives Sleep a wake roll.
        switch ( changeInState )
        {
            case eChangeInState.Burn:       //炎上
                Burn_DCheck( hitAttr );
                break;
            case eChangeInState.Frozen:     //凍結
                Frozen_DCheck( hitAttr );
                break;
            case eChangeInState.Paralysis:  //麻痺
                break;
            case eChangeInState.Darkness:   //暗闇
                break;
            case eChangeInState.Sleep:      //睡眠
                Sleep_DCheck();
                break;
            case eChangeInState.Poison:     //毒
                break;
        }
    }

    public bool isDeBuffStatus()
    {
        // True for the six ailments and the six stat-drop types; rises, heal, armor break,
        // provocation, guards and damage cut return false.
        switch ( changeInState )
        {
            case eChangeInState.Burn:                   //炎上
            case eChangeInState.Frozen:                 //凍結
            case eChangeInState.Paralysis:              //麻痺
            case eChangeInState.Darkness:               //暗闇
            case eChangeInState.Sleep:                  //睡眠
            case eChangeInState.Poison:                 //毒
            case eChangeInState.AtkDownAdd:             //攻撃力減少加算
            case eChangeInState.AtkDownMultiplication:  //攻撃力減少乗算
            case eChangeInState.DefDownAdd:             //防御力減少加算
            case eChangeInState.DefDownMultiplication:  //防御力減少乗算
            case eChangeInState.SpdDownAdd:             //速度減少加算
            case eChangeInState.SpdDownMultiplication:  //速度減少乗算
                return true;

        }
        return false;
    }

    /// <summary>
    /// 行動不能チェック
    /// </summary>
    public bool ActionInabilityCheck()
    {
        // Paralysis and Sleep block action on every call with no chance roll; their end depends
        // only on the limit and, for Sleep, the wake roll in DamageCheck.
        bool result = false;
        switch ( changeInState )
        {
            case eChangeInState.Paralysis:  //麻痺

                result = true;
                break;
            case eChangeInState.Sleep:      //睡眠

                result = true;
                break;
        }
        return result;
    }

    /// <summary>
    /// 攻撃ミスチェック
    /// </summary>
    public bool AttackMissCheck()
    {
        // Only Darkness can cause a miss, rolled afresh on each call.
        bool result = false;
        switch ( changeInState )
        {
            case eChangeInState.Darkness:   //暗闇
                result = DarknessAMCheck();
                break;
        }
        return result;
    }

    /// <summary>
    /// 削除フラグチェック
    /// </summary>
    public bool DeleteCheck()
    {
        return deleteFlag;
    }

    /// <summary>
    /// 攻撃力上昇値計算
    /// </summary>
    public long CalcUpAddAtk()
    {
        // Unrelated states return 0 here and 1.0 from the multiplication methods, so a caller can
        // sum the Add results and multiply the rates over every state. The cast truncates: 12.7
        // becomes 12.
        long result = ( changeInState == eChangeInState.AtkUPAdd ) ? (long)(effectParam) : 0;
        return result;
    }

    /// <summary>
    /// 攻撃力上昇割合計算
    /// </summary>
    public float CalcUpMultiplicationAtk()
    {
        // effectParam is a percent bonus: 25 gives 1.25.
        float result = ( changeInState == eChangeInState.AtkUPMultiplication) ?
            (((float)(effectParam) / 100.0f) + 1.0f) : 1.0f;
        return result;
    }

    /// <summary>
    /// 防御力上昇値計算
    /// </summary>
    public long CalcUpAddDef()
    {
        long result = ( changeInState == eChangeInState.DefUPAdd ) ? (long)(effectParam) : 0;
        return result;
    }

    /// <summary>
    /// 防御力上昇割合計算
    /// </summary>
    public float CalcUpMultiplicationDef()
    {
        // Same rule for defense: 50 gives 1.5; any other state gives 1.0.
        float result = ( changeInState == eChangeInState.DefUPMultiplication ) ? 
            (((float)(effectParam) / 100.0f) + 1.0f ) : 1.0f;
        return result;
    }

    /// <summary>
    /// 攻撃順上昇計算
    /// </summary>
    public float CalcAddSpd()
    {
        float result = 0;
        return result;
    }

    /// <summary>
    /// 攻撃順上昇割合計算
    /// </summary>
    public float CalcUpMultiplicationSpd()
    {
        // Speed rate uses the same percent rule, e.g. 20 gives 1.2.
        float result = ( changeInState == eChangeInState.SpdUPMultiplication ) ?
            (((float)(effectParam) / 100.0f) + 1.0f) : 1.0f;
        return result;
    }

    /// <summary>
    /// 攻撃力減少値計算
    /// </summary>
    public long CalcDownAddAtk()
    {
        // Returned negative so it can be added like a rise: effectParam 30 gives -30.
        long result = ( changeInState == eChangeInState.AtkDownAdd ) ? -(long)(effectParam) : 0;
        return result;
    }

    /// <summary>
    /// 攻撃力減少割合計算
    /// </summary>
    public float CalcDownMultiplicationAtk()
    {
        // Clamped at 0 so large drops cannot turn the stat negative: 30 gives 0.7, while 150 gives
        // 0 rather than -0.5.
        float result = (changeInState == eChangeInState.AtkDownMultiplication) ?
            Mathf.Max(1.0f - ((float)(effectParam) / 100.0f), 0.0f) : 1.0f;
        return result;
    }

    /// <summary>
    /// 防御力減少値計算
    /// </summary>
    public long CalcDownAddDef()
    {
        long result = ( changeInState == eChangeInState.DefDownAdd ) ? -(long)(effectParam) : 0;
        return result;
    }

    /// <summary>
    /// 防御力減少割合計算
    /// </summary>
    public float CalcDownMultiplicationDef()
    {
        // Same clamped rule for defense: 40 gives 0.6.
        float result = ( changeInState == eChangeInState.DefDownMultiplication ) ?
            Mathf.Max(1.0f - ((float)(effectParam) / 100.0f), 0.0f) : 1.0f;
        return result;
    }

    /// <summary>
    /// 攻撃順減少計算
    /// </summary>
    public float CalcDownSpd()
    {
        float result = 0;
        return result;
    }

    /// <summary>
    /// 攻撃順減少割合計算
    /// </summary>
    public float CalcDownMultiplicationSpd()
    {
        // Same clamped rule for speed order: 100 or more gives 0.
        float result = ( changeInState == eChangeInState.SpdDownMultiplication ) ?
            Mathf.Max(1.0f - ((float)(effectParam) / 100.0f), 0.0f) : 1.0f;
        return result;
    }

    public eChangeInState state
    {
        get { return changeInState; }
    }

    public float param
    {
        get { return effectParam; }
    }

    /// <summary>
    /// ダメージ計算
    /// </summary>
    /// <param name="damage">ダメージ量</param>
    /// <param name="damageAttr">ダメージ属性</param>
    public long CalcDamage( long damage , byte damageAttr )
    {
        // DamageCut scales every hit; a guard scales only hits whose attribute matches its
        // element; any other state returns damage unchanged.
        bool isAtrPlus = false;
        switch( changeInState )
        {
            case eChangeInState.DamageCut:
                    isAtrPlus = true;
                break;
            case eChangeInState.ProtectFire:
                if ( damageAttr == PROTECT_FIRE )
                {
                    isAtrPlus = true;
                }
                break;
            case eChangeInState.ProtectWater:
                if ( damageAttr == PROTECT_WATER )
                {
                    isAtrPlus = true;
                }
                break;
            case eChangeInState.ProtectWind:
                if ( damageAttr == PROTECT_WIND )
                {
                    isAtrPlus = true;
                }
                break;
            case eChangeInState.ProtectLight:
                if ( damageAttr == PROTECT_LIGHT )
                {
                    isAtrPlus = true;
                }
                break;
            case eChangeInState.ProtectDark:
                if ( damageAttr == PROTECT_DARK )
                {
                    isAtrPlus = true;
                }
                break;
        }

        // Scaled by effectParam percent and truncated toward zero: 1000 damage with 40 gives 400,
        // 999 with 33 gives 329; values over 100 increase damage.
        if ( isAtrPlus == true )
        {
            //ダメージ値が違うので、そのまま値代入
            damage = (long)(damage * ( effectParam / 100.0f) );
        }
        return damage;
    }

    /// <summary>
    /// 炎上アクション開始時チェック
    /// </summary>
    private void Burn_ACheck()
    {
        // Deals DAMAGERATE_BURN (16) percent through the manager at each action start; how the
        // percent is applied is up to PercentDamage.
        Debug.Log("Burn_ACheck");
        //パーセントダメージ
        int damageParam = DAMAGERATE_BURN;
        bChgInSttMgr.PercentDamage( damageParam );
    }

    /// <summary>
    /// 炎上被ダメ時チェック
    /// </summary>
    private void Burn_DCheck( byte hitAttr )
    {
        //水属性の場合、剥がれる
        if ( hitAttr == 2)
        {
            deleteFlag = true;
        }
    }

    /// <summary>
    /// 氷結アクション開始チェック
    /// </summary>
    private void Frozen_ACheck()
    {
        // Frozen deals its percent damage the same way as Burn, also at each action start.
        Debug.Log( "Frozen_ACheck" );
        //パーセントダメージ
        int damageParam = DAMAGERATE_FROZEN;
        bChgInSttMgr.PercentDamage( damageParam );
    }

    /// <summary>
    /// 凍結被ダメ時チェック
    /// </summary>
    private void Frozen_DCheck( byte hitAttr )
    {
        //火属性の場合、剥がれる
        if ( hitAttr == 1)
        {
            deleteFlag = true;
        }
    }

    /// <summary>
    /// 暗闇攻撃ミスチェック
    /// </summary>
    private bool DarknessAMCheck()
    {
        bool result = false;
        // Random.Range with ints excludes the maximum, giving 0–99; values 0–49 miss, a 50%
        // chance.
        int rand = Random.Range( 0, 100 );
        if ( rand < 50 )
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// 睡眠被ダメ時チェック
    /// </summary>
    private void Sleep_DCheck()
    {
        //起床チェック
        int rand = Random.Range( 0, 100 );
        if ( rand < 50 )
        {
            deleteFlag = true;
        }
    }

    /// <summary>
    ///毒アクションアップデートチェック
    /// </summary>
    private void Poison_AUCheck()
    {
        // One tick of 20 percent damage per 6 seconds of battle time. Subtracting keeps the
        // remainder: 7.5 accumulated ticks and leaves 1.5. At most one tick per call, even if the
        // added time exceeds 12.
        calcSeconds += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime( true );
        if( calcSeconds >= 6.0f )
        {
            Debug.Log("Poison_ACheck");
            calcSeconds = calcSeconds - 6.0f;
            //パーセントダメージ
            int damageParam = DAMAGERATE_POISON;
            bChgInSttMgr.PercentDamage( damageParam );
        }
    }

    /// <summary>
    /// 毒アクション開始時チェック
    /// </summary>
    private void Poison_ACheck()
    {
        //パーセントダメージ
        int damageParam = 0;
        // The enemy flag from the manager picks the lower enemy rate (8) or the player rate (20).
        if( bChgInSttMgr.GetEnemyFlag())
        {
            damageParam = DAMAGERATE_POISON_ENEMY;
        }else
        {
            damageParam = DAMAGERATE_POISON_PLAYER;
        }
        bChgInSttMgr.PercentDamage( damageParam );
    }

    /// <summary>
    /// 自動回復(固定)アクション開始時チェック
    /// </summary>
    private void AutoHealFix_AUCheck()
    {
        // Every 3 seconds of battle time heals effectParam, truncated to long; the remainder
        // carries over as with poison.
        calcSeconds += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime( true );
        if( calcSeconds >= 3.0f)
        {
            calcSeconds = calcSeconds - 3.0f;
            bChgInSttMgr.Heal( (long)effectParam );
        }
    }

    /// <summary>
    /// 自動回復(割合)アクション開始時チェック
    /// </summary>
    private void AutoHealParsent_AUCheck()
    {
        calcSeconds += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime( true );
        if( calcSeconds >= 3.0f)
        {
            calcSeconds = calcSeconds - 3.0f;
            // The percent becomes a fraction for the manager: effectParam 10 passes 0.1.
            bChgInSttMgr.PercentHeal( effectParam / 100.0f );
        }
    }

    private void AtkUPAdd_AUCheck()
    {
    }
    private void AtkUPAdd_ACheck()
    {
    }
    private void AtkUPAdd_DCheck()
    {
    }
}
