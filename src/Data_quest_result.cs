/*
 * Parses the outcome of a quest step: the ids it belongs to, the exp, zill, mana and fp gained,
 * and lists of cards, items and materials obtained, each built by CreateList. Level-up details and
 * a quest reward are parsed only when the result carries them; otherwise those properties stay
 * null.
 */
using System.Collections.Generic;

public class Data_quest_result : DataBase
{
	public Data_quest_result(object obj) : base(obj){}
	/// <summary>
	/// Parameterless construction starts with empty lists so they can be enumerated before Init,
	/// which replaces them.
	/// </summary>
	public Data_quest_result():base(){
		card_list = new List<Data_card>();
		item_list = new List<Data_item>();
		material_list = new List<Data_material>();
	}


	public ulong	mst_quest_step_id { get; private set; }
	public ulong	world_type_cd     { get; private set; }
	public ulong	mst_stage_id      { get; private set; }
	public ulong	mst_quest_id      { get; private set; }
	public uint		get_exp			  { get; private set; }
	public uint		get_zill          { get; private set; }
	public uint		get_mana          { get; private set; }
	public uint		get_fp            { get; private set; }
	
	public List<Data_card> card_list { get; private set; }
	public List<Data_item> item_list { get; private set; }
	public List<Data_material> material_list { get; private set; }
	
	public Data_user_lv_up level_up_data { get; private set; }
	public Data_quest_reward_data quest_reward_data { get; private set; }
	

	
	public override void Init(object obj)
	{
		base.Init(obj);
		
		mst_quest_step_id = getValue<ulong>("mst_quest_step_id");
		world_type_cd     = getValue<ulong>("world_type_cd");
		mst_stage_id      = getValue<ulong>("mst_stage_id");
		mst_quest_id      = getValue<ulong>("mst_quest_id");
		get_exp           = getValue<uint>("get_exp");
		get_zill          = getValue<uint>("get_zill");
		get_mana          = getValue<uint>("get_mana");
		get_fp            = getValue<uint>("get_fp");
		
		card_list     = CreateList<Data_card>("card_list");
		item_list     = CreateList<Data_item>("item_list");
		material_list = CreateList<Data_material>("material_list");

		// Each nested object is built only when its key yields a non-null value, so callers must
		// null-check level_up_data and quest_reward_data.
		if(getValue<object>("level_up_data") != null){ level_up_data = new Data_user_lv_up(getValue<object>("level_up_data")); }
		if(getValue<object>("quest_reward_data") != null){ quest_reward_data = new Data_quest_reward_data(getValue<object>("quest_reward_data")); }
	}
}
