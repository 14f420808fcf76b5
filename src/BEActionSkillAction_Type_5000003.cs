/*
 * Same cut-in pattern as the other skill cameras. The behind-player point is rotated ±7.5, the
 * view settles in 0.3 s, and the camera orbits slowly for 2.25 s before end(0.5f, 4).
 */
using UnityEngine;
using System.Collections;

public class BEActionSkillAction_Type_5000003 : BEActionSkillAction {
	public override void Skill(Hashtable hash, System.Action callback) {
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
			bool leftOrRight = modelCtr.position.x >= 0 ? true : false;

			Vector3 startTarget = target;
			Vector3 endTarget = Vector3.Lerp(player.transform.position, modelCtr.position, 0.4f);
			endTarget.y = 1.5f;

			Vector3 startPos = position;
			Vector3 endPos = player.transform.position + (player.transform.position - modelCtr.position).normalized * 7.5f;
			endPos.y = 0.35f;
			// A rotation of ±7.5 sets how far the shot swings to one side before the orbit starts.
			endPos = UtilVector3.RotateAround(endPos, target, leftOrRight ? -7.5f : 7.5f);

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
