/*
 * Parses the player record: identity, level and experience, selected deck number, capacity limits,
 * several currencies, and three recovering resources, each with current and maximum values, heal
 * and max times and a base time. Init also copies ore into Global.user, so every parse updates
 * that shared value. CopyFrom lets an existing instance absorb a newer record in place, and the
 * Update methods change single fields locally.
 */
using System;
using UnityEngine;

public class Data_user : DataBase
{
	public ulong usr_user_id {get; private set;}
	public string user_name{ get; private set; }
	public string user_comment{ get; private set; }
	public uint lv{ get; private set; }
	public uint exp{ get; private set; }
	public uint deck_no{ get; private set; }
	public uint max_cost{ get; private set; }
	public uint max_card{ get; private set; }
	public uint max_friend{ get; private set; }
	public uint ore{ get; private set; }
	public uint zill{ get; private set; }
	public uint mana{ get; private set; }
	public uint fp{ get; private set; }
	public uint abp{ get; private set; }
	public uint ap_now{ get; private set; }
	public uint ap_max{ get; private set; }
	public DateTime ap_heal_time{ get; private set; }
	public DateTime ap_max_time{ get; private set; }
	public uint ap_base_time{ get; private set; }
	public uint bp_now{ get; private set; }
	public uint bp_max{ get; private set; }
	public DateTime bp_heal_time{ get; private set; }
	public DateTime bp_max_time{ get; private set; }
	public uint bp_base_time{ get; private set; }
	public uint mp_now{ get; private set; }
	public uint mp_max{ get; private set; }
	public DateTime mp_heal_time{ get; private set; }
	public DateTime mp_max_time{ get; private set; }
	public uint mp_base_time{ get; private set; }

	public Data_user( object obj ) : base( obj )
	{
	}

	public Data_user()
	{
	}

	public override void Init( object obj )
	{
		base.Init( obj );
		usr_user_id = getValue<ulong>( "usr_user_id" );
		user_name = this.getValue<string>( "user_name" );
		user_comment = getValue<string>( "user_comment" );
		lv = getValue<uint>( "lv" );
		exp = getValue<uint>( "exp" );
		deck_no = getValue<uint>( "deck_no" );
		max_cost = getValue<uint>( "max_cost" );
		max_card = getValue<uint>( "max_card" );
		max_friend = getValue<uint>( "max_friend" );
		ore = getValue<uint>( "ore" );
		zill = getValue<uint>( "zill" );
		mana = getValue<uint>( "mana" );
		fp = getValue<uint>( "fp" );
		abp = getValue<uint>( "abp" );
		ap_now = getValue<uint>( "ap_now" );
		ap_max = getValue<uint>( "ap_max" );
		ap_heal_time = getValue<DateTime>( "ap_heal_time" );
		ap_max_time = getValue<DateTime>( "ap_max_time" );
		ap_base_time = getValue<uint>( "ap_base_time" );
		bp_now = getValue<uint>( "bp_now" );
		bp_max = getValue<uint>( "bp_max" );
		bp_heal_time = getValue<DateTime>( "bp_heal_time" );
		bp_max_time = getValue<DateTime>( "bp_max_time" );
		bp_base_time = getValue<uint>( "bp_base_time" );
		mp_now = getValue<uint>( "mp_now" );
		mp_max = getValue<uint>( "mp_max" );
		mp_heal_time = getValue<DateTime>( "mp_heal_time" );
		mp_max_time = getValue<DateTime>( "mp_max_time" );
		mp_base_time = getValue<uint>( "mp_base_time" );

		// This runs on every Init, including through CopyFrom, so Global.user.ore follows the
		// latest parsed record.
		Global.user.ore = ore;
	}

	/* メインデータを更新する処理で使用する */
	public bool CopyFrom( Data_user _src )
	{
		// Re-runs Init on the source's raw data instead of copying properties, so the result
		// matches parsing that data afresh; a null source returns false and changes nothing.
		if( _src == null ) { return false; }
		this.Init( _src.data );
		return true;
	}

	/// <summary>
	/// These setters change only this object; unlike Init, UpdataOre does not write
	/// Global.user.ore.
	/// </summary>
	public void UpdateNowAp( uint _nowAp )
	{
		this.ap_now = _nowAp;
	}

	public void UpdateNowBp( uint _nowBp )
	{
		this.bp_now = _nowBp;
	}

	public void UpdateDeckNo( uint _deckNo )
	{
		this.deck_no = _deckNo;
	}

	public void UpdateMana( uint _mana )
	{
		this.mana = _mana;
	}

	public void UpdataOre( uint _nowOre )
	{
		this.ore = _nowOre;
	}
}
