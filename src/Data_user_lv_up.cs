/// <summary>
/// Holds a user's state before and after a level up as five before/after pairs: level, max ap, max
/// cost, max friend count and abp. Each value is read from the key of the same name in Init.
/// Data_quest_result builds one when a quest result includes level_up_data, so a caller can compare
/// each pair to show what changed.
/// </summary>
public class Data_user_lv_up : DataBase
{
	public Data_user_lv_up(object obj) : base(obj){}
	public Data_user_lv_up():base(){}
	
	public uint    before_lv       { get; private set; }
	public uint    after_lv        { get; private set; }
	public uint    before_max_ap   { get; private set; }
	public uint    after_max_ap    { get; private set; }
	public uint    before_max_cost { get; private set; }
	public uint    after_max_cost  { get; private set; }
	public uint    before_max_friend { get; private set; }
	public uint    after_max_friend  { get; private set; }
	public uint    before_abp        { get; private set; }
	public uint    after_abp         { get; private set; }


	public override void Init(object obj)
	{
		base.Init(obj);
		
		before_lv       = getValue<uint>   ("before_lv");
		after_lv        = getValue<uint>   ("after_lv");
		before_max_ap   = getValue<uint>   ("before_max_ap");
		after_max_ap    = getValue<uint>   ("after_max_ap");
		before_max_cost = getValue<uint>   ("before_max_cost");
		after_max_cost  = getValue<uint>   ("after_max_cost");
		before_max_friend = getValue<uint>   ("before_max_friend");
		after_max_friend  = getValue<uint>   ("after_max_friend");
		before_abp        = getValue<uint>   ("before_abp");
		after_abp         = getValue<uint>   ("after_abp");
	}
}
