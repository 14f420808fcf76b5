/*
 * Same cut-in pattern as the other skill cameras. The look point comes from the player's model at
 * height 0.75. The end position is rotated ±30 before its height is forced to 1.35. The orbit then
 * runs three times faster for 1.5 s before end(0.5f, 4).
 */
using UnityEngine;
using System.Collections;

public class BEActionSkillAction_Type_5000002 : BEActionSkillAction {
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
			bool leftOrRight = modelCtr.position.x >= 0 ? true : false;

			Vector3 startTarget = target;
			Vector3 endTarget = Vector3.Lerp(player.model.transform.position, modelCtr.position, 0.4f);
			endTarget.y = 0.75f;

			Vector3 startPos = position;
			Vector3 endPos = player.transform.position + (player.transform.position - modelCtr.position).normalized * 7.5f;
			// The rotation happens before y is overwritten, so the final height is always 1.35
			// whatever the rotation produced.
			endPos = UtilVector3.RotateAround(endPos, target, leftOrRight ? -30 : 30);
			endPos.y = 1.35f;

			roll = leftOrRight ? -10 : 10;

			float time = 0;
			float endTime = 0.3f;
			while ((time += Time.deltaTime) < endTime) {
				position = Vector3.Lerp(startPos, endPos, time / endTime);
				target = Vector3.Lerp(startTarget, endTarget, time / endTime);
				yield return null;
			}

			time = 0;
			endTime = 1.5f;
			while ((time += Time.deltaTime) < endTime) {
				position = UtilVector3.RotateAround(position, target, (leftOrRight ? -3 : 3) * Util.deltaTime);
				yield return null;
			}

			end(0.5f, 4);
		}
	};
};
