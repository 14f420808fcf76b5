/*
 * Parses a factory's code, level, build completion time and status, then looks up the master row
 * for the next level.
 */
using System;

public class Data_factory : DataBase
{
	public Data_factory(object obj) : base(obj){}
	public Data_factory():base(){}


	public uint   factory_cd       { get; private set;}
	public uint   lv               { get; private set; }
	public DateTime build_comp_date  { get; private set; }
	public uint   status_cd        { get; private set; }
	
	public mst_factory_level next_factory_level { get; private set; }
	
	
	public override void Init(object obj)
	{
		base.Init(obj);
		
		factory_cd        = getValue<uint>   ("factory_cd");
		lv                = getValue<uint>   ("lv");
		build_comp_date   = getValue<DateTime>("build_comp_date");
		status_cd         = getValue<uint>("status_cd");
		
		// Matches the same factory_cd at lv + 1, e.g. code 2 at level 3 looks for code 2 level 4;
		// Find returns null when no such row exists.
		next_factory_level = Global.master<mst_factory_level>().list.Find(x => x.factory_cd == factory_cd && x.lv == lv + 1);
	}
}
