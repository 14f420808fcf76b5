/// <summary>
/// Holds one quest reward: a display name from the data plus code, id and count.
/// GetPresentTexItemName casts the byte code to ePresentCD and asks GuardiansUtil for the texture
/// name of a Card, Jewel, Material or Item. It returns a fixed icon name for Ore and an empty
/// string for any other code.
/// </summary>
public class Data_quest_reward_data : DataBase
{
	public Data_quest_reward_data(object obj) : base(obj){}
	public Data_quest_reward_data():base(){}
	
	public string present_name     { get; private set;}
	public byte   present_cd       { get; private set; }
	public ulong  present_id        { get; private set; }
	public ulong  present_count     { get; private set; }
	
	
	public override void Init(object obj)
	{
		base.Init(obj);
		
		present_name    = getValue<string>("present_name");
		// Stored as a byte, so the code cast to ePresentCD below ranges from 0 to 255.
		present_cd      = getValue<byte>  ("present_cd");
		present_id      = getValue<ulong> ("present_id");
		present_count   = getValue<ulong> ("present_count");
	}
	
	
	// 画像名を取得
	public string GetPresentTexItemName()
	{
		switch((ePresentCD)present_cd)
		{
			case ePresentCD.Card:		return GuardiansUtil.GetTexCardName(present_id);
			case ePresentCD.Jewel:		return GuardiansUtil.GetTexJewelName(present_id);
			case ePresentCD.Material: 	return GuardiansUtil.GetTexMaterialName(present_id);
			case ePresentCD.Item: 		return GuardiansUtil.GetTexItemName(present_id);
			// Ore has no id-based texture, so one fixed icon name is used whatever present_id is.
			case ePresentCD.Ore: 		return "item_icon_01_";
		}

		return string.Empty;
	}
}
