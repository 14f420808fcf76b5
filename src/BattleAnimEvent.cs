/*
 * Relays animation events to one stored callback: HIt, HItAndEffect and Effect each invoke it,
 * ignore effectName, and do nothing when no callback is set.
 */
using UnityEngine;

public class BattleAnimEvent : MonoBehaviour
{
	private System.Action hitCallback; //攻撃モーション中のダメージ

	public void SetHitCallback(System.Action callback)
	{
		this.hitCallback = callback;
	}

	public void HIt()
	{
		if (null != hitCallback) hitCallback();
	}
	
	public void HItAndEffect(string effectName)
	{
		if (null != hitCallback) hitCallback();
	}
	
	public void Effect(string effectName)
	{
		if (null != hitCallback) hitCallback();
	}
}
