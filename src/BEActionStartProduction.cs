/*
 * Base enemy entrance. StartProduction picks a velocity, an acceleration and a duration.
 * _StartProduction backs the model off by the distance that motion covers and hides it at zero
 * scale with its collider off while a spawn effect plays for 0.5 s. It then replays the motion so
 * the model returns to its local start, faces the player and calls back. Subclasses override the
 * parameters or the whole coroutine. SetupInit must run first, because every path reads m_Owner.
 */
using UnityEngine;
using System.Collections;

public class BEActionStartProduction : BEActionBase
{
	protected int m_DemoPriority = 1;
	
	public void SetupInit ( BEActionCtrl owner, int priority )
	{
		m_Owner = owner;
		m_DemoPriority = priority;
	}

	public virtual void StartProduction ( Hashtable hash, System.Action callback )
	{
		Vector3 speed = new Vector3( 0, 0, -3 );
		Vector3 accel = new Vector3( 0, 0, 0 );
		float endTime = 1.5f;
		
		StartCoroutine( _StartProduction( speed, accel, endTime, "Forward", callback ) );
	}
	
	protected virtual IEnumerator _StartProduction ( Vector3 speed, Vector3 accel, float endTime, string motionName, System.Action callback )
	{
		Transform trans = m_Owner.modelCtr.transform;
		Vector3 basePos = trans.localPosition;
		// Backing off by the kinematic distance v·t + ½·a·t² means the motion ends where it
		// started. The default (0,0,-3) over 1.5 s starts the model 4.5 units further along +z.
		// Frame-step integration will not land exactly, so basePos is restored afterwards.
		trans.localPosition -= speed * endTime + 0.5f * accel * endTime * endTime;
		
		gameObject.collider.enabled = false;
		Vector3 baseScale = trans.localScale;
		trans.localScale = Vector3.zero;
		SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateEncountEff( trans.position + new Vector3( 0, 1, -1 ), Quaternion.AngleAxis( 90, Vector3.left ) );
		yield return new WaitForSeconds( 0.5f );
		
		trans.localScale = baseScale;
		gameObject.collider.enabled = true;
		m_Owner.m_enemy.motionCtr.PlayMotion( null, motionName );
		
		float time = 0;
		while ( ( time += Time.deltaTime ) < endTime )
		{
			speed += accel * Time.deltaTime;
			trans.localPosition += speed * Time.deltaTime;
			
			yield return null;
		}
		
		m_Owner.m_enemy.motionCtr.PlayMotion( null, "Idle" );
		trans.localPosition = basePos;
		m_Owner.m_enemy.LookAtTarget( SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.transform.position );
		
		// This pads the entrance so at least 2 s pass between the reveal and the callback.
		if ( endTime < 2f )
			yield return new WaitForSeconds( 2f - endTime );

		callback();
	}
	
	public virtual int DemoPriority
	{
		get{ return m_DemoPriority; }
	}
	
	public virtual IEnumerator DemoCoroutine ()
	{
		SingletonMonoBehaviour<BattleCamera>.Instance.cutin( new DemoCamera(), true );
		yield return new WaitForSeconds(2f);
	}
	
	private class DemoCamera : BattleCamera.CutInCameraBase
	{
		public override IEnumerator coroutine ()
		{
			// The integer Random.Range draws from 1..99, so the camera sits at x = -1 slightly
			// less than half the time.
			float x = ( Random.Range( 1, 100 ) < 50 ) ? -1 : 1;
			
			target = new Vector3( 0, 0.5f, 3 );
			position = new Vector3( x, 2.5f, -3 );
			
			yield return null;
			
			end( 2.5f, 5 );
		}
	}
}
