/*
 * Walks the enemy back to a stored start position, stepping each frame through the base _Move, and
 * then runs the callback. Back keeps "initPos" from the hash so that HitColliderBack can pass it
 * to HitCollider. Collision checking is switched on only while the walk runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BEActionBack : BEActionMove {

	private Vector3 initPosison;

	public BEActionBack() : base() {
	}

	//--------------------------------------------------

	public virtual void Back(Hashtable hash, Action callback) {
		Vector3 initPos = (Vector3)hash["initPos"];
		initPosison = initPos;
		m_BaseCoro = BackMove(initPos,
			() => {
				if (callback != null) {
					callback();
				}
		});
		StartCoroutine(m_BaseCoro);
	}

	protected virtual IEnumerator BackMove(Vector3 initPos, Action callback) {

		bool isMove = true;
		// The walk ends once _Move reports the enemy is within 0.2 of the start position.
		float atkDistance = 0.2f;
		SetHitColliderCheck(HitColliderBack);
		do {
			bool moveEnd = _Move(initPos, atkDistance, null, 0f);

			if (moveEnd) {
				isMove = false;
			} else {
				yield return null;
			}
		} while (isMove);

		ReleaseHitColliderCheck();

		if (callback != null) {
			callback();
		}
	}

	protected virtual void HitColliderBack(Collision collider) {
		// Uses the field that Back set, not a value from the collision.
		HitCollider(initPosison, collider);
	}
}
