/*
 * Runs the locally controlled battle character: it owns the card deck, tracks the equipped and the
 * selected card, and moves a state machine forward once per frame through ActionUpdate, which
 * hands off to one Mode handler per eMode. Taps come in through OnAttack, UseSkill,
 * CheckUseGuard/OnGuard and SelectCard. Each attack or skill waits as an ActionList in nextAction
 * and moves to nowAction when it starts, while the reject and accept timers decide when input is
 * taken again. Enemy hits arrive through PlayerDamageHit, which picks guard, just guard with
 * counter, knockback or plain damage and fills the violation gauge. Save and Resume carry this
 * state across restarts, and most changes are also sent to BattleManager.photon.
 */
using Guild;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Linq;

public class BattlePlayer : BattleBasePlayer
{
	public enum eWeaponType { SWORD = 1, AX = 2, SPEAR = 3, LANCE = 4, ARC = 5, KITE_SHIELD = 6, HEAVY_SHIELD = 7, STAFF = 8, BULLET = 9, AKUMAJYO = 10, HEAL = 11 }
	/// <summary>
	/// Seconds that ModeIdle and ModeActionInability add up in saveTime before they call
	/// BattleSaveCall and reset the counter to zero.
	/// </summary>
	private const int SAVE_WAIT_TIME = 10;

    //バイオレーション
    public const int VT_POINT_S		= 5;
    /// <summary>
    /// With VT_POINT_S above, these are the gauge thresholds of the four violation tiers.
    /// UpdateViolationCount clamps the gauge to VT_POINT_MAX, and StartViolationTime,
    /// GetViolationStep and GetViolationNowStepSecond test them from the top down; the lowest tier
    /// is tested with a literal 5, the same value as VT_POINT_S.
    /// </summary>
    public const int VT_POINT_M		= 10;
    public const int VT_POINT_L		= 15;
    public const int VT_POINT_MAX	= 20;
    /// <summary>
    /// Seconds of violation time granted per tier. For example, a gauge of 16 is below VT_POINT_MAX
    /// but reaches VT_POINT_L, so StartViolationTime sets violationTime to VT_TIME_L, 30 seconds.
    /// </summary>
    public const float VT_TIME_S	= 10.0f;
    public const float VT_TIME_M	= 20.0f;
    public const float VT_TIME_L	= 30.0f;
    public const float VT_TIME_MAX	= 40.0f;

	//防御力
	public uint def
	{
		// Copied from a card's def whenever that card becomes the equipped one, restored by
		// Resume, and passed to CalcDefPower inside CalcDamage.
		get; set;
	}

	//バイオレーションポイントまとめ
    private int violationCount;

	//バイオレーションポイント
	private float violationTime;

	//バイオレーション
    private BattleViolation violation;

	//協力魔法使ったか
	private bool isUnison;
	
	//攻撃停止フラグ
	public bool cardUpdateStop {get;set;}
    /// <summary>
    /// Seconds WinAnim waits after flipping the model root before it plays the Win motion.
    /// </summary>
    protected static float WIN_POSE_WAIT_TIME = 3.4f;

    public GameObject testCutIn;

	/// <summary>
	/// Created again in Initialize and filled in SetCardList. It adjusts outgoing attack and
	/// damage, defense, damage taken, and the HP regained on a hit.
	/// </summary>
	public BattleLeaderSkill leaderSkill { get; private set;}
	
	/// <summary>
	/// Null until SetCardList runs. The code reads battleCards[card.cardNo] for a card's own number
	/// and uses equipCardNum as an index, so each card's cardNo is expected to equal its position
	/// in this list.
	/// </summary>
	public List<BattleCard> battleCards;
	/// <summary>
	/// One attack or skill, either waiting or running: the card used, the tapped target, the
	/// spawned hit effect, the targets that get hit, whether the swing motion has finished, and
	/// whether it is a skill.
	/// </summary>
	public class ActionList
	{
		public BattleCard				useCard;			//使用カード
		public BattleAttackEffect		effect;				//攻撃時のエフェクト
		public List<BattleChara>		attackTargetList;	//攻撃のターゲットリスト
		public BattleEnemy				mainAttackTarget;	//指定のターゲット
		public bool						atkEndFlag;			//攻撃終了を入れたかどうか
		public bool skillFlag;

		/// <summary>
		/// attackTargetList stays null here; Attack or SkillPreparation fills it once the action
		/// actually starts.
		/// </summary>
		public ActionList( BattleCard card , BattleEnemy tapEnemy , bool useSkillFlag )
		{
			useCard				= card;
			mainAttackTarget	= tapEnemy;
			effect				= null;
			atkEndFlag			= false;
			skillFlag			= useSkillFlag;
		}
	}

	/// <summary>
	/// nextAction holds at most one waiting input. StartActionPreparation and SkillPreparation move
	/// it into nowAction and clear it, and while it is non-null OnAttack and CheckUseSkill refuse
	/// new input.
	/// </summary>
	ActionList nowAction;
	ActionList nextAction;
	
	//戦っている敵
	protected BattleEnemy nowTarget;			//現在のターゲット


	//ジャストガードした時の反撃相手
	BattleEnemy counterEnemy;

	//次使おうとしているスキル
	int skillCoopCount = 0;				//スキル利用回数

	/// <summary>
	/// A card saved from a cooperative skill tap while another skill runs. EndSkill starts it,
	/// raises skillCoopCount and skips the usual return to Idle.
	/// </summary>
	BattleCard skillCoopCard = null;	//次使おうとしているスキル

	/// <summary>
	/// Main input gate, checked by OnAttack, CheckUseGuard and CheckUseSkill. Starting an attack,
	/// damage, bounce or counter closes it, CalcInputTime opens it again when rejectIptCdTime
	/// reaches zero, and ChangeAllAccept and ResetAction set it directly.
	/// </summary>
	bool acceptIptCdFlag;				//入力を受付けるかどうかのフラグ
	/// <summary>
	/// Length of the input window that follows the lockout. When CalcInputTime runs it down to zero
	/// the gate closes again, and the AttackEnd, Damage, Bounce and Counter handlers then treat the
	/// action as over.
	/// </summary>
	[SerializeField]float acceptIptCdTime = 0.0f;				//入力最早受付までの時間
	/// <summary>
	/// Lockout length in seconds after an action starts. CalcInputTime uses it up before it touches
	/// acceptIptCdTime.
	/// </summary>
	[SerializeField]float rejectIptCdTime = 0.0f;				//攻撃入力何秒間受け付けないか
	/// <summary>
	/// Current hit in the combo. StartActionPreparation counts it from 1 up to
	/// Configuration.CONTINUOUS_ATTACK_MOTION_MAX and then wraps; idle, guard, bounce, knockback
	/// and skills set it to 0. It chooses the motion, the effect name, the point gains and the
	/// third-hit bonuses.
	/// </summary>
	[SerializeField]int motionCombo = 0;						//動作のコンボ数

	//現在の装備カードのNo
	private int equipCardNum = 0;
	/// <summary>
	/// The card the player last picked, which can differ from the equipped one during actions.
	/// ChangeEquipCard later makes equipCardNum follow it.
	/// </summary>
	BattleCard selectCard;
	
	//初期位置にいるかどうか
	bool inInitPosFlag;

	//武器交換エフェクト

	AutoHide changeWeaponEff;
    /// <summary>
    /// Seconds spent in Idle or ActionInability since the last periodic save.
    /// </summary>
    float saveTime = 0;

	//行動のための能力
	public BattlePlayerAbility playerAbility;

	//装備中の武器の種類
	public byte equipWeaponType {
		// Returns 0 when there is no deck yet or equipCardNum is past its end. Code 0 falls to the
		// default branches below, which gives Short range and a zero just-guard window.
		get{
			if (battleCards == null) {
                return (byte)0;
			}
			if ( equipCardNum < battleCards.Count ) {
				return battleCards[ equipCardNum ].weaponType;
			}

			return 0;
		}
	}

	//使用中のカード
	public BattleCard equipCard {
		get{
			if (battleCards == null) {
				return null;
			}
			if ( equipCardNum < battleCards.Count ) {
				return battleCards[ equipCardNum ];
			}

			return null;
		}
	}
	
	//現在の武器属性の攻撃範囲
	public Configuration.eAttackRange attackRange {
		// Maps the equipped weapon code to melee or ranged reach. Unknown codes, including 0 when
		// no card is equipped, stay Short.
		get {
			Configuration.eAttackRange ret = Configuration.eAttackRange.Short;

			switch ( (Configuration.eWeaponCd)equipWeaponType ) {
			case Configuration.eWeaponCd.Sword:
			case Configuration.eWeaponCd.Axe:
			case Configuration.eWeaponCd.Spear:
			case Configuration.eWeaponCd.Longsword:
			case Configuration.eWeaponCd.AttackShield:
			case Configuration.eWeaponCd.Shield:
				ret = Configuration.eAttackRange.Short;
				break;
			case Configuration.eWeaponCd.Bow:
			case Configuration.eWeaponCd.Cane:
			case Configuration.eWeaponCd.Enhance:
			case Configuration.eWeaponCd.Jamming:
			case Configuration.eWeaponCd.heal:
				ret = Configuration.eAttackRange.Long;
				break;
			default: break;
			}
			return ret;
		}
	}

	//選択中のカード
	public BattleCard nowSelectCard {
		get{
			return selectCard;
		}
	}

	/// <summary>
	/// 攻撃受付維持時間
	/// </summary>
	/// <value>The el attack key keep time.</value>
	float damageMotionTime { get; set;}

	/// <summary>
	/// ガードジャスト判定時間
	/// </summary>
	/// <value>The elguardjust key keep time.</value>
	float guardjustTime { get; set;}
	
	/// <summary>
	/// Always true for this class, which other code uses to tell the local player apart.
	/// </summary>
	public override bool isMine{
		get{ return true; }
	}

	//フリックゲージが満タンか
	bool dispCardTapMarkerFlag;
	
	/// <summary>
	/// ガードジャスト判定の時間
	/// </summary>
	/// <returns>The guardjust.</returns>
	public float GUARD_JUST_TIME {
		// Length of the just-guard window that Guard copies into guardjustTime, which ModeGuard
		// then counts down. For example, a Shield gives 1.0 s, a Sword 0.5 s and a Bow 0.25 s.
		get{
			float retVal = 0.0f;
			switch ( (Configuration.eWeaponCd)equipWeaponType ) {
			case Configuration.eWeaponCd.Sword:
			case Configuration.eWeaponCd.Axe:
			case Configuration.eWeaponCd.Spear:
			case Configuration.eWeaponCd.Longsword:
				retVal = 0.5f;
				break;
			case Configuration.eWeaponCd.AttackShield:
			case Configuration.eWeaponCd.Shield:
				retVal = 1.0f;
				break;
			case Configuration.eWeaponCd.Bow:
			case Configuration.eWeaponCd.Cane:
			case Configuration.eWeaponCd.Enhance:
			case Configuration.eWeaponCd.Jamming:
			case Configuration.eWeaponCd.heal:
				retVal = 0.25f;
				break;
			default: break;
			}
			return retVal;
			
		}
	}
	
	/// <summary>
	/// Runs the base Awake first, then zeroes def until a card supplies it.
	/// </summary>
	void Awake()
	{
		base.Awake();

		def = 0;
	}

    /// <summary>
    /// フレーム更新
    /// </summary>
    void Update()
	{
    }

	/// <summary>
	/// Resource keys collected by the effect load callbacks below, released when the object is
	/// destroyed.
	/// </summary>
	protected List<ulong> resKeys = new List<ulong>();	//展開してるものを削除するのに必要

    /// <summary>
    /// 破棄
    /// </summary>
    void OnDestroy()
    {
		//デーモン化防ぎ系でやらないといけないので、強制削除したくない
        foreach (var key in resKeys)
        {
            // Key 0 is skipped and never passed to ResourcesLoad.Unload.
            if (key == 0)
            {
                //ゲージのエフェクトはユニークじゃないので削除しなくて正解っぽい
                continue;
            }
            ResourcesLoad.Unload(key);
        }
        // Cleared so a second OnDestroy call cannot release the same keys again.
        resKeys.Clear();
    }

	//初期化
	public void Initialize( string userName , BattlePlayer_StatusBar statusBar , BattleViolation vio )
	{
		// With a status bar, the base setup gets its HP gauge and status icon parents. Without
		// one, the base is set up with no UI at all.
		if ( statusBar != null ) {
			Initialize( statusBar.hp_gauge , false , statusBar.statusIconParent , statusBar.deBuffstatusIconParent );

			//名前、アイコンをセット
			statusBar.Initialize( userName , null );
		}
		else {
			Initialize( null , false , null , null );
		}

        violation = vio;


		//初期化
		InitState();

		// The player's id, sent with every network message from this class.
		user_id = Global.user.id;

		// Resets all per-battle fields so a reused component starts clean. battleCards becomes
		// null here, and equipCard and equipWeaponType return null and 0 until SetCardList runs.
		nowAction = null;
		nextAction = null;

		acceptIptCdFlag = true;
		
		motionCombo = 0;

		acceptIptCdTime = 0.0f;
		rejectIptCdTime = 0.0f;

		inInitPosFlag = true;

        saveTime = 0.0f;

		equipCardNum = 0;

		selectCard = null;

		counterEnemy = null;

		skillCoopCount = 0;
		skillCoopCard = null;

        battleCards = null;

        violationCount = 0;
        violationTime = 0f;

		isUnison = false;

		dispCardTapMarkerFlag = false;

		leaderSkill = new BattleLeaderSkill();

		//武器交換ェェクト
		SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateChangeWeaponEff( modelRootCtr.rightWristTrans , (AutoHide obj)=>{
			changeWeaponEff = obj;
		});
		
		// The action controller is added by type name and must be initialized before the effect
		// positions below are copied into it.
		actionCtr = gameObject.AddComponent("BattlePlayerActionCtr") as BattleActionControl;
		actionCtr.Initialize( modelRootCtr , this );
		
		// エフェクト設定取得
		BattleCharaParam playerParam = modelRootCtr.GetComponent("BattleCharaParam") as BattleCharaParam;
		if ( playerParam != null ) {
			//動作クラスに設定する
			actionCtr.effPosData = playerParam.effPosData;
		}

		//モーションのセット
		motionCtr = modelRootCtr.GetComponent("BattleMotionControl") as BattleMotionControl;
		// The motion controller comes from the model root and is set up with the "ch_1" key before
		// any PlayMotion call.
		motionCtr.Initialize(modelRootCtr, "ch_1");
		
		// Ability modifiers come from the quest start data and are used for third-hit damage,
		// violation point boosts and status durations.
		playerAbility = new BattlePlayerAbility( Global.quest_start.ability_list );
	}
	
