/*
 * A one-hit skill: the attacker moves forward toward its target list, the cut-in gets a 0.5 s head
 * start, and Act plays the animation beside a fixed camera shot until the animation callback
 * fires. Each hit plays a sound and shakes the camera before the base hit handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleSkill_wp07_1 : BattleSkillBase
{

	public override IEnumerator SkillInitLoad(Action endCallback)
	{
		hitCount = 1;
		yield return StartCoroutine(base.SkillInitLoad(endCallback));
	}

	protected override IEnumerator CutInStart()
	{
		StartCoroutine(CutIn());
		yield return new WaitForSeconds(0.5f);
    }

    protected override IEnumerator FirstMove()
	{
		List<BattleChara> targetList = GetTargetList();
		yield return StartCoroutine(parentPlayer.Forward(targetList));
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
	}

	protected override void SkillHit()
	{
		SoundManager.PlaySE(21);
		BattleCamera.Instance.shake(new UtilShake(400f, 800f, 0.3f, 0.5f), 0.4f);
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
			// Look-at point 1 unit from the attacker toward the target; the camera sits 9 units
			// behind the attacker, turned 55 degrees, at height 0.5, and holds for 1.8 s.
			target = playerPos - norm * 1f;
			target.y = 0.5f;
			position = playerPos + norm * 9f;
			position = UtilVector3.RotateAround(position, playerPos, isVec ? 55 : (-55));
			position.y = 0.5f;
			roll = (isVec ? 15 : (-15));
			yield return new WaitForSeconds(1.8f);
			end(0.1f, 1f);
		}
	}
}
