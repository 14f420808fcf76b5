/*
 * disp shows this cut-in and plays its animation; the Wait coroutine polls each frame and hides it
 * when playback ends.
 */
using UnityEngine;

public class BattleCutInWarning : MonoBehaviour
{
	[SerializeField]
	private Animation anim;

	public void Initialize()
	{
	}

	public void disp()
	{
		base.gameObject.SetActive(true);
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
