/// <summary>
/// Reads one event's id, two flags stored as integers where any nonzero value means true, and an
/// optional story id that stays null when FindHashKey does not find its key.
/// </summary>
public class Data_event : DataBase
{
	public Data_event(object obj) : base(obj){}
	public Data_event() : base(){}


	public ulong mst_event_id     { get; private set; }
	public bool join_flag       { get; private set; }
	public bool story_read_flag { get; private set; }
	public string mst_story_id    { get; private set; }


	public override void Init(object obj)
	{
		base.Init(obj);
		
		mst_event_id     = getValue<ulong>("mst_event_id");
		join_flag       = getValue<int>("join_flag") == 0 ? false : true;
		story_read_flag = getValue<int>("story_read_flag") == 0 ? false : true;
		mst_story_id    = FindHashKey("mst_story_id") ? getValue<string>("mst_story_id") : null;
	}
}
