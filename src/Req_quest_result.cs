/*
 * Collects one quest's results: numeric totals, a defeat count per enemy master id, and a list of
 * unique treasure ids. The Add methods merge repeated ids instead of appending duplicates. ToJson
 * builds nested dictionaries and lists for MiniJSON. DecompJson reads a JSON string back through
 * DataBase, replacing the enemy list and the treasure list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Req_quest_result
{
	/// <summary>
	/// One record per enemy master id; the count accumulates across calls.
	/// </summary>
	public class Data_defeat_enemy{
		public ulong mst_enemy_id { get; set; }
		public uint defeat_count { get; set; }
	}

	/// <summary>
	/// Both lists start empty, so the Add methods and ToJson work on a fresh instance.
	/// </summary>
	public Req_quest_result()
	{
		continue_count = 0;
		get_exp = 0;
		get_zill = 0;
		get_mana = 0;
		max_chain = 0;
		max_damage = 0;

		defeat_enemy_data = new List<Data_defeat_enemy>();
		get_treasure_data = new List<System.Object>();
	}
	
	// 倒した敵Idごとにカウントを足していく
	public void AddDefeatEnemy(ulong mstId, uint addCount = 1){
		//同じIDを倒した情報があるか
		Data_defeat_enemy def = defeat_enemy_data.FirstOrDefault((e)=>{
			return e.mst_enemy_id == mstId;
		});

		// Example: AddDefeatEnemy(5), AddDefeatEnemy(5) and AddDefeatEnemy(5, 3) leave a single
		// record for id 5 with count 5.
		if(def == null){
			def = new Data_defeat_enemy();
			def.mst_enemy_id  = mstId;
			def.defeat_count = addCount;
			defeat_enemy_data.Add(def);
		}else{
			def.defeat_count +=addCount ;
		}
	}
	
	public void AddGetTreasure(ulong uniqueId){
		// The boxed ulong compares by value, so the same id is stored once.
		if(!get_treasure_data.Contains(uniqueId)){
			get_treasure_data.Add(uniqueId);
		}
	}

	public uint continue_count { get; set; }
	public uint get_exp { get; set; }
	public uint get_zill { get; set; }
	public uint get_mana { get; set; }
	public uint max_chain { get; set; }
	public uint max_damage { get; set; }

	public List<Data_defeat_enemy> defeat_enemy_data {get; private set; }
	public List<System.Object> get_treasure_data {get; private set; }

	/// <summary>
	/// シリアライズ
	/// </summary>
	/// <returns>The json.</returns>
	public string ToJson()
	{
		Dictionary<string,object> dic = new Dictionary<string,object>();

		dic.Add("continue_count",continue_count);
		dic.Add("get_exp",get_exp);
		dic.Add("get_zill",get_zill);
		dic.Add("get_mana",get_mana);
		dic.Add("max_damage",max_damage);
		dic.Add("max_chain",max_chain);


		List<System.Object> defeat_list = new List<object>();
		// Each record becomes a dictionary with the same key names that DecompJson reads back.
		foreach(Data_defeat_enemy enemy in defeat_enemy_data){
			Dictionary<string,object> data = new Dictionary<string, object>();
			data.Add("mst_enemy_id",enemy.mst_enemy_id);
			data.Add("defeat_count",enemy.defeat_count);
			defeat_list.Add(data);
		}

		dic.Add("defeat_enemy_data",defeat_list);

		// The live list instance goes into the dictionary rather than a copy.
		dic.Add("get_treasure_data",get_treasure_data);
		
		string str = MiniJSON.Json.Serialize(dic);

		return str;
	}

	public void DecompJson(string json){
		
		DataBase data = new DataBase(MiniJSON.Json.Deserialize(json));

		continue_count = data.getValue<uint>("continue_count");
	    get_exp = data.getValue<uint>("get_exp");
	    get_zill = data.getValue<uint>("get_zill");
	    get_mana = data.getValue<uint>("get_mana");

		defeat_enemy_data.Clear();
        List<object> obj_array = data.getValue<List<object>>("defeat_enemy_data");
		foreach(object obj in obj_array){
			DataBase enemy = new DataBase(obj);
			Data_defeat_enemy dde = new Data_defeat_enemy();
			// The id is read as uint and widened to the ulong property.
			dde.mst_enemy_id = enemy.getValue<uint>("mst_enemy_id");
			dde.defeat_count = enemy.getValue<uint>("defeat_count");
			defeat_enemy_data.Add(dde);
		}
		
		// Replaces the list reference rather than clearing and refilling it.
		get_treasure_data = data.getValue<List<System.Object>>("get_treasure_data");
	}
}
