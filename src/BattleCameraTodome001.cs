/*
 * Finishing-blow shot: over half a second the look point slides to the midpoint between player and
 * enemy at its starting height, while the camera moves 0.5 units toward that point.
 */
using UnityEngine;
using System.Collections;

public class BattleCameraTodome001 : BattleCamera.CutInCameraBase
{
	private BattleEnemy enemy;
	public BattleCameraTodome001(BattleEnemy enemy)
	{
		this.enemy = enemy;
	}

	public override IEnumerator coroutine()
	{
		// プレイヤーと敵の中間に寄る
		Vector3 playerPos = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.modelRootCtr.position;
		Vector3 targetStart = this.target;
		Vector3 targetEnd = enemy.modelRootCtr.position * 0.5f + playerPos * 0.5f;
		targetEnd.y = targetStart.y;

		Vector3 posStart = this.position;
		Vector3 posEnd = this.position + (targetEnd - this.position).normalized * 0.5f;

		float time = 0;
		const float timeEnd = 0.5f;
		while (time <= timeEnd)
		{
			time += BattleCamera.Util.deltaTime;
			// The square-root ease puts most of the motion first: a quarter of the way in time,
			// half the distance is covered.
			float val = Mathf.Pow(time / timeEnd, 0.5f);

			target = Vector3.Lerp(targetStart, targetEnd, val);
			position = Vector3.Lerp(posStart, posEnd, val);


			yield return null;
		}

		end(0.75f, 0.5f);
	}
}
