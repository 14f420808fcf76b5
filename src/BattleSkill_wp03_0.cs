/// <summary>
/// Runs a two-hit skill with a shorter forward step (0.5f) and a single-phase camera. For 2.2 s the
/// camera drifts one unit along the target-to-player direction with a wobble, while the look point
/// sinks from height 1 to 0.
/// </summary>
public class BattleSkill_wp03_0 : BattleSkillBase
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
		SingletonMonoBehaviour<BattleCamera>.Instance.shake(new UtilShake(600f, 30f, 0.2f, 0.1f), 0.8f);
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
			UnityEngine.Vector3 targetStart = playerPos - norm * 0.5f;
			targetStart.y = 1f;
			UnityEngine.Vector3 targetEnd = targetStart;
			targetEnd.y = 0f;
			UnityEngine.Vector3 posStart = playerPos + norm * 8f;
			// The pivot is targetEnd, which is already at height 0, and the camera height is set
			// to 2.5 after the rotation.
			posStart = UtilVector3.RotateAround(posStart, targetEnd, isVec ? 60f : -60f);
			posStart.y = 2.5f;
			UnityEngine.Vector3 posEnd = posStart + norm * 1f;
			roll = isVec ? 15f : -15f;
			float time = 0f;
			float endTime = 2.2f;
			while ((time += BattleCamera.Util.deltaTime) < endTime)
			{
				// Progress is linear, so position and look point move at a constant rate; at 1.1 s
				// both are halfway.
				float val = time / endTime;
				position = UnityEngine.Vector3.Lerp(posStart, posEnd, val);
				position += Blur();
				target = UnityEngine.Vector3.Lerp(targetStart, targetEnd, val);
				yield return null;
			}

			end(0.1f, 1f);
		}

		private UnityEngine.Vector3 Blur()
		{
			// The x term is doubled, so the wobble reaches 0.5 on x but only 0.25 on y and z.
			return 0.25f * new UnityEngine.Vector3(UnityEngine.Mathf.Sin(UnityEngine.Time.time * 2f) * 2f, UnityEngine.Mathf.Sin(UnityEngine.Time.time * 4.2f + 1f), UnityEngine.Mathf.Cos(UnityEngine.Time.time * 3.75f));
		}
	}
}
