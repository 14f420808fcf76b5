/*
 * Two skill variants, each starting its own cut-in camera before the base skill runs. Both use
 * timed phases driven by Util.deltaTime. Each picks a random side, jitters the camera with a
 * sine-based Blur, and fires one shake at a fixed time after start, measured with Time.time.
 */
using UnityEngine;
using System.Collections;

public class BEActionSkillAction_Type_5200001_0 : BEActionSkillAction {
	public override void Skill(Hashtable	hash, System.Action	callback) {
		BattleCamera camera = SingletonMonoBehaviour<BattleCamera>.Instance;
		camera.cutin(new SkillCamera(m_Owner.modelCtr));

		base.Skill(hash, callback);
	}

	private class SkillCamera : BattleCamera.CutInCameraBase {
		private BattleModelControl modelCtr;
		private float SHAKE_TIME = 4.7f;

		public SkillCamera(BattleModelControl modelCtr) {
			this.modelCtr = modelCtr;
		}

		public override IEnumerator coroutine() {
			bool shaked = false;
			float shakeStartTime = Time.time + SHAKE_TIME;

			bool leftOrRight = Random.Range(1, 100) < 50 ? true : false;

			// カメラ開始位置
			target = modelCtr.position + new Vector3(0, 1.75f, -2);
			position = target + new Vector3(leftOrRight ? 3 : -3, -0.75f, -5.5f);

			// カメラ開始位置から少し移動
			float time = 0;
			float endTime = 1.5f;
			// Blur is scaled by delta time here, so the camera wanders by small offsets rather
			// than jumping.
			while ((time += Util.deltaTime) < endTime) {
				position += Blur() * Util.deltaTime;
				yield return null;
			}

			// カメラターゲットを敵に
			target = modelCtr.position + new Vector3(0, 1.00f, -2);
			// This is a low shot 10 units behind the target that drifts back at 1 unit per second
			// for 4 s.
			position = new Vector3(target.x + (leftOrRight ? 2 : -2), 0.35f, target.z - 10);
			Vector3 posSpeed = new Vector3(0, 0.1f, -1);

			time = 0;
			endTime = 4f;
			while ((time += Util.deltaTime) < endTime) {
				position += posSpeed * Util.deltaTime;

				roll = roll - Util.deltaTime * (leftOrRight ? -2 : 2);

				// The shake is due 4.7 s after start, so it lands about 3.2 s into this 4 s phase.
				if (!shaked && Time.time > shakeStartTime) {
					SingletonMonoBehaviour<BattleCamera>.Instance.shake(new UtilShake((float)100, (float)300, 0.03f, 0.25f), 2.5f);
					shaked = true;
				}
				yield return null;
			}

			end(1.5f, 10);
		}

		private Vector3 Blur() {
			return 0.5f * new Vector3(Mathf.Sin(Time.time * 6.0f), Mathf.Sin(Time.time * 4.2f + 1), Mathf.Cos(Time.time * 3.75f));
		}
	}
}

public class BEActionSkillAction_Type_5200001_1 : BEActionSkillAction {
	public override void Skill(Hashtable hash, System.Action callback) {
		BattleCamera camera = SingletonMonoBehaviour<BattleCamera>.Instance;
		camera.cutin(new SkillCamera(m_Owner.modelCtr));
		// The enemy is placed 8 units along z from the player's initial position before the base
		// skill starts.
		m_Owner.modelCtr.position = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.initPos + new Vector3(0, 0, 8);

		base.Skill(hash, callback);
	}

	private class SkillCamera : BattleCamera.CutInCameraBase {
		private BattleModelControl modelCtr;
		private float SHAKE_TIME = 3.16f;

		public SkillCamera(BattleModelControl modelCtr) {
			this.modelCtr = modelCtr;
		}

		public override IEnumerator coroutine() {
			bool shaked = false;
			float shakeStartTime = Time.time + SHAKE_TIME;

			bool leftOrRight = Random.Range(1, 100) < 50 ? true : false;

			// カメラ開始位置
			Vector3 baseTarget;
			target = baseTarget = modelCtr.position + new Vector3(0, 1.75f, -0);
			position = target + new Vector3(leftOrRight ? 2 : -2, -1.5f, -9.5f);

			// カメラ開始位置指定時間内を少し移動
			float time = 0;
			float endTime = 1.5f;
			while ((time += Util.deltaTime) < endTime) {
				position += Blur() * Util.deltaTime;
				if (time > 0.7f) {
					// The target rises 2 units between 0.7 s and 1.5 s on an ease-out curve; for
					// example, at 1.1 s it has risen 0.5^0.35 ≈ 0.79, about +1.57.
					float val = Mathf.Pow((time - 0.7f) / (endTime - 0.7f), 0.35f);
					target.y = baseTarget.y + 2.0f * val;
				}
				yield return null;
			}

			// カメラ位置指定時間内を移動
			target = modelCtr.position + new Vector3(0, 2.5f, -2);
			Vector3 startPosition = position;
			Vector3 endPosition = startPosition + new Vector3(0, 0.5f, -11f);

			time = 0;
			endTime = 1f;
			while ((time += Util.deltaTime) < endTime) {
				// An exponent of 0.3 front-loads the 11-unit pull-back, so most of it happens
				// early in the second.
				position = Vector3.Lerp(startPosition, endPosition, Mathf.Pow(time / endTime, 0.3f));
				yield return null;
			}

			// 指定時間カメラ移動
			Vector3 posSpeed = new Vector3(leftOrRight ? -1.5f : 1.5f, 0.1f, -0.25f);
			time = 0;
			endTime = 1.5f;
			while ((time += Util.deltaTime) < endTime) {
				position += posSpeed * Util.deltaTime;

				// 3.16 s from start, minus the earlier 1.5 s and 1 s phases, puts the shake about
				// 0.66 s into this phase.
				if (Time.time > shakeStartTime && !shaked) {
					SingletonMonoBehaviour<BattleCamera>.Instance.shake(new UtilShake(200, 50, 0.2f, 0.4f), 1.5f);
					shaked = true;
				}
				yield return null;
			}

			end(1f, 5f);
		}

		private Vector3 Blur() {
			return 1.15f * new Vector3(Mathf.Sin(Time.time * 6.0f), Mathf.Sin(Time.time * 4.2f + 1), Mathf.Cos(Time.time * 3.75f));
		}
	}
}
