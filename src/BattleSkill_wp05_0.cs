/*
 * A two-hit skill in which the player's character turns with LookAt, the cut-in gets a half-second
 * head start, and Act plays the animation beside a private camera script until the animation
 * callback clears a captured flag, then ends the skill. Each hit plays a sound and shakes the
 * camera before the base hit handling. The camera script runs five eased stages around snapshot
 * positions of attacker and target, then calls end.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleSkill_wp05_0 : BattleSkillBase
{

	public override IEnumerator SkillInitLoad(Action endCallback)
	{
		hitCount = 2;
		yield return StartCoroutine(base.SkillInitLoad(endCallback));
	}

	protected override IEnumerator CutInStart()
	{
		StartCoroutine(CutIn());
		// CutIn keeps running on its own; only the 0.5 s wait delays the caller.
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
			// norm points from target to attacker; playerPos and enemyPos are Vector3 copies, so
			// later stages aim at where the models stood when the script began.
			Vector3 norm = (modelCtr.position - targetChara.model.transform.position).normalized;
			Vector3 playerPos = modelCtr.position;
			Vector3 enemyPos = targetChara.model.transform.position;
			Vector3 tagStart = target;
			Vector3 tagEnd = playerPos;
			tagEnd.y = 0.5f;
			Vector3 posStart = position;
			Vector3 posEnd = playerPos + norm * 12f;
			posEnd = UtilVector3.RotateAround(posEnd, playerPos, isVec ? 55 : (-55));
			posEnd.y = 1.5f;
			float time = 0f;
			float endTime = 0.6f;
			float rollStart = 0f;
			// The roll sign follows isVec, matching the side of the 55 orbit.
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
			// Pulls the camera toward the look-at point: with the look-at point at the attacker
			// and the camera 12 units out, the end is 7.2 units out, at height 0.5.
			posEnd = Vector3.Lerp(target, position, 0.6f);
			posEnd.y = 0.5f;
			time = 0f;
			endTime = 1.3f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				float val = BattleCamera.Util.cubic(time / endTime);
				position = Vector3.Lerp(posStart, posEnd, val);
				position += Blur();
				yield return null;
			}
			// Two 0.2 s swings: the look-at point darts to 90% of the way from target to attacker,
			// then back to the attacker.
			tagStart = target;
			tagEnd = Vector3.Lerp(enemyPos, playerPos, 0.9f);
			tagEnd.y = 0.5f;
			time = 0f;
			endTime = 0.2f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				float val = BattleCamera.Util.cubic(time / endTime);
				target = Vector3.Lerp(tagStart, tagEnd, val);
				yield return null;
			}
			tagStart = target;
			tagEnd = playerPos;
			tagEnd.y = 0.5f;
			time = 0f;
			endTime = 0.2f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				float val = BattleCamera.Util.cubic(time / endTime);
				target = Vector3.Lerp(tagStart, tagEnd, val);
				yield return null;
			}
			tagStart = target;
			tagEnd = Vector3.Lerp(enemyPos, playerPos, 0.4f);
			tagEnd.y = 1f;
			posStart = position;
			posEnd = playerPos + norm * 7f;
			posEnd = UtilVector3.RotateAround(posEnd, playerPos, isVec ? 20 : (-20));
			posEnd.y = 0.4f;
			time = 0f;
			endTime = 0.3f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				float val = BattleCamera.Util.cubic(time / endTime);
				target = Vector3.Lerp(tagStart, tagEnd, val);
				position = Vector3.Lerp(posStart, posEnd, val);
				yield return null;
			}
			time = 0f;
			endTime = 0.8f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				// Drifts along norm, away from the target, at 2 units per second, about 1.6 units
				// over the 0.8 s.
				position += norm * BattleCamera.Util.deltaTime * 2f;
				yield return null;
			}
			end(0.1f, 1f);
		}

		private Vector3 Blur()
		{
			return 0.1f * new Vector3(Mathf.Sin(Time.time * 6f), Mathf.Sin(Time.time * 4.2f + 1f), Mathf.Cos(Time.time * 3.75f));
		}
	}
}
