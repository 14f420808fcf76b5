/*
 * Base for battle characters: it holds current and maximum HP and keeps an HP gauge in step with
 * them. It derives attack, defence, damage, heal and combo figures using additive and
 * multiplicative terms from a BattleChangeInStateManager. It also runs a stack of eMode entries
 * whose top entry is the active mode. Awake builds the stack, then Initialize must supply the
 * gauge and create the manager, and SetModel must attach the model before any position, save or
 * resume call. Overrides supply the damage formula, death handling, guard hooks and sizes, and
 * Save and Resume share one flat set of dictionary keys.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class BattleChara : MonoBehaviour
{
	public Transform gaugeTrans;
	// HP表示の位置
	public Transform traitNameTrans;
	// 特性表示の位置

	public BattleModelControl modelRootCtr;

	public uint nowHP { get; set; }
	public uint maxHP { get; set; }
	public GameObject model { get; set; }
	public Vector3 initPos { get; set; }
	public Vector3 initAngle { get; set; }
	/// <summary>
	/// AddState, SetState, CheckState and ResumeState read the last entry as the active mode, so
	/// the list must not be empty when they run.
	/// </summary>
	public List<eMode> stateStack { get; set; }
	/// <summary>
	/// Mode last adopted by CheckState; it trails the stack top until CheckState runs, which is how
	/// a change of mode is detected.
	/// </summary>
	public eMode nowState { get; set; }
	public eStateExecutionMode stateExecutionMode { get; set; }

	public abstract bool isMine { get; }

	protected UtilGauge hpGauge;
	protected BattleChangeInStateManager changeInStateMgr;
	private float timeRate;
	private bool enemyFlag;
	public bool disableAttack;

	public enum eMode
	{
		Idle = 0,
		AttackStart,
		Attack,
		Swing,
		Heal,
		Guard,
		Damage,
		Skill,
		SkillEnd,
		Dying,
		Dead,
		Win,
		Wait,
		Forward,
		Back,
		AttackBack,
		Move,
		ActionInability,
		ActionEnd,
		AttackEnd,
		Bounce, // 跳ね返り
		Counter,
		ArmorBreak,
		Continue,
		SkillStart,
		SkillForwardPreWait,
		SkillForward,
		SkillActionPreWait,
		SkillAction,
		SkillActionEnd,
		SkillBack,
		Intro
	}
	

	public enum eStateExecutionMode
	{
		None,
		Start,
		Doing,
		End,
		Wait
	}

	
	// Use this for initialization
	public void Awake ()
	{
		// Starting with Idle as the only stack entry gives the state methods a top to read before
		// anything is pushed.
		nowHP = 0;
		maxHP = 0;
		model = null;
		timeRate = 1.0f;
		nowState = eMode.Idle;
		stateExecutionMode = eStateExecutionMode.Start;
		stateStack = new List<eMode>();
		stateStack.Add(nowState);
	}

	/// <summary>
	/// Must precede any HP, damage, heal or change-in-state call, as those use the gauge and the
	/// manager created here.
	/// </summary>
	public void Initialize (UtilGauge utilHpGauge, bool enemy_flag = true, Transform buffStatusIconParentTrans = null, Transform deBuffStatusIconParentTrans = null)
	{
		hpGauge			= utilHpGauge;
		enemyFlag		= enemy_flag;
		changeInStateMgr		= new BattleChangeInStateManager(this, buffStatusIconParentTrans, deBuffStatusIconParentTrans);

		if(enemyFlag)
		{
			ActiveUI(false);
		}
	}

	public virtual void SetHP(uint now_hp, uint max_hp)
	{
		nowHP	= now_hp;
		maxHP	= max_hp;
		hpGauge.Initialize ((float)maxHP, (float)nowHP);
	}

	public void SetModel(GameObject mdel)
	{
		model = mdel;
		initPos = mdel.transform.position;
		initAngle = mdel.transform.eulerAngles;
		// Parenting the gauge anchor to the model at its local origin makes the HP display move
		// with the model.
		gaugeTrans.parent = mdel.transform;
		gaugeTrans.localPosition = Vector3.zero;
	}

	public void UpdateInitPos()
	{
		initPos = model.transform.position;
		initAngle = model.transform.eulerAngles;
	}

	public virtual void Init()
	{
		if(enemyFlag)
		{
			ActiveUI(false);
		}
	}

	/// <summary>
	/// Adds the additive bonus first and floors it at zero, then applies the state multiplier and a
	/// random roll from the configured fluctuation range; e.g. atk 100, bonus -20, multiplier 1.5
	/// and roll 1.0 give 80 * 1.5 = 120.
	/// </summary>
	public virtual float CalcAtkPower(float atk, int hitCombo)
	{
		atk += changeInStateMgr.CalcAddAtk();
		if (atk <= 0) atk = 0;
		
		float rand = Random.Range (Configuration.FLUCTUATION_MIN, Configuration.FLUCTUATION_MAX);
		float power = atk * changeInStateMgr.CalcMultiplicationAtk() * rand;
		return power;
	}

	/// <summary>
	/// Same order as attack but without the random roll, and the result is halved; e.g. def 40,
	/// bonus 10 and multiplier 1.2 give 50 * 1.2 / 2 = 30.
	/// </summary>
	public virtual float CalcDefPower(float def)
	{
		float calcDef = def + changeInStateMgr.CalcAddDef();
		if (calcDef <= 0) calcDef = 0;
		
		float deffence = calcDef * changeInStateMgr.CalcMultiplicationDef ();
		deffence /= 2.0f;
		return deffence;
	}

	public virtual long CalcDamage(float power, byte attrType, bool skillDamageFlag)
	{
		long damage = 0;
		return damage;
	}

	/// <summary>
	/// Truncates power minus defence toward zero, lets the state manager adjust it by attribute,
	/// then floors it at 1; e.g. power 20.7 against defence 30 gives -9, which becomes 1 unless the
	/// manager lifts it above zero.
	/// </summary>
	protected long _CalcDamage(float power, float deffence, byte damageAttr)
	{
		long damage = (long)(power - deffence);

		damage = changeInStateMgr.CalcDamage (damage, damageAttr);

		if (damage <= 0)
		{
			damage = 1;
		}

		return damage;
	}

	private void Damage(long damage)
	{
		AddHP (-damage);
		if (IsDead())
		{
			Dead ();
		}
	}
	
	public virtual void DamageHit(long damage, byte atkAttr = 0, byte defAttr = 0)
	{
		// The popup shows the value as given, while HP and the gauge use it clamped at zero.
		long damageAmount	= damage;
		if (damage < 0)
		{
			damage				= 0;
		}
		Damage (damage);

		BattleNumberPopup.eType type;
		if( this is BattlePlayer || this is BattleTeamPlayer )
		{
			type = BattleNumberPopup.eType.PlayerDamage;
		}else{
			type = BattleNumberPopup.eType.EnemyDamage;
		}
		changeInStateMgr.DamageCheck(atkAttr);
		BattleNumberPopup number = SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateNumberPopup(getModelDamagePos(), damageAmount.ToString(), type);
		number.DamageInitialize(damageAmount, 50.0f, atkAttr, defAttr);
		// The gauge moves by the whole damage, even when AddHP stopped HP at zero.
		hpGauge.AddValue((float)-damage);
	}

	protected virtual void Dead()
	{
	}

	/// <summary>
	/// Scales by the combo value, truncates and floors at zero; e.g. heal 100 at combo 1.25 gives
	/// 125.
	/// </summary>
	public long CalcHeal(uint heal, float comboNum = 1.0f)
	{
		long healAmount = (long)((float)heal * comboNum);
		if (healAmount <= 0)
		{
			healAmount = 0;
		}

		return healAmount;
	}

	/// <summary>
	/// Fraction of maximum HP, truncated and not floored; e.g. 1000 max, param 0.25 and combo 1
	/// give 250.
	/// </summary>
	public long CalcHeal2(uint maxHp, float param, float comboNum = 1.0f)
	{
		long healAmount = (long)((float)maxHp * param * comboNum);

		return healAmount;
	}

	public long CalcEnhanceJamming(uint atk, int comboNum)
	{
		float comboCoefficient = GetComboCoefficient (comboNum);
		float rand = Random.Range (Configuration.FLUCTUATION_MIN, Configuration.FLUCTUATION_MAX);
		long damage = (long)((float)atk * comboCoefficient * rand);
		if (damage <= 0)
		{
			damage = 0;
		}

		return damage;
	}

	/// <summary>
	/// Only shows the popup at mid-height and raises the gauge; nowHP is untouched, which is why
	/// RecoveryHP calls AddHP first.
	/// </summary>
	public void HealHit(long healAmount)
	{
		BattleNumberPopup number = SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateNumberPopup(getModelCenter(), healAmount.ToString(), BattleNumberPopup.eType.Heal);
		number.DamageInitialize(healAmount, 50.0f, 0,0);
		hpGauge.AddValue((float)healAmount);
	}

	public virtual void RecoveryHP(long healValue)
	{
		AddHP (healValue);
		HealHit (healValue);
	}

	/// <summary>
	/// The manager's AddState takes the effect before the limit and append values, so the arguments
	/// are reordered here.
	/// </summary>
	public virtual void AddChangeInState(BattleChangeInState.eChangeInState stateType, BattleChangeInState.eLimitJudge judgeType , BattleChangeInState.eMakerState makerType, 
	                                   float JudgeMaxSeconds, float abilityAppend, float effect, byte[] targetAttr,byte[] targetWeaponCd)
	{
		changeInStateMgr.AddState(stateType, judgeType, makerType, effect, JudgeMaxSeconds, abilityAppend,targetAttr,targetWeaponCd);
	}
	public void AddChangeInState(BattleChangeInState.eChangeInState stateType, BattleChangeInState.eLimitJudge judgeType , BattleChangeInState.eMakerState makerType, 
	                                   int JudgeMaxCount, float abilityAppend, float effect, byte[] targetAttr,byte[] targetWeaponCd)
	{
		// The count limit is converted to float and sent through the virtual overload, so
		// overrides also see it.
		AddChangeInState(stateType, judgeType, makerType, (float)JudgeMaxCount, abilityAppend, effect, targetAttr,targetWeaponCd);
	}
	public void AddChangeInState(BattleChangeInState.eChangeInState stateType, BattleChangeInState.eMakerState makerType, 
	                           float param, float limit, float  abilityAppend)
	{
		// Uses no limit judge and single-zero attribute and weapon arrays; param becomes the
		// effect and limit becomes the judge maximum.
		AddChangeInState(stateType, BattleChangeInState.eLimitJudge.None, makerType, limit, abilityAppend, param, new byte[]{0}, new byte[]{0});
	}

	public virtual void RemoveChangeInState(BattleChangeInState.eChangeInState stateType)
	{
		changeInStateMgr.RemoveState(stateType);
	}
	
	public bool CheckChangeInState(BattleChangeInState.eChangeInState stateType)
	{
		return changeInStateMgr.CheckStateOne(stateType);
	}

	public void Revival()
	{
		nowHP = maxHP;
		hpGauge.AddValue ((float)maxHP);
	}

	/// <summary>
	/// Summing in long keeps a large negative change from wrapping the uint before the clamp; e.g.
	/// 30 of 100 HP plus -50 gives -20, stored as 0.
	/// </summary>
	public uint AddHP(long addHP)
	{
		long calcHp = nowHP;
		calcHp += addHP;

		//クランプ処理
		if (calcHp <= 0)
		{
			calcHp = 0;
		}
		else if (calcHp >= maxHP)
		{
			calcHp = maxHP;
		}

		nowHP = (uint)calcHp;

		return nowHP;
	}
	public virtual bool IsDead()
	{
		// nowHP is unsigned, so this holds only at exactly zero.
		if(nowHP <= 0)
		{
			return true;
		}
		return false;
	}

	public virtual void ActiveUI(bool active)
	{
		hpGauge.gameObject.SetActive(active);
	}

	public void Test()
	{
		Debug.Log ("TEst");
	}

	/// <summary>
	/// Combo 0 and combo 1 both give 1.0; beyond that the bonus grows slightly faster than linearly
	/// up to the configured cap, e.g. combo 11 gives 1 + 10^1.1 / 200, about 1.063.
	/// </summary>
	public float GetComboCoefficient(int comboNum)
	{
		if (comboNum == 0) return 1.0f;

		float coefficient = 1.0f + Mathf.Pow((float)(comboNum-1), 1.1f) / 200.0f;
		if (coefficient >= Configuration.COMBO_COEFFICIENT_MAX)
		{
			coefficient = Configuration.COMBO_COEFFICIENT_MAX;
		}

		return coefficient;
	}

	public float GetAttrCoefficient(byte attackAttr, byte defenceAttr)
	{
		float coefficient = 1.0f;

		Configuration.eAttrAffinityType type = GuardiansUtil.GetAttrAffinityType(attackAttr, defenceAttr);

		if (type == Configuration.eAttrAffinityType.Weakness)
		{
			coefficient = 1.5f;
		}
		else if (type == Configuration.eAttrAffinityType.Tolerance)
		{
			coefficient = 0.5f;
		}

		return coefficient;
	}

	public void SetTimeRate(float value)
	{
		timeRate = value;
	}

	protected float GetTimeRate()
	{
		return timeRate;
	}

	public float GetMyDeltaTime()
	{
		return SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true) * timeRate;
	}
	
	public void SetEffect(GameObject effect, string partsName,Vector3 offset)
	{
		modelRootCtr.SetEffect(effect,partsName,offset);
	}
	
	protected void InitState()
	{
		stateStack.Clear();
		stateStack.Add(eMode.Idle);
		nowState = eMode.Idle;
	}
	
	/// <summary>
	/// Pushing the mode already on top does nothing; a new top is adopted at once through
	/// CheckState.
	/// </summary>
	public void AddState(eMode state)
	{
		if (state != stateStack[stateStack.Count - 1])
		{
			stateStack.Add(state);

			CheckState();
		}
	}

	protected void SetState(eMode state)
	{
		if (state != stateStack[stateStack.Count - 1])
		{
			stateStack[stateStack.Count - 1] = state;

			CheckState();
		}
	}

	public bool CheckInState(eMode state)
	{
		bool flag = false;
		foreach (eMode e in stateStack)
		{
			if (state == e)
			{
				flag = true;
				break;
			}
		}
		return flag;
	}

	/// <summary>
	/// Drops the topmost match and lets CheckState adopt what lies beneath, so another entry must
	/// remain below it.
	/// </summary>
	protected void EndState(eMode state)
	{
		DeleteState(state);
		CheckState();
	}

	/// <summary>
	/// Scans from the top down, removing the first match or, with all set, every match; GuardReset
	/// runs once if any Guard entry was removed.
	/// </summary>
	protected void DeleteState(eMode state, bool all = false)
	{
		bool flag = false;
		for (int i = stateStack.Count - 1; i >= 0; i--)
		{
			if (stateStack[i] == state)
			{
				flag = true;
				
				stateStack.RemoveAt(i);
				if (!all)
				{
					break;
				}
			}
		}

		if (flag)
		{
			switch (state)
			{
			case eMode.Guard:
				GuardReset();
				break;
			}
		}
	}

	public virtual void CleanState()
	{
		changeInStateMgr.CleanDebuffState();
	}
	/// <summary>
	/// Acts only when the top differs from nowState: it adopts the top and restarts its execution
	/// phase. It then purges queued Wait, AttackBack, AttackEnd and Move entries other than the new
	/// mode, and runs that mode's cleanup.
	/// </summary>
	protected void CheckState()
	{
		if (nowState != stateStack[stateStack.Count - 1])
		{
			nowState = stateStack[stateStack.Count - 1];
			stateExecutionMode = eStateExecutionMode.Start;

			// stateが切り替わった際にキューの中身を消す
			if ( nowState != eMode.Wait )
			{
				DeleteState(eMode.Wait, true);
			}
			if ( nowState != eMode.AttackBack )
			{
				DeleteState(eMode.AttackBack, true);
			}
			if ( nowState != eMode.AttackEnd )
			{
				DeleteState(eMode.AttackEnd, true);
			}
			if ( nowState != eMode.Move )
			{
				DeleteState(eMode.Move, true);
			}
			
			switch (nowState)
			{
			case eMode.Idle:
				// Idle collapses the stack to a single Idle entry, dropping everything queued
				// below it.
				InitState();
				break;
			case eMode.Attack:
			case eMode.Swing:
			case eMode.Heal:
			case eMode.Skill:
				DeleteState(eMode.Guard, true);
				break;
			case eMode.ActionEnd:
				break;
			case eMode.Damage:
			case eMode.Dying:
				break;
			case eMode.Guard:
				
				break;
			case eMode.Dead:
				break;
			case eMode.Continue:
				// Continue clears leftover Damage, Dead and Dying entries so they are not resumed
				// later.
				DeleteState(eMode.Damage, true);
				DeleteState(eMode.Dead, true);
				DeleteState(eMode.Dying, true);
				break;
			default:					
				break;
			}
		}
	}
	
	/// <summary>
	/// If nowState still matches the top, restarts it with mode-specific cleanup; the closing
	/// CheckState then adopts any new top, such as Idle after a Wait.
	/// </summary>
	protected void ResumeState()
	{
		if (nowState == stateStack[stateStack.Count - 1])
		{
			stateExecutionMode = eStateExecutionMode.Start;

			if ( nowState != eMode.Wait )
			{
				DeleteState(eMode.Wait, false);
			}

			switch (nowState)
			{
			case eMode.Idle:										
				InitState();
				break;
			case eMode.Attack:
			case eMode.Swing:
			case eMode.Heal:
			case eMode.Skill:
				DeleteState(eMode.Guard, true);
				break;
			case eMode.ActionEnd:
				break;
			case eMode.Damage:
				break;
			case eMode.Dying:
				DeleteState(eMode.Attack, true);
				DeleteState(eMode.Swing, true);
				break;
			case eMode.Guard:
				GuardResume();
				break;
			case eMode.Dead:
				break;
			case eMode.Wait:
				stateStack[stateStack.Count - 1] = eMode.Idle;
				break;
			default:					
				break;
			}
		}

		CheckState();
	}

	protected virtual void ModeIdle()
	{
	}

	protected virtual void GuardResume()
	{
		
	}

	protected virtual void GuardReset()
	{
		
	}

	public virtual bool GetEnemyFlag()
	{
		return enemyFlag;
	}

	protected void StopAnim()
	{
		modelRootCtr.StopAnimation (string.Empty);
	}

	protected bool CheckIsPlayingAnim(string animName)
	{
		return modelRootCtr.CheckIsPlayingAnim (animName);
	}
	
	public virtual float GetForwardSize()
	{
		return GetSizeZ() / 2.0f;
	}
	
	public virtual float GetSizeZ()
	{
		return 1.0f;
	}
	
	public virtual float GetSizeHeight()
	{
		return 1.5f;
	}
	
	public virtual float GetSizeWidth()
	{
		return 1.0f;
	}
	
	protected Vector3 getModelCenter()
	{
		Vector3 pos = model.transform.position;
		pos.y += GetSizeHeight() / 2.0f;
		
		return pos;
	}
	
	// ダメージポップアップの表示場所を調整するため、キャラの頭の高さの四分の三、もしくは２mを取得する
	protected Vector3 getModelDamagePos()
	{
		Vector3 pos = model.transform.position;
		// E.g. the default height 1.5 gives 1.125; a height of 4 gives 3, which is capped to 2.
		float baseVec3 = GetSizeHeight() / 4.0f * 3.0f;
		pos.y += Mathf.Min(2.0f, baseVec3);
		
		return pos;
	}

	public Transform GetTransform()
	{
		return model.transform;
	}

	/// <summary>
	/// Uses a flat layout: the stack is stored as stateStack_count plus stateStack0, stateStack1
	/// and so on. Enums are stored as ints, vectors as their ToString text, and the manager's own
	/// dictionary sits under changeInStateMgr; Resume reads these exact keys.
	/// </summary>
	public virtual Dictionary<string, object> Save()
	{
		Dictionary<string, object> ret = new Dictionary<string, object> ();

		ret.Add ("nowHP", nowHP);
		ret.Add ("maxHP", maxHP);

		ret.Add ("localPosition", model.transform.localPosition.ToString ());
		ret.Add ("localEulerAngles", model.transform.localEulerAngles.ToString ());

		ret.Add ("stateStack_count", stateStack.Count);
		for (int i = 0; i < stateStack.Count; i++)
		{
			ret.Add("stateStack" + i.ToString(), (int)stateStack[i]);
		}

		ret.Add("nowState", (int)nowState);
		ret.Add("stateExecutionMode", (int)stateExecutionMode);
		ret.Add("initPos", initPos.ToString());
		ret.Add ("changeInStateMgr", changeInStateMgr.Save());

		return ret;
	}

	/// <summary>
	/// Needs Initialize and SetModel first, as it writes the gauge and the model transform; the
	/// manager is restored before ResumeState restarts the saved mode.
	/// </summary>
	public virtual void Resume(object json)
	{
		DataBase parser = new DataBase (json);
		
		nowHP = parser.getValue<uint> ("nowHP");
		maxHP = parser.getValue<uint> ("maxHP");
		hpGauge.Initialize((float)maxHP, (float)nowHP);

		string localPosition = parser.getValue<string> ("localPosition");
		string localEulerAngles = parser.getValue<string> ("localEulerAngles");

		Transform trans = model.transform;
		trans.localPosition = GuardiansUtil.ConvertStringToVector3 (localPosition);
		trans.localEulerAngles = GuardiansUtil.ConvertStringToVector3 (localEulerAngles);
		trans.localScale = Vector3.one;

		int stateStackCount = parser.getValue<int> ("stateStack_count");
		List<eMode> list = new List<eMode> ();
		for (int i=0; i<stateStackCount; i++)
		{
			list.Add ((eMode)parser.getValue<int> ("stateStack" + i.ToString()));
		}
		stateStack = list;

		nowState = (eMode)parser.getValue<int> ("nowState");
		stateExecutionMode = (eStateExecutionMode)parser.getValue<int> ("stateExecutionMode");
		string initPosStr = parser.getValue<string> ("initPos");
		initPos = GuardiansUtil.ConvertStringToVector3 (initPosStr);

		changeInStateMgr.Resume( parser.getValue<object> ("changeInStateMgr"), modelRootCtr);

		ResumeState();
	}

	public virtual void BattleSaveCall()
	{

	}

	public virtual uint GetBaseAtk(){ return 0;}
	public virtual uint GetBaseDef(){ return 0;}
	public virtual float GetBaseSpd(){ return 0;}
}
