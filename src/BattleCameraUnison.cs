/*
 * Moves toward a raised view at (0, 7.5, −12) looking at the given centre over half a second,
 * holds for two seconds, then blends back over one second.
 */
using UnityEngine;
using System.Collections;

public class BattleCameraUnison : BattleCamera.CutInCameraBase
{
	private Vector3 targetCenter;	// 敵のセンター

	public BattleCameraUnison(Vector3 center)
	{
		targetCenter = center;
	}

	public override IEnumerator coroutine()
	{
		// プレイヤーはボスを倒した際の威圧感を作るため、ボスの手前に、寄っていく

		// == 寄っていき == 

		// 初期値
		Vector3 startpos = position;
		Vector3 starttar = target;

		// 終了位置
		Vector3 endpos = new Vector3(0, 7.5f, -12);
		Vector3 endtar = targetCenter;


		// ゆっくり寄っていく
		float time = 0;
		float lerptime = 0.5f;
		time = 0;
		do
		{
			time += BattleCamera.Util.deltaTime;
			float rate = Mathf.Clamp01(time / lerptime);
			// Slerp treats the positions as vectors from the world origin, so the camera arcs
			// rather than moving in a straight line; the do-while runs at least one frame.
			this.position = Vector3.Slerp(startpos, endpos, rate);
			this.target = Vector3.Slerp(starttar, endtar, rate);

			yield return null;
		} while (time <= lerptime);

		// しばらく動かさない
		yield return new WaitForSeconds(2f);

		// ゆっくり
		end(1f, 0.5f);
	}
}
