/*
 * Shows a formation card. SetCardImg swaps in the given atlas and sprite, and picks the weapon
 * icon from the weapon and element codes.
 */
using UnityEngine;

using LC.Client.AssetBundle;

/// <summary>
/// 編成カード
/// </summary>
public class BattleEquipCardImg : BattleUnitUI {

	public UISprite cardSprite;
	public UISprite weaponIconSprite;

	public void SetCardImg(UIAtlas atlas, string cardName, byte weapon_cd, byte element_cd) {
		cardSprite.atlas		= atlas;
		cardSprite.spriteName	= cardName;
		// Example: weapon 3 and element 1 give "wp_icon_0301".
		weaponIconSprite.spriteName="wp_icon_"+weapon_cd.ToString("00")+element_cd.ToString("00");
	}

	public void SetActive (bool active) {
		gameObject.SetActive (active);
	}
}
