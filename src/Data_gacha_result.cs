/// <summary>
/// Reads one gacha draw's code, id and count; when the code is 1 it also parses the same source
/// object as a Data_card into present_card_info, which stays null for every other code.
/// </summary>
public class Data_gacha_result : DataBase
{
	public Data_gacha_result(object obj) : base(obj){}
	public Data_gacha_result():base(){}

	
	public uint present_cd { get; set; }
	public uint present_id { get; set; }
	public uint present_count { get; set; }
	public Data_card present_card_info { get; set; }
	
	public override void Init(object obj)
	{
		base.Init(obj);
		
		present_cd    = getValue<uint>("present_cd");
		present_id    = getValue<uint>("present_id");
		present_count = getValue<uint>("present_count");

		if(present_cd == 1u)
		{
			present_card_info = new Data_card();
			present_card_info.Init(obj);
		}
	}
}
