/*
 * Shows the battle number cut-in. It picks a sprite named battle_ plus the number, e.g. battle_3,
 * plays the Animation, plays a sound effect 0.8 s in, and hides the object once the animation
 * stops.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

public class BattleCutInBattleNo : MonoBehaviour
{
	[SerializeField]
	private Animation anim;
	[SerializeField]
	private UISprite number;

	public void Initialize(){
	}

	public void disp(int battleNum){
		number.spriteName = "battle_" + battleNum;
		gameObject.SetActive(true);
		anim.Play();

		StartCoroutine(Wait());

		StartCoroutine(Timeline());
	}

	public IEnumerator Wait()
	{
		// The do-while lets a frame pass before isPlaying is first checked.
		do
		{
			yield return null;
		} while (anim.isPlaying);
		gameObject.SetActive(false);
	}

	private IEnumerator Timeline()
	{
		yield return new WaitForSeconds(0.8f);
		SoundManager.PlaySE(1005);
	}
}
