/*
 * Tallies used items per item master id in mList and serializes them to a JSON array of objects
 * with "mst_item_id" and "count". DecompJson expects that same top-level array and rebuilds each
 * entry through the Data_item(object) constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Req_use_item_list
{
    /// <summary>
    /// Holds at most one Data_item per mst_item_id while filled through AddUseItem.
    /// </summary>
    private List<Data_item> mList;

	public Req_use_item_list()
	{
	    mList = new List<Data_item>();
	}
	
    // 使用したアイテムIdごとにカウントを足していく
    public void AddUseItem(ulong mstId, uint addCount = 1){
        //同じIDを使用した情報があるか
        Data_item def = mList.FirstOrDefault((e)=>{
            return e.mst_item_id == mstId;
        });

        // Example: AddUseItem(7) followed by AddUseItem(7, 2) leaves one entry for 7 with count 3.
        if(def == null){
            def = new Data_item(mstId, addCount);
            mList.Add(def);
        }else{
            def.count +=addCount;
        }
    }

    /// <summary>
    /// Returns the live list, so a caller's changes show up in a later ToJson.
    /// </summary>
    public List<Data_item> GetUseItemList(){
        return mList;
    }

    /// <summary>
    /// シリアライズ
    /// </summary>
    /// <returns>The json.</returns>
    public string ToJson()
    {
        List<Object> list = new List<object>();

        foreach(var item in mList){
            Dictionary<string,object> dic = new Dictionary<string,object>();
            dic.Add("mst_item_id", item.mst_item_id);
            dic.Add("count", item.count);
            list.Add(dic);
        }

        string str = MiniJSON.Json.Serialize(list);
        return str;
    }

    public void DecompJson(string json){
        
        DataBase data = new DataBase(MiniJSON.Json.Deserialize(json));
    
        mList.Clear();
        // The JSON root must be an array; any other shape makes the as-cast yield null, and the
        // foreach then throws.
        List<object> obj_array = data.data as List<object>;
        foreach(object obj in obj_array){
            Data_item item = new Data_item(obj);
            mList.Add(item);
        }
    }
}
