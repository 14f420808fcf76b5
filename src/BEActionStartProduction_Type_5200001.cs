/*
 * Demo with a long pull-back. The skill clip plays, and at 1.8 s a 3 s shake begins, the same
 * moment the camera starts rolling. Idle is queued after that, and the demo waits a further 2.7 s.
 */
using UnityEngine;
using System.Collections;

public class BEActionStartProduction_Type_5200001 : BEActionStartProduction
{
	public override IEnumerator DemoCoroutine ()
	{
		SingletonMonoBehaviour<BattleCamera>.Instance.cutin( new DemoCamera( m_Owner.modelCtr ), true );
		
		m_Owner.modelCtr.PlayAnimation( "en_5200001_skill_00", 1f, WrapMode.Default );
		yield return new WaitForSeconds( 1.8f );
		SingletonMonoBehaviour<BattleCamera>.Instance.shake( new UtilShake( 0, 900, 0, 0.05f ), 3f );
		
		m_Owner.modelCtr.PlayQueuedAnimation( "en_5200001_idle_00", 1f, false );
		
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
			target = modelCtr.position + new Vector3( 0f, 2.7f, 0 );
			float time = 0, endTime = 4f;
			while ( time < endTime )
			{
				time += Time.deltaTime;
				float distance = Mathf.Lerp( 2.25f, 12.5f, Mathf.Pow( time / endTime, 0.45f ) );
				// Only the z distance follows the target. x and y stay at fixed world values, so
				// the camera slides straight back from 2.25 to 12.5 units over 4 s.
				position = new Vector3( 0.85f, 1f, target.z - distance );
				if ( time > 1.8f )
				{
					roll -= Time.deltaTime * 8.5f;
				}
				
				yield return null;
			}
			
			end( 1f, 10f );
		}
	}
}
