/*
 * A one-hit skill whose EndSkill only forwards to the base; Act_00 starts the animation, waits for
 * CutIn to finish, sets normal speed, then polls CheckIsPlayingAnim each frame before ending the
 * skill.
 */
using System;
using System.Collections;

public class BattleSkill_wp06 : BattleSkillBase
{

	public override IEnumerator SkillInitLoad(Action endCallback)
	{
		hitCount = 1;
		yield return StartCoroutine(base.SkillInitLoad(endCallback));
	}

	public override void EndSkill()
	{
		base.EndSkill();
	}

	private IEnumerator Act_00()
	{
		string animName = PlaySkillAnimation();
		yield return StartCoroutine(CutIn());
		ChangeAnimSpeed_Nomal(animName);
		bool isPlaying = true;
		do
		{
			isPlaying = CheckIsPlayingAnim(animName);
			if (isPlaying) yield return null;
		}
		while (isPlaying);
		EndSkill();
	}
}
