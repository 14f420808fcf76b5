/*
 * Holds an effect's speed multiplier and applies it at Awake to its particles, the default legacy
 * clip and the Animator; BattleAttackEffect reads it through GetSpeed and multiplies it into its
 * own speed.
 */
using UnityEngine;

public class BattleEffectSetting : MonoBehaviour {

	public Animation animation;		// エフェクトのAnimation
	private Animator animator;		// エフェクトのAnimator
	
	private ParticleSystem[] particles;

	[Header("---エフェクトのスピード倍率　１は通常のスピード")]
	[SerializeField]
	private float speed = 1.0f;

	private string animClipName = string.Empty;

	void Awake()
	{
		particles = GetComponentsInChildren<ParticleSystem>();
		animator = GetComponent<Animator>();

		if (null == animation)
		{
			animation = GetComponent<Animation>();
		}

		if ( particles != null )
		{
			foreach ( ParticleSystem particle in particles )
			{
				particle.playbackSpeed = speed;
			}
		}
		if ( null != animation )
		{
			animClipName = animation.clip.name;
			animation[animClipName].speed = speed;
		}
		if ( null != animator )
		{
			animator.speed = speed;
		}
	}

	public float GetSpeed()
	{
		return speed;
	}

}
