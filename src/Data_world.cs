/*
 * Parses one world: its id, type code, new and clear flags and its list of stages, then fetches
 * the matching master row.
 */
using System.Collections.Generic;

public class Data_world : DataBase
{
	public ulong mst_world_id{ get; private set; }
	public WorldTypeCd world_type_cd{ get; private set; }
	public bool new_flag{ get; private set; }
	public bool clear_flag{ get; private set; }
	public List<Data_stage> stage_list{ get; private set; }
	public mst_world mst{ get; private set; }

	public Data_world( object obj ) : base( obj )
	{
	}

	public Data_world()
	{
		stage_list = new List<Data_stage>();
	}

	public override void Init( object obj )
	{
		base.Init( obj );
		mst_world_id = getValue<ulong>( "mst_world_id" );
		world_type_cd = getValue<WorldTypeCd>( "world_type_cd" );
		new_flag = getBool( "new_flag" );
		clear_flag = getBool( "clear_flag" );
		stage_list = CreateList<Data_stage>( "stage_list" );
		// Looks up the master world table by the id read above, so mst_world_id must be set before
		// this line.
		mst = Global.master<mst_world>()[ mst_world_id ];
	}
}
