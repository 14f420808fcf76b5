/*
 * Runs an enemy skill as a coroutine timed in animation frames. SkillHit is called once for each
 * entry in m_HitFrame, and then the coroutine waits until m_MaxFrame before calling the callback.
 * SetupInit must supply the frame data before Skill is called, and Skill reads its skill object
 * from the "run_skill" key. Time advances by the battle delta, and paused motion holds the count.
 */
using UnityEngine;
using System.Collections;

public class BEActionSkillAction : BEActionBase {
	protected Rigidbody m_Rigid;

	protected float	m_MaxFrame;
	protected float[] m_HitFrame;

	protected BattleEnemySkill m_SkillData;

	private int	m_Index = -1;

	public void SetupInit(BEActionCtrl owner, Rigidbody rigid, float maxframe, float[] hitframe, int no) {
		m_Owner = owner;
		m_Rigid = rigid;
		m_MaxFrame = maxframe;
		m_HitFrame = hitframe;
		m_Index = no;
	}

	public virtual void Skill(Hashtable	hash, System.Action	callback) {

		m_SkillData = (BattleEnemySkill)hash["run_skill"];
		BattleChara	target = m_SkillData.GetTarget();

		Transform targetTrans = target.model.transform;

		// The callback is wrapped, so a null callback is tolerated.
		m_Coroutines = SkillCalculate(targetTrans, delegate () {
			if( callback != null )
			{
				callback();
			}
		});
		StartCoroutine(m_Coroutines);
	}

	protected virtual IEnumerator SkillCalculate( Transform targetTrans, System.Action callback ) {
		m_Owner.SetEffect();

		int hitCount = 0;
		float nowFrame = 0f;
		float nextHit = 0f;
		while (m_HitFrame.Length > hitCount) {

			// 当判定時間取得
			nextHit = m_HitFrame[hitCount] / Configuration.ANIMATION_FRAMERATE;
			do {
				nowFrame += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime();
				m_Owner.m_enemy.LookAtTarget(targetTrans);

				// The yield is skipped on the step that reaches the hit, so SkillHit runs in that
				// same frame. Because the do-loop always adds one delta, each hit consumes at
				// least one step.
				if (nextHit > nowFrame) {
					while( m_Owner.m_enemy.motionCtr.IsPause() ) {
						yield return null;
					}
					yield return null;
				}

			} while (nextHit > nowFrame);

			m_SkillData.SkillHit();

			hitCount++;

		}

		// The end frame is measured from the skill's start, not from the last hit.
		nextHit = m_MaxFrame / Configuration.ANIMATION_FRAMERATE;
		do {
			nowFrame += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime();

			if (nextHit > nowFrame) {
				yield return null;
			}

			// ポーズチェック
			while( m_Owner.m_enemy.motionCtr.IsPause() ) {
				yield return null;
			}

		} while (nextHit > nowFrame);

		if( callback != null ) {
			callback();
		}
	}

	public int GetSkillHitCount() {
		return m_HitFrame.Length;
	}

	/// <summary>
	/// スキルの最初の当たり判定を求める
	/// </summary>
	/// <returns>最初の当たり判定</returns>
	public float FirstHitFrame() {
		float ret = 0f;
		// Returns the raw frame number, not seconds, and returns 0 when there are no hits.
		if (m_HitFrame.Length > 0) {
			ret = m_HitFrame[0];
		}
		return ret;
	}

	public int GetSkillIndex() {
		return m_Index;
	}
}
