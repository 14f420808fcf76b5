/*
 * Builds and drives an enemy's battle actions as separate components on the same GameObject.
 * Initialize stores the enemy, model name and Rigidbody, then SetActions adds the action
 * components named by inspector strings, and SetBaseActions fills every slot still empty with a
 * default component. After that, each public action method hands its Hashtable and completion
 * callback to the matching component. Of the two skill components, the one held in m_ActiveSkill
 * (chosen by SwitchSkill) serves skill actions, hit counts and stopping.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// エネミーの全アクション動作を管理するコントローラー
/// </summary>
public class BEActionCtrl : BattleActionControl
{
	/// <summary>
	/// 保有しているエネミー情報
	/// </summary>
	public BattleEnemy m_enemy {get; protected set;}

	public eAttackType atkType;

	public enum eAttackType {
		Blow = 0,
		Prick = 1,
		CutDown = 2
	}

	/// <summary>
	/// Numbering starts at 1, so GetEnemySize returns 1 to 4; the default Middle gives 3.
	/// </summary>
	public enum eEnemySize
	{
		Human = 1,
		Small,
		Middle,
		Large
	}

	[Header("---エネミーパラメータ---")]
	[SerializeField] public eEnemySize				m_EnemySize	= eEnemySize.Middle;
	//出現パラメータ
	protected BEActionStartProduction				m_StartProduction;
	/// <summary>
	/// Each ScriptName string is a component type name; empty means the default component from
	/// SetBaseActions is used for that slot.
	/// </summary>
	[SerializeField][Header("---出現パラメータ---")] protected	string					m_StartProductionScriptName		= string.Empty;
	/// <summary>
	/// Passed to the start production component at setup and read back through DemoPriority.
	/// </summary>
	[SerializeField]								 protected	int						m_DemoPriority					= 1;
	//前進パラメータ
	protected BEActionForward						m_Forward;
	[SerializeField][Header("---移動パラメータ---")] protected	string					m_ForwardScriptName				= string.Empty;
	protected BEActionBack							m_Back;
	[SerializeField]								 protected	string					m_BackScriptName				= string.Empty;
	protected BEActionAttack						m_Attack;
	protected	float								m_ExtMoveSpd;
	//通常攻撃パラメータ
	[Header("---通常攻撃パラメータ---")]
	[SerializeField]								 protected	Paramaters				m_AttackData;
			  										 protected	float					m_ExtAtkDistance;
	//スキル前進パラメータ
	protected BEActionForward						m_SkillForward;
	[SerializeField]								 protected	string					m_SkillForwardScriptName		= string.Empty;
	
	//スキルパラメータ
	[SerializeField][Header("---スキルパラメータ---")]
	public Configuration.eSkillStatus				m_FirstSkillStatus				= Configuration.eSkillStatus.AllRange;
	[SerializeField]								 protected	Paramaters				m_FirstSkillData;
	[SerializeField]								 protected	Paramaters				m_SecondSkillData;
	[SerializeField]
	public Configuration.eSkillStatus				m_SecondSkillStatus				= Configuration.eSkillStatus.AllRange;
	protected BEActionSkillAction					m_Skill1;
	protected BEActionSkillAction					m_Skill2;
	/// <summary>
	/// Skill component used by SkillAction, GetSkillHitCount, FirstSkillHitFrame, SkillEnable and
	/// StopAction; SetBaseActions sets it to m_Skill1.
	/// </summary>
	protected BEActionSkillAction					m_ActiveSkill;
	protected float									m_ExtSkillDistance;

	//死亡パラメータ
	[SerializeField]	protected	string					m_DeadScriptName = string.Empty;
	[SerializeField]	[Header("---死亡パラメータ---")]
	private             int                                 m_DeadSeNo;

	//ランク移動
	protected BEActionChangePosition				m_ChangePosition;
	protected BEActionSwing							m_Swing;
	//死亡パラメータ
	protected BEActionDead							m_Dead;
	[SerializeField]								 protected	string					m_ChangePositionScriptName		= string.Empty;
	
	[Header("---未分類---")]
	protected Action								m_callback;

	protected Rigidbody rigid;

	protected string model_name; // モデル名

	protected BattleEnemySkill runSkill;

	/// <summary>
	/// The enemy and Rigidbody are stored first because every SetupInit call in SetActions and
	/// SetBaseActions reads m_enemy.move_speed or passes rigid.
	/// </summary>
	public void Initialize(BattleModelControl mdlCtr, BattleEnemy enemy, string modelName)
	{
		this.m_enemy = enemy;
		this.model_name = modelName;

		this.rigid = GetComponent<Rigidbody>();

		//メンバを設定
		base.Initialize(mdlCtr, enemy);
		//アクション達を設定
		this.SetActions();
		// Runs after SetActions, including any subclass override, so defaults are only added for
		// slots those left null.
		this.SetBaseActions();
	}

	/// <summary>
	/// アクション一覧
	/// 個別に「エネミーコントローラー」を作成して上書きしてください
	/// </summary>
	protected virtual void SetActions()
	{
		// Each block adds a component by type name; if the result is not of the expected action
		// type the cast gives null, setup is skipped and SetBaseActions later supplies the
		// default.
		if(!string.IsNullOrEmpty(m_StartProductionScriptName))
		{
			//出現
			m_StartProduction			= this.gameObject.AddComponent(m_StartProductionScriptName.ToString()) as BEActionStartProduction;
			//出現設定
			if(m_StartProduction != null)
			{
				m_StartProduction.SetupInit(this, m_DemoPriority);
			}
		}

		if(!string.IsNullOrEmpty(m_ForwardScriptName))
		{
			//前進
			this.m_Forward				= this.gameObject.AddComponent(m_ForwardScriptName.ToString()) as BEActionForward;
			if(this.m_Forward != null)
			{
				this.m_Forward.SetupInit(this, this.rigid, this.m_enemy.move_speed, m_AttackData.m_BaseDistance);
			}
		}

		if(!string.IsNullOrEmpty(m_BackScriptName))
		{
			//後退
			this.m_Back					= this.gameObject.AddComponent(m_BackScriptName.ToString()) as BEActionBack;
			if(this.m_Back != null)
			{
				this.m_Back.SetupInit(this, this.rigid, this.m_enemy.move_speed, m_AttackData.m_BaseDistance);
			}
		}

		if(!string.IsNullOrEmpty(m_AttackData.m_ScriptName))
		{
			//通常攻撃
			this.m_Attack				= this.gameObject.AddComponent(m_AttackData.m_ScriptName.ToString()) as BEActionAttack;
			if (this.m_Attack != null)
			{
				this.m_Attack.SetupInit(this, this.rigid, m_AttackData.m_MaxFrame, m_AttackData.m_HitFrame);
			}
		}

		if(!string.IsNullOrEmpty(m_SkillForwardScriptName))
		{
			//スキル前進
			this.m_SkillForward			= this.gameObject.AddComponent(m_SkillForwardScriptName.ToString()) as BEActionForward;
			if(this.m_SkillForward != null)
			{
				// Skill forward movement takes its distance from the first skill's data, whichever
				// skill later becomes active.
				this.m_SkillForward.SetupInit(this, this.rigid, this.m_enemy.move_speed, m_FirstSkillData.m_BaseDistance);
			}
		}

		if(!string.IsNullOrEmpty(m_FirstSkillData.m_ScriptName))
		{
			//スキル１
			this.m_Skill1				= this.gameObject.AddComponent(m_FirstSkillData.m_ScriptName.ToString()) as BEActionSkillAction;
			if (this.m_Skill1 != null)
			{
				// The trailing 1 and 2 are the skill indexes that SkillEnable compares through
				// GetSkillIndex.
				this.m_Skill1.SetupInit(this, this.rigid, m_FirstSkillData.m_MaxFrame, m_FirstSkillData.m_HitFrame, 1);
			}
		}

		if(!string.IsNullOrEmpty(m_SecondSkillData.m_ScriptName))
		{
			//スキル２
			this.m_Skill2				= this.gameObject.AddComponent(m_SecondSkillData.m_ScriptName.ToString()) as BEActionSkillAction;
			if (this.m_Skill2 != null)
			{
				this.m_Skill2.SetupInit(this, this.rigid, m_SecondSkillData.m_MaxFrame, m_SecondSkillData.m_HitFrame, 2);
			}
		}

		if(!string.IsNullOrEmpty(m_ChangePositionScriptName))
		{
			//転移
			this.m_ChangePosition		= this.gameObject.AddComponent(m_ChangePositionScriptName.ToString()) as BEActionChangePosition;
			if(this.m_ChangePosition != null)
			{
				this.m_ChangePosition.SetupInit(this, this.rigid, this.m_enemy.move_speed, -100f);
			}
		}

		if(!string.IsNullOrEmpty(m_DeadScriptName))
		{
			//死亡
			this.m_Dead					= this.gameObject.AddComponent(m_DeadScriptName.ToString()) as BEActionDead;
			if (this.m_Dead != null)
			{
				this.m_Dead.SetupInit(this, this.rigid);
			}
		}
	}

	/// <summary>
	/// 必ずやることアクションセットアップ
	/// </summary>
	private void SetBaseActions()
	{
		// No null checks follow the AddComponent calls here, so each default type name must
		// resolve to its action class.
		if(this.m_StartProduction == null)
		{
			//出現
			m_StartProduction = this.gameObject.AddComponent("BEActionStartProduction") as BEActionStartProduction;
			m_StartProduction.SetupInit(this, m_DemoPriority);
		}

		if(this.m_Forward == null)
		{
			//前進
			this.m_Forward				= this.gameObject.AddComponent("BEActionForward") as BEActionForward;
			this.m_Forward.SetupInit(this, this.rigid, this.m_enemy.move_speed, m_AttackData.m_BaseDistance);
		}
		if(this.m_Back == null)
		{
			//後退
			this.m_Back					= this.gameObject.AddComponent("BEActionBack") as BEActionBack;
			this.m_Back.SetupInit(this, this.rigid, this.m_enemy.move_speed, m_AttackData.m_BaseDistance);
		}
		if(this.m_Attack == null)
		{
			//通常攻撃
			this.m_Attack				= this.gameObject.AddComponent("BEActionAttack") as BEActionAttack;
			this.m_Attack.SetupInit(this, this.rigid, m_AttackData.m_MaxFrame, m_AttackData.m_HitFrame);
		}

		if(this.m_SkillForward == null)
		{
			//スキル前進
			this.m_SkillForward			= this.gameObject.AddComponent("BEActionForward") as BEActionForward;
			this.m_SkillForward.SetupInit(this, this.rigid, this.m_enemy.move_speed, m_FirstSkillData.m_BaseDistance);
		}

		if(this.m_Skill1 == null)
		{
			//スキル１
			this.m_Skill1				= this.gameObject.AddComponent("BEActionSkillAction") as BEActionSkillAction;
			this.m_Skill1.SetupInit(this, this.rigid, m_FirstSkillData.m_MaxFrame, m_FirstSkillData.m_HitFrame, 1);
		}
		if(this.m_Skill2 == null)
		{
			//スキル２
			this.m_Skill2				= this.gameObject.AddComponent("BEActionSkillAction") as BEActionSkillAction;
			this.m_Skill2.SetupInit(this, this.rigid, m_SecondSkillData.m_MaxFrame, m_SecondSkillData.m_HitFrame, 2);
		}
		// Set only after both skills exist, so the first skill is active until SwitchSkill changes
		// it.
		m_ActiveSkill = m_Skill1;

		if(this.m_ChangePosition == null)
		{
			//転移
			this.m_ChangePosition		= this.gameObject.AddComponent("BEActionChangePosition") as BEActionChangePosition;
			this.m_ChangePosition.SetupInit(this, this.rigid, this.m_enemy.move_speed, -100f);
		}

		// The swing component has no script-name option and is created only here, using the normal
		// attack's maximum frame.
		if(this.m_Swing == null)
		{
			//攻撃モーション強制巻き戻し
			this.m_Swing				= this.gameObject.AddComponent("BEActionSwing") as BEActionSwing;
			this.m_Swing.SetupInit(this, this.rigid, m_AttackData.m_MaxFrame);
		}

		if(this.m_Dead == null)
		{
			//死亡
			this.m_Dead					= this.gameObject.AddComponent("BEActionDead") as BEActionDead;
			this.m_Dead.SetupInit(this, this.rigid);
		}
	}

	/// <summary>
	/// Only the two forward components and the back component get the new speed; position change
	/// keeps the speed it was set up with.
	/// </summary>
	public void UpdateMoveSpeed(float ext_move)
	{
		m_Forward.UpdateMoveSpeed( ext_move );
		m_Back.UpdateMoveSpeed(ext_move);
		m_SkillForward.UpdateMoveSpeed(ext_move);
	}


	public override void StartProduction(Hashtable hash, Action callback)
	{
		// In a boss battle the start production component is bypassed entirely.
		if (SingletonMonoBehaviour<BattleManager>.Instance.IsBossBattle())
		{
			// ボス戦
			StartProductionBoss(callback);
		}
		else
		{
			// 通常
			m_StartProduction.StartProduction(hash, callback);
		}
	}

	/// <summary>
	/// Turns the enemy toward the local player and completes at once; callback must not be null.
	/// </summary>
	private void StartProductionBoss(Action callback)
	{
		// 自分のプレイヤーを見る
		m_enemy.LookAtTarget(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.transform.position);
		callback.Invoke();
	}

    public int DemoPriority
    {
        get
        {
            return m_StartProduction.DemoPriority;
        }
    }

	/// <summary>
	/// Yields until the start production component's demo coroutine, run on this component, has
	/// finished.
	/// </summary>
	public virtual IEnumerator DemoCoroutine()
	{
		yield return StartCoroutine(m_StartProduction.DemoCoroutine());
	}

	public override void Forward(Hashtable hash, Action callback)
	{
		m_Forward.Forward(hash, callback);
	}

	public override void Attack(Hashtable hash, Action callback)
	{
		m_Attack.Attack(hash, callback);
	}

	public override void Back(Hashtable hash, Action callback)
	{
		m_Back.Back(hash, callback);
	}

	public override void Swing(Action callback)
	{
		m_Swing.Swing(callback);
	}

	/// <summary>
	/// Base versions of the pre-steps complete immediately; subclasses can override them to add
	/// behaviour before the skill forward or skill action.
	/// </summary>
	public virtual void SkillPreForward(Hashtable hash, Action callback)
	{
		callback.Invoke();
	}

	public virtual void SkillForward(Hashtable hash, Action callback)
	{
		m_SkillForward.Forward(hash, callback);
	}

	public virtual void SkillPreAction(Hashtable hash, Action callback)
	{
		callback.Invoke();
	}

	public virtual void SkillAction(Hashtable hash, Action callback)
	{
		m_ActiveSkill.Skill(hash, callback);
	}

	/// <summary>
	/// Skill retreat reuses the normal back component.
	/// </summary>
	public virtual void SkillBack(Hashtable hash, Action callback)
	{
		m_Back.Back(hash, callback);
	}

	/// <summary>
	/// The base version returns the active skill's count whatever motionNo is.
	/// </summary>
	public virtual int GetSkillHitCount(ulong motionNo)
	{
		return m_ActiveSkill.GetSkillHitCount();
	}


    /// <summary>
    /// Returns -1 when no first skill component is held, so callers can tell that apart from a real
    /// count.
    /// </summary>
    public int GetSkill1HitCount()
    {
        if (m_Skill1 != null)
        {
            return m_Skill1.GetSkillHitCount();
        }
        return -1;
    }

    public int GetSkill2HitCount()
    {
        if( m_Skill2 != null )
        {
            return m_Skill2.GetSkillHitCount();
        }
        return -1;
    }

	public void SetEffect()
	{
	}

	public float FirstSkillHitFrame()
	{
		float ret = 0f;
		if (m_ActiveSkill != null)
		{
			// Converts the frame number to seconds: for example, with a hit frame of 15 and a
			// frame rate of 30, ret is 0.5.
			ret = m_ActiveSkill.FirstHitFrame() / Configuration.ANIMATION_FRAMERATE;
		}
		return ret;
	}

	/// <summary>
	/// Indexes here are 0-based (0 first skill, 1 second), unlike the 1 and 2 given at setup; any
	/// other value leaves the active skill unchanged.
	/// </summary>
	public void SwitchSkill(uint no)
	{
		if (no == 0)
		{
			m_ActiveSkill = m_Skill1;
		}
		else if (no == 1)
		{
			m_ActiveSkill = m_Skill2;
		}
	}

	public bool SkillEnable()
	{
		if (m_ActiveSkill != null)
		{
			// An index other than 1 or 2 makes the skill unusable.
			int activeIdx = m_ActiveSkill.GetSkillIndex();
			Configuration.eSkillStatus activeSkillStatus;
			if (activeIdx == 1)
			{
				activeSkillStatus = m_FirstSkillStatus;
			}
			else if (activeIdx == 2)
			{
				activeSkillStatus = m_SecondSkillStatus;
			}
			else
			{
				return false;
			}

			// AllRange always allows the skill; FrontOnly allows it only while the enemy is placed
			// in front; any other status, or no active skill, returns false.
			if (activeSkillStatus == Configuration.eSkillStatus.AllRange)
			{
				return true;
			}
			else if (activeSkillStatus == Configuration.eSkillStatus.FrontOnly && (int)m_enemy.placement == (int)BattleEnemy.ePlacement.Front)
			{
				return true;
			}
		}
		return false;
	}

	public void MoveRanks(Hashtable hash, Action callback)
	{
		m_ChangePosition.ChangePosition(hash, callback);
	}

	public void Dead(Hashtable hash, Action callback)
	{
        // The death sound is played before the dead component's action starts.
        SoundManager.PlaySE((uint)this.m_DeadSeNo, false);
		m_Dead.Dead(hash, callback);
	}

	public override void StopAction()
	{
		//全部停止
		if(m_Attack != null)			m_Attack.StopAction();
		if(m_Forward != null)			m_Forward.StopAction();
		if(m_Back != null)				m_Back.StopAction();
		// Only the active skill is stopped; the other skill component is left as it is.
		if(m_ActiveSkill != null)		m_ActiveSkill.StopAction();
		if(m_SkillForward != null)		m_SkillForward.StopAction();
		if(m_ChangePosition != null)	m_ChangePosition.StopAction();
		if(m_Swing != null)				m_Swing.StopAction();
		if(m_Dead != null)				m_Dead.StopAction();

		// Stopping by name affects only coroutines this component started with the string
		// "WaitTime".
		StopCoroutine("WaitTime");
	}

	protected void LookAtTarget(Transform targetTrans)
	{
		m_enemy.LookAtTarget(targetTrans);
	}

	public int GetEnemySize()
	{
		return (int)m_EnemySize;
	}

	public void AttackSpeedChange(float newspd)
	{
		m_ExtMoveSpd = newspd;
	}

	public string GetModelName()
	{
		return model_name;
	}

	/// <summary>
	/// Serializable so it appears in the inspector; m_ScriptName names the component type,
	/// m_MaxFrame and m_HitFrame go to the attack or skill setup, and m_BaseDistance goes to the
	/// forward and back setup.
	/// </summary>
	[System.Serializable]
	public class Paramaters
	{
		public            string	m_ScriptName = string.Empty;
		public            float		m_MaxFrame;
		public            float[]	m_HitFrame;
		public            float		m_BaseDistance;
	}
}
