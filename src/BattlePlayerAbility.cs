/*
 * Turns a player's learned abilities into per-action bonus totals for battle code to read. The
 * constructor takes the master ability rows for each action code and adds up the parameter of
 * every row whose level the player has reached. It stores one BattleAbility per action code. Each
 * getter looks up the action code it is given and returns 0 when that code is absent. The
 * percentage getters divide the stored whole number by 100.
 */
using System.Collections.Generic;
using System.Linq;

public class BattlePlayerAbility
{
	/// <summary>
	/// Values match the ability_cd column of mst_ability rows, and the gaps after 7 and 14 are set
	/// by hand, so any new code must use the same number as the master data.
	/// </summary>
	public enum eAbilityCode
	{
		HpFixUp = 1,
		AtkFixUp,
		DefFixUp,
		UseAtkEnePerCut,
		UseDefEnePerCut,
		RecoverEnePerUp,
		SkillGaugeFixUp,
		ThirdAtkDmgPerUp=11,
		ThirdAtkBreakFixUp,
		ThirdAtkChainFixUp,
		ThirdAtkVPFixUp,
		SkillDurationPerUp=21,
		SkillDamagePerUp,
	}
	public enum eActionType
	{
		Attack = 1,
		Break,
		Defence,
		Jamming,
		Enhance,
		Heal,
		Rapid,
		Magic
	}

	private int		attackUpFixed;
	private float	attackPercentUp;

	public List<Data_ability>	ability_list { get;private set; }
	/// <summary>
	/// Keyed by action code; each entry holds totals summed over every level reached for that
	/// action.
	/// </summary>
	public Dictionary<int,BattleAbility>	abilityDatas { get;private set; }

	/// <summary>
	/// Plain accumulator of bonus totals. Fields with Per in their name hold whole percentages that
	/// the getters divide by 100, and the rest hold flat amounts.
	/// </summary>
	public class BattleAbility
	{
		public int	hpFixUpParam;
		public int	atkFixUpParam;
		public int	defFixUpParam;
		public int	useAtkEnePerCutParam;
		public int	useDefEnePerCutParam;
		public int	recoverEnePerUpParam;
		public int	skillGaugeFixUpParam;
		public int	thirdAtkDmgPerUpParam;
		public int	thirdAtkBreakFixUpParam;
		public int	thirdAtkChainFixUpParam;
		public int	thirdAtkVPFixUpParam;
		public int	skillDurationPerUpParam;
		public int	skillDamagePerUpParam;

		public BattleAbility()
		{
			hpFixUpParam = 0;
			atkFixUpParam = 0;
			defFixUpParam = 0;
			useAtkEnePerCutParam = 0;
			useDefEnePerCutParam = 0;
			recoverEnePerUpParam = 0;
			skillGaugeFixUpParam = 0;
			thirdAtkDmgPerUpParam = 0;
			thirdAtkBreakFixUpParam = 0;
			thirdAtkChainFixUpParam = 0;
			thirdAtkVPFixUpParam = 0;
			skillDurationPerUpParam = 0;
			skillDamagePerUpParam = 0;
		}
	}
	//=========================================================================
	//●コンストラクタ
	//=========================================================================
	public BattlePlayerAbility(List<Data_ability> list)
	{
		ability_list = list;
		abilityDatas = new Dictionary<int, BattleAbility>();
		foreach (Data_ability da in ability_list)
		{
			BattleAbility v = new BattleAbility();
			// Dictionary.Add throws if two entries in the list share an action code, so the list
			// must hold at most one entry per action.
			abilityDatas.Add((int)da.action_cd, v);
			// Scans the whole master table for each entry and keeps only the rows for this action.
			List<mst_ability> ablist = Global.master<mst_ability>().list.Where(a => a.action_cd == da.action_cd).ToList();
			// Ascending level order lets the loop below stop at the first row above the player's
			// level.
			ablist.Sort((a, b) => (int)(a.lv - b.lv));
			foreach (mst_ability a in ablist)
			{
				// Levels are cumulative. With da.lv 3 and AtkFixUp rows at levels 1 to 4, each
				// worth 10, rows 1 to 3 add up to 30 and the level 4 row ends the loop.
				if (da.lv < a.lv) break;
				// Codes with no case here are skipped, and each row's param is cast to int before
				// it is added.
				switch (a.ability_cd)
				{
				    case (int)eAbilityCode.HpFixUp:
						v.hpFixUpParam += (int)a.param;
					break;
				    case (int)eAbilityCode.AtkFixUp:
						v.atkFixUpParam += (int)a.param;
					break;
				    case (int)eAbilityCode.DefFixUp:
						v.defFixUpParam += (int)a.param;
					break;
				    case (int)eAbilityCode.UseAtkEnePerCut:
						v.useAtkEnePerCutParam += (int)a.param;
					break;
				    case (int)eAbilityCode.UseDefEnePerCut:
						v.useDefEnePerCutParam += (int)a.param;
					break;
				    case (int)eAbilityCode.RecoverEnePerUp:
						v.recoverEnePerUpParam += (int)a.param;
					break;
				    case (int)eAbilityCode.SkillGaugeFixUp:
						v.skillGaugeFixUpParam += (int)a.param;
						break;
				    case (int)eAbilityCode.ThirdAtkDmgPerUp:
						v.thirdAtkDmgPerUpParam += (int)a.param;
						break;
				    case (int)eAbilityCode.ThirdAtkBreakFixUp:
						v.thirdAtkBreakFixUpParam += (int)a.param;
						break;
				    case (int)eAbilityCode.ThirdAtkChainFixUp:
						v.thirdAtkChainFixUpParam += (int)a.param;
						break;
				    case (int)eAbilityCode.ThirdAtkVPFixUp:
						v.thirdAtkVPFixUpParam += (int)a.param;
						break;
				    case (int)eAbilityCode.SkillDurationPerUp:
						v.skillDurationPerUpParam += (int)a.param;
						break;
				    case (int)eAbilityCode.SkillDamagePerUp:
						v.skillDamagePerUpParam += (int)a.param;
						break;
				}
			}
		}
	}

