/*
 * Finishing-blow shot that orbits a look point set 75% of the way from player to enemy at the
 * current height, for two seconds while rising 0.25 units per second; isVec picks the tilt and
 * orbit direction.
 */
using UnityEngine;
using System.Collections;

public class BattleCameraTodome002 : BattleCamera.CutInCameraBase
{
	private BattleEnemy enemy;
	public BattleCameraTodome002(BattleEnemy enemy)
	{
		this.enemy = enemy;
	}

	public override IEnumerator coroutine()
	{
		// 回転方向に合わせて傾ける
		roll = isVec ? 10f : -10f;

		// カメラはプレイヤー側からめっちゃ見つめる
		Vector3 playerPos = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.modelRootCtr.position;
		Vector3 emnemyPos = enemy.modelRootCtr.position;
		Vector3 bodyVec = playerPos - emnemyPos;
		Vector3 norm = bodyVec.normalized;


		// トドメ演出中はプレイヤーから敵の間の視線をフォーカス
		float targetY = target.y;
		this.target = Vector3.Lerp(playerPos, emnemyPos, 0.75f);
		this.target.y = targetY;


		// 始点と回転速度
		float rotateSpeed = 0;

		// Closer than 3 units: start 10 units back, rotated by 55 through RotateAround, at a
		// random height of 0.75–2, orbiting at 5 per second. Otherwise start 5 units past the
		// player on the side away from the enemy, low at 0.2–0.5, orbiting at 3.
		bool isNear = 3f > Vector3.Distance(playerPos, emnemyPos);
		if (isNear)
		{
			// 至近距離
			this.position = target + new Vector3(0, 0, -10);
			this.position = UtilVector3.RotateAround(this.position, target, (isVec ? 55 : -55));
			this.position.y = Random.Range(0.75f, 2.0f);
			rotateSpeed = 5 * (isVec ? 1 : -1);
		}
		else
		{
			// 普通の距離
			this.position = playerPos + norm * 5;
			this.position = UtilVector3.RotateAround(this.position, target, (isVec ? 4 : -4));
			this.position.y = Random.Range(0.2f, 0.5f);
			rotateSpeed = 3 * (isVec ? 1 : -1);
		}

		// 時間経過で見え方が少しずつかわるように、回転してく
		{
			float time = 0;
			const float timeEnd = 2.0f;
			while ((time += BattleCamera.Util.deltaTime) <= timeEnd)
			{
				this.position = UtilVector3.RotateAround(this.position, target, rotateSpeed * BattleCamera.Util.deltaTime);
				this.position.y += BattleCamera.Util.deltaTime * 0.25f;

				yield return null;
			}
		}
		end(1.0f, 0.5f);
	}
}
