/*
 * Moves an enemy model across the ground toward a target until it is within an attack distance,
 * and pushes it aside when its collider hits another enemy. SetupInit must run first, because
 * every method reads m_Owner. Step length scales with base plus extra speed, taken as a percentage
 * of ABS_MOVE_SPD, times the owning enemy's delta time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BEActionMove : BEActionBase {
	/// <summary>
	/// Marks an omitted argument: SetupInit keeps the field's default whenever it receives exactly
	/// this value.
	/// </summary>
	protected const float NULL_PARAMATER = -100f;

	protected const float PLAYER_DISTANCE	= 0.0f;
	protected const float ABS_MOVE_SPD = 6.0f;
	/// <summary>
	/// Speeds are percentages, so 100 gives the full ABS_MOVE_SPD rate.
	/// </summary>
	protected const float DEF_MOVE_SPD = 100.0f;
	protected const float DEF_ATTACK_DISTANCE = 100.0f;

	protected float	m_BaseMoveSpd = DEF_MOVE_SPD;
	protected float	m_ExtMoveSpd = 0;

	protected float	m_BaseAtkDistance = 0;
	protected float	m_ExtAtkDistance = 0;

	protected Rigidbody m_Rigid;

	protected IEnumerator m_BaseCoro = null;
	protected IEnumerator m_MoveCoro = null;

	private Transform targetTransform;

	public void SetupInit(BEActionCtrl owner, Rigidbody rigid, float speed = NULL_PARAMATER, float distance = NULL_PARAMATER) {
		m_Owner = owner;
		m_Rigid = rigid;
		if (speed != NULL_PARAMATER) {
			m_BaseMoveSpd = speed;
		}
		if (distance != NULL_PARAMATER) {
			m_BaseAtkDistance = distance;
		}
	}

	public void UpdateMoveSpeed(float speed) {
		m_ExtMoveSpd = speed;
	}

	/// <summary>
	/// Returns true when the move is done and false while still approaching. It is done if another
	/// target is already within inviolableDistance, and then the model is not moved. It is also
	/// done if this step leaves the model within atkDistance plus the error margin.
	/// </summary>
	protected virtual bool _Move(Vector3 targetPos, float atkDistance, List<Transform> otherTargets = null, float inviolableDistance = PLAYER_DISTANCE) {
		if (otherTargets != null) {
			bool isCollide = GuardiansUtil.CheckWithinDistances(m_Owner.modelCtr.position, otherTargets, inviolableDistance);
			if (isCollide) {
				return true;
			}
		}
		Vector3	newPos = CalcMoveDistance(targetPos, atkDistance);
		m_Owner.modelCtr.position = newPos;
		float checkPosition = Vector3.Distance(m_Owner.modelCtr.position, targetPos);
		if (checkPosition <= atkDistance + Configuration.VALUE_AN_ERROR) {
			return true;
		}

		return false;
	}

	protected virtual Vector3 CalcMoveDistance(Vector3 targetPos, float atkDistance) {
		float moveSpd = ABS_MOVE_SPD;
		Vector3	targetDir = targetPos - m_Owner.modelCtr.position;
		// The y component is zeroed, so each step stays horizontal.
		targetDir.y	= 0;

		Vector3 moveDistance = targetDir.normalized * moveSpd * m_Owner.m_enemy.GetMyDeltaTime() * ((m_BaseMoveSpd + m_ExtMoveSpd) / 100f);
		// The step is capped by the remaining gap. Example: gap 10, atkDistance 2, speed 6 × delta
		// 0.02 × (100+0)/100 gives 0.12, so the model moves 0.12. With a gap of 1.5 the result is
		// −0.5, so the model steps back to exactly atkDistance.
		float distance = Mathf.Min(targetDir.magnitude - atkDistance, moveDistance.magnitude);
		moveDistance = targetDir.normalized * distance;
		moveDistance = moveDistance + m_Owner.modelCtr.position;

		return moveDistance;
	}

	override public void StopAction() {
		if (m_BaseCoro != null) {
			StopCoroutine(m_BaseCoro);
		}

		if( m_MoveCoro != null )
		{
			StopCoroutine(m_MoveCoro);
		}
	}

	protected void SetHitColliderCheck(System.Action<Collision> HitColliderCallback) {
		m_Owner.m_enemy.modelRootCtr.SetColliderHitCallback(HitColliderCallback);
	}

	protected void ReleaseHitColliderCheck() {
		m_Owner.m_enemy.modelRootCtr.SetColliderHitCallback(null);
	}

	protected virtual void HitCollider(Vector3 targetPos, Collision collider) {
		Vector3	targetDir = targetPos - m_Owner.modelCtr.position;

		// 壁モデル取得
		BattleEnemy	enemy	= collider.transform.parent.gameObject.GetComponent<BattleEnemy>();
		Vector3	colliderDirection = m_Owner.modelCtr.position - enemy.modelRootCtr.baseTrans.position;

		float	angle = Vector3.Angle(targetDir, colliderDirection);
		// The push blends twice the away-from-collider direction with the target direction. Below
		// 90° nothing moves. At 170° or more, where the two are almost head-on, x and z are each
		// moved 3 further from zero.
		colliderDirection = colliderDirection * 2f + targetDir;

		if (angle < 90f) {
			return;
		} else if (angle >= 170f) {
			colliderDirection.x += (colliderDirection.x >= 0 ? +3f : -3f);
			colliderDirection.z += (colliderDirection.z >= 0 ? +3f : -3f);
		}

		Vector3 moveDelta = colliderDirection.normalized * 10f * SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime();
		Vector3 newVec = m_Owner.modelCtr.position;
		newVec += moveDelta;
		m_Owner.modelCtr.position = newVec;
	}
}
