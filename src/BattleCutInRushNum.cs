/*
 * Animates one chain-count label: disp starts a coroutine that places and tilts it, slides the
 * text across in three timed phases, and hides it after about one second. The factory calls
 * setMain or setBack to put the newest label in front.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleCutInRushNum : MonoBehaviour
{
	[SerializeField]
	private UILabel Text;

	[SerializeField]
	private UISprite Band;

	private int baseDepth;

	public void Initialize()
	{
		this.baseDepth = this.Text.depth;
	}

	public void disp(int rushNum)
	{
		base.gameObject.SetActive(true);
		// The object is activated first because Unity will not start a coroutine on an inactive
		// one.
		base.StartCoroutine(this.coroutine(rushNum));
	}

	private System.Collections.IEnumerator coroutine(int num)
	{
		this.Text.text = num.ToString() + " chain";
		this.Text.transform.localScale = Vector3.one;
		this.Band.transform.localScale = Vector3.one;
		// For non-negative counts the offset is -66 to 66, so y is 334 to 466; count 3 gives 135 %
		// 133 - 66 = -64, so y = 336.
		float num2 = (float)(num * 45 % 133 - 66);
		num2 += 400f;
		base.gameObject.transform.localPosition = new Vector3(0f, num2, 0f);
		float num3 = global::UnityEngine.Random.Range(3f, 9f);
		// Odd counts get the negated angle, so neighbouring counts lean opposite ways.
		if (num % 2 == 1)
		{
			num3 *= -1f;
		}
		base.gameObject.transform.localRotation = Quaternion.AngleAxis(num3, Vector3.forward);
		// Enter from WIDTH/2 to 50 in 0.25 s with exponent 0.25 (fast start), drift to -50 in 0.5
		// s linearly, then leave to -WIDTH/2 - 100 in 0.25 s with exponent 2.
		System.Collections.IEnumerator[] funcArray = new IEnumerator[]
		{
			this.moveText(Configuration.WIDTH / 2f, 50f, 0.25f, 0.25f, true, false),
			this.moveText(50f, -50f, 0.5f, 1f, false, false),
			this.moveText(-50f, Configuration.WIDTH / -2f - 100f, 0.25f, 2f, false, true)
		};
		foreach (System.Collections.IEnumerator func in funcArray)
		{
			while (func.MoveNext())
			{
				yield return func.Current;
			}
		}
		base.gameObject.SetActive(false);
		yield break;
	}

	private System.Collections.IEnumerator moveText(float from, float to, float endTime, float pow, bool opening, bool closing)
	{
		float time = 0f;
		while ((time += Time.deltaTime) < endTime)
		{
			float num = Mathf.Lerp(from, to, Mathf.Pow(time / endTime, pow));
			Transform transform = this.Text.transform;
			float x = num;
			Vector3 localPosition = this.Text.transform.localPosition;
			transform.localPosition = new Vector3(x, localPosition.y, 0f);
			if (opening)
			{
				// Multiplying by 4 opens the band in the first quarter of the phase; Lerp clamps,
				// so it then stays full height.
				this.Band.transform.localScale = Vector3.Lerp(new Vector3(1f, 0f, 1f), Vector3.one, time / endTime * 4f);
				this.Text.transform.localScale = Vector3.Lerp(new Vector3(1f, 0f, 1f), Vector3.one, time / endTime * 4f);
			}
			if (closing)
			{
				this.Band.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(1f, 0f, 1f), time / endTime);
				this.Text.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(1f, 0f, 1f), time / endTime);
			}
			yield return null;
		}
		yield break;
	}

	public void setMain()
	{
		base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		this.Band.color = Color.white;
		this.Text.color = Color.black;
		this.Text.effectColor = Color.black;
		this.Text.depth = this.baseDepth;
		this.Band.depth = this.baseDepth - 1;
	}

	public void setBack()
	{
		base.gameObject.transform.localScale = new Vector3(1f, 0.5f, 1f);
		this.Band.color = new Color(0.9f, 0.9f, 0.9f);
		UILabel text = this.Text;
		Color color = new Color(0.8f, 0.8f, 0.8f);
		this.Text.effectColor = color;
		text.color = color;
		// Back labels sit two and three below baseDepth, under the front label's text and band.
		this.Text.depth = this.baseDepth - 2;
		this.Band.depth = this.baseDepth - 3;
	}
}
