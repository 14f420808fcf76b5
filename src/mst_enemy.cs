/*
 * Holds one enemy master row. Init copies each field, turns several integer columns stored in
 * hundredths into floats, and builds resist_datas from two parallel comma-separated strings of
 * codes and rates. mst_id returns mst_enemy_id.
 */
using UnityEngine;
using System.Collections.Generic;

public class mst_enemy : mst_base
{
	public mst_enemy( object obj ) : base( obj ) {}
	public mst_enemy() {}

	public override void Init( object obj )
	{
		base.Init( obj );
		mst_enemy_id = getValue<ulong>( "mst_enemy_id" );
		enemy_name = getValue<string>( "enemy_name" );
		element_cd = getValue<byte>( "element_cd" );
		// Stored in hundredths: 150 becomes 1.5f. attack_speed, guard_speed and guard_time are
		// scaled the same way, but move_speed below is not divided.
		defeat_hp_rate = ( float )getValue<uint>( "defeat_hp_rate" ) / 100f;
		attack_range = getValue<byte>( "attack_range" );
		knockback_rate = getValue<uint>( "knockback_rate" );
		change_in_status_cd = getValue<byte>( "change_in_status_cd" );
		change_in_status_rate = getValue<uint>( "change_in_status_rate" );
		armor_break_gauge = getValue<uint>( "armor_break_gauge" );
		attack_speed = ( float )getValue<uint>( "attack_speed" ) / 100f;
		move_speed = ( float )getValue<uint>( "move_speed" );
		enemy_skill_id1 = getValue<ulong>( "mst_enemy_skill_id1" );
		enemy_skill_turn1 = getValue<uint>( "enemy_skill_turn1" );
		enemy_skill_id2 = getValue<ulong>( "mst_enemy_skill_id2" );
		enemy_skill_turn2 = getValue<uint>( "enemy_skill_turn2" );
		guard_speed = ( float )getValue<uint>( "guard_speed" ) / 100f;
		guard_rate = getValue<uint>( "guard_rate" );
		guard_time = ( float )getValue<uint>( "guard_time" ) / 100f;
		resist_cds = getValue<string>( "resist_in_status_cds" );
		resist_rates = getValue<string>( "resist_in_status_rates" );
		model_name = getValue<string>( "model_name" );
		hint = getValue<string>( "hint" );
		enemy_trait_id1 = getValue<uint>( "enemy_trait_id1" );
		enemy_trait_id2 = getValue<uint>( "enemy_trait_id2" );
		enemy_trait_rule_cd = getValue<uint>( "enemy_trait_rule_cd" );
		enemy_trait_rule_param = getValue<int>( "enemy_trait_rule_param" );
		target_change_rule_cd = getValue<uint>( "target_change_rule_cd" );

		//デバフ耐性：通称デバス
		resist_datas = new Dictionary<int, int>();
		// Pairs codes with rates by position. Example: "1,2,3" and "50,20" give {1: 50, 2: 20},
		// and code 3 is dropped.
		string[] strCds = resist_cds.Split( ',' );
		string[] strRates = resist_rates.Split( ',' );
		// cnt is the shorter of the two lengths, so unpaired entries are ignored.
		int cnt = strCds.Length >= strRates.Length ? strRates.Length : strCds.Length;
		for( int i = 0; i < cnt; i++ )
		{
 			// Skips empty entries such as the middle one in "1,,3". An empty source string splits
 			// into one empty entry, so the dictionary stays empty.
 			if( string.IsNullOrEmpty( strCds[ i ] ) || string.IsNullOrEmpty( strRates[ i ] ) ) continue;
			// int.Parse throws FormatException on text that is not an integer, which stops Init.
			int cd = int.Parse( strCds[ i ] );
			int rate = int.Parse( strRates[ i ] );
			// For a duplicate code, the first rate is kept.
			if( !resist_datas.ContainsKey( cd ) ) resist_datas.Add( cd, rate );
		}
	}

		
	public override ulong mst_id { get { return mst_enemy_id;} }
	public ulong mst_enemy_id { get; private set;}
	public string enemy_name { get; private set;}
	public byte element_cd { get; private set;}
	public float defeat_hp_rate { get; private set;}
	public byte attack_range { get; private set;}
	public uint knockback_rate { get; private set;}
	/// <summary>
	/// Unlike most properties here, change_in_status_cd and model_name have public setters.
	/// </summary>
	public byte change_in_status_cd { get; set;}
	public uint change_in_status_rate { get; private set;}
	public uint armor_break_gauge { get; private set;}
	public float attack_speed { get; private set;}
	public float move_speed { get; private set;}
	public ulong enemy_skill_id1 { get; private set;}
	public uint enemy_skill_turn1 { get; private set;}
	public ulong enemy_skill_id2 { get; private set;}
	public uint enemy_skill_turn2 { get; private set;}
	public float guard_speed { get; private set;}
	public uint guard_rate { get; private set;}
	public float guard_time { get; private set;}
	public string resist_cds { get; private set;}
	public string resist_rates { get; private set;}
	public Dictionary<int, int> resist_datas { get; private set;}
	public string model_name { get; set;}
	public string hint { get; private set;}
	public uint enemy_trait_id1 { get; private set;}
	public uint enemy_trait_id2 { get; private set;}
	public uint enemy_trait_rule_cd { get; private set;}
	public int enemy_trait_rule_param { get; private set;}
	public uint target_change_rule_cd { get; private set;}
}
