/*
 * Death variant with a longer wait. After the dead effect it waits 3 seconds. Outside boss battles
 * it then flattens the model along Y over 2 seconds while sinking it, and runs the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BEActionDead_Type_5200001 : BEActionDead {

	public BEActionDead_Type_5200001() : base() {
	}

	//--------------------------------------------------
	protected override IEnumerator DeadCalculate(Action callback) {
		SetEffect("dead", m_Owner.m_enemy.modelRootCtr);

		float time = 0f;

		while (time < 3f) {
			yield return null;
			time += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime();
		}

		// In boss battles the flattening is skipped and the callback runs right after the wait.
		if (SingletonMonoBehaviour<BattleManager>.Instance.IsBossBattle()) {
			//Bossバトルだったら
		} else {
			Vector3 baseScale = m_Owner.modelCtr.transform.localScale;
			time = 0;
			float endTime = 2f;
			while (time < endTime) {
				time += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime();
				// The Y scale factor falls linearly from 1 toward 0; for example, after 1 of the 2
				// seconds the height is half the original.
				m_Owner.modelCtr.transform.localScale =
					Vector3.Scale(baseScale, new Vector3(1f, 1f - (time / endTime), 1f));
				// Sinks at 0.25 units per second, about 0.5 units over the 2 seconds.
				m_Owner.modelCtr.position += new Vector3(0f, -0.25f * SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(), 0);
				yield return null;
			}
		}

		if (callback != null) {
			callback();
		}
	}
}
