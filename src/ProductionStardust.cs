/*
 * Makes an object drift gently around its starting position in a slow Lissajous-like path. It also
 * sways in rotation, turning around z at a rate of 5·cos(seed) degrees per second while the seed
 * grows slowly.
 */
using UnityEngine;

public class ProductionStardust : MonoBehaviour
{
	/// <summary>
	/// Phase for the rotation sway. It grows by 0.1 per second.
	/// </summary>
	float rollSpeedSeed = 0;

	//ベースが揺れるベース
	float basePosRoll = 0;
	//ベースの座標
	Vector3 basePos;

	void Start ()
	{
		//スタート座標
		basePos = this.gameObject.transform.position;
	}
	
	void Update ()
	{
		//揺れる速度がけっこう適当だよ
		this.rollSpeedSeed += Time.deltaTime * 0.1f;
		//自分自身の回転に関する処理
		this.gameObject.transform.Rotate(0, 0, Time.deltaTime * Mathf.Cos(this.rollSpeedSeed) * 5.0f);
		
		//基準位置をずらす
		this.basePosRoll += Time.deltaTime * 0.4f;
		//基準座標から移動
		this.gameObject.transform.position = new Vector3(0.1f * Mathf.Cos(this.basePosRoll), 0.15f * Mathf.Cos(this.basePosRoll * 0.75f), 0) + this.basePos;
	}
}
