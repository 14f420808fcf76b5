/*
 * Approaches a target transform until it is within attack range. Forward stores the target and, if
 * it is not null, starts ForwardNeedCheck. ForwardNeedCheck faces the target, sets mass to 12 and
 * turns on collision checking. Only when the enemy is farther than the range does it run
 * ForwardMove as a nested coroutine, before releasing the check and running the callback. With a
 * null target nothing starts and the callback is never called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BEActionForward : BEActionMove {

	/// <summary>
	/// HitColliderFoward reads this field; Forward copies its local of the same name into it.
	/// </summary>
	private Transform targetTransform;
	public BEActionForward() : base() {
	}

	//--------------------------------------------------
	public virtual void Forward(Hashtable hash, Action callback) {
		Transform targetTransform = (Transform)hash["target"];
		this.targetTransform = targetTransform;
		if (targetTransform != null) {
			m_BaseCoro = ForwardNeedCheck(targetTransform, hash,
				() => {
					if (callback != null) {
						callback();
					}
			});
			StartCoroutine(m_BaseCoro);
		}
	}

	protected virtual IEnumerator ForwardNeedCheck(Transform targetTrans, Hashtable hash, Action callback) {
		m_Owner.m_enemy.inInitPosFlag = false;
		m_Owner.m_enemy.LookAtTarget(targetTrans);
		m_Rigid.mass = 12f;

		SetHitColliderCheck(HitColliderFoward);
		float withForwardDirection = Vector3.Distance(m_Owner.modelCtr.transform.position, targetTrans.position);
		// Range is half the enemy's Z size plus the base and extra attack distance. For example,
		// size 2, base 1.5 and extra 0.5 give 3.
		float withForwardAttackDistance = 0 + m_Owner.m_enemy.GetSizeZ() / 2 + m_BaseAtkDistance + m_ExtAtkDistance;

		if (withForwardDirection > withForwardAttackDistance) {
			m_MoveCoro = ForwardMove(targetTrans, withForwardAttackDistance);

			yield return StartCoroutine(m_MoveCoro);
		}
		ReleaseHitColliderCheck();

		if (callback != null) {
			callback();
		}
	}

	/// <summary>
	/// time sets a minimum run time. The loop ends only when _Move reports arrival and at least
	/// time seconds of battle time have passed; the default of 0 ends on arrival.
	/// </summary>
	protected virtual IEnumerator ForwardMove(Transform targetTrans, float atkDistance, float time = 0) {

		bool isMove = true;
		float countTime = 0f;
		do {
			m_Owner.m_enemy.LookAtTarget(targetTrans);
			bool moveEnd = _Move(targetTrans.position, atkDistance, null, 0f);

			if (moveEnd && countTime >= time) {
				isMove = false;
			} else {
				yield return null;
				countTime += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime();
			}
		} while (isMove);
	}


	protected virtual void HitColliderFoward(Collision collider) {
		// Depends on Forward having stored the target first.
		HitCollider(targetTransform.position, collider);
	}
}
