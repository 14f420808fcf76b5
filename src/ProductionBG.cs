/*
 * Spins the background about Z, its speed swinging slowly between clockwise and counterclockwise.
 */
using UnityEngine;

/// <summary>
/// 演出時の背景の回転
/// </summary>
public class ProductionBG : MonoBehaviour
{
	float rollSpeedSeed;

	void Update()
	{
		rollSpeedSeed += Time.deltaTime * 0.1f;
		gameObject.transform.Rotate(0f, 0f, Time.deltaTime * Mathf.Cos(rollSpeedSeed) * 5f);
	}
}
