/// <summary>
/// Master row for one user level, keyed by mst_user_level_id. It holds lv, the cumulative
/// total_exp, and the add_max_ap, add_max_bp, add_max_cost and add_max_friend increments, all read
/// by Init after base.Init. The setters are public, so values can be changed after loading.
/// </summary>
public class mst_user_level : mst_base
{
	public mst_user_level(object obj) : base(obj){}
	public mst_user_level() : base() {}

	public override void Init(object obj)
	{
		base.Init(obj);

		mst_user_level_id = this.getValue<ulong>("mst_user_level_id");
		lv = this.getValue<uint>("lv");
		total_exp = this.getValue<uint>("total_exp");
		add_max_ap = this.getValue<uint>("add_max_ap");
		add_max_bp = this.getValue<uint>("add_max_bp");
		add_max_cost = this.getValue<uint>("add_max_cost");
		add_max_friend = this.getValue<uint>("add_max_friend");
	}

    override public ulong mst_id
    {
		get {
        	return mst_user_level_id;
		}
    }

	public ulong mst_user_level_id { get; set; }
	public uint lv { get; set; }
	public uint total_exp { get; set; }
	public uint add_max_ap { get; set; }
	public uint add_max_bp { get; set; }
	public uint add_max_cost { get; set; }
	public uint add_max_friend { get; set; }
}
