/*
 * Runs a one-hit weapon skill with a scripted camera. The caster turns, a cut-in starts without
 * being awaited, and the skill animation plays until its completion callback fires, after which
 * the skill ends. The camera first glides in toward the caster. It then cuts to a spot behind the
 * player's starting position and pulls up and back before handing control back. Each hit plays one
 * fixed sound, then runs the base hit logic.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleSkill_wp09_0 : BattleSkillBase
{
	public override IEnumerator SkillInitLoad(Action endCallback)
	{
		// hitCount is set to 1 before the base loader starts, so base loading sees it.
		hitCount = 1;
		yield return base.StartCoroutine(base.SkillInitLoad(endCallback));
		yield break;
	}

	protected override IEnumerator CutInStart()
	{
		// The cut-in keeps running in parallel, and this phase returns after a single frame.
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
		// isPlaying is cleared only by the animation's completion callback, so the loop waits
		// frame by frame for it before calling EndSkill.
		string animName = this.PlaySkillAnimation(delegate
		{
			isPlaying = false;
		});
		base.CameraCutIn(new BattleSkill_wp09_0.SkillCamera(this.battleModelControl), true);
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
		// The sound ID is 3019 for every hit, whatever the element.
		uint se_ID = 3000u + 19u;
		SoundManager.PlaySE(se_ID, false);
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
			// degrees about the caster (negative when isVec is false). It starts at height 4, aims
			// at the caster at height 0.5, and glides over 2.7 s to 40% of that distance at height
			// 1.5.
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
			// After a 0.2 s pause, the camera cuts to 6 units behind the player's initPos on z, at
			// height 0.3, looking at initPos at height 0.5.
			yield return new WaitForSeconds(0.2f);
			base.position = this.player.initPos;
			base.position.z = base.position.z - 6f;
			base.position.y = 0.3f;
			base.target = this.player.initPos;
			base.target.y = 0.5f;
			yield return new WaitForSeconds(0.6f);
			time = 0f;
			posStart = base.position;
			// The pull-back target is 8 units higher and 10 units further back on z than the cut
			// position.
			posEnd = new Vector3(base.position.x, base.position.y + 8f, base.position.z - 10f);
			endTime = 1.3f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				// Vector3.Slerp blends the two positions as vectors from the world origin, so the
				// pull-back follows an arc instead of a straight line over the 1.3 s.
				base.position = Vector3.Slerp(posStart, posEnd, BattleCamera.Util.cubic(time / endTime));
				base.position += this.Blur() * BattleCamera.Util.deltaTime;
				yield return null;
			}
			// The camera holds for 0.8 s before end releases it.
			yield return new WaitForSeconds(0.8f);
			this.end(0.5f, 0.3f);
			yield break;
		}

		private Vector3 Blur()
		{
			return 0.5f * new Vector3(Mathf.Sin(Time.time * 6f), Mathf.Sin(Time.time * 4.2f + 1f), Mathf.Cos(Time.time * 3.75f));
		}
	}
}
