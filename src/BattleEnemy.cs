/*
 * Runs one enemy in a Unity battle as a per-frame state machine on top of BattleChara's state
 * list. Initialize binds the enemy's master rows to its motion and action controllers, its UI
 * gauges, a trait-rule component and up to two skills. ActionUpdate then drains a speed gauge and
 * a guard gauge; an empty speed gauge starts OnAttack or OnSkill, and an empty guard gauge can
 * start OnGuard. Each action runs as a chain of animation callbacks from actionCtrl that ends in
 * AttackEnd or SkillEnd, which return the enemy to Idle or Back. In online play, only the owning
 * client (isMine) drives timers, and state changes are mirrored through BattleManager.photon Send
 * calls; overloads that take isSend=false apply received changes without sending them again. Two
 * trait lists alternate through EnemyTraitSwitch, which sets stat bonuses and per-weapon avoid or
 * resist bits, and Save/Resume persist the gauge state for a mid-battle resume.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hashtable = System.Collections.Hashtable;

/// <summary>
/// Subclass of BattleChara. Most mutable state lives in private fields that the state handlers, the
/// animation callbacks and the network mirror all share.
/// </summary>
public class BattleEnemy : BattleChara
{
	/// <summary>
	/// ボス戦爆発起動時間
	/// </summary>
	private static float BOSS_EXPLOSION_WAIT_TIME = 1.3f;
	
	/// <summary>
	///  遠距離/回避 
	/// </summary>
	/// <remarks>
	/// 大剣攻撃回避
	/// </remarks>
	private static uint LARGESOWRD_ATTACK_AVOID = 0x00000001;

	/// <summary>
	///  遠距離/回避 
	/// </summary>
	/// <remarks>
	/// AX攻撃回避
	/// </remarks>
	private static uint AX_ATTACK_AVOID         = 0x00000002;

	/// <summary>
	///  遠距離/回避 
	/// </summary>
	/// <remarks>
	/// SPEAR攻撃回避
	/// </remarks>
	private static uint SPEAR_ATTACK_AVOID      = 0x00000004;

	/// <summary>
	///  遠距離/回避 
	/// </summary>
	/// <remarks>
	/// LONGSOWRD攻撃回避
	/// </remarks>
	private static uint LONGSOWRD_ATTACK_AVOID  = 0x00000008;

	/// <summary>
	///  遠距離/回避 
	/// </summary>
	/// <remarks>
	/// BOW攻撃回避
	/// </remarks>
	private static uint BOW_ATTACK_AVOID		= 0x00000010;

	/// <summary>
	///  遠距離/回避 
	/// </summary>
	/// <remarks>
	/// SHIELD攻撃回避
	/// </remarks>
	private static uint SHIELD_ATTACK_AVOID	    = 0x00000020;

	/// <summary>
	///  遠距離/回避 
	/// </summary>
	/// <remarks>
	/// STAFF攻撃回避
	/// </remarks>
	private static uint STAFF_ATTACK_AVOID	    = 0x00000040;

	/// <summary>
	///  遠距離/耐性 
	/// </summary>
	/// <remarks>
	/// 大剣攻撃耐性
	/// </remarks>
	private static uint LARGESOWRD_ATTACK_RESIST  = 0x00000080;

	/// <summary>
	///  遠距離/耐性
	/// </summary>
	/// <remarks>
	/// AX攻撃耐性
	/// </remarks>
	private static uint AX_ATTACK_RESIST          = 0x00000100;

	/// <summary>
	///  遠距離/耐性
	/// </summary>
	/// <remarks>
	/// SPEAR攻撃 耐性
	/// </remarks>
	private static uint SPEAR_ATTACK_RESIST       = 0x00000200;

	/// <summary>
	///  遠距離/耐性
	/// </summary>
	/// <remarks>
	/// LONGSOWRD攻撃 耐性
	/// </remarks>
	private static uint LONGSOWRD_ATTACK_RESIST   = 0x00000400;

	/// <summary>
	///  遠距離/耐性
	/// </summary>
	/// <remarks>
	/// BOW攻撃耐性
	/// </remarks>
	private static uint BOW_ATTACK_RESIST		  = 0x00000800;

	/// <summary>
	///  遠距離/耐性
	/// </summary>
	/// <remarks>
	/// SHIELD攻撃 耐性
	/// </remarks>
	private static uint SHIELD_ATTACK_RESIST	  = 0x00001000;

	/// <summary>
	///  遠距離/耐性
	/// </summary>
	/// <remarks>
	/// STAFF攻撃 耐性
	/// </remarks>
	private static uint STAFF_ATTACK_RESIST	      = 0x00002000;

	/// <summary>
	/// アクティブ敵特性CD
	/// </summary>
	public enum eEnemyTraitCd : int
	{
		/// <summary>
		/// UpdateActions compares these values with trait.enemy_trait_type_cd after a byte cast.
		/// Codes 21–27 and 31–37 map one-to-one onto the avoid and resist bit constants, and codes
		/// with no case in UpdateActions are ignored.
		/// </summary>
		None = 0,
		NameParam = 1,					// 敵特性名Param
		Normal = 2,						// 待機敵特性
		Idle = 3,						// 補助敵特性
		SkillChange1 = 4,				// スキル絶対変更1
		SkillChange2 = 5,				// スキル絶対変更2
		SkillSwitch = 6,				// スキル変更
		AtkPowerUp = 7,					// 攻撃力UP
		DefPowerUp = 8,					// 防御力UP
		AtkSpdPowerUp = 9,				// 攻撃速度UP
		MoveSpdPowerUp = 10,			// 移動速度UP
		SkillTurnChange = 11,			// スキル遷移速度変化
		LargeSowrdAttackAvoid = 21,		// 大剣攻撃回避
		AxAttackAvoid = 22,				// AX攻撃回避
		SpearAttackAvoid = 23,			// スピア攻撃回避
		LongSowrdAttackAvoid = 24,		// 長剣攻撃回避
		BowAttackAvoid = 25,			// 弓攻撃回避
		ShieldAttackAvoid = 26,			// 盾攻撃回避
		StaffAttackAvoid = 27,			// 杖攻撃回避
		LargeSowrdAttackResist = 31,	// 大剣攻撃耐性
		AxAttackResist = 32,			// AX攻撃耐性
		SpearAttackResist = 33,			// スピア攻撃耐性
		LongSowrdAttackResit = 34,		// 長剣攻撃耐性
		BowAttackResist = 35,			// 弓攻撃耐性
		ShieldAttackResist = 36,		// 盾攻撃耐性
		StaffAttackResist = 37,			// 杖攻撃耐性
	}
	/// <summary>
	/// 移動モード
	/// </summary>
	public enum eMoveRanksMode : int
	{
		/// <summary>
		/// Advances NoMove → Init (set by CheckAdvance or TurnOnMoveRanks) → Moving (set when
		/// ModeMove starts) → End (set on arrival). Once the mode is End, both of those triggers
		/// refuse to start another advance.
		/// </summary>
		NoMove = 0,        // 移動しない
		Init = 1,          // 前方中央位置に移動開始
		Moving = 2,        // 移動中
		End = 3,		   // 移動終了
	}
	/// <summary>
	/// 配置位置
	/// </summary>
	public enum ePlacement : int	
	{
		/// <summary>
		/// Initialize picks Forward or Rear from the spawn z. Front shares Forward's value, so the
		/// two names compare equal.
		/// </summary>
		Forward = 0,       // 前方
		Rear,              // 後方
		PreForward,        // 前進位置移動中
		Front = Forward,
	}

	public enum eTimerMode : int
	{
		/// <summary>
		/// These values are sent as ints through UpdatePhoton and stored as ints by Save, so
		/// reordering the members changes what transmitted or saved values mean. Only Charge drains
		/// the speed gauge toward an attack; Skill drains it during a skill; Charge and
		/// GuardOnlyCharge drain the guard gauge.
		/// </summary>
		Idle = 0,        // 通常時
		Charge,          // 通常モード
		GuardOnlyCharge, // ガードゲージのみ溜っている（SPEED=0）[※廃止？]
		SPDChargeMAX,    // スピードMAX 
		GuardChargeMAX,  // ガードゲージMAX（ガード=溜った）
		Action,          // 攻撃動作中
		ActionEnd,       // 攻撃動作が終わって、通常にできる状態
		Skill,           // 必殺技動作中
		Stop,            // 止めるとき、ここじゃないかも
		Wait,            // 待機するとき
	}

	public enum eFlinchState : int
	{
		/// <summary>
		/// NoCheck means the next hit always knocks back and moves the state to Over. In Over,
		/// later hits knock back with probability knockbackRate percent. SuperArmor blocks
		/// knockback; ActTimerUpdate sets it when a gauge empties, and ModeIdle clears it back to
		/// NoCheck on entry.
		/// </summary>
		NoCheck = 0,      // 判定していない状態
		Over,             // 、ひるみ判定で勝利
		SuperArmor,       // 、ひるみ判定で敗北→以降はスーパーアーマー状態
	}

	/// <summary>
	/// Created in Initialize. Many methods call it with no null check, so Initialize has to run
	/// before any update, damage or resume call.
	/// </summary>
	private BattleEnemyGauge enemyGauges;
	private BattleTraitName enemyTraitName;
	private bool isSelectTarget;
	/// <summary>
	/// Armor-break points gathered by AddBreakPoint. ArmorBreak resets it to 0 when it reaches
	/// break_limit.
	/// </summary>
	private float breakCount;
	private mst_apear_enemy data_enemy;
	private mst_enemy master_enemy;
	private mst_enemy_skill active_master_enemy_skill;
	private mst_enemy_skill master_enemy_skill1;
	private mst_enemy_skill master_enemy_skill2;
	private bool bossFlag;
	private IEnumerator actAnimIEnr;
	private BoxCollider boxCollider;
	/// <summary>
	/// While this is true, ActionUpdate returns at once, freezing both the gauges and the break
	/// countdown.
	/// </summary>
	private bool skillDamageWaitFlag;
	/// <summary>
	/// Delay in seconds returned by BattleEnemyManager.CheckSimultaneousAttack. ModeWait counts it
	/// down before a queued attack or skill starts.
	/// </summary>
	private float waitTime;
	/// <summary>
	/// Points at skill1 or skill2, and is null when the enemy has no first skill.
	/// AvsoluteSkillSiwtch and ActiveSkillSwitch swap it.
	/// </summary>
	public BattleEnemySkill activeSkill;
	private BattleEnemySkill skill1;
	private BattleEnemySkill skill2;
	/// <summary>
	/// The attack or skill in progress, or null between actions. AttackHit and
	/// GetCreateEffectTargetList read its first target.
	/// </summary>
	private AttackList nowAction;
	private float guardTime;
	private eMoveRanksMode moveRanksMode;
	private GameObject targetMarkObj;
	/// <summary>
	/// The time left on the current armor break. ArmorBreakWait counts it down from breakTime, and
	/// it drives the break gauge while broken.
	/// </summary>
	private float restBreakTime;
	private float breakTime;
	/// <summary>
	/// The destination of the forward advance. ModeMove sets it only while moveRanksMode is Init,
	/// so re-entering Move keeps the same goal.
	/// </summary>
	private Vector3 moveInitPos;
	private ePlacement _placement;
	private eTimerMode _timerMode;
	private eFlinchState _flinchState;
	public BattleAttackEffect normalAttackEffect;
	/// <summary>
	/// Trait bonuses, all zeroed by ResetExtParamater. ext_atk is added to atk when damage is
	/// computed, ext_def and ext_breakdef feed the def property, and ext_atk_speed shortens speed.
	/// </summary>
	private uint ext_atk;
	private uint ext_def;
	private uint ext_breakdef;
	private float ext_atk_speed;
	private float ext_move_speed;
	/// <summary>
	/// Set by a SkillSwitch trait. SkillEnd then swaps the active skill after each skill use.
	/// </summary>
	private bool isSkillSwitch;
	/// <summary>
	/// The number of speed-gauge fills needed before the skill fires. It is -1 when there is no
	/// first skill, and a SkillTurnChange trait can override it.
	/// </summary>
	private int skill_turn;
	private int active_skill_default_turn;
	private BETraitRuleBase enemyTraitRule;
	/// <summary>
	/// Raised by damage or by dead-count trait checks. ModeIdle consumes it and applies the other
	/// trait list only while the enemy is idle and not advancing.
	/// </summary>
	private bool isTraitChange;
	/// <summary>
	/// Selects which trait list EnemyTraitSwitch applies next. It starts false, so the first call
	/// (from Initialize) applies enemyTrait1, and later calls alternate between the lists.
	/// </summary>
	private bool isFirstActive;
	private string activeTraitName;
	private GameObject traitEffectObj;
	private uint extraStatusFlg;
	private Dictionary<uint, int> extraStatusData;
	private bool isDeadAnimPlay;
	/// <summary>
	/// Makes sure the death callback in Dead drops items at most once.
	/// </summary>
	private bool isDrop;
	private GameObject armorBreakEffectObj;
	private bool animPlaying;
	private List<mst_enemy_trait> enemyTrait1 = new List<mst_enemy_trait>();
	private List<mst_enemy_trait> enemyTrait2 = new List<mst_enemy_trait>();
	/// <summary>
	/// Keys of every resource loaded by this enemy's effect loaders. OnDestroy unloads them and
	/// skips any zero key.
	/// </summary>
	private List<ulong> resKeys = new List<ulong>();


	public int number { get; set; }
	/// <summary>
	/// The setter silently drops writes on a non-owning client. There the value changes only
	/// through UpdatePhoton, which writes the backing field directly.
	/// </summary>
	public eTimerMode timerMode {                               // 止める為の処理、stateExecutionMode とは別
		get { return _timerMode; }
		private set { if ( isMine ) { _timerMode = value; } }
	}
	/// <summary>
	/// Writes are dropped on a non-owning client, like timerMode. OnKnockBack and UpdatePhoton set
	/// the backing field directly.
	/// </summary>
	public eFlinchState flinchState {                           // やられ
		get { return _flinchState; }
		private set { if ( isMine ) { _flinchState = value; } }
	}
	public ulong aim_user_id { get; private set; }				// ターゲットユーザーID
	public ulong mst_enemy_id{ get { return data_enemy.mst_enemy_id; } }
	public bool inInitPosFlag { get; set; }

	public BattleEnemyMotionControl motionCtr;					// アニメーション処理
	public BEActionCtrl actionCtrl;								// アニメーション補助処理
	public bool breakFlag { get; set; }							// ガードブレイクしているか否か
	public uint atk{ get { return data_enemy.atk; } }
	/// <summary>
	/// Switches to break_def plus ext_breakdef while the armor is broken, so defense can change
	/// mid-fight as breakFlag toggles.
	/// </summary>
	public uint def{ get { return breakFlag ? data_enemy.break_def + ext_breakdef : data_enemy.def + ext_def; } }
	public byte attr { get { return master_enemy.element_cd; } }
	public uint mana { get { return data_enemy.get_mana; } }
	public uint zill { get { return data_enemy.get_zill; } }
	public uint exp { get { return data_enemy.get_exp; } }
	public byte treasure_rarity { get { return data_enemy.drop_rarity_cd; } }
	public uint break_limit { get { return master_enemy.armor_break_gauge; } }
	public uint knockback_rate { get { return master_enemy.knockback_rate; } }
	public byte size_cd { get { return 1; } }
	/// <summary>
	/// The charge time for one attack. For example, attack_speed 4 with an AtkSpdPowerUp of 25
	/// gives ext_atk_speed 1, so speed is 3, and the gauge empties after 3 seconds at a speed
	/// multiplier of 1.
	/// </summary>
	public float speed { get { return master_enemy.attack_speed - ext_atk_speed; } }		// 攻撃する間隔
	public float move_speed { get { return master_enemy.move_speed; } }						// 前進移動ModeのT値
	public float guard_speed { get { return master_enemy.guard_speed;} }					// スピード
	public ulong skill_id1 { get { return master_enemy.enemy_skill_id1; } }					// 必殺技ID1
	public ulong skill_id2 { get { return master_enemy.enemy_skill_id2; } }					// 必殺技ID2
	public uint skill_turn1 { get { return master_enemy.enemy_skill_turn1; } }				// 必殺技使用ターン1
	public uint skill_turn2 { get { return master_enemy.enemy_skill_turn2; } }				// 必殺技使用ターン2
	public float skill_speed { get { return active_master_enemy_skill.speed; } }			// 必殺技スピード
	public ulong unique_id{ get { return data_enemy.enemy_unique_id; } }
	public ulong trait_rule_cd { get { return master_enemy.enemy_trait_rule_cd; } }			// 敵特性発動ルールマスタ

	/// <summary>
	/// Integer division by 10, so mst_enemy_id 1234 gives category 123.
	/// </summary>
	public int category_cd { get { return (int)(master_enemy.mst_enemy_id / 10); } }
	public string enemy_name { get { return master_enemy.enemy_name; } }
	public byte change_in_status_cd { get { return master_enemy.change_in_status_cd; } }
	public uint change_in_status_rate { get { return master_enemy.change_in_status_rate; } }
	public Configuration.eAttackRange attack_range { get { return (Configuration.eAttackRange)master_enemy.attack_range; } }
	
	public ePlacement placement {
		get { return _placement; }
		set { _placement = value; }
	}
	public float nowSpdGauge {
		get; set;
	}
	public float spdGaugeMax {
		get; set;
	}
	public int nowSkillCount {
		get; set;
	}

	public float nowGuardGauge {
		get; set;
	}

	//
	// photon独自実装。
	// PhotonNetwork経由で共通化したいものを切り分けて扱います。
	//
	public override bool isMine {
        // True offline. When connected, it is true only if this enemy's photon object exists and
        // belongs to this client.
        get { return ( !BattleManager.photon.isConnected ) || ( ( null != photon ) && photon.isMine ); }
	}

	public BattleEnemyPhoton photon { get; set; }

	/// <summary>
	/// Teardown order: effects first, then loaded resources, then the network object.
	/// </summary>
	void OnDestroy()
	{
		EffectDelete();

		foreach( ulong key in resKeys ) {
			if( 0 == key ) { continue; }
			ResourcesLoad.Unload( key );
		}
		
		resKeys.Clear();

		// Only the owning client destroys the networked object, because PhotonNetwork.Destroy acts
		// on objects this client controls.
		if( null != photon && photon.isMine )
		{
			PhotonNetwork.Destroy( photon.gameObject );
			photon = null;
		}
	}

	void Update()
	{
		// If the aimed player is gone (disconnected or removed), the owner picks a new aim using
		// the default random rule.
		if ( null == SingletonMonoBehaviour<BattlePlayerManager>.Instance.GetAimPlayer( aim_user_id ) && isMine ) {
			ChooseAimId( null, -1 );
		}

		// The state handlers run only while battleMode lies between MultiStart and MultiClear
		// inclusive. This relies on the order of BattleManager.eMode.
		if ( SingletonMonoBehaviour<BattleManager>.Instance.battleMode >= BattleManager.eMode.MultiStart &&
			SingletonMonoBehaviour<BattleManager>.Instance.battleMode <= BattleManager.eMode.MultiClear) {
			switch ( nowState ) {
			case BattleChara.eMode.Idle:			ModeIdle();				break;
			case BattleChara.eMode.Move:			ModeMove();				break;
			case BattleChara.eMode.Guard:			ModeGuard();			break;
			case BattleChara.eMode.Damage:			ModeDamage();			break;
			case BattleChara.eMode.Attack:			ModeAttack();			break;
			case BattleChara.eMode.Swing:			ModeSwing();			break;
			case BattleChara.eMode.Back:			ModeBack();				break;
			case BattleChara.eMode.Skill:			ModeSkill();			break;
			case BattleChara.eMode.Wait:			ModeWait();				break;
			case BattleChara.eMode.ActionInability:
				// ActionInability receives the current inability result so the handler can leave
				// the state as soon as the condition clears.
				bool actionInabilityFlag = changeInStateMgr.ActionInabilityCheck();
				ModeActionInability( actionInabilityFlag );
				break;
			}
		}
	}

	private void EffectDelete()
	{
		// Detached before Destroy so the effect leaves the model's hierarchy at once;
		// GameObject.Destroy only takes effect at the end of the frame.
		if ( traitEffectObj != null ){
			traitEffectObj.transform.parent = null;
			GameObject.Destroy( traitEffectObj );
			traitEffectObj = null;
		}
		
		if ( armorBreakEffectObj != null ){			
			armorBreakEffectObj.transform.parent = null;
			GameObject.Destroy( armorBreakEffectObj );
			armorBreakEffectObj = null;			
		}

		if ( activeSkill != null ) {
			activeSkill.DestroyEffect();
		}
	}

    //
    // 中身はBattleManager関連から呼ぶだけ。
    //
	public void Delete() { 
		GameObject.Destroy( base.gameObject );
	}

	public void Initialize( mst_apear_enemy dataEnemy, mst_enemy masterEnemy, int num, bool boss_flag )
	{
		// Order matters here. The data rows must be set first because nearly every property reads
		// them, and extraStatusData must exist before EnemyTraitSwitch clears and fills it.
		data_enemy = dataEnemy;
		master_enemy = masterEnemy;
		number = num;

		isSelectTarget = false;				// ターゲットフラグ初期化
		inInitPosFlag = true;				// 初期位置中フラグ初期化
		breakCount = 0;						// ガード破壊ゲージ初期化
		nowAction = null;					// 行動内容
		waitTime = 0.0f;					// 度の行動時間だけ待機するか
		moveRanksMode = eMoveRanksMode.NoMove;
		normalAttackEffect = null;
		isSkillSwitch = false;				// スキル変動フラグ
		extraStatusFlg = 0;
		extraStatusData = new Dictionary<uint, int>();
		aim_user_id = 0;					// ターゲットユーザーID

		// Enemies spawned at least 3 units in front of FORWARD_BORDERLINE (at smaller z) start
		// Forward, and the rest start Rear.
		if( dataEnemy.position.z <= Configuration.FORWARD_BORDERLINE - 3 ) {
			placement = ePlacement.Forward;
		} else {
			placement = ePlacement.Rear;
		}

		// Both controllers are found by type name on the model root. Initialize fails if either
		// component is missing.
		motionCtr = modelRootCtr.GetComponent( "BattleEnemyMotionControl" )as BattleEnemyMotionControl;
		motionCtr.Initialize( this, modelRootCtr );

		actionCtrl = modelRootCtr.GetComponent( "BEActionCtrl" )as BEActionCtrl;
		actionCtrl.Initialize( modelRootCtr, this, master_enemy.model_name);

		GameObject enemyGaugesObj = SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateEenemyGauge( gaugeTrans );
		enemyGauges	= enemyGaugesObj.GetComponent<BattleEnemyGauge>();
	
		// Sets up the base character with the HP gauge, then starts at full HP (current equals max
		// from data_enemy.hp).
		Initialize( enemyGauges.hpGauge );
		uint nMaxHp = data_enemy.hp;
		uint nCurrentHp = data_enemy.hp;
		SetHP( nCurrentHp, nMaxHp );


		// The touch handler is bound by method name, so renaming OnTouchEnemy silently breaks
		// tapping the enemy.
		boxCollider = modelRootCtr.SetBoxCollider( new EventDelegate( this, "OnTouchEnemy" ) );
		bossFlag = boss_flag;

		// The rule component is chosen by name: a trait_rule_cd of 3 adds BETraitRule_3. When that
		// yields no component, the plain BETraitRuleBase is added instead.
		string className = string.Format( "BETraitRule_{0}", trait_rule_cd );
		enemyTraitRule = modelRootCtr.gameObject.AddComponent( className ) as BETraitRuleBase;
		if( enemyTraitRule == null ) {
			enemyTraitRule = modelRootCtr.gameObject.AddComponent( "BETraitRuleBase" ) as BETraitRuleBase;
		}

		enemyTraitRule.SetupInit( this, master_enemy.enemy_trait_rule_param );

		List<mst_enemy_trait> enemyTraitList = Global.master<mst_enemy_trait>().list;
		foreach (mst_enemy_trait trait in enemyTraitList) {
			// Because of the else-if, a master row whose id matches both trait ids goes only into
			// the first list.
			if ( trait.enemy_trait_id == master_enemy.enemy_trait_id1 ) {
				enemyTrait1.Add( trait );
			} else if ( trait.enemy_trait_id == master_enemy.enemy_trait_id2 ) {
				enemyTrait2.Add( trait );
			}
		}

		SetTrait();

		GameObject traitNameObj = SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateTraitName( traitNameTrans );
		enemyTraitName = traitNameObj.GetComponent<BattleTraitName>();

		// Applies enemyTrait1. isInit=true suppresses the trait name and anger effect at spawn. It
		// must run after enemyGauges exists, because an AtkSpdPowerUp trait updates the speed
		// gauge.
		EnemyTraitSwitch( true );

		skill_turn = 0;

		// A zero skill id means no skill. skill_turn then becomes -1 and activeSkill stays null,
		// so ActTimerUpdate only ever attacks.
		if( master_enemy.enemy_skill_id1 != 0 ) {
			master_enemy_skill1 = Global.master<mst_enemy_skill>()[skill_id1];
			active_skill_default_turn = (int)skill_turn1;
			skill_turn = active_skill_default_turn;

			skill1 = gameObject.AddComponent( "BattleEnemySkill" ) as BattleEnemySkill;
			skill1.Initalize( this, master_enemy_skill1, modelRootCtr, SkillHit, SkillEnd, actionCtrl.GetSkill1HitCount() );
		} else {
			master_enemy_skill1 = null;
			skill_turn = -1;
		}
		// The first skill is active by default, and SkillChange traits may already have changed
		// activeSkill during EnemyTraitSwitch above; this assignment overwrites that choice.
		active_master_enemy_skill = master_enemy_skill1;
		activeSkill = skill1;

		if( master_enemy.enemy_skill_id2 != 0 ) {
			master_enemy_skill2 = Global.master<mst_enemy_skill>()[skill_id2];
			skill2 = gameObject.AddComponent( "BattleEnemySkill" ) as BattleEnemySkill;
			skill2.Initalize( this, master_enemy_skill2, modelRootCtr, SkillHit, SkillEnd, actionCtrl.GetSkill2HitCount() );
		} else {
			master_enemy_skill1 = null;
		}

		// speed already includes any ext_atk_speed from the first trait list, so the starting
		// gauge reflects the trait.
		spdGaugeMax = speed;//最大値
		nowSpdGauge = spdGaugeMax;//初期ゲージ量
		nowSkillCount = 0;//必殺技ターン経過
		nowGuardGauge = guard_speed;//ガードゲージ量
		timerMode = eTimerMode.Idle;//止めるとき、ここじゃないかも

		//ゲージの数値
		enemyGauges.Initialize(spdGaugeMax, nowSpdGauge, skill_turn, nowSkillCount, break_limit, breakCount, attr);
		
		// Asynchronous load of the normal-attack effect. Its name is built from the model and a
		// two-digit attribute, so model abc with attr 3 loads efe_abc03_atk. normalAttackEffect
		// stays null until the load returns an object.
		StartCoroutine(ResourcesLoad.LoadEnemyEffect( "efe_" + master_enemy.model_name + attr.ToString("00") + "_atk",
			(key, obj) =>
			{
				// The key is recorded even when obj is null, so OnDestroy can still release it.
				resKeys.Add( key );
				if (obj != null) {
					GameObject item = Instantiate(obj) as GameObject;
					Transform itemTrans = item.transform;
					itemTrans.parent = modelRootCtr.rootTrans;
					itemTrans.localPosition = Vector3.zero;
					Vector3 angle = modelRootCtr.baseTrans.localEulerAngles;
					// Only the x rotation is kept, taken as the negative of the base transform's
					// local x, and y and z are zeroed.
					angle.x = -angle.x;
					angle.y = 0;
					angle.z = 0;
					itemTrans.localEulerAngles = angle;
					itemTrans.localScale = Vector3.one;

					normalAttackEffect = item.GetComponent( "BattleAttackEffect" ) as BattleAttackEffect;
				}
			} ));

		// The marker arrives through a callback. SetActiveTargetMarkFlag null-checks
		// targetMarkObj, so selecting before it exists does nothing.
		SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateTargetMarker( modelRootCtr.baseTrans, GetTopPosition(),
			(GameObject obj)=>	{
				targetMarkObj = obj;
			});

		IdleAnimPlay();
		// The gauges and target mark stay hidden until a caller activates the UI.
		ActiveUI( false );
	}

	public void InitPhoton() {
        // 一旦自分しかPhotonNetworkにぶら下がっていない。
		if( BattleManager.photon.isConnected && BattleManager.photon.isMaster ) {
			BattleEnemyPhoton.CreateEnemyPhoton( unique_id );
		}
	}

	public void UpdatePhoton( float spdMax, float spdNow, int nowSCnt, float nowGuard
		, int tmode, int fstate ) {

		// Mirrors the owner's gauges. The timer and flinch backing fields are written directly,
		// because the property setters would drop these writes when isMine is false.
		spdGaugeMax =spdMax;
		nowSpdGauge = spdNow;
		nowSkillCount = nowSCnt;
		nowGuardGauge = nowGuard;
		_timerMode = (eTimerMode)tmode;
		_flinchState = (eFlinchState)fstate;

		enemyGauges.SetSPDGauge( spdGaugeMax, nowSpdGauge );
		enemyGauges.SetSkillGauge( skill_turn, nowSkillCount );
	}
	
	/// <summary>
	/// 敵特性名設定
	/// </summary>
	public void SetTrait()
	{
		// Parents the trait-name transform to the model and places it at the collider top, with no
		// rotation and unit scale.
		traitNameTrans.parent = modelRootCtr.baseTrans;
		traitNameTrans.position = GetTopPosition();
		traitNameTrans.eulerAngles = Vector3.zero;
		traitNameTrans.localScale = Vector3.one;
	}

    //
    // 敵登場
    //
    public void StartProduction( System.Action endCallback )
	{
		model.SetActive( true );
		// Plays the entrance through actionCtrl. The idle motion restarts only when a callback is
		// given.
		actionCtrl.StartProduction(null, () =>
			{
				if (endCallback != null) {
					//待機アニメーション再生
					IdleAnimPlay();

					endCallback();
				}
			}
		);
	}

    //
    // 敵登場（リザルトのリトライ）
    //
    public void ResumeProduction( System.Action endCallback ) {
		model.SetActive( true );

		if (endCallback != null) {
			//待機アニメーション再生
			IdleAnimPlay();
			
			endCallback();
		}
	}

    //
    // バトル開始時（オンライン限定で呼ばれる、PhotonNetwork.isActive==true）
    //
    public void BattleStart() {
		// timerMode is set only on the owner, because the setter checks isMine.
		timerMode = eTimerMode.Charge;

		InitState();
		AddState( BattleChara.eMode.Idle );

		if( isMine ) {
			ChooseAimId( null, -1 );
		}
	}

    //
    // リトライ時
    //
    public void BattleResumeStart() {
		// A resume keeps any saved non-Idle timer mode, and only moves Idle to Charge.
		if( eTimerMode.Idle == timerMode ) {
			timerMode = eTimerMode.Charge;
		}

		if( isMine ) {
			ChooseAimId( null, -1 );
		}

		// Re-enters whatever action was saved. Attack restarts from Start, AttackBack becomes
		// Back, and Skill (or a Wait with a queued Skill) reruns OnSkill. Dying replays the death
		// sequence and its drop, and Dead drops the treasure and hides the model.
		switch( nowState ) {
		case eMode.Attack:
			timerMode = eTimerMode.Action;
			stateExecutionMode = eStateExecutionMode.Start;
			break;
		case eMode.AttackBack:
			AddState( eMode.Back );
			break;
		case eMode.Skill:
			OnSkill();
			break;
		case eMode.Wait:
			if( CheckInState( eMode.Skill ) ) {
				OnSkill();
			}
			break;
		case eMode.Dying:
			StartCoroutine( DeadAnim(() =>
				{
					if ( nowAction != null) {
						nowAction = null;
					}
					
					SingletonMonoBehaviour<BattleManager>.Instance.ItemDrop( modelRootCtr.rootTrans,
					                                                         data_enemy.mst_enemy_id,
					                                                         exp,
					                                                         zill,
					                                                         mana,
					                                                         data_enemy.enemy_unique_id,
					                                                         treasure_rarity
					                                                        );
					SetState( eMode.Dead );
	
					if ( !bossFlag ) {
						DeadEnd();
					}
				} ) );
			break;
		case eMode.Dead:
			SingletonMonoBehaviour<BattleManager>.Instance.DropTreasure( modelRootCtr.rootTrans,
			                                                            data_enemy.mst_enemy_id,
			                                                            data_enemy.enemy_unique_id,
			                                                            treasure_rarity
			                                                           );
			DeadEnd();
			break;
		}
	}

	/// <summary>
	/// 敵アクションアップデート
	/// </summary>
	/// <param name="waitFlag">待機フラグ</param>
	public void ActionUpdate(bool waitFlag)
	{
		// These early returns freeze the gauges while dead, while skillDamageWaitFlag is set, or
		// while the motion is paused.
		if( base.IsDead() ) {
			return;
		}

		if ( skillDamageWaitFlag ) {
			return;
		}

		if ( motionCtr != null && motionCtr.IsPause() ) {
			return;
		}

		// Status effects are ticked before the inability check, so an effect that expires this
		// frame lets the timers run at once.
		changeInStateMgr.ActionUpdateCheck();
		bool actionInabilityFlag = changeInStateMgr.ActionInabilityCheck();

		if ( !actionInabilityFlag && !waitFlag ) {
			ActTimerUpdate();
		}

		// The armor-break countdown runs even while the enemy cannot act or waitFlag is set.
		if ( breakFlag ) {
			ArmorBreakWait();
		}
	}

	/// <summary>
	///  アクションゲージ溜まるタイミング調整
	/// </summary>
	private void ActTimerUpdate()
	{
		// Timers run only on the owner. Other clients receive gauge values through UpdatePhoton.
		if ( disableAttack ) {
			return;
		}

		if( !isMine ) {
			return;
		}

		// チュートリアル中、攻撃停止
		if ( SingletonMonoBehaviour<BattleTutorial>.isInstance &&
		    !SingletonMonoBehaviour<BattleTutorial>.Instance.enemyAttackFlag) {
			return;
		}

		// A spdGaugeMax of 0 disables attack charging. Example: with speed 3, a multiplier of 1
		// and 60 frames per second, the gauge empties after about 180 frames.
		if ( (timerMode == eTimerMode.Charge) && (spdGaugeMax != 0) ) {
			//スピードゲージが溜まっているとき
			float changeMultiplicationSpd = changeInStateMgr.CalcMultiplicatioSpd();
			// The clamp keeps a negative speed multiplier from refilling the gauge.
			float subValue = Mathf.Max( 0.0f, GetMyDeltaTime() * changeMultiplicationSpd );

			nowSpdGauge = nowSpdGauge - subValue;

			if ( nowSpdGauge < 0.0f ) {
				nowSpdGauge = 0.0f;
			}

			// SuperArmor is set before acting, so hits landing during the attack or skill do not
			// flinch. If the enemy cannot act, the previous flinch state is restored.
			if( nowSpdGauge == 0.0f ) {
				eFlinchState tempFlinchState = flinchState;
				if ( flinchState != eFlinchState.SuperArmor ) {
					flinchState = eFlinchState.SuperArmor;
				}
				
				bool actionInabilityFlag = changeInStateMgr.ActionInabilityCheck();
				bool cantAction = ( actionInabilityFlag || CheckActionInability() );
				if ( !cantAction && nowState == eMode.Idle ) {
					// Each empty gauge counts one turn. With skill_turn 3, the first two fills
					// attack and the third fires the skill, and SkillEnd then resets the count to
					// 0.
					nowSkillCount++;
					enemyGauges.SetSkillGauge( skill_turn, nowSkillCount );

					if ( active_master_enemy_skill != null && nowSkillCount >= skill_turn ) {
						OnSkill();
					} else {
						OnAttack();
					}
					// The gauge refills only after an action starts. If the enemy is not Idle but
					// able to act, the gauge stays at 0 and the check repeats every frame until it
					// returns to Idle.
					nowSpdGauge = speed;
				} else if ( cantAction ) {
					flinchState = tempFlinchState;
				}
			}
			enemyGauges.SetSPDGauge( spdGaugeMax, nowSpdGauge );
		}

		if ( (timerMode == eTimerMode.Skill) ) {

			// During a skill, the gauge (refilled by SkillCalcAction) drains by raw delta time
			// with no status multiplier.
			nowSpdGauge = nowSpdGauge - GetMyDeltaTime( );

			if ( nowSpdGauge < 0.0f ) {
				nowSpdGauge = 0.0f;
			}
			enemyGauges.SetSPDGauge( spdGaugeMax, nowSpdGauge );
		}

		if ( (timerMode == eTimerMode.Charge) || (timerMode == eTimerMode.GuardOnlyCharge)){

			//スキルゲージとガードゲージは独立しているので、スピード=0でも、ガードはする
			if( master_enemy.guard_speed != 0 ) {
				nowGuardGauge = nowGuardGauge - GetMyDeltaTime( );

				if ( nowGuardGauge <= 0.0f ) {
					eFlinchState tempFlinchState = flinchState;
					if ( flinchState != eFlinchState.SuperArmor ) {
						flinchState = eFlinchState.SuperArmor;
					}
					
					bool actionInabilityFlag = changeInStateMgr.ActionInabilityCheck();
					bool cantAction = ( actionInabilityFlag || CheckActionInability() );
					if ( !cantAction && nowState == eMode.Idle) {
						// A roll from 0 to 99 below guard_rate starts a guard. For example,
						// guard_rate 30 guards on 30 of 100 outcomes; otherwise the gauge refills
						// to guard_speed.
						int rand = UnityEngine.Random.Range( 0, 100 );
						
						if ( rand < master_enemy.guard_rate ) {
							nowGuardGauge = 0.0f;
							OnGuard();
							// The guard is sent to other clients, while OnGuard itself only
							// changes local state.
							BattleManager.photon.SendEnemyGuard( unique_id );
						} else {
							nowGuardGauge = guard_speed;
						}

					} else if ( cantAction ) {
						flinchState = tempFlinchState;
					}
				}
			}
		}
	}

	public void LookAtTarget( Transform target )
	{
		if ( motionCtr.IsPause() ) {
			return;
		}

		// Saves the model's local x rotation before LookAt and restores it afterwards, so the
		// enemy turns toward the target without changing that pitch.
		float barrel = model.transform.localEulerAngles.x;
		model.transform.LookAt( target, Vector3.up );
		Vector3 rotateAngle = model.transform.localEulerAngles;
		rotateAngle.x = barrel;
		model.transform.localEulerAngles = rotateAngle;
	}

	public void LookAtTarget( Vector3 targetPos )
	{
		if ( motionCtr.IsPause() ) {
			return;
		}

		// The same as the Transform overload, but aimed at a world position.
		float barrel = model.transform.localEulerAngles.x;
		model.transform.LookAt( targetPos, Vector3.up );
		Vector3 rotateAngle = model.transform.localEulerAngles;
		rotateAngle.x = barrel;
		model.transform.localEulerAngles = rotateAngle;
	}
	
	//*************************************************
	
	protected override void ModeIdle()
	{
		BattleBasePlayer aimPlayer = SingletonMonoBehaviour<BattlePlayerManager>.Instance.GetAimPlayer( aim_user_id );

		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			stateExecutionMode = eStateExecutionMode.Doing;
			// Entering Idle faces the aimed player, and clearing SuperArmor here lets the next hit
			// knock back again.
			IdleAnimPlay();

			if ( aimPlayer != null ) {
				LookAtTarget( aimPlayer.GetTransform() );
			}

			if ( flinchState == eFlinchState.SuperArmor ) {
				flinchState = eFlinchState.NoCheck;
			}
			break;
		case eStateExecutionMode.Doing:
			if ( aimPlayer != null ) {
				LookAtTarget( aimPlayer.GetTransform() );
			}

			// While an advance is pending (Init or Moving), Move is re-added until the enemy is
			// within its own larger footprint (depth or width) of the local player.
			if ( (moveRanksMode == eMoveRanksMode.Init) || (moveRanksMode == eMoveRanksMode.Moving) ) {
				List<Transform> targets = new List<Transform>();
				targets.Add( SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.modelRootCtr.baseTrans );

				float distanceZ = Mathf.Max( GetSizeZ(), GetSizeWidth() );
				if ( !GuardiansUtil.CheckWithinDistances( modelRootCtr.position, targets, distanceZ ) ) {
					AddState( eMode.Move );
				}
			} else if ( isTraitChange ) {
			    isTraitChange = false;
				EnemyTraitSwitch( false );
				Debug.Log( "---------- trait change ----------" );
			}

			// Eases the model toward initPos every idle frame, pulling it back after any
			// displacement.
			iTween.MoveUpdate( model, iTween.Hash( "position", initPos ) );
			break;
		case eStateExecutionMode.End:
			break;
		}
	}

	//*************************************************

	private void ModeWait()
	{
		switch ( stateExecutionMode ) {
			case eStateExecutionMode.Start:
				// OnAttack and OnSkill add Wait after Attack or Skill when CheckSimultaneousAttack
				// returns a delay. Ending Wait here lets the earlier-added action run.
				stateExecutionMode = eStateExecutionMode.Doing;
				break;
			case eStateExecutionMode.Doing:
				waitTime -= GetMyDeltaTime( );
				if ( waitTime <= 0.0f ) {
					stateExecutionMode = eStateExecutionMode.End;
				}
				break;
			case eStateExecutionMode.End:
				EndState( eMode.Wait );
				break;
		}
	}

	/// <summary>
	/// ガードモードの更新
	/// </summary>
	private void ModeGuard()
	{
		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			// A guardTime of 0 or less skips straight to End, so the guard ends with no motion.
			if ( guardTime > 0.0f ) {
				stateExecutionMode = eStateExecutionMode.Doing;
				motionCtr.PlayMotion( null, "Guard" );
			} else {
				stateExecutionMode = eStateExecutionMode.End;
			}
			break;
		case eStateExecutionMode.Doing:
			guardTime -= GetMyDeltaTime( );

			if ( guardTime <= 0.0f ) {
				stateExecutionMode = eStateExecutionMode.End;
			}
			break;
		case eStateExecutionMode.End:
			// Ending the guard restores the Charge timer and refills the guard gauge.
			EndState( eMode.Guard );
			ResetGuardParameter();

			break;
		}
	}

	/// <summary>
	/// どの時点でガードするか条件式
	/// </summary>
	private void SetGuardParameter()
	{
		// Applies the same values as OnGuard, and also empties the guard gauge, but does not add
		// the Guard state.
		nowGuardGauge = 0.0f;
		guardTime = master_enemy.guard_time;
		timerMode = eTimerMode.GuardChargeMAX;
	}

	/// <summary>
	/// ガードした時のパラメータを通常にする。
	/// </summary>
	private void ResetGuardParameter()
	{
		nowGuardGauge = guard_speed;
		guardTime = 0.0f;
		timerMode = eTimerMode.Charge;
	}

	/// <summary>
	/// 強制的にガードを解除する.
	/// </summary>
	public void ForcedResetGuard( bool isSend = true )
	{
		// Breaking a guard pushes the enemy into Damage. The network message is sent even when the
		// enemy was not guarding, unless isSend is false.
		if( nowState == BattleChara.eMode.Guard ) {
			EndState( eMode.Guard );
			ResetGuardParameter();
			AddState( eMode.Damage );
		}

		if( isSend ) {
			BattleManager.photon.SendEnemyForcedResetGuard( unique_id );
		}
	}

	//*************************************************

	private void ModeMove()
	{
		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			stateExecutionMode = eStateExecutionMode.Doing;

			// The target is computed once per advance. Short and middle ranges step forward by the
			// gap between the two lines: if FORWARD_BORDERLINE were 10 and FORWARD_LINE 4, z would
			// drop by 6. Long range keeps its own position.
			if ( moveRanksMode == eMoveRanksMode.Init ) {
				if ( attack_range != Configuration.eAttackRange.Long ) {
					float verticalSpace = Configuration.FORWARD_BORDERLINE - Configuration.FORWARD_LINE;
					Vector3 position = initPos;
					position.z -= verticalSpace;
					moveInitPos = position;
				} else {
					moveInitPos = initPos;
				}

				moveRanksMode = eMoveRanksMode.Moving;
			}
			
			motionCtr.PlayMotion( null, "Forward" );

			Hashtable param= new Hashtable();
			param["target"] = moveInitPos;
			
			List<Transform> playerPosZ = new List<Transform>();
			playerPosZ.Add( SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.modelRootCtr.baseTrans );
			param["otherTargets"] = playerPosZ;

			float distanceZ = Mathf.Max( GetSizeZ(), GetSizeWidth() );
			// The move keeps the local player at least the enemy's larger footprint away.
			param["inviolableDistance"] = distanceZ;

			actionCtrl.MoveRanks( param, () =>
				{
					float distance = Vector3.Distance( modelRootCtr.position, moveInitPos );
					// Arrival within VALUE_AN_ERROR ends the advance and makes the enemy Forward.
					// Otherwise ModeIdle will add Move again next time.
					if ( distance <= Configuration.VALUE_AN_ERROR ) {
						moveRanksMode = eMoveRanksMode.End;
						placement = ePlacement.Forward;
					}
					
					// Wherever the move stopped becomes the new home position that ModeIdle eases
					// toward.
					initPos = modelRootCtr.position;
					EndState( eMode.Move );
				} );
			break;

		case eStateExecutionMode.Doing:
			break;

		case eStateExecutionMode.End:
			break;
		}
	}

	//*************************************************

	private void ModeDamage()
	{
		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			// A dead enemy stays at Start, so the Damage state is never ended here.
			if ( !IsDead() ) {
				stateExecutionMode = eStateExecutionMode.Doing;
				// Cancels any attack in progress before the damage motion, so a hit interrupts the
				// attack.
				ResetAction();
				DamageAnim( false, () =>
					{
						stateExecutionMode = eStateExecutionMode.End;
					} );
			}
			break;
		case eStateExecutionMode.Doing:
			break;
		case eStateExecutionMode.End:
			EndState( eMode.Damage );
			break;
		}
	}

	//*************************************************

	private void ModeAttack()
	{
		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			// Attack returns false only after it has already called AttackEnd, which ends this
			// state.
			bool attackFlag = Attack();
			if ( attackFlag ) {
				stateExecutionMode = eStateExecutionMode.Doing;
			}
			break;
		case eStateExecutionMode.Doing:
			// アニメーションイベント
			break;
		case eStateExecutionMode.End:
			// アニメーションが帰るとき確認
			break;
		}
	}

	//*************************************************

	private void ModeSwing()
	{
	}

	//*************************************************

	private void ModeSkill()
	{
		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			stateExecutionMode = eStateExecutionMode.Doing;
			StartSkill();
			break;
		case eStateExecutionMode.Doing:
			break;
		case eStateExecutionMode.End:
			break;
		}
	}

	//*************************************************

	private void ModeBack()
	{
		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			stateExecutionMode = eStateExecutionMode.Doing;
			motionCtr.PlayMotion( null, "Back" );
			// The Back motion's length is passed so the return move lasts as long as the
			// animation; BackEnd then moves to End.
			float animTime = motionCtr.GetAnimTime( "Back" );

			Hashtable args = new Hashtable();
			args["animTime"] = animTime;
			args["initPos"] = initPos;
			actionCtrl.Back( args, BackEnd );
			break;
		case eStateExecutionMode.Doing:
			break;
		case eStateExecutionMode.End:
			// Reaching End marks the enemy as home, which later makes AttackEnd and SkillEnd go
			// straight to Idle.
			inInitPosFlag = true;
			EndState( eMode.Back );
			break;
		}
	}

	private void BackEnd()
	{
		stateExecutionMode = eStateExecutionMode.End;
	}

	/// <summary>
	/// 行動不能状態時のStateチェック
	/// </summary>
	private void ModeActionInability( bool actionInabilityFlag )
	{
		// Once the inability clears, the state is ended and execution is forced to End so the
		// switch below does nothing more.
		if ( !actionInabilityFlag ) {
			EndState( BattleChara.eMode.ActionInability );
			stateExecutionMode = eStateExecutionMode.End;
		}
		
		switch ( stateExecutionMode ) {
		case eStateExecutionMode.Start:
			stateExecutionMode = eStateExecutionMode.Doing;
			// Stops every coroutine on this component, including effect loads and the death
			// sequence, then cancels the attack chain and any iTween motion.
			StopAllCoroutines();
			StopAttackCoroutine();
			iTween.Stop( model.transform.gameObject );
			IdleAnimPlay();

			if ( !InInitPosition() ) {
				AddState( BattleChara.eMode.Back );
			}
			break;
		case eStateExecutionMode.Doing:
			break;
		case eStateExecutionMode.End:
			break;
		}
	}

	public void OnKnockBack( eFlinchState fstate, bool isSend = true )
	{
		// Writes the backing field directly, so knockbacks received from the network apply on
		// non-owners too. SuperArmor is never downgraded here.
		if (_flinchState != eFlinchState.SuperArmor) {
			_flinchState = fstate;
		}

		AddState( eMode.Damage );
		// Forces Start even if the enemy is already in Damage, so each knockback restarts the
		// damage motion.
		stateExecutionMode = eStateExecutionMode.Start;

		if( isSend ) {
			BattleManager.photon.SendEnemyKnockBack( unique_id, (int)fstate );
		}
	}

	//*************************************************

	/// <summary>
	/// ガードタイミングに遷移
	/// </summary>
	public void OnGuard()
	{
		// The guard gauge itself is reset by the caller (ActTimerUpdate) or later by
		// ResetGuardParameter.
		guardTime = master_enemy.guard_time;
		timerMode = eTimerMode.GuardChargeMAX;
		AddState( eMode.Guard );
	}

	//*************************************************

	public void OnSwing()
	{
		nowAction = new AttackList( BattleManager.eActionType.Attack );
		timerMode = eTimerMode.Action;
		if ( normalAttackEffect != null ) {
			nowAction.effect = normalAttackEffect;
			nowAction.effect.InitializeBase( null, GetCreateEffectTargetList );
		}

		// A new AttackList has no targets, so the aimed player is always added here.
		if ( nowAction.targetList.Count == 0 )
		{
			BattleBasePlayer target = SingletonMonoBehaviour<BattlePlayerManager>.Instance.GetAimPlayer( aim_user_id );
			nowAction.targetList.Add( target );
		}

		AddState( eMode.Swing );

		System.Action swingAnimEnd = () =>
		{
			timerMode = eTimerMode.Charge;
			EndState( eMode.Swing );

			if ( !inInitPosFlag) {
				AddState( eMode.Back );
			} else  {
				ChangeModeIdle();
			}
		};

		// Middle range steps toward the target before swinging. Other ranges swing in place.
		if ( attack_range == Configuration.eAttackRange.Middle ) {
			SwingForwardPlay( () =>
			{
				SwingAnimPlay( swingAnimEnd );
			} );
		} else {
			SwingAnimPlay( swingAnimEnd );
		}
	}

	public void OnAttack()
	{
		changeInStateMgr.ActionCheck();

		// If the enemy cannot reach from its placement, a 50/50 roll either guards (and tells
		// other clients) or ends the turn at once through AttackEnd.
		if ( !CheckArrivesAttack(attack_range) ) {
			int randam = UnityEngine.Random.Range( 0, 100 );
			if ( randam < 50 ) {
				OnGuard();
				BattleManager.photon.SendEnemyGuard( unique_id );
			} else {
				AttackEnd();
			}
			
			return;
		}

		nowAction = new AttackList( BattleManager.eActionType.Attack );
		timerMode = eTimerMode.Action;

		// The shared effect is re-initialized each attack, with GetCreateEffectTargetList as its
		// target provider.
		if ( normalAttackEffect != null ) {
			nowAction.effect = normalAttackEffect;
			nowAction.effect.InitializeBase( null, GetCreateEffectTargetList );
		}

		waitTime = SingletonMonoBehaviour<BattleEnemyManager>.Instance.CheckSimultaneousAttack();
		AddState( eMode.Attack );
		
		if ( waitTime > 0.0f ) {
			AddState( eMode.Wait );
		}
	}

	/// <summary>
	/// 攻撃動作の更新
	/// </summary>
	private bool Attack()
	{
		// The target is resolved when the attack state starts, not when OnAttack ran, so a
		// retarget during Wait still applies.
		if ( nowAction.targetList.Count == 0 ) {
			BattleBasePlayer target = SingletonMonoBehaviour<BattlePlayerManager>.Instance.GetAimPlayer( aim_user_id );

			if ( target == null ) {
				AttackEnd();
				return false;
			}

			nowAction.targetList.Add(target);
		}

		if ( attack_range == Configuration.eAttackRange.Middle ) {
			AttackForwardPlay(() =>
			{
				AttackForwardEnd();
			} );
		} else {
			AttackForwardEnd();
		}

		// The attack is announced when the approach starts, before any hit lands.
		BattleManager.photon.SendEnemyAttack( unique_id );
		return true;
	}

	private void AttackForwardPlay( System.Action callback )
	{
		// If the enemy has died, the callback is not invoked and the chain stops here.
		if ( !IsDead() ) {
			motionCtr.PlayMotion( null, "Forward" );

			Hashtable parameter = new Hashtable();
			// Uses the first target; Attack has already made sure the list is not empty.
			parameter["target"] = nowAction.targetList[0].modelRootCtr.baseTrans;
			actionCtrl.Forward( parameter, callback );
		}
	}

	private void AttackForwardEnd()
	{
		AttackAnimPlay( () =>
			{
				AttackEnd();
			} );
	}

	private void AttackAnimPlay( System.Action callback )
	{
		if ( !IsDead() ) {
			if ( nowAction.effect != null ) {
				nowAction.effect.PlayEffect();
			}

			motionCtr.PlayMotion( null, "Attack" );

			Hashtable parameter = new Hashtable();
			parameter["targetTrans"] = nowAction.targetList[0].modelRootCtr.baseTrans;
			// actionCtrl calls back when the attack motion finishes, which ends the attack through
			// AttackEnd.
			actionCtrl.Attack( parameter, callback );
		}
	}

	private void AttackEnd()
	{
		// Clears per-action status checks, returns to charging, drops nowAction, and then chooses
		// Back or Idle if the enemy is still alive.
		changeInStateMgr.ActionEndCheck();
		timerMode = eTimerMode.Charge;
		nowAction = null;
		EndState( eMode.Attack );
		
		if ( !IsDead() ) {
			if ( !inInitPosFlag ) {
				AddState( eMode.Back );
			} else  {
				ChangeModeIdle();
			}
		}
	}
	
	private void SwingForwardPlay( System.Action callback )
	{
		if ( IsDead() ) {
			return;
		}
		motionCtr.PlayMotion( null, "Forward" );

		Hashtable parameter = new Hashtable();
		parameter["target"] = nowAction.targetList[0].modelRootCtr.baseTrans;
		actionCtrl.Forward( parameter, callback );
	}
	
	private void SwingAnimPlay( System.Action callback )
	{
		if ( IsDead() ) {
			return;
		}

		if ( nowAction.effect != null ) {
			nowAction.effect.PlayEffect();
		}
		motionCtr.PlayMotion( null, "Attack" );
		actionCtrl.Swing( callback );
	}

	//*************************************************

	public void OnSkill()
	{
		nowAction = new AttackList( BattleManager.eActionType.Skill );
		timerMode = eTimerMode.Action;

		// The delay is fetched before the Skill and Wait states are added, as in OnAttack.
		waitTime = SingletonMonoBehaviour<BattleEnemyManager>.Instance.CheckSimultaneousAttack();

		// Refills the speed gauge at once so the UI shows the reset when the skill starts.
		nowSpdGauge = speed;
		enemyGauges.SetSPDGauge( spdGaugeMax, nowSpdGauge ); 

		AddState( eMode.Skill );

		if ( waitTime > 0.0f ) {
			AddState( eMode.Wait );
		}

		// Only the owner announces the skill. Receivers call OnSkill with isMine false and do not
		// send it again.
		if( isMine ) {
			BattleManager.photon.SendEnemySkill( unique_id );
		}
	}

	//*************************************************

	/// <summary>
	/// 必殺技開始
	/// </summary>
	public void StartSkill()
	{
		// The skill ends at once when it finds no target or the action controller cannot run it.
		if ( !activeSkill.CalcTarget( this ) ) {
			SkillEnd();
			return;
		}

		// EnemySkill実行できるか
		if ( !actionCtrl.SkillEnable() ) {
			SkillEnd();
			return;
		}

		nowAction.targetList = activeSkill.GetTargetList();

		// The effect name is built from the model, a two-digit element and the motion number;
		// model abc, element 2, motion 1 gives efe_abc02_skill1.
		string effectName = "efe_" + master_enemy.model_name + master_enemy.element_cd.ToString( "00" ) + "_skill" + activeSkill.skill_motion;
		// Kept in actAnimIEnr so StopAttackCoroutine can cancel the load. ActSkill runs once it
		// finishes.
		actAnimIEnr = activeSkill.SkillInitLoad( effectName, ActSkill );
		StartCoroutine( actAnimIEnr );
	}

	private void ActSkill()
	{
		changeInStateMgr.ActionCheck();
		
		// Skill power uses the trait-boosted attack with a combo count of 1.
		float power = CalcAtkPower( (float)(atk + ext_atk), 1 );
		activeSkill.SetPower( power );

		SkillForwardPreAction();
	}

	/// <summary>
	/// 必殺技前進前アクション
	/// </summary>
	private void SkillForwardPreAction()
	{
		// Skill chain: pre-forward motion, then forward, then SkillCalcAction, which plays the
		// skill and ends with SkillEnd.
		SkillForwardPreAnimPlay( () =>
		{
			SkillForwardAction();
		} );
	}

	private void SkillForwardPreAnimPlay( System.Action callback )
	{
		if ( !IsDead() ) {
			if ( nowAction.effect != null ) {
				nowAction.effect.PlayEffect();
			}

			motionCtr.PlayMotion( null, "Attack" );
			Hashtable parameter = new Hashtable();
			// This step passes the target object itself, while SkillForwardAnimPlay passes the
			// target's base transform.
			parameter["target"] = activeSkill.GetTarget();
			actionCtrl.SkillPreForward( parameter, callback );
		}
	}

	/// <summary>
	/// 必殺技前進アクション
	/// </summary>
	private void SkillForwardAction()
	{
		SkillForwardAnimPlay( () =>
		{
			SkillCalcAction();
		} );
	}

	private void SkillForwardAnimPlay( System.Action callback )
	{
		motionCtr.PlayMotion( null, "Forward" );

		Hashtable parameter = new Hashtable();
		parameter["target"] = activeSkill.GetTarget().modelRootCtr.baseTrans;
		actionCtrl.SkillForward( parameter, callback );
	}

	/// <summary>
	/// 必殺技前アクション
	/// </summary>
	private void SkillPreAction()
	{
		SkillPreAnimPlay( () =>
		{
			SkillCalcAction();
		} );
	}

	private void SkillPreAnimPlay( System.Action callback )
	{
		// Passes the skill target straight to actionCtrl.SkillPreAction and continues to
		// SkillCalcAction without a forward move.
		Hashtable parameter = new Hashtable();
		parameter["target"] = activeSkill.GetTarget();
		actionCtrl.SkillPreAction( parameter, callback );
	}

	/// <summary>
	/// 必殺技前計算アクション
	/// </summary>
	private void SkillCalcAction()
	{
		// The speed gauge becomes a countdown to the first skill hit. It is filled from
		// actionCtrl.FirstSkillHitFrame() and drained in ActTimerUpdate's Skill branch.
		timerMode = eTimerMode.Skill;
		spdGaugeMax = actionCtrl.FirstSkillHitFrame();
		nowSpdGauge = spdGaugeMax;
		enemyGauges.InitSPDGauge( spdGaugeMax, nowSpdGauge );

		// Starts the skill's own logic, and passes whether this client owns the enemy.
		activeSkill.ActSkill( isMine );

		SkillCalcAnimPlay( () =>
		{
			SkillEnd();
			activeSkill.EndActSkill();
		} );
	}

	private void SkillCalcAnimPlay( System.Action callback )
	{
		motionCtr.PlayMotion( null, "Skill" + activeSkill.skill_motion );

		Hashtable parameter = new Hashtable();
		parameter["run_skill"] = activeSkill;
		actionCtrl.SkillAction( parameter, callback );
	}

	private void SkillAnimPlay( System.Action callback )
	{
		if ( !IsDead() ) {
			// **************************************************
			// 必殺技全体
			// **************************************************

			Hashtable parameter = new Hashtable();
			parameter["run_skill"] = activeSkill;				// 初期化した、必殺技スクリプト等

			actionCtrl.Skill( parameter, callback );
		}
	}

	/// <summary>
	/// 必殺技終了時の処理
	/// </summary>
	private void SkillEnd()
	{
		changeInStateMgr.ActionEndCheck();
		// A SkillSwitch trait alternates between the two skills after each use.
		if ( isSkillSwitch ) {
			ActiveSkillSwitch();
		}
		timerMode = eTimerMode.Charge;
		// Restores the normal attack-charge gauge (which SkillCalcAction replaced) and resets the
		// turn count.
		spdGaugeMax = speed;
		nowSpdGauge = spdGaugeMax;
		nowSkillCount = 0;
		enemyGauges.InitSPDGauge( spdGaugeMax, nowSpdGauge );
		enemyGauges.SetSkillGauge( skill_turn, nowSkillCount );
		nowAction = null;
		EndState( eMode.Skill );
		
		if ( !IsDead() ) {
			if ( !inInitPosFlag ) {
				AddState( eMode.Back );
			} else  {
				ChangeModeIdle();
			}
		}
	}
	
	/// <returns>練習</returns>
	public int SkillHit()
	{
		// Given to both skills as their hit callback in Initialize. It always returns 1.
		return 1;
	}

	//*************************************************

	private void DeadEnd()
	{
		// Hides the model but keeps the GameObject and its components alive.
		model.SetActive( false );
	}

	//*************************************************

	public override float CalcAtkPower( float atk, int hitCombo )
	{
		float power = base.CalcAtkPower( atk, hitCombo );

		return power;
	}

	public override long CalcDamage( float power, byte damageAttr, bool skillDamageFlag )
	{
		// Defense uses def, so an armor break lowers it to the break value.
		float defPower = base.CalcDefPower( def );

		// 属性相性
		float coefficient = GetAttrCoefficient( damageAttr, attr );
		// Example: power 100 with an attribute coefficient of 1.5 becomes 150 before defense is
		// applied.
		power = power * coefficient;

		// 基礎ダメージ計算
		long damage = _CalcDamage( power, defPower, damageAttr );
		
		// ガード補正
		if ( nowState == BattleChara.eMode.Guard ) {
			if ( !skillDamageFlag ) {
				damage = (long)(damage * Configuration.ENEMY_GUARD_DAMAGE_CUT);
			} else {
				damage = (long)(damage * Configuration.ENEMY_GUARD_SKILLDAMAGE_CUT);
			}
		}

		// Every hit does at least 1 damage, even after a guard cut or rounding down to 0.
		if ( damage <= 0 ) {
			damage = 1;
		}

		return damage;
	}

	public override void DamageHit(long damage, byte atkAttr = 0, byte defAttr = 0 )
	{
		DamageHit( damage, atkAttr, defAttr, true);
	}

	public void DamageHit(long damage, byte atkAttr, byte defAttr, bool isSend )
	{
		// The base class applies the HP change. The flagged overload lets received damage skip the
		// network send.
		base.DamageHit( damage, atkAttr, defAttr);

		if( isSend ) {
			BattleManager.photon.SendEnemyDamage( unique_id, damage, atkAttr, defAttr );
		}

		if ( IsDead() ) {
			// The manager's placement and survivor checks are skipped while paused; the dead flag
			// is always set.
			if ( !motionCtr.IsPause() ) {
				SingletonMonoBehaviour<BattleEnemyManager>.Instance.CheckLivingPlacement();
				SingletonMonoBehaviour<BattleEnemyManager>.Instance.CheckAliveEnemys();
			}
			SingletonMonoBehaviour<BattleEnemyManager>.Instance.SetDeadFlag(true);
		}
	}

	public bool EnemyDamageHit( BattleChara attacker, long damage, uint knockbackRate,
		byte atkAttr = 0, byte defAttr = 0 )
	{
		// The enemy's own attr is passed as the defending attribute.
		DamageHit( damage, atkAttr, attr );

		// Every hit may retarget the enemy to the attacker, following the master
		// target_change_rule_cd.
		ChooseAimId( attacker as BattleBasePlayer, (int)master_enemy.target_change_rule_cd );

		// A skill with special_move_flag cannot be interrupted while it runs: no flinch and no
		// trait check.
		if ( activeSkill != null && activeSkill.special_move_flag && nowState == eMode.Skill ) {
			return true;
		}
		
		if( !IsDead() && nowState != eMode.Guard ) {

			// The trait rule decides, from the new status, whether to switch traits. ModeIdle
			// applies the switch later.
			if( enemyTraitRule.CheckChangeTraitWithStatus() ) {
				isTraitChange = true;
			}

			if ( !motionCtr.IsPause() ) {
				// A hit during AttackBack turns it into a normal Back and resumes charging.
				if ( nowState == eMode.AttackBack ) {
					timerMode = eTimerMode.Charge;
					SetState( eMode.Back );
				}

				switch ( flinchState ) {
				case eFlinchState.NoCheck:
					OnKnockBack( eFlinchState.Over );
					break;
				case eFlinchState.Over:
					int random = UnityEngine.Random.Range( 0, 100 );
					// Example: knockbackRate 40 knocks back on rolls 0–39 out of 0–99.
					if ( random < knockbackRate ) {
						OnKnockBack( eFlinchState.Over );
					}
					break;
				case eFlinchState.SuperArmor:
					break;
				}
			}
		}

		if ( motionCtr.IsPause() ) {
			return true;
		}

		// Returns false only when the hit lands on a guard, the motion is not paused and the enemy
		// was not in an uninterruptible skill.
		if ( nowState == BattleChara.eMode.Guard ) {
			return false;
		}

		return true;
	}

	public void AddBreakPoint( float breakPoint, float addPercent = 0 )
	{
		if ( !breakFlag ) {
			// addPercent scales the points: 10 points with addPercent 50 adds 15. No points are
			// added while already broken.
			breakCount = breakCount + ( breakPoint * ((100 + addPercent) / 100) );	// 破壊ポイント加算
			enemyGauges.guardBlakeGauge.SetValue(breakCount);
		}
		
		// ガードブレイク状態にする
		if ( (break_limit != 0) && !breakFlag && (breakCount >= break_limit) ) {
			ArmorBreak();
		}
	}

	public override void RecoveryHP( long healValue )
	{
		RecoveryHP( healValue, true );
	}

	public void RecoveryHP( long healValue, bool isSend )
	{
		base.RecoveryHP( healValue );
		if( isSend ) {
			// Sends the resulting HP together with the heal amount, so receivers can match the
			// owner's value.
			BattleManager.photon.SendEnemyRecovery( unique_id, nowHP, healValue );
		}
	}

	//*************************************************

	public override void	AddChangeInState( BattleChangeInState.eChangeInState stateType,
		BattleChangeInState.eLimitJudge judgeType,
		BattleChangeInState.eMakerState makerType,
		float JudgeMax,
		float abilityAppend,
		float effect,
		byte[] targetAttr, byte[] targetWeaponCd )
	{

		// Like the other no-flag overrides, this one always broadcasts. Received changes use the
		// flagged overload with isSend false.
		AddChangeInState( stateType, judgeType, makerType, JudgeMax, abilityAppend, effect, targetAttr, targetWeaponCd, true);
	}

	public void AddChangeInState( BattleChangeInState.eChangeInState stateType,
		BattleChangeInState.eLimitJudge judgeType,
		BattleChangeInState.eMakerState makerType,
		float JudgeMax,
		float abilityAppend,
		float effect,
		byte[] targetAttr, byte[] targetWeaponCd,
		bool isSend )
	{
		base.AddChangeInState( stateType, judgeType, makerType, JudgeMax, abilityAppend,effect, targetAttr, targetWeaponCd );

		if( isSend ) {
			BattleManager.photon.SendEnemyAddChangeInState( unique_id, stateType, judgeType, makerType,
			                                                JudgeMax, abilityAppend,effect, targetAttr, targetWeaponCd );
		}
	}

	public override void RemoveChangeInState( BattleChangeInState.eChangeInState stateType )
	{
		RemoveChangeInState( stateType, true );
	}

	public void RemoveChangeInState( BattleChangeInState.eChangeInState stateType, bool isSend )
	{
		base.RemoveChangeInState( stateType );
		if( isSend ) {
			BattleManager.photon.SendEnemyRemoveChangeInState( unique_id, stateType );
		}
	}

	public override void CleanState()
	{
		CleanState( true );
	}

	public void CleanState( bool isSend )
	{
		base.CleanState();
		if( isSend ) {
			BattleManager.photon.SendEnemyCleanState( unique_id );
		}
	}

	//*************************************************

	protected override void Dead()
	{
		// Picks a finishing cut-in: one camera while other enemies remain, another for the last
		// non-boss enemy, and none for a boss's final kill.
		if ( !SingletonMonoBehaviour<BattleEnemyManager>.Instance.CheckEnemyDead( ) ) {
            // 残機がある
			SingletonMonoBehaviour<BattleCamera>.Instance.cutin( new BattleCameraTodome001( this ) );
			BattleVoice.Play_EnemyDead();
		} else if ( !bossFlag ) {
			SingletonMonoBehaviour<BattleCamera>.Instance.cutin( new BattleCameraTodome002( this ), true );
			BattleVoice.Play_LastEnemyDead();
		}
		ResetAction();

		// Disabling the collider stops further taps on this enemy.
		boxCollider.enabled = false;

		// 白死亡の条件確認
		if ( master_enemy.defeat_hp_rate > 0 ) {
			SingletonMonoBehaviour<BattleManager>.Instance.battleMode = BattleManager.eMode.WhiteOutWin;
			SingletonMonoBehaviour<BattleCamera>.Instance.cutin( new BattleCameraBossDeadWhite001( modelRootCtr.transform.position ), true );
		}

		ActiveUI( false );

		AddState( eMode.Dying );
		EffectDelete();

		StartCoroutine( DeadAnim(() =>
			{
				// A skill still running at death is ended through its own cleanup.
				if ( nowState == BattleChara.eMode.Skill ) {
					activeSkill.EndActSkill();
				}

				if ( !isDrop ) {
					 SingletonMonoBehaviour<BattleManager>.Instance.ItemDrop( modelRootCtr.rootTrans,
					                                                          data_enemy.mst_enemy_id,
					                                                          exp,
					                                                          zill,
					                                                          mana,
					                                                          data_enemy.enemy_unique_id,
					                                                          treasure_rarity
					                                                         );
					isDrop = true;
				}

				SetState( eMode.Dead );

				// Bosses stay visible here; BossExplosion hides them after its explosion.
				if ( !bossFlag ) {
					DeadEnd();
				}
			} ) );
	}

	private void ResetAction()
	{
		// Stops tween movement and ends the action's effect, then cancels the skill coroutine and
		// the action controller's motion.
		iTween.Stop( model.transform.gameObject );
		if ( nowAction != null && nowAction.effect != null ) {
			nowAction.effect.End();
		}

		StopAttackCoroutine();
	}

	private void StopAttackCoroutine()
	{
		// Only the stored skill-load coroutine is stopped; other coroutines keep running.
		if ( actAnimIEnr != null ) {
			StopCoroutine( actAnimIEnr );
			actAnimIEnr = null;
		}

		actionCtrl.StopAction();
	}

	public override void ActiveUI( bool active )
	{
		enemyGauges.ActiveUI( active );

		if ( active ) {
			// The target mark reappears with the UI only if this enemy is the selected target.
			SetActiveTargetMarkFlag( isSelectTarget );
		} else {
			SetActiveTargetMarkFlag( false );			
		}
	}
	
	public Vector3 GetForwardPosition()
	{
		Vector3 position = modelRootCtr.baseTrans.position;
		
		// At a pitch of 90 degrees or more, the collider's y axis is used as depth. The front z is
		// the center minus (half size plus center offset) times scale; for example size 2, center
		// 0.5 and scale 1.5 give an offset of 2.25.
		if ( modelRootCtr.baseTrans.localEulerAngles.x < -80f || modelRootCtr.baseTrans.localEulerAngles.x >= 90f) {
			position.z = modelRootCtr.baseTrans.position.z 
							- ( boxCollider.size.y / 2 + boxCollider.center.y ) * model.transform.localScale.y;
		} else {
			position.z = modelRootCtr.baseTrans.position.z 
								- ( boxCollider.size.z / 2 + boxCollider.center.z ) * model.transform.localScale.z;
		}
		
		return position;
	}

	public override float GetForwardSize()
	{
		// The same depth formula as GetForwardPosition, returned as a distance instead of a
		// position.
		float size;
		
		if ( modelRootCtr.baseTrans.localEulerAngles.x < -80f || modelRootCtr.baseTrans.localEulerAngles.x >= 90f) {
			size = ( boxCollider.size.y / 2 + boxCollider.center.y ) * model.transform.localScale.y;
		} else {
			size = ( boxCollider.size.z / 2 + boxCollider.center.z ) * model.transform.localScale.z;
		}
		
		return size;
	}

	public Vector3 GetTopPosition()
	{
		Vector3 position = modelRootCtr.baseTrans.position;
		// The height is measured from the model root, not from the base transform's y.
		position.y = modelRootCtr.position.y + GetSizeHeight();
		
		return position;
	}

	//*************************************************

	public override float GetSizeZ()
	{
		// Depth and height swap collider axes when the base is pitched at 90 degrees or more.
		if ( modelRootCtr.baseTrans.localEulerAngles.x < -80f || modelRootCtr.baseTrans.localEulerAngles.x >= 90f) {
			return boxCollider.size.y * model.transform.localScale.y;
		} else {
			return boxCollider.size.z * model.transform.localScale.z;
		}
	}

	public override float GetSizeHeight()
	{
		if ( modelRootCtr.baseTrans.localEulerAngles.x < -80f || modelRootCtr.baseTrans.localEulerAngles.x >= 90f) {
			return boxCollider.size.z * model.transform.localScale.z;
		} else {
			return boxCollider.size.y * model.transform.localScale.y;
		}
	}
	
	public override float GetSizeWidth()
	{
		return boxCollider.size.x * model.transform.localScale.x;
	}

	public Vector3 GetBoxSize()
	{
		return Vector3.Scale( boxCollider.size, model.transform.localScale );
	}

	//*************************************************

	private Rect GetRectColliderXZ()
	{
		// A rectangle in collider space. x starts at minus half the width, minus center.x, and the
		// y and height values come from the collider's y. Callers offset it by initPos.x and
		// initPos.z.
		float x = -( boxCollider.size.x / 2 ) - boxCollider.center.x;
		float y = boxCollider.size.y / 2 - boxCollider.center.y;
		float width = boxCollider.size.x;
		float height = boxCollider.size.y;
		Rect rect = new Rect( x, y, width, height );
		
		return rect;
	}

	/// <summary>
	/// 検索
	/// </summary>
	public void CheckAdvance()
	{
		// No check runs for enemies that are already forward, attack at long range, or are moving.
		if ( placement == ePlacement.Forward || attack_range == Configuration.eAttackRange.Long ||
			nowState == eMode.Move ) {
			return;
		}

		Rect rect = GetRectColliderXZ();
		rect.x += initPos.x;
		rect.y += initPos.z;
		bool hit = SingletonMonoBehaviour<BattleEnemyManager>.Instance.CalcHitRect( number, rect );
		// With no other enemy's footprint in the way, the enemy is flagged to advance unless it
		// already finished one.
		if ( !hit && moveRanksMode != eMoveRanksMode.End ) {
			placement = ePlacement.PreForward;
			moveRanksMode = eMoveRanksMode.Init;
		}
	}

	public bool CalcHitRectX( Rect hitRect )
	{
		Rect rect = GetRectColliderXZ();
		rect.x += initPos.x;
		rect.y += initPos.z;

		// Only the x spans are compared, so two enemies in the same column overlap whatever their
		// depth.
		bool hit = CheckHitRectX( rect, hitRect );

		return hit;
	}
	
	private	bool CheckHitRectX( Rect rect1, Rect rect2 )
	{
		bool on = false;
		
		// 左　X
		if( ( rect2.x <= rect1.x ) && ( rect1.x <= ( rect2.x + rect2.width ) ) ) {
			on = true;
		}
		else if( ( rect2.x <= rect1.x ) && ( rect1.x <= ( rect2.x + rect2.width ) ) ) {
			on = true;
		}
		else if( ( rect1.x <= rect2.x ) && ( rect2.x <= ( rect1.x + rect1.width ) ) ) {
			on = true;
		}
		else if( ( rect1.x <= rect2.x ) && ( rect2.x <= ( rect1.x + rect1.width ) ) ) {
			on = true;
		}
		
		return on;
	}

	private void ChangeModeIdle()
	{
		AddState( eMode.Idle );
		IdleAnimPlay();
	}

	//*************************************************
	
	/// <summary>
	/// ターゲットフラグ変更
	/// </summary>
	/// <param name="selectFlag">ターゲットフラグ</param>
	public void SelectTarget( bool selectFlag )
	{
		// The flag is kept so ActiveUI can restore the mark after the UI is hidden.
		isSelectTarget = selectFlag;
		SetActiveTargetMarkFlag( selectFlag );
	}

	/// <summary>
	/// アクティブ表示設定　ターゲットマーク
	/// </summary>
	/// <param name="selectFlag">ターゲットフラグ</param>
	private void SetActiveTargetMarkFlag( bool selectFlag )
	{
		if ( targetMarkObj != null ) {
			targetMarkObj.SetActive( selectFlag );
		}
	}

	//*************************************************

	private void ArmorBreak()
	{
		breakFlag = true;
		breakCount = 0.0f;

		// The break gauge becomes a countdown that starts at breakTime.
		restBreakTime = breakTime = CalcBreakTime();

		enemyGauges.guardBlakeGauge.Initialize( breakTime, restBreakTime );
		enemyGauges.guardBlakeGauge.ChangeColorForeground( new Color32( 251, 153, 192, 255 ) );

		ProductionArmorBreak();
		// Breaking a guard drops it at once: charging resumes and the guard gauge refills.
		if ( nowState == eMode.Guard ) {
			timerMode = eTimerMode.Charge;
			nowGuardGauge = guard_speed;
			ResetAction();
		}
	}

	private void ArmorBreakWait()
	{
		// Counts down with BattleTimeManager's delta time, called with true, rather than
		// GetMyDeltaTime.
		restBreakTime -= SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime( true );
		enemyGauges.guardBlakeGauge.SetValue( restBreakTime );

		if ( restBreakTime <= 0 ) {
			ResetArmorBreak();
		}
	}

	public void ProductionArmorBreak()
	{
		// Two chained loads: a general break effect on the base transform, then an
		// enemy-size-specific broken effect attached to the node actionCtrl names for ArmarBreak.
		// A size of 2 gives ef_bad_161_2.
		StartCoroutine( ResourcesLoad.LoadEffect( "ef_01_amb",
		    (key, obj) =>
			{
				resKeys.Add( key );
				if (obj != null)
				{
					GameObject item = Instantiate(obj) as GameObject;
					Transform itemTrans = item.transform;
					itemTrans.parent = modelRootCtr.baseTrans;
					itemTrans.localPosition = Vector3.zero;
					Vector3 angle = modelRootCtr.baseTrans.localEulerAngles;
					angle.x = -angle.x;
					angle.y = 0;
					angle.z = 0;
					itemTrans.localEulerAngles = angle;
					itemTrans.localScale = Vector3.one;
				}
				SoundManager.PlaySE( 30 );
				SingletonMonoBehaviour<BattleCutInFactory>.Instance.ArmorBreakObject.disp();
				
				// 破壊エフェクト作成
				string brokenEffectName = string.Format( "ef_bad_{0}_{1}", "161", (int)actionCtrl.m_EnemySize );
				StartCoroutine( ResourcesLoad.LoadEffect( brokenEffectName, 
					(key2, brokenEffectObj) =>
					{
						resKeys.Add(key2);
						if (brokenEffectObj != null) {
							// A previous broken-armor effect is replaced, so at most one is held
							// in armorBreakEffectObj.
							if ( armorBreakEffectObj != null ) {
								GameObject.Destroy( armorBreakEffectObj );
								armorBreakEffectObj = null;
							}
							
							armorBreakEffectObj = Instantiate( brokenEffectObj ) as GameObject;
							Transform itemTrans = armorBreakEffectObj.transform;
							itemTrans.parent = modelRootCtr.GetAttachTrans( actionCtrl.GetNodeName( BattleChangeInState.eChangeInState.ArmarBreak), false );
							itemTrans.localPosition = Vector3.zero;
							Vector3 angle = modelRootCtr.baseTrans.localEulerAngles;
							angle.x = -angle.x;
							angle.y = 0;
							angle.z = 0;
							itemTrans.localEulerAngles = angle;
							itemTrans.localScale = Vector3.one;
						}
					} ));
			}) );
	}

	public void InitCommonArmorBreak()
	{
		EndState( eMode.ArmorBreak );

		// Nothing happens during a skill or once dead or dying.
		if ( nowState != BattleChara.eMode.Skill ){
			if ( CheckActionInability() == false ) {
				if ( nowState == BattleChara.eMode.Guard ) {
					timerMode = eTimerMode.Charge;
					nowGuardGauge = guard_speed;
				}
				ResetAction();

				// A Damage state is replaced by ArmorBreak, and any other state gets ArmorBreak
				// added on top with a frozen idle pose.
				if ( nowState == BattleChara.eMode.Damage ) {
					SetState( eMode.ArmorBreak );
				} else if( nowState != BattleChara.eMode.ArmorBreak ) {
					AddState( BattleChara.eMode.ArmorBreak );
					motionCtr.PlayAndStopMotion( null, "Idle" );
				}
			}
		}
	}

	public void StartCommonArmorBreak()
	{
	}
	
	public void ProductionCommonArmorBreak()
	{
		// Darkens the model and refills the speed gauge, which delays the next attack by a full
		// charge.
		modelRootCtr.SetColor( new Color( 0.25f, 0.25f, 0.25f ) );
		nowSpdGauge = speed;
		enemyGauges.SetSPDGauge( spdGaugeMax, nowSpdGauge );
	}

	/// <summary>
	/// アーマーブレイク解除
	/// </summary>
	public void ResetArmorBreak()
	{
		EndState( eMode.ArmorBreak );

		breakFlag = false;

		if ( armorBreakEffectObj != null ) {
			GameObject.Destroy( armorBreakEffectObj );
			armorBreakEffectObj = null;
		}

		// The gauge goes back to the break-point scale. breakCount is 0 here, since ArmorBreak
		// reset it and AddBreakPoint adds nothing while broken.
		enemyGauges.guardBlakeGauge.Initialize( break_limit, breakCount );
		enemyGauges.guardBlakeGauge.ChangeColorForeground( new Color32( 255, 238, 158, 255 ) );

		modelRootCtr.SetOriginalColor();
	}

	private float CalcBreakTime()
	{
		// The break time grows with break_limit and is capped at BREAK_MAX_TIME. For example, a
		// limit of 100 with an exponent of 0.5 and a coefficient of 1 gives 10 seconds.
		float time = Mathf.Pow( break_limit, Configuration.BREAK_TIME_POW_COEFFICNT )  * 
						Configuration.BREAK_TIME_COEFFICNT;
		if ( time >= Configuration.BREAK_MAX_TIME ) {
			time = Configuration.BREAK_MAX_TIME;
		}
		return time;
	}


	public bool CheckMode( eMode enemymode )
	{
		if ( nowState == enemymode ) {
			return true;
		}

		return false;
	}

	public void BossExplosion( System.Action callback = null )
	{
		StartCoroutine( _BossExplosion( callback ) );
	}
	
	/// <summary>
	/// ボス戦　敵死亡時　爆発処理
	/// </summary>
	private IEnumerator _BossExplosion( System.Action callback = null )
	{
		// Waits before exploding. The callback runs only after the explosion object is created and
		// the model is hidden.
		yield return new WaitForSeconds( BOSS_EXPLOSION_WAIT_TIME );

		PlayExplosion( () =>
		{
			DeadEnd();

			if ( callback != null ) {
				callback( );
			}
		} );
	}

	//*************************************************

	/// <summary>
	///  Modeが行動不能か
	/// </summary>
	private bool CheckActionInability()
	{
		// Only Dead and Dying count; the status-effect inability is checked separately through
		// changeInStateMgr.
		if ( nowState == BattleChara.eMode.Dead || nowState == BattleChara.eMode.Dying ) {
			return true;
		}
		
		return false;
	}

	public bool InInitPosition()
	{
		return inInitPosFlag;
	}
	
	public List<BattleChara> GetCreateEffectTargetList( BattleAttackEffect.eLocation locationType )
	{
		List<BattleChara> list = new List<BattleChara>();
		
		// Self gives this enemy. Target gives a copy of the current targets, or an empty list if
		// there is no action. Any other location also gives an empty list.
		if ( locationType == BattleAttackEffect.eLocation.Self ) {
			list.Add( this );
		} else if ( locationType == BattleAttackEffect.eLocation.Target ) {
			if ( nowAction != null && nowAction.targetList.Count != 0 ) {
				list = new List<BattleChara>(nowAction.targetList);
			}
		}
		
		return list;
	}

	private void IdleAnimPlay()
	{
		motionCtr.PlayMotion( null, "Idle" );
	}
	
	//*************************************************
	
	private class AttackList
	{
		/// <summary>
		/// The targets of one attack or skill. Attack and AttackHit use only the first entry.
		/// </summary>
		public List<BattleChara> targetList;
		public BattleAttackEffect effect;
		public BattleManager.eActionType actionType;

		public AttackList( BattleManager.eActionType action )
		{
			effect = null;
			actionType = action;
			targetList = new List<BattleChara>();
		}
	}

	/// <summary>
	/// 攻撃ヒット
	/// </summary>
	/// <remarks>
	/// 5/5決定
	/// </remarks>
	public void AttackHit(string effectName)
	{
		if ( nowAction != null ) {
			// The damage is computed on the client whose player was hit. A team player's hit is
			// sent to the network with that player's photon object instead.
			BattlePlayer player = nowAction.targetList[0] as BattlePlayer;

			if( null == player ) {
				BattleTeamPlayer teamPlayer = nowAction.targetList[0] as BattleTeamPlayer;
				if( null != teamPlayer ) {
					BattleManager.photon.SendEnemyAttackHit( unique_id, teamPlayer.photon, effectName );
				}

			} else {
				// A status-effect miss still reports the hit, with damage -1 and no knockback.
				bool safe = MissCheck();

				if ( !safe ) {
					float power = CalcAtkPower( (float)(atk + ext_atk), 1 );
					long damage = nowAction.targetList[0].CalcDamage( power, attr, false );

					player.PlayerDamageHit( this, damage, attr, knockback_rate, effectName, false );

					// 状態変化チェック
					int random = UnityEngine.Random.Range( 0, 100 );
					if ( random < change_in_status_rate ) {
						BattleChangeInState.eChangeInState st_cd = (BattleChangeInState.eChangeInState)change_in_status_cd;
						if ( st_cd != BattleChangeInState.eChangeInState.None && !player.IsDead() ) {
							player.AddChangeInState( st_cd,
								BattleChangeInState.eMakerState.Skill,
								0, 0, 0);
						}
					}
					
				} else {
					player.PlayerDamageHit( this, -1L, attr, 0, string.Empty, false );
				}
			}
		}

		// Every hit event ends the attack and starts the return, whether or not there was an
		// action.
		EndState( eMode.Attack );
		AddState( eMode.AttackBack );
	}

	/// <summary>
	/// ミス確認
	/// </summary>
	private bool MissCheck()
	{
		bool safe = changeInStateMgr.AttackMissCheck();
		
		return safe;
	}

	// for Animation
	public void AttackHit()
	{
		// The overload without arguments for animation events, with an empty effect name.
		AttackHit( string.Empty );
	}

	private void DamageAnim( bool isGuard, System.Action motionCallback )
	{
		// Only the non-guard path forwards motionCallback; KnockBack is called without it.
		if ( !isGuard ) {
			motionCtr.PlayMotion( motionCallback, "Damage" );
		} else {
			motionCtr.KnockBack();
		}
	}

	private IEnumerator DeadAnim( System.Action callback = null )
	{
		// The one-second explosion timer starts alongside the death motion.
		StartCoroutine("WaitExplosion");
		// The Dead motion plays at most once, so a resume that replays DeadAnim does not restart
		// it.
		if ( !isDeadAnimPlay ) {
			motionCtr.PlayMotion( null, "Dead" );
			isDeadAnimPlay = true;
		}

		actionCtrl.Dead( new Hashtable(), () =>
		{
			// The callback runs only if the enemy is still Dying, so a state change in between
			// cancels the drop.
			if ( callback != null && nowState == eMode.Dying ) {
				callback( );
			}
		} );

		yield return null;
	}

	private IEnumerator WaitExplosion()
	{
		yield return new WaitForSeconds( 1.0f );

		Explosion();
	}

	public void Explosion( System.Action callback = null )
	{
		// Only non-boss enemies explode on this timer; bosses use BossExplosion.
		if ( !bossFlag ) {
			PlayExplosion();

			// 残機爆発
			SoundManager.PlaySE( 12 );
		}
	}

	public void PlayExplosion( System.Action callback = null ) 
	{
		// The explosion object is sized by bossFlag and size_cd. The callback runs after the
		// object is created.
		SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateExplosion( modelRootCtr.rootTrans.position,
		    bossFlag,
		    size_cd,
		    (GameObject obj) =>
		    {
				if (callback != null) {
					callback();
				}
			});
	}

	// ***************************************************

	public bool CheckArrivesAttack( Configuration.eAttackRange attackRange )
	{
		if ( attackRange == Configuration.eAttackRange.Short || attackRange == Configuration.eAttackRange.Middle ) {
			// Short and middle range reach only the front row, or one moving forward. Long range
			// always reaches.
			if ( placement == ePlacement.Forward || placement == ePlacement.PreForward ) {
				return true;
			}
		} else if ( attackRange == Configuration.eAttackRange.Long ) {
			return true;
		}

		return false;
	}

	private void ChooseAimId( BattleBasePlayer defaultTarget, int aimCd )
	{
		BattlePlayerManager playerMgr = SingletonMonoBehaviour<BattlePlayerManager>.Instance;
		// Offline, the aim is always the local player and is not sent.
		if ( !BattleManager.photon.isConnected) {
			SetAimId( playerMgr.myPlayer.user_id, false );
			return;
		}


		// 挑発中
		if ( changeInStateMgr.CheckStateOne( BattleChangeInState.eChangeInState.Provocation ) ){
			return;
		}
		
		List<BattleBasePlayer> targets = playerMgr.GetMultiTargets();
		if ( targets.Count == 0 ) {
			return;
		}

		BattleBasePlayer target = null;
		
		// A negative code, as passed by Update and the battle start paths, means rule 2 (random
		// target).
		if ( aimCd < 0 ) {
			aimCd = 2;
		}

		switch (aimCd)
		{
			case 0:
			{
				// Rule 0 switches to the attacker half the time; otherwise the aim stays as it is.
				int random = UnityEngine.Random.Range( 0, 100 );
				
				if ( random < 50 ) {
					target = defaultTarget;
				}

				break;
			}
			
			case 1:
			{
				break;	  		 // 何もしない
			}

			case 2:
			{
				// Rule 2 picks uniformly from all multi-play targets.
				int randam1 = UnityEngine.Random.Range( 0, targets.Count );
				target = targets[ randam1 ];

				break;
			}

			case 4:
			{
				// Rule 4 narrows the targets to players whose equipped element equals
				// ATTR_AFFINITY[attr, 0] when any exist, then falls through to rule 3.
				if ( Configuration.ATTR_AFFINITY[ attr, 0 ] != 0 ) {									
					List<BattleBasePlayer> newTargets = new List<BattleBasePlayer>();
					foreach ( BattleBasePlayer p in targets ) {
						byte eleCd = 0;
						if ( p is BattleTeamPlayer ) {
							BattleTeamPlayer _p = p as BattleTeamPlayer;
							eleCd = _p.cardList[_p.equipCardNo].mst.element_cd;
						} else {
							BattlePlayer _p = p as BattlePlayer;
							eleCd = _p.equipCard.attr;
						}

						if ( (byte)Configuration.ATTR_AFFINITY[ attr, 0 ] == eleCd ) {
							newTargets.Add( p );
						}
					}
					
					if ( newTargets.Count > 0 ) {
						targets = newTargets;
					}
				}
				
				goto case 3;
			}
			
			case 3:
			{
				// Rule 3 picks the highest current HP; on a tie, the first in list order wins.
				// Codes outside 0–4 leave the aim unchanged.
				foreach ( BattleBasePlayer p in targets ) {
					if ( target == null || p.nowHP > target.nowHP ) {
						target = p;
					}
				}
				break;
			}
		}

		if ( target != null ) {
			SetAimId( target.user_id, true );
		}
	}
	
	public void SetAimId( ulong aimId, bool isSend )
	{
		// Sends only when asked, so received aim updates are not sent again.
		aim_user_id = aimId;
		if ( isSend ) {
			BattleManager.photon.SendEnemyAim( unique_id, aimId );
		}
	}

	private void OnTouchEnemy()
	{
		// Taps are ignored on dead enemies and while the battle is locked.
		if ( IsDead() ) { return; }
		if ( SingletonMonoBehaviour<BattleManager>.Instance.IsLock() ) { return; }

		SingletonMonoBehaviour<BattleEnemyManager>.Instance.SetTarget( this );
	}

	public void TurnOnMoveRanks()
	{
		// Forces an advance without CheckAdvance's overlap test, but never restarts a pending or
		// finished advance.
		if ( placement == ePlacement.PreForward || nowState == eMode.Move ) {
			return;
		}

		if ( moveRanksMode == eMoveRanksMode.End ) {
			return;
		}

		placement = ePlacement.PreForward;
		moveRanksMode = eMoveRanksMode.Init;
	}

	/// <summary>
	/// 死亡やられ
	/// </summary>
	/// <returns>The dead.</returns>
	public override bool IsDead()
	{
		if ( master_enemy.defeat_hp_rate > 0 ) {
			// With defeat_hp_rate set, the enemy counts as dead below that share of max HP; maxHP
			// 1000 at 0.3 is dead below 300.
			if ( nowHP < maxHP * master_enemy.defeat_hp_rate ) {
				return true;
			}

			return base.IsDead();
		} else {
			return base.IsDead();
		}
	}

	//*******************************************
	// ポーズ処理

	public void PlayerSkillStart()
	{
		// The iTween motion is stopped rather than paused, so PlayerSkillEnd has nothing to resume
		// for it.
		iTween.Stop( model.transform.gameObject );
		if ( nowAction != null && nowAction.effect != null ) {
			nowAction.effect.Pause();
		}
		if ( motionCtr != null ) {
			motionCtr.Pause();
		}
		if ( normalAttackEffect != null ) {
			normalAttackEffect.Pause();
		}
		if ( activeSkill != null ) {
			activeSkill.Pause();
		}
		if ( skill1 != null ) {
			skill1.Pause();
		}
		if ( skill2 != null ) {
			skill2.Pause();
		}
	}

	public void PlayerSkillEnd()
	{
		if ( nowAction != null && nowAction.effect != null ) {
			nowAction.effect.Resume();
		}
		if ( motionCtr != null ) {
			motionCtr.Resume();
		}
		if ( normalAttackEffect != null ) {
			normalAttackEffect.Resume();
		}
		if ( activeSkill != null ) {
			activeSkill.Resume();
		}
		if ( skill1 != null ) {
			skill1.Resume();
		}
		if ( skill2 != null ) {
			skill2.Resume();
		}
	}

	//****************************************
	// アクティブ敵特性
	//****************************************
	//敵特性 回避／耐性
	// ガード敵特性バフ　100%発動とか
	/// <summary>
	/// 遠氏攻撃回避
	/// </summary>
	public bool TraitMissCheck( BattleCard card )
	{
		uint extraKey = 0;
		bool safe = false;
		// Weapon types 6–7 share the shield flag and 8–11 share the staff flag. Any other type has
		// no avoid trait.
		switch( card.weaponType ) {
		case 1:
			extraKey = LARGESOWRD_ATTACK_AVOID;
			break;
		case 2:
			extraKey = AX_ATTACK_AVOID;
			break;
		case 3:
			extraKey = SPEAR_ATTACK_AVOID;
			break;
		case 4:
			extraKey = LONGSOWRD_ATTACK_AVOID;
			break;
		case 5:
			extraKey = BOW_ATTACK_AVOID;
			break;
		case 6:
		case 7:
			extraKey = SHIELD_ATTACK_AVOID;
			break;
		case 8:
		case 9:
		case 10:
		case 11:
			extraKey = STAFF_ATTACK_AVOID;
			break;
		}

		// A set bit always has a stored percentage, because SetExtraData writes both and
		// ResetExtParamater clears both. Example: a bow avoid of 40 dodges on rolls 0–39.
		if ( ( extraKey != 0 ) && ( Util.IsBit( extraStatusFlg, extraKey ) == true ) ) {
			int data = extraStatusData[extraKey];
			int random = UnityEngine.Random.Range( 0, 100 );
			if ( random < data ) {
				safe = true;
			}
		}

		return safe;
	}
	
	public float TraitResistCheck( BattleCard card )
	{
		uint extraKey = 0;
		float resist = 1.0f;
		switch( card.weaponType ) {
		case 1:
			extraKey = LARGESOWRD_ATTACK_RESIST;
			break;
		case 2:
			extraKey = AX_ATTACK_RESIST;
			break;
		case 3:
			extraKey = SPEAR_ATTACK_RESIST;
			break;
		case 4:
			extraKey = LONGSOWRD_ATTACK_RESIST;
			break;
		case 5:
			extraKey = BOW_ATTACK_RESIST;
			break;
		case 6:
		case 7:
			extraKey = SHIELD_ATTACK_RESIST;
			break;
		case 8:
		case 9:
		case 10:
		case 11:
			extraKey = STAFF_ATTACK_RESIST;
			break;
		}

		if ( ( extraKey != 0 ) && ( Util.IsBit( extraStatusFlg, extraKey ) == true ) ) {
			int data = extraStatusData[extraKey];
			// The stored value is a resist percentage: 30 gives a damage multiplier of 0.7, and
			// 100 gives 0.
			resist = (100 - data) / 100.0f;
		}

		return resist;
	}
	
	//*************************************************

	#region 途中再開↓
	
	public override Dictionary<string, object> Save()
	{
		Dictionary<string, object> json = base.Save();
		
		// Every key here must match one read in Resume. moveInitPos is written as text and parsed
		// back with GuardiansUtil.ConvertStringToVector3.
		json.Add( "breakCount", breakCount );
		json.Add( "inInitPosFlag", inInitPosFlag );		
		json.Add( "breakFlag", breakFlag );
		json.Add( "restBreakTime", restBreakTime );
		json.Add( "breakTime", breakTime );
		json.Add( "guardTime", guardTime );
		json.Add( "moveRanksMode", (int)moveRanksMode );
		json.Add( "moveInitPos", moveInitPos.ToString() );
		json.Add( "placement", (int)placement );
		json.Add( "nowSpdGauge", nowSpdGauge );
		json.Add( "spdGaugeMax", spdGaugeMax );
		json.Add( "nowSkillCount", nowSkillCount );
		json.Add( "nowGuardGauge", nowGuardGauge );
		json.Add( "timerMode", (int)timerMode );
		json.Add( "flinchState", (int)flinchState );
		
		return json;
	}
	
	public override void Resume( object json )
	{
		base.Resume( json );
		
		DataBase dataBase = new DataBase( json );
		// breakCount is read back as a uint and cast to float.
		breakCount = (float)dataBase.getValue<uint>( "breakCount" );
		inInitPosFlag = dataBase.getValue<bool>( "inInitPosFlag" );
		breakFlag = dataBase.getValue<bool>( "breakFlag" );
		restBreakTime = dataBase.getValue<float>( "restBreakTime" );
		breakTime = dataBase.getValue<float>( "breakTime" );
		guardTime = dataBase.getValue<float>( "guardTime" );
		moveRanksMode = (eMoveRanksMode)dataBase.getValue<int>( "moveRanksMode" );
		string vector = dataBase.getValue<string>( "moveInitPos" );
		moveInitPos = GuardiansUtil.ConvertStringToVector3( vector );
		placement = (ePlacement)dataBase.getValue<int>( "placement" );
		nowSpdGauge = dataBase.getValue<float>( "nowSpdGauge" );
		spdGaugeMax = dataBase.getValue<float>( "spdGaugeMax" );
		nowSkillCount = dataBase.getValue<int>( "nowSkillCount" );
		nowGuardGauge = dataBase.getValue<float>( "nowGuardGauge" );
		// These setters respect isMine, so timer and flinch values restore only on the owner.
		timerMode = (eTimerMode)dataBase.getValue<int>( "timerMode" );
		flinchState = (eFlinchState)dataBase.getValue<int>( "flinchState" );

		enemyGauges.InitSPDGauge( spdGaugeMax, nowSpdGauge );
		enemyGauges.SetSkillGauge( skill_turn, nowSkillCount );

		if ( breakFlag ) {
			enemyGauges.guardBlakeGauge.Initialize( breakTime, restBreakTime );
			enemyGauges.guardBlakeGauge.ChangeColorForeground( new Color32( 251, 153, 192, 255 ) );
			ProductionArmorBreak();
		} else {
			enemyGauges.guardBlakeGauge.Initialize( break_limit, breakCount );
			enemyGauges.guardBlakeGauge.ChangeColorForeground( new Color32( 255, 238, 158, 255 ) );
		}

		// An Attack in the restored states needs a fresh action object. Its targets are empty
		// until Attack resolves the aim.
		if ( CheckInState( BattleChara.eMode.Attack ) ) {
			nowAction = new AttackList( BattleManager.eActionType.Attack );
			timerMode = eTimerMode.Action;
			if ( normalAttackEffect != null ) {
				nowAction.effect = normalAttackEffect;
				nowAction.effect.InitializeBase( null, GetCreateEffectTargetList );
			}

		}

		switch ( nowState ) {
		case eMode.Idle:
			break;
		case eMode.Attack:
			break;
		case eMode.Heal:
			break;
		case eMode.Damage:
			break;
		case eMode.Guard:
			break;
		case eMode.Skill:
			break;
		case eMode.Wait:
			break;
		case eMode.Dying:
		case eMode.Dead:
			// Dead or dying non-bosses are hidden at once. Bosses keep their model for the
			// explosion sequence.
			if ( !bossFlag ) {
				DeadEnd();
			}
			break;
		default:
			break;
		}
	}

	#endregion 途中再開 ↑
	
	//****************************************
	// アクティブ敵特性

	/// <summary>
	/// 敵特性切り替え
	/// </summary>
	private void EnemyTraitSwitch( bool isInit )
	{
		// Clears every bonus first so the lists never stack; the list being applied replaces the
		// previous one entirely.
		ResetExtParamater();

		if( !isFirstActive ) {
			isFirstActive = true;
			UpdateActions( enemyTrait1, isInit );
		} else {
			isFirstActive = false;
			UpdateActions( enemyTrait2, isInit );
		}

		CheckChangeBossBGM();
	}

	/// <summary>
	/// 拡張パラメータ初期化
	/// </summary>
	private void ResetExtParamater()
	{
		ext_atk = 0;
		ext_def = 0;
		ext_breakdef = 0;
		ext_atk_speed = 0.0f;
		ext_move_speed = 0.0f;
		activeTraitName = string.Empty;
		extraStatusFlg = 0;
		extraStatusData.Clear();
	}
	
	/// <summary>
	/// 次の行動更新
	/// </summary>
	/// <param name="traitList">特性リスト</param>
	/// <param name="isInit">初期設定か否か</param>
	private void UpdateActions( List<mst_enemy_trait> traitList, bool isInit )
	{
		isSkillSwitch = false;
		bool turnChangeFlag = false;

		// Bonuses are percentages of base stats and add up across rows. For example, AtkPowerUp 20
		// on atk 500 adds 100.
		foreach ( mst_enemy_trait trait in traitList ) {
			switch ( trait.enemy_trait_type_cd ) {
			case (byte)eEnemyTraitCd.NameParam:			// 特性名変更
				activeTraitName = trait.param_text;
				break;
			case (byte)eEnemyTraitCd.Normal:			// 通常時？
				break;
			case (byte)eEnemyTraitCd.Idle:				// 待機中？
				break;
			case (byte)eEnemyTraitCd.SkillChange1:		// スキル1を強制変更
				AvsoluteSkillSiwtch( 0 );
				break;
			case (byte)eEnemyTraitCd.SkillChange2:		// スキル2を強制変更
				AvsoluteSkillSiwtch( 1 );
				break;
			case (byte)eEnemyTraitCd.SkillSwitch:		// スキル変更
				isSkillSwitch = true;
				break;
			case (byte)eEnemyTraitCd.AtkPowerUp:		// 攻撃力UP
				ext_atk += (uint)( atk * ( trait.param / 100.0f ) );
				break;
			case (byte)eEnemyTraitCd.DefPowerUp:		// 防御力UP
				ext_def += (uint)( data_enemy.def * ( trait.param / 100.0f ) );
				ext_breakdef += (uint)( data_enemy.break_def * ( trait.param / 100.0f ) );
				break;
			case (byte)eEnemyTraitCd.AtkSpdPowerUp:		// 攻撃速度UP
				ext_atk_speed += master_enemy.attack_speed * ( trait.param / 100.0f );
				// Changing the attack speed restarts the speed gauge at full, delaying the next
				// attack.
				spdGaugeMax = speed;
				nowSpdGauge = spdGaugeMax;
				enemyGauges.InitSPDGauge( spdGaugeMax, nowSpdGauge );
				break;
			case (byte)eEnemyTraitCd.MoveSpdPowerUp:	// 移動速度UP
				ext_move_speed += master_enemy.move_speed * ( trait.param / 100.0f );
				break;
			case (byte)eEnemyTraitCd.SkillTurnChange:	// スキル発動ターン変更
				skill_turn = trait.param;
				turnChangeFlag = true;
				break;
			case (byte)eEnemyTraitCd.LargeSowrdAttackAvoid:	// 大剣攻撃回避
				SetExtraData( LARGESOWRD_ATTACK_AVOID, trait.param );
				break;
			case (byte)eEnemyTraitCd.AxAttackAvoid:		// AX攻撃回避
				SetExtraData( AX_ATTACK_AVOID, trait.param );
				break;
			case (byte)eEnemyTraitCd.SpearAttackAvoid:	// スピア攻撃回避
				SetExtraData( SPEAR_ATTACK_AVOID, trait.param );
				break;
			case (byte)eEnemyTraitCd.LongSowrdAttackAvoid:// 長剣攻撃回避
				SetExtraData( LONGSOWRD_ATTACK_AVOID, trait.param );
				break;
			case (byte)eEnemyTraitCd.BowAttackAvoid:	// 弓攻撃回避
				SetExtraData( BOW_ATTACK_AVOID, trait.param );
				break;
			case (byte)eEnemyTraitCd.ShieldAttackAvoid:	// 盾攻撃回避
				SetExtraData( SHIELD_ATTACK_AVOID, trait.param );
				break;
			case (byte)eEnemyTraitCd.StaffAttackAvoid:	// 杖攻撃回避
				SetExtraData( STAFF_ATTACK_AVOID, trait.param );
				break;
			case (byte)eEnemyTraitCd.LargeSowrdAttackResist:	// 大剣攻撃耐性
				SetExtraData( LARGESOWRD_ATTACK_RESIST, trait.param );
				break;
			case (byte)eEnemyTraitCd.AxAttackResist:	// AX攻撃耐性
				SetExtraData( AX_ATTACK_RESIST, trait.param );
				break;
			case (byte)eEnemyTraitCd.SpearAttackResist:	// スピア攻撃耐性
				SetExtraData( SPEAR_ATTACK_RESIST, trait.param );
				break;
			case (byte)eEnemyTraitCd.LongSowrdAttackResit:// 長剣攻撃耐性
				SetExtraData( LONGSOWRD_ATTACK_RESIST, trait.param );
				break;
			case (byte)eEnemyTraitCd.BowAttackResist:	// 弓攻撃耐性
				SetExtraData( BOW_ATTACK_RESIST, trait.param );
				break;
			case (byte)eEnemyTraitCd.ShieldAttackResist:	// 盾攻撃耐性
				SetExtraData( SHIELD_ATTACK_RESIST, trait.param );
				break;
			case (byte)eEnemyTraitCd.StaffAttackResist:	// 杖攻撃耐性
				SetExtraData( STAFF_ATTACK_RESIST, trait.param );
				break;
			}
		}

		// Without a SkillTurnChange row, the turn count falls back to the active skill's default.
		if ( !turnChangeFlag ) {
			skill_turn = active_skill_default_turn;
		}

		// The name and anger effect appear only on a real switch, not at spawn. The effect name
		// uses a two-digit enemy size, so size 1 gives ef_en_anger_01.
		if ( !string.IsNullOrEmpty( activeTraitName ) && !isInit ) {
            enemyTraitName.SetTraitName( activeTraitName );

			StartCoroutine( ResourcesLoad.LoadEffect( "ef_en_anger_" + actionCtrl.GetEnemySize().ToString( "00" ),
			    (key, traitEffect) =>
				{
					resKeys.Add( key );
					if (traitEffect != null) {
						if ( traitEffectObj != null ) {
							GameObject.Destroy( traitEffectObj );
							traitEffectObj = null;
						}
						
						traitEffectObj = Instantiate( traitEffect ) as GameObject;
						Transform itemTrans = traitEffectObj.transform;
						itemTrans.parent = modelRootCtr.rootTrans;
						itemTrans.localPosition = Vector3.zero;
						itemTrans.localScale = Vector3.one;
					}
				} ));
		}

		// Sent every time, so a list without MoveSpdPowerUp resets the move speed bonus to 0.
		actionCtrl.UpdateMoveSpeed( ext_move_speed );
	}

	/// <summary>
	/// 追加効果データを保存
	/// </summary>
	/// <param name="key">特性CD</param>
	/// <param name="param">効果</param>
	private void SetExtraData( uint key, int param )
	{
		// The flag is set every time, but the first percentage stored for a key wins; later rows
		// with the same key do not change it.
		Util.SetBit( ref extraStatusFlg, key );
		if ( !extraStatusData.ContainsKey( key ) ) {
			extraStatusData.Add( key, param );
		}
	}

	/// <summary>
	/// 敵特性に必殺技アクティブ絶対変化
	/// </summary>
	private void AvsoluteSkillSiwtch( uint no )
	{
		// 1 selects the second skill and any other value the first, and the turn default and the
		// controller's skill index change with it.
		if ( no == 1 ) {
			activeSkill = skill2;
			active_skill_default_turn = (int)skill_turn2;
		} else {
			activeSkill = skill1;
			active_skill_default_turn = (int)skill_turn1;
		}
		
		actionCtrl.SwitchSkill( no );

	}
	
	/// <summary>
	/// アクティブ必殺技変更
	/// </summary>
	private void ActiveSkillSwitch()
	{
		// Needs both skills. With only one, activeSkill stays the same.
		if ( skill1 == null || skill2 == null ) { return; }
		
		if ( activeSkill == skill1 ) {
			activeSkill = skill2;
			active_skill_default_turn = (int)skill_turn2;
			actionCtrl.SwitchSkill( 1 );
		} else {
			activeSkill = skill1;
			active_skill_default_turn = (int)skill_turn1;
			actionCtrl.SwitchSkill( 0 );
		}
	}

	//									カテ	  特性特定ID　　　　　　　ボスID
	//									　↓       ↓　　　　　　　	↓
	//									Dictionary< string, Dictionary< string, int > >

	/// <summary>
	/// 敵死亡数による特性チェック
	/// </summary>
	/// <param name="dict">敵死亡数 Dictionary< カテゴリ, Dictionary< 特性ID, 敵固有ID > >の形</param>
	public void CheckDeadCount( Dictionary< string, Dictionary< string, int > > dict )
	{
		// 特性変化
		if( enemyTraitRule.CheckChangeTraitWithDeadCount( dict ) ) {
		    // Only raises the flag; ModeIdle applies the switch when the enemy is next idle.
		    isTraitChange = true;
		    Debug.Log( "++++++++++++++++++ change trait +++++++++++++++++++++" );
		}
	}

	/// <summary>
	/// ボスのBGM切り替えチェック
	/// </summary>
	private void CheckChangeBossBGM()
	{
		if ( SingletonMonoBehaviour<BattleManager>.Instance.IsBossBattle() ) {
			// Only the enemy with the highest demo priority in a boss battle may change the BGM,
			// and only when its trait rule allows it.
			if( actionCtrl.DemoPriority == SingletonMonoBehaviour<BattleManager>.Instance.MostHighPriority() &&
				enemyTraitRule.BGMSwitch() )
			{
				SingletonMonoBehaviour<BattleManager>.Instance.ChangeBossBGM();
			}
		}
	}

	/// <summary>
	/// バトルステータス付与成功率計算
	/// </summary>
	/// <returns>付与成功率.</returns>
	public int BatStatusInForceRate( BattleChangeInState.eChangeInState st_cd )
	{
		int resist = 0;
		// A status code missing from resist_datas has 0 resistance, giving 100; a resistance of 30
		// gives 70.
		if ( master_enemy.resist_datas.ContainsKey((int)st_cd) ) {
			resist = master_enemy.resist_datas[(int)st_cd];
		}
		return 100 - resist;
	}

	public override uint GetBaseAtk()
	{
		// Base values without the trait bonuses in ext_atk, ext_def and ext_atk_speed.
		return data_enemy.atk;
	}

	public override uint GetBaseDef()
	{
		return data_enemy.def;
	}

	public override float GetBaseSpd()
	{
		return master_enemy.attack_speed;
	}

	public void DebugChangeTrait( uint traitId )
	{
		// Collects every master row with the given trait id and applies them without
		// ResetExtParamater, so the bonuses add to those already active.
		List<mst_enemy_trait> newTraitList = new List< mst_enemy_trait >();
		List<mst_enemy_trait> enemyTraitList = Global.master<mst_enemy_trait>().list;
		foreach (mst_enemy_trait trait in enemyTraitList) {
			if ( trait.enemy_trait_id == traitId ) {
				newTraitList.Add( trait );
			}
		}
		UpdateActions( newTraitList, false );
	}
}
