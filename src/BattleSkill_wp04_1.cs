/*
 * A five-hit skill: the hit count is set, the cut-in starts in the background, the attacker moves
 * forward toward its target list, and Act plays the skill animation while a private camera script
 * runs. Act waits until the animation callback clears a captured flag. Each hit plays a sound and
 * shakes the battle camera before the base hit handling. The camera script chains timed, eased
 * moves of look-at point, position and roll, then calls end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleSkill_wp04_1 : BattleSkillBase
{

	public override IEnumerator SkillInitLoad(Action endCallback)
	{
		// Set before the base load runs, so the base coroutine already sees five hits.
		hitCount = 5;
		yield return StartCoroutine(base.SkillInitLoad(endCallback));
	}

	protected override IEnumerator CutInStart()
	{
		// CutIn is started, not awaited, so the caller resumes after one frame while the cut-in
		// keeps running.
		StartCoroutine(CutIn());
        yield return null;
    }

    protected override IEnumerator FirstMove()
	{
		List<BattleChara> targetList = GetTargetList();
		yield return StartCoroutine(parentPlayer.Forward(targetList));
	}

	protected override IEnumerator Act()
	{
		bool isPlaying = true;
		// The lambda captures isPlaying, so the callback ends the wait loop below; the inner check
		// avoids yielding one more frame once it has fired.
		string animName = PlaySkillAnimation(() => isPlaying = false);
		CameraCutIn(new SkillCamera(battleModelControl, false));
		ChangeAnimSpeed_Nomal(animName);
		do
		{
			if (isPlaying) yield return null;
		}
		while (isPlaying);
	}

	protected override void SkillHit()
	{
		SoundManager.PlaySE(16);
		BattleCamera.Instance.shake(new UtilShake(400f, 600f, 0.2f, 0.3f), 0.2f);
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
			// Stage one, 1.2 s: with the target at the origin and the attacker at (10,0,0), tagEnd
			// is (8,0.5,0), 80% of the way to the attacker, and modelDum times 5 puts the orbit
			// point 50 units beyond the attacker before the 70 turn, whose sign isVec picks.
			Vector3 tagStart = target;
			Vector3 tagEnd = Vector3.Lerp(targetChara.model.transform.position, modelCtr.position, 0.8f);
			tagEnd.y = 0.5f;
			Vector3 posStart = position;
			Vector3 modelDum = modelCtr.position - targetChara.model.transform.position;
            Vector3 posEnd = UtilVector3.RotateAround(modelCtr.position + modelDum * 5f, modelCtr.position, isVec ? 70 : -70);
            posEnd.y = 3.5f;
			float rollEnd = 6f;
			float time = 0f;
			float endTime = 1.2f;
			// Time is added before the test, so the body never runs with a fraction of 1 and each
			// eased move stops just short of its end point.
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				target = Vector3.Lerp(tagStart, tagEnd, BattleCamera.Util.cubic(time / endTime));
				position = Vector3.Lerp(posStart, posEnd, BattleCamera.Util.cubic(time / endTime));
				position += Blur();
				// Closes a growing share of the gap to 6 each frame, half the remaining gap at
				// half time, so the result depends on frame rate.
				roll += ((rollEnd - roll) * (time / endTime));
				yield return null;
			}
			yield return new WaitForSeconds(0.6f);
			roll = 0f;
			position = UtilVector3.RotateAround(modelCtr.position + modelDum * 5f, modelCtr.position, isVec ? -40 : 40);
			position.y = 0.3f;
			yield return new WaitForSeconds(0.5f);
			tagStart = target;
			tagEnd = Vector3.Lerp(targetChara.model.transform.position, modelCtr.position, 0.2f);
			tagEnd.y = 0.5f;
			posStart = position;
			posEnd = UtilVector3.RotateAround(modelCtr.position + modelDum * 5f, modelCtr.position, isVec ? -10 : 10);
			posEnd.y = 3f;
			time = 0f;
			endTime = 1.4f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				target = Vector3.Lerp(tagStart, tagEnd, BattleCamera.Util.cubic(time / endTime));
				position = Vector3.Lerp(posStart, posEnd, BattleCamera.Util.cubic(time / endTime));
				position += Blur();
				yield return null;
			}
			yield return new WaitForSeconds(0.2f);
			tagStart = target;
			tagEnd = Vector3.Lerp(targetChara.model.transform.position, modelCtr.position, 0.4f);
			tagEnd.y = 0.4f;
			posStart = position;
			posEnd = UtilVector3.RotateAround(modelCtr.position + modelDum * 3f, modelCtr.position, isVec ? -20 : 20);
			posEnd.y = 0.3f;
			time = 0f;
			endTime = 0.3f;
			rollEnd = 15f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				target = Vector3.Lerp(tagStart, tagEnd, BattleCamera.Util.cubic(time / endTime));
				position = Vector3.Lerp(posStart, posEnd, BattleCamera.Util.cubic(time / endTime));
				roll -= BattleCamera.Util.deltaTime * rollEnd;
				yield return null;
			}
			BattleCamera.Instance.shake(new UtilShake(300f, 200f, 0.2f, 0.3f), 0.7f);
			posStart = position;
			time = 0f;
			endTime = 0.7f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				position = posStart + Blur();
				yield return null;
			}
			end(0.1f, 1f);
		}

		private Vector3 Blur()
		{
			// Each axis is a sine or cosine of Time.time at its own rate, so the offset stays
			// within 0.2 per axis.
			return 0.2f * new Vector3(Mathf.Sin(Time.time * 6f), Mathf.Sin(Time.time * 4.2f + 1f), Mathf.Cos(Time.time * 3.75f));
		}
	}
}
