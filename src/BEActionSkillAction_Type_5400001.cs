/*
 * Two enemy skill actions that share one pattern: place the enemy model at a fixed distance along
 * +z from the player's initial position, turn it to face the player, start a cut-in camera, then
 * hand over to the base Skill. Variant 0 scripts only the camera, and that camera makes its own
 * left/right choice. Variant 1 makes the choice once and passes it to both the camera and a
 * movement coroutine, so the shot and the model mirror to the same side. Variant 1 also overrides
 * SkillCalculate to fire hits at fixed frame times. Each camera coroutine writes the inherited
 * target, position and roll every frame and finishes with end().
 */
using UnityEngine;
using System.Collections;

public class BEActionSkillAction_Type_5400001_0 : BEActionSkillAction
{
	public override void Skill ( Hashtable hash, System.Action callback )
	{
		// The camera coroutine frames its first shot from modelCtr.position, so the model must be
		// placed before the cut-in starts.
		m_Owner.modelCtr.position = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.initPos + new Vector3( 0, 0, 10 );
		m_Owner.m_enemy.LookAtTarget( SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.transform );

		SingletonMonoBehaviour<BattleCamera>.Instance.cutin( new SkillCamera( m_Owner.modelCtr ), true );
		
		base.Skill( hash, callback );
	}
		
	private class SkillCamera : BattleCamera.CutInCameraBase
	{
		private BattleModelControl modelCtr;
		
		public SkillCamera ( BattleModelControl modelCtr )
		{
			this.modelCtr = modelCtr;
		}
		
		public override IEnumerator coroutine ()
		{
			// The integer overload of Random.Range excludes its upper bound, so it yields 1..99.
			// Values 1..49 give true, a 49-in-99 chance.
			bool leftOrRight = ( Random.Range( 1, 100 ) < 50 ) ? true : false;
			Vector3 playerPos = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.initPos;
			
			target   = modelCtr.position + new Vector3( 0, 1.25f, 0 );
			position = target + new Vector3( ( leftOrRight ) ? 0 : 0, -1, -5 );
			
			// This is a horizontal drift away from the target. Normalising (0,-1,-5) and scaling
			// by 2.5 gives about (0,-0.49,-2.45). Zeroing y leaves a pull-back of about 2.45 units
			// per second.
			Vector3 speed = (position - target).normalized * 2.5f;
			speed.y = 0;
			
			float time = 0, endTime = 1.333f;
			// The time is advanced before the comparison, so the loop stops on the first frame
			// whose accumulated time reaches endTime, and that frame applies no step.
			while ( ( time += BattleCamera.Util.deltaTime ) < endTime )
			{
				// Blur is treated as a velocity here, so its wobble scales with frame time rather
				// than the frame rate.
				position += Blur() * BattleCamera.Util.deltaTime;
				position += speed * BattleCamera.Util.deltaTime;
				
				yield return null;
			}
			
			Vector3 targetFrom = target;
			Vector3 targetTo   = playerPos + new Vector3( 0, 0, 3 );
			
			Vector3 posFrom = position;
			Vector3 posTo   = playerPos + new Vector3( (leftOrRight) ? 8 : -8, 3.35f, -10 );
			
			time = 0; endTime = 1.333f;
			while ( ( time += BattleCamera.Util.deltaTime ) < endTime )
			{
				// An exponent of 0.15 gives a sharp ease-out. At half time, val = 0.5^0.15 ≈ 0.90,
				// so most of the swing to the player happens in the first few frames.
				float val = Mathf.Pow( time / endTime, 0.15f );
				target   = Vector3.Lerp( targetFrom, targetTo, val );
				position = Vector3.Lerp( posFrom,   posTo,   val );
				
				yield return null;
			}
			
			// The third shot sits beside the model. position becomes a fixed world point, and
			// speed is reassigned on the next line to the small drift that moves target and
			// position together.
			target = modelCtr.position + new Vector3( (leftOrRight) ? -2 : 2, 1, 0 );
			position = speed = new Vector3( (leftOrRight) ? 2 : -2, 0.3f, -8 );
			speed = new Vector3( 0, 0.1f, -0.25f );
			
			time = 0; endTime = 4f / 2f;
			// The roll is mirrored with the side chosen at the start, so the tilt leans the same
			// way as the earlier swing to ±8 on x.
			roll = (leftOrRight) ? -6 : 6;
			while ( ( time += BattleCamera.Util.deltaTime ) < endTime )
			{
				target   += speed * BattleCamera.Util.deltaTime;
				position += speed * BattleCamera.Util.deltaTime;
				
				position += Blur() * BattleCamera.Util.deltaTime * 0.3f;
				
				yield return null;
			}
			
			end( 1f, 2f * 2f );
		}
		
		/// <summary>
		/// Each axis is a sine or cosine with its own frequency and an amplitude of 0.5. It is
		/// driven by Time.time rather than the coroutine's timer, so two calls in the same frame
		/// return the same offset.
		/// </summary>
		private Vector3 Blur()
		{
			return 0.5f * new Vector3( Mathf.Sin( Time.time * 6f ),
			                           Mathf.Sin( Time.time * 4.2f + 1f ),
										Mathf.Cos( Time.time * 3.75f ) );
		}
	}
}

