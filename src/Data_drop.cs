/// <summary>
/// Holds one drop entry, a present code, id and count read in Init, and turns it into display data
/// by casting present_cd to ePresentCD. Card, Jewel, Material and Item codes look present_id up in
/// the matching Global.master table and read that row's name or description, or get a texture name
/// through GuardiansUtil. Ore, Mana, Zill and Exp have fixed names but no description or texture.
/// Every getter falls back to an empty string for an unknown code or a missing master row.
/// </summary>
public class Data_drop : DataBase
{
	public Data_drop(object obj) : base(obj){}
	public Data_drop():base(){}

	public uint present_cd    { get; private set; }
	public ulong present_id    { get; private set; }
	public uint present_count { get; private set; }


	public override void Init(object obj)
	{
		base.Init(obj);

		present_cd   = getValue<uint>("present_cd");
		// Read as uint and widened into the ulong property, so the stored id always fits in uint
		// range.
		present_id   = getValue<uint>("present_id");
		present_count = getValue<uint>("present_count");
	}


	public string GetPresentName()
	{
		// A found row returns at once; a null row breaks out of the switch and reaches the
		// empty-string return below.
		switch ((ePresentCD)present_cd)
		{
			case ePresentCD.Card:	 { var mst = Global.master<mst_card>()[present_id];		if(mst != null){ return mst.card_name; }} break;
			case ePresentCD.Jewel:	 { var mst = Global.master<mst_jewel>()[present_id];	if(mst != null){ return mst.jewel_name; }} break;
			case ePresentCD.Material: { var mst = Global.master<mst_material>()[present_id];	if(mst != null){ return mst.material_name; }} break;
			case ePresentCD.Item:	 { var mst = Global.master<mst_item>()[present_id];		if(mst != null){ return mst.item_name; }} break;
			
			// These kinds have no master row, so present_id is ignored and a fixed name is
			// returned.
			case ePresentCD.Ore:  return "ライン鉱石";
			case ePresentCD.Mana: return "ソウル";
			case ePresentCD.Zill: return "ジル";
			case ePresentCD.Exp:  return "経験値";
		}

		return string.Empty;
	}


	// 説明文を取得
	public string GetPresentDescription()
	{
		switch ((ePresentCD)present_cd)
		{
			case ePresentCD.Card:	 { var mst = Global.master<mst_card>()[present_id];		if(mst != null){ return mst.description; }} break;
			case ePresentCD.Jewel:	 { var mst = Global.master<mst_jewel>()[present_id];	if(mst != null){ return mst.description; }} break;
			case ePresentCD.Material: { var mst = Global.master<mst_material>()[present_id];	if(mst != null){ return string.Empty; }} break;	// マテリアルのdescription存在しない模様
			case ePresentCD.Item:	 { var mst = Global.master<mst_item>()[present_id];		if(mst != null){ return mst.item_desc; }} break;
		}

		return string.Empty;
	}


	// 画像名を取得
	public string GetPresentTexItemName()
	{
		// Only the four master-backed kinds map to a texture; Ore, Mana, Zill, Exp and unknown
		// codes give an empty name.
		switch ((ePresentCD)present_cd)
		{
			case ePresentCD.Card:	 return GuardiansUtil.GetTexCardName(present_id);
			case ePresentCD.Jewel:	 return GuardiansUtil.GetTexJewelName(present_id);
			case ePresentCD.Material: return GuardiansUtil.GetTexMaterialName(present_id);
			case ePresentCD.Item:	 return GuardiansUtil.GetTexItemName(present_id);
		}

		return string.Empty;
	}
}