	/// <summary>
	/// バトル中に使用するカードをセット
	/// </summary>
	/// <param name="cardlist">
	/// A <see cref="List<BattleCard>"/>
	/// </param>
	public void SetCardList( List<BattleCard> cardlist )
	{
		// Expects a non-empty list. Slot 0 supplies the leader skill, and the last slot supplies a
		// second one only when the quest's helper_follow_cd is 3.
		battleCards = cardlist;

		if ( !battleCards[0].emptyFlag ) {
			leaderSkill.AddLeaderSkill( battleCards[0].leader_skill );
		}
		if (SingletonMonoBehaviour<BattleManager>.Instance.questData.helper_follow_cd == 3 ) {
			//フォロワー
			if ( !battleCards[battleCards.Count -1].emptyFlag ) {
				leaderSkill.AddLeaderSkill( battleCards[battleCards.Count -1].leader_skill );
			}
		}
		// After the leader skills are gathered, current and max HP are set to the sum of hp over
		// the non-empty cards. For example, cards of 1200 and 800 plus an empty slot give
		// 2000/2000.
		leaderSkill.StartCalcStatus( battleCards );
		uint tempHP = 0;
		uint maxHP = 0;
		foreach ( var item in battleCards ) {
			item.SetPlayer( this );
			if ( !item.emptyFlag ) {
				tempHP += item.hp;
				maxHP += item.hp;
			}
		}
		base.SetHP( tempHP , maxHP );
		
		//1枚目のカード設定
		foreach ( var item in battleCards ) {
			if ( !item.emptyFlag ) {
				equipCardNum = item.cardNo;
				item.EquipCard();			//武器装着
				selectCard = item;

				//防御力の設定
				def = item.def;

				// モデル様装備変更
                if (item.rightWeaponModel != null) {
					modelRootCtr.SetWeapon(item.rightWeaponModel, item.leftWeaponModel);
				}

				modelRootCtr.SetAnimClip(item.motionData);
				
				break;
			}
		}
		
		// Input stays closed until BattleStart opens it.
		ChangeAllAccept(false, BattleCard.eAcceptType.Normal );
		IdleAnimPlay();
	}
	
	/// <summary>
	/// 画面外からインする前の待機
	/// </summary>
	public void StartProduction( Action endCallback )
	{
		StartCoroutine( _StartProduction( endCallback ) );
	}
	/// <summary>
	/// Plays the run-in animation, then waits its clip length using TimeManager.deltaTime before it
	/// records the starting position and returns to Idle.
	/// </summary>
	IEnumerator _StartProduction( Action endCallback )
	{
		//画面外から画面内に来るアニメーション
		string animName = motionCtr.CreatePlayerAnimationName(  Configuration.eActionCd.run , equipWeaponType , 0 );
		float animTime  = modelRootCtr.GetAnimTime( animName );

        //モーション再生
		motionCtr.PlayMotion( null , "Run" , equipWeaponType , 0 );

		var hash = new Hashtable();
		hash["animTime"] = animTime;
		actionCtr.StartProduction( hash , null );

		// The loop yields before it subtracts, so it always lasts at least one frame; it stops
		// once animTime drops to 0 or below.
		bool isPlaying = true;
		do {
			if ( isPlaying ) {
				yield return null;
			}
			animTime -= TimeManager.deltaTime;
			if ( animTime <= 0f ) {
				isPlaying = false;
			}
		}while( isPlaying );

		// UpdateInitPos runs only after the run-in ends, so initPos is recorded where the
		// character comes to rest.
		UpdateInitPos();

		IdleAnimPlay();

		if ( endCallback != null ) {
			endCallback();
		}
	}
	
	/// <summary>
	/// バトルスタート
	/// </summary>
	public void BattleStart()
	{
		// Starts every card, stops any leftover attack effect, clears both actions and the combo,
		// and opens input with zeroed timers before CommonStart picks a target.
		foreach ( var item in battleCards ) {
			if ( item == null ) {
				continue;
			}
			item.BattleStart();
		}

		if ( nowAction != null ) {
			if ( nowAction.effect != null ) {
				nowAction.effect.Stop();
			}
		}
		nowAction = null;
		nextAction = null;

		motionCombo = 0;

		ChangeAllAccept( true, BattleCard.eAcceptType.Normal );
		acceptIptCdTime = 0.0f;
		rejectIptCdTime = 0.0f;

		CommonStart();
	}
	
	/// <summary>
	/// バトル再開時の初期化
	/// </summary>
	public void BattleResumeStart()
	{
		// For a resumed battle, CommonStart picks a target first. Dying or Dead then replays the
		// Dead motion and settles in Dead, and AttackEnd replays the attack loop for the saved
		// combo.
		CommonStart();

		switch ( nowState ) {
		case eMode.Dying:
		case eMode.Dead:
			ChangeAllAccept( false, BattleCard.eAcceptType.Normal );
			motionCtr.PlayMotion( () =>
			{
				SetState( eMode.Dead );
			} 
			, "Dead" , equipWeaponType, 0 );
			break;
		case eMode.AttackEnd:
			//攻撃中に再起動するとAttckEndになる
			motionCtr.PlayMotion( null , "AttackLoop" , equipCard.weaponType , motionCombo );
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// バトルスタート処理
	/// </summary>
	void CommonStart()
	{
		// Takes the enemy manager's current target. If that one is dead, it flicks right to the
		// next enemy within the equipped card's range. getTargetEnemy must return an enemy here.
		counterEnemy = null;

		cardUpdateStop = false;

		//ターゲットとして開始時始めにView範囲の中いる敵を取得する
		nowTarget = SingletonMonoBehaviour<BattleEnemyManager>.Instance.getTargetEnemy;
		if( !nowTarget.IsDead() ){
			nowTarget.SelectTarget( true );
		}
		else {
			nowTarget = SingletonMonoBehaviour<BattleEnemyManager>.Instance.ChangeFlickTarget(
				TouchInput.eFlickDir.Right, nowTarget, GuardiansUtil.GetAttackRange((Configuration.eWeaponCd)equipCard.weaponType)
				);
			nowTarget.SelectTarget( true );
		}
	}
	
	/// <summary>
	/// バトル終了
	/// </summary>
	public void BattleEnd()
	{
		// Closes input for both the player and every card.
		ChangeAllAccept( false, BattleCard.eAcceptType.Normal );
	}
	
	/// <summary>
	/// バトル終了（カード後片付け）
	/// </summary>
	public void End()
	{
        // Ends the violation display when the battle finishes.
        violation.EndViolation();
	}
	
	/// <summary>
	/// 再起動時
	/// </summary>
	/// <param name="json">Json.</param>
	public override void Resume( object json )
	{
		// Reverses Save. Each cardList entry is matched to battleCards by index, and null entries,
		// which Save writes for empty cards, are skipped.
		DataBase data = new DataBase( json );

		List<object> tempList = data.getValue<List<object>>( "cardList" );
		for ( int i = 0; i < tempList.Count; i++ ) {
			if ( tempList[i] != null ) {
				battleCards[i].Resume( tempList[i] );
			}
		}

		
		// In the Attack or Heal state Save stores the combo one lower than its live value, and
		// that saved value is what is restored here.
		motionCombo = data.getValue<int>( "motionCombo" );

		inInitPosFlag = data.getValue<bool>( "inInitPosFlag" );

		def = data.getValue<uint>( "def" );
		equipCardNum = data.getValue<int>( "equipCardNum" );

		damageMotionTime = data.getValue<float>( "damageMotionTime" );
		guardjustTime = data.getValue<float>( "guardjustTime" );

		acceptIptCdTime = data.getValue<float>( "acceptIptCdTime" );
		rejectIptCdTime = data.getValue<float>( "rejectIptCdTime" );

        violationCount = data.getValue<int>("violationCount");
        violationTime = data.getValue<float>("violationTime");
        violation.UpdateViolationPoint(violationCount);
		
		// モデル様装備変更
		if ( !battleCards[equipCardNum].emptyFlag ) {
            if (battleCards[equipCardNum].rightWeaponModel != null) {
				modelRootCtr.SetWeapon(battleCards[equipCardNum].rightWeaponModel, battleCards[equipCardNum].leftWeaponModel);
			}
			modelRootCtr.SetAnimClip( battleCards[equipCardNum].motionData );
        }
		// Swaps equipment from the card selected before the resume to the restored one. selectCard
		// must already be set, which SetCardList does.
		selectCard.DisarmCard();
		battleCards[equipCardNum].EquipCard();
		selectCard = battleCards[equipCardNum];
		
		IdleAnimPlay();//モーション

		// The base status is restored before the actions and before the switch below, which reads
		// nowState.
		base.Resume( json ); //ステータス

		// Each action is rebuilt only when its key is present and holds a value; otherwise the
		// field keeps the null set in Initialize or BattleStart.
		if (data.Contains("nowAction")) {
			// 使用スキル回復
			object tempAction = data.getValue<object>( "nowAction" );
			if ( tempAction != null ) {
				nowAction = ResumeAction( tempAction );
			}
		}

		if (data.Contains("nextAction")) {
			object tempAction = data.getValue<object>( "nextAction" );
			if ( tempAction != null ) {
				nextAction = ResumeAction( tempAction );
			}
		}
		

		// AttackEnd resumes the attack loop pose. Continue walks back first when the character was
		// away from its start position, then goes Idle.
		switch ( nowState ) {		//ステート

		case eMode.AttackEnd:
			//攻撃待機
			motionCtr.PlayMotion( null , "AttackLoop" , equipCard.weaponType , motionCombo );
			break;
		case eMode.Continue:
			//コンテニュー中
			if ( !inInitPosFlag ) {
				StartCoroutine( BackAnimWait( () =>
				{
					ChangeModeIdle();
				}
				) );
			}
			else {
				ChangeModeIdle();
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Builds an ActionList from a SaveAction dictionary. The target is found again by enemy number
	/// and stays null when the number is missing or no current enemy matches it. The effect stays
	/// null, so a resumed action has no hit effect until a new one starts.
	/// </summary>
	private ActionList ResumeAction( object json )
	{
		DataBase data = new DataBase( json );
		int cardNo = data.getValue<int>( "useCard_cardNo" );
		BattleCard wCard = battleCards[cardNo];
		
		BattleEnemy targetEnemy = null;
		if ( data.Contains("mainAttackTarget_number") ) {
			int targetNumber = data.getValue<int>( "mainAttackTarget_number" );
			List<BattleEnemy> enemyList = SingletonMonoBehaviour<BattleEnemyManager>.Instance.GetEnemyList();
			foreach( BattleEnemy obj in enemyList) {
				if ( obj.number == targetNumber ) {
					targetEnemy = obj;
					break;
				}
			}
		}
		
		bool atkEndFlag = data.getValue<bool>( "atkEndFlag" );
		
		bool skillFlag = data.getValue<bool>( "skillFlag" );

		return new ActionList( wCard , targetEnemy , skillFlag ){ atkEndFlag = atkEndFlag };
	}

	/// <summary>
	/// バトルの保存
	/// </summary>
	public override void BattleSaveCall()
	{
		// Every save path in this class ends here, which asks BattleManager to save with false.
		SingletonMonoBehaviour<BattleManager>.Instance.BattleSave( false );
	}
	
	/// <summary> 行動可能かどうかの判定 </summary>
	public void ActionUpdate()
	{
		// Does nothing at all while GetTimeRate() is exactly 0.
		if ( GetTimeRate() == 0.0f ) {
			return;
		}

		// Status ticks run first, then the cards update unless they are stopped or the player
		// cannot act, then the violation timer, and finally the handler for the current state.
		changeInStateMgr.ActionUpdateCheck();

		bool actionInabilityCheck = changeInStateMgr.ActionInabilityCheck();
		if ( !cardUpdateStop && !actionInabilityCheck ) {
			foreach ( var item in battleCards ) {
				if ( item == null ) {
					continue;
				}
				item.ActionUpdate( changeInStateMgr );
			}
		}

        //バイオレーション
        if ( IsViolationTime() )
        {
            UpdateViolationTime();
        }

		// States with no case here, such as Dying, Dead, Win, Wait and Continue, have no per-frame
		// work in this method.
		switch ( nowState ) {
		case eMode.Attack:
            CalcInputTime();
			break;
		case eMode.Skill:
			// While an action-blocking status holds, the Skill state stays paused and
			// SkillPreparation does not begin.
			if ( !actionInabilityCheck ) {
				ModeSkill();
			}
			break;
		case eMode.AttackEnd:
			ModeAttackEnd();
			break;
		case eMode.Damage:
			ModeDamage();
			break;
		case eMode.Back:
			ModeBack();
			break;
		case eMode.Guard:
			ModeGuard();
			break;
		case eMode.ActionInability:
			ModeActionInability( actionInabilityCheck );
			break;
		case eMode.Idle: 
			ModeIdle();
			break;
		case eMode.Bounce: 
			ModeBounce();
			break;
		case eMode.Counter: 
			ModeCounter();
			break;
		}
	}
	
	override protected void ModeIdle()
	{
		// On entry it clears the combo and saveTime, opens input, plays idle and reports idle over
		// the network. Each later frame adds time toward the periodic save and requests Back while
		// the character is away from its start position.
		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			
			motionCombo = 0;

			saveTime = 0.0f;

			ChangeAllAccept( true, BattleCard.eAcceptType.Normal );

			IdleAnimPlay();
			
			//Photon処理
			BattleManager.photon.SendPlayerIdle( user_id );

			stateExecutionMode = eStateExecutionMode.Doing;
			break;
		case eStateExecutionMode.Doing:
			saveTime += TimeManager.deltaTime;

			// With SAVE_WAIT_TIME at 10, an uninterrupted Idle saves about every 10 seconds.
			if ( saveTime >= SAVE_WAIT_TIME ) {
                BattleSaveCall();
				saveTime = 0.0f;
			}

			
			//初期位置に戻る
			if ( !inInitPosFlag ) {
				AddState( eMode.Back );
			}
			break;
		case eStateExecutionMode.End:
			break;
		}
	}

	void ModeDamage()
	{
		// Start runs only while alive. A dead player stays in Start, so no damage motion or input
		// windows are set.
		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			// Damage and Bounce use weapon-specific lockout and input windows from GuardiansUtil
			// and close the gate, so CalcInputTime runs the lockout first.
			if ( !IsDead() ) {
				//ダメージモーション再生
				damageMotionTime = Configuration.DAMAGE_MOTION_TIME;
				SingletonMonoBehaviour<BattleCamera>.Instance.shakeForDamage( 0.3f );
				motionCtr.PlayMotion( null , "Damage" , equipWeaponType, 0 );

				//表情変更
				ChangeExpression( eMode.Damage );

				//受付時間を開始する
				acceptIptCdTime = GuardiansUtil.GetDamageAcceptTime( equipCard.weaponType );
				rejectIptCdTime = GuardiansUtil.GetDamageRejectTime( equipCard.weaponType );

				acceptIptCdFlag = false;
				
				stateExecutionMode = eStateExecutionMode.Doing;
			}
			break;
		case eStateExecutionMode.Doing:
			// damageMotionTime counts down on the battle time manager's clock. When it first
			// reaches 0, StandUp plays, unless it is already playing.
			if ( damageMotionTime >= 0.0f ) {
				damageMotionTime -= SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true) ;

				if ( damageMotionTime <= 0.0f ) {
					if ( !motionCtr.CheckPlayMotion( "StandUp" ) ) {
						motionCtr.PlayMotion( null , "StandUp" , equipWeaponType , 0 );
					}
				}
			}
			
			// The state ends only after both input timers reach 0. CalcInputTime clamps each one
			// to exactly 0.0, so these tests settle.
			if ( rejectIptCdTime > 0.0f || acceptIptCdTime > 0.0f ) {
				CalcInputTime();
			}
			else {
				stateExecutionMode = eStateExecutionMode.End;
			}
			break;
		case eStateExecutionMode.End:
			EndState( eMode.Damage );

			//表情変更
			ChangeExpression( eMode.Idle );

			//初期位置に戻る
			if ( nowState != eMode.Guard ) //ガード時に、装備変更するとモーションが止まるので
			{
				// Outside guard, the selected card is equipped now that the hit reaction is over,
				// and a walk back is requested if needed.
				ChangeEquipCard();

				if ( !inInitPosFlag ) {
					AddState( eMode.Back );
				}
			}

			if ( SingletonMonoBehaviour<BattleTutorial>.isInstance )
			{
				SingletonMonoBehaviour<BattleTutorial>.Instance.Damage();
			}
			break;
		}
	}
	
	void ModeBack()
	{
		// A guard requested through CheckUseGuard waits in guardMethod and runs here instead of
		// the walk back. Otherwise the selected card is equipped, the model faces the target, and
		// BackAnim's callback later moves this state to End.
		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			stateExecutionMode = eStateExecutionMode.Doing;
			
			if ( guardMethod != null ) {
				//ガードチェンジの場合遅らせるため
				guardMethod();
			}
			else {
				ChangeEquipCard();
				if ( nowTarget != null ) {
					Vector3 targetPos = nowTarget.modelRootCtr.position;
					// The target's height is replaced with the player's own, so LookAt turns the
					// model only around the vertical axis.
					targetPos.y = modelRootCtr.position.y;
					model.transform.LookAt( targetPos, Vector3.up );
				}
				BackAnim();
			}
			break;
		case eStateExecutionMode.Doing:
			break;
		case eStateExecutionMode.End:
			ChangeEquipCard();
			// At the start position the model faces the world origin, and the flag lets the Idle
			// and Guard handlers stop requesting Back.
			model.transform.LookAt( Vector3.zero, Vector3.up );
			inInitPosFlag = true;
			
			EndState( eMode.Back );
			break;
		}
	}

	void ModeAttackEnd()
	{
        // The input timers keep running in every phase of AttackEnd.
        CalcInputTime();
		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			// When every enemy is dead, a 0.5 s lockout replaces the weapon timings, and Doing
			// then ends the attack once it runs out.
			if ( SingletonMonoBehaviour<BattleEnemyManager>.Instance.CheckEnemyDead() )
			{
				rejectIptCdTime = 0.5f;
				acceptIptCdTime = 0.0f;
				stateExecutionMode = eStateExecutionMode.Doing;
			}
			else if ( nextAction != null ) {
				// A waiting action chains at once, but only after the swing motion has set
				// atkEndFlag. Until then Start repeats each frame. Skills go through the Skill
				// state and attacks through StartActionPreparation.
				if ( nowAction.atkEndFlag ) {
					//連続攻撃
					stateExecutionMode = eStateExecutionMode.End;
					EndState( eMode.AttackEnd );
					
					if ( !nextAction.skillFlag ) {
						StartActionPreparation();
					}
					else {
						AddState( eMode.Skill );
					}
				}
			}
			else {
				stateExecutionMode = eStateExecutionMode.Doing;
			}

			if ( SingletonMonoBehaviour<BattleTutorial>.isInstance )
			{
				SingletonMonoBehaviour<BattleTutorial>.Instance.AttackEnd();
			}
			break;
		case eStateExecutionMode.Doing:
			// In Doing, a waiting action still chains as soon as the swing has finished. With
			// nothing waiting, the attack ends when the accept window runs out, which lets the
			// player input the next hit only within that window.
			if ( SingletonMonoBehaviour<BattleEnemyManager>.Instance.CheckEnemyDead() )
			{
				if ( rejectIptCdTime <= 0.0f ) {
					stateExecutionMode = eStateExecutionMode.End;
					AttackEnd();
				}
			}
			else if ( nowAction.atkEndFlag ) {
				if ( nextAction != null ) {
					//連続攻撃
					stateExecutionMode = eStateExecutionMode.End;
					EndState( eMode.AttackEnd );
					
					if ( !nextAction.skillFlag ) {
						StartActionPreparation();
					}
					else {
						AddState( eMode.Skill );
					}
				}
				else if ( acceptIptCdTime <= 0.0f )	//カードの最短発動時間
				{
					stateExecutionMode = eStateExecutionMode.End;

					AttackEnd();
				}
			}
			
			break;
		case eStateExecutionMode.End:
			break;
		}
	}

