/*
 * Runs a one-hit weapon skill. The caster turns, a cut-in runs alongside, and the skill animation
 * plays until its completion callback clears the wait flag, after which the skill ends. The camera
 * glides in toward the caster and cuts to a low close shot. It holds that shot with a slow gentle
 * wobble for 2.6 s, then releases. Each hit plays a fixed sound before the base hit logic.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleSkill_wp10_0 : BattleSkillBase
{
	public override IEnumerator SkillInitLoad(Action endCallback)
	{
		// hitCount is fixed at 1 before the base loader begins.
		hitCount = 1;
		yield return base.StartCoroutine(base.SkillInitLoad(endCallback));
		yield break;
	}

	protected override IEnumerator CutInStart()
	{
		// The cut-in is started without waiting, so this phase finishes after one frame.
		base.StartCoroutine(this.CutIn());
		yield return null;
		yield break;
	}

	protected override IEnumerator FirstMove()
	{
		SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.LookAt();
		yield return null;
		yield break;
	}

	protected override IEnumerator Act()
	{
		bool isPlaying = true;
		// The callback given to PlaySkillAnimation is the only thing that clears isPlaying, so the
		// loop below waits on it before calling EndSkill.
		string animName = this.PlaySkillAnimation(delegate
		{
			isPlaying = false;
		});
		base.CameraCutIn(new BattleSkill_wp10_0.SkillCamera(this.battleModelControl), true);
		base.ChangeAnimSpeed_Nomal(animName);
		do
		{
			if (isPlaying)
			{
				yield return null;
			}
		}
		while (isPlaying);
		this.EndSkill();
		yield break;
	}

	protected override IEnumerator End()
	{
		yield return null;
		yield break;
	}

	protected override void SkillHit()
	{
		// Every hit plays sound ID 3018, whatever the element.
		uint num = 3000u + 18u;
		SoundManager.PlaySE(num, false);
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
			base.roll = 0f;
			// The opening shot sits 15 units from the caster, away from the target, and is swung
			// 55 degrees about the caster (negative when isVec is false). It starts at height 4
			// and eases over 2.7 s to 40% of that distance at height 1.5.
			base.position = this.modelCtr.position - this.targetChara.model.transform.position;
			this.position = this.position.normalized * 15f;
			base.position = UtilVector3.RotateAround(this.modelCtr.position + base.position, this.modelCtr.position, (!base.isVec) ? -55f : 55f);
			base.position.y = 4f;
			base.target = this.modelCtr.position;
			base.target.y = 0.5f;
			Vector3 posStart = base.position;
			Vector3 posEnd = Vector3.Lerp(this.modelCtr.position, base.position, 0.4f);
			posEnd.y = 1.5f;
			float time = 0f;
			float endTime = 2.7f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				base.position = Vector3.Lerp(posStart, posEnd, BattleCamera.Util.cubic(time / endTime));
				base.position += this.Blur() * BattleCamera.Util.deltaTime;
				base.roll -= base.roll * (time / endTime);
				yield return null;
			}
			base.position = this.modelCtr.position - this.targetChara.model.transform.position;
			// The second shot is 6 units out, swung 30 degrees and set at height 0.4. It is aimed
			// 2 units from the caster toward the target and rolled 15 degrees, with both signs
			// following isVec.
			base.position = this.position.normalized * 6f;
			base.position = UtilVector3.RotateAround(this.modelCtr.position + this.position, this.modelCtr.position, (!base.isVec) ? -30f : 30f);
			base.position.y = 0.4f;
			base.target = this.modelCtr.position + (this.targetChara.model.transform.position - this.modelCtr.position).normalized * 2f;
			base.target.y = 0.5f;
			base.roll = ((!base.isVec) ? -15f : 15f);
			time = 0f;
			endTime = 2.6f;
			// The shot is held for 2.6 s, and only Blur moves the camera during that time.
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				base.position += this.Blur() * BattleCamera.Util.deltaTime;
				yield return null;
			}
			this.end(0.5f, 0.3f);
			yield break;
		}

		private Vector3 Blur()
		{
			// This wobble is weaker and slower than the glide's, at up to 0.2 per axis with
			// frequencies around 1.5.
			return 0.2f * new Vector3(Mathf.Sin(Time.time * 1.5f), Mathf.Sin(Time.time * 1.5f + 1f), Mathf.Cos(Time.time * 1.45f));
		}
	}
}
