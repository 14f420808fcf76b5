/// <summary>
/// Master row for one step of a quest, keyed by mst_quest_step_id and tied to its quest through
/// mst_quest_id. Init reads each column after base.Init. It turns a scenario id of exactly "0" into
/// an empty string, so "no scenario" can be checked with string.IsNullOrEmpty. For example,
/// start_scenario_id "0" becomes "" while "12" stays "12".
/// </summary>
public class mst_quest_step : mst_base
{
	public mst_quest_step(object obj) : base(obj){}
	public mst_quest_step() : base() {}
	
	public override void Init(object obj)
	{
		base.Init(obj);

		mst_quest_step_id = this.getValue<ulong>("mst_quest_step_id");	
		mst_quest_id = this.getValue<ulong>("mst_quest_id");	
		step_no = this.getValue<uint>("step_no");	
		use_ap = this.getValue<uint>("use_ap");	
		use_bp = this.getValue<uint>("use_bp");	
		zako_enemy_team_class_id = this.getValue<ulong>("zako_enemy_team_class_id");	
		boss_enemy_team_class_id = this.getValue<ulong>("boss_enemy_team_class_id");	
		asset_file_name = this.getValue<ulong>("asset_file_name");
		start_scenario_id = this.getValue<string>("start_scenario_id");
		if(start_scenario_id == "0"){
			start_scenario_id = string.Empty;
		}
		end_scenario_id = this.getValue<string>("end_scenario_id");
		if(end_scenario_id == "0"){
			end_scenario_id = string.Empty;
		}
	}

    override public ulong mst_id
    {
		get {
        	return mst_quest_step_id;
		}
    }

    public ulong mst_quest_step_id { get; private set; }			//!< ステップマスタID
	public ulong mst_quest_id { get; private set; }					//!< クエストマスタID
	public uint step_no { get; private set; }						//!< ステージの何番目か
	public uint use_ap { get; private set; }						//!< 使用AP
	public uint use_bp { get; private set; }						//!< 使用BP
	public ulong zako_enemy_team_class_id { get; private set; }	//!< 雑魚敵クラスID
	public ulong boss_enemy_team_class_id { get; private set; }	//!< 敵クラスID
	public ulong asset_file_name { get; private set; }				//!< 画像名
	public string start_scenario_id { get; private set; }			//!< ステップ開始シナリオID
	public string end_scenario_id { get; private set; }				//!< ステップ終了シナリオID
	public uint lv { get; private set; }							//!< 敵レベル
}
