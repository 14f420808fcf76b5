/*
 * Moves one card object around an orbit for six seconds through the move coroutine, which the
 * caller must start. The radius shrinks from 700 to baseRadius between 1 and 2.5 seconds. It then
 * snaps toward 30 within a 0.1-second window shifted by a random seed. Each position is turned by
 * a virtual rotation that eases to zero by 3 seconds, and z sets the scale and texture depth. At
 * the hit time it calls parent.baseCardMoveOnHit with the current angle and hides the object.
 */
using UnityEngine;
using System.Collections;

public class productionMaterial
{
	//親
	private ProductionFirst parent;

	//アタッチされたオブジェクト
	private GameObject obj;

	//移動に関する処理
	private float radian;
	/// <summary>
	/// Orbit radius the card settles to before the final snap inward.
	/// </summary>
	private float baseRadius;

	//表示デプスの調整を行うために、当たり判定の取れたもののみを検証したいので、オブジェクト内から探す必要があった
	private UITexture tex;


	public productionMaterial(GameObject obj, float radian, float baseRadius, ProductionFirst parent)
	{
		this.obj = obj;
		this.radian = radian;
		this.baseRadius = baseRadius;
		this.parent = parent;

		//取れるやつを探す
		foreach(Transform child in obj.transform)
		{
			// If several children match, the last one wins. The depth update in move needs tex to
			// be set.
			if(child.gameObject.name.Contains("card_tex_"))
			{
				tex = child.gameObject.GetComponent<UITexture>();
			}
		}
	}

	//縮尺感を求める
	static Vector3 zoom(float z)
	{
		// Clamped so the scale is never below 1. Example: z = -150 gives 1.0 and z = 300 gives
		// 1.75.
		float value = Mathf.Max(z / 600.0f + 1.25f, 1.0f);
		return new Vector3(value, value, 1);
	}

	/// <summary>
	/// Angular speed in radians per second. It ramps quadratically from 1.9 to 5 over 1.5 seconds,
	/// falls back to 0.3 by 3 seconds, then stays at 0.3.
	/// </summary>
	static float procRadian(float second)
	{
		float ret = 0;
		if(second < 1.5f)
		{
			ret = Mathf.Lerp(1.9f, 5.0f, Mathf.Pow(second / 1.5f, 2.0f));
		}
		else if(second < 3.0f)
		{
			ret = Mathf.Lerp(5.0f, 0.3f, Mathf.Pow((second - 1.5f) / 1.5f, 0.55f));
		}
		else
		{
			ret = 0.3f;
		}
		return ret;
	}

	//そもそも顔のように見せるために考え付いた小細工を書き込んでいるので、このやり方しか今のところ思いつかない
	public IEnumerator move()
	{
		//ｚ開始位置
		float radiusStart = 700.0f;
		//仮想の位置から、各軸で回転して打ち込む 回転の位置を元に仮想位置から見てオブジェクトが移動
		Vector3 globalRotateStart = new Vector3(185, 115, -115);

		//半径
		float radius = radiusStart;
		//適当値
		float seed = Random.Range(0.0f, 0.6f);


		//時間
		float time = 0;
		//六秒間がスパン
		float endTime = 6;
		//ヒットしたかしてないか
		bool isHit = false;

		while((time += Time.deltaTime) < endTime)
		{
			//拡散値
			if(time > 1.0f && time < 2.5f)
			{
				// Linear shrink from 700 to baseRadius over 1.5 seconds, because the exponent is
				// 1.
				radius = Mathf.Lerp(radiusStart, baseRadius, Mathf.Pow((time - 1.0f) / 1.5f, 1.0f));
			}

			//当たり判定
			if(time >= (3.0f + seed) && time <= (3.1f + seed))
			{
				float value = (time - 3.0f - seed) / 0.1f;
				// Each card's seed of 0 to 0.6 seconds staggers its hit time.
				radius = myLerp(baseRadius, 30.0f, value);
			}

			//移動速度
			this.radian += procRadian(time) * Time.deltaTime;
			//半径(x: cos ,y : sin)を元に計算
			Vector3 pos = new Vector3(Mathf.Cos(this.radian) * radius, Mathf.Sin(this.radian) * radius * 1.2f, 0.0f);

			//親要素からの移動から求める
			//仮想の回転を元に、中心に向かって移動していく
			Vector3 globalRotate = Vector3.Lerp(globalRotateStart, Vector3.zero, Mathf.Pow(time / 3.0f, 0.75f));

			//自分の座標を配置しつつ、他の座標を回転する
			pos = Quaternion.Euler(globalRotate) * pos;

			//移動
			this.obj.transform.localPosition = pos;
			this.obj.transform.localScale = zoom(pos.z);
			// Farther z draws above nearer z, with a minimum depth of 1. Example: z = 500 gives
			// depth 10.
			this.tex.depth = Mathf.Max(1, (int)(pos.z / 50));

			// Fires once, at the end of the snap window.
			if(time >= 3.1f + seed && isHit == false)
			{
				//ヒットさせる
				isHit = true;
				//赤い強調される演出
				this.parent.baseCardMoveOnHit(radian);
				//見えなくする
				this.obj.SetActive(false);
			}
			yield return null;
		}
	}

	//バックアップ
	static float myLerp(float start, float end, float value)
	{
		float k = 1.25f;
		// Ease-in curve with overshoot: 0 maps to 0 and 1 maps to 1, but 0.5 maps to -0.03125, so
		// the radius first moves slightly past the start before diving toward the end.
		value = value * value * ((k + 1) * value - k);
		return start + (end - start) * value;
	}

}
