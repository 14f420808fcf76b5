/// <summary>
/// Holds one gacha's pricing and display settings, each copied from the key of the same name in
/// Init. All properties have public setters and gachainfo_btn_img is not filled by Init, so its
/// value comes from other code. Optional keys are probed first, leaving a zero or false default
/// when they are absent.
/// </summary>
public class Data_gacha : DataBase
{
	public Data_gacha(object obj) : base(obj){}
	public Data_gacha():base(){}


	public ulong  mst_gacha_id       { get; set; }
	public uint   currency_count     { get; set; }
	public uint   currency_count_n   { get; set; }
	public string gacha_name         { get; set; }
	public string gacha_desc         { get; set; }
	public uint   gacha_count_n      { get; set; }
	public string main_img           { get; set; }
	public string left_btn_txt_big   { get; set; }
	public string right_btn_txt_big  { get; set; }
	public string left_btn_txt_small { get; set; }
	public string right_btn_txt_small{ get; set; }
	public string gachainfo_btn_img  { get; set; }
	public uint   sort_no            { get; set; }
	public bool  discount_flag       { get; set; }		// ガチャ1回　割引判定
	public bool  discount_flag_n     { get; set; }		// ガチャ複数回　割引判定

	public override void Init(object obj)
	{
		base.Init(obj);
		
		mst_gacha_id       = getValue<ulong>("mst_gacha_id");
		currency_count     = getValue<uint>("currency_count");
		// The multi-pull price is read only when its string form is not null or empty, so a blank
		// value leaves currency_count_n at 0.
		if(!string.IsNullOrEmpty(getValue<string>("currency_count_n")))
		{
			currency_count_n   = getValue<uint>("currency_count_n");
		}
		gacha_name         = getValue<string>("gacha_name");
		gacha_desc         = getValue<string>("gacha_desc");
		gacha_count_n      = getValue<uint>("gacha_count_n");
		main_img           = getValue<string>("main_img");
		left_btn_txt_big   = getValue<string>("left_btn_txt_big");
		right_btn_txt_big  = getValue<string>("right_btn_txt_big");
		left_btn_txt_small = getValue<string>("left_btn_txt_small");
		right_btn_txt_small= getValue<string>("right_btn_txt_small");

		if(Contains("sort_no")) sort_no = getValue<uint>("sort_no");
		// Any nonzero value counts as true, e.g. 2 gives true and 0 gives false.
		if(Contains("discount_flag")) discount_flag = getValue<uint>("discount_flag") == 0u ? false : true;
		if(Contains("discount_flag_n")) discount_flag_n = getValue<uint>("discount_flag_n") == 0u ? false : true;
	}
}
