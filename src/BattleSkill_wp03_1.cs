/// <summary>
/// Runs a three-hit skill whose CutInStart returns only after a 0.5 s wait, and whose forward step
/// passes 0.5f. Its camera first orbits downward around a point behind the player, then orbits
/// again from closer and lower. It finishes with a quick push and a slow drift that both keep a
/// fixed look direction.
/// </summary>
public class BattleSkill_wp03_1 : BattleSkillBase
{
	public override System.Collections.IEnumerator SkillInitLoad(System.Action endCallback)
	{
		hitCount = 3;
		yield return StartCoroutine(base.SkillInitLoad(endCallback));
	}

	protected override System.Collections.IEnumerator CutInStart()
	{
		StartCoroutine(CutIn());
		yield return new UnityEngine.WaitForSeconds(0.5f);
	}

	protected override System.Collections.IEnumerator FirstMove()
	{
		System.Collections.Generic.List<BattleChara> targetList = GetTargetList();
		yield return StartCoroutine(parentPlayer.Forward(targetList, 0.5f));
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
		SoundManager.PlaySE(17u);
		SingletonMonoBehaviour<BattleCamera>.Instance.shake(new UtilShake(700f, 0f, 0.3f, 0f), 0.6f);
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
			target = playerPos - norm * 1f;
			target.y = 0.75f;
			UnityEngine.Vector3 startPos = playerPos + norm * 10f;
			startPos = UtilVector3.RotateAround(startPos, target, isVec ? -15f : 15f);
			float startPosY = 3f;
			float endPosY = 0.3f;
			roll = isVec ? 10f : -10f;
			float time = 0f;
			float endTime = 1.2f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				float val = time / endTime;
				// Each frame rotates from the fixed startPos by an angle that grows with val, so
				// over 1.2 s the camera sweeps 75 degrees while its height falls linearly from 3
				// to 0.3.
				position = UtilVector3.RotateAround(startPos, target, val * (isVec ? 75f : -75f));
				position.y = UnityEngine.Mathf.Lerp(startPosY, endPosY, val);
				yield return null;
			}

			target = playerPos - norm * 1f;
			target.y = 0.3f;
			startPos = playerPos + norm * 8f;
			startPos = UtilVector3.RotateAround(startPos, target, isVec ? 40f : -40f);
			startPos.y = 1f;
			roll = isVec ? 20f : -20f;
			time = 0f;
			endTime = 0.9f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				float val = time / endTime;
				position = UtilVector3.RotateAround(startPos, target, val * (isVec ? 30f : -30f));
				yield return null;
			}

			position = UnityEngine.Vector3.Lerp(position, target, 0.15f);
			// The stored offset keeps the view direction constant for the last two steps, since
			// target is rebuilt from position every frame.
			UnityEngine.Vector3 targetOffset = target - position;
			startPos = position + norm * 2f;
			// norm points away from the target, so going from +2 to +0.25 along it is a push
			// toward the target side, mostly early because of the square-root easing.
			UnityEngine.Vector3 endPos = position + norm * 0.25f;
			time = 0f;
			endTime = 0.15f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				float val = UnityEngine.Mathf.Pow(time / endTime, 0.5f);
				position = UnityEngine.Vector3.Lerp(startPos, endPos, val);
				target = position + targetOffset;
				yield return null;
			}

			time = 0f;
			endTime = 1f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				// Drifts toward the target side at 0.25 units per second, about 0.25 units over
				// the full second.
				position -= norm * BattleCamera.Util.deltaTime * 0.25f;
				target = position + targetOffset;
				yield return null;
			}

			end(0.1f, 1f);
		}
	}
}
