/// <summary>
/// Sets a hit count of two before the base load; Act_00 plays the animation, awaits the cut-in,
/// restores normal speed, polls CheckIsPlayingAnim every frame until false, then calls EndSkill.
/// </summary>
public class BattleSkill_wp03 : BattleSkillBase
{
	public override System.Collections.IEnumerator SkillInitLoad(System.Action endCallback)
	{
		hitCount = 2;
		yield return StartCoroutine(base.SkillInitLoad(endCallback));
	}

	public override void EndSkill()
	{
		base.EndSkill();
	}

	private System.Collections.IEnumerator Act_00()
	{
		string animName = PlaySkillAnimation();
		yield return StartCoroutine(CutIn());
		ChangeAnimSpeed_Nomal(animName);
		bool state = true;
		do
		{
			state = CheckIsPlayingAnim(animName);
			if (state)
			{
				yield return null;
			}
		}
		while (state);
		EndSkill();
	}
}
