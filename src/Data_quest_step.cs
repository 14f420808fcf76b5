/// <summary>
/// Holds one quest step's id and new and clear flags, and resolves its mst_quest_step row by id in
/// Init; mst is null when no master row has that id.
/// </summary>
public class Data_quest_step : DataBase
{
	public Data_quest_step(object obj) : base(obj){}
	public Data_quest_step():base(){}
	
	
	public ulong mst_quest_step_id { get; private set; }
	public bool  new_flag            { get; private set; }
	public bool  clear_flag          { get; private set; }
	public mst_quest_step mst        { get; private set; }
	
	
	public override void Init(object obj)
	{
		base.Init(obj);
		
		mst_quest_step_id = getValue<ulong>("mst_quest_step_id");
		new_flag          = getBool       ("new_flag");
		clear_flag        = getBool       ("clear_flag");
		mst = Global.master<mst_quest_step>()[mst_quest_step_id];
	}
}
