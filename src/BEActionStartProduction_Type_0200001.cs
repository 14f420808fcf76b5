/*
 * Hop entrance with "Attack". v·t + ½·a·t² = (0,-2.5,-5), so the enemy starts 2.5 units higher and
 * 5 further back.
 */
using UnityEngine;
using System.Collections;

public class BEActionStartProduction_Type_0200001 : BEActionStartProduction
{
	public override void StartProduction ( Hashtable hash, System.Action callback )
	{
		Vector3 speed = new Vector3( 0, 10, -5 );
		Vector3 accel = new Vector3( 0, -25, 0 );
		float endTime = 1f;
		
		StartCoroutine( _StartProduction( speed, accel, endTime, "Attack", callback ) );
	}
}
