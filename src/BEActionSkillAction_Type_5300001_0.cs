/*
 * Two skill variants, each starting a three-phase cut-in camera before the base skill runs. Each
 * phase resets the camera around the enemy and moves it with a constant velocity or an eased
 * curve. Each variant picks a random side for drift and roll, and fires one shake once Time.time
 * passes a set delay from start.
 */
using UnityEngine;
using System.Collections;

public class BEActionSkillAction_Type_5300001_0 : BEActionSkillAction {
	public override void Skill(Hashtable hash, System.Action callback) {
		BattleCamera camera = SingletonMonoBehaviour<BattleCamera>.Instance;
		camera.cutin(new SkillCamera(m_Owner.modelCtr));

		base.Skill(hash, callback);
	}

	private class SkillCamera : BattleCamera.CutInCameraBase {
		private BattleModelControl modelCtr;
		private float SHAKE_TIME = 4.5f;

		public SkillCamera(BattleModelControl modelCtr) {
			this.modelCtr = modelCtr;
		}

		public override IEnumerator coroutine() {
			bool shaked = false;
			float shakeStartTime = Time.time + SHAKE_TIME;

			bool leftOrRight = Random.Range(1, 100) < 50 ? true : false;

			// カメラ開始位置
			target = modelCtr.position + new Vector3(0, 2.75f, 0);
			position = target + new Vector3(leftOrRight ? 0 : 0, 10, -4.5f);
			// The camera backs away along its own offset from the target at 2.5 units per second,
			// in addition to the Blur drift.
			Vector3 posSpeed = (position - target).normalized * 2.5f;

			// カメラ開始位置から指定時間内を少し移動
			float time = 0;
			float endTime = 1.5f;
			while ((time += Util.deltaTime) < endTime) {
				position += Blur() * Util.deltaTime;
				position += posSpeed * Util.deltaTime;
				yield return null;
			}

			// カメラターゲットを敵に
			target = modelCtr.position + new Vector3(0, 1, -2);
			// This is a low shot 11 units behind the target that drifts back for 2 s.
			position = new Vector3(target.x + (leftOrRight ? 2 : -2), 0.35f, target.z - 11);

			// 指定時間カメラ移動
			posSpeed = new Vector3(0, 0.1f, -1);
			time = 0;
			endTime = 2f;
			while ((time += Util.deltaTime) < endTime) {
				position += posSpeed * Util.deltaTime;
				yield return null;
			}

			target = modelCtr.position + new Vector3(0, 1.5f, -2);
			position = new Vector3(target.x - 1.5f, 0.35f, target.z - 6f);
			// The fast 7-unit-per-second pull-back and the roll make up the final phase.
			posSpeed = new Vector3(leftOrRight ? 1 : -1, 0, -7f);
			time = 0;
			endTime = 1.5f;
			while ((time += Util.deltaTime) < endTime) {
				position += posSpeed * Util.deltaTime;
				roll = roll - Util.deltaTime * (leftOrRight ? -6 : 6);

				yield return null;

				// The shake is checked after the yield. At 4.5 s after start, which is 3.5 s of
				// earlier phases, it fires about 1 s into this phase.
				if (Time.time > shakeStartTime && !shaked) {
					SingletonMonoBehaviour<BattleCamera>.Instance.shake(new UtilShake((float)100, (float)300, 0.03f, 0.25f), 1.5f);
					shaked = true;
				}
			}
			end(1.5f, 4);
		}

		private Vector3 Blur() {
			return 0.5f * new Vector3(Mathf.Sin(Time.time * 6.0f), Mathf.Sin(Time.time * 4.2f + 1), Mathf.Cos(Time.time * 3.75f));
		}
	};
}

public class BEActionSkillAction_Type_5300001_1 : BEActionSkillAction {
	public override void Skill(Hashtable hash, System.Action callback) {
		BattleCamera camera = SingletonMonoBehaviour<BattleCamera>.Instance;
		camera.cutin(new SkillCamera(m_Owner.modelCtr));

		base.Skill(hash, callback);
	}

	private class SkillCamera : BattleCamera.CutInCameraBase {
		private BattleModelControl modelCtr;
		private float SHAKE_TIME = 4.666f;

		public SkillCamera(BattleModelControl modelCtr) {
			this.modelCtr = modelCtr;
		}

		public override IEnumerator coroutine() {
			bool shaked = false;
			float shakeStartTime = Time.time + SHAKE_TIME;

			bool leftOrRight = Random.Range(1, 100) < 50 ? true : false;

			// カメラ開始位置
			Vector3 baseTarget;
			target = baseTarget = modelCtr.position + new Vector3(0, 2.25f, 0);
			position = target + new Vector3(leftOrRight ? -1.5f : 1.5f, -2, -12.5f);

			// カメラ開始位置指定時間内を少し移動
			float time = 0;
			float endTime = 3f;
			while ((time += Util.deltaTime) < endTime) {
				position += Blur() * Util.deltaTime;
				if (time > 2.25f) {
					// A squared ease-in sends the target 12.75 units up during the last 0.75 s of
					// this phase.
					float val = Mathf.Pow((time - 2.25f) / (endTime - 2.25f), 2f);
					target = baseTarget + new Vector3(0, 12.75f, 0) * val;
				}
				yield return null;
			}

			// カメラターゲットを敵に
			target = modelCtr.position;
			// The camera starts 40 units above the enemy. It is launched upward at 15 units per
			// second against −30 acceleration. It peaks about 3.75 higher at 0.5 s and is back
			// near 40 at 1 s, while it drifts 2 units in z.
			position = new Vector3(target.x, 40, target.z + 5);
			Vector3 posSpeed = new Vector3(0, 15, -2);
			Vector3 posAccel = new Vector3(0, -30, 0);

			time = 0;
			endTime = 1.0f;
			// The enemy model is moved 100 units up for this phase and moved back down afterwards.
			modelCtr.position += new Vector3(0, 100, 0);
			while ((time += Util.deltaTime) < endTime) {
				posSpeed += posAccel * Util.deltaTime;
				position += posSpeed * Util.deltaTime;
				target += Blur() * Util.deltaTime;
				yield return null;
			}

			modelCtr.position -= new Vector3(0, 100, 0);

			target = modelCtr.position + new Vector3(0, 1.5f, -2);
			position = new Vector3(target.x - (leftOrRight ? -1.5f : 1.5f), 0.35f, target.z - 6f);
			posSpeed = new Vector3(leftOrRight ? 1 : -1, 0, -10f);
			time = 0;
			endTime = 1.0f;
			while ((time += Util.deltaTime) < endTime) {
				position += posSpeed * Util.deltaTime;
				roll = roll - Util.deltaTime * (leftOrRight ? -9 : 9);

				// 4.666 s from start, minus the 4 s of earlier phases, puts the shake about 0.67 s
				// into this phase.
				if (Time.time > shakeStartTime && !shaked) {
					SingletonMonoBehaviour<BattleCamera>.Instance.shake(new UtilShake((float)100, (float)300, 0.03f, 0.25f), 1.5f);
					shaked = true;
				}

				yield return null;
			}
			end(1.5f, 6);
		}

		private Vector3 Blur() {
			return 0.5f * new Vector3(Mathf.Sin(Time.time * 1.6f), Mathf.Sin(Time.time * 2.2f + 1), Mathf.Cos(Time.time * 1.75f));
		}
	}
}
