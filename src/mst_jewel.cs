/*
 * Holds one jewel master row. Init reads the ID, sort order, name, kind, param, description and
 * sell price, and mst_id returns mst_jewel_id.
 */
using UnityEngine;

//宝珠マスターデータ
public class mst_jewel : mst_base
{
	public mst_jewel( object obj ) : base( obj ) {}
	public mst_jewel() {}

	public override ulong mst_id { get { return mst_jewel_id;} }
	public ulong mst_jewel_id { get; private set;}
	public ulong sort_no { get; private set;}
	public string jewel_name { get; private set;}
	public eJewelCd jewel_cd { get; private set;}
	public uint param { get; private set;}
	public string description { get; private set;}
	public uint sell_zill { get; private set;}

	public override void Init( object obj )
	{
		base.Init( obj );
		mst_jewel_id = getValue<ulong>( "mst_jewel_id" );
		sort_no = getValue<ulong>( "sort_no" );
		jewel_name = getValue<string>( "jewel_name" );
		// The stored byte is cast to eJewelCd without a range check, so a number with no matching
		// member is kept as is.
		jewel_cd = ( eJewelCd )getValue<byte>( "jewel_cd" );
		param = getValue< uint >( "param" );
		description = getValue<string>( "description" );
		sell_zill = getValue<uint>( "sell_zill" );
	}
}
