/// <summary>
/// Runs a two-hit skill with the usual cut-in, forward step, animation-driven Act, and a hit with
/// sound and shake. Its camera has two phases. First comes a slow orbit while the look point sinks
/// toward the ground. Then comes a high, wobbling view whose look point slides from the player's
/// far side to the target side.
/// </summary>
public class BattleSkill_wp04_0 : BattleSkillBase
{
	public override System.Collections.IEnumerator SkillInitLoad(System.Action endCallback)
	{
		hitCount = 2;
		yield return StartCoroutine(base.SkillInitLoad(endCallback));
	}

	protected override System.Collections.IEnumerator CutInStart()
	{
		StartCoroutine(CutIn());
		yield return null;
	}

	protected override System.Collections.IEnumerator FirstMove()
	{
		System.Collections.Generic.List<BattleChara> targetList = GetTargetList();
		yield return StartCoroutine(parentPlayer.Forward(targetList));
	}

	protected override System.Collections.IEnumerator Act()
	{
		bool isPlaying = true;
		string animName = PlaySkillAnimation(delegate
		{
			isPlaying = false;
		});
		CameraCutIn(new SkillCamera(battleModelControl));
		ChangeAnimSpeed_Nomal(animName);
		do
		{
			if (isPlaying)
			{
				yield return null;
			}
		}
		while (isPlaying);
	}

	protected override void SkillHit()
	{
		SoundManager.PlaySE(16u);
		SingletonMonoBehaviour<BattleCamera>.Instance.shake(new UtilShake(400f, 1000f, 0.5f, 0.7f), 0.3f);
		base.SkillHit();
	}

	private class SkillCamera : BattleCamera.CutInCameraBase
	{
		private BattleModelControl modelCtr;

		public SkillCamera(BattleModelControl modelCtr, bool leftOrRight = false)
		{
			this.modelCtr = modelCtr;
		}

		public override System.Collections.IEnumerator coroutine()
		{
			UnityEngine.Vector3 direction = modelCtr.position - targetChara.model.transform.position;
			UnityEngine.Vector3 norm = direction.normalized;
			UnityEngine.Vector3 playerPos = modelCtr.position;
			// The look point keeps playerPos's height until the first loop frame overwrites
			// target.y.
			target = playerPos - norm * 1.5f;
			position = playerPos + norm * 6f;
			position = UtilVector3.RotateAround(position, target, isVec ? 30f : -30f);
			position.y = 0.3f;
			float time = 0f;
			float endTime = 1f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				// target.y falls from 3 toward 0 with 0.25-power easing; at 0.5 s val is about
				// 0.84, so y is about 0.48.
				float val = UnityEngine.Mathf.Pow(time / endTime, 0.25f);
				target.y = (1f - val) * 3f;
				// The orbit is incremental, at 15 degrees per second times the frame delta, giving
				// just under 15 degrees over the 1 s.
				position = UtilVector3.RotateAround(position, target, (isVec ? 15f : -15f) * BattleCamera.Util.deltaTime);
				yield return null;
			}

			UnityEngine.Vector3 posStart = playerPos + norm * 6f;
			posStart = UtilVector3.RotateAround(posStart, playerPos, isVec ? 60f : -60f);
			posStart.y = 4f;
			// tagStart is one unit on the far side of the player from the target and tagEnd 1.5
			// units toward the target, so the look point crosses past the player.
			UnityEngine.Vector3 tagStart = playerPos + norm * 1f;
			UnityEngine.Vector3 tagEnd = playerPos - norm * 1.5f;
			time = 0f;
			endTime = 1f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				target = UnityEngine.Vector3.Lerp(tagStart, tagEnd, UnityEngine.Mathf.Pow(time / endTime, 0.5f));
				position = posStart + Blur();
				yield return null;
			}

			end(0.1f, 1f);
		}

		private UnityEngine.Vector3 Blur()
		{
			return 0.2f * new UnityEngine.Vector3(UnityEngine.Mathf.Sin(UnityEngine.Time.time * 6f), UnityEngine.Mathf.Sin(UnityEngine.Time.time * 4.2f + 1f), UnityEngine.Mathf.Cos(UnityEngine.Time.time * 3.75f));
		}
	}
}
