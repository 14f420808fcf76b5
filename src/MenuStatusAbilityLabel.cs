/*
 * Sets the ability selection heading and seven ability name labels to localized text from
 * Global.GetText, once at Start. The labels are assigned in the inspector.
 */
using UnityEngine;

/// <summary>
/// アビリティ画面でのテキスト登録へ、
/// </summary>
public class MenuStatusAbilityLabel : MonoBehaviour {

	[SerializeField]
	UILabel select;

	[SerializeField]
	UILabel attack;

	[SerializeField]
	UILabel defence;

	[SerializeField]
	UILabel enhance;

	[SerializeField]
	UILabel breaK;

	[SerializeField]
	UILabel heal;

	[SerializeField]
	UILabel jamming;

	void Start() {
		select.text 	= Global.GetText("Ability_Select");
		attack.text		= Global.GetText("Ability_Attack");
		defence.text	= Global.GetText("Ability_Defense");
		enhance.text	= Global.GetText("Ability_Enhance");
		breaK.text		= Global.GetText("Ability_Break");
		heal.text		= Global.GetText("Ability_Heal");
		jamming.text	= Global.GetText("Ability_Jamming");
	}
	
	void Update() {
	
	}
}
