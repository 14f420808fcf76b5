/*
 * Runs one skill use in battle. An Initalize overload records the caster, skill and card data, and
 * the callbacks. CalcTarget fills an enemy or player target list. SkillInitLoad loads the cut-in,
 * card texture and skill effect, and ActSkill then runs the cut-in, FirstMove, Act and End stages
 * before EndSkill destroys the component and reports back. Subclasses override the stage
 * coroutines, while the loaded attack effect is handed SkillHit, which dispatches on the master
 * skill type to damage, healing, status changes or provocation. SkillHit acts only for the
 * caster's own client, sending teammate changes over Photon, and endSkillFlag lets EndSkill cut
 * short any stage still running.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Network;

/// <summary>
/// Base class for skill components; derived skills supply the staging by overriding CutInStart,
/// FirstMove, Act and End, while target selection, resource loading and hit resolution are shared
/// here.
/// </summary>
public class BattleSkillBase : MonoBehaviour
{
    /// <summary>
    /// スキル種類
    /// </summary>
	public enum eSkillType
	{
		/// <summary>
		/// Values match mstSkill.skill_type_cd as cast in SkillHit, grouped in blocks of ten with
		/// gaps; members without an explicit value count up from the one before, so HealPercent is
		/// 2, AtkUpPercent 32, EnergyDownPercent 46 and DamageAtkParcent 53.
		/// </summary>
		None,

		//回復
		HealFixedValue				= 1,	//即時回復（固定値）
		HealPercent,		                //即時回復（割合）

		//回復
		RecoveryBadStatus			= 11,	//状態異常回復

		//属性補正ダメージ
		DamagePercentCutElement     = 21,   //受けるダメージ軽減

		//能力UP
		AtkUpFixedValue				= 31,	//攻撃力UP（固定値）
		AtkUpPercent,						//攻撃力UP（割合）
		DefUpFixedValue,					//防御力UP（固定値）
		DefUpPercent,						//防御力UP（割合）
		EnergyUpFixedValue,					//行動力UP（固定値）
		EnergyUpPercent,					//行動力UP（割合）
		RegenerationFixedValue,				//自動回復（固定値）
		RegenerationPercent,				//自動回復（割合）

        AtkDownFixedValue = 41, //攻撃力DOWN
        AtkDownPercent,
        DefDownFixedValue,  //防御力DOWN
        DefDownPercent,
        EnergyDownFixedValue,   //行動力DOWN
        EnergyDownPercent,

        //攻撃系
        DamageFixedValue            = 51,   //攻撃（固定値）
        DamageFixedValueAtkPlus,            //攻撃（固定値＋攻撃力依存）
        DamageAtkParcent,                   //攻撃（攻撃力依存割合）

        /// <summary>
        /// This block continues from 10001, so DamageValueAtkAndBadStatus is 10002 and
        /// DamageParcentAndBadStatus 10003; SkillHit maps each one back to the matching plain
        /// damage type from the 51 block before adding the status roll.
        /// </summary>
        DamageValueAndBadStatys = 10001,    //状態異常＋攻撃（固定値）
        DamageValueAtkAndBadStatus,         //状態異常＋攻撃（固定値＋攻撃力依存）
        DamageParcentAndBadStatus,          //状態異常＋攻撃（攻撃力依存割合）

        //状態異常
        BadStatusEstablishment      = 61,   //状態異常付与(確率)
        //挑発
        HateGetFixedValue           = 71,   //攻撃対象固定

		Max,
	};

    /// <summary>
    /// 対象種類
    /// </summary>
    enum eTargetType : int
    {
        /// <summary>
        /// Matched against mstSkill.target_cd in CalcTarget; codes 1 and 2 take the same
        /// single-player path, and any code outside 1 to 5 leaves the skill with no target.
        /// </summary>
        TargetSelf =    1,              //自分
        TargetOwnPos = 2,
        TargetOwnPosAll =   3,          //味方全体
        TargetEnemyPos =    4,          //敵単体
        TargetEnemyPosAll = 5,          //敵全体
    }

    /// <summary>
    /// カメラ
    /// </summary>
    class SkillCamera : BattleCamera.CutInCameraBase
    {

        /// <summary>
        /// Model the camera orbits; its position is read each frame of the coroutine, so a moving
        /// model shifts the end points only through the values captured at the start.
        /// </summary>
        BattleModelControl modelCtr;

        /// <summary>
        /// Construction also puts the local player into idle and calls LookAt, so building the
        /// camera has side effects even if CameraCutIn later declines to use it.
        /// </summary>
        public SkillCamera(BattleModelControl modelCtr)
        {
            this.modelCtr = modelCtr;

            //攻撃前にアイドル
            SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.IdleAnimPlay(); 
            SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.LookAt();
        }

        /// <summary>
        /// Two phases on one clock: for the first second the look target and position ease from the
        /// current camera state to the end points while roll drifts by -15 per second, giving about
        /// -15 in total; then only the small sway continues until the accumulated time reaches 5
        /// seconds.
        /// </summary>
        public override IEnumerator coroutine()
        {

            //プレイヤーから敵への向き
            Vector3 diff = modelCtr.position - targetChara.model.transform.position;
            // diff is model minus targetChara, so norm points from the target toward the model;
            // posEnd therefore lies 4 units beyond the model on the side away from the target, and
            // tagEnd 2 units from the model toward the target.
            Vector3 norm = diff.normalized;

            //視点開始位置
            Vector3 posStart = this.position;

            //視点終了位置
            Vector3 posEnd = modelCtr.position + norm * 4f;
            // The end position is turned by -15 about the model position, then forced to height
            // 0.5 so the shot sits low; the look point is likewise forced to 0.6.
            posEnd = UtilVector3.RotateAround(posEnd, modelCtr.position, -15f);
            posEnd.y = 0.5f;

            //注視点開始位置
            Vector3 tagStart = this.target;
            //注視点終了位置
            Vector3 tagEnd = modelCtr.position - norm * 2f;
            tagEnd.y = 0.6f;

            float time = 0f;
            float endTime = 1f;
            // time is advanced before the comparison, so the first frame already uses one delta
            // step; cubic is applied to time/endTime, which stays in 0 to 1 inside this loop.
            while ((time += BattleCamera.Util.deltaTime) < endTime){
                float val = BattleCamera.Util.cubic(time / endTime);
                target = Vector3.Lerp(tagStart, tagEnd, val);
                position = Vector3.Lerp(posStart, posEnd, val);
                position += Blur() * BattleCamera.Util.deltaTime;
                roll += BattleCamera.Util.deltaTime * -15f;
                yield return null;
            }

            // time is not reset, so this phase only covers what remains of the 5 seconds after the
            // 1-second move.
            while ((time += BattleCamera.Util.deltaTime) < 5f){
                position += Blur() * BattleCamera.Util.deltaTime;
                yield return null;
            }

        }


        private Vector3 Blur()
        {
            // Sway offset of at most 0.1 per axis from three sine/cosine waves at different rates;
            // callers scale it by the frame delta, so it adds a slow drift rather than a jump.
            return 0.1f * new Vector3(Mathf.Sin(Time.time * 6f), Mathf.Sin(Time.time * 4.2f + 1f), Mathf.Cos(Time.time * 3.75f));
        }
    }


    /// <summary>
    /// Cut-in prefab delivered by BattleDataFactory during SkillInitLoad; CutIn instantiates it,
    /// then stores the instance's Animator in cutInAnim and its coopWhite texture in cutInWhite.
    /// </summary>
    protected GameObject cutInObj;
    protected Animator cutInAnim;
    protected UITexture cutInWhite;

    protected BattleModelControl battleModelControl;

    /// <summary>
    /// endSkillcallback runs from EndSkill after the component is queued for destruction;
    /// hitSkillcallback is stored by both Initalize overloads.
    /// </summary>
    protected System.Action endSkillcallback;
    protected System.Func<int> hitSkillcallback;
    public List<BattleEnemy> targetEnemys;
    public List<BattleBasePlayer> targetPlayers;

	Vector3 startPos;

    protected BattleAttackEffect attackEffect;
    protected mst_skill mstSkill;
    protected mst_card mstCard;
    /// <summary>
    /// Set only through SetPower; read by the damage formulas that depend on attack power.
    /// </summary>
    protected uint atk;
    /// <summary>
    /// Both Initalize overloads set hitCount to 1 and hitNow to 0; SkillHit increments hitNow, and
    /// SkillHitEnemy adds break points once hitNow reaches hitCount, so with hitCount at 1 every
    /// hit qualifies.
    /// </summary>
    protected int hitCount;
    protected int hitNow;
#pragma warning disable 0108
    protected BattleCard useCard;
#pragma warning restore 0108
    protected BattleBasePlayer parentPlayer;
    IEnumerator actColuetine;
    Texture2D msCutinTex;

    /// <summary>
    /// Co-op count given at initialisation; above zero it suppresses the camera cut-in, raises
    /// animation speed in ChangeAnimSpeed_Nomal and scales damage and healing in CoopCoef.
    /// </summary>
    float coopCount;
    bool isCoopEnable;

    /// <summary>
    /// True only after the BattlePlayer overload of Initalize; it gates background dimming, the
    /// camera and cut-in in ActSkill, and all effects in SkillHit.
    /// </summary>
    bool isMine;
    uint effectSoundNo;

    /// <summary>
    /// Set by EndSkill and checked after each wait in SkillInitLoad and ActSkill, so a skill ended
    /// early stops at its next checkpoint instead of running later stages.
    /// </summary>
    private bool endSkillFlag = false;

    /// <summary>
    /// Keys returned by ResourcesLoad for the card texture and effect; OnDestroy hands each
    /// non-zero key back to ResourcesLoad.Unload so loaded assets are released with the component.
    /// </summary>
    private List<ulong> resKeys = new List<ulong>();

    void OnDestroy()
    {
        // Runs when EndSkill's Destroy takes effect or the object is destroyed some other way; the
        // list is cleared afterwards so a key is unloaded at most once from here.
        foreach(ulong key in resKeys)
        {
            if (key == 0)
            { 
                continue; 
            }
            ResourcesLoad.Unload(key);
        }
        resKeys.Clear();
    }

    /// <summary>
    /// 初期化：プレイヤー用
    /// </summary>
    /// <param name="battlePlayer"></param>
    /// <param name="use_card"></param>
    /// <param name="modelRootCtr"></param>
    /// <param name="coopCnt"></param>
    /// <param name="hitcallback"></param>
    /// <param name="endcallback"></param>
    public void Initalize(BattlePlayer battlePlayer, BattleCard use_card, BattleModelControl modelRootCtr, int coopCnt, System.Func<int> hitcallback, System.Action endcallback)
    {
        // Local-player setup: card, skill and master card all come from use_card, and isMine is
        // true, so this caster resolves hits itself; call it before CalcTarget or SkillInitLoad,
        // which read mstSkill and mstCard.
        cutInObj = null;
        parentPlayer = battlePlayer;
        battleModelControl = modelRootCtr;
        useCard = use_card;
        endSkillcallback = endcallback;
        hitSkillcallback = hitcallback;

        // mstSkill drives targeting, effect name, sound and hit type; mstCard supplies the weapon
        // code and cut-in texture.
        mstSkill = useCard.data_card.mstSkill;
        mstCard = useCard.data_card.mst;

        hitCount = 1;
        hitNow = 0;
        isMine = true;
        endSkillFlag = false;

        coopCount = coopCnt;
        isCoopEnable = false;
    }

    /// <summary>
    /// 初期化：他プレイヤー用
    /// </summary>
    /// <param name="teamPlayer"></param>
    /// <param name="skill"></param>
    /// <param name="card"></param>
    /// <param name="modelRootCtr"></param>
    /// <param name="coopCnt"></param>
    /// <param name="hitcallback"></param>
    /// <param name="endcallback"></param>
    public void Initalize(BattleTeamPlayer teamPlayer, mst_skill skill, mst_card card, BattleModelControl modelRootCtr, int coopCnt, System.Func<int> hitcallback, System.Action endcallback)
    {
        // Setup for another player's skill: master data is passed in directly and useCard stays
        // null, so only the staging runs here; SkillHit returns at once because isMine is false.
        cutInObj = null;
        parentPlayer = teamPlayer;
        battleModelControl = modelRootCtr;
        useCard = null; //必要に応じてuse_cardを置いておけば取得できるように。
        endSkillcallback = endcallback;
        hitSkillcallback = hitcallback;

        mstSkill = skill;
        mstCard = card;

        hitCount = 1;
        hitNow = 0;
        isMine = false;
        endSkillFlag = false;

        coopCount = coopCnt;
        isCoopEnable = false;
    }

    /// <summary>
    /// ターゲットの計算
    /// </summary>
    /// <returns>対象がいればtrue</returns>
    public virtual bool CalcTarget()
    {
        // Maps the master target code to a player or enemy search; true means at least one target
        // was found and the skill can proceed, false means the caller should not run it.
        bool isEnable = false;
        switch ((eTargetType)mstSkill.target_cd)
        {
            // Self and single-ally codes both go through CalcPlayerTarget(false), which picks the
            // player aimed at by the local user rather than distinguishing self from ally.
            case eTargetType.TargetSelf:
                isEnable = CalcPlayerTarget(false);
                break;
            case eTargetType.TargetOwnPos:
                isEnable = CalcPlayerTarget(false);
                break;
            case eTargetType.TargetOwnPosAll:
                isEnable = CalcPlayerTarget(true);
                break;
            case eTargetType.TargetEnemyPos:
                isEnable = CalcEnemyTarget(false);
                break;
            case eTargetType.TargetEnemyPosAll:
                isEnable = CalcEnemyTarget(true);
                break;
            default:
                break;
        }
        return isEnable;
    }

    /// <summary>
    /// 対象者計算（敵用）
    /// </summary>
    /// <param name="allTarget"></param>
    /// <returns></returns>
    protected virtual bool CalcEnemyTarget(bool allTarget)
	{
        //一人攻撃だけだが、前衛から攻撃対象を選択するので念のため攻撃範囲を計算させておく。
        Configuration.eAttackRange range = Configuration.eAttackRange.Long;
        // Range is always Long here, so range rules in CalcDamageTarget do not narrow the choice;
        // allTarget switches between a single target and all targets.
        targetEnemys = SingletonMonoBehaviour<BattleEnemyManager>.Instance.CalcDamageTarget(allTarget,range);

        //フィールドに敵がいない時は処理を進めない
        if(targetEnemys.Count == 0)
        {
            return false;
        }

        return true;
	}

    /// <summary>
    /// 対象者計算（プレイヤー用）
    /// </summary>
    /// <param name="allTarget"></param>
    /// <returns></returns>
    protected virtual bool CalcPlayerTarget(bool allTarget)
    {
        BattlePlayerManager playerManager = SingletonMonoBehaviour<BattlePlayerManager>.Instance;

        //初期化
        targetPlayers = new List<BattleBasePlayer>();

        //自分に使用
        if (allTarget == false)
        {
            // Single target: GetAimPlayer is queried with the local player's user_id, and a null
            // result leaves the list empty so the method returns false.
            BattleBasePlayer player = playerManager.GetAimPlayer(playerManager.myPlayer.user_id);
            if (player != null)
            { 
                targetPlayers.Add(player); 
            }
        }
        //味方全員に使用
        else
        {
            // All allies: the manager's list replaces the empty one built above.
            targetPlayers = playerManager.GetMultiTargets();
        }

        //対象がいない時は処理を進めない
        if (targetPlayers.Count == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 対象リスト取得
    /// </summary>
    /// <returns></returns>
    public List<BattleChara> GetTargetList()
    {
        // Returns an empty list when neither side has targets; the enemy list is copied first, but
        // when both lists have entries the player list replaces it, so players are what is
        // returned.
        List<BattleChara> ret = new List<BattleChara>();

        //敵のリストを取得
		if(targetEnemys != null && targetEnemys.Count != 0)
		{
        	ret = targetEnemys.ConvertAll<BattleChara>(x => x);
        }

        //プレイヤーのリストを取得
        if(targetPlayers != null && targetPlayers.Count != 0)
        {
            ret = targetPlayers.ConvertAll<BattleChara>(x => x);
        }

        return ret;
	}

    /// <summary>
    /// スキル攻撃に必要なリソースを読み込む
    /// </summary>
    /// <param name="endCallback"></param>
    /// <returns></returns>
    virtual public IEnumerator SkillInitLoad(Action endCallback)
    {
        // Flags set by the load callbacks; the wait below polls them once per frame.
        bool loadCutIn = false;
        bool loadEffect = false;

        // An early EndSkill before loading starts skips all loading and never calls endCallback.
        if (endSkillFlag == true)
        {
            yield break;
        }

        //カットイン
        SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateSkillCutIn(
            (obj) =>
            {
                cutInObj = obj;
                loadCutIn = true;
            }
            );

        //キャラカード
        StartCoroutine(
            ResourcesLoad.LoadCardTexture(
            GuardiansUtil.GetTexCardName(mstCard),
            (key,tex) =>
            {
                resKeys.Add(key);
                msCutinTex = tex;
                loadCutIn = true;
            }
            )
        );

        //エフェクト
        string effectName = "efw_" + mstCard.weapon_cd.ToString("00") + "00000" + mstSkill.element_cd.ToString("00") + "_skill" + mstSkill.skill_motion.ToString();

        // Sound number chosen by element code 1 to 5; any other element leaves it at 0, and
        // SkillHitEnemy plays no sound when it is 0. The effect name above joins the weapon code
        // and element code as two-digit fields, e.g. weapon 3, element 2, motion 1 gives
        // efw_030000002_skill1.
        effectSoundNo = 0;
        switch (mstSkill.element_cd)
        {
            case 1:	    //火
                effectSoundNo = 3006;
                break;
            case 2:		//水
                effectSoundNo = 3007;
                break;
            case 3:	    //風
                effectSoundNo = 3008;
                break;
            case 4:		//雷
                effectSoundNo = 3009;
                break;
            case 5:		//光
                effectSoundNo = 3010;
                break;
            default:
                break;
        }

        // The key is recorded even when no object comes back, and loadEffect is set either way, so
        // a missing effect does not stall the wait; attackEffect then stays null.
        StartCoroutine(
            ResourcesLoad.LoadPlayerEffect(
            effectName, 
            (key,obj) =>
            {
                resKeys.Add(key);
                // this != null uses Unity's destroyed-object check, so an effect arriving after
                // the component was destroyed is not instantiated against it.
                if (obj != null && this != null)
                {
                    GameObject newObj = (GameObject)GameObject.Instantiate(obj);
                    Transform trans = newObj.transform;
                    // The effect is parented under the model root and placed at this component's
                    // local position, keeping the prefab's own scale.
                    trans.parent = battleModelControl.transform;
                    trans.localPosition = gameObject.transform.localPosition;
                    trans.localScale = obj.transform.localScale;

                    attackEffect = newObj.GetComponent<BattleAttackEffect>();
                    // SkillHit becomes the effect's hit callback, which is how hit resolution in
                    // this class is reached from the effect.
                    attackEffect.InitializeBase(SkillHit, parentPlayer.GetCreateEffectTargetList, true);
                }

                loadEffect = true;
            }));

        //ロード待ち
        while (loadCutIn == false || loadEffect == false)
        {
            yield return null;
        }

        // Checked again after loading, because EndSkill may have run during the wait; in that case
        // endCallback is not called.
        if (endSkillFlag == true)
        {
            yield break;
        }

        if (endCallback != null)
        {
            endCallback();
        }
    }

    /// <summary>
    /// スキル実行
    /// </summary>
    /// <returns></returns>
    public virtual IEnumerator ActSkill()
    {
        // Stage order: the cut-in coroutine is started without waiting, while FirstMove, Act and
        // End each run to completion in turn, with an endSkillFlag check between stages.
        if (endSkillFlag == true)
        {
            yield break;
        }

        // Only the caster's own client dims the background and shows camera and cut-in; EndSkill
        // releases the dimming under the same isMine test.
        if (isMine == true)
        {
            SingletonMonoBehaviour<BattleManager>.Instance.DimBackGround();

            //カメラ
            CameraCutIn(new BattleSkillBase.SkillCamera(battleModelControl), true);

            //カットイン開始
            StartCoroutine("CutInStart");
        }

        //初動演出開始
        yield return StartCoroutine("FirstMove");

        // If EndSkill ran during a stage, later stages are skipped and EndSkill is not called
        // again here.
        if (endSkillFlag == true)
        {
            yield break;
        }

        //スキルエフェクト開始
        yield return StartCoroutine("Act");

        // On normal completion EndSkill destroys this component and calls endSkillcallback.
        if (endSkillFlag == true)
        {
            yield break;
        }

        //終了処理開始前
        yield return StartCoroutine("End");

        //終了
        EndSkill();
    }

    /// <summary>
    /// カットイン開始
    /// </summary>
    /// <returns></returns>
    protected virtual IEnumerator CutInStart()
    {
        // Default stage bodies only wait one frame, so a subclass that overrides none of them
        // finishes in a few frames.
        yield return null;
    }


    /// <summary>
    /// 初動演出
    /// </summary>
    /// <returns></returns>
    protected virtual IEnumerator FirstMove()
    {
        yield return null;
    }

    /// <summary>
    /// 必殺
    /// </summary>
    /// <returns></returns>
    protected virtual IEnumerator Act()
    {
        yield return null;
    }

    /// <summary>
    /// 終了
    /// </summary>
    /// <returns></returns>
    protected virtual IEnumerator End()
    {
        yield return null;
    }

    /// <summary>
    /// アニメーション再生
    /// </summary>
    /// <returns></returns>
    protected string PlaySkillAnimation(Action animEndCallback = null)
    {
        // The skill motion and weapon animation are started and then set to speed 0, freezing them
        // at their first frame until ChangeAnimSpeed_Nomal sets a real speed.
        parentPlayer.motionCtr.PlayMotion(animEndCallback, "Skill", mstCard.weapon_cd, (int)mstSkill.skill_motion);
		parentPlayer.motionCtr.ChangeAnimSpeed(0.0f, "Skill", mstCard.weapon_cd, (int)mstSkill.skill_motion);

		//武器
        battleModelControl.PlayWeaponAnim(parentPlayer.sexCd, Configuration.eActionCd.skill, mstCard.weapon_cd, (int)mstSkill.skill_motion, 1.0f, WrapMode.Once);
        battleModelControl.ChangeWeaponAnimSpeed(0.0f, parentPlayer.sexCd, Configuration.eActionCd.skill, mstCard.weapon_cd, (int)mstSkill.skill_motion, WrapMode.Once);

        // Always returns an empty string; callers get no animation name from it.
        return string.Empty;
    }

    /// <summary>
    /// カットイン
    /// </summary>
    /// <returns></returns>
    protected IEnumerator CutIn()
    {
        //カットインの画面表示、再生時間がここで終端
        GameObject cutIn = (GameObject)GameObject.Instantiate(cutInObj);
        // The new instance is found by child names textureMain, skillname and coopWhite; FindChild
        // returns null for a missing child, and the GetComponent call on it would then throw.
        GameObject uiCamera = GameObject.FindGameObjectWithTag("UICamera");
        UITexture tex = cutIn.transform.FindChild("textureMain").GetComponent<UITexture>();
        UILabel label = cutIn.transform.FindChild("skillname").GetComponent<UILabel>();
        cutInWhite = cutIn.transform.FindChild("coopWhite").GetComponent<UITexture>();

        if (msCutinTex != null && tex != null)
        { 
            tex.mainTexture = msCutinTex;
            // The vertical UV offset follows the card's cutin_position as a fraction of
            // SKILL_TEXTURE_UVMAX: a position of half the max puts uvRect.y at 1 -
            // SKILL_TEXTURE_UVDIFF - 0.5, shifting which part of the card art shows.
            float max = Configuration.SKILL_TEXTURE_UVMAX;
            float now = useCard.data_card.mst.cutin_position;
            float uv = now / max;
            Rect work = tex.uvRect;
            work.y = 1.0f - Configuration.SKILL_TEXTURE_UVDIFF - uv;
            tex.uvRect = work;
        }

        if (label != null)
        {
            label.text = mstSkill.skill_name;
        }

        // The rotation is saved and restored because attaching to the UI camera can change it; the
        // local y is then fixed at -64.
        Quaternion rot = cutIn.transform.rotation;
        Util.Attach(uiCamera, cutIn);
        cutIn.transform.rotation = rot;

        Vector3 adjust = cutIn.transform.localPosition;
        adjust.y = -64.0f;
        cutIn.transform.localPosition = adjust;

        yield return null;     //1フレーム待たないとUIRootのスケールが反映されない

        //カットイン開始
        isCoopEnable = true;
        // The co-op window opens only after the one-frame wait, and cutInAnim is assigned here, so
        // IsCoopEnable returns false until this point.
        cutInAnim = cutIn.GetComponent<Animator>();

        // Waits until layer 0's current state reaches a normalized time of 1, so the coroutine
        // lasts one play of the cut-in animation at whatever speed ChangeAnimSpeed_Nomal set.
        AnimatorStateInfo animInfo = cutInAnim.GetCurrentAnimatorStateInfo(0);
        while (animInfo.normalizedTime < 1.0f)
        {
            yield return null;
            animInfo = cutInAnim.GetCurrentAnimatorStateInfo(0);
        }
    }

    /// <summary>
    /// カメラ演出開始
    /// </summary>
    /// <param name="cam"></param>
    /// <param name="force"></param>
    protected void CameraCutIn(BattleCamera.CutInCameraBase cam, bool force = false)
    {
        // The camera cut-in is used only by the caster and only when coopCount is zero or less;
        // with co-op active the existing camera is left alone.
        if(isMine && (coopCount <= 0.0f))
        {
            SingletonMonoBehaviour<BattleCamera>.Instance.cutin(cam, true);
        }
    }

    /// <summary>
    /// アニメーション速度をコンボカウントに合わせて更新
    /// </summary>
    /// <param name="animName"></param>
    protected void ChangeAnimSpeed_Nomal(string animName)
    {
        // Speed ratio grows by 0.5 per co-op count and is capped at 3: coopCount 0 gives 1.0, 2
        // gives 2.0, 4 or more gives 3.0.
        float ratio = Mathf.Min( 1.0f + (coopCount * 0.5f), 3.0f);

        if (attackEffect != null)
        {
            // Starts the effect as well as setting its speed, so this is the call that releases
            // the freeze from PlaySkillAnimation and begins the visible attack.
            attackEffect.PlayEffect();
            attackEffect.SetSpeed(ratio);
        }

        //武器
        parentPlayer.motionCtr.ChangeAnimSpeed(ratio, "Skill", mstCard.weapon_cd, (int)mstSkill.skill_motion);
        battleModelControl.ChangeWeaponAnimSpeed(ratio, parentPlayer.sexCd, Configuration.eActionCd.skill, mstCard.weapon_cd, (int)mstSkill.skill_motion, WrapMode.Once);

        //カットイン
        if (null != cutInAnim)
        {
            // The cut-in plays at the same ratio, which also shortens the co-op fade in
            // CoopCoroutine because that fade is scaled by cutInAnim.speed.
            cutInAnim.speed = ratio;
        }
    }

    /// <summary>
    /// アニメーション終了
    /// </summary>
    public virtual void EndSkill()
    { 
        // The flag is raised first so any running SkillInitLoad or ActSkill stops at its next
        // check.
        endSkillFlag = true;
        if (isMine)
        {
            SingletonMonoBehaviour<BattleManager>.Instance.ReleaseDimBackGround();
        }

		// Unity defers Destroy to the end of the frame, so the callback below still runs on a live
		// component and OnDestroy unloads resources afterwards.
		Destroy(this);

        if (endSkillcallback != null){
            endSkillcallback();
        }
    }

    //自身のアニメーションが再生されているかのチェック
    protected bool CheckIsPlayingAnim(string animName)
    {
        // Thin pass-through to the model control for derived skills that wait on an animation.
        return battleModelControl.CheckIsPlayingAnim(animName);
    }

	//ヒット回数取得
	public int GetHitCount()
	{
		return hitCount;
	}

	//パワー設定
	public void SetPower(float power)
    {
        // Casting to uint drops the fraction, e.g. 1234.9 becomes 1234.
        atk = (uint)power;
	}

    /// <summary>
    /// スキルヒット
    /// </summary>
    protected virtual void SkillHit()
    {
        // Only the caster's client resolves hits; teammates see the results through the Photon
        // messages sent below.
        if (!isMine)
        {
            return;
        }

        // Counted before dispatch so SkillHitEnemy sees the current hit number when deciding on
        // break points.
        hitNow++;

        //自分はプレイヤーか
        bool isPlayer = (targetPlayers != null);

        //アビリティスキルブーストを確認
        float abilityAppendTime = (parentPlayer as BattlePlayer).playerAbility.AppendSkillDuration(useCard.data_card.mst.action_cd);

        // One-element arrays shared by every target in this hit: the attribute holds the skill's
        // element, the weapon code a single default byte.
        byte[] targetAttr = new byte[1];
        targetAttr[0] = mstSkill.element_cd;

        byte[] targetWeaponCd = new byte[1];

		// Dispatch is on the raw master type; a code not listed here does nothing. Targeting side
		// is fixed per type, except the energy up and down types, which follow isPlayer, true when
		// CalcPlayerTarget has run.
		switch((eSkillType)mstSkill.skill_type_cd)
		{
            //回復 即時(固定)
            case eSkillType.HealFixedValue:
            // Both heal types go to SkillHitHealPlayer, which chooses between a fixed amount and a
            // share of max HP.
            case eSkillType.HealPercent:
                SkillHitHealPlayer((eSkillType)mstSkill.skill_type_cd);
                break;
            //回復 状態異常
            case eSkillType.RecoveryBadStatus:
                // Always clears states on the player side, using targetPlayers.
                SkillHitStateHeal(true);
                break;
            //属性補正ダメージ 受けるダメージ軽減
            case eSkillType.DamagePercentCutElement:
                // Buff and debuff types map one-to-one onto a change-in-state kind, timed by
                // mstSkill.timer plus any ability extension, with useCard.skill_param as the size;
                // ups target players, downs target enemies.
                SkillHitChangeInStateTarget(true
                                            , BattleChangeInState.eChangeInState.DamageCut
                                            , BattleChangeInState.eLimitJudge.ActionSeconds
                                            , mstSkill.timer
                                            , abilityAppendTime
                                            , targetAttr
                                            , targetWeaponCd
                                            , useCard.skill_param);
                break;
            //能力アップ 攻撃力を上げる 固定値
            case eSkillType.AtkUpFixedValue:
                SkillHitChangeInStateTarget(true
                                            , BattleChangeInState.eChangeInState.AtkUPAdd
                                            , BattleChangeInState.eLimitJudge.ActionSeconds
                                            , mstSkill.timer
                                            , abilityAppendTime
                                            , targetAttr
                                            , targetWeaponCd
                                            , useCard.skill_param);
                break;
            //能力アップ 攻撃力を上げる 割合
            case eSkillType.AtkUpPercent:
                SkillHitChangeInStateTarget(true
                                            , BattleChangeInState.eChangeInState.AtkUPMultiplication
                                            , BattleChangeInState.eLimitJudge.ActionSeconds
                                            , mstSkill.timer
                                            , abilityAppendTime
                                            , targetAttr
                                            , targetWeaponCd
                                            , useCard.skill_param);
                break;
            //防御力UP 固定値
            case eSkillType.DefUpFixedValue:
                SkillHitChangeInStateTarget(true
                                            , BattleChangeInState.eChangeInState.DefUPAdd
                                            , BattleChangeInState.eLimitJudge.ActionSeconds
                                            , mstSkill.timer
                                            , abilityAppendTime
                                            , targetAttr
                                            , targetWeaponCd
                                            , useCard.skill_param);
                break;
            //防御力UP 割合
            case eSkillType.DefUpPercent:
                SkillHitChangeInStateTarget(true
                                            , BattleChangeInState.eChangeInState.DefUPMultiplication
                                            , BattleChangeInState.eLimitJudge.ActionSeconds
                                            , mstSkill.timer
                                            , abilityAppendTime
                                            , targetAttr
                                            , targetWeaponCd
                                            , useCard.skill_param);
                break;
            //行動力UP 固定値
            case eSkillType.EnergyUpFixedValue:
                {
                    //味方が対象なら味方に、敵が対象なら敵に付与
                    if (isPlayer)
                    {
                        // Here isPlayer is true, so the player branch of
                        // SkillHitChangeInStateTarget is used; the else branch sends the state to
                        // the enemy list.
                        SkillHitChangeInStateTarget(isPlayer
                                                , BattleChangeInState.eChangeInState.SpdUPAdd
                                                , BattleChangeInState.eLimitJudge.ActionSeconds
                                                , mstSkill.timer
                                                , abilityAppendTime
                                                , targetAttr
                                                , targetWeaponCd
                                                , useCard.skill_param);
                    }
                    else
                    {
                        SkillHitChangeInStateTarget(false
                                                , BattleChangeInState.eChangeInState.SpdUPAdd
                                                , BattleChangeInState.eLimitJudge.ActionSeconds
                                                , mstSkill.timer
                                                , abilityAppendTime
                                                , targetAttr
                                                , targetWeaponCd
                                                , useCard.skill_param);
                    }
                }
                break;
            //行動力UP 割合
            case eSkillType.EnergyUpPercent:
                {
                    //味方が対象なら味方に、敵が対象なら敵に付与
                    if (isPlayer)
                    {
                        SkillHitChangeInStateTarget(isPlayer
                                                , BattleChangeInState.eChangeInState.SpdUPMultiplication
                                                , BattleChangeInState.eLimitJudge.ActionSeconds
                                                , mstSkill.timer
                                                , abilityAppendTime
                                                , targetAttr
                                                , targetWeaponCd
                                                , useCard.skill_param);
                    }
                    else
                    {
                        SkillHitChangeInStateTarget(false
                                                , BattleChangeInState.eChangeInState.SpdUPMultiplication
                                                , BattleChangeInState.eLimitJudge.ActionSeconds
                                                , mstSkill.timer
                                                , abilityAppendTime
                                                , targetAttr
                                                , targetWeaponCd
                                                , useCard.skill_param);
                    }
                }
                break;
            //自動回復 固定値
            case eSkillType.RegenerationFixedValue:
                SkillHitChangeInStateTarget(true
                                            , BattleChangeInState.eChangeInState.AutoHealFix
                                            , BattleChangeInState.eLimitJudge.ActionSeconds
                                            , mstSkill.timer
                                            , abilityAppendTime
                                            , targetAttr
                                            , targetWeaponCd
                                            , useCard.skill_param);
                break;
            //自動回復 割合
            case eSkillType.RegenerationPercent:
                SkillHitChangeInStateTarget(true
                                            , BattleChangeInState.eChangeInState.AutoHealParsent
                                            , BattleChangeInState.eLimitJudge.ActionSeconds
                                            , mstSkill.timer
                                            , abilityAppendTime
                                            , targetAttr
                                            , targetWeaponCd
                                            , useCard.skill_param);
                break;
            //能力ダウン　攻撃力を下げる 固定値
            //攻撃系以外はskill_param現在、100を超えない
            case eSkillType.AtkDownFixedValue:
                SkillHitChangeInStateTarget(false
                                            , BattleChangeInState.eChangeInState.AtkDownAdd
                                            , BattleChangeInState.eLimitJudge.ActionSeconds
                                            , mstSkill.timer
                                            , abilityAppendTime
                                            , targetAttr
                                            , targetWeaponCd
                                            , useCard.skill_param);
                break;
            //能力ダウン　攻撃力を下げる 割合
            case eSkillType.AtkDownPercent:
                SkillHitChangeInStateTarget(false
                                            , BattleChangeInState.eChangeInState.AtkDownMultiplication
                                            , BattleChangeInState.eLimitJudge.ActionSeconds
                                            , mstSkill.timer
                                            , abilityAppendTime
                                            , targetAttr
                                            , targetWeaponCd
                                            , useCard.skill_param);
                break;
            //能力ダウン 防御力を下げる 固定値
            case eSkillType.DefDownFixedValue:
                SkillHitChangeInStateTarget(false
                                            , BattleChangeInState.eChangeInState.DefDownAdd
                                            , BattleChangeInState.eLimitJudge.ActionSeconds
                                            , mstSkill.timer
                                            , abilityAppendTime
                                            , targetAttr
                                            , targetWeaponCd
                                            , useCard.skill_param);
                break;
            //能力ダウン 防御力を下げる 割合
            case eSkillType.DefDownPercent:
                SkillHitChangeInStateTarget(false
                                            , BattleChangeInState.eChangeInState.DefDownMultiplication
                                            , BattleChangeInState.eLimitJudge.ActionSeconds
                                            , mstSkill.timer
                                            , abilityAppendTime
                                            , targetAttr
                                            , targetWeaponCd
                                            , useCard.skill_param);
                break;
            //能力ダウン　行動力を下げる 固定値
            case eSkillType.EnergyDownFixedValue:
                {
                    //味方が対象なら味方に、敵が対象なら敵に付与
                    if (isPlayer)
                    {
                        SkillHitChangeInStateTarget(isPlayer
                                                , BattleChangeInState.eChangeInState.SpdDownAdd
                                                , BattleChangeInState.eLimitJudge.ActionSeconds
                                                , mstSkill.timer
                                                , abilityAppendTime
                                                , targetAttr
                                                , targetWeaponCd
                                                , useCard.skill_param);
                    }
                    else
                    {
                        SkillHitChangeInStateTarget(false
                                                , BattleChangeInState.eChangeInState.SpdDownAdd
                                                , BattleChangeInState.eLimitJudge.ActionSeconds
                                                , mstSkill.timer
                                                , abilityAppendTime
                                                , targetAttr
                                                , targetWeaponCd
                                                , useCard.skill_param);
                    }
                }
                break;
            //能力ダウン　行動力 割合
            case eSkillType.EnergyDownPercent:
                {
                    //味方が対象なら味方に、敵が対象なら敵に付与
                    if (isPlayer)
                    {
                        SkillHitChangeInStateTarget(isPlayer
                                                , BattleChangeInState.eChangeInState.SpdDownMultiplication
                                                , BattleChangeInState.eLimitJudge.ActionSeconds
                                                , mstSkill.timer
                                                , abilityAppendTime
                                                , targetAttr
                                                , targetWeaponCd
                                                , useCard.skill_param);
                    }
                    else
                    {
                        SkillHitChangeInStateTarget(false
                                                , BattleChangeInState.eChangeInState.SpdDownMultiplication
                                                , BattleChangeInState.eLimitJudge.ActionSeconds
                                                , mstSkill.timer
                                                , abilityAppendTime
                                                , targetAttr
                                                , targetWeaponCd
                                                , useCard.skill_param);
                    }
                }
                break;
            //攻撃
            case eSkillType.DamageFixedValue:
            case eSkillType.DamageFixedValueAtkPlus:
            case eSkillType.DamageAtkParcent:
                SkillHitEnemy((eSkillType)mstSkill.skill_type_cd);
                break;
            //状態異常＋攻撃
            case eSkillType.DamageValueAndBadStatys:
                // Combined types reuse the plain damage formula and then roll the card's status on
                // the targets.
                SkillHitDamageAndBadStatus(isPlayer, eSkillType.DamageFixedValue, abilityAppendTime);
                break;
            //状態異常＋攻撃（固定値＋攻撃力依存）
            case eSkillType.DamageValueAtkAndBadStatus:
                SkillHitDamageAndBadStatus(isPlayer, eSkillType.DamageFixedValueAtkPlus, abilityAppendTime);
                break;
            //状態異常＋攻撃（攻撃力依存割合）
            case eSkillType.DamageParcentAndBadStatus:
                SkillHitDamageAndBadStatus(isPlayer, eSkillType.DamageAtkParcent, abilityAppendTime);
                break;
            //状態異常付与(確率)
            case eSkillType.BadStatusEstablishment:
                // Uses the card's status code and rate, not the skill's; code 0 makes
                // SkillHitProbabilityState return at once.
                SkillHitProbabilityState(isPlayer, useCard.change_in_status_cd, useCard.change_in_status_rate, mstSkill.timer, abilityAppendTime);
                break;
            //挑発
            case eSkillType.HateGetFixedValue:
                // Provocation applies to the enemy list only, making the local player the forced
                // target.
                SkillHitHateGet(targetAttr, targetWeaponCd);
                break;

            default:
                break;
		}
	}

    /// <summary>
    /// ヒット当たり判定(攻撃)
    /// </summary>
    protected void SkillHitEnemy(eSkillType type = eSkillType.DamageFixedValue)
    {
        // Non-local casters have no BattlePlayer, so nothing is resolved for them.
        var player = parentPlayer as BattlePlayer;
        if (null == player)
        {
            return;
        }

        //アビリティスキルブーストを確認
        float abilityAppendTime = (parentPlayer as BattlePlayer).playerAbility.AppendSkillDuration(useCard.data_card.mst.action_cd);

        List<BattleEnemy> hitTargetEnemys = new List<BattleEnemy>();
        List<BattleEnemy> missTargetEnemys = new List<BattleEnemy>();
        // MissCheck is rolled once per enemy, so with several targets some can be hit and others
        // missed in the same hit.
        foreach (BattleEnemy e in targetEnemys)
        {
            bool isMiss = player.MissCheck();
            if (isMiss == false) { hitTargetEnemys.Add(e); }
            else { missTargetEnemys.Add(e); }
        }

        float power = 0.0f;

        //ラッシュ係数
        int coefIndex = SingletonMonoBehaviour<BattlePlayerManager>.Instance.rushSystem.GetRushCoefficient();

        switch (type)
        {
            //固定値
            case eSkillType.DamageFixedValue:            
                // Fixed damage uses skill_param alone; atk and the leader skill do not affect it.
                power = useCard.skill_param;
                break;
            //攻撃力プラス攻撃
            case eSkillType.DamageFixedValueAtkPlus:
                // Attack-plus damage adds skill_param to the leader-adjusted attack and then
                // applies the skill power calculation for the current rush coefficient.
                power = useCard.skill_param + player.leaderSkill.CalcAddAtk(player, (float)atk, coefIndex, useCard.attr);
                power = player.CalcAtkPowerSkill(power, coefIndex);
                break;
            //攻撃力依存割合
            case eSkillType.DamageAtkParcent:
                // Percent damage multiplies skill_param_percent by the leader-adjusted attack
                // before the same power step.
                power = useCard.skill_param_percent * player.leaderSkill.CalcAddAtk(player, (float)atk, coefIndex, useCard.attr);
                power = player.CalcAtkPowerSkill(power, coefIndex);
                break;
            default:
                break;
        }

        // The combo coefficient for the rush index and then the co-op factor scale power for every
        // type, e.g. power 500, combo 1.2, coopCount 2 gives 500 × 1.2 × 1.2 = 720.
        float comboCoef = player.GetComboCoefficient(coefIndex);

        power *= comboCoef;

		power = CoopCoef(power);

        //SE（スキル攻撃ダミー）
        if (hitTargetEnemys.Count != 0 && effectSoundNo != 0)
        {
            // The element sound plays once per hit, and only if at least one enemy was hit.
            SoundManager.PlaySE(effectSoundNo, false);
        }

        foreach (BattleEnemy e in hitTargetEnemys)
        {
            // Per-enemy damage from power and element, then raised by the ability's skill damage
            // bonus as a fraction: 1000 with 0.2 becomes 1200, truncated to a whole number.
            long damage = e.CalcDamage(power, mstSkill.element_cd, true);
            damage += (long)(damage * (parentPlayer as BattlePlayer).playerAbility.AppendSkillDamageUp(useCard.data_card.mst.action_cd));

            // Keeps the quest's highest single damage for results; the stored value is cast to
            // uint.
            if(damage > SingletonMonoBehaviour<BattleManager>.Instance.quest_result.max_damage)
            {
                SingletonMonoBehaviour<BattleManager>.Instance.quest_result.max_damage = (uint)damage;
            }

            e.EnemyDamageHit(parentPlayer, damage, 100, mstSkill.element_cd, 0);

            //状態異常を付与(確率)
            if (mstSkill.change_in_status_cd != (int)BattleChangeInState.eChangeInState.None && ((e.IsDead() == false))
                && SingletonMonoBehaviour<BattleManager>.Instance.CheckInForceBadStatus((int)mstSkill.change_in_status_rate, 
                                    e.BatStatusInForceRate((BattleChangeInState.eChangeInState)mstSkill.change_in_status_cd)))
            {
                // The skill's own status is rolled for each living hit enemy when its code is not
                // None, using the skill rate and the enemy's resistance value.
                e.AddChangeInState((BattleChangeInState.eChangeInState)mstSkill.change_in_status_cd, BattleChangeInState.eMakerState.Skill, 0f, mstSkill.timer, abilityAppendTime);
            }

            // Break points are added locally and sent over Photon so other clients apply the same
            // amount.
            if (hitNow >= hitCount)
            {
                e.AddBreakPoint(mstSkill.breakpoint, 0.0f);
                BattleManager.photon.SendEnemyAddBreakPoint(e.unique_id, mstSkill.breakpoint, 0.0f);
            }
        }

        //空振り（仰け反りなし）
        foreach(BattleEnemy e in missTargetEnemys)
        {
            // Missed enemies get a -1 damage hit, which the existing comment marks as a no-flinch
            // miss.
            e.DamageHit(-1, 0x00, 0x00);
        }
    }

    /// <summary>
    /// ヒット当たり判定(回復)
    /// </summary>
    protected void SkillHitHealPlayer(eSkillType type = eSkillType.HealFixedValue)
    {
        // Casts without a null check; SkillHit reaches this only when isMine, which only the
        // BattlePlayer overload of Initalize sets.
        var player = parentPlayer as BattlePlayer;

        //ラッシュ係数
        int coefIndex = SingletonMonoBehaviour<BattlePlayerManager>.Instance.rushSystem.GetRushCoefficient();
        float comboCoef = player.GetComboCoefficient(coefIndex);

        switch (type)
        {
            //固定値
            case eSkillType.HealFixedValue:
                // The fixed heal is computed once from skill_param and the combo coefficient, then
                // scaled by co-op, and every target receives the same amount.
                float heal = parentPlayer.CalcHeal((uint)useCard.skill_param, comboCoef);

                heal = CoopCoef(heal);

                foreach (BattleBasePlayer p in targetPlayers)
                {
                    // The local player is healed directly; a teammate's heal is sent to its own
                    // client, which applies it.
                    if (p is BattlePlayer)
                    {
                        //回復はキャップ補正しない（弱攻撃、攻撃モーションごとに回復したくない）
                        p.RecoveryHP((long)heal);
                    }
                    else if (p is BattleTeamPlayer)
                    {
                        BattleManager.photon.SendPlayerCalcRecovery(((p as BattleTeamPlayer).photon), (long)heal);
                    }

                }
                break;
            //割合
            case eSkillType.HealPercent:
                foreach (BattleBasePlayer p in targetPlayers)
                {
                    // The percentage heal is computed per target from that target's max HP, so
                    // targets with more HP recover more.
                    float percentHeal = p.CalcHeal2(p.maxHP, useCard.skill_param_percent, comboCoef);
                    percentHeal = CoopCoef(percentHeal);

                    if (p is BattlePlayer)
                    {
                        p.RecoveryHP((long)percentHeal);
                    }
                    else if (p is BattleTeamPlayer)
                    {
                        BattleManager.photon.SendPlayerCalcRecovery(((p as BattleTeamPlayer).photon), (long)percentHeal);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// 能力補正率増加(パラメータ％)
    /// </summary>
    protected void SkillHitChangeInStateTarget(bool isPlayer, BattleChangeInState.eChangeInState stateType, BattleChangeInState.eLimitJudge judgeType, float JudgeMaxSeconds, float abilityAppendTime, byte[] targetAttr, byte[] targetWeaponCd, float param)
    {
        // Overload taking seconds as the limit; the other overload takes a count and truncates
        // param. Every player target gets the state locally, and teammates are also sent it so
        // their clients apply it too.
        if (isPlayer == true)
        {
            //自分、味方全体　→　闇以外（属性攻撃）　→　％アップ（速度、攻撃、防御力）
            foreach (BattleBasePlayer p in targetPlayers)
            {
                //注意！！参照渡してると思われ、引数の結果が変わります
				p.AddChangeInState(stateType, judgeType, BattleChangeInState.eMakerState.Skill, JudgeMaxSeconds, abilityAppendTime, param, targetAttr, targetWeaponCd);
                if (p is BattleTeamPlayer)
                {
                    BattleTeamPlayer t = p as BattleTeamPlayer;
                    BattleManager.photon.SendPlayerCalcChangeInState(t.photon, stateType, judgeType, BattleChangeInState.eMakerState.Skill, JudgeMaxSeconds, abilityAppendTime, param, targetAttr, targetWeaponCd);
                }
            }
        }
        else
        {
            //敵単体　→　闇以外（属性攻撃）　→　％アップ（スピード）
            foreach (BattleEnemy e in targetEnemys)
            {
                //注意！！参照渡してると思われ、引数の結果が変わります
                e.AddChangeInState(stateType, judgeType, BattleChangeInState.eMakerState.Skill, JudgeMaxSeconds, abilityAppendTime, param, targetAttr, targetWeaponCd);
            }
        }
    }

    /// <summary>
    /// 能力補正率増加(固定値)
    /// </summary>
    protected void SkillHitChangeInStateTarget(bool isPlayer, BattleChangeInState.eChangeInState stateType, BattleChangeInState.eLimitJudge judgeType, int JudgeMaxCount, float abilityAppendTime, byte[] targetAttr, byte[] targetWeaponCd, float param)
    {
        // The count overload drops param's fraction before use, e.g. 12.7 becomes 12, and sends
        // that whole value to teammates.
        long intParam = (long)param;

        if (isPlayer == true)
        {
            //自分、味方全体　→　闇以外（属性攻撃）　→　％アップ（速度、攻撃、防御力）
            foreach (BattleBasePlayer p in targetPlayers)
            {
                //注意！！参照渡してると思われ、引数の結果が変わります
                p.AddChangeInState(stateType, judgeType, BattleChangeInState.eMakerState.Skill, JudgeMaxCount, abilityAppendTime, (float)intParam, targetAttr, targetWeaponCd);
                if (p is BattleTeamPlayer)
                {
                    BattleTeamPlayer t = p as BattleTeamPlayer;
                    BattleManager.photon.SendPlayerCalcChangeInState(t.photon, stateType, judgeType, BattleChangeInState.eMakerState.Skill, JudgeMaxCount, abilityAppendTime, intParam, targetAttr, targetWeaponCd);
                }
            }
        }
        else
        {
            //敵単体　→　闇以外（属性攻撃）　→　％アップ（スピード）
            foreach (BattleEnemy e in targetEnemys)
            {
                //注意！！参照渡してると思われ、引数の結果が変わります
                e.AddChangeInState(stateType, judgeType, BattleChangeInState.eMakerState.Skill, JudgeMaxCount, abilityAppendTime, (float)intParam, targetAttr, targetWeaponCd);
            }
        }
    }

    /// <summary>
    /// 状態異常クリア
    /// </summary>
    protected void SkillHitStateHeal(bool isPlayer)
    {
        // For players the state is cleared locally on each target, and teammates are also cleared
        // remotely by user_id.
        if (isPlayer == true)
        {
            foreach (BattleBasePlayer p in targetPlayers)
            {
                p.CleanState();
                if (p is BattleTeamPlayer)
                {
                    BattleManager.photon.SendPlayerCleanState(p.user_id);
                }
            }
        }
        else
        {
            foreach (BattleEnemy e in targetEnemys)
            {
                e.CleanState();
            }
        }
    }

    /// <summary>
    /// 攻撃＋状態異常確率
    /// </summary>
    /// <param name="isPlayer"></param>
    /// <param name="type"></param>
    /// <param name="abilityAppendTime"></param>
    protected void SkillHitDamageAndBadStatus(bool isPlayer, eSkillType type, float abilityAppendTime)
    {
        // Damage is resolved first, so the status roll for players is made after the hit has been
        // applied.
        SkillHitEnemy(type);
        SkillHitProbabilityState(isPlayer, useCard.change_in_status_cd, useCard.change_in_status_rate, mstSkill.timer, abilityAppendTime);
    }

    /// <summary>
    /// 敵の攻撃対象を固定化
    /// </summary>
    /// <param name="targetAttr"></param>
    /// <param name="targetWeaponCd"></param>
    protected void SkillHitHateGet(byte[] targetAttr, byte[] targetWeaponCd)
    {
        foreach (BattleEnemy e in targetEnemys)
        {
            // The state is added before SetAimId, so its parameter records the enemy's previous
            // aim_user_id; it lasts for 2 actions under the ActionEndCount limit.
            e.AddChangeInState(BattleChangeInState.eChangeInState.Provocation, BattleChangeInState.eLimitJudge.ActionEndCount, BattleChangeInState.eMakerState.Skill, 2, 0, (float)e.aim_user_id, targetAttr, targetWeaponCd);
            // The enemy's aim then switches to the local player.
            e.SetAimId(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.user_id, true);
        }
    }

    /// <summary>
    /// 状態異常設定処理
    /// </summary>
    /// <param name="isPlayer"></param>
    /// <param name="change_status_cd"></param>
    /// <param name="rate"></param>
    /// <param name="time"></param>
    /// <param name="abilityAppendTime">アビリティによる延長時間</param>
    protected void SkillHitProbabilityState(bool isPlayer, byte change_status_cd, uint rate, float time, float abilityAppendTime)
    {
        // Code 0 maps to None and is a no-op, so cards without a status can pass through safely.
        BattleChangeInState.eChangeInState state = (BattleChangeInState.eChangeInState)change_status_cd;
        //0番は何もしない
        if (state == BattleChangeInState.eChangeInState.None)
        {
            return;
        }

        //自分は味方全体に状態異常を付与
        if (isPlayer == true)
        {
            foreach (BattleBasePlayer p in targetPlayers)
            {
                // Random.Range(0, 100) yields 0 to 99 and the status applies when the roll is not
                // above rate: a rate of 30 succeeds on 31 of 100 values, and 99 or more always
                // succeeds.
                int randValue = UnityEngine.Random.Range(0, 100);
                if (randValue > rate)
                {
                    continue;
                }
				
                p.AddChangeInState(state, BattleChangeInState.eMakerState.Skill, 0.0f, time, abilityAppendTime);

                if (p is BattleTeamPlayer)
                {
                    BattleTeamPlayer t = p as BattleTeamPlayer;
                    // Teammates are told over Photon with limit None and single-entry default
                    // attribute and weapon arrays.
                    BattleManager.photon.SendPlayerCalcChangeInState(t.photon, state, BattleChangeInState.eLimitJudge.None, BattleChangeInState.eMakerState.Skill, 0.0f, time, abilityAppendTime, new byte[1], new byte[1]);
                }
            }
        }
        else
        {
            foreach (BattleEnemy e in targetEnemys)
            {
                // Enemies use the battle manager's check with the card's rate and the enemy's
                // resistance rather than the plain roll used for players; in this class both
                // callers pass the card's rate, so the values agree.
                if (SingletonMonoBehaviour<BattleManager>.Instance.CheckInForceBadStatus((int)useCard.change_in_status_rate, e.BatStatusInForceRate((BattleChangeInState.eChangeInState)useCard.change_in_status_cd)))
                {
                    e.AddChangeInState(state, BattleChangeInState.eMakerState.Skill, 0.0f, time, abilityAppendTime);
                }
            }
        }
    }

    /// <summary>
    /// 攻撃力上昇を加味した攻撃力を算出
    /// </summary>
    /// <param name="attack"></param>
    /// <returns></returns>
    long CalcEnhanceJamming(uint attack)
    {
        int nowSkillHit = hitSkillcallback();
        return parentPlayer.CalcEnhanceJamming(atk, nowSkillHit);
    }

    /// <summary>
    /// 自分の座標を初期化
    /// </summary>
    public void PlyerInitPos()
    {
        // Only the caster's own BattlePlayer is moved back to its starting position.
        if (isMine == true)
        {
            if (parentPlayer is BattlePlayer)
            {
                (parentPlayer as BattlePlayer).ForcedBackInitPos();
            }
        }
    }

    /// <summary>
    /// フェードの終了検知
    /// </summary>
    /// <returns></returns>
    protected IEnumerator FadeEnd()
    {
        // Polls each frame until a fade is on screen; if the battle switched to the white-out win
        // state it leaves without moving the player or fading in.
        while (true)
        {
            if (SingletonMonoBehaviour<BattleManager>.Instance.battleMode == BattleManager.eMode.WhiteOutWin ||
                SingletonMonoBehaviour<BattleManager>.Instance.isWhiteOutWin)
            {
                yield break;
            }
            if (Fade.isFadeDisp())
            {
                break;
            }
            yield return null;
        }

        // The position is reset while the screen is covered, then after 0.2 seconds the fade-in
        // from white starts over 0.2 seconds.
        PlyerInitPos();

        yield return new WaitForSeconds(0.2f);

        Fade.In(0.2f, Color.white);
    }

    public bool IsCoopEnable()
    {
        // False until CutIn has assigned the Animator, which happens one frame after the cut-in
        // appears.
        if (null == cutInAnim)
        {
            return false;
        }

        // Co-op input is taken only while isCoopEnable is set and the cut-in is strictly between
        // 30 and 60 percent through its current state.
        AnimatorStateInfo animInfo = cutInAnim.GetCurrentAnimatorStateInfo(0);
        //カットインアニメの0.3～0.6の区間のみ受け付ける
        if (isCoopEnable == true
            && animInfo.normalizedTime > 0.3f
            && animInfo.normalizedTime < 0.6f)
        {
            return true;
        }
        return false;
    }

    public void CoopExec()
    {
        // Clearing isCoopEnable closes the window, so IsCoopEnable returns false afterwards and a
        // second CoopExec is not expected during the same cut-in.
        StartCoroutine(CoopCoroutine());
        isCoopEnable = false;
    }

    private IEnumerator CoopCoroutine()
    {

        // Fades the co-op white overlay from full to zero over 0.5 seconds of battle time,
        // stopping early if the overlay is gone.
        float maxTime = 0.5f;
        float nowTime = maxTime;

        do
        {
            if (null == cutInWhite)
            {
                yield break;
            }

            // The step is scaled by the cut-in's speed, so at ratio 2 the fade takes about 0.25
            // seconds.
            nowTime -= SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true) * cutInAnim.speed;

            Color c = cutInWhite.color;
            // Alpha is the remaining share of maxTime, clamped to 0 to 1; the first frame already
            // subtracts one step, so it starts slightly below full.
            c.a = Mathf.Clamp01(nowTime / maxTime);
            cutInWhite.color = c;

            yield return null;

        } while (nowTime > 0.0f);

        yield break;
    }

    /// <summary>
    /// 値に協力回数の係数をかけた値を返す
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    private float CoopCoef(float val)
    {
        // Each co-op count adds 10 percent: coopCount 3 turns 100 into 130, and 0 leaves the value
        // unchanged.
        val *= (1 + coopCount * 0.1f);
        return val;
    }
}
