/*
 * Sets the captions of the player-status section to localized text once, in Start, by writing
 * Global.GetText of a fixed key into each serialized label. The empty Update does no per-frame
 * work.
 */
using UnityEngine;
using RaldeZa;

public class MenuStatusLabelPlayer : MonoBehaviour 
{
	[Header("--プレイヤーステータス情報")]
	[SerializeField] private UILabel playerIDLabel; 
	[SerializeField] private UILabel rankLabel; 
	[SerializeField] private UILabel contiLoginLabel; 
	[SerializeField] private UILabel totalLoginLabel; 
	[SerializeField] private UILabel friendPtLabel; 
	[SerializeField] private UILabel zillLabel; 
	[SerializeField] private UILabel manaLabel; 
	[SerializeField] private UILabel rankExpLabel; 
	[SerializeField] private UILabel abilityPtLabal;

	// Use this for initialization
	void Start () 
	{
		// Labels are filled in declaration order, so an unassigned label throws and leaves every
		// label after it unset.
		playerIDLabel.text = Global.GetText( "Status_PlayerID" );
		rankLabel.text = Global.GetText( "Status_Rank" );
		contiLoginLabel.text = Global.GetText( "Status_ContiLogin" );
		totalLoginLabel.text = Global.GetText( "Status_TotalLogin" );
		friendPtLabel.text = Global.GetText( "Status_FriendPt" );
		zillLabel.text = Global.GetText( "Status_Zill" );
		manaLabel.text = Global.GetText( "Status_Mana" );
		rankExpLabel.text = Global.GetText( "Status_RankExp" );
		abilityPtLabal.text = Global.GetText( "Status_AbilityPt" );
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
