/*
 * Walk-in with "Forward" at 7.5 units per second for 1.25 s. The enemy starts 9.375 units back and
 * is padded by 0.75 s.
 */
using UnityEngine;
using System.Collections;

public class BEActionStartProduction_Type_0900001 : BEActionStartProduction
{
	public override void StartProduction ( Hashtable hash, System.Action callback )
	{
		Vector3 speed = new Vector3( 0, 0, -7.5f );
		Vector3 accel = new Vector3( 0, 0, 0 );
		float endTime = 1.25f;
		
		StartCoroutine( _StartProduction( speed, accel, endTime, "Forward", callback ) );
	}
}
