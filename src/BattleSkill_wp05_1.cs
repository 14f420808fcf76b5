/*
 * A three-hit skill: LookAt, a half-second cut-in head start, then the skill animation with a
 * private camera script until the animation callback fires, after which the skill ends and End
 * only waits one frame. Each hit plays a sound and shakes the camera. The camera script swings out
 * 70 degrees, pulls in, shakes, pulls back wide, then drops low toward the target and holds with a
 * small sway before end.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleSkill_wp05_1 : BattleSkillBase
{

	public override IEnumerator SkillInitLoad(Action endCallback)
	{
		hitCount = 3;
		yield return StartCoroutine(base.SkillInitLoad(endCallback));
	}

	protected override IEnumerator CutInStart()
	{
		StartCoroutine(CutIn());
		yield return new WaitForSeconds(0.5f);
    }

    protected override IEnumerator FirstMove()
	{
		BattlePlayerManager.Instance.myPlayer.LookAt();
		yield return null;
	}

	protected override IEnumerator Act()
	{
		bool isPlaying = true;
		string animName = PlaySkillAnimation(() => isPlaying = false);
		CameraCutIn(new SkillCamera(battleModelControl, false));
		ChangeAnimSpeed_Nomal(animName);
		do
		{
			if (isPlaying) yield return null;
		}
		while (isPlaying);
		EndSkill();
	}

	protected override IEnumerator End()
	{
        yield return null;
    }

    protected override void SkillHit()
	{
		SoundManager.PlaySE(18);
		BattleCamera.Instance.shake(new UtilShake(400f, 600f, 0.2f, 0.3f), 0.3f);
		base.SkillHit();
	}

	private class SkillCamera : BattleCamera.CutInCameraBase
	{
		private BattleModelControl modelCtr;

		public SkillCamera(BattleModelControl modelCtr, bool leftOrRight)
		{
			this.modelCtr = modelCtr;
		}

		public override IEnumerator coroutine()
		{
			Vector3 norm = (modelCtr.position - targetChara.model.transform.position).normalized;
			Vector3 playerPos = modelCtr.position;
			Vector3 enemyPos = targetChara.model.transform.position;
			Vector3 tagStart = target;
			Vector3 tagEnd = playerPos;
			tagEnd.y = 0.5f;
			Vector3 posStart = position;
			Vector3 posEnd = playerPos + norm * 12f;
			posEnd = UtilVector3.RotateAround(posEnd, playerPos, isVec ? 70 : (-70));
			posEnd.y = 1.5f;
			float time = 0f;
			float endTime = 0.6f;
			float rollStart = 0f;
			float rollEnd = isVec ? 15 : (-15);
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				float val = BattleCamera.Util.cubic(time / endTime);
				target = Vector3.Lerp(tagStart, tagEnd, val);
				position = Vector3.Lerp(posStart, posEnd, val);
				roll = Mathf.Lerp(rollStart, rollEnd, val);
				yield return null;
			}
			posStart = position;
			// posEnd.y stays as lerped: with the look-at point at height 0.5 and the camera at
			// 1.5, the end height is 0.5 + 0.6 × 1.0 = 1.1.
			posEnd = Vector3.Lerp(target, position, 0.6f);
			time = 0f;
			endTime = 1.3f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				float val = BattleCamera.Util.cubic(time / endTime);
				position = Vector3.Lerp(posStart, posEnd, val);
				position += Blur();
				yield return null;
			}
			yield return new WaitForSeconds(0.1f);
			BattleCamera.Instance.shake(new UtilShake(300f, 500f, 0.1f, 0.2f), 0.3f);
			tagStart = target;
			// Look-at point 2 units behind the attacker, away from the target; this orbit turns
			// about the live modelCtr.position, not the playerPos snapshot.
			tagEnd = playerPos + norm * 2f;
			tagEnd.y = 1f;
			posStart = position;
			posEnd = playerPos + norm * 15f;
			posEnd = UtilVector3.RotateAround(posEnd, modelCtr.position, isVec ? 30 : (-30));
			posEnd.y = 2.5f;
			time = 0f;
			endTime = 0.6f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				float val = BattleCamera.Util.cubic(time / endTime);
				target = Vector3.Lerp(tagStart, tagEnd, val);
				position = Vector3.Lerp(posStart, posEnd, val);
				// Subtracts the elapsed fraction each frame, so the total depends on frame rate:
				// with steps of 1/60 s the body runs 35 times and removes 1/36 + ... + 35/36 =
				// 17.5.
				roll -= time / endTime;
				yield return null;
			}
			posStart = position;
			posEnd = playerPos + norm * 10f;
			posEnd = UtilVector3.RotateAround(posEnd, playerPos, isVec ? 45 : (-45));
			posEnd.y = 0.6f;
			tagStart = target;
			// Ends on a look-at point 10% of the way from target to attacker, with the camera low
			// at height 0.6.
			tagEnd = Vector3.Lerp(enemyPos, playerPos, 0.1f);
			tagEnd.y = 0.5f;
			time = 0f;
			endTime = 0.5f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				float val = BattleCamera.Util.cubic(time / endTime);
				target = Vector3.Lerp(tagStart, tagEnd, val);
				position = Vector3.Lerp(posStart, posEnd, val);
				yield return null;
			}
			time = 0f;
			endTime = 0.5f;
			posStart = position;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				// Holds the last position with a 0.1 sway for 0.5 s.
				position = posStart + Blur();
				yield return null;
			}
			end(0.3f, 0.1f);
		}

		private Vector3 Blur()
		{
			return 0.1f * new Vector3(Mathf.Sin(Time.time * 6f), Mathf.Sin(Time.time * 4.2f + 1f), Mathf.Cos(Time.time * 3.75f));
		}
	}
}
