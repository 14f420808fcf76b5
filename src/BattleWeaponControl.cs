/*
 * Wraps a weapon object's Animation component, so callers play, reverse, stop and query clips
 * through the shared AnimationManager. It also exposes switches for the weapon's hit collider and
 * a settable callback for when a guard stops. Awake caches the Animation and the starting scale,
 * which ResetSize restores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleWeaponControl : MonoBehaviour {

	public BoxCollider collisionDetection;

	private Animation anim;
	private Vector3 initSize;

	System.Action		stopGuardCallback = null;

	private void Awake()
	{
		anim = GetComponent<Animation>();
		// Scale captured once in Awake; ResetSize returns to it after any resizing.
		initSize = transform.localScale;
	}

	public IEnumerator PlayAnimation_Wait( string animName )
	{
		// The manager's coroutine runs on this component, so it stops if this object is disabled;
		// callers yield on the result to wait for the clip.
		yield return StartCoroutine(SingletonMonoBehaviour<AnimationManager>.Instance.PlayAnim_Wait( anim, animName ) ) ;
	}

	public void PlayAnimation( string animName, float animspeed = 1.0f, WrapMode wrapMode = WrapMode.Once )
	{
		SingletonMonoBehaviour<AnimationManager>.Instance.PlayAnim( anim, animName, animspeed, wrapMode );
	}

	public IEnumerator ReversePlayAnimation_Wait(string animName)
	{
		yield return StartCoroutine(SingletonMonoBehaviour<AnimationManager>.Instance.ReversePlayAnim_Wait( anim, animName ) );
	}

	public void ReversePlayAnimation( string animName )
	{
		SingletonMonoBehaviour<AnimationManager>.Instance.ReversePlayAnim( anim, animName, 1.0f );
	}

	public bool CheckIsPlayingAnim( string animName )
	{
		return SingletonMonoBehaviour<AnimationManager>.Instance.CheckIsPlayingAnim(anim, animName);
	}

	public void StopAnimation( string animName = "" )
	{
		SingletonMonoBehaviour<AnimationManager>.Instance.StopAnim( anim, animName );
	}
	
	public float GetAnimTime( string animName )
	{
		return SingletonMonoBehaviour<AnimationManager>.Instance.GetAnimTime( anim, animName );
	}

	public void ChangeAnimSpeed( string animName, float animSpeed )
	{
		SingletonMonoBehaviour<AnimationManager>.Instance.ChangeAnimSpeed( anim, animName, animSpeed );
	}

	public void ResetSize()
	{
		transform.localScale = initSize;
	}

	private string CreateWeaponAnimName( byte sexCd, string animCd , byte weapoType, int motionCombo ) {
		// Builds names such as sexCd 1, animCd "atk", weapoType 3, motionCombo 2 into
		// "wp_1_atk_03001_02"; both numbers are zero-padded to two digits.
		string animName = "wp_" + sexCd + "_" + animCd + "_" + weapoType.ToString("00") + "001" + "_" + motionCombo.ToString("00");
		return animName;
	}
	
	public	void	StopGuardCallback()
	{
		// Does nothing until SetStopGuardCallback has been called; each Set replaces the previous
		// callback.
		if ( stopGuardCallback != null )
		{
			stopGuardCallback();
		}
	}
	
	public	void	SetStopGuardCallback( System.Action callback )
	{
		stopGuardCallback	= callback;
	}

	// Start weapon attack. 
	public	void	WeaponCollisionDetectionOn()
	{
		// The null check lets weapons without a collider use these calls harmlessly.
		if ( collisionDetection != null ) collisionDetection.enabled = true;
	}
	
	// End weapon attack. 
	public	void	WeaponCollisionDetectionOff()
	{
		if ( collisionDetection != null ) collisionDetection.enabled = false;
	}

}
