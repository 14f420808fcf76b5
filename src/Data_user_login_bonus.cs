/*
 * Parses a login bonus entry: master id, bonus count, present code and id, a special flag, an item
 * name and a message, mapping the response's underscore keys to properties with public setters.
 */
using UnityEngine;

public class Data_user_login_bonus : DataBase
{
	public Data_user_login_bonus( object obj ) : base( obj ){
	}

	public Data_user_login_bonus(){
	}

	public ulong mstLoginBonusId{
		get;
		set;
	}

	public uint loginBonusCount{
		get;
		set;
	}

	public uint presentCd{
		get;
		set;
	}

	public ulong presentId{
		get;
		set;
	}

	public bool specialFlag{
		get;
		set;
	}

	public string loginItemName{
		get;
		set;
	}

	public string message{
		get;
		set;
	}

	public override void Init( object obj ){
		base.Init( obj );
		mstLoginBonusId = getValue<ulong>( "mst_login_bonus_id" );
		loginBonusCount = getValue<uint>( "login_bonus_count" );
		presentCd = getValue<uint>( "present_cd" );
		presentId = getValue<ulong>( "present_id" );
		// Any non-zero special_flag counts as true, e.g. 2 gives true and 0 gives false.
		specialFlag = ( getValue<int>( "special_flag" ) == 0 )? false : true;
		loginItemName = getValue<string>( "login_item_name" );
		message = getValue<string>( "message" );
	}
}
