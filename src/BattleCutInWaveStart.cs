/*
 * Shows a battle-number banner whose labels enter from the top, holds it until delete is called,
 * then blows it up to 19 times its size in 0.15 s and hides it.
 */
using System.Collections;
using UnityEngine;

public class BattleCutInWaveStart : MonoBehaviour
{
	[SerializeField]
	private UILabel NumText;

	[SerializeField]
	private UILabel[] Texts;

	[SerializeField]
	private UISprite Band;

	private bool deleting;

	public void Initialize()
	{
	}

	public void disp(int battleNum)
	{
		base.gameObject.SetActive(true);
		base.StartCoroutine(this.coroutine(battleNum));
	}

	public void delete()
	{
		this.deleting = true;
	}

	private System.Collections.IEnumerator coroutine(int num)
	{
		// Reset here, so a delete call made before disp has no effect; delete must follow disp.
		this.deleting = false;
		this.Band.transform.localScale = Vector3.one;
		this.NumText.text = num.ToString();
		// Battle 2 and later show 120 units above centre; battle 1 or less is centred.
		if (num >= 2)
		{
			base.gameObject.transform.localPosition = new Vector3(0f, 120f, 0f);
		}
		else
		{
			base.gameObject.transform.localPosition = Vector3.zero;
		}
		base.gameObject.transform.localScale = Vector3.one;
		int num2 = 0;
		foreach (UILabel label in this.Texts)
		{
			// The fourth argument is 0 for the first label, 0.1 for the second, and so on.
			UtilMove.enter(label.gameObject, UtilMove.SIDE.TOP, 0.3f, (float)(num2++) * 0.1f, iTween.EaseType.easeOutCubic);
		}
		while (!this.deleting)
		{
			yield return null;
		}
		float time = 0f;
		float endTime = 0.15f;
		while ((time += Time.deltaTime) < endTime)
		{
			float val = time / endTime;
			base.gameObject.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(19f, 19f, 1f), Mathf.Pow(val, 2f));
			yield return null;
		}
		base.gameObject.SetActive(false);
		yield break;
	}
}
