/*
 * Reads a player's ability level and code and, for a nonzero level, attaches the single master row
 * that matches both.
 */
using System;
using System.Linq;

public class Data_ability : DataBase
{
	public byte action_cd
	{
		get;
		set;
	}

	public uint lv
	{
		get;
		set;
	}

	public uint total_abp
	{
		get;
		set;
	}

	public mst_ability mst
	{
		get;
		private set;
	}

	public Data_ability(object obj) : base(obj)
	{
	}

	public Data_ability()
	{
	}

	public override void Init(object obj)
	{
		base.Init(obj);
		this.action_cd = base.getValue<byte>("action_cd");
		this.lv = base.getValue<uint>("lv");
		this.total_abp = base.getValue<uint>("total_abp");
		Data_master<mst_ability> data_master = Global.master<mst_ability>();
		// When lv is 0, mst is not looked up and stays null on a fresh instance. Otherwise Single
		// needs exactly one row with that lv and action_cd, and throws if there are none or
		// several.
		if (this.lv > 0u)
		{
			this.mst = data_master.list.Where((mst_ability a) => a.lv == this.lv).ToList<mst_ability>().Single((mst_ability a) => a.action_cd == this.action_cd);
		}
	}
}
