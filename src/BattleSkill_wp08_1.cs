/*
 * Runs a one-hit weapon skill. The caster turns to face its target, a cut-in starts, and the skill
 * animation plays under a scripted camera. The skill ends when the animation's completion callback
 * fires. The camera glides in toward the caster, cuts to a low shot, shakes and hands control
 * back. Each hit plays a sound chosen by the skill's element before the base hit logic runs.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleSkill_wp08_1 : BattleSkillBase
{
	public override IEnumerator SkillInitLoad(Action endCallback)
	{
		// hitCount is set before the base loader starts, so it is already 1 while base loading
		// runs and calls endCallback.
		hitCount = 1;
		yield return base.StartCoroutine(base.SkillInitLoad(endCallback));
		yield break;
	}

	protected override IEnumerator CutInStart()
	{
		// CutIn is started but not awaited, so this phase finishes after one frame while the
		// cut-in keeps playing.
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
		// The completion callback clears isPlaying. The loop below yields one frame at a time
		// until that happens, and only then calls EndSkill.
		string animName = this.PlaySkillAnimation(delegate
		{
			isPlaying = false;
		});
		base.CameraCutIn(new BattleSkill_wp08_1.SkillCamera(this.battleModelControl), true);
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
		// The sound ID is shifted by the skill's element code; for example, element_cd 2 gives 23
		// + 2 = 25.
		uint num = 23u + (uint)this.mstSkill.element_cd;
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
			// The opening shot sits 15 units from the caster on the side away from the target. It
			// is swung about the caster by 55 degrees, or -55 when isVec is false, raised to
			// height 4, and aimed at the caster at height 0.5.
			base.position = this.modelCtr.position - this.targetChara.model.transform.position;
			this.position = this.position.normalized * 15f;
			base.position = UtilVector3.RotateAround(this.modelCtr.position + base.position, this.modelCtr.position, (!base.isVec) ? -55f : 55f);
			base.position.y = 4f;
			base.target = this.modelCtr.position;
			base.target.y = 0.5f;
			Vector3 posStart = base.position;
			// The glide ends 40% of the way from the caster to the start point, at height 1.5; a
			// start 15 units out ends about 6 units out.
			Vector3 posEnd = Vector3.Lerp(this.modelCtr.position, base.position, 0.4f);
			posEnd.y = 1.5f;
			float time = 0f;
			float endTime = 2.7f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				base.position = Vector3.Lerp(posStart, posEnd, BattleCamera.Util.cubic(time / endTime));
				// Blur adds a sine-based wobble of up to 0.5 per axis, scaled by deltaTime, on top
				// of the eased glide.
				base.position += this.Blur() * BattleCamera.Util.deltaTime;
				base.roll -= base.roll * (time / endTime);
				yield return null;
			}
			base.position = this.modelCtr.position - this.targetChara.model.transform.position;
			base.position = this.position.normalized * 6f;
			base.position = UtilVector3.RotateAround(this.modelCtr.position + this.position, this.modelCtr.position, (!base.isVec) ? -30f : 30f);
			base.position.y = 0.2f;
			base.target = this.modelCtr.position + (this.targetChara.model.transform.position - this.modelCtr.position).normalized * 2f;
			base.target.y = 0.5f;
			// The second shot is 6 units out, swung 30 degrees with the sign from isVec, and
			// almost at ground level. It is aimed 2 units from the caster toward the target and
			// rolled 15 degrees in the same direction.
			base.roll = ((!base.isVec) ? -15f : 15f);
			yield return new WaitForSeconds(0.95f);
			// The shake comes 0.95 s into the second shot, and the camera is released 1.6 s after
			// it.
			SingletonMonoBehaviour<BattleCamera>.Instance.shake(new UtilShake(400f, 800f, 0.2f, 0.3f), 1f);
			yield return new WaitForSeconds(1.6f);
			this.end(0.5f, 0.3f);
			yield break;
		}

		private Vector3 Blur()
		{
			return 0.5f * new Vector3(Mathf.Sin(Time.time * 6f), Mathf.Sin(Time.time * 4.2f + 1f), Mathf.Cos(Time.time * 3.75f));
		}
	}
}
