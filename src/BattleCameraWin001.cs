/*
 * Victory shot in three phases: a four-second low sweep from the last look point back toward the
 * player that fires a strong demo shake at 1.75 s, a zoom to a 20° field of view with a
 * weapon-specific pass across the player, and a slow 30-second drift before a linear 60-second
 * return.
 */
using UnityEngine;
using System.Collections;

public class BattleCameraWin001 : BattleCamera.CutInCameraBase
{
	static float SHAKE_START_TIME = 1.75f;
	static float UP_TIME = 4;

	public override IEnumerator coroutine()
	{
		// プレイヤー側からめっちゃ見つめる
		Vector3 playerPos = player.transform.position;
		bool playerIsRight;
		// playerIsRight mirrors every sideways offset below; in the end pose the look point sits 2
		// units to that side of the player and the camera 2 units to the other.
		if (playerPos.x > target.x)
		{
			playerIsRight = true;
		}
		else
		{
			playerIsRight = false;
		}

		const float EXPLOTION_HEIDHT = 0.35f;

		Vector3 targetFrom = target;
		targetFrom.y = EXPLOTION_HEIDHT;

		Vector3 targetTo = playerPos + new Vector3(playerIsRight ? 2 : -2, 1.5f, 8);

		Vector3 posFrom = target + new Vector3(playerIsRight ? -0.5f : 0.5f, 0.3f, -3) * 1;
		posFrom.y = 0.2f;		

		Vector3 posTo = playerPos + new Vector3(playerIsRight ? -2 : 2, 0.4f, -6);

		// 最初のアップ
		bool exploded = false;
		float time = 0;
		float endTime = UP_TIME;
		while (time <= endTime)
		{
			time += BattleCamera.Util.deltaTime;
			// The squared ease starts slowly and reaches only a quarter of the way at 2 s; the
			// shake fires once, on the first frame past 1.75 s, and runs for 3 s.
			float val = Mathf.Pow(time / endTime, 2);

			this.target = Vector3.Lerp(targetFrom, targetTo, val);
			this.position = Vector3.Lerp(posFrom, posTo, val);

			// 爆発させる
			if (exploded == false &&
				time > SHAKE_START_TIME)
			{
				SingletonMonoBehaviour<BattleCamera>.Instance.shake(
					new UtilShake(150, 240, 0.03f, 0.03f), 3f);
				exploded = true;
			}

			yield return null;
		}

		// ズームイン
		
		SingletonMonoBehaviour<BattleCamera>.Instance.fov = 20;

		// 構え別の位置を設定
		Vector3 targetOffset = Vector3.zero;
		// Each weapon case sets a start and end camera position relative to the player, a small
		// sideways look offset and a roll sign; unlisted weapon types take the default case.
		switch (SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.equipWeaponType)
		{
			case (int)BattlePlayer.eWeaponType.SWORD:
				posFrom = playerPos + new Vector3(6.5f, 1.2f, -12);
				posTo = playerPos + new Vector3(-1.5f, 0.5f, -12);
				targetOffset = new Vector3(-0.2f, 0, 0);
				roll = 10;
				break;

			case (int)BattlePlayer.eWeaponType.LANCE:
				posFrom = playerPos + new Vector3(6.4f, 0.75f, -12);
				posTo = playerPos + new Vector3(-2.5f, 0.5f, -12);
				roll = 10;
				break;

			case (int)BattlePlayer.eWeaponType.SPEAR:
				posFrom = playerPos + new Vector3(-6.4f, 1f, -13);
				posTo = playerPos + new Vector3(1.5f, 0.5f, -13);
				targetOffset = new Vector3(-0.5f, 0, 0);
				roll = -10;
				break;


			case (int)BattlePlayer.eWeaponType.AX:
				posFrom = playerPos + new Vector3(-6f, 1.5f, -5);
				posTo = playerPos + new Vector3(1.25f, 0.75f, -11);
				roll = -10;
				break;

			case (int)BattlePlayer.eWeaponType.ARC:
				posFrom = playerPos + new Vector3(-8f, 0.45f, -6);
				posTo = playerPos + new Vector3(4.25f, 0.6f, -11);
				roll = 10;
				break;

			case (int)BattlePlayer.eWeaponType.KITE_SHIELD:
			case (int)BattlePlayer.eWeaponType.HEAVY_SHIELD:
				posFrom = playerPos + new Vector3(6.4f, 0.2f, -12);
				posTo = playerPos + new Vector3(-2.5f, 0.5f, -12);
				targetOffset = new Vector3(-0.1f, 0, 0);
				roll = 10;
				break;

			case (int)BattlePlayer.eWeaponType.BULLET:
			case (int)BattlePlayer.eWeaponType.AKUMAJYO:
			case (int)BattlePlayer.eWeaponType.STAFF:
			case (int)BattlePlayer.eWeaponType.HEAL:
			default:
				posFrom = playerPos + new Vector3(2.5f, 2f, -6);
				posTo = playerPos + new Vector3(-2.5f, 0.75f, -12);
				roll = 5;
				break;
		}

		time = 0;
		endTime = 1.5f;
		while (time <= endTime)
		{
			time += BattleCamera.Util.deltaTime;
			float val = Mathf.Pow(time / endTime, 0.75f);

			this.position = Vector3.Lerp(posFrom, posTo, val);
			// The look point follows the camera's own height, so the view stays level while it
			// slides across.
			this.target = new Vector3(playerPos.x, position.y, playerPos.z) + targetOffset;

			yield return null;
		}

		// しばらく動かす
		Vector3 speed = (this.position - this.target).normalized * 0.1f;
		time = 0;
		while (time <= 30)
		{
			time += BattleCamera.Util.deltaTime;
			// Drifts away from the look point at 0.1 units per second for about 30 s, roughly 3
			// units, before end(60, 1) returns linearly over a minute.
			this.position += BattleCamera.Util.deltaTime * speed;

			yield return null;
		}

		end(60f, 1f);
	}
}
