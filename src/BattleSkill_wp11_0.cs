/*
 * Runs a one-hit weapon skill. The caster turns, a cut-in plays in parallel, and the skill
 * animation runs until its completion callback fires, after which the skill ends. The camera
 * glides in toward the caster, cuts behind the player's starting position, then arcs up and back
 * before releasing. Each hit plays one fixed sound and then the base hit logic.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleSkill_wp11_0 : BattleSkillBase
{
	public override IEnumerator SkillInitLoad(Action endCallback)
	{
		// hitCount must be in place before the base loader runs, so it is set first.
		hitCount = 1;
		yield return base.StartCoroutine(base.SkillInitLoad(endCallback));
		yield break;
	}

	protected override IEnumerator CutInStart()
	{
		// The cut-in is not awaited; this phase ends after one frame.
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
		// isPlaying flips only when the animation's completion callback runs, and EndSkill waits
		// for that.
		string animName = this.PlaySkillAnimation(delegate
		{
			isPlaying = false;
		});
		base.CameraCutIn(new BattleSkill_wp11_0.SkillCamera(this.battleModelControl), true);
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
		// Sound ID 36 is played on every hit, whatever the element.
		uint num = 36u;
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
			// The opening shot sits 15 units from the caster, opposite the target, and is swung 55
			// degrees about it (negative when isVec is false). It starts at height 4 and glides
			// over 2.7 s toward a point 40% as far out, at height 1.5.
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
			yield return new WaitForSeconds(0.2f);
			// After 0.2 s the camera cuts to 6 units behind initPos on z, at height 0.3, looking
			// at initPos at height 0.5. A 0.6 s hold follows.
			base.position = this.player.initPos;
			base.position.z = base.position.z - 6f;
			base.position.y = 0.3f;
			base.target = this.player.initPos;
			base.target.y = 0.5f;
			yield return new WaitForSeconds(0.6f);
			time = 0f;
			posStart = base.position;
			posEnd = new Vector3(base.position.x, base.position.y + 8f, base.position.z - 10f);
			endTime = 1.3f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				// Slerp treats both positions as vectors from the world origin, so the 1.3 s
				// pull-back, 8 units up and 10 back, curves.
				base.position = Vector3.Slerp(posStart, posEnd, BattleCamera.Util.cubic(time / endTime));
				base.position += this.Blur() * BattleCamera.Util.deltaTime;
				yield return null;
			}
			// The final hold before release lasts 0.6 s.
			yield return new WaitForSeconds(0.6f);
			this.end(0.5f, 0.3f);
			yield break;
		}

		private Vector3 Blur()
		{
			return 0.5f * new Vector3(Mathf.Sin(Time.time * 6f), Mathf.Sin(Time.time * 4.2f + 1f), Mathf.Cos(Time.time * 3.75f));
		}
	}
}
