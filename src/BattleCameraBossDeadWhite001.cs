/*
 * Boss-death shot: jumps to a fixed tilted pose beside charaPos, holds it for two seconds, then
 * eases back slowly over 3.5 s.
 */
using UnityEngine;
using System.Collections;

public class BattleCameraBossDeadWhite001 : BattleCamera.CutInCameraBase
{
	private Vector3 charaPos;
	public BattleCameraBossDeadWhite001(Vector3 charaPos)
	{
		this.charaPos = charaPos;
	}

	public override IEnumerator coroutine()
	{
		// とりあえずボスのそばに行く
		this.target = charaPos + new Vector3(0, 0.5f, 0);
		this.position = target + new Vector3(-5, 0.5f, -1);
		this.roll = -30;

		yield return new WaitForSeconds(2.0f);

		end(3.5f, 4);
	}
}
