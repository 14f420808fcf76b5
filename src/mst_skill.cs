/*
 * Master row for a skill, keyed by mst_skill_id through mst_id. Init reads each column after
 * base.Init. The numeric parameters are read as signed Int32 and then cast to float or int, so
 * negative values carry through. timer is the one scaled value.
 */
using System;

public class mst_skill : mst_base
{
	public mst_skill(object obj) : base(obj) { }
	public mst_skill() : base() { }

	public override void Init(object obj)
	{
		base.Init (obj);

		mst_skill_id = this.getValue<ulong>("mst_skill_id");
		skill_name = getValue<string>("skill_name");
		skill_series = getValue<ulong>("skill_series");
		skill_type_cd = getValue<byte>("skill_type_cd");
		skill_class = getValue<ulong>("skill_class");
		skill_motion = getValue<ulong>("skill_motion");
		max_skill_lv = getValue<uint>("max_skill_lv");
		target_cd = getValue<byte>("target_cd");
		// The Int32-to-float cast keeps whole-number values; fractional parameters cannot come
		// from these columns.
		init_param = (float)getValue<Int32>("init_param");
		max_param = (float)getValue<Int32>("max_param");
		// The column holds hundredths: for example, 250 becomes 2.5f and 5 becomes 0.05f.
		timer = (float)getValue<Int32>("timer") / 100f;
		init_rush = (int)getValue<Int32>("init_rush");
		max_rush = (int)getValue<Int32>("max_rush");
		max_lv_bonus_param = (float)getValue<Int32>("max_lv_bonus_param");
		max_lv_bonus_rush = (int)getValue<Int32>("max_lv_bonus_rush");
		description = getValue<string>("description");
		element_cd = getValue<byte>("element_cd");
		// Both change_in_status_cd and element_cd are read as byte, so their columns must hold
		// 0–255.
		change_in_status_cd =  getValue<byte>("change_in_status_cd");
		change_in_status_rate = getValue<uint>("change_in_status_rate");
		breakpoint = (int)getValue<Int32>("breakpoint");
	}

    override public ulong mst_id
    {
		get {
        	return mst_skill_id;
		}
    }

	public ulong mst_skill_id { get; private set; }
	public string skill_name { get; private set; }
	public ulong skill_series { get; private set; }
	public byte skill_type_cd { get; private set; }
	public byte element_cd { get; private set; }
	public ulong skill_class { get; private set; }
	public ulong skill_motion { get; private set; }
	public uint max_skill_lv { get; private set; }	
	public byte target_cd { get; private set; }	
	public float init_param { get; private set; }
	public float max_param { get; private set; }
	public float timer { get; private set; }
	public int init_rush { get; private set; }
	public int max_rush { get; private set; }
	public float max_lv_bonus_param { get; private set; }
	public int max_lv_bonus_rush { get; private set; }
	public string description { get; private set; }
	public byte change_in_status_cd { get; private set; }
	public uint change_in_status_rate { get; private set; }
	public int breakpoint { get; private set; }
}
