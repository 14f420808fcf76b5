/*
 * Sets up a two-hit skill and leaves loading to the base class. Act_00 plays the animation, waits
 * for the cut-in to finish, then polls the animation state every frame before ending the skill.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleSkill_wp09 : BattleSkillBase
{
	public override IEnumerator SkillInitLoad(Action endCallback)
	{
		hitCount = 2;
		yield return base.StartCoroutine(base.SkillInitLoad(endCallback));
		yield break;
	}

	public override void EndSkill()
	{
		base.EndSkill();
	}

	private IEnumerator Act_00()
	{
		string animName = this.PlaySkillAnimation(null);
		yield return base.StartCoroutine(this.CutIn());
		base.ChangeAnimSpeed_Nomal(animName);
		bool isPlaying = true;
		do
		{
			// Completion is detected by polling instead of by a callback, because
			// PlaySkillAnimation received null.
			isPlaying = this.CheckIsPlayingAnim(animName);
			if (isPlaying)
			{
				yield return null;
			}
		}
		while (isPlaying);
		this.EndSkill();
		yield break;
	}
}
