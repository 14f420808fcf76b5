/*
 * Holds one ability master row. Init reads the ID, action code, level, total ABP, description,
 * ability code and param from the source object, and mst_id returns mst_ability_id.
 */
using UnityEngine;
using System;

public class mst_ability : mst_base 
{
	public mst_ability( object obj ) : base( obj ) {}
	public mst_ability() {}
	
	public override ulong mst_id { get { return mst_ability_id;} }
	public ulong mst_ability_id { get; private set; }
	public byte action_cd { get; private set; }
	public uint lv { get; private set; }
	public uint total_abp { get; private set; }
	public string description { get; private set; }
	public uint ability_cd { get; private set; }
	public uint param { get; private set; }
	/// <summary>
	/// Init does not set delete_flag, regist_date or update_date, so they keep their defaults:
	/// false and DateTime.MinValue.
	/// </summary>
	public bool delete_flag { get; private set; }
	public DateTime regist_date { get; private set; }
	public DateTime update_date { get; private set; }
	
	public override void Init( object obj )
	{
		base.Init( obj );
		mst_ability_id = getValue< ulong >( "mst_ability_id" );
		action_cd = getValue< byte >( "action_cd" );
		lv = getValue< uint >( "lv" );
		total_abp = getValue< uint >( "total_abp" );
		description = getValue< string >( "description" );
		ability_cd = getValue< uint >( "ability_cd" );
		param = getValue< uint >( "param" );
	}
}
