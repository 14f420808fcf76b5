/*
 * Shows an effect on a battle card and, in 2D mode, eases it each frame toward a battle player's
 * waist, mapped from the world camera into UI camera space. Tween2D supplies the player, parents
 * the effect to the card on the UI layer and starts a timeline that destroys it one second later.
 */
using System.Collections;
using UnityEngine;

public class BTCardorWeaponEff : MonoBehaviour 
{
	public enum ePositionMode
	{
		None = 0,
		Pos2D,
		Pos3D,
		Pos2D3D,	// プレイヤー武器用
	}

	private BattlePlayer player;
	private ePositionMode posMode = ePositionMode.None;

	void Update()
	{
		// MoveUpdate is issued again every frame with a 1-second time, so the effect keeps easing
		// after a moving waist; in mode None nothing moves.
		if ( posMode == ePositionMode.Pos2D )
		{
			Vector3 pos = Util.ConvertPosition2Dfrom3D(player.modelRootCtr.WaistTrans.position, SingletonMonoBehaviour<BattleDataFactory>.Instance.mainCamera, SingletonMonoBehaviour<BattleDataFactory>.Instance.ui3DCamera);
			iTween.MoveUpdate( this.gameObject, iTween.Hash(
				"position", pos,
				"time", 1.0f
			));
		}
		else if ( posMode == ePositionMode.Pos3D )
		{
			iTween.MoveUpdate( this.gameObject, iTween.Hash(
				"position", player.modelRootCtr.WaistTrans.position,
				"time", 1.0f
			));
		}
	}
	
	public void Tween2D( BattlePlayer battlePlayer, BattleCard card )
	{
		posMode = ePositionMode.Pos2D;

		player = battlePlayer;
		
		this.transform.parent = card.transform;
		this.transform.position = card.transform.position;
		this.transform.localScale = Vector3.one;
		this.transform.localEulerAngles =Vector3.zero;

		GuardiansUtil.ChangeLayersRecursively( this.transform, "UI" );
		StartCoroutine( Timeline() );
	}
	
	private IEnumerator Timeline()
	{
		yield return new WaitForSeconds( 1.0f );
		
		TweenEffectEnd();
	}

	public void TweenEffectEnd()
	{
		Destroy( this.gameObject );
	}
}
