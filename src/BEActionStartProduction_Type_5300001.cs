/*
 * Demo in which the skill clip runs at 1.5 speed while the camera rises and backs away over 4 s
 * with an ease-in-out. A shake begins at 3 s and idle is queued after it. After another 1.5 s, the
 * clip speed is put back to 1.
 */
using UnityEngine;
using System.Collections;

public class BEActionStartProduction_Type_5300001 : BEActionStartProduction
{
	public override IEnumerator DemoCoroutine ()
	{
		SingletonMonoBehaviour<BattleCamera>.Instance.cutin( new DemoCamera( m_Owner.modelCtr ), true );
		
		m_Owner.modelCtr.PlayAnimation( "en_5300001_skill_00", 1f, WrapMode.Default );
		m_Owner.modelCtr.ChangeAnimSpeed ( "en_5300001_skill_00", 1.5f );
		yield return new WaitForSeconds( 3f );
		SingletonMonoBehaviour<BattleCamera>.Instance.shake( new UtilShake( 0, 300, 0, 0.1f ), 1.4f );
		
		m_Owner.modelCtr.PlayQueuedAnimation( "en_5300001_idle_00", 1f, false );
		yield return new WaitForSeconds(1.5f);
		
		m_Owner.modelCtr.ChangeAnimSpeed ( "en_5300001_skill_00", 1f );
	}
	
	private class DemoCamera : BattleCamera.CutInCameraBase
	{
		private BattleModelControl modelCtr;
		
		public DemoCamera ( BattleModelControl modelCtr )
		{
			this.modelCtr = modelCtr;
		}
		
		public override IEnumerator coroutine ()
		{
			float time = 0, endTime = 4f;
			while ( ( time += Time.deltaTime ) < endTime )
			{
				// val rises from 0 to 1. The target climbs from 0.5 to 2.5 units above the model,
				// and the camera backs off from 9 to 14 units in front of it.
				float val = cubic( time / endTime );
				target = modelCtr.position + new Vector3( 0, 0.5f + val * 2f, 0 );
				position = modelCtr.position + new Vector3( -0.75f, 0.6f, -9 - val * 5f );
				
				yield return null;
			}
			
			end( 1f, 10f );
		}
		
		private static float cubic ( float value )
		{
			// Cubic ease-in-out: the input is doubled and the two halves are mirrored. 0.25 →
			// 0.0625, 0.5 → 0.5 and 0.75 → 0.9375.
			if ( ( value *= 2 ) < 1 ) return 0.5f * value * value * value;
			value -= 2;
			return 0.5f * ( value * value * value + 2 );
		}
	}
}
