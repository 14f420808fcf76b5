/*
 * Component carrying one public BattleActionControl.EffectAddPos value and no behaviour.
 */
using UnityEngine;

public class BattleCharaParam : MonoBehaviour
{
	public BattleActionControl.EffectAddPos effPosData;

	public BattleCharaParam()
	{
	}
}
