/*
 * Parses a quest: its id, flags, slot and level limits, and its steps, each step resolved to its
 * mst_quest_step row by Data_quest_step. The steps are kept sorted by master step_no, and
 * GetLastStep picks the step the player has reached.
 */
using System.Collections.Generic;
using System.Linq;

public class Data_quest : DataBase
{
    public Data_quest(object obj) : base(obj) {}
    public Data_quest() : base()
    {
        quest_step_list = new List<Data_quest_step>();
    }


    public ulong                  mst_quest_id    { get; private set; }
    public bool                    new_flag        { get; private set; }
    public bool                    clear_flag      { get; private set; }
    public uint                   max_slot        { get; private set; }
    public uint	                	min_lv          { get; private set; }
    public List<Data_quest_step>  quest_step_list { get; private set; }
    public mst_quest              mst             { get; private set; }
	

    public override void Init(object obj)
    {
        base.Init(obj);

        mst_quest_id    = getValue<ulong>  ("mst_quest_id");
        new_flag        = getBool          ("new_flag");
        clear_flag      = getBool          ("clear_flag");

        if(Contains("max_slot"))    { max_slot = getValue<uint>("max_slot"); }
        // A missing or zero max_slot becomes 4, so max_slot is never 0 after Init.
        if(max_slot == 0) { max_slot = 4; }
        if(Contains("min_lv")){ min_lv = getValue<uint>("min_lv"); }

        // The sort that follows reads each step's mst.step_no, so every step needs a master row.
        quest_step_list = CreateList<Data_quest_step>("quest_step_list");

		//quest_list をstep_no順にソート
		quest_step_list.Sort((s1, s2) => (int)(s1.mst.step_no - s2.mst.step_no));

        mst = Global.master<mst_quest>()[mst_quest_id];
    }


	public Data_quest_step GetLastStep()
    {
        // Returns the first step not yet cleared in step_no order, e.g. steps 1 and 2 cleared and
        // 3 not gives step 3.
        Data_quest_step lastStep = quest_step_list.FirstOrDefault<Data_quest_step>(t => t.clear_flag == false);

        // When all steps are cleared the final step is returned; an empty list makes that index
        // -1, which throws.
        if(lastStep == null )
        {
            lastStep = quest_step_list[ quest_step_list.Count - 1 ];
        }

        return lastStep;
    }
}
