/*
 * Forward approach at 7 units per second, with a slight rise and a deceleration over 1 s, through
 * the base coroutine.
 */
using UnityEngine;
using System.Collections;

public class BEActionStartProduction_Type_0500001 : BEActionStartProduction
{
	public override void StartProduction ( Hashtable hash, System.Action callback )
	{
		Vector3 speed = new Vector3( 0, 0.5f, -7 );
		Vector3 accel = new Vector3( 0, -1, 1 );
		float endTime = 1f;
		
		StartCoroutine( _StartProduction( speed, accel, endTime, "Forward", callback ) );
	}
}