	public int AppendHp(byte actionCd)
	{
		// An action code with no entry gives no bonus rather than an error.
		int param = 0;
		if (abilityDatas.ContainsKey(actionCd))
		{
			param = abilityDatas[actionCd].hpFixUpParam;
		}
		return param;
	}

	public int AppendAtk(byte actionCd)
	{
		int param = 0;
		if (abilityDatas.ContainsKey(actionCd))
		{
			param = abilityDatas[actionCd].atkFixUpParam;
		}
		return param;
	}

	public int AppendDef(byte actionCd)
	{
		int param = 0;
		if (abilityDatas.ContainsKey(actionCd))
		{
			param = abilityDatas[actionCd].defFixUpParam;
		}
		return param;
	}

	public float CutAtkEnergy(byte actionCd)
	{
		// The stored value is a whole percentage, so 25 becomes 0.25.
		float param = 0.0f;
		if (abilityDatas.ContainsKey(actionCd))
		{
			param = (float)abilityDatas[actionCd].useAtkEnePerCutParam / 100.0f;
		}
		return param;
	}

	public float CutDefEnergy(byte actionCd)
	{
		float param = 0.0f;
		if (abilityDatas.ContainsKey(actionCd))
		{
			param = (float)abilityDatas[actionCd].useDefEnePerCutParam / 100.0f;
		}
		return param;
	}

	public float AppendRecoverEnergy(byte actionCd)
	{
		float param = 0.0f;
		if (abilityDatas.ContainsKey(actionCd))
		{
			param = (float)abilityDatas[actionCd].recoverEnePerUpParam / 100.0f;
		}
		return param;
	}

	public int AppendSkillGaugeUp(byte actionCd)
	{
		int param = 0;
		if (abilityDatas.ContainsKey(actionCd))
		{
			param = abilityDatas[actionCd].skillGaugeFixUpParam;
		}
		return param;
	}

	public float ThirdAtkDamageBoost(byte actionCd)
	{
		float param = 0.0f;
		if (abilityDatas.ContainsKey(actionCd))
		{
			param = (float)abilityDatas[actionCd].thirdAtkDmgPerUpParam / 100.0f;
		}
		return param;
	}

	public int ThirdAtkBreakBoost(byte actionCd)
	{
		int param = 0;
		if (abilityDatas.ContainsKey(actionCd))
		{
			param = abilityDatas[actionCd].thirdAtkBreakFixUpParam;
		}
		return param;
	}

	public int ThirdAtkChainBoost(byte actionCd)
	{
		int param = 0;
		if (abilityDatas.ContainsKey(actionCd))
		{
			param = abilityDatas[actionCd].thirdAtkChainFixUpParam;
		}
		return param;
	}

	public int ThirdAtkViorationPointBoost(byte actionCd)
	{
		int param = 0;
		if (abilityDatas.ContainsKey(actionCd))
		{
			param = abilityDatas[actionCd].thirdAtkVPFixUpParam;
		}
		return param;
	}

	/// <summary>
	/// Uses the same scaling as the other percentage getters, so a stored 150 gives 1.5.
	/// </summary>
	public float AppendSkillDuration(byte actionCd)
	{
		float param = 0.0f;
		if (abilityDatas.ContainsKey(actionCd))
		{
			param = (float)abilityDatas[actionCd].skillDurationPerUpParam / 100.0f;
		}
		return param;
	}

	public float AppendSkillDamageUp(byte actionCd)
	{
		float param = 0.0f;
		if (abilityDatas.ContainsKey(actionCd))
		{
			param = (float)abilityDatas[actionCd].skillDamagePerUpParam / 100.0f;
		}
		return param;
	}
}
