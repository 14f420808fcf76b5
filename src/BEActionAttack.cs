/*
 * Runs a timed attack as a coroutine. Attack takes the target transform from the hash and starts
 * AttackCcalculate. That coroutine adds battle delta time to a clock, keeps the enemy facing the
 * target, and calls HitAndDamage each time the clock passes the next hit frame. After the last hit
 * it waits until the max frame and then runs the callback. SetupInit must be called first, because
 * the coroutine reads the rigidbody and frame values it stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BEActionAttack : BEActionBase {

	protected Rigidbody m_Rigid;

	protected float m_MaxFrame;
	/// <summary>
	/// Hit frames are animation frame numbers, read in array order. Each one becomes one
	/// HitAndDamage call, and an empty array skips straight to the max-frame wait.
	/// </summary>
	protected float[] m_HitFrame;

	public BEActionAttack() : base() {
	}

	//--------------------------------------------------

	public void SetupInit(BEActionCtrl owner, Rigidbody rigid, float maxframe, float[] hitframe) {
		m_Owner = owner;
		m_Rigid = rigid;
		m_MaxFrame = maxframe;
		m_HitFrame = hitframe;
	}

	//--------------------------------------------------

	public virtual void Attack(Hashtable hash, Action callback) {
		Transform targetTrans = (Transform)hash["targetTrans"];

		m_Coroutines = AttackCcalculate(targetTrans,
			() => {
				if (callback != null) {
					callback();
				}
		});
		StartCoroutine(m_Coroutines);
	}


	protected virtual IEnumerator AttackCcalculate(Transform targetTrans, Action callback) {
		int hitCount = 0;
		float nowFrame = 0f;
		float nextHit = 0f;
		// Mass is raised to 70 while the attack runs and is set to 10 once the max frame is
		// reached.
		m_Rigid.mass = 70f;

		while (m_HitFrame.Length > hitCount) {

			// Divides the frame number by the animation frame rate to get seconds, so it can be
			// compared with the accumulated delta time.
			nextHit = (m_HitFrame[hitCount]) / Configuration.ANIMATION_FRAMERATE;
			do {
				nowFrame += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime();

				m_Owner.m_enemy.LookAtTarget(targetTrans);

				if (nextHit > nowFrame) {
					// Paused frames add no time to the clock, so a pause pushes the hit back by
					// its own length.
					while (m_Owner.m_enemy.motionCtr.IsPause()) {
						yield return null;
					}

					yield return null;
				}
			} while (nextHit > nowFrame);

			HitAndDamage();
			hitCount++;
		}

		nextHit = (m_MaxFrame)/Configuration.ANIMATION_FRAMERATE;
		// Keeps the clock from the last hit, so the max frame counts from the start of the attack,
		// not from the last hit.
		do {
			nowFrame += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime();
			if (nextHit > nowFrame) {
				yield return null;
			}
			while (m_Owner.m_enemy.motionCtr.IsPause()) {
				yield return null;
			}
		} while (nextHit > nowFrame);

		m_Rigid.mass = 10f;

		if (callback != null) {
			callback();
		}
	}


	protected virtual void HitAndDamage() {
		string hitname = string.Empty;

		// HitAndDamage always passes an empty hit name.
		m_Owner.m_enemy.AttackHit(hitname);
	}
}
