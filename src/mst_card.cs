/*
 * Holds one card master row. Init copies each field from the source object, reads
 * material_mst_card_ids as the list GetCodes returns and limit_break_flag through getBool, and
 * then clamps cutin_position. mst_id returns mst_card_id. Every property has a public setter, so
 * other code can change a card after loading.
 */
using UnityEngine;

//カードマスターデータ
public class mst_card : mst_base
{
	public mst_card( object obj ) : base( obj ) {}
	public mst_card() {}
	
	public override void Init( object obj )
	{
		base.Init( obj );
		mst_card_id = getValue< ulong >( "mst_card_id" );
		sort_no = getValue< ulong >( "sort_no" );
		card_name = getValue< string >( "card_name" );
		rarity = getValue< uint >( "rarity" );
		max_lv = getValue< uint >( "max_lv" );
		element_cd = getValue< byte >( "element_cd" );
		action_cd = getValue< byte >( "action_cd" );
		weapon_cd = getValue< byte >( "weapon_cd" );
		cost = getValue< uint >( "cost" );
		init_hp = getValue< uint >( "init_hp" );
		init_atk = getValue< uint >( "init_atk" );
		init_def = getValue< uint >( "init_def" );
		init_energy = getValue< uint >( "init_energy" );
		material_exp = getValue< int >( "material_exp" );
		change_in_status_cd = getValue< byte >( "change_in_status_cd" );
		change_in_status_rate = getValue< uint >( "change_in_status_rate" );
		mst_skill_id = getValue< ulong >( "mst_skill_id" );
		init_skill_lv = getValue< int >( "init_skill_lv" );
		mst_leader_skill_id = getValue< ulong >( "mst_leader_skill_id" );
		description = getValue< string >( "description" );
		evolution_mst_card_id = getValue< ulong >( "evolution_mst_card_id" );
		// Stores the uint list that GetCodes builds for this key rather than a single value.
		material_mst_card_ids = GetCodes( "material_mst_card_ids" );
		growth_speed_cd = getValue< uint >( "growth_speed_cd" );
		sell_mana = getValue< uint >( "sell_mana" );
		attack_energy = getValue< uint >( "attack_energy" );
		guard_energy = getValue< uint >( "guard_energy" );
		limit_break_flag = getBool( "limit_break_flag" );
		guardian_arts_cd = getValue< byte >( "guardian_arts_cd" );
		illustrator = getValue< string >( "illustrator" );
		cutin_position = getValue< ulong >( "cutin_position" );
		// Clamps cutin_position into the range 100 to SKILL_TEXTURE_UVMAX, upper bound first. A
		// stored 0 becomes 100, and a value above the maximum becomes the maximum. Because the
		// lower bound is applied second, the result is 100 whenever the maximum is below 100.
		if( Configuration.SKILL_TEXTURE_UVMAX < cutin_position ) cutin_position = ( ulong )Configuration.SKILL_TEXTURE_UVMAX;
		if( cutin_position < 100 ) cutin_position = 100;
		// Read after the clamp; it does not affect cutin_position.
		knockback_rate = getValue< int >( "knockback_rate" );
	}


	public override ulong mst_id{ get { return mst_card_id; } }
	public ulong mst_card_id { get; set; }
	public ulong sort_no{ get; set; }
	public string card_name { get; set; }
	public uint rarity { get; set; }
	public uint max_lv { get; set; }
	public byte element_cd { get; set; }
	public byte action_cd { get; set; }
	public byte weapon_cd { get; set; }
	public uint cost { get; set; }
	public uint init_hp { get; set; }
	public uint init_atk { get; set; }
	public uint init_def { get; set; }
	public uint init_energy { get; set; }
	public int material_exp { get; set; }
	public int knockback_rate { get; set; }
	public byte change_in_status_cd { get; set; }
	public uint change_in_status_rate { get; set; }
	public ulong mst_skill_id { get; set; }
	public int init_skill_lv { get; set; }
	public ulong mst_leader_skill_id { get; set; }
	public string description { get; set; }
	public ulong evolution_mst_card_id { get; set; }
	public System.Collections.Generic.List< uint > material_mst_card_ids { get; set; }
	public uint growth_speed_cd { get; set; }
	public uint sell_mana { get; set; }
	public uint attack_energy { get; set; }
	public uint guard_energy { get; set; }
	public bool limit_break_flag { get; set; }
	public string illustrator { get; set; }
	public ulong cutin_position { get; set; }
	public byte guardian_arts_cd { get; set; }
}
