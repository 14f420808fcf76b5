/*
 * Keeps one battle character's list of status effects (BattleChangeInState), merges new ones into
 * it, combines their stat modifiers, passes each action phase to every entry, and keeps the status
 * icons in step with the list. AddState first works out a compare rate and lets Burn and Frozen
 * cancel each other. It then either overwrites an entry with the same state and maker or appends a
 * new one. Removal has two steps: entries are flagged with ReserveDelete, and DeleteCheck later
 * removes those whose own DeleteCheck reports true, then refreshes the icons and moves the visual
 * effect to the last entry in the list. Icons are split by state number into debuff, buff and
 * bulwark groups. Debuff icons are shown one at a time in rotation, and the buff and bulwark
 * groups take turns on a timer driven by ActionUpdateCheck.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BattleChangeInStateManager
{
    /// <summary>
    /// Debuff icons currently created. Only the one at nowDispDebuffIconCount is shown at a time.
    /// </summary>
    private List<StatusIcon> dispDebuffIconList = new List<StatusIcon>();
    /// <summary>
    /// Buff icons for state numbers 101 to 200, laid out in a row under buffIconParent.
    /// </summary>
    private List<StatusIcon> dispBuffIconList = new List<StatusIcon>();
    /// <summary>
    /// Bulwark icons for state numbers 201 to 300. They share buffIconParent and row positions with
    /// the buff icons, so only one of the two groups is shown at a time.
    /// </summary>
    private List<StatusIcon> dispBuffBulwarkIconList = new List<StatusIcon>();

    // 自身のキャラデータ
    private BattleChara chara;

    // キャラサイズ
    private int charaSize;

    // 状態異常リスト
    private List<BattleChangeInState> changeInStateList;

    // バフアイコンを表示するテーブルトランスフォーム
    private Transform buffIconParent;
    // デバフアイコンを表示するテーブルトランスフォーム
    private Transform debuffIconParent;
    // 表示しているデバフアイコン数
    private int nowDispDebuffIconCount;

    // ステータスアイコン横幅
    private float STATE_ICON_SIZE = 48f;

    // 状態異常のエフェクト
    private BattleChangeInState.eChangeInState latestState;
    /// <summary>
    /// The entry whose effect is currently shown. DeleteCheck sets it to the last entry in the list
    /// and clears it when an entry of latestState's type is removed.
    /// </summary>
    private BattleChangeInState latestChangeInState;

	// デバフ表示時間
    float deBuffDispTime = 3f;
    /// <summary>
    /// Seconds built up by IconDispUpdate. When it reaches deBuffDispTime it goes back to 0 and the
    /// debuff and buff rotations move one step.
    /// </summary>
    float nowIconDispTime = 0f;
    /// <summary>
    /// True shows the buff group and false shows the bulwark group. AlignStateIcon and
    /// BuffDispUpdate switch it.
    /// </summary>
    bool nowDispbuffIconFlag = true;

    /// <summary>
    /// コンストラクタ
    /// </summary>
	public BattleChangeInStateManager(BattleChara my, Transform buffIconTrans, Transform debuffIconTrans) {
		// The owning character. It supplies base stats for compare rates and receives the damage,
		// healing and ActionInability mode that come from entries.
		chara = my;
        changeInStateList = new List<BattleChangeInState>();
        latestState = BattleChangeInState.eChangeInState.None;
        latestChangeInState = null;
        nowDispDebuffIconCount = 0;

        buffIconParent = buffIconTrans;
        debuffIconParent = debuffIconTrans;

        // 敵の時、キャラのサイズを設定
        // ダメージ範囲補正で使う
        if (chara is BattleEnemy)
        {
            // Enemies take their size from the action controller's m_EnemySize, cast to int. Every
            // other character counts as size 1. The value is only handed out through GetCharaSize.
            charaSize = (int)((BattleEnemy)chara).actionCtrl.m_EnemySize;
        }
        else
        {
            charaSize = 1;
        }
	}

    /// <summary>
    /// 状態異常データを保存
    /// </summary>
    public Dictionary<string, object> Save()
    {
        // Stores the list under the single key "battleChangeInState", one element per entry in
        // list order. Resume reads the same key, and the order matters because the last entry
        // decides which effect is shown.
        Dictionary<string, object> saveData = new Dictionary<string, object>();
        List<object> stateDataList = new List<object>();
        for (int i = 0; i < changeInStateList.Count; i++)
        {
            stateDataList.Add(changeInStateList[i].Save());
        }
        saveData.Add("battleChangeInState", stateDataList);
        return saveData;
    }

    /// <summary>
    /// 保存した状態異常データから復帰
    /// </summary>
    public void Resume(object json, BattleModelControl bModelControl)
    {
        // Resumed entries are added after any entries already in the list. The list is not cleared
        // first.
        DataBase data = new DataBase(json);
        if (changeInStateList == null)
        {
            changeInStateList = new List<BattleChangeInState>();
        }
        List<object> stateDataList = data.getValue<List<object>>("battleChangeInState");
        foreach (object stateData in stateDataList)
        {
            // Resumed entries use the constructor that takes the model control. Each one then
            // fills its own state from its saved element.
            BattleChangeInState changeInState = new BattleChangeInState(this, bModelControl);
            changeInState.Resume(stateData);
            changeInStateList.Add(changeInState);
        }
        // Drops resumed entries that already report finished and picks the entry whose effect is
        // shown. DeleteCheck only redraws icons when it removes something, so AlignStateIcon is
        // called afterwards to build icons for everything that was restored.
        DeleteCheck();
        AlignStateIcon();
    }

    /// <summary>
    /// 追加した状態を状態異常リストに加える
    /// </summary>
    public void AddState(BattleChangeInState.eChangeInState stateType, BattleChangeInState.eLimitJudge judgeType, BattleChangeInState.eMakerState makerType, float param, float limit, float abilityAppendLimit, byte[] targetElementCd, byte[] targetWeaponCd)
    {
		// The compare rate is worked out from the incoming param before the list is touched. Below
		// it is compared with an existing entry's rate to decide whether to overwrite.
		float compareRate = ChangeInStateCompareRate (stateType, param);
        // A new Burn removes any Frozen and a new Frozen removes any Burn. This also purges any
        // entries already flagged for deletion, because CheckCounteractState ends with
        // DeleteCheck.
        CheckCounteractState(stateType);

        // 上書き対象の状態異常
        BattleChangeInState overlapChangeInState = OverlapStateCheck(stateType, makerType);

        // A limit of 0 means "use the per-type default". For example, Poison with limit 0 and
        // abilityAppendLimit 0.5 gives 30.5 + Ceil(15.25) = 46.5. Types with no default get 0, and
        // 0 plus its own bonus stays 0.
        float limitCount;
        if (limit == 0f)
        {
            limitCount = InitDefaultLimitCount(stateType);
        }
        else
        {
            limitCount = limit;
        }

        // The ability bonus scales the limit in use, the default one when limit is 0. For
        // example, limit 10 with abilityAppendLimit 0.25 gives 10 + Ceil(2.5) = 13.
        limitCount += Mathf.Ceil(limitCount * abilityAppendLimit);

        // With an existing entry of the same state and maker, no second entry is added. The new
        // values replace the old ones only if the new rate is at least as high, so a weaker repeat
        // is ignored. The overwrite path does not redraw icons or run AddStateCommon.
        if (overlapChangeInState != null)
        {
            if (compareRate >= overlapChangeInState.compareRate)
            {
                overlapChangeInState.OverwriteChangeInState(param, limitCount, compareRate, targetElementCd, targetWeaponCd);
            }
        }
        else
        {
            // A judge type of None means the default for the state type is used, via
            // InitDefaultLimitType.
            BattleChangeInState.eLimitJudge limitJudgeType;
            if (judgeType == BattleChangeInState.eLimitJudge.None)
            {
                limitJudgeType = InitDefaultLimitType(stateType);
            }
            else
            {
                limitJudgeType = judgeType;
            }

            // New entries go at the end of the list. This makes them the next entry whose effect
            // DeleteCheck shows, and the entry AddStateCommon checks for inability.
            changeInStateList.Add(new BattleChangeInState(this, stateType, limitJudgeType, makerType, param, limitCount, compareRate, targetElementCd, targetWeaponCd));
            changeInStateList[changeInStateList.Count - 1].ActionInabilityCheck();
            // その他追加時処理
            AddStateCommon();
        }
    }

    // デバフの状態異常を削除予約
    public void CleanDebuffState()
    {
        // Only flags debuff entries. They stay in the list, still affecting stats and checks,
        // until the next call that runs DeleteCheck.
        foreach (BattleChangeInState battleChangeInState in changeInStateList)
        {
            if (battleChangeInState.isDeBuffStatus())
            {
                battleChangeInState.ReserveDelete();
            }
        }
    }

    // 変化の状態異常を削除
    public void RemoveState(BattleChangeInState.eChangeInState stateType)
    {
        // Flags every entry of this state type whatever its maker, then removes them at once
        // through DeleteCheck.
        foreach (BattleChangeInState battleChangeInState in changeInStateList)
        {
            if (battleChangeInState.GetChangeInState() == stateType)
            {
                battleChangeInState.ReserveDelete();
            }
        }
        DeleteCheck();
    }

    // 変化の状態異常を持っているかチェック
    public bool CheckStateOne(BattleChangeInState.eChangeInState stateType)
    {
        // True as soon as one entry of the given type exists, whatever its maker or remaining
        // limit.
        foreach (BattleChangeInState battleChangeInState in changeInStateList)
        {
            if (battleChangeInState.GetChangeInState() == stateType)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// デフォルトの持続回数の値
    /// </summary>
    private float InitDefaultLimitCount(BattleChangeInState.eChangeInState stateType)
    {
        // The fallback duration when AddState receives limit 0. Types not listed here, such as
        // Provocation, the Protect types and DamageCut, get 0.
        float retLimit = 0;
        switch (stateType)
        {
            case BattleChangeInState.eChangeInState.Poison:
                retLimit = 30.5f;
                break;
            case BattleChangeInState.eChangeInState.Darkness:
            case BattleChangeInState.eChangeInState.Sleep:
				retLimit = 30;
                break;
            case BattleChangeInState.eChangeInState.Burn:
            case BattleChangeInState.eChangeInState.Frozen:
                retLimit = 3;
                break;
            case BattleChangeInState.eChangeInState.Paralysis:
                retLimit = 21;
                break;
            case BattleChangeInState.eChangeInState.AutoHealFix:
            case BattleChangeInState.eChangeInState.AutoHealParsent:
                retLimit = 21.5f;
                break;
            case BattleChangeInState.eChangeInState.AtkDownAdd:
            case BattleChangeInState.eChangeInState.AtkDownMultiplication:
            case BattleChangeInState.eChangeInState.DefDownAdd:
            case BattleChangeInState.eChangeInState.DefDownMultiplication:
            case BattleChangeInState.eChangeInState.SpdDownAdd:
            case BattleChangeInState.eChangeInState.SpdDownMultiplication:
            case BattleChangeInState.eChangeInState.AtkUPAdd:
            case BattleChangeInState.eChangeInState.AtkUPMultiplication:
            case BattleChangeInState.eChangeInState.DefUPAdd:
            case BattleChangeInState.eChangeInState.DefUPMultiplication:
            case BattleChangeInState.eChangeInState.SpdUPAdd:
            case BattleChangeInState.eChangeInState.SpdUPMultiplication:
				retLimit = 21;
                break;
        }
        return retLimit;
    }

    /// <summary>
    /// デフォルトの持続判定
    /// </summary>
    private BattleChangeInState.eLimitJudge InitDefaultLimitType(BattleChangeInState.eChangeInState stateType)
    {
        // The fallback judge type when AddState receives None. Burn and Frozen are counted by
        // actions, the listed stat, poison, sleep and heal types by action seconds, and any other
        // type stays None.
        BattleChangeInState.eLimitJudge retJudge = BattleChangeInState.eLimitJudge.None;
        switch (stateType)
        {
            case BattleChangeInState.eChangeInState.Paralysis:
            case BattleChangeInState.eChangeInState.Darkness:
            case BattleChangeInState.eChangeInState.Sleep:
            case BattleChangeInState.eChangeInState.Poison:
            case BattleChangeInState.eChangeInState.AtkDownAdd:
            case BattleChangeInState.eChangeInState.AtkDownMultiplication:
            case BattleChangeInState.eChangeInState.DefDownAdd:
            case BattleChangeInState.eChangeInState.DefDownMultiplication:
            case BattleChangeInState.eChangeInState.SpdDownAdd:
            case BattleChangeInState.eChangeInState.SpdDownMultiplication:
            case BattleChangeInState.eChangeInState.AtkUPAdd:
            case BattleChangeInState.eChangeInState.AtkUPMultiplication:
            case BattleChangeInState.eChangeInState.DefUPAdd:
            case BattleChangeInState.eChangeInState.DefUPMultiplication:
            case BattleChangeInState.eChangeInState.SpdUPAdd:
            case BattleChangeInState.eChangeInState.SpdUPMultiplication:
            case BattleChangeInState.eChangeInState.AutoHealFix:
            case BattleChangeInState.eChangeInState.AutoHealParsent:
                retJudge = BattleChangeInState.eLimitJudge.ActionSeconds;
                break;
            case BattleChangeInState.eChangeInState.Burn:
            case BattleChangeInState.eChangeInState.Frozen:
                retJudge = BattleChangeInState.eLimitJudge.ActionCount;
                break;
        }

        return retJudge;
    }

    /// <summary>
    /// 拮抗の状態異常をチェック
    /// </summary>
    private void CheckCounteractState(BattleChangeInState.eChangeInState stateType)
    {
        // Only Burn and Frozen cancel anything. For every other type this method just runs
        // DeleteCheck.
        switch (stateType)
        {
            case BattleChangeInState.eChangeInState.Burn:
                foreach (BattleChangeInState battleChangeInState in changeInStateList)
                {
                    if (battleChangeInState.GetChangeInState() == BattleChangeInState.eChangeInState.Frozen)
                    {
                        battleChangeInState.ReserveDelete();
                    }
                }
                break;
            case BattleChangeInState.eChangeInState.Frozen:
                foreach (BattleChangeInState battleChangeInState in changeInStateList)
                {
                    if (battleChangeInState.GetChangeInState() == BattleChangeInState.eChangeInState.Burn)
                    {
                        battleChangeInState.ReserveDelete();
                    }
                }
                break;
        }
        DeleteCheck();
    }

    /// <summary>
    /// 上書きの状態異常をチェック
    /// </summary>
    private BattleChangeInState OverlapStateCheck(BattleChangeInState.eChangeInState stateType, BattleChangeInState.eMakerState makerType)
    {
        // Needs both the state type and the maker to match. The loop does not stop early, so if
        // several entries match, the last one in the list is returned.
        BattleChangeInState retOverlapChangeInState = null;
        foreach (BattleChangeInState battleChangeInState in changeInStateList)
        {
            if (stateType == battleChangeInState.GetChangeInState())
            {
                if (makerType == battleChangeInState.GetMakerState())
                {
                    retOverlapChangeInState = battleChangeInState;
                }
            }
        }
        return retOverlapChangeInState;
    }

    /// <summary>
    /// 状態異常の比較率を算出
    /// </summary>
    private float ChangeInStateCompareRate(BattleChangeInState.eChangeInState stateType, float param)
    {
        // Additive boosts compare as a ratio to the base stat: base attack 200 with param 50 gives
        // 250 / 200 = 1.25. Multiplicative boosts give 1 + param / 100, so param 30 gives 1.3.
        // Every other type gives 1, so a repeat of those types ties at 1 and overwrites in
        // AddState.
        float compare = 1f;
        switch (stateType)
        {
            case BattleChangeInState.eChangeInState.Burn:
            case BattleChangeInState.eChangeInState.Frozen:
            case BattleChangeInState.eChangeInState.Paralysis:
            case BattleChangeInState.eChangeInState.Darkness:
            case BattleChangeInState.eChangeInState.Sleep:
            case BattleChangeInState.eChangeInState.Poison:
            case BattleChangeInState.eChangeInState.AtkDownAdd:
            case BattleChangeInState.eChangeInState.AtkDownMultiplication:
            case BattleChangeInState.eChangeInState.DefDownAdd:
            case BattleChangeInState.eChangeInState.DefDownMultiplication:
            case BattleChangeInState.eChangeInState.SpdDownAdd:
            case BattleChangeInState.eChangeInState.SpdDownMultiplication:
            case BattleChangeInState.eChangeInState.Provocation:
                compare = 1f;
                break;
            case BattleChangeInState.eChangeInState.AutoHealFix:
            case BattleChangeInState.eChangeInState.AutoHealParsent:
                compare = 1f;
                break;
            case BattleChangeInState.eChangeInState.AtkUPAdd:
                compare = (chara.GetBaseAtk() + param) / chara.GetBaseAtk();
                break;
            case BattleChangeInState.eChangeInState.AtkUPMultiplication:
                compare += param / 100f;
                break;
            case BattleChangeInState.eChangeInState.DefUPAdd:
                compare = (chara.GetBaseDef() + param) / chara.GetBaseDef();
                break;
            case BattleChangeInState.eChangeInState.DefUPMultiplication:
                compare += param / 100f;
                break;
            case BattleChangeInState.eChangeInState.SpdUPAdd:
                compare = (chara.GetBaseSpd() + param) / chara.GetBaseSpd();
                break;
            case BattleChangeInState.eChangeInState.SpdUPMultiplication:
                compare += param / 100f;
                break;
            case BattleChangeInState.eChangeInState.ProtectFire:
            case BattleChangeInState.eChangeInState.ProtectWater:
            case BattleChangeInState.eChangeInState.ProtectWind:
            case BattleChangeInState.eChangeInState.ProtectLight:
            case BattleChangeInState.eChangeInState.ProtectDark:
            case BattleChangeInState.eChangeInState.DamageCut:
                compare = 1f;
                break;
        }

        return compare;
    }

    /// <summary>
    /// 状態終了のチェック
    /// </summary>
    private void DeleteCheck()
    {
        // Walks the list backwards so that removing entry i does not shift entries not yet
        // visited.
        bool remove = false;
        for (int i = changeInStateList.Count - 1; i >= 0; i--)
        {
            if (changeInStateList[i].DeleteCheck())
            {
                remove = true;
                // Compares by type rather than by instance. Removing any entry whose type matches
                // the shown effect's type clears the tracking, so the check below picks the effect
                // again.
                if (changeInStateList[i].GetChangeInState() == latestState)
                {
                    latestState = BattleChangeInState.eChangeInState.None;
                    latestChangeInState = null;
                }
                // The entry's Delete runs before it leaves the list.
                changeInStateList[i].Delete();
                changeInStateList.Remove(changeInStateList[i]);
            }
        }

        // ステータス異常のアイコン表示更新
        if (remove)
        {
            // Icons are only redrawn when something was removed.
            AlignStateIcon();
        }

        // エフェクトの更新
        if (changeInStateList.Count >= 1)
        {
            // The effect follows the last entry in the list. If that entry's type differs from the
            // one shown, the old effect is deleted and the last entry creates its own. An empty
            // list leaves the tracking as it is.
            if (changeInStateList[changeInStateList.Count - 1].GetChangeInState() != latestState)
            {
                if (latestChangeInState != null)
                {
                    latestChangeInState.DeleteEffect();
                    latestState = BattleChangeInState.eChangeInState.None;
                    latestChangeInState = null;
                }
                latestState = changeInStateList[changeInStateList.Count - 1].GetChangeInState();
                latestChangeInState = changeInStateList[changeInStateList.Count - 1];
                latestChangeInState.CreateEffect();
            }
            else
            {
                // When the type is unchanged, CreateEffect is called again on the tracked entry
                // only while its effCreateFlag is set.
                if (latestChangeInState != null)
                {
                    if (latestChangeInState.effCreateFlag)
                    {
                        latestChangeInState.CreateEffect();
                    }
                }
            }
        }
    }

    /// <summary>
    /// 攻撃アップ算出
    /// </summary>
    public long CalcAddAtk()
    {
        // Takes only the largest increase and the most negative decrease, not their sums. Ups of
        // 30 and 50 with downs of -20 and -40 give 50 + (-40) = 10. Because both start at 0, a
        // negative "up" or a positive "down" has no effect.
        long retUpAddAtk = 0;
        long retDownAddAtk = 0;

        foreach (BattleChangeInState battleChangeInState in changeInStateList)
        {
            long tempUp = battleChangeInState.CalcUpAddAtk();
            if (tempUp > retUpAddAtk)
            {
                retUpAddAtk = tempUp;
            }

            long tempDown = battleChangeInState.CalcDownAddAtk();
            if (tempDown < retDownAddAtk)
            {
                retDownAddAtk = tempDown;
            }
        }
        return (retUpAddAtk + retDownAddAtk);
    }

    /// <summary>
    /// 攻撃倍率算出
    /// </summary>
    public float CalcMultiplicationAtk()
    {
        // The largest multiplier above 1 times the smallest below 1. Ups of 1.3 and 1.5 with a
        // down of 0.8 give 1.5 * 0.8 = 1.2, and with no entries the result is 1.
        float retUpMultiplicationAtk = 1.0f;
        float retDownMultiplicationAtk = 1.0f;

        foreach (BattleChangeInState battleChangeInState in changeInStateList)
        {
            float tempUp = battleChangeInState.CalcUpMultiplicationAtk();
            if (tempUp > retUpMultiplicationAtk)
            {
                retUpMultiplicationAtk = tempUp;
            }

            float tempDown = battleChangeInState.CalcDownMultiplicationAtk();
            if (tempDown < retDownMultiplicationAtk)
            {
                retDownMultiplicationAtk = tempDown;
            }
        }
        return (retUpMultiplicationAtk * retDownMultiplicationAtk);
    }

    /// <summary>
    /// 防御アップ算出
    /// </summary>
    public long CalcAddDef()
    {
        // Same rule as CalcAddAtk for defence: only the strongest single increase and the
        // strongest single decrease are added together.
        long retUpAddDef = 0;
        long retDownAddDef = 0;

        foreach (BattleChangeInState battleChangeInState in changeInStateList)
        {
            long tempUp = battleChangeInState.CalcUpAddDef();
            if (tempUp > retUpAddDef)
            {
                retUpAddDef = tempUp;
            }

            long tempDown = battleChangeInState.CalcDownAddDef();
            if (tempDown < retDownAddDef)
            {
                retDownAddDef = tempDown;
            }
        }
        return (retUpAddDef + retDownAddDef);
    }

    /// <summary>
    /// 防御倍率算出
    /// </summary>
    public float CalcMultiplicationDef()
    {
        // Same rule as CalcMultiplicationAtk for defence. Values stay neutral at 1 when no entry
        // moves them.
        float retUpMultiplicationDef = 1.0f;
        float retDownMultiplicationDef = 1.0f;

        foreach (BattleChangeInState battleChangeInState in changeInStateList)
        {
            float tempUp = battleChangeInState.CalcUpMultiplicationDef();
            if (tempUp > retUpMultiplicationDef)
            {
                retUpMultiplicationDef = tempUp;
            }

            float tempDown = battleChangeInState.CalcDownMultiplicationDef();
            if (tempDown < retDownMultiplicationDef)
            {
                retDownMultiplicationDef = tempDown;
            }
        }
        return (retUpMultiplicationDef * retDownMultiplicationDef);
    }

    /// <summary>
    /// 速度算出
    /// </summary>
	public long CalcAddSpd() {
        // 速度だけは他二つと仕様が違います。
        return 0;
	}

    /// <summary>
    /// 速度倍率算出
    /// </summary>
	public float CalcMultiplicatioSpd() {
        // Speed changes come only from this multiplier, because CalcAddSpd returns 0. The
        // strongest increase is multiplied by the strongest decrease, as for attack.
        float retUpMultiplicationSpd = 1.0f;
        float retDownMultiplicationSpd = 1.0f;

        foreach (BattleChangeInState battleChangeInState in changeInStateList)
        {
            float tempUp = battleChangeInState.CalcUpMultiplicationSpd();
            if (tempUp > retUpMultiplicationSpd)
            {
                retUpMultiplicationSpd = tempUp;
            }

            float tempDown = battleChangeInState.CalcDownMultiplicationSpd();
            if (tempDown < retDownMultiplicationSpd)
            {
                retDownMultiplicationSpd = tempDown;
            }
        }
        return (retUpMultiplicationSpd * retDownMultiplicationSpd);
    }

    /// <summary>
    /// 状態異常リストに変更を加えた後に行う処理
    /// </summary>
    private void AddStateCommon()
    {
        // 行動不能状態異常があるか、判定
        bool unableFlag = changeInStateList[changeInStateList.Count - 1].ActionInabilityCheck();

        // Looks only at the last entry, the one AddState just appended. If it reports inability,
        // the character is put into ActionInability mode. Then the icons are rebuilt.
        if (unableFlag)
        {
            chara.AddState(BattleChara.eMode.ActionInability);
        }

        // ステータス異常のアイコン表示更新
        AlignStateIcon();
    }

    /// <summary>
    /// 自キャラの行動前にtrueで行動開始前、falseで行動開始後状態更新
    /// </summary>
    public void ActionUpdateCheck()
    {
        // When photon is not connected and the local player is in Skill mode, nothing is updated,
        // including the icon timers and DeleteCheck.
        if (!BattleManager.photon.isConnected && SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.nowState == BattleChara.eMode.Skill)
        {
            return;
        }

        foreach (BattleChangeInState battleChangeInState in changeInStateList)
        {
            // Entries other than AutoHealFix always receive true. For AutoHealFix only one of
            // possibly several entries receives true.
            bool firstFlag = true;
            if (battleChangeInState.state == BattleChangeInState.eChangeInState.AutoHealFix)
            {
                firstFlag = false;

                // リジェネ効果を持つリスト
                var regenState = changeInStateList.Where(s => s.state == BattleChangeInState.eChangeInState.AutoHealFix);

                // リジェネ最大値
                float maxParam = 0;
                foreach(BattleChangeInState state in regenState)
                {
                    if(maxParam < state.param)
                    {
                    maxParam = state.param;
                    }
                }

                // The chosen regen is the first AutoHealFix entry whose param equals the highest
                // one, with the search starting from 0. For params 10, 25, 25 only the first 25
                // entry gets true and the others get false.
                BattleChangeInState firstHealFix = regenState.First(f => f.param == maxParam);
                firstFlag = (firstHealFix == battleChangeInState);
            }
            battleChangeInState.ActionUpdateCheck(firstFlag);
        }
        // ステータス表示
        IconDispUpdate();

        DeleteCheck();
    }

    /// <summary>
    /// 自キャラの行動後に呼ばれる行動終了時に毒などの余分な処理を行う
    /// </summary>
    public void ActionCheck()
    {
        // Each entry runs its end-of-action processing in list order. Entries that finish because
        // of it are then removed by DeleteCheck.
        foreach (BattleChangeInState battleChangeInState in changeInStateList)
        {
            // 状態異常によって変化する実際の処理
            battleChangeInState.ActionCheck();
        }
        DeleteCheck();
    }
    /// <summary>
    /// 状態異常が解除されるか
    /// </summary>
    public void ActionEndCheck()
    {
        // Same pattern as ActionCheck. Each entry updates its end condition, then finished entries
        // are removed.
        foreach (BattleChangeInState battleChangeInState in changeInStateList)
        {
            // 状態異常によって変化する実際の処理
            battleChangeInState.ActionEndCheck();
        }
        DeleteCheck();
    }

    /// <summary>
    /// 行動不能状態異常か判断
    /// </summary>
    public bool ActionInabilityCheck()
    {
        // かかっている行動異常状態
        bool unableFlag = false;
        // Stops at the first entry that reports true, so later entries are not asked. DeleteCheck
        // still runs before the result is returned.
        foreach (BattleChangeInState battleChangeInState in changeInStateList)
        {
            unableFlag = battleChangeInState.ActionInabilityCheck();
            if (unableFlag)
            {
                break;
            }
        }
        DeleteCheck();
        return unableFlag;
    }

    /// <summary>
    /// 攻撃をミスしてしまうか判断
    /// </summary>
    public bool AttackMissCheck()
    {
        bool missFlag = false;
        // Same early stop as ActionInabilityCheck: the first entry that reports a miss decides,
        // and finished entries are purged afterwards.
        foreach (BattleChangeInState battleChangeInState in changeInStateList)
        {
            missFlag = battleChangeInState.AttackMissCheck();
            if (missFlag)
            {
                break;
            }
        }
        DeleteCheck();
        return missFlag;
    }

    /// <summary>
    /// ダメージを受けた時の状態異常の判定
    /// </summary>
    public void DamageCheck(byte hitAttr)
    {
        // Entries react to the hit attribute here, but no DeleteCheck follows. Any removal waits
        // for the next call that runs it.
        foreach (BattleChangeInState battleChangeInState in changeInStateList)
        {
            battleChangeInState.DamageCheck(hitAttr);
        }
    }

    /// <summary>
    /// 状態異常をかけた時のダメージ算出
    /// </summary>
    public long CalcDamage(long damage, byte damageAttr)
    {
        // Chained: each entry receives the previous entry's output, so list order decides how the
        // damage changes combine.
        foreach (BattleChangeInState battleChangeInState in changeInStateList)
        {
            damage = battleChangeInState.CalcDamage(damage, damageAttr);
        }
        return damage;
    }

    /// <summary>
    /// Enemyか判定
    /// </summary>
    public bool GetEnemyFlag()
    {
        return chara.GetEnemyFlag();
    }

    /// <summary>
    /// ダメージ
    /// </summary>
    public void Damage(long damage)
    {
        // Damage is only applied on the instance where chara.isMine holds. The two extra DamageHit
        // arguments are passed as 0.
        if (chara.isMine)
        {
            chara.DamageHit(damage, 0, 0);
        }
    }

    /// <summary>
    /// ダメージ(割合)
    /// </summary>
    public void PercentDamage(int percent)
    {
        if (chara.isMine)
        {
            // percent is used as a divisor, not a percentage: maxHP 1000 with percent 20 gives 50.
            long damage = chara.maxHP / percent;
            chara.DamageHit(damage, 0, 0);
        }
    }

    /// <summary>
    /// 回復
    /// </summary>
    public void Heal(long healAmount)
    {
        if (chara.isMine)
        {
            chara.RecoveryHP(healAmount);
        }
    }

    /// <summary>
    /// 回復(割合)
    /// </summary>
    public void PercentHeal(float percent)
    {
        if (chara.isMine)
        {
            // percent is a fraction of max HP, and the cast truncates: maxHP 1000 with 0.15 gives
            // 150, and with 0.0005 gives 0.
            long recoveryAmount = (long)(chara.maxHP * percent);
            chara.RecoveryHP(recoveryAmount);
        }
    }

    /// <summary>
    /// 何もしない
    /// </summary>
    public void NotAction()
    {

    }

    /// <summary>
    /// バフアイコンを表示するテーブルトランスフォームを渡す
    /// </summary>
    public Transform GetBuffStatusIconParent()
    {
        // StatusIcon code can use this parent to place buff and bulwark icons.
        return buffIconParent;
    }

    /// <summary>
    /// デバフアイコンを表示するテーブルトランスフォームを渡す
    /// </summary>
    public Transform GetDeBuffStatusIconParent()
    {
        // The parent that new DeBuffIcon instances receive in AlignStateIconDeBuff.
        return debuffIconParent;
    }

    /// <summary>
    /// ステータス異常のアイコンを並べて表示
    /// </summary>
    private void AlignStateIcon()
    {
        // The three lists hold state numbers after grouping, not the raw enum values. Each Align
        // method below removes numbers from its list.
        List<int> buffStateNoList = new List<int>();
        List<int> buffBulwarkStateNoList = new List<int>();
        List<int> debuffStateNoList = new List<int>();
        foreach (BattleChangeInState changeInState in changeInStateList)
        {
            bool dispFlag = true;
            BattleChangeInState.eChangeInState state = changeInState.GetChangeInState();
            int stateNum = (int)state;
            // Debuffs are numbers up to 100, buffs 101 to 200, and bulwarks 201 to 300. Numbers
            // above 300 get no icon.
            if (stateNum <= 100)
            {
                // CheckDispDeBuff may change stateNum through ref to its group's base number. So
                // 53 and 57 both become 51, and only the first is added.
                dispFlag = CheckDispDeBuff(ref stateNum, debuffStateNoList);
                if(dispFlag){
                    debuffStateNoList.Add(stateNum);
                }
            }
            else if (101 <= stateNum && stateNum <= 200)
            {
                dispFlag = CheckDispBuff(ref stateNum, buffStateNoList);
                if(dispFlag){
                    buffStateNoList.Add(stateNum);
                }
            }
            else if (201 <= stateNum && stateNum <= 300)
            {
                dispFlag = CheckDispBuffBulwark(ref stateNum, buffBulwarkStateNoList);
                if (dispFlag)
                {
                    buffBulwarkStateNoList.Add(stateNum);
                }
            }
        }

        AlignStateIconDeBuff(debuffStateNoList);
        AlignStateIconBuff(buffStateNoList);
        AlignStateIconBuffBulwark(buffBulwarkStateNoList);

        // 表示させている方のバフアイコンが無くなったら
        // 別のバフアイコン群に切り替える
        if (dispBuffBulwarkIconList.Count == 0 && dispBuffIconList.Count >= 1)
        {
            nowDispbuffIconFlag = true;
        }
        else if (dispBuffIconList.Count == 0 && dispBuffBulwarkIconList.Count >= 1)
        {
            nowDispbuffIconFlag = false;
        }

        if (nowDispbuffIconFlag)
        {
            DispBuffIcon();
        }
        else
        {
            DispBuffBulwarkIcon();
        }
    }

    #region システム的に同じ処理
    /// <summary>
    /// アイコン削除用の状態異常チェック
    /// </summary>
    private void CheckIconDelete(List<StatusIcon> iconList, List<int> stateNoList)
    {
        // Each icon checks itself against the current numbers and sets its deleteFlag. The Align
        // methods then remove flagged icons.
        if (iconList.Count == 0)
        {
            return;
        }
        iconList.ForEach(delegate(StatusIcon temp)
            {
                temp.DeleteCheck(stateNoList);
            }
        );
    }
    #endregion
    #region デバフ
    /// <summary>
    /// デバフステータスの表示チェック
    /// </summary>
    private bool CheckDispDeBuff(ref int stateNum, List<int> debuffStateNoList)
    {
        //同じ系列の状態異常で
        if (51 <= stateNum && stateNum <= 60)
        {
            // Debuffs in 51–60 map to 51, 61–70 to 61 and 71–80 to 71, so each group shows one
            // icon. Other numbers keep their own value.
            stateNum = 51;
        }
        else if (61 <= stateNum && stateNum <= 70)
        {
            stateNum = 61;
        }
        else if (71 <= stateNum && stateNum <= 80)
        {
            stateNum = 71;
        }

        //同じ系列があったら表示しない
        if (debuffStateNoList.Contains(stateNum))
        {
            // A number already in the list, after grouping, gets no second icon.
            return false;
        }
        return true;
    }

    /// <summary>
    /// デバフアイコンを並べて表示
    /// </summary>
    private void AlignStateIconDeBuff(List<int> debuffStateNoList)
    {
        // Without a debuff parent nothing is done, not even deleting icons.
        if (debuffIconParent != null)
        {
            // まずは削除チェック
            CheckIconDelete(dispDebuffIconList, debuffStateNoList);
            // 削除するデータを削除
            for (int i = dispDebuffIconList.Count - 1; i >= 0; i--)
            {
                // Goes backwards so RemoveAt does not skip icons. Each removal may move the index
                // of the icon being shown.
                if (dispDebuffIconList[i].deleteFlag)
                {
                    // アイコンをリストから削除
                    dispDebuffIconList.RemoveAt(i);

                    // 今表示しているデバフアイコンを削除するときは、
                    // 次に表示しているデバフアイコンの場所を変更
                    if (i < nowDispDebuffIconCount)
                    {
                        // Removing an icon before the shown one moves the shown index back one.
                        // With the shown icon at 2, removing index 0 gives 1.
                        nowDispDebuffIconCount--;
                    }
                    else if (nowDispDebuffIconCount == i)
                    {
                        nowDispDebuffIconCount++;
                        if (nowDispDebuffIconCount >= dispDebuffIconList.Count)
                        {
                            // The index wraps to 0 when it runs past the end of the shortened
                            // list.
                            nowDispDebuffIconCount = 0;
                        }
                    }
                }
            }
            // リストがなくなったら
            if (dispDebuffIconList.Count <= 0)
            {
                // An empty list puts the shown index back at the start so that new icons begin
                // from 0.
                nowDispDebuffIconCount = 0;
            }

            // 追加更新
            // 元々あるバフは、追加するリストから削除してから表示
            if (debuffStateNoList.Count >= 1)
            {
                // Goes backwards through the numbers and removes any already shown by an existing
                // icon. The Count checks guard against the index going out of range after a
                // removal inside the loop.
                for (int i = debuffStateNoList.Count - 1; i >= 0; i--)
                {
                    if (dispDebuffIconList.Count >= 1)
                    {
                        dispDebuffIconList.ForEach(delegate(StatusIcon temp)
                            {
                                if (debuffStateNoList.Count >= 1 && debuffStateNoList.Count > i && temp.ContainStateType(debuffStateNoList[i]))
                                {
                                    debuffStateNoList.RemoveAt(i);
                                }
                            }
                        );
                    }
                }

				// デバフをどんどん追加。
                for (int i = 0; i < debuffStateNoList.Count; i++)
                {
                    // New debuff icons are added at the end and start hidden. Only the icon at the
                    // shown index is displayed below.
                    DeBuffIcon temp = new DeBuffIcon(debuffStateNoList[i], GetDeBuffStatusIconParent());
                    dispDebuffIconList.Add(temp);
                }
            }

            if (dispDebuffIconList.Count >= 1)
            {
                // Shows the current debuff icon. DeBuffDispUpdate then moves the display to the
                // next one every deBuffDispTime seconds.
                dispDebuffIconList[nowDispDebuffIconCount].Disp();
            }
        }
    }
    #endregion
    #region バフ
    #region 攻撃UPなど
    /// <summary>
    /// バフステータスの表示チェック
    /// </summary>
    private bool CheckDispBuff(ref int stateNum, List<int> dipsStateNoList)
    {
        // 同じ系列の状態異常で表示している状態異常が上昇系かそうでないかの区別がつかないので
        #region 上昇系のステータスにのみ条件を追加
        if (101 <= stateNum && stateNum <= 110)
        {
            // Buff ranges 101–110, 111–120 and 121–130 map to 101, 111 and 121, so each buff group
            // gets one icon. Other numbers keep their own value.
            stateNum = 101;
        }
        else if (111 <= stateNum && stateNum <= 120)
        {
            stateNum = 111;
        }
        else if (121 <= stateNum && stateNum <= 130)
        {
            stateNum = 121;
        }
        #endregion
        //同じ系列があったら表示しない
        if (dipsStateNoList.Contains(stateNum))
        {
            // A group that already has a number in the list is skipped.
            return false;
        }
        return true;
    }

    /// <summary>
    /// バフアイコンを並べて表示
    /// </summary>
    private void AlignStateIconBuff(List<int> buffStateNoList)
    {
        // Without a buff parent neither old buff icons nor new ones are handled.
        if (buffIconParent != null)
        {
            // まずは削除チェック
            CheckIconDelete(dispBuffIconList, buffStateNoList);
            // 削除するデータを削除
            for (int i = dispBuffIconList.Count - 1; i >= 0; i--)
            {
                // Goes backwards so RemoveAt leaves earlier indices valid.
                if (dispBuffIconList[i].deleteFlag)
                {
                    // アイコンをリストから削除
                    dispBuffIconList.RemoveAt(i);
                }
            }

            // 追加更新
            // 元々あるバフは、追加するリストから削除してから表示
            if (buffStateNoList.Count >= 1)
            {
                // Numbers already shown by an icon are removed, leaving only new ones to create.
                for (int i = buffStateNoList.Count - 1; i >= 0; i--)
                {
                    if (dispBuffIconList.Count >= 1)
                    {
                        dispBuffIconList.ForEach(delegate(StatusIcon temp)
                            {
                                if (buffStateNoList.Count >= 1 && buffStateNoList.Count > i && temp.ContainStateType(buffStateNoList[i]))
                                {
                                    buffStateNoList.RemoveAt(i);
                                }
                            }
                        );
                    }
                }

                for (int i = 0; i < buffStateNoList.Count; i++)
                {
                    // New buff icons play their appear animation when created.
                    BuffIcon temp = new BuffIcon(buffStateNoList[i], buffIconParent);
                    temp.StartAppearAnimation();
                    dispBuffIconList.Add(temp);
                }
            }

            // 全部並べる場合、位置設定。
            dispBuffIconList.Sort(delegate(StatusIcon buff1, StatusIcon buff2)
            {
                // Sorts by the icons' stateType cast to byte, in ascending order, so icon
                // positions do not depend on the order effects were gained.
                return (byte)buff1.stateType - (byte)buff2.stateType;
            }
            );

            for (int i = 0; i < dispBuffIconList.Count; i++)
            {
                // Lays the icons left to right, STATE_ICON_SIZE apart. Index 0 is at x = 0 and
                // index 2 at x = 96.
                Vector3 iconPosHavi = new Vector3(STATE_ICON_SIZE * i, 0, 0);
                dispBuffIconList[i].SetStateIconPosition(iconPosHavi);
            }
        }
    }
    #endregion
    #region 盾
    /// <summary>
    /// ステータス効果盾の表示チェック
    /// </summary>
    private bool CheckDispBuffBulwark(ref int stateNum, List<int> dipsStateNoList)
    {
        // バフの盾は他の効果とは無関係に表示する
        //同じ系列があったら表示しない
        if (dipsStateNoList.Contains(stateNum))
        {
            // Bulwark numbers are not grouped. Only an identical number already in the list is
            // skipped.
            return false;
        }
        return true;
    }

    /// <summary>
    /// ステータス効果バフの盾を並べて表示
    /// </summary>
    private void AlignStateIconBuffBulwark(List<int> buffStateNoList)
    {
        // Uses the same parent as the buff icons. That is why DispBuffIcon and DispBuffBulwarkIcon
        // hide one group while showing the other.
        if (buffIconParent != null)
        {
            // まずは削除チェック
            CheckIconDelete(dispBuffBulwarkIconList, buffStateNoList);
            // 削除するデータを削除
            for (int i = dispBuffBulwarkIconList.Count - 1; i >= 0; i--)
            {
                // Removes flagged bulwark icons, going backwards through the list.
                if (dispBuffBulwarkIconList[i].deleteFlag)
                {
                    // アイコンをリストから削除
                    dispBuffBulwarkIconList.RemoveAt(i);
                }
            }

            // 追加更新
            // 元々あるバフは、追加するリストから削除してから表示
            if (buffStateNoList.Count >= 1)
            {
                // Leaves only numbers that no existing bulwark icon already shows.
                for (int i = buffStateNoList.Count - 1; i >= 0; i--)
                {
                    if (dispBuffBulwarkIconList.Count >= 1)
                    {
                        dispBuffBulwarkIconList.ForEach(delegate(StatusIcon temp)
                        {
                            if (buffStateNoList.Count >= 1 && buffStateNoList.Count > i && temp.ContainStateType(buffStateNoList[i]))
                            {
                                buffStateNoList.RemoveAt(i);
                            }
                        }
                        );
                    }
                }

                for (int i = 0; i < buffStateNoList.Count; i++)
                {
                    // Bulwark icons are BuffIcon instances and play the same appear animation.
                    BuffIcon temp = new BuffIcon(buffStateNoList[i], buffIconParent);
                    temp.StartAppearAnimation();
                    dispBuffBulwarkIconList.Add(temp);
                }
            }

            // 全部並べる場合、位置設定。
            dispBuffBulwarkIconList.Sort(delegate(StatusIcon buff1, StatusIcon buff2)
            {
                // Same ordering by byte stateType as the buff row.
                return (byte)buff1.stateType - (byte)buff2.stateType;
            }
            );

            for (int i = 0; i < dispBuffBulwarkIconList.Count; i++)
            {
                // Same row layout as the buff icons, starting at x = 0, so the two groups overlap
                // and are shown one at a time.
                Vector3 iconPosHavi = new Vector3(STATE_ICON_SIZE * i, 0, 0);
                dispBuffBulwarkIconList[i].SetStateIconPosition(iconPosHavi);
            }
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// アイコンを表示
    /// </summary>
    private void IconDispUpdate()
    {
        // With deBuffDispTime 3 and deltas of 0.5, the sixth call reaches 3.0, resets the timer
        // and moves both rotations one step.
        nowIconDispTime += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
        if (nowIconDispTime >= deBuffDispTime)
        {
            nowIconDispTime = 0;
            DeBuffDispUpdate();
            BuffDispUpdate();
        }
        // Every icon in all three groups gets its per-call update, whether or not a rotation
        // happened.
        IconUpdate(dispDebuffIconList);
        IconUpdate(dispBuffIconList);
        IconUpdate(dispBuffBulwarkIconList);
    }

    /// <summary>
    /// アイコンの更新
    /// </summary>
    private void IconUpdate(List<StatusIcon> iconList)
    {
        // Calls each icon's myupdate in list order.
        foreach (StatusIcon obj in iconList)
        {
            obj.myupdate();
        }
    }

    /// <summary>
    /// デバフアイコン表示更新
    /// </summary>
    void DeBuffDispUpdate()
    {
        // With 0 or 1 debuff icons there is nothing to rotate. With 3 icons and index 2, icon 2 is
        // hidden, the index wraps to 0 and icon 0 is shown.
        if (dispDebuffIconList.Count <= 1)
        {
            return;
        }
        dispDebuffIconList[nowDispDebuffIconCount].Hide();
        nowDispDebuffIconCount++;
        if (nowDispDebuffIconCount >= dispDebuffIconList.Count)
        {
            nowDispDebuffIconCount = 0;
        }
        dispDebuffIconList[nowDispDebuffIconCount].Disp();
    }

    /// <summary>
    /// バフアイコン表示更新
    /// </summary>
    void BuffDispUpdate()
    {
        // Alternation only happens while both groups have icons. Otherwise the group
        // AlignStateIcon chose stays on screen.
        if (dispBuffIconList.Count == 0
        || dispBuffBulwarkIconList.Count == 0)
        {
            return;
        }

        if (nowDispbuffIconFlag)
        {
            if (dispBuffBulwarkIconList.Count != 0)
            {
                nowDispbuffIconFlag = false;
                DispBuffBulwarkIcon();
            }
        }
        else
        {
            if (dispBuffIconList.Count != 0)
            {
                nowDispbuffIconFlag = true;
                DispBuffIcon();
            }
        }
    }

    /// <summary>
    /// バフアイコン表示
    /// </summary>
    void DispBuffIcon()
    {
        // Shows every buff icon and hides every bulwark icon.
        foreach (StatusIcon iconTemp in dispBuffIconList)
        {
            iconTemp.Disp();
        }
        foreach (StatusIcon iconTemp in dispBuffBulwarkIconList)
        {
            iconTemp.Hide();
        }
    }

    /// <summary>
    /// バフ効果（盾）アイコン表示
    /// </summary>
    void DispBuffBulwarkIcon()
    {
        // The reverse of DispBuffIcon: hides every buff icon and shows every bulwark icon.
        foreach (StatusIcon iconTemp in dispBuffIconList)
        {
            iconTemp.Hide();
        }
        foreach (StatusIcon iconTemp in dispBuffBulwarkIconList)
        {
            iconTemp.Disp();
        }
    }

    /// <summary>
    /// このクラスを持っているバトルキャラクターデータ情報を渡す
    /// </summary>
    public BattleChara GetBattleCharaData()
    {
        // Returns the character passed to the constructor.
        return chara;
    }

    /// <summary>
    /// 自キャラのサイズを渡す
    /// </summary>
    public int GetCharaSize()
    {
        // 1 for non-enemies, or the enemy size set in the constructor.
        return charaSize;
    }
}
