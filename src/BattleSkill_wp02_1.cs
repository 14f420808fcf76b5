/// <summary>
/// Runs a three-hit skill with the usual cut-in, forward step, animation-driven Act, and a hit with
/// sound and shake. Its camera starts from whatever target and position it already holds and eases
/// toward a point behind the player. It then orbits briefly and picks one of two sweep paths at
/// random before calling end.
/// </summary>
public class BattleSkill_wp02_1 : BattleSkillBase
{
	public override System.Collections.IEnumerator SkillInitLoad(System.Action endCallback)
	{
		hitCount = 3;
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
		SingletonMonoBehaviour<BattleCamera>.Instance.shake(new UtilShake(400f, 600f, 0.1f, 0.1f), 0.75f);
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
			// Start values are read from the inherited fields, so the first move begins from the
			// camera state present when this coroutine starts.
			UnityEngine.Vector3 tagStart = target;
			UnityEngine.Vector3 tagEnd = playerPos - norm * 1f;
			tagEnd.y = 0.5f;
			UnityEngine.Vector3 posStart = position;
			UnityEngine.Vector3 posEnd = playerPos + norm * 9f;
			posEnd = UtilVector3.RotateAround(posEnd, playerPos, isVec ? 30f : -30f);
			posEnd.y = 1.2f;
			float time = 0f;
			float endTime = 0.9f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				// Square-root easing: a quarter of the way through the 0.9 s, val is already 0.5.
				float val = UnityEngine.Mathf.Pow(time / endTime, 0.5f);
				target = UnityEngine.Vector3.Lerp(tagStart, tagEnd, val);
				position = UnityEngine.Vector3.Lerp(posStart, posEnd, val);
				yield return null;
			}

			position = UtilVector3.RotateAround(position, target, isVec ? 30f : -30f);
			position.y = 0.5f;
			time = 0f;
			endTime = 0.5f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				// The rotation is incremental, at 20 degrees per second times the frame delta, so
				// the 0.5 s loop adds just under 10 degrees.
				position = UtilVector3.RotateAround(position, target, (isVec ? 20f : -20f) * BattleCamera.Util.deltaTime);
				yield return null;
			}

			// The integer overload excludes 100, so values 0 to 49 take this branch and 50 to 99
			// the other: an even split.
			if (UnityEngine.Random.Range(0, 100) < 50)
			{
				posStart = playerPos + norm * 7f;
				posStart = UtilVector3.RotateAround(posStart, playerPos, isVec ? -50f : 50f);
				posStart.y = 0.5f;
				posEnd = playerPos + norm * 10f;
				posEnd = UtilVector3.RotateAround(posEnd, playerPos, isVec ? 75f : -75f);
				posEnd.y = 2.5f;
				target = playerPos - norm * 1f;
				target.y = 0.5f;
			}
			else
			{
				posStart = playerPos + norm * 6f;
				posStart = UtilVector3.RotateAround(posStart, playerPos, isVec ? -10f : 10f);
				posStart.y = 0.5f;
				posEnd = playerPos + norm * 10f;
				posEnd = UtilVector3.RotateAround(posEnd, playerPos, isVec ? 65f : -65f);
				posEnd.y = 2.5f;
				target = playerPos - norm * 1f;
				target.y = 0.5f;
			}
			// Roll jumps straight to ±15 here instead of easing.
			roll = isVec ? 15f : -15f;
			time = 0f;
			endTime = 1.3f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				float val = UnityEngine.Mathf.Pow(time / endTime, 0.5f);
				position = UnityEngine.Vector3.Lerp(posStart, posEnd, val);
				yield return null;
			}

			end(0.1f, 1f);
		}
	}
}
