/*
 * Holds one owned card, its master, skill, leader-skill and optional jewel records, and the stats
 * a jewel adjusts. Init or CopyFrom fills the default stats and resolves each master record
 * through Global.master; the hp, atk, def and energy getters then add the jewel's param to the one
 * stat whose code matches the jewel. Data_deck reads both forms: jewel-adjusted hp for main cards
 * and default stats for sub cards.
 */
using System;
using System.Linq;
using UnityEngine;

public class Data_card : DataBase
{
	public ulong usr_user_card_id
	{
		get;
		private set;
	}

	public ulong mst_card_id
	{
		get;
		set;
	}

	public uint lv
	{
		get;
		private set;
	}

	public uint limit_lv
	{
		get;
		private set;
	}

	public uint limit_break_count
	{
		get;
		private set;
	}

	public uint exp
	{
		get;
		private set;
	}

	public uint skill_lv
	{
		get;
		private set;
	}

	public float skill_param
	{
		get;
		private set;
	}

	public uint skill_rush
	{
		get;
		private set;
	}

	public ulong usr_user_jewel_id
	{
		get;
		private set;
	}

	public ulong mst_jewel_id
	{
		get;
		private set;
	}

	public bool favorite_flag
	{
		get;
		private set;
	}

	public DateTime get_date
	{
		get;
		private set;
	}

	public bool new_flag
	{
		get;
		set;
	}

	public mst_card mst
	{
		get;
		private set;
	}

	public mst_skill mstSkill
	{
		get;
		private set;
	}

	public mst_leader_skill mstLeaderSkill
	{
		get;
		private set;
	}

	public mst_jewel mstJewel
	{
		get;
		private set;
	}

	/// <summary>
	/// Read-only here. Unlike atk, def and energy, it has no setter that writes the base value.
	/// </summary>
	public uint hp
	{
		get
		{
			return this.CalcEffectValue(this.defaultHp, eJewelCd.Hp);
		}
	}

	public uint atk
	{
		get
		{
			return this.CalcEffectValue(this.defaultAtk, eJewelCd.Atk);
		}
		// Writes the base value, so reading atk afterwards may still return more than what was set
		// when an Atk jewel is attached.
		set
		{
			this.defaultAtk = value;
		}
	}

	public uint def
	{
		get
		{
			return this.CalcEffectValue(this.defaultDef, eJewelCd.Def);
		}
		set
		{
			this.defaultDef = value;
		}
	}

	public uint energy
	{
		get
		{
			return this.CalcEffectValue(this.defaultEnergy, eJewelCd.Energy);
		}
		set
		{
			this.defaultEnergy = value;
		}
	}

	public uint defaultHp
	{
		get;
		private set;
	}

	public uint defaultAtk
	{
		get;
		private set;
	}

	public uint defaultDef
	{
		get;
		private set;
	}

	public uint defaultEnergy
	{
		get;
		private set;
	}

	public Data_card(object obj) : base(obj)
	{
	}

	public Data_card()
	{
	}

	/// <summary>
	/// Master lookups come last because mstSkill and mstLeaderSkill are found through ids on mst,
	/// so mst_card_id must resolve first.
	/// </summary>
	public override void Init(object obj)
	{
		base.Init(obj);
		this.usr_user_card_id = base.getValue<ulong>("usr_user_card_id");
		this.mst_card_id = base.getValue<ulong>("mst_card_id");
		this.lv = base.getValue<uint>("lv");
		this.limit_lv = base.getValue<uint>("limit_lv");
		this.limit_break_count = base.getValue<uint>("limit_break_count");
		this.exp = base.getValue<uint>("exp");
		this.defaultHp = base.getValue<uint>("hp");
		this.defaultAtk = base.getValue<uint>("atk");
		this.defaultDef = base.getValue<uint>("def");
		this.defaultEnergy = base.getValue<uint>("energy");
		this.skill_lv = base.getValue<uint>("skill_lv");
		this.skill_param = base.getValue<float>("skill_param");
		this.skill_rush = base.getValue<uint>("skill_rush");
		this.usr_user_jewel_id = base.getValue<ulong>("usr_user_jewel_id");
		this.favorite_flag = base.getBool("favorite_flag");
		// When the key is absent, new_flag and get_date keep whatever value they held before,
		// which is the default on a fresh instance.
		if (base.Contains("new_flag"))
		{
			this.new_flag = base.getBool("new_flag");
		}
		if (base.Contains("get_date"))
		{
			this.get_date = base.getValue<DateTime>("get_date");
		}
		// mstJewel is resolved only when the key is present, so a card without a jewel keeps
		// mstJewel null and its stats unchanged.
		if (base.Contains("mst_jewel_id"))
		{
			this.mst_jewel_id = base.getValue<ulong>("mst_jewel_id");
			this.mstJewel = Global.master<mst_jewel>()[this.mst_jewel_id];
		}
		this.mst = Global.master<mst_card>()[this.mst_card_id];
		this.mstSkill = Global.master<mst_skill>()[this.mst.mst_skill_id];
		this.mstLeaderSkill = Global.master<mst_leader_skill>()[this.mst.mst_leader_skill_id];
	}

	/// <summary>
	/// Points origin at the source's own data object, so both cards share the same dictionary. The
	/// master records are looked up again rather than copied.
	/// </summary>
	public void CopyFrom(Data_card _src)
	{
		base.Init(_src.data);
		this.usr_user_card_id = _src.usr_user_card_id;
		this.mst_card_id = _src.mst_card_id;
		this.lv = _src.lv;
		this.limit_lv = _src.limit_lv;
		this.limit_break_count = _src.limit_break_count;
		this.exp = _src.exp;
		this.defaultHp = _src.defaultHp;
		this.defaultAtk = _src.defaultAtk;
		this.defaultDef = _src.defaultDef;
		this.defaultEnergy = _src.defaultEnergy;
		this.skill_lv = _src.skill_lv;
		this.skill_param = _src.skill_param;
		this.skill_rush = _src.skill_rush;
		this.usr_user_jewel_id = _src.usr_user_jewel_id;
		this.favorite_flag = _src.favorite_flag;
		this.new_flag = _src.new_flag;
		this.get_date = _src.get_date;
		this.mst_jewel_id = _src.mst_jewel_id;
		this.mst = Global.master<mst_card>()[this.mst_card_id];
		this.mstSkill = Global.master<mst_skill>()[this.mst.mst_skill_id];
		this.mstLeaderSkill = Global.master<mst_leader_skill>()[this.mst.mst_leader_skill_id];
		// Unlike Init, this looks up the jewel without checking that mst_jewel_id was present.
		this.mstJewel = Global.master<mst_jewel>()[this.mst_jewel_id];
	}

	/// <summary>
	/// Example: with defaultAtk 200 and a jewel of code Atk and param 30, atk gives 230, while hp,
	/// def and energy give their defaults.
	/// </summary>
	private uint CalcEffectValue(uint val, eJewelCd cd)
	{
		if (this.mstJewel == null)
		{
			return val;
		}
		uint num = val;
		if (cd == this.mstJewel.jewel_cd)
		{
			num = val + this.mstJewel.param;
			Debug.Log("ret : " + num + " ++ mstJewel : " + this.mstJewel.param);
		}
		return num;
	}
}
