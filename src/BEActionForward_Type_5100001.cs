/*
 * Replaces the walk toward the target with jumps. A draw of 1..24 (24 in 99) uses the base walk.
 * Otherwise, on 29 in 99 draws the enemy first hops to an offset of ±2 on x and -1 on z, faces the
 * target, waits 0.1 seconds and then jumps at it; on the rest it jumps straight at it under
 * lighter gravity. Jumps aimed at the target hand off to jump2 past 60% of the flight, and jump2
 * ends with a short slide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BEActionForward_Type_5100001 : BEActionForward {

	public BEActionForward_Type_5100001() : base() {
	}

	//--------------------------------------------------
	protected override IEnumerator ForwardMove(Transform targetTrans, float atkDistance, float time = 0) {
		if (UnityEngine.Random.Range(1, 100) < 25) {
			yield return StartCoroutine(base.ForwardMove(targetTrans, atkDistance, time));
			yield break;
		}

		m_Owner.m_enemy.inInitPosFlag = false;

		if (UnityEngine.Random.Range(1, 100) < 30) {
			float leftOrRight = (UnityEngine.Random.Range(1, 100) < 50 ? -2f : 2f);
			// atkDistance 0 means the hop lands on the offset point itself. The offset is taken
			// from the enemy transform, while the flight moves modelCtr.
			yield return StartCoroutine(jump(m_Owner.m_enemy.transform.position + new Vector3(leftOrRight, 0, -1), 0f, 1.9f, -45, false));
			m_Owner.modelCtr.transform.LookAt(targetTrans);
			yield return new WaitForSeconds(0.1f);
			yield return StartCoroutine(jump(targetTrans.position, atkDistance, 1.55f, -45, true));
		} else {
			yield return StartCoroutine(jump(targetTrans.position, atkDistance, 1.55f, -25, true));
		}
	}

	private IEnumerator jump(Vector3 targetPos, float atkDistance, float speedMultiPlier, float gravity, bool after) {
		Vector3 V = targetPos - m_Owner.modelCtr.position;
		// Shortens the flight so it stops atkDistance before the target, along the straight line
		// to it.
		targetPos = m_Owner.modelCtr.position + V.normalized * (V.magnitude - atkDistance);
		Vector3 speed = (targetPos - m_Owner.modelCtr.position).normalized * 6f * ((m_BaseMoveSpd + m_ExtMoveSpd) / 100f) * speedMultiPlier;

		if (speed.magnitude == 0f) {
			yield break;
		}

		float endTime = (targetPos - m_Owner.modelCtr.position).magnitude / speed.magnitude;

		if (endTime == 0f) {
			yield break;
		}
		// Upward speed is -0.5 * gravity * endTime. For example, at 100 percent move speed,
		// multiplier 1.55 and a level distance of 4.65: speed is 9.3, endTime is 0.5, and gravity
		// -25 gives an upward speed of 6.25.
		speed.y = -0.5f * gravity * endTime * endTime / endTime;

		float nowTime = 0;

		while ((nowTime += m_Owner.m_enemy.GetMyDeltaTime()) <= endTime) {
			speed = calcPos(nowTime, endTime, speed, gravity);

			yield return null;
			// Past 60% of the flight, jump2 carries on from the current time and speed as a
			// separate coroutine and this one ends. The caller's yield therefore resumes while the
			// last 40% of the flight and the slide are still running.
			if (after) {
				if ((nowTime / endTime) > 0.6f) {
					StartCoroutine(jump2(nowTime, endTime, speed, gravity));
					yield break;
				}
			}
		}
		setYZero();
	}

	private IEnumerator jump2(float nowTime, float endTime, Vector3 speed, float gravity) {

		while ((nowTime += m_Owner.m_enemy.GetMyDeltaTime()) <= endTime) {
			speed = calcPos(nowTime, endTime, speed, gravity);

			yield return null;
		}
		setYZero();
		StartCoroutine(slip(speed));
	}

	/// <summary>
	/// Euler step: moves by the current speed, then applies gravity to the vertical speed. The
	/// updated speed is returned because Vector3 is a value type.
	/// </summary>
	private Vector3 calcPos(float nowTime, float endTime, Vector3 speed, float gravity) {
		m_Owner.modelCtr.position += speed * m_Owner.m_enemy.GetMyDeltaTime();
		speed.y += gravity * m_Owner.m_enemy.GetMyDeltaTime();

		return speed;
	}

	/// <summary>
	/// The slide keeps 30% of the landing speed with no vertical part, tapering linearly to zero
	/// over 0.35 seconds.
	/// </summary>
	private IEnumerator slip(Vector3 speed) {
		speed *= 0.3f;
		speed.y = 0;
		float nowTime = 0;

		while ((nowTime += m_Owner.m_enemy.GetMyDeltaTime()) <= 0.35f) {
			m_Owner.modelCtr.position += speed * (1 - (nowTime / 0.35f)) * m_Owner.m_enemy.GetMyDeltaTime();

			yield return null;
		}
	}

	private void setYZero() {
		Vector3 P = m_Owner.modelCtr.position;
		P.y = 0;
		m_Owner.modelCtr.position = P;
	}
}
