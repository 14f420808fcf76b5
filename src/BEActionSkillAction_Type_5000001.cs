/*
 * Plays a camera cut-in, then runs the base skill. Over 0.3 s the camera glides from its current
 * pose to a point 7.5 units behind the player on the side away from the enemy. That point is at
 * height 0.35 and rotated ±10 around the current target, and the camera looks 40% of the way from
 * the player to the enemy. It then orbits for 2.25 s before end(0.5f, 4).
 */
using UnityEngine;
using System.Collections;

public class BEActionSkillAction_Type_5000001 : BEActionSkillAction {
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
			// The side is taken from the sign of the enemy's x position and sets both the orbit
			// direction and the roll.
			bool leftOrRight = modelCtr.position.x >= 0 ? true : false;

			Vector3 startTarget = target;
			Vector3 endTarget = Vector3.Lerp(player.transform.position, modelCtr.position, 0.4f);
			endTarget.y = 1.5f;

			Vector3 startPos = position;
			Vector3 endPos = player.transform.position + (player.transform.position - modelCtr.position).normalized * 7.5f;
			endPos.y = 0.35f;
			endPos = UtilVector3.RotateAround(endPos, target, leftOrRight ? -10 : 10);

			roll = leftOrRight ? -10 : 10;

			float time = 0;
			float endTime = 0.3f;
			while ((time += Time.deltaTime) < endTime) {
				position = Vector3.Lerp(startPos, endPos, time / endTime);
				target = Vector3.Lerp(startTarget, endTarget, time / endTime);
				yield return null;
			}

			time = 0;
			endTime = 2.25f;
			while ((time += Time.deltaTime) < endTime) {
				position = UtilVector3.RotateAround(position, target, (leftOrRight ? -1 : 1) * Util.deltaTime);
				yield return null;
			}

			end(0.5f, 4);
		}
	};
};
