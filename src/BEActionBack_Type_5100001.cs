/*
 * Replaces the walk back with a jump. About 30% of calls use the base walk. The rest launch toward
 * the start position on an arc under gravity -20 and are pinned to y = 0 on landing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BEActionBack_Type_5100001 : BEActionBack {

	public BEActionBack_Type_5100001() : base() {
	}

	//--------------------------------------------------

	protected override IEnumerator BackMove(Vector3 initPos, Action callback) {

		SetHitColliderCheck(HitColliderBack);

		// An integer Random.Range leaves out the maximum, so it draws 1..99. Draws 1..29, which is
		// 29 of 99, take the walk.
		if (UnityEngine.Random.Range(1, 100) < 30) {
			yield return StartCoroutine(base.BackMove(initPos, callback));
			yield break;
		}

		Vector3 targetPos = initPos;

		float gravity = -20f;
		Vector3 V = targetPos - m_Owner.modelCtr.position;
		// Speed is 6, scaled by move speed as a percent (base plus extra, over 100), times 1.5.
		// For example, 100 percent gives 9 units per second.
		Vector3 speed = V.normalized * 6f * ((m_BaseMoveSpd + m_ExtMoveSpd) / 100f) * 1.5f;

		// A zero speed or zero distance ends the jump at once instead of dividing by zero below.
		if (speed.magnitude == 0f) {
			callback();
			yield break;
		}

		float endTime = (targetPos - m_Owner.modelCtr.position).magnitude / speed.magnitude;
		if (endTime == 0f) {
			callback();
			yield break;
		}
		// This reduces to -0.5 * gravity * endTime, which is 10 * endTime here: the upward speed
		// that returns the enemy to its launch height after endTime. For example, endTime 0.5
		// gives an upward speed of 5.
		speed.y = -0.5f * gravity * endTime * endTime / endTime;

		float nowTime = 0;
		while ((nowTime += m_Owner.m_enemy.GetMyDeltaTime()) <= endTime) {
			m_Owner.modelCtr.position += speed * m_Owner.m_enemy.GetMyDeltaTime();
			speed.y += gravity * m_Owner.m_enemy.GetMyDeltaTime();

			yield return null;
		}
		// The frame steps do not land exactly at y = 0, so the height is snapped.
		setYZero();
		ReleaseHitColliderCheck();
		callback();
	}


	private void setYZero() {
		Vector3 P = m_Owner.modelCtr.position;
		P.y = 0;
		m_Owner.modelCtr.position = P;
	}


	/// <summary>
	/// Gives the next position one frame toward the target on the ground plane. Speed is 2.5 units
	/// per second scaled by the move speed percent.
	/// </summary>
	protected override Vector3 CalcMoveDistance(Vector3 targetPos, float atkDistance) {
		float SPEED = 2.5f;

		Vector3 direction = targetPos - m_Owner.modelCtr.position;
		direction.y = 0f;
		Vector3 centerVec = direction.normalized * SPEED * m_Owner.m_enemy.GetMyDeltaTime() * ((m_BaseMoveSpd + m_ExtMoveSpd) / 100f);
		centerVec += m_Owner.modelCtr.position;
		return centerVec;
	}
}
