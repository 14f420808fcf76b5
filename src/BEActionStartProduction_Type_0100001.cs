/*
 * The enemy is launched straight up out of the spawn effect at 18 units per second against a
 * gravity of 35. It spins only until its first landing, and each ground contact keeps 55% of the
 * vertical speed. The loop ends on the third contact, after which scale and position are restored
 * and the callback runs.
 */
using UnityEngine;
using System.Collections;

public class BEActionStartProduction_Type_0100001 : BEActionStartProduction
{
	public override void StartProduction ( Hashtable hash, System.Action callback )
	{
		StartCoroutine( _StartProduction( callback ) );
	}
	
	private IEnumerator _StartProduction ( System.Action callback )
	{
		Transform trans = m_Owner.modelCtr.transform;
		Vector3 basePos = trans.localPosition;
		
		gameObject.collider.enabled = true;
		Vector3 baseScale = trans.localScale;
		trans.localScale = Vector3.zero;
		SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateEncountEff( trans.position, Quaternion.identity );
		yield return new WaitForSeconds( 0.5f );
		
		m_Owner.m_enemy.motionCtr.PlayMotion( null, "Idle" );
		
		Vector3 speed = Vector3.up * 18f;
		Vector3 gravity = Vector3.down * 35f;
		int bound = 0;
		
		trans.localScale = baseScale;
		// The integer Random.Range gives a random starting yaw of 0..359 degrees.
		trans.Rotate( Vector3.up, Random.Range( 0, 360 ) );
		
		while ( true )
		{
			speed += gravity * Time.deltaTime;
			trans.localPosition += speed * Time.deltaTime;
			
			if ( bound == 0 )
				trans.Rotate( Vector3.up, Time.deltaTime * 1500f );
			
			// Requiring downward speed stops a bounce from re-triggering on the next frame while
			// the model is still below zero. The first landing at about 18 units per second
			// rebounds at about 9.9.
			if ( trans.localPosition.y < 0 && speed.y < 0 )
			{
				speed.y *= -0.55f;
				m_Owner.m_enemy.LookAtTarget( SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.transform.position );
				if ( (++bound) >= 3 )
				{
					break;
				}
			}
			
			yield return null;
		}
		
		gameObject.collider.enabled = true;
		trans.localScale = baseScale;
		trans.localPosition = basePos;

		callback();
	}
}
