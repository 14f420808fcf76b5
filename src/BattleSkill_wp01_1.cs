/// <summary>
/// Runs a one-hit skill with the same flow as the first, but the forward step passes 1.5f, a sound
/// plays as the animation starts, and the hit shake gets a larger last argument. Its camera first
/// closes in on the player for 1.7 s, then cuts to a fixed, rolled angle held for 3 s, with a small
/// sine wobble throughout.
/// </summary>
public class BattleSkill_wp01_1 : BattleSkillBase
{
	public override System.Collections.IEnumerator SkillInitLoad(System.Action endCallback)
	{
		hitCount = 1;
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
		yield return StartCoroutine(parentPlayer.Forward(targetList, 1.5f));
	}

	protected override System.Collections.IEnumerator Act()
	{
		bool isPlaying = true;
		string animName = PlaySkillAnimation(delegate
		{
			isPlaying = false;
		});
		SoundManager.PlaySE(2003u);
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
		SoundManager.PlaySE(4005u);
		SingletonMonoBehaviour<BattleCamera>.Instance.shake(new UtilShake(0f, 300f, 0f, 0.1f), 2.5f);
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
			UnityEngine.Vector3 direction = player.model.transform.position - targetChara.model.transform.position;
			UnityEngine.Vector3 norm = direction.normalized;
			UnityEngine.Vector3 playerPos = modelCtr.position;
			// Multiplication binds first, so this is (norm * 2) / 3: two thirds of a unit from the
			// player on the side away from the target.
			target = playerPos + norm * 2f / 3f;
			target.y = 0.5f;
			position = playerPos + norm * 10f;
			position = UtilVector3.RotateAround(position, playerPos, isVec ? 55f : -55f);
			position.y = 0.4f;

			UnityEngine.Vector3 posStart = position;
			// The end point lies 40% of the way from the start toward playerPos, before its height
			// is overridden to 0.5.
			UnityEngine.Vector3 posEnd = UnityEngine.Vector3.Lerp(position, playerPos, 0.4f);
			posEnd.y = 0.5f;
			float time = 0f;
			float endTime = 1.7f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				position = UnityEngine.Vector3.Lerp(posStart, posEnd, BattleCamera.Util.cubic(time / endTime));
				position += Blur();
				yield return null;
			}

			target = playerPos - norm * 1.5f;
			target.y = 0.5f;
			position = playerPos + norm * 7.5f;
			position = UtilVector3.RotateAround(position, target, isVec ? 25f : -25f);
			position.y = 2f;
			roll = isVec ? 15f : -15f;
			time = 0f;
			endTime = 3f;
			posStart = position;
			// posStart never changes here, so for these 3 s only the wobble moves the camera.
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				position = posStart + Blur();
				yield return null;
			}

			end(0.1f, 1f);
		}

		/// <summary>
		/// Offsets each axis by at most 0.2 using different sine rates; it is driven by Time.time,
		/// not by the time accumulated in the loops.
		/// </summary>
		private UnityEngine.Vector3 Blur()
		{
			return 0.2f * new UnityEngine.Vector3(UnityEngine.Mathf.Sin(UnityEngine.Time.time * 2f), UnityEngine.Mathf.Sin(UnityEngine.Time.time * 2.2f + 1f), UnityEngine.Mathf.Cos(UnityEngine.Time.time * 1.75f));
		}
	}
}
