/*
 * Walks the enemy to a target point, turning to face it every frame. ChangePosition reads three
 * hash entries and starts ChangeMove. ChangeMove clears inInitPosFlag and loops until _Move
 * reports arrival within Configuration.VALUE_AN_ERROR, avoiding the other targets by the
 * inviolable distance. It then runs the callback and clears m_Coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BEActionChangePosition : BEActionMove {

	public BEActionChangePosition() : base() {
	}

	//--------------------------------------------------

	public virtual void ChangePosition(Hashtable hash, Action callback) {
		Vector3 target = (Vector3)hash["target"];
		List<Transform> otherTargets = (List<Transform>)hash["otherTargets"];

		// The hash must hold a boxed float here; unboxing any other numeric type throws
		// InvalidCastException.
		float inviolableDistance = (float)hash["inviolableDistance"];
		m_Coroutines = ChangeMove(target, otherTargets, inviolableDistance,
			() => {
				if (callback != null) {
					callback();
				}
		});
		StartCoroutine(m_Coroutines);
	}


	protected virtual IEnumerator ChangeMove(Vector3 targetPos, List<Transform> otherTargets, float inviolableDistance, Action callback) {
		m_Owner.m_enemy.inInitPosFlag = false;
		bool isMove = true;
		float adjustmentNum = Configuration.VALUE_AN_ERROR;

		do {
			m_Owner.m_enemy.LookAtTarget(targetPos);
			bool moveEnd = _Move(targetPos, adjustmentNum, otherTargets, inviolableDistance);

			if (moveEnd) {
				isMove = false;
			} else {
				yield return null;
			}
		} while (isMove);

		if (callback != null) {
			callback();
		}
		// Cleared after the callback so the field no longer points at the finished coroutine.
		m_Coroutines = null;
	}
}
