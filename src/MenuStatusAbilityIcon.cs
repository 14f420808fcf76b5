/*
 * Moves the object in a looping path around its starting local position, with a random speed and
 * phase per instance so that several icons drift out of step.
 */
using UnityEngine;

/// <summary>
/// アビリティ画面での動作
/// </summary>
public class MenuStatusAbilityIcon : MonoBehaviour {

	float cycle;		//周期値ごとに動かす
	float radian;		//ラジアン取得
	Vector3 basePos;		//ベース
	
	void Start()
	{
		//4行目が周期
		cycle = Random.Range(0.375f, 0.75f);
		radian = Random.Range(0, Mathf.PI*2);
		basePos = this.gameObject.transform.localPosition;
	}

	void Update()
	{
		//キャラクターをプラスマイナスで動かす
		radian += Time.deltaTime * cycle;
		Vector3 pos = basePos;
		pos.x += Mathf.Sin(radian * 0.375f) * 11.0f;
		pos.y += Mathf.Cos(radian) * 12.0f;
		this.gameObject.transform.localPosition = pos;
	}
}
