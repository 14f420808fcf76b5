// Playerのアニメーションをコントロールするクラス


using System.Collections;
using System;
using UnityEngine;

/// <summary>
/// Only StartProduction, Forward and Back move the model; Action, Attack, Damage and Move do
/// nothing and never invoke their callback.
/// </summary>
public class BattlePlayerActionCtr : BattleActionControl
{
	private Action m_callback;

	/// <summary>
	/// The hash must hold a float "animTime". The model tweens to its local origin over that time,
	/// and the callback is never used.
	/// </summary>
	public override void StartProduction(Hashtable hash, Action callback){
		float animTime = (float)hash["animTime"];
		iTween.MoveTo(this.modelCtr.gameObject,iTween.Hash(
			"position",Vector3.zero,"time", animTime,"islocal", true,"easeType", "easeInOutCubic","loopType", "none","delay", 0.0f));
	}

	public override void Action(Hashtable hash, Action callback) {
		//このキャラの行動
	}

	public override void Forward(Hashtable hash, Action callback) {
		StartCoroutine(this._Forward(hash, callback));
	}

	private IEnumerator _Forward(Hashtable hash, Action callback){
		bool isPlaying = true;
		BattleChara target= (BattleChara)hash["target"];
		float offset = (float)hash["offset"];
		float moveSpeed = 18;

		Vector3 vector = Vector3.zero;
		// Movement stops when the flat gap equals the target's forward size plus this character's
		// z size plus offset.
		float stopDistance = target.GetForwardSize() + thisChara.GetSizeZ() + offset;
		Transform targetTrans = target.model.transform;
		Vector3 lookPos = targetTrans.position;
		lookPos.y = modelCtr.position.y;
		do {
			modelCtr.baseTrans.LookAt(lookPos, Vector3.up);
			vector = targetTrans.position - modelCtr.position;
			vector.y = 0;
			Vector3 moveValue = vector.normalized * moveSpeed * thisChara.GetMyDeltaTime();
			// The step is capped at the remaining gap. For example, with a gap of 3.2, a stop
			// distance of 3 and a step of 18 × 0.016 = 0.288, the model moves 0.2 and lands
			// exactly at the stop distance. Starting inside the stop distance gives a negative
			// step, which moves the model back.
			float minDistance = Mathf.Min(vector.magnitude - stopDistance, moveValue.magnitude);
			moveValue = vector.normalized * minDistance;
			modelCtr.position += moveValue;
			// On arrival the loop exits without yielding, so the callback runs in the same frame.
			if(CheckPossibleAtkDistance(modelCtr.position, targetTrans.position, stopDistance)){
				isPlaying = false;
			}else{ 
				yield return null;
			}
		} while(isPlaying);
		
		if(null != callback) callback();
	}
	
	public bool CheckPossibleAtkDistance(Vector3 myPos,Vector3 targetPos,float possibleDistance) {
		myPos.y = 0;
		targetPos.y = 0;
		float distance = Vector3.Distance(myPos,targetPos);	
		// VALUE_AN_ERROR adds a tolerance, so positions just outside the stop distance still count
		// as in range.
		if (distance <= (possibleDistance+Configuration.VALUE_AN_ERROR)) {
			return true;
		}   
		return false;
	}


	public override void Back(Hashtable hash, Action callback) {
		float animTime = 0.53333336f;

		Vector3 initPos = (Vector3)hash["initPos"];
		// BackEnd is invoked by name when the iTween completes and clears the callback so it runs
		// once; a second Back call before completion replaces the stored callback.
		m_callback = callback;
		iTween.MoveTo(this.modelCtr.gameObject, iTween.Hash(
			"position",initPos, "time", animTime ,"easeType", "easeInOutCubic","loopType", "none","delay", 0.0f,
			"oncomplete", "BackEnd", "oncompletetarget", this.gameObject));
	}
	
	private void BackEnd()
	{
		if (null != m_callback) {
			m_callback ();
			m_callback = null;
		}

	}

	public override void Attack(Hashtable hash, Action callback) {
		//何もしない
	}

	public override void Damage(Hashtable hash, Action callback) {
		//何もしない
	}
	
	public override void Move(Hashtable hash, Action callback) {
		//何もしない
	}
}
