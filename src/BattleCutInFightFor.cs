/*
 * Shows an animated cut-in with a sound on disp; Wait, run afterwards as a coroutine, hides it
 * once the animation stops.
 */
using UnityEngine;

public class BattleCutInFightFor : MonoBehaviour
{
	[SerializeField]
	private Animation anim;

	public void Initialize()
	{
	}

	public void disp()
	{
		base.gameObject.SetActive(true);
		SoundManager.PlaySE(1007u, false);
		this.anim.Play();
	}

	public System.Collections.IEnumerator Wait()
	{
		do
		{
			yield return null;
		}
		while (this.anim.isPlaying);
		base.gameObject.SetActive(false);
		yield break;
	}
}