public class BEActionSkillAction_Type_5400001_1 : BEActionSkillAction
{
	/// <summary>
	/// The side is drawn on each Skill call and shared by the camera and skillCoroutine.
	/// </summary>
	private bool leftOrRight;

	public override void Skill ( Hashtable hash, System.Action callback )
	{
		m_Owner.modelCtr.position = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.initPos + new Vector3( 0, 0, 14 );
		m_Owner.m_enemy.LookAtTarget( SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.transform );

		leftOrRight = ( Random.Range( 1, 100 ) < 50 ) ? true : false;
		SingletonMonoBehaviour<BattleCamera>.Instance.cutin( new SkillCamera( m_Owner.modelCtr, leftOrRight ), true );
		
		// The movement coroutine is started before base.Skill so it runs alongside the camera. Its
		// phases take 1.7666+0.4333 ≈ 2.2 s, then 1.3 s, then 1.5 s, the same split as the
		// camera's 1+1.2, 1.3 and 1.5 s shots.
		StartCoroutine( skillCoroutine( leftOrRight ) );
		base.Skill( hash, callback );
	}
	
	private IEnumerator skillCoroutine ( bool leftOrRight )
	{
		yield return new WaitForSeconds( 1.7666f );
		
		float time = 0, endTime = 0.43333f;
		Vector3 speed = new Vector3( 0, 0, -40 );
		bool an = false;
		// Phase durations are measured with the camera's delta time, while distances use
		// BattleTimeManager's delta. At -40 units per second for 0.4333 s, the dash covers about
		// 17.3 units and carries the model from +14 to about 3.3 units past the player's initial
		// z.
		while ( ( time += BattleCamera.Util.deltaTime ) < endTime )
		{
			m_Owner.modelCtr.position += speed * SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
			
			// The an flag makes the speed change happen once. A speed of 0.05 nearly freezes the
			// named clip for the rest of the dash, and the third phase restores it to 1.
			if ( !an && time > 0.2f )
			{
				m_Owner.modelCtr.ChangeAnimSpeed ( "en_5400001_skill_01", 0.05f );
				an = true;
			}
			
			yield return null;
		}
		
		m_Owner.modelCtr.position = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.initPos + new Vector3( 0, 0, 14 );
		time = 0; endTime = 1.3f;
		speed = new Vector3( 0, 0, -10 );
		while ( ( time += BattleCamera.Util.deltaTime ) < endTime )
		{
			m_Owner.modelCtr.position += speed * SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
			
			yield return null;
		}
		
		m_Owner.modelCtr.position = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.initPos + new Vector3( (leftOrRight) ? 2 : -2, 0, 25 );
		// The original rotation is saved here so the 30° tilt and the spin below can be undone at
		// the end.
		Quaternion baseRotate = m_Owner.modelCtr.rootTrans.rotation;
		m_Owner.modelCtr.rootTrans.Rotate( Vector3.forward, (leftOrRight) ? 30 : -30 );
		time = 0; endTime = 1.5f;
		speed = new Vector3( 0, 0, -50 );
		// accel = -speed/endTime = (0,0,+33.3), which would bring the speed from -50 to 0 over the
		// 1.5 s. The clamp below keeps at least 3 units per second of approach, and it takes over
		// after about 1.41 s.
		Vector3 accel = - speed / endTime;
		an = false;
		while ( ( time += BattleCamera.Util.deltaTime ) < endTime )
		{
			speed += accel * SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
			if ( speed.z > -3 ) speed.z = -3;
			
			if ( !an && time > 0.2f )
			{
				m_Owner.modelCtr.ChangeAnimSpeed ( "en_5400001_skill_01", 1f );
				an = true;
			}
			
			m_Owner.modelCtr.position += speed * SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
			// The spin uses the unscaled-by-battle Time.deltaTime, at 10° per second toward the
			// side of the tilt.
			m_Owner.modelCtr.rootTrans.Rotate( Vector3.forward, ( (leftOrRight) ? 10 : -10 ) * Time.deltaTime );
			
			yield return null;
		}
		
		// The model snaps back to the enemy's own initial position, not the +14 staging point.
		m_Owner.modelCtr.position = m_Owner.m_enemy.initPos;
		m_Owner.modelCtr.rootTrans.rotation = baseRotate;
	}
	
	/// <summary>
	/// Each hit frame is converted to seconds with ANIMATION_FRAMERATE, and battle delta time is
	/// accumulated in nowFrame, which holds seconds. SkillHit fires once per entry in array order.
	/// The coroutine then waits out m_MaxFrame and calls the callback. An empty m_HitFrame goes
	/// straight to the m_MaxFrame wait.
	/// </summary>
	protected override IEnumerator SkillCalculate ( Transform targetTrans, System.Action callback )
	{
		m_Owner.SetEffect();

		int hitCount = 0;
		float nowFrame= 0, nextHit;
		while ( m_HitFrame.Length > hitCount )
		{
			nextHit = m_HitFrame[hitCount] / Configuration.ANIMATION_FRAMERATE;
			// Each pass adds one delta before testing, even when the hit is already due. Hits
			// listed on the same frame therefore fire in the same update, each one still advancing
			// nowFrame by one delta.
			do
			{
				nowFrame += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
				if ( nextHit > nowFrame ) yield return null;
			} while( nextHit > nowFrame );
			
			m_SkillData.SkillHit();
			++hitCount;
		}
		nextHit = m_MaxFrame / Configuration.ANIMATION_FRAMERATE;
		do
		{
			nowFrame += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
			if ( nextHit > nowFrame ) yield return null;
		} while( nextHit > nowFrame );

		if ( callback != null )
			callback();
	}
	
