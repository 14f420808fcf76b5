/*
 * Holds one enemy trait master row keyed by mst_enemy_trait_id. Init reads the trait ID, type
 * code, numeric param, param text and kanri_memo.
 */
using UnityEngine;

public class mst_enemy_trait : mst_base
{
	public mst_enemy_trait( object obj ) : base( obj ) {}
	public mst_enemy_trait() {}

	public override ulong mst_id{ get { return mst_enemy_trait_id; } }
	public ulong mst_enemy_trait_id { get; set; }
	public uint enemy_trait_id { get; set; }
	public uint enemy_trait_type_cd { get; set; }
	public int param { get; set; }
	public string param_text { get ; set; }
	public string kanri_memo { get; set; }

	public override void Init( object obj )
	{
		base.Init( obj );
		mst_enemy_trait_id = getValue<ulong>( "mst_enemy_trait_id" );
		enemy_trait_id = getValue<uint>( "enemy_trait_id" );
		enemy_trait_type_cd = getValue<uint>( "enemy_trait_type_cd" );
		param = getValue<int>( "param" );
		param_text = getValue<string>( "param_text" );
		kanri_memo = getValue<string>( "kanri_memo" );
	}
}
