/*
 * Plays the intro production for this enemy. DemoCoroutine hands a DemoCamera cut-in to the battle
 * camera, starts the model's idle animation and waits 3.5 seconds. Meanwhile the camera runs two
 * 1.5-second shots around the model: first a sideways pan, then an orbit that drifts inward,
 * before it calls end.
 */
using System.Collections;
using UnityEngine;

public class BEActionStartProduction_Type_5400001 : BEActionStartProduction
{
	public override System.Collections.IEnumerator DemoCoroutine ()
	{
		// 演出
		{
			SingletonMonoBehaviour<BattleCamera>.Instance.cutin (new DemoCamera (m_Owner.modelCtr), true);
			m_Owner.modelCtr.PlayAnimation ("en_5400001_idle_00", 1.0f, WrapMode.Default);
			// The wait is longer than the two camera shots together, which take 3.0 seconds.
			yield return new WaitForSeconds (3.5f);
		}
	}

	private class DemoCamera : BattleCamera.CutInCameraBase
	{
		private BattleModelControl modelCtr;

		public DemoCamera (BattleModelControl modelCtr)
		{
			this.modelCtr = modelCtr;
		}

		public override IEnumerator coroutine ()
		{
			{
				target = modelCtr.position + new Vector3 (0f, 1.5f, 0f);
				// The camera starts 7 units along x and 1 unit along z from the target, at a fixed
				// height of 1.9.
				position = new Vector3 (target.x + 7, 1.9f, target.z + 1);

				float time = 0f;
				float endTime = 1.5f;
				while ((time += Time.deltaTime) < endTime) {
					// Camera and target move by the same amount, so the view direction stays fixed
					// while both slide 1.1 units per second along -z, about 1.65 units over the
					// shot.
					position.z -= Time.deltaTime * 1.1f;
					target.z -= Time.deltaTime * 1.1f;
					yield return null;
				}
			}

			{
				target = modelCtr.position + new Vector3 (0f, 1.2f, -2f);
				position = new Vector3 (target.x, 0.4f, target.z - 7);
				
				float time = 0f;
				float endTime = 1.5f;
				while ((time += Time.deltaTime) < endTime) {
					position = UtilVector3.RotateAround (position, target, 7.5f * Time.deltaTime);
					// Each frame the camera orbits the target at rate 7.5 and then closes in on it
					// by 0.25 units per second.
					position = Vector3.MoveTowards(position, target, 0.25f * Time.deltaTime);
					yield return null;
				}
			}

			end (1.0f, 10.0f);
		}
	}
}
