/*
 * Plays the boss-start effect through the Animator. The in state plays at normal speed with a
 * sound effect half a second in, then holds until delete is called. The out state then plays at
 * double speed, and the object is hidden three seconds after that.
 */
using UnityEngine;
using System.Collections;

public class BattleCutInBossStart : MonoBehaviour
{
	[SerializeField]
	private Animator animator;

	private bool deleting;

	public void Initialize(Vector3 basepos)
	{
	}

	public void disp()
	{
		gameObject.SetActive(true);

		StartCoroutine(coroutine());
	}

	public void delete()
	{
		deleting = true;
	}

	private IEnumerator coroutine()
	{
		
		// Reset as disp starts the coroutine, so delete only counts after disp.
		deleting = false;

		animator.speed = 1.0f;
		animator.Play(Animator.StringToHash("Battle_in_effect"));

		yield return new WaitForSeconds(0.5f);
		SoundManager.PlaySE(1004);

		while (deleting == false)
		{
			yield return null;
		}

		animator.speed = 2.0f;
		animator.Play(Animator.StringToHash("Battle_out_effect"));
		yield return new WaitForSeconds(0.4f);

		yield return new WaitForSeconds(2.6f);

		gameObject.SetActive(false);
	}
}
