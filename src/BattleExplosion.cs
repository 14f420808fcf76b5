/*
 * Plays an enemy's death animation once through AnimationManager. Explosion passes null to the
 * linked enemy's Explosion and does nothing when no enemy was set.
 */
using UnityEngine;

public class BattleExplosion : MonoBehaviour
{
	private Animation anim;

	private BattleEnemy battleEnemy;

	void Awake ()
	{
		anim = GetComponent<Animation> () ;
	}

	public void SetBattleEnemy (BattleEnemy enemy)
	{
		this.battleEnemy = enemy;
	}

	public void StartDead ()
	{
		SingletonMonoBehaviour<AnimationManager>.Instance.PlayAnim (anim, WrapMode.Once);
	}

	private void Explosion ()
	{
		if (battleEnemy != null) {
			battleEnemy.Explosion (null);
		}
	}
}
