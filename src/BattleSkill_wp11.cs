/*
 * Sets up a single-hit skill and leaves loading to the base class. Act_00 plays the animation,
 * waits for the cut-in to finish, then polls every frame until the animation stops, and calls
 * EndSkill.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleSkill_wp11 : BattleSkillBase
{
	public override IEnumerator SkillInitLoad(Action endCallback)
	{
		hitCount = 1;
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
			// Polling stands in for a completion callback, since PlaySkillAnimation was passed
			// null.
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
