/*
 * Opening shot for a quest step: picks a start and end pose from stageAsset and the parity of
 * questStepId, randomly mirrors it left to right, sweeps between the two for 2.25 s, then hands
 * back to the default camera with a slow-starting blend.
 */
using UnityEngine;
using System.Collections;

public class BattleCameraQuestStart : BattleCamera.CutInCameraBase
{
	private ulong questStepId;
	private ulong stageAsset;
	public BattleCameraQuestStart(ulong questStepId, ulong stageAsset)
	{
		this.questStepId = questStepId;
		this.stageAsset = stageAsset;
	}

	public override IEnumerator coroutine()
	{
		// ステージごとにあらかじめ決めてあるカメラ位置
		// ------ここから調整------
		Vector3 posFrom = new Vector3(0, 3, -10);
		Vector3 postTo = new Vector3(0, 4, -11);
		Vector3 targetFrom = new Vector3(0, 1, 2);
		Vector3 targetTo = new Vector3(0, 1, 2);
		float rollFrom = 0;
		float rollTo = 0;

		// The stageAsset groups don't overlap, so at most one block applies; values no group
		// matches, such as 0, keep the defaults above, and within a group odd and even step ids
		// get different shots.
		if (stageAsset == 1 || stageAsset == 3)
		{
			if (questStepId % 2 == 1)
			{
				posFrom = new Vector3(0, 1.5f, 0);
				postTo = new Vector3(4, 1, -11);
				targetFrom = new Vector3(0, 3, 3);
				targetTo = new Vector3(0, 1, 3);
				rollFrom = -10;
				rollTo = -10;
			}
			else
			{
				posFrom = new Vector3(8f, 0.5f, -9f);
				postTo = new Vector3(2.5f, 1, -9);
				targetFrom = new Vector3(0, 0.5f, 4f);
				targetTo = new Vector3(0, 1.5f, 4f);
				rollFrom = 15f;
				rollTo = 10f;
			}
		}
		if (stageAsset == 2 || stageAsset == 7)
		{
			if (questStepId % 2 == 1)
			{
				posFrom = new Vector3(0.5f, 9f, 15f);
				postTo = new Vector3(-0.5f, 4f, -10f);
				targetFrom = new Vector3(0, 0f, 25f);
				targetTo = new Vector3(0, 0f, 7f);
			}
			else
			{
				posFrom = new Vector3(2.5f, 0.5f, -9f);
				postTo = new Vector3(2f, 0.5f, -11);
				targetFrom = new Vector3(0, 5f, 2);
				targetTo = new Vector3(0, 1, 2);
				rollFrom = -10;
				rollTo = -10;
			}
		}
		if (stageAsset == 4 || stageAsset == 5)
		{
			if (questStepId % 2 == 1)
			{
				posFrom = new Vector3(-1f, 14f, -8f);
				postTo = new Vector3(-1f, 6f, -10f);
				targetFrom = new Vector3(0, 15f, 10);
				targetTo = new Vector3(0, 1, 2);
			}
			else
			{
				posFrom = new Vector3(-3, 0.5f, -9f);
				postTo = new Vector3(0, 6, -11);
				targetFrom = new Vector3(-5, 12f, 10);
				targetTo = new Vector3(0, 1f, 2);
			}
		}
		if (stageAsset == 6 || stageAsset == 8 || 9 <= stageAsset)
		{
			if (questStepId % 2 == 1)
			{
				posFrom = new Vector3(0.5f, 3f, 12f);
				postTo = new Vector3(0, 4, -10);
				targetFrom = new Vector3(-0.5f, 4f, 30f);
				targetTo = new Vector3(0, 0, 2);
				rollFrom = -15;
			}
			else
			{
				posFrom = new Vector3(6, 4, -3);
				postTo = new Vector3(3, 4, -11);
				targetFrom = new Vector3(-6, 3.5f, 5);
				targetTo = new Vector3(0, 1, 5);
			}
		}

		// 表裏をランダムに
		if (UnityEngine.Random.Range(1, 100) < 50)
		{
			// The integer Range(1, 100) returns 1 to 99, so 49 of the 99 values mirror the shot:
			// every x and both rolls flip sign, giving an exact mirror image.
			posFrom.x *= -1;
			postTo.x *= -1;
			targetFrom.x *= -1;
			targetTo.x *= -1;
			rollFrom *= -1;
			rollTo *= -1;
		}

		// ------ここまで調整------


		// しばらくカメラを移動させ続ける
		float time = 0;
		float timeEnd = 2.25f;
		while (time <= timeEnd)
		{
			time += BattleCamera.Util.deltaTime;
			// Halfway through, (0.5)^1.5 ≈ 0.35 of the move is done. The loop exits on the first
			// frame past 2.25 s, where the clamped Lerps sit on the end pose; end(2.5, 8) then
			// covers only 0.5^8 ≈ 0.4% of the return at its midpoint, so the final pose lingers.
			float lerpVal = Mathf.Pow(time / timeEnd, 1.50f);
			target = Vector3.Lerp(targetFrom, targetTo, lerpVal);
			position = Vector3.Lerp(posFrom, postTo, lerpVal);
			roll = Mathf.Lerp(rollFrom, rollTo, lerpVal);
			yield return null;
		}

		// ロールでないカメラに切り替える
		end(2.5f, 8f);
	}
}
