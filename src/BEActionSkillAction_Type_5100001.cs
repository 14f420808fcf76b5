/*
 * Plays a two-phase cut-in focused on the enemy, then runs the base skill. First the camera
 * dollies back 4 units over 1.5 s while its target jitters. Then it eases out to fixed world
 * coordinates with a rising roll, and it shakes once at 2.6 s.
 */
using UnityEngine;
using System.Collections;

public class BEActionSkillAction_Type_5100001 : BEActionSkillAction {
	public override void Skill(Hashtable	hash, System.Action	callback) {
		BattleCamera camera = SingletonMonoBehaviour<BattleCamera>.Instance;
		camera.cutin(new SkillCamera(m_Owner.modelCtr));

		base.Skill(hash, callback);
	}

	private class SkillCamera : BattleCamera.CutInCameraBase {
		BattleModelControl modelCtr;

		public SkillCamera(BattleModelControl modelCtr) {
			this.modelCtr = modelCtr;
		}

		public override IEnumerator coroutine() {
			float shakeTime = Time.time + 2.6f;
			bool shaked = false;

			// Random.Range with integers returns 1 to 99, so this side is chosen 49 times in 99.
			bool leftOrRight = Random.Range(1, 100) < 50 ? true : false;
			Vector3 BaseTarget = modelCtr.position + new Vector3(0, 0.5f, 0);
			Vector3 basePos = BaseTarget + new Vector3(leftOrRight ? 2 : -2, 0.5f, -5.5f);

			float time = 0;
			float endTime = 1.5f;
			while ((time += Time.deltaTime) < endTime) {
				float val = time / endTime;
				position = basePos + new Vector3(0, 0, -4) * val;
				target = BaseTarget + Blur() + new Vector3(0, 1f, 0) * val;
				yield return null;
			}

			Vector3 targetStart = modelCtr.position + new Vector3(0, 1, 0);
			// These end points are absolute world positions, not offsets from the enemy.
			Vector3 targetEnd = new Vector3(0, -1, 0);

			Vector3 posStart = modelCtr.position + new Vector3(0, 0.1f, -1);
			Vector3 posEnd = new Vector3(leftOrRight ? -2 : 2, 4, -12);

			time = 0;
			endTime = 2;
			while ((time += Time.deltaTime) < endTime) {
				// The square-root curve moves fast early and slows near the end.
				float val = Mathf.Pow(time / endTime, 0.5f);
				position = Vector3.Lerp(posStart, posEnd, val);
				target = Vector3.Lerp(targetStart, targetEnd, val);

				if (time > 0.5f && time < 1.5f) {
					// Adds a half-sine bump to the target between 0.5 s and 1.5 s; for example, at
					// 1.0 s it peaks at +1.25.
					target.y += Mathf.Sin((time - 0.5f) * 3.1415927f) * 1.25f;
				}

				// Shake time counts from the coroutine's start: 2.6 s minus the 1.5 s first phase
				// puts it about 1.1 s into this phase.
				if (Time.time > shakeTime && !shaked) {
					SingletonMonoBehaviour<BattleCamera>.Instance.shake(new UtilShake((float)100, (float)300, 0.03f, 0.1f), 2);
					shaked = true;
				}
				roll = roll - Time.deltaTime * (leftOrRight ? -5 : 5);
				yield return null;
			}
			end(1.5f, 10);
		}

		private Vector3 Blur() {
			return 0.1f * new Vector3(Mathf.Sin(Time.time * 3.0f), Mathf.Sin(Time.time * 3.2f + 1) * 0.25f, Mathf.Cos(Time.time * 3.75f));
		}
	}
}
