/*
 * Turns toward the target and sets mass to 12 but never moves. After one frame the callback runs.
 * This Forward does not store the target field, and collision checking is never switched on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BEActionForward_None : BEActionForward {

	public BEActionForward_None() : base() {
	}

	//--------------------------------------------------

	public override void Forward(Hashtable hash, Action callback) {
		Transform targetTransform = (Transform)hash["target"];

		// A null target still starts nothing, so the callback is not called.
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

	protected override IEnumerator ForwardNeedCheck(Transform targetTrans, Hashtable hash, Action callback) {
		m_Owner.m_enemy.LookAtTarget(targetTrans);
		m_Rigid.mass = 12f;

		yield return null;

		if (callback != null) {
			callback();
		}
	}
}
