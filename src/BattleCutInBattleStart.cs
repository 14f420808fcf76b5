/*
 * Shows the battle-start cut-in by activating the object, playing its Animation and playing a
 * sound effect 0.1 s later; Wait hides the object after the animation finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleCutInBattleStart : MonoBehaviour
{
	[SerializeField]
	private Animation anim;

	public void Initialize()
	{
	}

	public void disp()
	{
		gameObject.SetActive(true);
		anim.Play();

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
		yield return new WaitForSeconds(0.1f);
		SoundManager.PlaySE(1001);
	}
}