	private class SkillCamera : BattleCamera.CutInCameraBase
	{
		private BattleModelControl modelCtr;
		private bool leftOrRight;
		
		public SkillCamera ( BattleModelControl modelCtr, bool leftOrRight )
		{
			this.modelCtr = modelCtr;
			this.leftOrRight = leftOrRight;
		}
		
		public override IEnumerator coroutine ()
		{
			// posEnd lies on the same ray from the target as posStart, 4.5 units further out
			// (about 9.64 → 14.14). The first shot is therefore a straight dolly back while the
			// roll climbs from -5 to about +5 at 10° per second.
			target = modelCtr.position + new Vector3( 0, 1.25f, -2 );
			Vector3 posStart = new Vector3( 0, 1.65f, -9.5f );
			Vector3 posEnd = posStart + posStart.normalized * 4.5f;
			roll = -5;
			
			float time = 0, endTime = 1f;
			while ( ( time += BattleCamera.Util.deltaTime ) < endTime )
			{
				position = target + Vector3.Lerp( posStart, posEnd, BattleCamera.Util.cubic( time / endTime ) );
				position += Blur() * BattleCamera.Util.deltaTime;
				roll += BattleCamera.Util.deltaTime * 10f;
				yield return null;
			}
			
			// The second shot holds still beside the model while the model dashes away.
			target = modelCtr.position + new Vector3( 0, 0.5f, -2 );
			float targetY = target.y;
			position = target + new Vector3( (leftOrRight) ? -5 : 5, 0, -2 );
			roll = 0;
			
			time = 0; endTime = 1.2f;
			while ( ( time += BattleCamera.Util.deltaTime ) < endTime )
			{
				position += Blur() * BattleCamera.Util.deltaTime;
				// 50f/50f is 1, so the target bobs only during the first second. Its y offset
				// peaks near sin(1)·1.5 ≈ 1.26 and is then held.
				if ( time <= 50f/50f )
					target.y = targetY + Mathf.Sin( time ) * 1.5f;
				yield return null;
			}
			
			Vector3 targetStart = new Vector3( 0, 2.5f, -6 );
			Vector3 targetEnd = new Vector3( 0, 2.5f, 1 );
			posStart = new Vector3( (leftOrRight) ? -6 : 6, -0.5f, -1f );
			posEnd = new Vector3( (leftOrRight) ? -6 : 6, -0.75f, -9f );
			
			time = 0; endTime = 1.3f;
			while ( ( time += BattleCamera.Util.deltaTime ) < endTime )
			{
				// target is rebuilt from modelCtr.position every frame, so this shot follows the
				// model through its slow approach in skillCoroutine.
				target   = modelCtr.position + Vector3.Lerp( targetStart, targetEnd, time / endTime );
				position = target + Vector3.Lerp( posStart, posEnd, time / endTime );
				position += Blur() * BattleCamera.Util.deltaTime * 5f;
				
				yield return null;
			}
			// カメラを揺らす
			SingletonMonoBehaviour<BattleCamera>.Instance.shake( new UtilShake( 50, 300, 0.01f, 0.05f ), 2f );
			
			targetStart = new Vector3( (leftOrRight) ? -2 : 2, 1, 3 );
			targetEnd = new Vector3( (leftOrRight) ? -1.5f : 1.5f, 1, 5 );
			
			posStart = new Vector3( (leftOrRight) ? -1f : 1f, 1.15f, -11 );
			posEnd = new Vector3( (leftOrRight) ? -1.5f : 1.5f, 0, -15f );
			
			time = 0; endTime = 1.5f;
			roll = 0;
			while ( ( time += BattleCamera.Util.deltaTime ) < endTime )
			{
				// A square root eases out: val is about 0.71 at half time.
				float val = Mathf.Pow( time / endTime, 0.5f );
				target   = modelCtr.position + Vector3.Lerp( targetStart, targetEnd, val );
				position = target + Vector3.Lerp( posStart, posEnd, val );
				position += Blur() * BattleCamera.Util.deltaTime;
				
				roll += ( (leftOrRight) ? -10 : 10 ) * BattleCamera.Util.deltaTime;
				
				yield return null;
			}
			
			end( 0.3f, 0.25f );
		}
		
		private Vector3 Blur()
		{
			return 0.5f * new Vector3( Mathf.Sin( Time.time * 6f ),
			                           Mathf.Sin( Time.time * 4.2f + 1f ),
										Mathf.Cos( Time.time * 3.75f ) );
		}
	}
}
