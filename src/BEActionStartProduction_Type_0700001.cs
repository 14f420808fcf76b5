/*
 * Slow sink into place while playing "Attack". The enemy starts 1.2 units higher and 0.375 units
 * back, and moves for 1.5 s.
 */
using UnityEngine;
using System.Collections;

public class BEActionStartProduction_Type_0700001 : BEActionStartProduction
{
	public override void StartProduction ( Hashtable hash, System.Action callback )
	{
		Vector3 speed = new Vector3( 0, -0.8f, -0.25f );
		Vector3 accel = new Vector3( 0f, 0f, 0f );
		float endTime = 1.5f;
		
		StartCoroutine( _StartProduction( speed, accel, endTime, "Attack", callback ) );
	}
}
