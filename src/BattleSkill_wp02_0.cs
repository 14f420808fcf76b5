/// <summary>
/// Runs a two-hit skill through an unawaited cut-in, a forward step, and an animation-driven Act;
/// its hit plays a sound and shakes the camera before the base handling. The camera runs five steps
/// of about 3.3 s in total before end. These are a wobbling hold, a rise while the look point
/// lifts, a fast rolled snap, a short pause, and a slow swing to the mirrored side.
/// </summary>
public class BattleSkill_wp02_0 : BattleSkillBase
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
		SoundManager.PlaySE(20u);
		SingletonMonoBehaviour<BattleCamera>.Instance.shake(new UtilShake(400f, 600f, 0.1f, 0.2f), 0.9f);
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
			// The player side of the direction comes from modelCtr.position, the same point used
			// as playerPos below.
			UnityEngine.Vector3 direction = modelCtr.position - targetChara.model.transform.position;
			UnityEngine.Vector3 norm = direction.normalized;
			UnityEngine.Vector3 playerPos = modelCtr.position;
			target = playerPos - norm * 1f;
			target.y = 0.5f;
			position = playerPos + norm * 6f;
			position = UtilVector3.RotateAround(position, playerPos, isVec ? 55f : -55f);
			position.y = 0.3f;

			UnityEngine.Vector3 posStart = position;
			float time = 0f;
			float endTime = 0.5f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				position = posStart + Blur();
				yield return null;
			}

			posStart = position;
			UnityEngine.Vector3 posEnd = playerPos + norm * 8f;
			// The pivot is the current camera position, not playerPos, so posEnd is swung about
			// the camera's own spot.
			posEnd = UtilVector3.RotateAround(posEnd, position, isVec ? 25f : -25f);
			posEnd.y = 0.5f;
			UnityEngine.Vector3 tagStart = target;
			UnityEngine.Vector3 tagEnd = tagStart;
			tagEnd.y = 1f;
			time = 0f;
			endTime = 0.8f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				float val = BattleCamera.Util.cubic(time / endTime);
				target = UnityEngine.Vector3.Lerp(tagStart, tagEnd, val);
				position = UnityEngine.Vector3.Lerp(posStart, posEnd, val);
				position += Blur();
				yield return null;
			}

			posStart = position;
			posEnd = playerPos + norm * 6f;
			posEnd = UtilVector3.RotateAround(posEnd, playerPos, isVec ? 20f : -20f);
			posEnd.y = 2f;
			tagStart = target;
			tagEnd = playerPos - norm * 1f;
			tagEnd.y = 0.5f;
			time = 0f;
			endTime = 0.2f;
			// Roll shares the cubic value of the move, so it nears ±15 as the 0.2 s step ends.
			float rollEnd = isVec ? 15f : -15f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				float val = BattleCamera.Util.cubic(time / endTime);
				target = UnityEngine.Vector3.Lerp(tagStart, tagEnd, val);
				position = UnityEngine.Vector3.Lerp(posStart, posEnd, val);
				roll = rollEnd * val;
				yield return null;
			}

			yield return new UnityEngine.WaitForSeconds(0.1f);

			posStart = position;
			posEnd = playerPos + norm * 6f;
			// The angle sign is reversed from the previous step, carrying the camera across to the
			// other side of the player.
			posEnd = UtilVector3.RotateAround(posEnd, playerPos, isVec ? -20f : 20f);
			posEnd.y = 1f;
			time = 0f;
			endTime = 1.5f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				position = UnityEngine.Vector3.Lerp(posStart, posEnd, BattleCamera.Util.cubic(time / endTime));
				position += Blur();
				yield return null;
			}

			yield return new UnityEngine.WaitForSeconds(0.2f);
			end(0.1f, 1f);
		}

		private UnityEngine.Vector3 Blur()
		{
			// Same 0.2 amplitude as a gentle wobble, but with faster rates, so the shake reads as
			// a quicker tremor.
			return 0.2f * new UnityEngine.Vector3(UnityEngine.Mathf.Sin(UnityEngine.Time.time * 6f), UnityEngine.Mathf.Sin(UnityEngine.Time.time * 4.2f + 1f), UnityEngine.Mathf.Cos(UnityEngine.Time.time * 3.75f));
		}
	}
}
