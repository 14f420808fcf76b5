/*
 * Holds one enemy skill master row. Init copies each field, scales timer and speed from hundredths
 * into floats, and turns a byte into special_move_flag. mst_id returns mst_enemy_skill_id.
 */
using UnityEngine;

public class mst_enemy_skill : mst_base 
{
	public mst_enemy_skill( object obj ) : base( obj ) {}
	public mst_enemy_skill() {}
	
	public override void Init( object obj )
	{
		base.Init( obj );
		mst_enemy_skill_id = getValue< ulong >( "mst_enemy_skill_id" );
		skill_name = getValue< string >( "skill_name" );
		skill_type_cd = getValue< byte >( "skill_type_cd" );
		element_cd = getValue< byte >( "element_cd" );
		skill_motion = getValue< ulong >( "skill_motion" );
		target_cd = getValue< byte >( "target_cd" );
		// Read as an int and kept in a float property, so no scaling is applied.
		param = getValue< int >( "param" );
		// timer is read signed and divided by 100f, so -50 becomes -0.5f. speed is read as uint,
		// so it cannot be negative.
		timer = getValue< int >( "timer" ) / 100f;
		speed = ( float )getValue< uint >( "speed" ) / 100f;
		description = getValue< string >( "description" );
		change_in_status_cd = getValue< byte >( "change_in_status_cd" );
		change_in_status_rate = getValue< uint >( "change_in_status_rate" );
		// True only when the stored byte is exactly 1; 0, 2 and any other value give false.
		special_move_flag = getValue<byte>( "special_move_flag" ) == 1 ? true : false;
	}
	
	public override ulong mst_id { get { return mst_enemy_skill_id;} }
	public ulong mst_enemy_skill_id { get; private set;}
	public string skill_name { get; private set;}
	public byte skill_type_cd { get; private set;}
	public byte element_cd { get; private set;}
	public ulong skill_motion { get; private set;}
	public byte target_cd { get; private set;}
	public float param { get; private set;}
	public float timer { get; private set;}
	public float speed { get; private set;}
	public string description { get; private set;}
	public byte change_in_status_cd { get; private set;}
	public uint change_in_status_rate { get; private set;}
	public bool special_move_flag { get; private set;}
}
