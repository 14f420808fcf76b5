/*
 * Holds one row of the card level experience table. Init reads the row ID, level, rarity, growth
 * speed code and exp, and mst_id returns mst_card_level_id.
 */
using UnityEngine;

//カードのレベルUPに必要な経験値のマスターデータ
public class mst_card_level : mst_base
{
	public mst_card_level() { }
	public mst_card_level( object obj ) : base( obj ) { }

	public override ulong mst_id { get { return mst_card_level_id;} }
	public ulong mst_card_level_id { get; set;}
	public uint lv { get; set;}
	public uint rarity { get; set;}
	public uint growth_speed_cd { get; set;}
	public uint exp { get; set;}

	public override void Init( object obj )
	{
		base.Init( obj );
		mst_card_level_id = getValue<ulong>( "mst_card_level_id" );
		lv = getValue<uint>( "lv" );
		rarity = getValue<uint>( "rarity" );
		growth_speed_cd = getValue<uint>( "growth_speed_cd" );
		exp = getValue<uint>( "exp" );
	}
}
