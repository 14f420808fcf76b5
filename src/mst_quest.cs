/// <summary>
/// Master row for a quest, keyed by mst_quest_id through mst_id. Init reads each column after
/// base.Init. mst_stage_id ties the quest to its stage row. recommend_lv stays a string, ready for
/// display. The present_cd, present_id and present_count fields together describe a single reward.
/// present_cd and enable_continue_flag are read as bytes, so their column values must fit 0–255.
/// map_marker_id uses 0 for no marker.
/// </summary>
public class mst_quest : mst_base
{
	public mst_quest(object obj) : base(obj){}
	public mst_quest() : base() {}

	public override void Init(object obj)
	{
		base.Init(obj);

		mst_quest_id = this.getValue<ulong>("mst_quest_id");
		sort_no = this.getValue<uint>("sort_no");
		mst_stage_id = this.getValue<ulong>("mst_stage_id");
		recommend_lv = this.getValue<string>("recommend_lv");
		quest_name = this.getValue<string>("quest_name");

		multi_min_lv = this.getValue<uint>("multi_min_lv");

		present_cd = this.getValue<byte>("present_cd");
		present_id = this.getValue<ulong>("present_id");
		present_count = this.getValue<uint>("present_count");

		enable_continue_flag = this.getValue<byte>("enable_continue_flag");

		map_marker_id = this.getValue<uint>("map_marker_id");
	}

    override public ulong mst_id
    {
		get {
        	return mst_quest_id;
		}
    }

    public ulong mst_quest_id { get; private set; }					//!< クエストマスタID
	public uint sort_no { get; private set; }						//!< クエストのソート番号
	public ulong mst_stage_id { get; private set; }					//!< ステージマスタID
	public string recommend_lv { get; private set; }				//!< 推奨レベル描画用文字列
	public string quest_name { get; private set; }					//!< クエスト名
	public ulong asset_file_name { get; private set; }				//!< 画像名
	public uint multi_min_lv { get; private set; }					//!< マルチプレイに参加できる最低レベル
	public byte present_cd { get; private set; }					//!< 受け取るアイテムの種類(系図通りのID), 指定なし:0 zill:1 item:2
	public ulong present_id { get; private set; }					//!< 受け取るアイテムやzillに対するID, 上記ID==0のとき0
	public uint present_count { get; private set; }					//!< 受け取るアイテムやzillの個数, 上記ID==0のとき0
	public byte enable_continue_flag { get; private set; }			//!< コンティニュー機能フラグ, 非対応:0 対応:1
	public uint map_marker_id { get; private set; }					//!< 世界マップ上のマーカID, 未使用:0
}
