/*
 * Parses a supporter profile (user id, name, level, comment, follow code, last login, card and
 * friend points) and interprets its follow code. Static helpers work on any code, and the instance
 * versions pass follow_cd to them: one returns the text for the relation, two test whether the
 * code counts as following or followed. Follow and UnFollow change follow_cd locally by one step.
 */
using System;

public class Data_supporter : DataBase
{
	public ulong usr_user_id{ get; private set; }
	public string user_name{ get; private set; }
	public uint user_lv{ get; private set; }
	public string user_comment{ get; private set; }
	public byte follow_cd{ get; private set; }
	public DateTime last_login_date{ get; private set; }
	public Data_card card_data{ get; private set; }
	public uint friend_point{ get; private set; }

	public Data_supporter( object obj ) : base( obj )
	{
	}

	public Data_supporter()
	{
	}

	public static string Support_Status_Detail( byte follow_cd )
	{
		string text = string.Empty;
		// Each of the four known codes gets text from UtilText.GetText under its own key; any
		// other code returns string.Empty.
		switch ( follow_cd )
		{
		case (byte)Priratix.Friends.NOT_FRIEND:
			text = UtilText.GetText( "Friend_Not_State", "ドリフタ" );
			break;
		case (byte)Priratix.Friends.FOLLOWS:
			text = UtilText.GetText( "Friend_Follow_List", "フォロー" );
			break;
		case (byte)Priratix.Friends.FOLLOWED:
			text = UtilText.GetText( "Friend_Follower_List", "フォロワー" );
			break;
		case (byte)Priratix.Friends.BOTH_FOLLOW:
			text = UtilText.GetText( "SubMenu_Friend", "フレンド" );
			break;
		}

		return text;
	}

	public string Support_Status_Detail()
	{
		return Support_Status_Detail( follow_cd );
	}

	public static bool CheckFollow( byte follow_cd )
	{
		// True for FOLLOWS, BOTH_FOLLOW and any code outside the four named values; CheckFollower
		// below mirrors this with FOLLOWED in place of FOLLOWS.
		return follow_cd != (byte)Priratix.Friends.NOT_FRIEND && follow_cd != (byte)Priratix.Friends.FOLLOWED;
	}

	public bool CheckFollow()
	{
		return CheckFollow( follow_cd );
	}

	public static bool CheckFollower( byte follow_cd )
	{
		return follow_cd != (byte)Priratix.Friends.NOT_FRIEND && follow_cd != (byte)Priratix.Friends.FOLLOWS;
	}

	public bool CheckFollower()
	{
		return CheckFollower( follow_cd );
	}

	public void Follow()
	{
		// Adds one only when the code is NOT_FRIEND or FOLLOWED, so the new state is whichever
		// code has the next number; UnFollow subtracts one only from FOLLOWS or BOTH_FOLLOW.
		if ( follow_cd == (byte)Priratix.Friends.NOT_FRIEND || follow_cd == (byte)Priratix.Friends.FOLLOWED )
		{
			follow_cd++;
		}
	}

	public void UnFollow()
	{
		if ( follow_cd == (byte)Priratix.Friends.FOLLOWS || follow_cd == (byte)Priratix.Friends.BOTH_FOLLOW )
		{
			follow_cd--;
		}
	}

	public override void Init( object obj )
	{
		base.Init( obj );
		usr_user_id = getValue<ulong>( "usr_user_id" );
		user_name = getValue<string>( "user_name" );
		user_lv = getValue<uint>( "user_lv" );
		user_comment = getValue<string>( "user_comment" );
		follow_cd = getValue<byte>( "follow_cd" );
		last_login_date = getValue<DateTime>( "last_login_date" );
		card_data = new Data_card( getValue<object>( "card_data" ) );
		// friend_point is optional and reset to 0 when missing, so a repeated Init never keeps an
		// old value.
		if ( Contains( "friend_point" ) ) {
			friend_point = getValue<uint>("friend_point");
		}
		else {
			friend_point = 0;
		}
	}
}
