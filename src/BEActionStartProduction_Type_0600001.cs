/*
 * Lunge entrance that overrides the whole coroutine. The enemy rushes in along -z while rising
 * slightly, then keeps only its vertical speed and falls at -8 until it reaches ground level. The
 * landing shakes the camera, switches to "Idle", snaps the model back to its local start and faces
 * the player. It then waits 1 s before the callback. The motionName argument is ignored: "Forward"
 * is always played.
 */
using UnityEngine;
using System.Collections;

public class BEActionStartProduction_Type_0600001 : BEActionStartProduction
{
	public override void StartProduction ( Hashtable hash, System.Action callback )
	{
		Vector3 speed = new Vector3( 0, 0, -30 );
		Vector3 accel = new Vector3( 0, 4, 60 );
		float endTime = 0.5f;
		
		StartCoroutine( _StartProduction( speed, accel, endTime, "", callback ) );
	}
	
	protected override IEnumerator _StartProduction ( Vector3 speed, Vector3 accel, float endTime, string motionName, System.Action callback )
	{
		Transform trans = m_Owner.modelCtr.transform;
		Vector3 basePos = trans.localPosition;
		
		// The start uses the same kinematic offset as the base class: (0,0,-15)+½·(0,4,60)·0.25 =
		// (0,0.5,-7.5), so the model starts 7.5 units further along +z. Forcing y to 0 makes it
		// begin on the ground rather than 0.5 below.
		Vector3 p = trans.localPosition - ( speed * endTime + 0.5f * accel * endTime * endTime );
		p.y = 0;
		trans.localPosition = p;
		
		gameObject.collider.enabled = false;
		Vector3 baseScale = trans.localScale;
		trans.localScale = Vector3.zero;
		SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateEncountEff( trans.position + new Vector3( 0, 1, -1 ), Quaternion.AngleAxis( 90, Vector3.left ) );
		yield return new WaitForSeconds( 0.5f );
		
		trans.localScale = baseScale;
		gameObject.collider.enabled = true;
		m_Owner.m_enemy.motionCtr.PlayMotion( null, "Forward" );
		
		float time = 0;
		while ( ( time += Time.deltaTime ) < endTime )
		{
			speed += accel * Time.deltaTime;
			trans.localPosition += speed * Time.deltaTime;
			
			yield return null;
		}

		// By the end, the z speed has gone from -30 to 0. Only the upward speed of about 2 is
		// kept, so the model coasts up briefly before the -8 pull brings it down.
		speed = new Vector3( 0, speed.y, 0 );
		accel = new Vector3( 0, -8f, 0 );
		// The fall ends on the first frame at or below zero height, and the landing shake runs
		// after that frame.
		while ( trans.localPosition.y > 0 )
		{
			speed += accel * Time.deltaTime;
			trans.localPosition += speed * Time.deltaTime;
			
			yield return null;
		}
		SingletonMonoBehaviour<BattleCamera>.Instance.shake( new UtilShake( 5, 50, 0.03f, 0.1f ), 0.4f );
		
		m_Owner.m_enemy.motionCtr.PlayMotion( null, "Idle" );
		trans.localPosition = basePos;
		m_Owner.m_enemy.LookAtTarget( SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.transform.position );
		
		yield return new WaitForSeconds(1f);
		
		callback();
	}
}
