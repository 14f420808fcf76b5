/*
 * Walk-in with "Forward" at 6 units per second for 1.6 s. The enemy starts 9.6 units back and is
 * padded by 0.4 s.
 */
using UnityEngine;
using System.Collections;

public class BEActionStartProduction_Type_0300001 : BEActionStartProduction
{
	public override void StartProduction ( Hashtable hash, System.Action callback )
	{
		Vector3 speed = new Vector3( 0, 0, -6 );
		Vector3 accel = new Vector3( 0, 0, 0 );
		float endTime = 1.6f;
		
		StartCoroutine( _StartProduction( speed, accel, endTime, "Forward", callback ) );
	}
}
