/*
 * Sets the captions of the play-information section to localized text once, in Start. Each
 * serialized label receives the string that Global.GetText returns for its fixed key; nothing here
 * writes the numbers shown next to these captions, and the empty Update does no per-frame work.
 */
using UnityEngine;
using RaldeZa;

public class MenuStatusInformation : MonoBehaviour 
{
	[Header("--インフォ情報")]
	[SerializeField] private UILabel storyLabel; 
	[SerializeField] private UILabel storyClearLabel; 
	[SerializeField] private UILabel hostLabel; 
	[SerializeField] private UILabel gestLabel; 
	[SerializeField] private UILabel damageLabel; 
	[SerializeField] private UILabel chainLabel; 
	[SerializeField] private UILabel strengthLabel; 
	[SerializeField] private UILabel limitLabel; 
	[SerializeField] private UILabel evolLabel; 
	[SerializeField] private UILabel bookLabel; 
	[SerializeField] private UILabel followLabel; 
	[SerializeField] private UILabel followerLabel;
	[SerializeField] private UILabel streageLabel;

	// Use this for initialization
	void Start () 
	{
		// Every label must be assigned in the Inspector; an unassigned one throws here, which ends
		// Start and leaves all later labels unset.
		storyLabel.text = Global.GetText( "Status_Story" );
		storyClearLabel.text = Global.GetText( "Status_StoryClear" );
		hostLabel.text = Global.GetText( "Status_Host" );
		gestLabel.text = Global.GetText( "Status_Guest" );
		damageLabel.text = Global.GetText( "Status_Damage" );
		chainLabel.text = Global.GetText( "Status_Chain" );
		strengthLabel.text = Global.GetText( "Status_Strength" );
		limitLabel.text = Global.GetText( "Status_LimitBreak" );
		evolLabel.text = Global.GetText( "Status_Evo" );
		// The book caption uses a Common_ key, unlike the Status_ keys around it.
		bookLabel.text = Global.GetText( "Common_Book" );
		followLabel.text = Global.GetText( "Status_Follow" );
		followerLabel.text = Global.GetText( "Status_Follower" );
		streageLabel.text = Global.GetText( "Status_Storage" );
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
