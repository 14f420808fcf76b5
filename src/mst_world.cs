/// <summary>
/// Master row for a world, keyed by mst_world_id through mst_id. Init reads world_type_cd straight
/// into the WorldTypeCd enum through getValue, along with the sort number and name. Everything is
/// set only once Init runs.
/// </summary>
public class mst_world : mst_base
{
	public mst_world(object obj) : base(obj) { }
	public mst_world() : base() { }

	public override void Init(object obj)
	{
		base.Init(obj);

		mst_world_id = this.getValue<ulong>("mst_world_id");
		sort_no = this.getValue<uint>("sort_no");
		world_type_cd = this.getValue<WorldTypeCd>("world_type_cd");
		world_name = this.getValue<string>("world_name");
	}

    override public ulong mst_id
    {
		get {
        	return mst_world_id;
		}
    }

	public ulong mst_world_id { get; private set; }						//!< ワールドマスタID
	public uint sort_no { get; private set; }							//!< ソート番号
	public WorldTypeCd world_type_cd { get; private set; }				//!< ワールドタイプコード
	public string world_name { get; private set; }						//!< ワールド名
}
