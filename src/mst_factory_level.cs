/*
 * Holds one factory level row: level, time, zill cost and five material slots kept as separate ID
 * and count pairs. GetMaterialId and GetMaterialCount map a slot index from 0 to 4 onto those
 * pairs, so callers can loop up to MATERIAL_NUM, and CheckMaterialCount combines both getters to
 * test one slot.
 */
using UnityEngine;

public class mst_factory_level : mst_base 
{
	// グニィーファクトリー
	public const int MATERIAL_NUM = 5;

	public mst_factory_level( object obj ) : base( obj ) {}
	public mst_factory_level() {}
	
	public override void Init( object obj )
	{
		base.Init( obj );
		mst_factory_level_id = getValue< ulong >( "mst_factory_level_id" );
		factory_cd = getValue< uint >( "factory_cd" );
		mst_stage_id = getValue< uint >( "mst_stage_id" );
		lv = getValue< uint >( "lv" );
		need_second = getValue< ulong >( "need_second" );
		need_zill = getValue< uint >( "need_zill" );
		mst_material_id1 = getValue< ulong >( "mst_material_id1" );
		material_count1 = getValue< uint >( "material_count1" );
		mst_material_id2 = getValue< ulong >( "mst_material_id2" );
		material_count2 = getValue< uint >( "material_count2" );
		mst_material_id3 = getValue< ulong >( "mst_material_id3" );
		material_count3 = getValue< uint >( "material_count3" );
		mst_material_id4 = getValue< ulong >( "mst_material_id4" );
		material_count4 = getValue< uint >( "material_count4" );
		mst_material_id5 = getValue< ulong >( "mst_material_id5" );
		material_count5 = getValue< uint >( "material_count5" );
	}
	
	public override ulong mst_id { get { return mst_factory_level_id;} }
	public ulong mst_factory_level_id { get; set;}
	public uint factory_cd { get; set;}
	public uint mst_stage_id { get; set;}
	public uint lv { get; set;}
	public ulong need_second { get; set;}
	public uint need_zill { get; set;}
	public ulong mst_material_id1 { get; set;}
	public uint material_count1 { get; set;}
	public ulong mst_material_id2 { get; set;}
	public uint material_count2 { get; set;}
	public ulong mst_material_id3 { get; set;}
	public uint material_count3 { get; set;}
	public ulong mst_material_id4 { get; set;}
	public uint material_count4 { get; set;}
	public ulong mst_material_id5 { get; set;}
	public uint material_count5 { get; set;}

	public ulong GetMaterialId( int i )
	{
		// An index outside 0 to 4 returns 0, which CheckMaterialCount treats as an empty slot.
		switch( i )
		{
		case 0: return mst_material_id1;
		case 1: return mst_material_id2;
		case 2: return mst_material_id3;
		case 3: return mst_material_id4;
		case 4: return mst_material_id5;
		default: return 0;
		}
	}

	public uint GetMaterialCount( int i )
	{
		switch( i )
		{
		case 0: return material_count1;
		case 1: return material_count2;
		case 2: return material_count3;
		case 3: return material_count4;
		case 4: return material_count5;
		default: return 0;
		}
	}

	/// <summary>
	/// 素材をチェックする
	/// </summary>
	/// <returns><c>false</c>素材不足</returns>
	public bool CheckMaterialCount( int i, uint current )
	{
		ulong cardId = GetMaterialId( i );
		uint need = GetMaterialCount( i );
		// A slot with ID 0 or count 0 is treated as satisfied. Otherwise it passes only if current
		// is at least the need: with need 3, current 2 gives false and current 3 gives true.
		if( cardId == 0 || need == 0 ) return true;
		return need <= current;
	}
}
