/*
 * A one-hit skill where the attacker steps forward toward its targets and Act plays the animation,
 * starts CutIn without waiting, and counts down 0.5 s of BattleTimeManager delta time before
 * setting normal animation speed; it then waits for the animation callback, ends the skill, and
 * End only yields one frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleSkill_wp06_0 : BattleSkillBase
{

	public override IEnumerator SkillInitLoad(Action endCallback)
	{
		hitCount = 1;
		yield return StartCoroutine(base.SkillInitLoad(endCallback));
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
		StartCoroutine(CutIn());
		float waitTime = 0.5f;
		do
		{
			waitTime -= BattleTimeManager.Instance.GetDeltaTime();
			yield return null;
		}
		while (waitTime > 0f);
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
}
