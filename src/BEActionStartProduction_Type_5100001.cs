/*
 * Only the demo is replaced here. A cut-in camera pushes in on the model while, after 0.3 s, an
 * attack clip plays with idle queued behind it. The demo lasts 3 s in total.
 */
using UnityEngine;
using System.Collections;

public class BEActionStartProduction_Type_5100001 : BEActionStartProduction
{
	public override IEnumerator DemoCoroutine ()
	{
		SingletonMonoBehaviour<BattleCamera>.Instance.cutin( new DemoCamera( m_Owner.modelCtr ), true );
		
		yield return new WaitForSeconds( 0.3f );
		
		m_Owner.modelCtr.PlayAnimation( "en_5100001_atk_02", 1f, WrapMode.Default );
		m_Owner.modelCtr.PlayQueuedAnimation( "en_5100001_idle_00", 1f, false );
		
		yield return new WaitForSeconds(2.7f);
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
			target = modelCtr.position + new Vector3( 0, 1.1f, 0 );
			
			float time = 0, endTime = 1.5f;
			while ( time < endTime )
			{
				time += Time.deltaTime;
				// The exponent of 0.25 makes the push-in fast at first. At half time, 0.5^0.25 ≈
				// 0.84 gives a distance of about 4.1. Mathf.Lerp clamps its factor, so an
				// overshoot on the last frame still stops at 3.
				float distance = Mathf.Lerp( 10f, 3f, Mathf.Pow( time / endTime, 0.25f ) );
				position = target + new Vector3( 0, -0.5f, -distance );
				
				yield return null;
			}
			
			end( 2f, 10f );
		}
	}
}
