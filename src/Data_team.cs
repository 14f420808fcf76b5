/// <summary>
/// Parses a team record: world, stage, quest and quest step ids, team status, slot and member
/// counts, a minimum level and a profile built as a Data_supporter. Init then looks up each id in
/// its Global.master table and keeps the matching master rows in mstWorld, mstStage, mstQuest and
/// mstStep. The ids are read before the lookups because each lookup indexes its table with the id
/// just parsed. All fields are read unconditionally, and what happens for an id absent from its
/// table depends on that table's indexer.
/// </summary>
public class Data_team : DataBase
{
	public ulong trn_team_id{ get; private set; }
	public ulong mst_world_id{ get; private set; }
	public ulong mst_stage_id{ get; private set; }
	public ulong mst_quest_id{ get; private set; }
	public ulong mst_quest_step_id{ get; private set; }
	public Priratix.TeamStatus team_status_cd{ get; private set; }
	public byte max_slot{ get; private set; }
	public byte member_count{ get; private set; }
	public uint min_lv{ get; private set; }
	public Data_supporter profile_data{ get; private set; }
	public mst_world mstWorld{ get; private set; }
	public mst_stage mstStage{ get; private set; }
	public mst_quest mstQuest{ get; private set; }
	public mst_quest_step mstStep{ get; private set; }

	public Data_team( object obj ) : base( obj )
	{
	}

	public Data_team()
	{
	}

	public override void Init( object obj )
	{
		base.Init( obj );
		trn_team_id = getValue<ulong>( "trn_team_id" );
		mst_world_id = getValue<ulong>( "mst_world_id" );
		mst_stage_id = getValue<ulong>( "mst_stage_id" );
		mst_quest_id = getValue<ulong>( "mst_quest_id" );
		mst_quest_step_id = getValue<ulong>( "mst_quest_step_id" );
		team_status_cd = getValue<Priratix.TeamStatus>( "team_status_cd" );
		max_slot = getValue<byte>( "max_slot" );
		member_count = getValue<byte>( "member_count" );
		min_lv = getValue<uint>( "min_lv" );
		profile_data = new Data_supporter( getValue<object>( "profile_data" ) );
		mstWorld = Global.master<mst_world>()[ mst_world_id ];
		mstStage = Global.master<mst_stage>()[ mst_stage_id ];
		mstQuest = Global.master<mst_quest>()[ mst_quest_id ];
		mstStep = Global.master<mst_quest_step>()[ mst_quest_step_id ];
	}
}
