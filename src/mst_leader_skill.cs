/*
 * Master row for a leader skill. Init reads each column through getValue after base.Init, and
 * mst_id exposes mst_leader_skill_id as the row key. Nothing is set until Init runs, whether
 * called from the object constructor or separately.
 */
using System.Collections.Generic;

public class mst_leader_skill : mst_base
{
	public mst_leader_skill(object obj) : base(obj) { }
	public mst_leader_skill() : base() { }

	public override void Init(object obj)
	{
		base.Init(obj);

		mst_leader_skill_id = getValue<ulong>("mst_leader_skill_id");
		leader_skill_name = getValue<string>("leader_skill_name");
		leader_skill_type = getValue<uint>("leader_skill_type");
		element_cd = getValue<uint>("element_cd");
		param1 = getValue<uint>("param1");
		param2 = getValue<uint>("param2");
		description = getValue<string>("description");
		// weapon_cds is derived from the "param_text" column through GetCodes, not from a column
		// of its own name.
		weapon_cds = GetCodes("param_text");
	}

	override public ulong mst_id{
		get {
			return mst_leader_skill_id;
		}
	}

	public ulong mst_leader_skill_id { get; private set; }
	public string leader_skill_name { get; private set; }
	public uint leader_skill_type { get; private set; }
	public uint element_cd { get; private set; }
	public uint param1 { get; private set; }
	public uint param2 { get; private set; }
	public string description { get; private set; }
	public List<uint> weapon_cds { get; private set; }
}
