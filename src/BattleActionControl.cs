/*
 * Base Unity component for how a battle character acts: Initialize stores the model controller and
 * character and clears the tracked coroutine, while the virtual action methods are left empty for
 * derived classes to fill in. WaitTime counts a duration down on battle time, and StopAction halts
 * the tracked coroutine and any WaitTime run by name. GetNodeName maps a status effect to the node
 * name chosen in the serialized effPosData.
 */
using UnityEngine;
using System.Collections;

public class BattleActionControl : MonoBehaviour
{
	public BattleModelControl modelCtr;
	private System.Action endcallback;
	/// <summary>
	/// Coroutine that StopAction stops; the base class only ever sets it to null, in Initialize.
	/// </summary>
	protected IEnumerator coroutines = null;
	
	/// <summary>
	/// GetNodeName returns these member names through ToString, so renaming a member changes the
	/// node name it produces.
	/// </summary>
	public enum eNodeName{
		Root,
		Head,
		Upper,
		headA,
	}
	
	/// <summary>
	/// Serializable, so each status effect's node can be chosen per component in the inspector.
	/// </summary>
	[System.Serializable]
	public class EffectAddPos
	{
		public eNodeName m_NodeBurn;		//火傷
		public eNodeName m_NodeFrozen;		//氷結
		public eNodeName m_NodeParalysis;	//麻痺
		public eNodeName m_NodeDarkness;	//暗黒
		public eNodeName m_NodeSleep;		//睡眠
		public eNodeName m_NodePoison;		//毒
		public eNodeName m_NodeAtkDown;		//攻撃力ダウン
		public eNodeName m_NodeDefDown;		//防御力ダウン
		public eNodeName m_NodeSpdDown;		//行動速度ダウン
		public eNodeName m_NodeAtkUp;		//攻撃力アップ
		public eNodeName m_NodeDefUp;		//防御力アップ
		public eNodeName m_NodeSpdUp;		//行動速度アップ
		public eNodeName m_NodeAutoHeal;	//自動回復
		public eNodeName m_NodeProvoc;		//挑発
	}
	public EffectAddPos effPosData;
	
	public virtual void Initialize(BattleModelControl mdlCtr, BattleChara chara)
	{
		modelCtr = mdlCtr;
		thisChara = chara;
		
		coroutines = null;
	}
	
	/// <summary>
	/// These base versions do nothing and never invoke the callback, so a caller that waits on it
	/// depends on an override.
	/// </summary>
	public virtual void StartProduction(Hashtable hash, System.Action callback){}
	
	public virtual void Action(Hashtable hash, System.Action callback){}
	public virtual void Forward(Hashtable hash, System.Action callback){}
	public virtual void Back(Hashtable hash, System.Action callback){}
	
	public virtual void Attack(Hashtable hash, System.Action callback){}
	public virtual void Damage(Hashtable hash, System.Action callback){}
	
	public virtual void Move(Hashtable hash, System.Action callback){}
	
	public virtual void Skill(Hashtable hash, System.Action callback){}
	
	public virtual void Dead(Hashtable hash, System.Action callback){}
	
	public virtual void Swing(System.Action callback){}
	public virtual void SwingForward(Vector3 targetPos, System.Action callback){}
	
	protected BattleChara thisChara;
	
	/// <summary>
	/// Counts down on the battle time manager's delta; e.g. 0.05 with 0.02 per frame leaves 0.03,
	/// then 0.01, then -0.01, ending on the third pass without yielding again.
	/// </summary>
	protected IEnumerator WaitTime(float animTime)
	{
		do{
			animTime -= SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
			
			if(animTime > 0.0f)
				yield return null;
		}while(animTime > 0.0f);
	}
	
	public virtual void StopAction()
	{
		if(coroutines != null)StopCoroutine(coroutines);
		// The string overload only stops a WaitTime started with its string name, not one started
		// from an IEnumerator.
		StopCoroutine("WaitTime");
	}
	
	public string GetNodeName(BattleChangeInState.eChangeInState state)
	{
		string paraName = string.Empty;
		switch(state){
		case BattleChangeInState.eChangeInState.Burn:		//火傷
			paraName = effPosData.m_NodeBurn.ToString();
			break;
		case BattleChangeInState.eChangeInState.Frozen:		//氷結
			paraName = effPosData.m_NodeFrozen.ToString();
			break;
		case BattleChangeInState.eChangeInState.Paralysis:	//麻痺
			paraName = effPosData.m_NodeParalysis.ToString();
			break;
		case BattleChangeInState.eChangeInState.Darkness:	//暗黒
			paraName = effPosData.m_NodeDarkness.ToString();
			break;
		case BattleChangeInState.eChangeInState.Sleep:		//睡眠
			paraName = effPosData.m_NodeSleep.ToString();
			break;
		case BattleChangeInState.eChangeInState.Poison:		//毒
			paraName = effPosData.m_NodePoison.ToString();
			break;
		// The additive and multiplicative variants of each stat change share one node.
		case BattleChangeInState.eChangeInState.AtkDownAdd:
		case BattleChangeInState.eChangeInState.AtkDownMultiplication:				//攻撃力ダウン
			paraName = effPosData.m_NodeAtkDown.ToString();
			break;
		case BattleChangeInState.eChangeInState.DefDownAdd:
		case BattleChangeInState.eChangeInState.DefDownMultiplication:				//防御力ダウン
			paraName = effPosData.m_NodeDefDown.ToString();
			break;
		case BattleChangeInState.eChangeInState.SpdDownAdd:
		case BattleChangeInState.eChangeInState.SpdDownMultiplication:				//行動速度ダウン
			paraName = effPosData.m_NodeSpdDown.ToString();
			break;
		case BattleChangeInState.eChangeInState.AtkUPAdd:
		case BattleChangeInState.eChangeInState.AtkUPMultiplication:				//攻撃力アップ
			paraName = effPosData.m_NodeAtkUp.ToString();
			break;
		case BattleChangeInState.eChangeInState.DefUPAdd:
		case BattleChangeInState.eChangeInState.DefUPMultiplication:				//防御力アップ
			paraName = effPosData.m_NodeDefUp.ToString();
			break;
		case BattleChangeInState.eChangeInState.SpdUPAdd:
		case BattleChangeInState.eChangeInState.SpdUPMultiplication:				//行動速度アップ
			paraName = effPosData.m_NodeSpdUp.ToString();
			break;
		case BattleChangeInState.eChangeInState.AutoHealFix:
		case BattleChangeInState.eChangeInState.AutoHealParsent:				//自動回復
			paraName = effPosData.m_NodeAutoHeal.ToString();
			break;
		case BattleChangeInState.eChangeInState.Provocation:	//挑発
			paraName = effPosData.m_NodeProvoc.ToString();
			break;
		// Any state without a case, including states with no field in EffectAddPos, falls back to
		// the Root member's name.
		default:
			paraName = "Root";
			break;
		}
		return paraName;
	}
}
