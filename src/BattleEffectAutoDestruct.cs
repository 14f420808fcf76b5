/*
 * Removes an effect once the inherited count reaches zero or below, first telling the owning
 * attack effect through EndChild so its pending count drops.
 */
using UnityEngine;

public class BattleEffectAutoDestruct : AutoDestruct {
	
	private BattleAttackEffect attackEffect;
	
	public void Initialize( BattleAttackEffect _attackEffect )
	{
		attackEffect = _attackEffect;
	}
	
	void LateUpdate()
	{
		if ( count <= 0 )
		{
			if ( attackEffect != null )
			{
				attackEffect.EndChild();
			}
			Destroy( this.gameObject );
		}
	}
}
