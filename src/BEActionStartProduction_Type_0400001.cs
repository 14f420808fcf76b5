/*
 * The enemy drifts toward x = 0 from whichever side it stands on and decelerates along -z using
 * the base coroutine.
 */
using UnityEngine;
using System.Collections;

public class BEActionStartProduction_Type_0400001 : BEActionStartProduction
{
	public override void StartProduction ( Hashtable hash, System.Action callback )
	{
		float x = 1f;
		if ( m_Owner.modelCtr.transform.position.x == 0 )
			x = 0;
		else if ( m_Owner.modelCtr.transform.position.x > 0 )
			x *= -1;
		
		float endTime = 1.5f;
		Vector3 speed = new Vector3( x, 0, -12.5f );
		// accel = -speed/(2·endTime) halves the speed by the end. The start offset is 1.125·speed,
		// which is about 14.06 units on z.
		Vector3 accel = speed / endTime * -0.5f;
		
		StartCoroutine( _StartProduction( speed, accel, endTime, "Forward", callback ) );
	}
}
