/*
 * Plays a death sequence. Dead starts DeadCalculate, which loads and attaches a "dead" effect,
 * waits 1.5 seconds of battle time and then runs the callback. SetEffect keeps the key of the
 * loaded effect, so the resource can be unloaded when a new effect is set or when the component is
 * destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BEActionDead : BEActionBase {

	protected Rigidbody m_Rigid;

	public BEActionDead() : base() {
	}

	/// <summary>
	/// A value of 0 means no effect resource is held.
	/// </summary>
	private ulong m_EffKey = 0ul;

	private void OnDestroy() {
		if (m_EffKey != 0ul) {
			ResourcesLoad.Unload(m_EffKey);
			m_EffKey = 0ul;
		}
	}

	//--------------------------------------------------
	public void SetupInit(BEActionCtrl owner, Rigidbody rigid) {
		m_Owner = owner;
		m_Rigid = rigid;
	}

	//--------------------------------------------------
	public virtual void Dead(Hashtable hash, Action callback) {
		m_Coroutines = DeadCalculate(
			() => {
				if (callback != null) {
					callback();
				}
		});

		StartCoroutine(m_Coroutines);
	}

	protected virtual IEnumerator DeadCalculate(Action callback) {
		SetEffect("dead", m_Owner.m_enemy.modelRootCtr);

		float time = 0f;

		// Yields before adding time, so at least one frame always passes before the callback.
		while (time < 1.5f) {
			yield return null;
			time += (float)SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime();
		}

		if (callback != null) {
			callback();
		}
	}

	/// <summary>
	/// Unloads any earlier effect first, then starts an asynchronous load of "efe_" + model name +
	/// attr formatted as "00" + "_" + motion. For example, a numeric attr of 3 with motion "dead"
	/// ends in "03_dead".
	/// </summary>
	protected void SetEffect(string motionName, BattleModelControl mc) {
		string modelName = m_Owner.GetModelName();

		if (m_EffKey != 0ul) {
			ResourcesLoad.Unload(m_EffKey);
			m_EffKey = 0ul;
		}

		//エフェクトのロード
		StartCoroutine(ResourcesLoad.LoadEnemyEffect("efe_" + modelName + m_Owner.m_enemy.attr.ToString("00") + "_" + motionName,
			(key, obj) => {
				// The key is stored even when no object comes back, so it is still unloaded later.
				m_EffKey = key;
				if (obj != null) {
					var effObj = (GameObject)Instantiate(obj);
					Transform effTf = effObj.transform;
					// Places the effect at the model control's transform, then reparents it under
					// rootTrans.
					Util.Attach(mc.transform, effTf);
					effTf.parent = mc.rootTrans;
				}
			}));
	}
}
