/*
 * A one-hit skill using LookAt, a half-second cut-in head start and a fixed camera shot, with Act
 * ending the skill once the animation callback fires; each hit only plays a sound before the base
 * handling. The camera script places one still shot and holds it for 1.6 s before end.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleSkill_wp07_0 : BattleSkillBase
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
		SoundManager.PlaySE(3019);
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
			target = playerPos;
			target.y = 0.5f;
			// Ten units out from the attacker, away from the target, turned 55 degrees and raised
			// to height 3; roll takes -15 when isVec is set.
			position = playerPos + norm * 10f;
			position = UtilVector3.RotateAround(position, playerPos, isVec ? 55 : (-55));
			position.y = 3f;
			roll = (isVec ? (-15) : 15);
			yield return new WaitForSeconds(1.6f);
			end(0.1f, 0.1f);
		}
	}
}
