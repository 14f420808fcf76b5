/*
 * Shows a boss skill-name cut-in tilted ten degrees. The two black bands and the name tween in,
 * and the bands drift apart until delete is called. Then all three tween out, and 1.5 s later the
 * object hides and its owner is cleared. Initialize must run first, since each showing resets the
 * parts to the local positions it records.
 */
using UnityEngine;
using System.Collections;

public class BattleCutInBossSkill : MonoBehaviour
{
	[SerializeField]
	private UILabel SkillNameText;
	[SerializeField]
	private UISprite BlackBandTop;
	[SerializeField]
	private UISprite BlackBandBottom;

	public BattleEnemy ownerEnemy;

	private bool deleting;

	private Vector3 SkillNameTextBasePos;
	private Vector3 BlackBandToptBasePos;
	private Vector3 BlackBandBottomBasePos;

	public void Initialize()
	{
		SkillNameTextBasePos = SkillNameText.transform.localPosition;
		BlackBandToptBasePos = BlackBandTop.transform.localPosition;
		BlackBandBottomBasePos = BlackBandBottom.transform.localPosition;
	}

	public void disp(string skillName, BattleEnemy owner)
	{
		ownerEnemy = owner;
		gameObject.SetActive(true);

		StartCoroutine(coroutine(skillName));
	}

	public void delete()
	{
		deleting = true;
	}

	private IEnumerator coroutine(string skillName)
	{
		gameObject.transform.localRotation =  Quaternion.AngleAxis (10, new Vector3 (0, 0, 1));

		SkillNameText.text = skillName;
		SkillNameText.transform.localPosition = SkillNameTextBasePos;
		BlackBandTop.transform.localPosition = BlackBandToptBasePos;
		BlackBandBottom.transform.localPosition = BlackBandBottomBasePos;
		UtilMove.enter (BlackBandTop.gameObject, new Vector2 (250, 150), 1, 0, iTween.EaseType.easeOutCubic);
		UtilMove.enter (BlackBandBottom.gameObject, new Vector2 (-250, -150), 1, 0, iTween.EaseType.easeOutCubic);
		UtilMove.enter (SkillNameText.gameObject, UtilMove.SIDE.RIGHT, 0.75f, 0.5f,iTween.EaseType.easeOutCubic);

		// Cleared inside the disp call before the first yield, so a delete issued before disp has
		// no effect.
		deleting = false;
		while (deleting == false)
		{
			// The top band drifts left and the bottom band right at 30 units per second, scaled by
			// the battle time manager's delta.
			BlackBandTop.gameObject.transform.localPosition += new Vector3 (-30, 0 , 0) * SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
			BlackBandBottom.gameObject.transform.localPosition += new Vector3 (30, 0, 0) * SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
			yield return null;
		}
		
		UtilMove.leave (BlackBandTop.gameObject, new Vector2 (0, BlackBandToptBasePos.y + 300), 0.5f, 0, iTween.EaseType.easeInCubic);
		UtilMove.leave (BlackBandBottom.gameObject, new Vector2 (0, BlackBandBottomBasePos.y - 300), 0.5f, 0, iTween.EaseType.easeInCubic);
		UtilMove.leave (SkillNameText.gameObject, UtilMove.SIDE.LEFT, 0.5f, 0, iTween.EaseType.easeInCubic);

		// Hiding waits 1.5 s after the leave tweens start.
		yield return new WaitForSeconds(1.5f);
		
		ownerEnemy = null;
		gameObject.SetActive(false);
	}
}
