/*
 * The enemy arcs up and then down into place with "Skill0". Over 1.5 s it starts 1.5 units higher
 * and 3.75 units back.
 */
using UnityEngine;
using System.Collections;

public class BEActionStartProduction_Type_0800001 : BEActionStartProduction
{
	public override void StartProduction ( Hashtable hash, System.Action callback )
	{
		Vector3 speed = new Vector3( 0, 2, -2.5f );
		Vector3 accel = new Vector3( 0, -4, 0 );
		float endTime = 1.5f;
		
		StartCoroutine( _StartProduction( speed, accel, endTime, "Skill0", callback ) );
	}
}
