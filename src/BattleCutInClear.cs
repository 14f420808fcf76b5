/*
 * Shows the clear cut-in: plays the Animation, hides the object when it stops, and one second in
 * plays a sound effect only if disp asked for it.
 */
using UnityEngine;
using System.Collections;

public class BattleCutInClear : MonoBehaviour
{
	[SerializeField]
	private Animation anim;

	private bool isSoundPlay;

	public void Initialize()
	{
		
	}

	public void disp(bool seplay)
	{
		gameObject.SetActive(true);
		anim.Play();
		isSoundPlay = seplay;

		StartCoroutine(Wait());

		StartCoroutine(Timeline());
	}

	public IEnumerator Wait()
	{
		do
		{
			yield return null;
		} while (anim.isPlaying);
		gameObject.SetActive(false);
	}

	private IEnumerator Timeline()
	{
		yield return new WaitForSeconds(1.0f);
		// The flag is read after the delay, so a newer disp call also decides the sound for a
		// pending one.
		if (isSoundPlay)
		{
			SoundManager.PlaySE(1002);
		}
	}
}
