/*
 * Keeps the enemy where it is when a position change is asked for. The hash is read exactly as in
 * the base class, but ChangeMove only clears inInitPosFlag, waits one frame and runs the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class BEActionChangePosition_None : BEActionChangePosition {

	public BEActionChangePosition_None() : base() {
	}

	//--------------------------------------------------

	override public void ChangePosition(Hashtable hash, Action callback) {
		Vector3 target = (Vector3)hash["target"];
		List<Transform> otherTargets = (List<Transform>)hash["otherTargets"];

		float inviolableDistance = (float)hash["inviolableDistance"];
		m_Coroutines = ChangeMove(target, otherTargets, inviolableDistance,
			() => {
				if (callback != null) {
					callback();
				}
		});
		StartCoroutine(m_Coroutines);
	}


	protected override IEnumerator ChangeMove(Vector3 targetPos, List<Transform> otherTargets, float inviolableDistance, Action callback) {
		m_Owner.m_enemy.inInitPosFlag = false;
		// Because of this one-frame wait, the callback never runs inside the ChangePosition call
		// itself.
		yield return null;

		if (callback != null) {
			callback();
		}
		m_Coroutines = null;
	}
}
