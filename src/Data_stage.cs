/*
 * Parses a stage: its id, new and clear flags, an optional campaign string, its quests built
 * through Data_quest, and the mst_stage row for its id.
 */
using System.Collections.Generic;

public class Data_stage : DataBase
{
    public Data_stage(object obj) : base(obj) {}
    public Data_stage() : base()
    {
        // Empty quest list for the parameterless path; Init replaces it.
        quest_list = new List<Data_quest>();
    }


    public ulong            mst_stage_id { get; private set; }
    public bool              new_flag     { get; private set; }
    public bool              clear_flag   { get; private set; }
    public string            campaign     { get; private set; }
    public List<Data_quest> quest_list   { get; private set; }   
    public mst_stage        mst          { get; private set; }	

    public override void Init(object obj)
    {
        base.Init(obj);
        
		mst_stage_id = getValue<ulong>("mst_stage_id");
        new_flag     = getBool       ("new_flag");
        clear_flag   = getBool       ("clear_flag");

        // campaign stays null when the key is absent.
        if (Contains("campaign"))      { campaign = getValue<string>("campaign"); }
        quest_list = CreateList<Data_quest>("quest_list");
		
        mst = Global.master<mst_stage>()[mst_stage_id];
    }
}
