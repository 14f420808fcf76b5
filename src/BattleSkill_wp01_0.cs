/// <summary>
/// Runs a one-hit battle skill as a chain of coroutine overrides. The cut-in starts without being
/// awaited, the acting character steps toward the target list, and Act plays the skill animation
/// under a custom camera until the animation callback fires. SkillHit adds a sound and a camera
/// shake before the base hit handling. The nested camera places itself from the target-to-player
/// direction, mirrored by isVec, and runs three timed moves before calling end.
/// </summary>
public class BattleSkill_wp01_0 : BattleSkillBase
{
	public override System.Collections.IEnumerator SkillInitLoad(System.Action endCallback)
	{
		// Set before the base load coroutine starts, so anything in it that reads hitCount sees 1.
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
		yield return StartCoroutine(parentPlayer.Forward(targetList));
	}

	protected override System.Collections.IEnumerator Act()
	{
		// Cleared only by the callback handed to PlaySkillAnimation; Act yields one frame per
		// check until then, so it never completes if that callback is never invoked.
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
		SoundManager.PlaySE(4005u);
		SingletonMonoBehaviour<BattleCamera>.Instance.shake(new UtilShake(0f, 300f, 0f, 0.1f), 1f);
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
			// norm points from the target toward the player; if both models stand on the same spot
			// it is a zero vector and every offset below collapses onto playerPos.
			UnityEngine.Vector3 direction = player.model.transform.position - targetChara.model.transform.position;
			UnityEngine.Vector3 norm = direction.normalized;
			UnityEngine.Vector3 playerPos = modelCtr.position;
			target = playerPos - norm * 0.5f;
			target.y = 1f;
			position = playerPos + norm * 9f;
			position = UtilVector3.RotateAround(position, target, isVec ? 55f : -55f);
			position.y = 0.3f;
			yield return new UnityEngine.WaitForSeconds(0.2f);

			UnityEngine.Vector3 posStart = position;
			UnityEngine.Vector3 posEnd = playerPos + norm * 7.5f;
			posEnd = UtilVector3.RotateAround(posEnd, target, isVec ? 25f : -25f);
			posEnd.y = 0.5f;
			float time = 0f;
			float endTime = 0.7f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				position = UnityEngine.Vector3.Lerp(posStart, posEnd, BattleCamera.Util.cubic(time / endTime));
				yield return null;
			}

			posStart = position;
			posEnd = playerPos + norm * 5f;
			posEnd = UtilVector3.RotateAround(posEnd, target, isVec ? 20f : -20f);
			posEnd.y = 0.3f;
			UnityEngine.Vector3 tagStart = target;
			UnityEngine.Vector3 tagEnd = target;
			tagEnd.y = 0.5f;
			float rollEnd = isVec ? 15f : -15f;
			time = 0f;
			endTime = 0.3f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				// A power of 0.25 front-loads the move: halfway through the 0.3 s, val is already
				// about 0.84.
				float val = UnityEngine.Mathf.Pow(time / endTime, 0.25f);
				target = UnityEngine.Vector3.Lerp(tagStart, tagEnd, val);
				position = UnityEngine.Vector3.Lerp(posStart, posEnd, val);
				roll = rollEnd * BattleCamera.Util.cubic(time / endTime);
				yield return null;
			}

			yield return new UnityEngine.WaitForSeconds(0.5f);
			end(0.1f, 1f);
		}
	}
}
