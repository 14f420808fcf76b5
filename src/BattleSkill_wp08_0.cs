/*
 * A one-hit skill with LookAt, a cut-in started in the background, and Act running the animation
 * and a two-shot camera script until the animation callback fires, then ending the skill; End only
 * waits one frame. Each hit picks its sound number from the skill's element code.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleSkill_wp08_0 : BattleSkillBase
{

	public override IEnumerator SkillInitLoad(Action endCallback)
	{
		hitCount = 1;
		yield return StartCoroutine(base.SkillInitLoad(endCallback));
	}

	protected override IEnumerator CutInStart()
	{
		StartCoroutine(CutIn());
        yield return null;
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
		CameraCutIn(new SkillCamera(battleModelControl));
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
		// Sound numbers follow the element code: element_cd 2 gives 25.
		uint se_no = 23u + mstSkill.element_cd;
		SoundManager.PlaySE(se_no);
		base.SkillHit();
	}

	private class SkillCamera : BattleCamera.CutInCameraBase
	{
		private BattleModelControl modelCtr;

		public SkillCamera(BattleModelControl modelCtr)
		{
			this.modelCtr = modelCtr;
		}

		public override IEnumerator coroutine()
		{
			roll = 0f;
			SkillCamera skillCamera = this;
			Vector3 vector = modelCtr.position;
			Vector3 normalized = (modelCtr.position - targetChara.model.transform.position).normalized;
			// Opening shot: 15 units behind the attacker, turned 55 degrees, at height 4, looking
			// at the attacker at height 0.5.
			skillCamera.position = vector + normalized * 15f;
			position = UtilVector3.RotateAround(position, modelCtr.position, isVec ? 55 : (-55));
			position.y = 4f;
			target = modelCtr.position;
			target.y = 0.5f;
			Vector3 posStart = position;
			// Glides over 2.7 s to 40% of the way from attacker to the start point, about 6 units
			// out at height 1.5.
			Vector3 posEnd = Vector3.Lerp(modelCtr.position, position, 0.4f);
			posEnd.y = 1.5f;
			float time = 0f;
			float endTime = 2.7f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				position = Vector3.Lerp(posStart, posEnd, BattleCamera.Util.cubic(time / endTime));
				// Blur is scaled by the frame delta, so the sway is tiny: 0.5 × 1/60 is under 0.01
				// per axis.
				position += Blur() * BattleCamera.Util.deltaTime;
				// roll was set to 0 at the start, so this step keeps it at 0.
				roll -= roll * (time / endTime);
				yield return null;
			}
			// The second shot reads live model positions: 6 units behind the attacker at height
			// 0.2, looking 2 units toward the target.
			position = modelCtr.position + (modelCtr.position - targetChara.model.transform.position).normalized * 6f;
			// Rotates the shot position about the attacker, keeping its distance from the attacker.
			position = UtilVector3.RotateAround(position, modelCtr.position, isVec ? 30 : (-30));
			position.y = 0.2f;
			target = modelCtr.position + (targetChara.model.transform.position - modelCtr.position).normalized * 2f;
			target.y = 0.5f;
			roll = (isVec ? 15 : (-15));
			// The shake fires 0.95 s into the second shot, which then holds 1.6 s more before end.
			yield return new WaitForSeconds(0.95f);
			BattleCamera.Instance.shake(new UtilShake(400f, 800f, 0.2f, 0.3f), 1f);
			yield return new WaitForSeconds(1.6f);
			end(0.5f, 0.3f);
		}

		private Vector3 Blur()
		{
			return 0.5f * new Vector3(Mathf.Sin(Time.time * 6f), Mathf.Sin(Time.time * 4.2f + 1f), Mathf.Cos(Time.time * 3.75f));
		}
	}
}
