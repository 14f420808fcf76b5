/***************************************/
/*     振りかぶり                      */
/***************************************/

//	  基準となる体位(正面)での振りかぶりアクション　攻撃自体の動作には干渉しない

using System.Collections;
using UnityEngine;

public class BEActionSwing : BEActionBase {
	
	protected Rigidbody m_Rigid;
	[SerializeField]protected float m_MaxFrame;

	/// <summary>
	/// Call this before Swing. Swing uses the rigidbody and the frame count set here.
	/// </summary>
	public void SetupInit(BEActionCtrl owner,Rigidbody rigid,float maxframe){
		m_Owner = owner;
		m_Rigid = rigid;
		m_MaxFrame = maxframe;
	}
	
	//!!!↑呼んで下のコールバックを渡ししてから下のstartしてくだされ
	public virtual void Swing(System.Action callback) {
		m_Coroutines = SwingCalculate(callback);
		StartCoroutine(m_Coroutines);
	}
		
	protected virtual IEnumerator SwingCalculate(System.Action callback){
		
		float nowFrame = 0;
		float nextHit = 0;
		
		// Converts the wind-up length from animation frames to seconds; for example, 30 frames at
		// a rate of 30 gives 1 second.
		nextHit = m_MaxFrame / Configuration.ANIMATION_FRAMERATE;
		
		while(nowFrame < nextHit) {
			nowFrame += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
			yield return null;
		}
		if(callback != null)	callback();
		
		// The mass becomes 70 only after the callback has run, so stopping the coroutine earlier
		// leaves the mass unchanged.
		m_Rigid.mass = 70;
	}
}