	void ModeGuard()
	{
        // On entry the selected card is equipped and the Guard motion plays. Each frame after that
        // uses up the card's guard energy, and the guard ends when the energy is gone.
        CalcInputTime();
		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			ChangeEquipCard();
			motionCtr.PlayMotion( null , "Guard" , equipWeaponType, 0 );
			
			stateExecutionMode = eStateExecutionMode.Doing;
			break;
		case eStateExecutionMode.Doing:
			// ConsumeGuardEnergy is called every frame while guarding; a false return ends the
			// guard.
			bool isGuard = equipCard.ConsumeGuardEnergy();
			
			if ( isGuard ) {
				//ジャストガード判定
				if ( guardjustTime > 0.0f ) {
					// The just-guard window counts down on this character's own delta and is
					// clamped to 0. PlayerDamageHit and GetGuardCutCoefficient test it with
					// guardjustTime > 0.
					guardjustTime -= GetMyDeltaTime();

					if ( guardjustTime <= 0.0f ) {
						//ジャストガード失敗
						guardjustTime = 0.0f;
					}
				}
			}
			else {
				//エネルギーなし
				guardjustTime = 0.0f;
				// An empty energy bar also cancels any just-guard time left.
				stateExecutionMode = eStateExecutionMode.End;
			}
			
			break;
		case eStateExecutionMode.End:
			equipCard.EndGuard();//ガードがきれた旨をカードクラスに伝える

			//ガード用
			if ( !InInitPosition() ) {
				AddState( eMode.Back );
			}
			
			//Photon処理　ガード終了
			GuardEnd();
			break;
		}
	}

	void ModeActionInability( bool actionInabilityFlag )
	{
		// When the action-blocking status has cleared, the state ends and the mode is forced to
		// End before the switch, so the End branch runs in this same frame.
		if ( !actionInabilityFlag ) {
			EndState( eMode.ActionInability );
			stateExecutionMode = eStateExecutionMode.End;
		}
		
		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			saveTime = 0.0f;

			// StopAllCoroutines halts every coroutine this component started, including attack,
			// skill loading, walk-back and tap-marker coroutines, before the effect and any iTween
			// motion on the model are stopped.
			StopAllCoroutines();
			if ( nowAction != null ) {
                if ( nowAction.effect != null ) {
                    nowAction.effect.Stop();
                    nowAction.effect = null;
                }
			}

            // iTween.Stop cancels any tween still moving the model, and idle then plays in its
            // place.
            iTween.Stop(model.transform.gameObject);
            IdleAnimPlay();

			stateExecutionMode = eStateExecutionMode.Doing;
			if ( !InInitPosition() ) {
				AddState( eMode.Back );
			}
			break;
		case eStateExecutionMode.Doing:
			saveTime += TimeManager.deltaTime;

			if ( saveTime >= SAVE_WAIT_TIME ) {
                BattleSaveCall();
				saveTime = 0.0f;
			}
            
			break;
		case eStateExecutionMode.End:
			if ( !InInitPosition() ) {
				AddState( eMode.Back );
			}
			break;
		}
	}
	
	//反動
	void ModeBounce()
	{
		// On entry the Bounce motion plays and the weapon's bounce lockout and input windows
		// start. The state ends once both timers are used up, and it requests Back when the
		// character is away from its start position.
		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			motionCtr.PlayMotion( null , "Bounce" , equipWeaponType, 0 );
			rejectIptCdTime = GuardiansUtil.GetBounceRejectTime( equipCard.weaponType );
			acceptIptCdTime = GuardiansUtil.GetBounceAcceptTime( equipCard.weaponType );
			acceptIptCdFlag = false;
			
			stateExecutionMode = eStateExecutionMode.Doing;
			break;
		case eStateExecutionMode.Doing:
			if ( rejectIptCdTime > 0.0f || acceptIptCdTime > 0.0f ) {
				CalcInputTime();
			}
			else {
				stateExecutionMode = eStateExecutionMode.End;
			}
			break;
		case eStateExecutionMode.End:
			if ( !InInitPosition() ) {
				AddState( eMode.Back );
			}
			EndState( eMode.Bounce );
			break;
		}
	}

	void ModeCounter()
	{
        // Counter waits until JustGuard's lockout and input windows have both run out. A waiting
        // attack or skill then starts; otherwise the character walks back if needed.
        CalcInputTime();
		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			stateExecutionMode = eStateExecutionMode.Doing;
			break;
		case eStateExecutionMode.Doing:
			// Exact comparison with 0 works because CalcInputTime clamps each timer to 0.0.
			if ( rejectIptCdTime == 0.0f && acceptIptCdTime == 0.0f ) {
				stateExecutionMode = eStateExecutionMode.End;
			}
			break;
		case eStateExecutionMode.End:
			// The queued action starts from the Counter pose, so an input made during the counter
			// chains without a walk back.
			if ( nextAction != null ) {
				if ( !nextAction.skillFlag ) {
					StartActionPreparation();
				}
				else {
					AddState( eMode.Skill );
				}
			}
			else if ( !InInitPosition() ) {
				AddState( eMode.Back );
			}
			EndState( eMode.Counter );
			break;
		}
    }

	/// <summary>
	/// 装備するカードを選択
	/// </summary>
	/// <param name="card">A <see cref="BattleCard"/></param>
	/// <returns>Bool</returns>
	public bool SelectCard( BattleCard card )
	{
		//同じカードをタップした時の判定		
		bool flag = false;
		//カード番号が違うとき
		if ( equipCardNum != card.cardNo ) {
			//カードタップ
			flag = true;
			
			//選択中と同じ武器選択してたら変更なし
			if ( selectCard != null ) {
				// Tapping the card that is already selected but not yet equipped changes nothing.
				// For example, with card 0 equipped and card 2 selected, tapping 2 returns false
				// and tapping 1 returns true.
				if ( selectCard.cardNo == card.cardNo ) {
					flag = false;
				}
			}
			
			// The new card is equipped and the old selection disarmed. The target is changed if it
			// is out of the new weapon's range, and any guard ends. Model and motion switch at
			// once only in Idle; in other states ChangeEquipCard does it later.
			if ( flag ) {
				card.EquipCard();			//武器装着
				selectCard.DisarmCard();	//使ってた武器外す
				selectCard = card;

				//選択したら自動ターゲッティング
				CheckAttackPossibleTarget( GuardiansUtil.GetAttackRange( (Configuration.eWeaponCd)card.weaponType ) );

				//ガード
				if ( nowState == eMode.Guard ) {
					equipCard.EndGuard();//ガードがきれた旨をカードクラスに伝える

					GuardEnd();
				}
				
				//バックか待ち状態ならそのままアニメーション変更
				if ( nowState == eMode.Idle ) {
					ChangeEquipCard();

					IdleAnimPlay();
				}
			}
		}

		return flag;
	}

	/// <summary>
	/// The guard action passed to CheckUseGuard, run by OnGuard or by ModeBack's Start.
	/// </summary>
	Action guardMethod = null;
	
	/// <summary>
	/// ガードが出来るかどうかチェック
	/// </summary>
	/// <returns><c>true</c>, if use guard was checked, <c>false</c> otherwise.</returns>
	public bool CheckUseGuard( Action guard )
	{
		// Stored before the checks below, so even a refused request leaves it set until UnuseGuard
		// or OnGuard clears it.
		guardMethod = guard;

		if ( !acceptIptCdFlag || changeInStateMgr.ActionInabilityCheck() ) {
			return false;
		}

		// A guard can start only from Idle, Damage or Bounce.
		if ( nowState != eMode.Idle && nowState != eMode.Damage && nowState != eMode.Bounce ) {
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// ガードが選択キャンセルされた
	/// </summary>
	public void UnuseGuard()
	{
		guardMethod = null;
	}
	
	/// <summary>
	/// ガード
	/// </summary>
	public void OnGuard()
	{
		// Starts the guard, then drops the stored guard action so ModeBack does not run it again.
		Guard();
		guardMethod = null;
	}
	
	/// <summary>
	/// カードからの攻撃
	/// </summary>
	/// <param name="card">A <see cref="BattleCard"/></param>
	/// <returns>Bool</returns>
	public bool OnAttack( BattleCard card )
	{
		//攻撃出来る状態か
		if ( !acceptIptCdFlag || changeInStateMgr.ActionInabilityCheck() ) {
			// Checks are made in order: input gate, action-blocking status, a waiting action, card
			// availability, target in range, then the current state. Any failure returns false
			// with nothing queued.
			return false;
		}
		
		//連続入力を防ぐ処理
		if ( nextAction != null ) {
			return false;
		}
		
		if ( !card.CheckAvailable() ) {
			return false;
		}

		// nowTarget must be set, which CommonStart does.
		if ( !nowTarget.CheckArrivesAttack( attackRange ) ) {
			return false;
		}

		if ( nowState != eMode.Idle && nowState != eMode.Attack && nowState != eMode.Guard && nowState != eMode.AttackEnd && nowState != eMode.Counter && nowState != eMode.Damage && nowState != eMode.Bounce ) {
			return false;
		}
		
		// From Idle or Guard the attack starts now, and from Damage or Bounce the reaction is cut
		// short first. In Attack, AttackEnd and Counter it waits for ModeAttackEnd or ModeCounter
		// to chain it.
		nextAction = new ActionList( card , nowTarget , false );

		if ( nowState == eMode.Idle || nowState == eMode.Guard ) {
			StartActionPreparation();
		}
		else if ( nowState == eMode.Damage ) {
			EndState( eMode.Damage );
			StartActionPreparation();
		}
		else if ( nowState == eMode.Bounce ) {
			EndState( eMode.Bounce );
			StartActionPreparation();
		}

		return true;
	}
	
	/// <summary> ガードで状態回復出来るかの確認 </summary>
    bool IsGuardChangeInState(BattleChangeInState.eChangeInState status)
	{
		// The jewel code is 100 plus the status value. The params of matching jewels on all
		// non-empty cards are summed into a percent chance that the status is blocked. For
		// example, two cards with param 15 give 30, so a roll from 0 to 99 below 30 blocks it; a
		// sum of 100 or more always blocks.
		eJewelCd jewel_cd = (eJewelCd)( 100 + (int)status );
		uint param = 0;
		foreach(var card in battleCards) {
			if (card.emptyFlag == true) {continue;}
			if (card.data_card.mstJewel == null) {continue;}
			if (jewel_cd != card.data_card.mstJewel.jewel_cd) {continue;}
			param += card.data_card.mstJewel.param;
		}
		int rand = UnityEngine.Random.Range( 0 , 100 );
		if ( rand < (long)param ) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>攻撃加速系確認</summary>
	void StartActionPreparation()
	{
		// If every enemy is dead, the method returns and nextAction stays waiting.
		if ( SingletonMonoBehaviour<BattleEnemyManager>.Instance.CheckEnemyDead() ) {
			return;
		}

		// The waiting action becomes the running one, which makes room for the next input.
		nowAction = nextAction;
		nextAction = null;
		
		BattleCard card = nowAction.useCard;//使用カード

        //使った武器の攻撃モーション適用
        card.UseCardAttack();

		//コンボ実装
		motionCombo++;
		// The combo climbs to Configuration.CONTINUOUS_ATTACK_MOTION_MAX and then starts again at
		// 1. A card with a different weapon type from the equipped one also starts at 1.
		if ( motionCombo > Configuration.CONTINUOUS_ATTACK_MOTION_MAX ){
			motionCombo = 1;
		}
		if ( equipWeaponType != card.weaponType ) {
			motionCombo = 1;
		}
		
		// The effect key is "efw_" + two-digit weapon code + "00000" + two-digit element code +
		// "_" + two-digit combo. For example, weapon 1, element 3 and combo 2 give
		// "efw_0100000003_02". attackEffectList must contain that key.
		string effName = string.Empty;
		
		//強化対応
		effName = "efw_" +
			card.data_card.mst.weapon_cd.ToString("00") + 		//武器属性
				"00000" +												//強化
			card.data_card.mst.element_cd.ToString("00") + 		//わざ種
			"_" +
			motionCombo.ToString("00");											//連撃回数

		nowAction.effect = attackEffectList[ effName ];
		
		// 要素をインスタンス化して適応
		Transform wTrans = nowAction.effect.gameObject.transform;
		wTrans.parent = model.transform;
		// The effect is attached under the model, with neutral scale and rotation, before
		// InitializeBase sets AttackHit as its hit callback and GetCreateEffectTargetList as its
		// target source.
		wTrans.localPosition = base.gameObject.transform.localPosition;
		wTrans.localScale = Vector3.one;
		wTrans.localEulerAngles = Vector3.zero;

		//関数を突っ込む
		nowAction.effect.InitializeBase( AttackHit , GetCreateEffectTargetList , false );

		// カード変更
		if ( equipCard.cardNo != nowAction.useCard.cardNo ) {
			// The action's card is equipped before the timers and motion below, which read the
			// equipped weapon.
			ChangeEquipCard();
		}

		//攻撃フラグをtrueにする
		acceptIptCdFlag = false;

        //入力制限時間をカードから取得して設定する
		rejectIptCdTime = GuardiansUtil.GetAttackRejectTime( nowAction.useCard.weaponType, motionCombo );
		acceptIptCdTime = GuardiansUtil.GetAttackAcceptTime( nowAction.useCard.weaponType, motionCombo );

		Attack();
	}

	/// <summary> 攻撃 </summary>
	void Attack()
	{
		//表情変更
		ChangeExpression( eMode.Attack );

		// Status checks for a new action run before the character may act.
		changeInStateMgr.ActionCheck();

		//行動不能かどうか判定（おそらくいらない）
		if ( !CheckActionInability() ) {
			//攻撃ターゲットの決定 （おそらくいらない）
			nowAction.attackTargetList = DisideAttackTarget();
			
			// With no enemy in reach the attack ends at once, without entering the Attack state.
			if ( nowAction.attackTargetList == null )
			{
				AttackEnd();
				return;
			}
			
			if ( nowAction.attackTargetList != null ) {
				SingletonMonoBehaviour<BattleCamera>.Instance.setActionTarget( nowAction.attackTargetList[0] );
			}

			//攻撃動作開始
			AddState( eMode.Attack );//Attack
			
			// The coroutine is kept in actAnimIEnr so ResetAction can stop it partway through.
			actAnimIEnr = AttackAnimPlay( nowAction.attackTargetList , null );
			StartCoroutine( actAnimIEnr );
		}
	}

	/// <summary> 攻撃した時のターゲット決め </summary>
	protected List<BattleChara> DisideAttackTarget()
	{
		// Always single-target. The enemy manager picks the targets for the current weapon's
		// range, and an empty result becomes null.
		bool isAreaAtk = false;
		//範囲攻撃なら判定取る
		List<BattleChara> targetList = new List<BattleChara>();
		targetList = SingletonMonoBehaviour<BattleEnemyManager>.Instance.CalcDamageTargetChara( isAreaAtk , attackRange );
		if ( targetList.Count == 0 ) {
			return null;
		}

		return targetList;
	}

	/// <summary> ドロップ通常攻撃を叩いた時の攻撃動作 </summary>
	IEnumerator AttackAnimPlay( List<BattleChara> targetList, Action callback )
	{
		// Only the first target sets the facing, the approach distance and the move goal.
		BattleEnemy targetEnemy = targetList[0] as BattleEnemy;
		Transform targetTrans = targetEnemy.modelRootCtr.baseTrans;

		model.transform.LookAt(targetTrans, Vector3.up);

		// 移動可モデル判定用フラグ
		bool move = false;
		// Melee weapons may step toward the target before they swing; Sword and Spear add extra
		// distance to their reach, and ranged weapons do not move.
		float offset = 0.0f;

        switch ((Configuration.eWeaponCd)equipCard.weaponType)
        {
            case Configuration.eWeaponCd.Sword:
				move = true;
				offset = 0.5f;
				break;
            case Configuration.eWeaponCd.Axe:
				move = true;
				break;

            case Configuration.eWeaponCd.Longsword:
                {
					move = true;
				}
				break;

            case Configuration.eWeaponCd.AttackShield:
            case Configuration.eWeaponCd.Shield:
                {
					move = true;
				}
				break;

            case Configuration.eWeaponCd.Spear:
				move = true;
				offset = 1.0f;
				break;

            case Configuration.eWeaponCd.Bow:
                {
                }
                break;

            case Configuration.eWeaponCd.Cane:
                {
                }
                break;

            case Configuration.eWeaponCd.Enhance:
                {
                }
                break;

            case Configuration.eWeaponCd.Jamming:
                {
                }
                break;

            case Configuration.eWeaponCd.heal:
                {
                }
                break;
        }

		//Photon処理 （先に送信するとジャストガード＋反撃でバック行ったとき座標がおかしくなるので先に送信）
		//cardNoInEquipDeck 0オリジン idxInFullDeck 1オリジン
		BattleManager.photon.SendPlayerAttack( user_id , (byte)nowAction.useCard.cardNo , motionCombo , targetList.Select( t => ( ( BattleEnemy )t ).unique_id ).ToArray() , move , offset );
		

		// The attack is sent to the network before any movement, with the card number, combo,
		// target ids, move flag and offset.
		if ( move ) {
			var pActCtr = actionCtr as BattlePlayerActionCtr;
			// Moves forward only when the target is farther than enemy front size + own depth +
			// offset. For example, 1.2 + 0.4 + 0.5 for a Sword gives 2.1.
			if ( !pActCtr.CheckPossibleAtkDistance(model.transform.position, targetTrans.position, targetEnemy.GetForwardSize()+GetSizeZ()+offset )) {
				// firstposに戻ってきた時とか ? : 射程範囲が敵の大きさと自分の大きさ超
				yield return StartCoroutine( Forward( targetList , offset ) );
			}
			
			//前動作が終わると正面向いてるとは限らないので向かせる
			model.transform.LookAt(targetTrans, Vector3.up);
		}
		
		//エフェクト再生
		if ( nowAction.effect != null ) {
			nowAction.effect.PlayEffect();
		}
		
		
		//攻撃終わり
		float animSpeed = motionCtr.GetAnimSpeed("Attack", equipCard.weaponType, motionCombo);
		// The weapon animation and the body Attack motion start together, both at the same speed
		// taken from the Attack motion.
		modelRootCtr.PlayWeaponAnim( sexCd , Configuration.eActionCd.atk, equipCard.weaponType, motionCombo, animSpeed, WrapMode.Once); 
		// When the Attack motion finishes, a still-active attack marks the swing as done, which
		// lets ModeAttackEnd chain or end it. It then loops the attack pose, moves Attack to
		// AttackEnd, and saves in any state.
		motionCtr.PlayMotion( () =>
		{
			if ( nowState == eMode.Attack || nowState == eMode.AttackEnd ) {
				nowAction.atkEndFlag = true;

				motionCtr.PlayMotion( null , "AttackLoop" , equipCard.weaponType, motionCombo );

				if (nowState == eMode.Attack) {
					SetState( eMode.AttackEnd );
				}
			}
            
            //AttackLoopになった時点でセーブしてしまう
            BattleSaveCall();
		} 
			, "Attack" , nowAction.useCard.weaponType, motionCombo );



		//コールバック
		if ( callback != null ) {
			// The callback runs right after the motion starts, not when it ends.
			callback();
		}
		
		// Cleared so ResetAction does not try to stop a coroutine that has already finished.
		actAnimIEnr = null;
	}
	
	/// <summary> ドロップ攻撃動作　当たり判定 </summary>
	void AttackHit()
	{
		// Runs when the attack effect reports a hit, and uses the card equipped at that moment.
		bool missFlag = false;
		bool bounceFlag = false;
		
		BattleCard attackCard = equipCard;

		foreach ( BattleEnemy enemy in nowAction.attackTargetList ) {
            // missFlag builds up with |=, so once one target misses, every later target in the
            // loop also counts as a miss.
            missFlag |= enemy.TraitMissCheck(attackCard);
            missFlag |= MissCheck();
            
            if ( missFlag )
            {
                //ミス
                enemy.DamageHit(-1, 0, 0);                  
            }
            else
            {
                // Only targets that are not missed take damage, points and status effects.
                bounceFlag |= AddEnemyDamage(attackCard, enemy);
            }
		}

        // The sound, follow-up state and camera shake are settled once for the whole hit.
        AttackHitEnd(attackCard, bounceFlag, missFlag);
    }

    /// <summary> 攻撃当たり判定、チェックミス </summary>
    public bool MissCheck()
    {
        //ミス
        bool missFlag = changeInStateMgr.AttackMissCheck();

		return missFlag;
	}

    /// <summary> ドロップ攻撃動作で敵にダメージ与える </summary>
    bool AddEnemyDamage(BattleCard eqCard, BattleEnemy enemy)
    {
        // Returns false in every path shown here.
        bool bounceFlag = false;

        //ダメージ補正
        long hp = enemy.nowHP;
        // The rush system's coefficient is passed as CalcAddEnemyDamage's hitCombo argument.
        long damage = CalcAddEnemyDamage( eqCard , enemy, SingletonMonoBehaviour<BattlePlayerManager>.Instance.rushSystem.GetRushCoefficient());
		// The highest single hit of the quest is stored as uint in the result.
		if ( damage > SingletonMonoBehaviour<BattleManager>.Instance.quest_result.max_damage ) {
			SingletonMonoBehaviour<BattleManager>.Instance.quest_result.max_damage = (uint)damage;
		}

        bool hitFlag = true;
        // A false return means the enemy deflected the hit; rush, break and skill points below are
        // still added.
        hitFlag = enemy.EnemyDamageHit(this, damage, (uint)eqCard.knockback_rate, eqCard.attr);

        //ラッシュシステム加算
        SingletonMonoBehaviour<BattlePlayerManager>.Instance.rushSystem.AddRush(eqCard.GetAddChainPoint(motionCombo));
        BattleManager.photon.SendCombo(eqCard.GetAddChainPoint(motionCombo));
        //敵ブレイク
        AddEnnemyBreakPoint(eqCard, enemy);
        //スキルポイント加算
        SingletonMonoBehaviour<BattlePlayerManager>.Instance.rushSystem.AddSkillValue(eqCard.GetAddSkillPoint(motionCombo));

        //シールドバイオレーション
        if (eqCard.weaponType == (byte)Configuration.eWeaponCd.AttackShield)
        {
            // Each AttackShield hit adds violation points by combo hit; the third hit also gets
            // the ability boost.
            switch (motionCombo)
            {
                case 1: UpdateViolationCount(eViolationType.ShieldAttackFirst); break;
                case 2: UpdateViolationCount(eViolationType.ShieldAttackSecond); break;
                case 3: UpdateViolationCount(eViolationType.ShieldAttackThird); break;
            }
        }

		//弾かれたら不確定状態
        if (!hitFlag)
        {
            // A deflected hit resets the enemy's guard with a chance of forcedResetGuardProb
            // percent.
            int rand = UnityEngine.Random.Range(0, 100);
            if ( rand < eqCard.forcedResetGuardProb ) {
                enemy.ForcedResetGuard( true );
            }
        }
		else {
			// Healing from the leader skill is based on the smaller of the enemy's HP before the
			// hit and the damage. For example, 300 HP left and 500 damage give 300.
			leaderSkill.RecoveryHP( this , (long)UnityEngine.Mathf.Min(hp, damage ), enemy.IsDead() );
			//通常攻撃による変化状態
			if ( eqCard.change_in_status_cd != 0 && !enemy.IsDead() ) {
				// A status effect is tried only when the card carries one and the enemy survived,
				// and BattleManager's roll compares the card's rate with the enemy's resistance.
				if (SingletonMonoBehaviour<BattleManager>.Instance.CheckInForceBadStatus((int)eqCard.change_in_status_rate, enemy.BatStatusInForceRate((BattleChangeInState.eChangeInState)eqCard.change_in_status_cd)))
				{
					enemy.AddChangeInState( (BattleChangeInState.eChangeInState)(int)eqCard.change_in_status_cd , BattleChangeInState.eMakerState.Skill , 0 ,0, playerAbility.AppendSkillDuration( eqCard.data_card.mst.action_cd ));
				}
			}
        }

        return bounceFlag;
    }

    /// <summary>
    /// 敵ブレイク
    /// </summary>
    /// <param name="eqCard"></param>
    /// <param name="enemy"></param>
    void AddEnnemyBreakPoint(BattleCard eqCard, BattleEnemy enemy)
    {
        // Break points depend on combo hit, are applied locally and are also sent over the
        // network.
        uint breakPoint = eqCard.GetBreakPoint(motionCombo);
        enemy.AddBreakPoint((float)breakPoint);
        BattleManager.photon.SendEnemyAddBreakPoint(enemy.unique_id, (float)breakPoint);
    }

    /// <summary>
    /// 攻撃動作 終了
    /// </summary>
    void AttackHitEnd( BattleCard eqCard , bool bounce , bool miss )
    {
        // Status checks for the end of an action run even when the player is dead.
        changeInStateMgr.ActionEndCheck();

		if ( !IsDead() ) {
			// A bounce clears the combo and the actions and moves to Bounce. A miss or a hit moves
			// to AttackEnd with a different sound.
			if ( bounce ) {
				SoundManager.PlaySE(1101);

				//反動モーション
				motionCombo = 0;
				ResetAction();
				SetState( eMode.Bounce );
			}
			else if ( miss ) {
				SoundManager.PlaySE(1102);
				//ミス
				SetState( eMode.AttackEnd );
			}
			else {
				SoundManager.PlaySE(Configuration.WEAPON_SE[ eqCard.weaponType ]);
				SetState( eMode.AttackEnd );
			}

			// The third Axe hit shakes the camera, with VT_TIME_M as the first UtilShake argument.
			if ( equipWeaponType == (byte)Configuration.eWeaponCd.Axe && motionCombo == 3 ) {
				SingletonMonoBehaviour<BattleCamera>.Instance.shake(new UtilShake(VT_TIME_M, 100f, 0.05f, 0.3f), 0.75f);
			}
			
			BattleVoice.Play_PlayerAttack();
		}
    }

	public override List<BattleChara> GetCreateEffectTargetList(BattleAttackEffect.eLocation locationType)
	{
		// Self returns only this player; Target returns the running action's targets, or nothing
		// when there are none. Static and other locations give an empty list.
		List<BattleChara> targetList = new List<BattleChara>();

		switch (locationType)
		{
			case BattleAttackEffect.eLocation.Self:
			targetList.Add(this);//自分ひとり
			break;

			case BattleAttackEffect.eLocation.Target:
			if (nowAction != null)
			{
				if (nowAction.attackTargetList != null)
				{
					foreach (var character in nowAction.attackTargetList)//技として指示した敵グループを追加
					{
						targetList.Add(character);
					}
				}
			}
			break;

			//ここに来たらおかしい、Staticごっちゃ
			case BattleAttackEffect.eLocation.Static:
			break;
		}
		return targetList;
	}

    /// <summary> 攻撃後初期位置に戻る処理 </summary>
    void AttackEnd()
    {
		//表情変更
		ChangeExpression( eMode.Idle );

		// While a skill runs, the actions are left alone.
		if ( nowState != eMode.Skill ) {		//スキル動作開始してたらキャンセルしない
			nowAction = null;
			nextAction = null;

			if ( nowState == eMode.Attack ) {
				EndState( eMode.Attack );
			}

			if ( nowState == eMode.AttackEnd ) {
				EndState( eMode.AttackEnd );
			}

			// Away from the start position the character walks back; at the start position it
			// equips the selected card and goes Idle.
			if ( !IsDead() ) {
				if ( !inInitPosFlag ) {
					AttackBack();
				}
				else {
					ChangeEquipCard();

					ChangeModeIdle();
				}
			}
		}
	}
	
	/// <summary> 攻撃後初期位置に戻る </summary>
	void AttackBack()
	{
		// When every enemy is dead, input is closed before the walk back.
		if ( SingletonMonoBehaviour<BattleEnemyManager>.Instance.CheckEnemyDead() )
		{
			ChangeAllAccept( false, BattleCard.eAcceptType.Normal );
		}

		AddState( eMode.Back );
	}
	
	/// <summary> ガード起動 </summary>
	void Guard()
	{
		// A guard cuts short any hit reaction, clears any attack, opens the just-guard window from
		// GUARD_JUST_TIME and resets the combo.
		if ( nowState == eMode.Damage ) {
			EndState( eMode.Damage );
		}
		
		if ( nowState == eMode.Bounce ) {
			EndState( eMode.Bounce );
		}

		ResetAction();

		guardjustTime = GUARD_JUST_TIME;

		motionCombo = 0;

		AddState( eMode.Guard );

		//Photon処理　ガード
		//equipCard.cardNo 0オリジン 1オリジン
		BattleManager.photon.SendPlayerGuard( user_id , (byte)equipCard.cardNo , true );
	}

	/// <summary> ガード終了 </summary>
	public void GuardEnd()
	{
		EndState( eMode.Guard );

		//Photon処理　ガード終了
		//equipCard.cardNo 0オリジン 1オリジン
		BattleManager.photon.SendPlayerGuard( user_id , (byte)equipCard.cardNo , false );
	}

	/// <summary> ジャストガード時の起動関数 </summary>
	void JustGuard()
	{
		// A just guard switches to Counter, ends the guard, and uses up the just-guard window so
		// it cannot trigger twice.
		AddState( eMode.Counter );

		// The counter effect key is "efw_" + two-digit weapon + "00001_counter"; its hit callback
		// is GuardCounterHit, so damage lands when the effect reports a hit.
		StartCoroutine( ResourcesLoad.LoadPlayerEffect( "efw_" + equipCard.weaponType.ToString("00") + "00001_counter" , ( key , obj ) =>
		{
            resKeys.Add(key);
            if ( obj != null ) {
                GameObject eff = Instantiate( obj ) as GameObject;
                BattleAttackEffect counter = eff.GetComponent( "BattleAttackEffect" ) as BattleAttackEffect;
                Transform t = eff.transform;
                t.parent = modelRootCtr.rootTrans;
                t.localPosition = Vector3.zero;
                t.eulerAngles = Vector3.zero;
                t.localScale = Vector3.one;

                counter.InitializeBase( GuardCounterHit , GetCreateEffectTargetList , true );
                counter.PlayEffect();
			}
		} ) );
		
		equipCard.EndGuard();//ガードがきれた旨をカードクラスに伝える

		GuardEnd();
		guardjustTime = 0.0f;

        float animTime = motionCtr.GetMotionTime("Counter", equipCard.weaponType, 0);
		
		// The Counter motion is split between the lockout and the input window. For example, a 1.2
		// s motion with a 0.4 s counter lockout leaves a 0.8 s window.
		rejectIptCdTime = Configuration.COUNTER_REJECT_TIME[ equipCard.weaponType ];
		acceptIptCdTime = animTime - Configuration.COUNTER_REJECT_TIME[ equipCard.weaponType ];

		acceptIptCdFlag = false;

		motionCtr.PlayMotion( null , "Counter" , equipWeaponType, 0 );

		// Two COUNTER popups are created, the second starting 0.1 s later.
		BattleNumberPopup popup = SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateNumberPopup( getModelCenter(), "COUNTER", BattleNumberPopup.eType.Counter );
		popup.CounterInitialize( 0.0f );
		
		BattleNumberPopup popup2 = SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateNumberPopup( getModelCenter(), "COUNTER", BattleNumberPopup.eType.Counter );
		popup2.CounterInitialize( 0.1f );
	
		SoundManager.PlaySE(1101);//ジャストガードSE
		StartCoroutine(JustGuardWait());
	}
	
	IEnumerator JustGuardWait()
	{
		// The weapon sound plays 0.25 s after the guard sound; WaitForSeconds uses scaled time.
		yield return new WaitForSeconds(0.25f);
		SoundManager.PlaySE( Configuration.WEAPON_SE[ equipCard.weaponType ] );//ジャストガード→反撃SE
	}

	/// <summary>
	/// ジャストガード優遇（カウンター攻撃
	/// </summary>
	void GuardCounterHit()
	{
		// The counter damages the enemy saved by PlayerDamageHit once, then clears it so a second
		// hit report does nothing.
		if ( counterEnemy != null ) {
			AddEnemyDamage( equipCard , counterEnemy );
			counterEnemy = null;
		}
	}

	
	/// <summary>
	/// スキル使用出来るかどうか
	/// </summary>
	/// <returns><c>true</c>, if use skill was checked, <c>false</c> otherwise.</returns>
	public bool CheckUseSkill()
	{
		//行動不能かチェック
		bool actionInabilityFlag = changeInStateMgr.ActionInabilityCheck();
		
		// Refused while input is closed, while the player cannot act or attack, while dead, or
		// while an action is waiting.
		if ( !acceptIptCdFlag || actionInabilityFlag || disableAttack ) {
			return false;
		}

		if ( IsDead() ) {
			return false;
		}

		if ( nextAction != null ) {
			return false;
		}

		//coop 次のスキルが無ければ 非CHにする
		if( null != runSkill )
		{
			// While a skill runs, another tap is allowed only when that skill accepts a
			// cooperative follow-up.
			if ( runSkill.IsCoopEnable() )
			{
				return true;
			}
			return false;
		}
		
		return true;
	}

    /// <summary>
    /// スキル発動
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public bool UseSkill(BattleCard card)
    {
		//WAVE　死亡連打でバグった
		if ( IsDead() ) {
			return false;
		}

        // A skill cuts short a damage or bounce reaction.
        if (nowState == eMode.Damage)
        { EndState(eMode.Damage); }
        else if (nowState == eMode.Bounce)
        { EndState(eMode.Bounce); }

		// With a skill already running, a cooperative tap calls CoopExec and keeps the card for
		// EndSkill. The method returns false either way, so the caller sees no new skill.
		if( null != runSkill )
		{
			if ( runSkill.IsCoopEnable() )
            {
                runSkill.CoopExec();
                //カードは現状キープする、
                skillCoopCard = card;
			}
			return false;
		}

        nextAction = new ActionList(card, null, true);

        //攻撃やスキルアクション中では割り込まない
        if (nowState != eMode.Attack && nowState != eMode.AttackEnd)
        {
            // During Attack or AttackEnd the skill waits in nextAction, and ModeAttackEnd starts
            // it once the swing ends.
            AddState(eMode.Skill);
        }

       	if ( SingletonMonoBehaviour<BattleTutorial>.isInstance )
		{
			SingletonMonoBehaviour<BattleTutorial>.Instance.SkillStart();
		}

        return true;
    }

	/// <summary>
	/// スキル動作
	/// </summary>
	void ModeSkill()
	{
        //攻撃入力制限時間を処理で使用するため呼んでいる
        CalcInputTime();
		// SkillPreparation runs once, on the first frame of the Skill state.
		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			stateExecutionMode = eStateExecutionMode.Doing;
			SkillPreparation();
			break;
		case eStateExecutionMode.Doing:
			break;
		case eStateExecutionMode.End:
			break;
		}
	}

	/// <summary> スキル起動 </summary>
	void SkillPreparation()
	{
		//コンボを外す
		motionCombo  = 0;

		// The combo is cleared and the waiting skill becomes the running one. If all enemies or
		// the player are dead, the card's skill use is canceled and EndSkill runs.
		nowAction = nextAction;
		nextAction = null;

		if ( SingletonMonoBehaviour<BattleEnemyManager>.Instance.CheckEnemyDead() || IsDead() ) {
			nowAction.useCard.UseSkillCancel();

			EndSkill();
			return;
		}
		
		//スクリプト名
		string skillName = "BattleSkill_wp" + nowAction.useCard.weaponType.ToString("00") + "_" + nowAction.useCard.data_card.mstSkill.skill_motion;
		
		//スキルスクリプトアタッチ
		runSkill = gameObject.AddComponent( skillName ) as BattleSkillBase;

		//最初に回数止めときます
		runSkill.Initalize( this, nowAction.useCard , modelRootCtr , skillCoopCount , SkillHit , EndSkill );

		// The skill component is added by the type name "BattleSkill_wp" + two-digit weapon + "_"
		// + skill_motion. If it finds no target, the skill is canceled the same way.
		bool calcTargetCheck = runSkill.CalcTarget();
		if ( !calcTargetCheck ) {
			nowAction.useCard.UseSkillCancel();

			EndSkill();
			return;
		}

		nowAction.attackTargetList = runSkill.GetTargetList();
		

        // Every card stops charging energy while the skill plays. EndSkill starts charging again.
        foreach (var item in battleCards)
        {
            item.StopChargeEnergy();
        }

		// ActSkill runs as the callback once the skill has finished loading.
		actAnimPreparationIEnr = runSkill.SkillInitLoad( ActSkill );
		StartCoroutine( actAnimPreparationIEnr );
	}
	
	/// <summary>
	/// スキルの移動、モーション再生、回数等
	/// </summary>
	void ActSkill()
	{
		// The loading coroutine has finished, so its field is reused for the skill's own action
		// coroutine.
		actAnimPreparationIEnr = null;

		// 状態異常確認
		changeInStateMgr.ActionCheck();

		//カード変更
		runSkill.SetPower( (float)nowAction.useCard.atk );

		// The skill card is equipped before the action coroutine starts.
		if ( equipCard.cardNo != nowAction.useCard.cardNo ) {
			ChangeEquipCard();
		}
		
		// 動作開始
		actAnimPreparationIEnr = runSkill.ActSkill();
		
		//プレイヤースキルターゲット時カメラ
		if ( nowAction.attackTargetList != null ) {
			SingletonMonoBehaviour<BattleCamera>.Instance.setActionTarget( nowTarget );
		}

		StartCoroutine( actAnimPreparationIEnr );
		SoundManager.PlaySE(35);//スキル共通SE

		// The skill voice plays only when the first target is an enemy.
		if ( nowAction.attackTargetList != null && nowAction.attackTargetList.Count >= 1 && nowAction.attackTargetList[0] is BattleEnemy )
		{
			BattleVoice.Play_PlayerSkill();
		}

		// Online, the first skill during a violation sends a unison combo with the card's attack
		// at hit 1 after leader skill changes; isUnison then blocks more sends until EndUnison.
		// Offline, the enemy manager is told a player skill has begun.
		if (BattleManager.photon.isConnected)
        {
            // ヴォイオレーション中、かつユニゾン化終わってなかったらコンボ送信
            if (IsViolationTime() && isUnison == false)
            {
                byte attr = nowAction.useCard.attr;
                float atkPower = CalcAtkPower((float)nowAction.useCard.atk, 1);
                atkPower = leaderSkill.CalcAddAtk(this, atkPower, 1, attr);
                BattleManager.photon.SendUnisonCombo(user_id, nowAction.useCard.data_card.mst_card_id, (long)atkPower, attr);
                isUnison = true;
            }
        }
        else
        {
            SingletonMonoBehaviour<BattleEnemyManager>.Instance.StartPlayerSkill();
        }
	}

	public int SkillHit()
	{
		// Each skill hit adds chain points for the current combo, both locally and over the
		// network; the rush result is passed back to the skill.
		BattleManager.photon.SendCombo( equipCard.GetAddChainPoint( motionCombo ) );
		return SingletonMonoBehaviour<BattlePlayerManager>.Instance.rushSystem.AddRush( equipCard.GetAddChainPoint( motionCombo ) );
	}
	
	/// <summary>
	///スキルエンド
	/// </summary>
	void EndSkill()
	{
		//状態異常初期化
		changeInStateMgr.ActionEndCheck();

		// Runs for normal ends and cancels alike. The skill component is destroyed, the Skill
		// state ends, and every card resumes charging.
		if(  null != runSkill )
		{		
			Destroy( runSkill );
			runSkill = null;
		}

		//表情変更
		ChangeExpression( eMode.Idle );

        EndState(eMode.Skill);

		//ゲージ溜め開始
		foreach( var card in battleCards )
		{
			card.ResumeChargeEnergy();
		}
		
        //プレイヤースキルターゲット解除
        if ( !BattleManager.photon.isConnected )
        {
            SingletonMonoBehaviour<BattleEnemyManager>.Instance.EndPlayerSkill();
        }

        // With a cooperative card waiting, the count rises, that card's skill starts, a save runs,
        // and the character stays where it is.
        if (null != skillCoopCard)
        {
            skillCoopCount++;            
            skillCoopCard.UseSkillStart();
            skillCoopCard = null;
            BattleSaveCall();
            return;
        }
        else
        {
            // Without a follow-up the cooperative count is reset, so the next skill starts from 0.
            skillCoopCount = 0;
        }
		
		//初期位置でなければ戻ります
		if ( !inInitPosFlag ) {
			StartCoroutine( SkillEndBackWait() );
		}
		else {
			ChangeModeIdle();
		}
		
		if ( SingletonMonoBehaviour<BattleTutorial>.isInstance )
		{
			SingletonMonoBehaviour<BattleTutorial>.Instance.SkillEnd();
		}
        //ここで保存してしまう
        BattleSaveCall();
	}

	/// <summary>
	/// スキル終了後初期位置に戻るまで待つ
	/// </summary>
	/// <returns></returns>
	IEnumerator SkillEndBackWait()
	{
		//敵全滅した時はそのまま攻撃終了
		if ( SingletonMonoBehaviour<BattleEnemyManager>.Instance.CheckEnemyDead() ) {
			AttackBack();
			yield break;
		}
		
		// Unless every enemy is dead, this waits 1 s before walking back. If the state changes
		// during the wait, it leaves with inInitPosFlag false; during the wait the flag reads
		// true.
		inInitPosFlag = true;

		float time = 0.0f;
		// Time is added from BattleCamera.Util.deltaTime, once before the loop and once after each
		// frame.
		float endTime = 1.0f;//意味が微妙だったので1秒に

		BattleChara.eMode modeTemp = nowState;
		time += BattleCamera.Util.deltaTime;
		while ( time < endTime ) {
			if ( modeTemp != nowState ) {
				inInitPosFlag = false;
				yield break;
			}

			yield return null;

			time += BattleCamera.Util.deltaTime;
		}

		AttackBack();
	}

    //今カードを使っているか？
    public void SkillCancel( int actionId, object obj ) 
    {
        // obj must be an ActionList; its card's skill use is canceled.
        ActionList ilist = obj as ActionList;
        ilist.useCard.UseSkillCancel();
    }

    //協力魔法発動できるように戻す
    public void EndUnison()
    {
        // Lets the next skill during a violation send a unison combo again.
        isUnison = false;
    }

    /// <summary>
    /// 攻撃の最終ATKを計算
    /// </summary>
    /// <returns>The atk power attack.</returns>
    /// <param name="atk">Atk.</param>
    /// <param name="hitCombo">Hit combo.</param>
    public float CalcAtkPowerAttack( float atk , int hitCombo , byte action_cd , byte attr )
    {
		//リーダースキルによる変化
		float power = leaderSkill.CalcAddAtk( this , atk , hitCombo , attr );
        //攻撃力計算
		power = CalcAtkPower(power, hitCombo);

        // Leader skill changes come first, then the base attack calculation, then the combo
        // coefficient for this hit.
        float combo = GetComboCoefficient(hitCombo);
		power *= combo;

        return power;
    }

    /// <summary>
    /// 攻撃の最終ATKを計算
    /// </summary>
    /// <param name="atk"></param>
    /// <param name="hitCombo"></param>
    /// <returns></returns>
    public float CalcAtkPowerSkill( float atk , int hitCombo )
    {
        //スキルの攻撃力計算
		float power = CalcAtkPower(atk, hitCombo);

        // Unlike attacks, skill power gets neither leader skill changes nor the combo coefficient
        // here.
        return power;
    }
	
	/// <summary>
	/// プレイヤーの最終DEFを計算
	/// </summary>
	/// <param name="def">Def.</param>
	public override float CalcDefPower( float def )
	{
		//リーダースキルによる変化
		float power = leaderSkill.CalcAddDef( this , def , equipCard.attr );

		//攻撃力計算
		power = base.CalcDefPower(power);
		
		// The leader skill adjusts defense for the equipped card's attribute before the base
		// calculation.
		return power;
	}
	
	/// <summary> 敵に与えるダメージを計算 </summary>
	/// <param name="useCard">使用カード</param>
	/// <param name="enemy">与えるターゲット</param>
	/// <returns>武器、天候、状態異常などを飲み込んだダメージの数字　物理攻撃</returns>
	public long CalcAddEnemyDamage( BattleCard useCard , BattleEnemy enemy , int hitCombo )
	{
		// The card's attack is raised to final power, scaled by the enemy's trait resistance, and
		// passed to the enemy's own damage formula as a non-skill hit.
		float atk = (float)useCard.atk;
		atk = CalcAtkPowerAttack( atk , hitCombo , useCard.data_card.mst.action_cd , useCard.attr);

		float traitResist = enemy.TraitResistCheck( useCard );
		long damage  =enemy.CalcDamage( atk*traitResist , useCard.attr , false );

		//3段目のために動作追加
		if ( useCard.data_card.mst.action_cd == 1 && motionCombo == 3 ) {
			// The third hit of action_cd 1 is multiplied by 3 plus the ability boost. For example,
			// 400 damage with a 0.5 boost becomes 1400.
			damage = (long)( damage * ( 3.0f + playerAbility.ThirdAtkDamageBoost( useCard.data_card.mst.action_cd ) ) );
		}
		// Leader skill changes by weapon type are applied last.
		damage = leaderSkill.CalcAddDamage( damage , useCard.weaponType );
		
		return damage;
	}

	/// <summary> ドロップをした時の受付時間管理 </summary>
	void CalcInputTime()
	{
		// The lockout runs first. While the gate is closed, the lockout keeps counting even at 0,
		// so a closed gate opens again on the next call. For example, lockout 0.3 and window 0.5
		// give 0.3 s closed, then 0.5 s open, then one closed call.
		if ( rejectIptCdTime > 0.0f || !acceptIptCdFlag ) {
			rejectIptCdTime -= GetMyDeltaTime();
			if ( rejectIptCdTime <= 0.0f ) {
				rejectIptCdTime = 0.0f;
				acceptIptCdFlag = true;
			}
		}
		else if ( acceptIptCdTime > 0.0f ) {
			// The accept window runs only after the lockout ends with the gate open; when it runs
			// out the gate closes.
			acceptIptCdTime -= GetMyDeltaTime();
			if ( acceptIptCdTime <= 0.0f ) {
				acceptIptCdTime = 0.0f;
				acceptIptCdFlag = false;
			}
		}
	}

	/// <summary> ダメージ算出 </summary>
    /// <param name="power">攻撃力</param>
    /// <param name="damageAttr">攻撃属性</param>
    /// <param name="skillDamageFlag">攻撃がスキルかどうか</param>
	public override long CalcDamage( float power , byte damageAttr , bool skillDamageFlag )
	{
		//防御計算
		float defRate = CalcDefPower( (float)def );
		
		//属性補正
        float attrDef = 1.0f;
		// While guarding, the equipped card's attribute is used against the attack; otherwise
		// attribute 0 is passed.
		if ( nowState == eMode.Guard ) {
			attrDef = GetAttrCoefficient( equipCard.attr , damageAttr );
		}
		else {
			attrDef = GetAttrCoefficient( 0 , damageAttr );
		}

        defRate *= attrDef;

        // The attribute coefficient scales the defense value before the base formula.
        long damage = _CalcDamage(power, defRate, damageAttr);

		//ガードによる軽減(defRateは防御力として使用してるので)
		float guardRate = GetGuardCutCoefficient( skillDamageFlag );
		// Guard reduction is a separate multiplier applied after the base formula.
		damage = (long)( damage * guardRate );

		damage = leaderSkill.CalcReceiveDamage( damage , damageAttr );
		
		return damage;
	}
	
	/// <summary>
	/// プレイヤーが攻撃を受けるかどうか
	/// </summary>
	/// <returns><c>true</c>, if damage was possible, <c>false</c> otherwise.</returns>
	public bool PossibleDamage()
	{
		// Only Idle, Wait and Guard count as states where the player can be hit.
		if ( nowState == eMode.Idle || nowState == eMode.Wait || nowState == eMode.Guard ) {
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// ガードによるダメージカット率
	/// </summary>
	/// <returns>The guard cut coefficient.</returns>
	/// <param name="skillDamage">If set to <c>true</c> skill damage.</param>
	float GetGuardCutCoefficient( bool skillDamage )
	{
		// The cut rate is 1.0, meaning no reduction, outside Guard and Counter. Inside them, an
		// open just-guard window gives the stronger just-guard rates, with separate values for
		// skills and normal attacks.
		float cutRate = 1.0f;
		//ガード補正チェック
		if ( nowState == eMode.Guard || nowState == eMode.Counter ) {
			//ジャストガードかチェック
			if ( guardjustTime > 0.0f ) {
				if ( skillDamage ) {
					cutRate = Configuration.PLAYER_GUARD_SKILLDAMAGE_CUT_JG;
				}
				else {
					cutRate = Configuration.PLAYER_GUARD_DAMAGE_CUT_JG;
				}
			}
			else {
				if ( skillDamage ) {
					cutRate = Configuration.PLAYER_GUARD_SKILLDAMAGE_CUT;
				}
				else {
					cutRate = Configuration.PLAYER_GUARD_DAMAGE_CUT;
				}
			}
		}
		
		return cutRate;
	}

    /// <summary>
    /// ダメージ計算 ドロップが対象
    /// </summary>
    /// <param name="damage"></param>
    /// <param name="atkAttr"></param>
    /// <param name="defAttr"></param>
    public override void DamageHit(long damage, byte atkAttr = 0, byte defAttr = 0)
    {
		// After the base applies the damage, the new HP and the hit are sent over the network.
		base.DamageHit( damage , atkAttr , defAttr );

		//Photonの同期
		BattleManager.photon.SendPlayerDamage(user_id, nowHP , damage , atkAttr , defAttr );
	}

	/// <summary>
	/// ダメージ計算 スキルからの攻撃判定　
    /// 状態異常やAcceptを処理する関数
	/// </summary>
    /// <param name="damage">ダメージ</param>
    /// <param name="atkAttr">攻撃属性</param>
    /// <param name="knockbackRate">キック率</param>
    /// <param name="disp">ダメージを反映するか</param>
	public void PlayerDamageHit( BattleEnemy enemy , long damage , byte atkAttr , uint knockbackRate ,  string effectName , bool skillDamage , byte defAttr = 0 , bool disp = true )
	{
		// Hits are ignored with a sound when all enemies are already dead or the player is dead.
		if ( SingletonMonoBehaviour<BattleEnemyManager>.Instance.CheckEnemyDead() || IsDead() ) {
			//敵が全滅してたらダメージ受けまい
			SoundManager.PlaySE( 29 );
			return;
		}
		
		// The guard, just-guard and counter flags are set before damage is applied, so they
		// reflect the state at the moment of impact.
		bool guardFlag = false;
		if ( nowState == eMode.Guard ) {
			guardFlag = true;
		}
		
		//ガードジャストフラグ
		bool guardJustFlag = false;
		
		//ガードかつジャスト判定
		if ( guardFlag && guardjustTime > 0.0f ) {
			guardJustFlag = true;
		}

		//ジャスト反撃チェック
		bool justCounterFlag = false;
		
		//ガード時にジャストかつ、通常攻撃、武器いしゆみはリンゴのみ反撃かつスキル持ちカードならジャスト条件
		if ( guardJustFlag && !skillDamage && enemy.attack_range == Configuration.eAttackRange.Short && equipCard.guardian_arts_cd == (byte)Configuration.eGuardianArts.WeaponType ) {
			// A counter needs a just guard against a normal attack from a short-range enemy, with
			// an equipped card whose guardian_arts_cd is WeaponType.
			justCounterFlag = true;
		}
		
		//ダメージ計算
		if ( disp ) {
			// When disp is false the hit is not applied and not sent, but guard and knockback
			// handling still run.
			DamageHit( damage , atkAttr , defAttr);
		}

		if ( IsDead() )
		{
			SoundManager.PlaySE( 29 );
			return;
		}
		
        //敵の攻撃エフェクト生成
        if ( effectName != string.Empty ) {
            // The hit effect loads in the background and is attached at the waist using the
            // prefab's own local position and scale.
            StartCoroutine( ResourcesLoad.LoadEnemyEffect( effectName , ( key , obj ) =>
            {
				resKeys.Add(key);
				if ( obj != null ) {
					GameObject effectObj = Instantiate( obj ) as GameObject;

					Transform t = effectObj.transform;
                    t.parent = modelRootCtr.WaistTrans;
					t.localPosition = obj.transform.localPosition;
					t.localScale = obj.transform.localScale;
				}
			} ) );
        }
		
		// A counter adds just-guard points, saves the enemy for GuardCounterHit and runs
		// JustGuard. Any other guard reduces guard energy, knocks back and adds points: 3 for a
		// just guard, 3 for a guarded skill, 2 for a guarded normal attack.
		if ( guardFlag ) {
			//通常攻撃のチェック
			if ( justCounterFlag ) {
                UpdateViolationCount(eViolationType.EnemyAttackJustGuard);

				//ダッシュ攻撃かつ溜め攻撃以外
				counterEnemy = enemy;

				JustGuard();

				BattleVoice.Play_PlayerJustCounter();
			}
			else {
				if ( guardJustFlag ) {
                    if (!skillDamage)
                    {
                        UpdateViolationCount(eViolationType.EnemyAttackJustGuard);
                    }
                    else
                    {
                        UpdateViolationCount(eViolationType.EnemySkillAttackGuard);
                    }

                    //エフェクト
                    for ( int i = 0 ; i < 2 ; i++ ) {
						// Two JUST GUARD popups are created, started 0.1 s apart.
						BattleNumberPopup popup = SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateNumberPopup( getModelCenter(), "JUST GUARD", BattleNumberPopup.eType.Counter );
						popup.CounterInitialize( i*0.1f );
					}
				}
                else
                {
                    if (skillDamage)
                    {
                        UpdateViolationCount(eViolationType.EnemySkillAttackGuard);
                    }
                    else
                    {
                        UpdateViolationCount(eViolationType.EnemyAttackGuard);
                    }
                }

				//ガードが削れる
				equipCard.Guard();

				//ノックバック
				modelRootCtr.KnockBack();

				//SE
				SoundManager.PlaySE(1104);

				BattleVoice.Play_PlayerGuard();
			}
		}
		else {
            // A damage of -1 skips the violation points and knockback.
            if (damage != -1)
            {
                //ここで攻撃を食らったならVT
                if (skillDamage)
                {
                    UpdateViolationCount(eViolationType.EnemySkillAttackDamage);
                }
                else
                {
                    UpdateViolationCount(eViolationType.EnemyAttackDamage);
                }

                //初期位置にいたら吹っ飛ばない
                bool bounceCheck = false;
                // Skill hits and hits in Idle always knock back; hits in Counter never do unless
                // they are skills; otherwise the chance is knockbackRate percent.
                if (skillDamage || nowState == eMode.Idle)
                {
                    bounceCheck = true;
                }
                else if (nowState != eMode.Counter)
                {
                    int rand = UnityEngine.Random.Range(0, 100);
                    if (rand < knockbackRate) {
                        bounceCheck = true;
                    }
                }

                //スキル受付防止
                if (nowState == eMode.Skill)
                {
                    // The Skill state and an active violation both cancel the knockback decided
                    // above.
                    bounceCheck = false;
                }

                //バイオレーション中は吹っ飛ばない
                if (IsViolationTime())
                {
                    bounceCheck = false;
                }

                if (bounceCheck)
                {
                    //コンボは初期化
                    motionCombo = 0;

                    // Knockback clears the combo. Outside ActionInability, Damage and Dying it
                    // also clears actions and state before entering Damage.
                    if (nowState != eMode.ActionInability && nowState != eMode.Damage && nowState != eMode.Dying)
                    {
                        //攻撃は終了
                        ResetAction();

                        //アクションが初期化される
                        InitState();
                    }

                    // A new Damage state starts at Start. An ongoing one restarts only after its
                    // lockout has ended, so rapid hits do not extend it.
                    if (nowState != eMode.Damage)
                    {
                        AddState(eMode.Damage);
                        stateExecutionMode = eStateExecutionMode.Start;
                    }
                    else
                    {
                        // The rush count is reset on every knockback.
                        if (rejectIptCdTime <= 0.0f)
                        {
                            stateExecutionMode = eStateExecutionMode.Start;
                        }
                    }

                    SoundManager.PlaySE(31);//ノックバックSE

                    //ラッシュカウントリセットするか
                    SingletonMonoBehaviour<BattlePlayerManager>.Instance.rushSystem.ResetRush();
                }
                else
                {
                    //弾かれた
                    SoundManager.PlaySE(29);
                }

                BattleVoice.Play_PlayerDamage();
            }
		}
	}

	public override void RecoveryHP( long healValue )
	{
		// After the base heal, the new HP is sent over the network.
		base.RecoveryHP( healValue );

		//Photonの同期
		BattleManager.photon.SendPlayerRecovery(user_id, nowHP , healValue );
	}
	
	//ChangeInStateの状態を覚えないといけないので,ここでもoverride
	public override void AddChangeInState( BattleChangeInState.eChangeInState stateType , BattleChangeInState.eLimitJudge judgeType , BattleChangeInState.eMakerState makerType , float JudgeMax , float abilityAppend , float effect , byte[] targetAttr , byte[] targetWeaponCd )
	{
		// A status the jewels block, as IsGuardChangeInState rolls it, is neither applied nor
		// sent.
		if ( !IsGuardChangeInState(stateType) ) {
			base.AddChangeInState( stateType , judgeType , makerType , JudgeMax , abilityAppend , effect , targetAttr , targetWeaponCd );
			
            BattleManager.photon.SendPlayerAddChangeInState( user_id , stateType , judgeType , makerType, JudgeMax ,abilityAppend, effect , targetAttr , targetWeaponCd );
		}
	}
	
	//ChangeInStateの状態を覚えないといけないので,ここでもoverride
	public override void RemoveChangeInState( BattleChangeInState.eChangeInState stateType )
	{
		// Removal and clearing are sent over the network after the base has updated.
		base.RemoveChangeInState( stateType );
		BattleManager.photon.SendPlayerRemoveChangeInState( user_id , stateType );
	}
	
	public override void CleanState()
	{
		base.CleanState();
		
		BattleManager.photon.SendPlayerCleanState( user_id );
	}

	protected override void Dead()
	{
		// A running skill is canceled first so its component and Skill state are cleaned up.
		if ( nowState == eMode.Skill ) {
			nowAction.useCard.UseSkillCancel();

			EndSkill();
		}
		
		//行動不能だったら死なない
		if ( !CheckActionInability() ) {
			// Only when not already Dying or Dead does this enter Dying, clear actions, stop
			// animation, close input and play Dead, which then sets Dead. A save runs in every
			// case.
			AddState( eMode.Dying );
			
			ResetAction();
			
			StopAnim();

			ChangeAllAccept(false, BattleCard.eAcceptType.Normal);

			motionCtr.PlayMotion( () =>
			{
				SetState( eMode.Dead );
			} 
			, "Dead" , equipWeaponType, 0 );
		}
        BattleSaveCall();
    }

	/// <summary>
	/// アクションの停止
	/// </summary>
	void ResetAction()
	{
		// The effect and weapon animation stop only when an action was running.
		if ( nowAction != null ) {
			if ( nowAction.effect != null ) {
				nowAction.effect.Stop();
			}
			
			modelRootCtr.StopWeaponAnimation();
			
			nowAction = null;
		}

		if ( nextAction != null ) {
			nextAction = null;
		}

		// Input opens with both timers at zero, so the next tap is taken at once.
		acceptIptCdFlag = true;
		acceptIptCdTime = 0.0f;
		rejectIptCdTime = 0.0f;
		
		// Movement from Forward or Back is stopped, then the preparation and attack coroutines.
		iTween.Stop( model.transform.gameObject );
		
		if ( actAnimPreparationIEnr != null ) {
			StopCoroutine(actAnimPreparationIEnr);
		}
		
		if ( actAnimIEnr != null ) {
			StopCoroutine(actAnimIEnr);
			actAnimIEnr = null;
		}
	}

	//■■■■■■■■■■■■■■■■■■■■■■■■■■■■
	//復活
	//■■■■■■■■■■■■■■■■■■■■■■■■■■■■
	/// <summary>
	/// コンティニューさせる
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void Continue( Action callback )
	{
		// Enters Continue, revives and clears statuses. After the continue motion it leaves Dead,
		// walks back if needed, goes Idle and runs the callback.
		AddState( eMode.Continue );
		Revival();
		CleanState();

		SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateRevivalEff( GetTransform() , ( obj ) =>
		{
		} );

		motionCtr.PlayMotion( () =>
		{
			EndState( eMode.Dead );

			if ( !inInitPosFlag ) {
				StartCoroutine( BackAnimWait( () =>
				{
					ChangeModeIdle();

					if ( callback != null ) {
						callback();
					}
				} ) );
			}
			else {
				ChangeModeIdle();

				if ( callback != null ) {
					callback();
				}
			}
		}
		, "Countinue" , equipWeaponType, 0 );


		// Every card gets a full energy charge, then the continue is sent and saved.
		foreach ( var item in battleCards ) {
			item.AllEnergyCharge( false );			
		}

		//Photon処理
		BattleManager.photon.SendPlayerContinue( user_id );
        BattleSaveCall();
    }

	//勝利アニメーション
	public void Win()
	{
		// Sets the Win state and starts WinAnim with no callback.
		AddState( eMode.Win );

        StartCoroutine( WinAnim( null ) );
	}

	/// <summary>
	/// The root is rotated 180 degrees about X, the pose waits WIN_POSE_WAIT_TIME seconds, then the
	/// Win motion plays.
	/// </summary>
	IEnumerator WinAnim( Action callback = null )
	{
		//ここで逆転する
		modelRootCtr.rootTrans.Rotate(new Vector3(180,0,0));


		//倒れるアニメーション終わるまで待つ
		yield return new WaitForSeconds( WIN_POSE_WAIT_TIME );

		//モーション
		motionCtr.PlayMotion( () =>
		{
			if ( callback != null ) {
				callback();
			}
		} 
		, "Win" , equipWeaponType , 0  );
	}
		
	/// <summary>
	/// 攻撃受付不可で現在選択中のカードが攻撃出来なかったら次の敵を見つける
	/// </summary>
	void CheckAttackPossibleTarget( Configuration.eAttackRange atk_range )
	{
		// Changes the target by flicking right only when the current one is outside the given
		// range.
		if ( !nowTarget.CheckArrivesAttack( atk_range ) ) {
			nowTarget = SingletonMonoBehaviour<BattleEnemyManager>.Instance.ChangeFlickTarget( TouchInput.eFlickDir.Right , nowTarget , atk_range );
		}
	}

	/// <summary>
	/// 現在装備してあるカードの攻撃範囲を取得
	/// </summary>
	/// <returns>The now attack range.</returns>
	public Configuration.eAttackRange GetNowAttackRange()
	{
		// Uses the selected card's range, which can be ahead of the equipped one.
		int cardNum;
		if ( selectCard != null ) {
			cardNum = selectCard.cardNo;
		}
		else {
			cardNum = equipCardNum;
		}
		return GuardiansUtil.GetAttackRange((Configuration.eWeaponCd)battleCards[ cardNum ].weaponType);
	}

	/// <summary>
	/// 現在の装備を変更する
	/// </summary>
	void ChangeEquipCard ()
	{
		// Acts only when the selection differs from the equipped card. It then updates
		// equipCardNum, def and the animation clips, and starts the weapon model swap.
		if ( selectCard != null ) {
			if ( selectCard.cardNo != equipCardNum ) {
				equipCardNum = selectCard.cardNo;

				BattleCard card = equipCard;
				//防御力の設定
				def = card.def;
				
				//アニメーション変更
				modelRootCtr.SetAnimClip(card.motionData);

				StartCoroutine( ChangeWeaponAnim( card ) );
			}
		}
	}
	
	/// <summary>
	/// 攻撃判定チェック
	/// </summary>
	void CheckAttackTarget()
	{
		// Asks the enemy manager to check targets against the current weapon range.
		SingletonMonoBehaviour<BattleEnemyManager>.Instance.CheckAttackTarget( attackRange );
	}
	
	/// <summary>
	/// アクション中かどうかのセット
	/// </summary>
	/// <param name="time">Time.</param>
	public void SetAcceptIptCdTime( float time )
	{
		// Sets only the accept window; the gate and the lockout are left alone.
		acceptIptCdTime = time;
	}

	/// <summary>
	/// プレイヤー操作可能にする
	/// </summary>
	/// <param name="accept">If set to <c>true</c> accepting.</param>
	/// <param name="_acceptType">Accept type.</param>
	public void ChangeAllAccept( bool accept , BattleCard.eAcceptType _acceptType = BattleCard.eAcceptType.Normal )
	{
		//入力可能か
		acceptIptCdFlag = accept;
		
		// Sets the player's input gate and every card's accept state to the same value.
		ChangeCardAccept( accept , _acceptType );
	}

	/// <summary>
	/// カード状態変更
	/// </summary>
	/// <param name="accept">操作判定accept.</param>
	/// <param name="number">カード番号.</param>
	/// <param name="_acceptType">操作種別.</param>
	public void ChangeSelectCardAccept( bool accept, int number , BattleCard.eAcceptType _acceptType = BattleCard.eAcceptType.Normal )
	{
		//テストで使ってる
		if ( battleCards[ number ] != null ) {
            //ここでカードの属性を変える
			battleCards[ number ].ChangeAccept( accept , _acceptType );
		}
	}
	
	/// <summary>
	/// カードの操作タイプ変更
	/// </summary>
	/// <param name="accept">accept.</param>
	/// <param name="_acceptType">Accept type.</param>
	void ChangeCardAccept( bool accept , BattleCard.eAcceptType _acceptType )
	{
		// Null cards are skipped.
		foreach ( var item in battleCards ) {
			if ( item == null ) {
				continue;
			}
            //ここでカードの属性を変える
			item.ChangeAccept( accept , _acceptType );
		}
	}

	/// <summary>
	/// 初期位置にいるかどうか
	/// </summary>
	/// <returns><c>true</c>, if initial position was ined, <c>false</c> otherwise.</returns>
	public bool InInitPosition()
	{
		return inInitPosFlag;
	}
	
	void ChangeModeIdle()
	{
		// Idle entry work happens in ModeIdle's Start branch on the next update.
		AddState( eMode.Idle );
	}

	public override float GetSizeZ()
	{
		return base.GetSizeZ();
	}
	public override float GetSizeHeight()
	{
		return base.GetSizeHeight();
	}
	public override float GetSizeWidth()
	{
		return base.GetSizeWidth();
	}

	
	/// <summary>
	/// 行動不能かどうかチェック
	/// </summary>
	/// <returns><c>true</c>, if action ability was checked, <c>false</c> otherwise.</returns>
	bool CheckActionInability()
	{
		// Only Dead and Dying count here; statuses are checked elsewhere by changeInStateMgr.
		if ( nowState == eMode.Dead || nowState == eMode.Dying ) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 攻撃対象設定
	/// </summary>
	/// <param name="targetEnemy">Target enemy.</param>
	public void SetTartget(BattleEnemy targetEnemy)
	{
		if ( nowState != BattleChara.eMode.Attack || nowState != BattleChara.eMode.Skill)
		{
			nowTarget = targetEnemy;
		}
	}
	
	public BattleEnemy GetTartget()
	{
		return nowTarget;
	}
	
	//表情データ変更 01キャラデータ依存
	void ChangeExpression( eMode faceMode )
	{
		// Shifts the face texture along X: 0 for Idle, 0.3 for Damage, 0.6 for Attack. Other modes
		// leave the face as it is.
		switch ( faceMode ) {
		case eMode.Idle:
			modelRootCtr.SetTexutuerOffset("face (Instance)", new Vector2(0.0f,0.0f) );
			break;
		case eMode.Attack:
			modelRootCtr.SetTexutuerOffset("face (Instance)", new Vector2(0.6f,0.0f) );
			break;
		case eMode.Damage:
			modelRootCtr.SetTexutuerOffset("face (Instance)", new Vector2(0.3f,0.0f) );
			break;
		default:
			break;
		}
	}

	//フリックで次のターゲットを選択
	public void ChangeFlickTarget( TouchInput.eFlickDir flickDir )
	{
		// Flick changes of target are ignored while BattleManager reports a lock.
		if ( SingletonMonoBehaviour<BattleManager>.Instance.IsLock() )
		{
			return;
		}
		
		nowTarget = SingletonMonoBehaviour<BattleEnemyManager>.Instance.ChangeFlickTarget( flickDir , nowTarget , attackRange );
	}

	/// <summary>
	/// アニメーションデータインスタンス化
    /// モーションIDから基本モーションと武器モーションを再生
	/// </summary>
	/// <param name="actionName">Action name.</param>
    /// <param name="motionCombo">Action name.</param>
	public void PlayMotion( System.Action animEndCallback , string actionName , int motionCombo = 0 )
	{
		// Plays the named motion for the equipped weapon at combo hit 0.
		motionCtr.PlayMotion( animEndCallback , actionName , equipWeaponType, 0 );
	}
	
	/// <summary>
	/// Idleのアニメーション再生
	/// </summary>
	public void IdleAnimPlay()
	{
		//モーション再生
		motionCtr.PlayMotion( null , "Idle" , equipWeaponType, 0 );
		
		// The Shield also plays its own idle weapon animation at the speed of the Idle motion.
		if ( equipWeaponType == (byte)Configuration.eWeaponCd.Shield ) {
			float animSpeed = motionCtr.GetAnimSpeed("Idle", equipWeaponType, 0);
			modelRootCtr.PlayWeaponAnim( sexCd , Configuration.eActionCd.idle , equipWeaponType , 0 , animSpeed , WrapMode.Once );
		}
	}


	public override IEnumerator Forward( List<BattleChara> targetList , float offset , bool isInitPos = false )
	{
		// The character is marked away from its start position unless isInitPos is passed, which
		// later triggers Back requests.
		inInitPosFlag = isInitPos;

		motionCtr.PlayMotion( null , "Forward" , equipWeaponType, 0 );

		bool isPlaying = true;
		var hash = new Hashtable();
		hash["target"] = nowTarget;
		hash["offset"] = offset;
		// The move goal is nowTarget, not the list argument; the coroutine yields until actionCtr
		// reports arrival.
		actionCtr.Forward( hash , () =>
		{
			isPlaying = false;
		} );

		while ( isPlaying ) {
			yield return null;
		}
	}
	
	//ターゲットのほうを見る
	public void LookAt()
	{
		Transform target = nowTarget.model.transform;
		//モデルをターゲットの方を見させる
		model.transform.LookAt( target, Vector3.up );
	}

	//武器交換
	IEnumerator ChangeWeaponAnim( BattleCard newCard )
	{
		// The weapon change effect is shown and, when the card has a right weapon model, both
		// models are swapped; the coroutine then waits one frame.
		changeWeaponEff.SetActive( true );
		if ( newCard.rightWeaponModel != null ) {
			modelRootCtr.SetWeapon( newCard.rightWeaponModel , newCard.leftWeaponModel );
		}
		yield return null;
	}

	IEnumerator BackAnimWait( Action callback = null )
	{
		// Walks back, waits at least one frame until actionCtr reports arrival, faces the origin,
		// marks the start position, and runs the callback.
		bool movemove = true;

		//初期位置に戻るまでのモーションを実行
		motionCtr.PlayMotion( null , "Back" , equipWeaponType, 0 );

		var hash = new Hashtable();
		hash["initPos"] = initPos;
		
		actionCtr.Back( hash , () =>
		{
			movemove = false;
		} );

		do {
			yield return null;
		}while( movemove );
		
		model.transform.LookAt( Vector3.zero, Vector3.up );
		inInitPosFlag = true;
		
		if ( callback != null ) {
			callback();
		}
	}
	
	void BackAnim()
	{
		//初期位置に戻るまでのモーションを実行
		motionCtr.PlayMotion( null , "Back" , equipWeaponType, 0 );
		
		var hash = new Hashtable();
		hash["initPos"] = initPos;
		
		// Unlike BackAnimWait, this method leaves inInitPosFlag unchanged. Arrival moves ModeBack
		// to End, which sets it, and the walk back is sent over the network.
		actionCtr.Back( hash , () =>
		{
			stateExecutionMode = eStateExecutionMode.End;
		} );

		BattleManager.photon.SendPlayerBack(user_id);
	}
	
	/// <summary>
	/// 強制的に初期位置へ
	/// </summary>
	public void ForcedBackInitPos()
	{
		// Moves the model to initPos at once, with no motion and no network message.
		actionCtr.modelCtr.gameObject.transform.position = initPos;
		inInitPosFlag = true;
	}

	/// <summary>
	/// アーマーブレイク量身発動
	/// </summary>
	public void StartArmorBreak()
	{
		// Ends any attack in progress, then equips the selected card.
		AttackEnd();
		ChangeEquipCard();
	}

	/// <summary>
	/// アーマーブレイク釣り着け完了まで待つ
	/// </summary>
	/// <returns>The production armor break.</returns>
	public IEnumerator ProductionArmorBreak( Action callback )
	{
		// Yields at least one frame, then until the state is Idle, and then runs the callback.
		do {
			yield return null;
		}while( nowState != eMode.Idle );

		if ( callback != null ) {
			callback();
		}
	}
	
	public void OnceFlash()
	{
		// Every card flashes once and gets a full energy charge.
		foreach(var card in battleCards)
		{
			card.OnceFlash();
            card.AllEnergyCharge(true);
		}
	}

	
	/// <summary>
	/// フリックマーカー表示
	/// </summary>
	public void DispCardTapMarker()
	{
		// Tap markers appear on cards that have data, their motion starts once, and the attack and
		// guard buttons are disabled while they show.
		dispCardTapMarkerFlag = true;
		
		foreach ( var card in battleCards ) {
			if ( card.data_card == null ) {
				continue;
			}
			
			card.CreateTapMarker();
		}
		
		// A second call while the marker coroutine runs does not start another one.
		if ( moveCardTapCoroutine == null ) {
			moveCardTapCoroutine = MoveCardTapMarker();
			
			StartCoroutine( moveCardTapCoroutine );
		}

		//タップマーカー表示中通常攻撃とガードマーカーは無効化する
		SingletonMonoBehaviour<BattleManager>.Instance.ActiveAttackButton(false);
		SingletonMonoBehaviour<BattleManager>.Instance.ActiveGuardButton(false);
	}

	/// <summary>
	/// フリックマーカー削除判定
	/// </summary>
	public void DeleteCardTapMarker()
	{
		// Does nothing unless markers are showing. Otherwise it removes them, stops their motion
		// and enables the buttons again.
		if ( !dispCardTapMarkerFlag ) {
			return;
		}

		//ここでフリックマーカーを消す
		dispCardTapMarkerFlag = false;
		
		foreach ( var card in battleCards ) {
			if ( card == null ) {
				continue;
			}
			
			card.DeleteTapMarker();
		}

		if ( moveCardTapCoroutine != null ) {
			StopCoroutine( moveCardTapCoroutine );
			moveCardTapCoroutine = null;
		}

		SingletonMonoBehaviour<BattleManager>.Instance.ActiveAttackButton(true);
		SingletonMonoBehaviour<BattleManager>.Instance.ActiveGuardButton(true);
	}

	/// <summary>
	/// Holds the running marker coroutine so it is started once and stopped in DeleteCardTapMarker.
	/// </summary>
	IEnumerator moveCardTapCoroutine = null;
	
	//ゲージが満タンになるとタップ誘導マーカーが上下するためのコルーチン
	IEnumerator MoveCardTapMarker()
	{
		// Alternates a lowering phase of 0.5 s and a raising phase of 0.2 s; value is the 0 to 1
		// progress of the current phase.
		float endTime = 0.0f;
		float cardTaptime = 0.0f;

		float value = 0.0f;

		bool cardTapUp = false;
		while ( true ) {
			cardTaptime += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);

			// endTime starts at 0, so on the first frame, with a positive delta, the division
			// gives infinity. The clamp holds it at 1, and the first switch to raising happens at
			// once.
			value = cardTaptime/endTime;
			if ( value >= 1.0f ) {
				value = 1.0f;
			}

			// A phase switch resets the timer and sets the length of the next phase, while the
			// cards still receive this frame's value.
			if ( cardTapUp ) {
				
				if ( cardTaptime >= endTime ) {
					cardTapUp = false;
					cardTaptime = 0.0f;
					endTime = 0.5f;
				}
				
				foreach ( var card in battleCards ) {
					if ( card == null ) {
						continue;
					}
					
					card.UpMark( value );
				}
			}
			else {
				
				if ( cardTaptime >= endTime ) {
					cardTapUp = true;
					cardTaptime = 0.0f;
					endTime = 0.2f;
				}
				
				foreach ( var card in battleCards ) {
					if ( card == null ) {
						continue;
					}
					
					card.DownMark( value );
				}
			}
			
			yield return null;
		}
	}

    /// <summary>
    /// 波が終わったので回転を止める
    /// </summary>
    public void WaveEnd()
    {
        ChangeAllAccept(false, BattleCard.eAcceptType.Normal);
        cardUpdateStop = true;
    }

    /// <summary>
    /// 波から戻ってきたので再開させる
    /// </summary>
    public void BattleResumption()
    {
        ChangeAllAccept(true, BattleCard.eAcceptType.Normal);
        cardUpdateStop = false;
    }

	/// <summary>
	/// UpdateViolationCount gives these points: 1 for EnemyAttackDamage and the first two shield
	/// hits, 2 for EnemyAttackGuard, EnemySkillAttackDamage and EnemySkillDebuff, 3 for the
	/// just-guard and skill guard types, and 2 plus a boost for the third shield hit.
	/// </summary>
	public enum eViolationType
	{
		EnemyAttackDamage,			//加害：敵の通常攻撃ダメージ
		EnemyAttackGuard,           //加害：敵の通常攻撃ガード
		EnemyAttackJustGuard,       //加害：敵の通常攻撃ジャストガード

        EnemySkillAttackDamage,		//加害：敵のスキル攻撃ダメージ
        EnemySkillAttackGuard,		//加害：敵のスキル攻撃ガード
        EnemySkillDebuff,			//加害：敵のスキル効果系ダメージ
        EnemySkillDebuffGuard,      //加害：敵のスキル効果系ガード

        ShieldAttackFirst,			//加害：ガード1段目
        ShieldAttackSecond,			//加害：ガード2段目
		ShieldAttackThird,			//加害：ガード3段目
	}

    /// <summary>
    /// プレイヤー専用のセーブ
    /// </summary>
	public override Dictionary<string, object> Save()
	{
		// The base data is extended with cards, combo, position flag, def, equipped index, timers,
		// violation state and any actions, under the keys Resume reads.
		Dictionary<string,object> data = base.Save();

		List<object> cardDataList = new List<object>();
		// One entry is written per slot, with null for empty cards, so Resume can match entries by
		// index.
		for ( int i = 0; i < battleCards.Count; i++ ) {
			if ( !battleCards[i].emptyFlag ) {
				cardDataList.Add( battleCards[i].Save() );
			}
			else {
				cardDataList.Add( null );
			}
		}
		data.Add( "cardList" , cardDataList );
		
		// In Attack or Heal a combo above 0 is stored one lower. For example, 2 during Attack is
		// saved as 1.
		int combo = motionCombo;
		if ( nowState == eMode.Attack || nowState == eMode.Heal ) {
			if ( combo > 0 ) {
				combo--;
			}
		}
		data.Add( "motionCombo" , combo );
		
		data.Add( "inInitPosFlag" , inInitPosFlag );
		
		data.Add( "def" , def );
		data.Add( "equipCardNum" , equipCardNum );

		data.Add( "damageMotionTime" , damageMotionTime );
		data.Add( "guardjustTime" , guardjustTime );

		data.Add( "acceptIptCdTime" , acceptIptCdTime );
		data.Add( "rejectIptCdTime" , rejectIptCdTime );
        
        data.Add("violationCount", violationCount);
        data.Add("violationTime", violationTime);

		// Actions are written only when present, and Resume checks for each key.
		if ( nowAction != null ) {
			Dictionary<string,object> temp = SaveAction( nowAction );
			//アクションしてたらデータ作成
			data.Add( "nowAction" , temp );
		}

		if ( nextAction != null ) {
			Dictionary<string,object> temp = SaveAction( nextAction );
			//アクションしてたらデータ作成
			data.Add( "nextAction" , temp );
		}
		
		return data;
	}

	/// <summary>
	/// プレイヤー専用のアクションセーブ
	/// </summary>
	/// <returns>The action.</returns>
	/// <param name="actionData">Action data.</param>
	Dictionary<string,object> SaveAction( ActionList actionData )
	{
		// The card is stored by number and the target by enemy number, which is omitted when there
		// is no target. The effect and target list are not stored.
		Dictionary<string,object> data = new Dictionary<string, object>();
		
		data.Add( "useCard_cardNo" , actionData.useCard.cardNo );
		if (actionData.mainAttackTarget != null) {
			data.Add( "mainAttackTarget_number" , actionData.mainAttackTarget.number );
		}
		data.Add( "atkEndFlag" , actionData.atkEndFlag );
		data.Add( "skillFlag" , actionData.skillFlag );
		
		return data;
	}

	/// <summary>
	/// 魔法発動
	/// </summary>
	void StartViolation()
	{
		// Every non-empty card enters violation mode.
		foreach ( var card in battleCards ) {
			if ( card.emptyFlag ) {
				continue;
			}
			
			card.StartViolation();
		}
	}
	
	/// <summary>
	/// 魔法発動の演出
	/// </summary>
	void StartViolationEffect()
	{
		//バイオレーションしたらフルスクリーンエフェクト出す
		SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateVtCutIn( (obj)=>{
			// The cut-in is attached under the object tagged UICamera and moved to local y -200.
			if ( obj != null ) {
				GameObject uiCamera = GameObject.FindGameObjectWithTag( "UICamera" );
				
				GameObject cutInObj = Instantiate( obj ) as GameObject;
				Util.Attach( uiCamera , cutInObj );

				Vector3 pos = cutInObj.transform.localPosition;
				pos.y = -200;
				cutInObj.transform.localPosition = pos;
			}
		} );

		StartCoroutine( ResourcesLoad.LoadEffect( "ef_vt" , ( key , obj ) =>
		{
			resKeys.Add(key);
			if ( obj != null ) {
				// A new violation effect replaces any one still showing, and it is attached to the
				// model root.
				if ( violationEffObj != null ) {
					Destroy( violationEffObj );
					violationEffObj = null;
				}

				violationEffObj = Instantiate( obj ) as GameObject;
				Transform t = violationEffObj.transform;
				t.parent = modelRootCtr.rootTrans;
				t.localPosition = Vector3.zero;
				t.localScale = Vector3.one;
			}
		} ) );

		// The start of the violation is sent over the network.
		BattleManager.photon.SendPlayerVT( user_id , true );
	}
	
	/// <summary>
	/// The one live violation effect, destroyed when a new one loads or the violation ends.
	/// </summary>
	GameObject violationEffObj;
	/// <summary>
	/// 魔法発動終わり演出
	/// </summary>		
	void EndViolationEffect()
	{
		// Cards leave violation mode, the effect is removed, and the end is sent over the network.
		foreach ( var card in battleCards ) {
			if ( card.emptyFlag ) {
				continue;
			}
			
			card.EndViolation();
		}

		if ( violationEffObj != null ) {
			Destroy( violationEffObj );
			violationEffObj = null;
		}

		BattleManager.photon.SendPlayerVT( user_id , false );
	}

	public override uint GetBaseAtk()
	{
		// Base stats come from the equipped card and the current def.
		return equipCard.atk;
	}

	public override uint GetBaseDef()
	{
		return def;
	}

	public override float GetBaseSpd()
	{
		return (float)equipCard.energy;
	}

    /// <summary>
    /// バイオレーションゲージ加算
    /// </summary>
    /// <param name="vt"></param>
    public void UpdateViolationCount(eViolationType vt)
    {
        //ViolationTime中は加算しない
        if ( IsViolationTime() ) {
            return;
        }

        // Nothing is added during a violation.
        int point = 0;

        switch (vt)
        {
            case eViolationType.EnemyAttackDamage: point = 1; break;
            case eViolationType.ShieldAttackFirst: point = 1; break;
            case eViolationType.ShieldAttackSecond: point = 1; break;
            case eViolationType.ShieldAttackThird: point = 2 + playerAbility.ThirdAtkViorationPointBoost( equipCard.data_card.mst.action_cd ); break;

            case eViolationType.EnemyAttackGuard: point = 2; break;
            case eViolationType.EnemySkillAttackDamage: point = 2; break;
            case eViolationType.EnemySkillDebuff: point = 2; break;

            case eViolationType.EnemyAttackJustGuard: point = 3; break;
            case eViolationType.EnemySkillAttackGuard: point = 3; break;
            case eViolationType.EnemySkillDebuffGuard: point = 3; break;

            default:
                point = 0;
                break;
        }

        // The gauge is clamped to 0 to VT_POINT_MAX. For example, 19 plus 3 gives 20.
        violationCount = Mathf.Clamp(violationCount + point, 0, VT_POINT_MAX);
        violation.UpdateViolationPoint(violationCount);
    }

	/// <summary>
	/// 魔法発動
	/// </summary>
	public float StartViolationTime()
    {
		// The highest tier the gauge reaches sets violationTime. For example, 17 reaches
		// VT_POINT_L and gives 30 s.
		if ( violationCount >= VT_POINT_MAX ) {
			violationCount -= VT_POINT_MAX;
			violationTime = VT_TIME_MAX;
		}
		else if ( violationCount >= VT_POINT_L ) {
			violationCount -= VT_POINT_L;
			violationTime = VT_TIME_L;
		}
		else if ( violationCount >= VT_POINT_M ) {
			violationCount -= VT_POINT_M;
			violationTime = VT_TIME_M;
		}
		else if ( violationCount >= 5 ) {
			violationCount -= 5;
			violationTime = VT_TIME_S;
		}
		// The gauge is then set to 0 and shown, and the chosen time is passed to the violation
		// display.
		violationCount = 0;
        violation.UpdateViolationPoint(violationCount);

		// Cards and effects start after the display, and the granted time is returned.
		violation.StartViolation( violationTime );

        StartViolation();
        //カード側を魔法状態にすることと演出を行う
        StartViolationEffect();
		return violationTime;
	}

    /// <summary>
    /// 魔法発動中かどうか
    /// </summary>
    /// <returns></returns>
    public bool IsViolationTime()
    {
        // Any remaining time above 0 counts as an active violation.
        return violationTime > 0 ? true : false;
    }

	/// <summary>
	/// 魔法発動中の残り時間を返す
	/// </summary>
	/// <returns>The viortion time remaining.</returns>
	public float GetViorationTimeRemaining()
	{
		return violationTime;
	}

    /// <summary>
    /// 魔法発動中の時間加算
    /// </summary>
    private void UpdateViolationTime()
    {
        //バイオレーション時間を減らす
        violationTime -= TimeManager.deltaTime;
        // Runs once when the time drops below 0. It ends the display, zeroes the time and gauge,
        // and ends the effects.
        if (violationTime < 0)
        {
            violation.EndViolation();
            violationTime = 0;

            //下一度だけ呼ばれる
            violationCount = 0;
            violation.UpdateViolationPoint(violationCount);
            //演出の終了
            EndViolationEffect();
        }
    }

    /// <summary>
    /// 魔法発動を押していいか判定
    /// </summary>
    /// <returns></returns>
    public bool CheckUseViolationTime()
    {
        //魔法発動中ではなく、ゲージが5以上あるなら発動可能
        if (violationCount >= 5 && !IsViolationTime() )
        {
			// A violation can be started with a gauge of 5 or more when none is active.
			return true;
		}
        else{
			return false;
        }
    }
    
	/// <summary>
	/// バイオレーションゲージ表示非表示
	/// </summary>
	/// <param name="active">Active.</param>
    public void ViolationActive( bool active )
    {
        violation.Active( active );
	}

	public GameObject GetViolationObject()
	{
		return violation.gameObject;
	}

	/// <summary>
	/// チュートリアル魔法発動可能状態
	/// </summary>
    public void TutoViolationCountSet()
    {
        // Raises the gauge to 5 when it is lower, so the tutorial can start the first tier.
        if (violationCount < 5)
        {
            violationCount = 5;
            violation.UpdateViolationPoint(violationCount);
        }
    }
    /// <summary>
    /// 現在の魔法発動ステップ
    /// </summary>
    /// <returns></returns>
    public int GetViolationStep()
    {
        // Returns the tier from 0 to 4 that the gauge reaches. For example, 12 gives 2.
        int nowStep = 0;

        if ( violationCount >= VT_POINT_MAX ) {
            nowStep = 4;
        }
        else if (violationCount >= VT_POINT_L ) {
            nowStep = 3;
        }
        else if (violationCount >= VT_POINT_M ) {
            nowStep = 2;
        }
        else if (violationCount >= 5 ) {
            nowStep = 1;
        }

        return nowStep;
    }

	/// <summary>
	/// 現在の魔法発動可能ステップの秒数
	/// </summary>
	/// <returns>The view step violation second.</returns>
    public float GetViolationNowStepSecond()
    {
        // Returns the seconds the current gauge would grant. For example, 12 gives VT_TIME_M, 20
        // s, and below 5 it gives 0.
        float ret = 0.0f;

        if ( violationCount >= VT_POINT_MAX ) {
            ret = VT_TIME_MAX;
        }
        else if (violationCount >= VT_POINT_L ) {
            ret = VT_TIME_L;
        }
        else if (violationCount >= VT_POINT_M ) {
            ret = VT_TIME_M;
        }
        else if (violationCount >= 5 ) {
            ret = VT_TIME_S;
        }

        return ret;
    }
}
