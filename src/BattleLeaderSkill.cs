/*
 * Holds the party's leader skills and applies them as percentage bonuses to stats, damage, energy,
 * healing and rewards. Each Calc method scans all skills for the types it handles and matches them
 * by element, weapon, combo count or current HP percent. Most methods sum the matching percentages
 * and scale the input once, so the bonuses add rather than compound. Energy type 56 and the mana
 * and zill methods instead apply each skill in turn. Skills are collected with AddLeaderSkill and
 * are used by every later call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleLeaderSkill
{
	List<mst_leader_skill> lskills;
	
	public BattleLeaderSkill()
	{
		lskills = new List<mst_leader_skill>();
	}

	public void AddLeaderSkill(mst_leader_skill ls)
	{
		lskills.Add(ls);
	}

	// バトル開始直後にリーダースキルのパッシブ効果適応するやつ
	public void StartCalcStatus(List<BattleCard> cardlist)
	{
		// リーダースキルあるか？
		if (lskills == null) return;
		if (lskills.Count == 0) return;

		// 各カードの情報にリーダースキルをかけて初期化する
		foreach (BattleCard card in cardlist)
		{
			// 空だったら考慮しない
			if (card.emptyFlag) continue;
			
			// For each card, matching type 1 HP and type 4 speed percentages are summed, and the
			// card is changed only when a sum is nonzero.
			uint hp_multi_effect = 0;
			uint speed_multi_effect = 0;
			foreach (mst_leader_skill ls in lskills)
			{
				switch (ls.leader_skill_type)
				{
					case 1 :	//leader_skill_type 1:最大HP増加（UPの15%相当の増加量）
						if (CheckContainElement(ls, card.attr))
							hp_multi_effect += ls.param1;
						break;
					case 4 :	// leader_skill_type 4:素早さアップ（UPの15%相当の増加量）
						if (CheckContainElement(ls, card.attr))
							speed_multi_effect += ls.param1;
						break;
				}
			}
			if (hp_multi_effect != 0)
				card.CalcMultiplyHP(hp_multi_effect);
			if (speed_multi_effect != 0)
				card.CalcMultiplySpeed(speed_multi_effect);
		}
	}
	
	/**
	 * 武器タイプでのダメージ上昇（11.
	 **/
	public long CalcAddDamage(long damage, uint weapon_cd)
	{
	    uint upper = 0;
	    foreach (mst_leader_skill ls in lskills)
	    {
	        uint l_type = ls.leader_skill_type;
	        if (l_type == 11)
	        {
				 if (CheckContainWeapon(ls, weapon_cd))
                     upper += ls.param1;
	        }
	    }

	    if (upper != 0)
	    {
			// Damage 200 with 15% in total gives 200 + 30 = 230; the bonus is truncated before it
			// is added.
			damage += (uint)(damage*(long)upper/100.0f);
	    }
	    
	    return damage;
	}
	
	/**
	 * パーティーまたは、味方が一定数以上のコンボ数または最大HPに対する現在HPで攻撃力増加（2,31,51,52）
	 **/
	public float CalcAddAtk(BattlePlayer player, float atk, int combo, byte attr)
	{
		// Current HP as a whole percent, truncated: 450 of 1000 gives 45.
		long hp_per = (long)((float)player.nowHP/(float)player.maxHP * 100);
		uint upper = 0;
		foreach (mst_leader_skill ls in lskills)
		{
			switch (ls.leader_skill_type)
			{
				case 2:
					if (CheckContainElement(ls, attr))
						upper += ls.param1;
		            break;
			        
				case 31:	// 連撃数
					if (combo >= ls.param1)
						upper += ls.param2;
		            break;
			        
				// Both thresholds include the boundary, so at exactly param1 a type 51 and a type
				// 52 skill with that value both apply.
				case 51:	// 以上
					if (hp_per >= ls.param1)
						upper += ls.param2;
		            break;
			        
				case 52:	// 以下
					if (hp_per <= ls.param1)
						upper += ls.param2;
		            break;
			        
				default:
		            break;
		    }
		}

		if (upper != 0)
		{
			// Bonuses add: atk 100 with 20% and 10% gives 130, not 132.
			atk += atk*upper/100.0f;
		}
		    
		return atk;
	}
	
	/**
	 * 味方が一定数以上のコンボ数または最大HPに対する現在HP（55,56）
	 **/
	public float CalcAddEnergy(BattlePlayer player, float energy)
	{
		long hp_per = (long)((float)player.nowHP/(float)player.maxHP * 100);
		uint upper = 0;
		foreach (mst_leader_skill ls in lskills)
		{
			switch (ls.leader_skill_type)
			{
				case 55:	// 以上
					if (hp_per >= ls.param1)
						upper += ls.param2;
					break;
			        
				case 56:	// 以下
					// Type 56 scales energy at once, before type 55's summed bonus: energy 100
					// with a 20% type 56 and a 10% type 55 gives 120, then 132.
					if (hp_per <= ls.param1)
						energy += energy * ls.param2/100.0f;
					break;
			        
				default:
					break;
		    }
		}

		if (upper != 0)
		{
		    energy += energy * upper/100.0f;
		}
		    
		return energy;
	}
	
	/**
	 * パーティーまたは、味方が一定数以上のコンボ数または最大HPに対する現在HPで防御力増加（3,53,54）
	 **/
	public float CalcAddDef(BattlePlayer player, float def, byte attr)
	{
		long hp_per = (long)((float)player.nowHP/(float)player.maxHP * 100);
		uint upper = 0;
		foreach (mst_leader_skill ls in lskills)
		{
			switch (ls.leader_skill_type)
			{
				case 3:	// 対象の属性
					if (CheckContainElement(ls, attr))
						upper += ls.param1;
					break;
			        
				case 53:	// 以上
					if (hp_per >= ls.param1)
						upper += ls.param2;
					break;
			        
				case 54:	// 以下
					if (hp_per <= ls.param1)
						upper += ls.param2;
					break;
			        
				default:
					break;
			}
		}

		if (upper != 0)
		{
			def += def*upper/100.0f;
		}
		    
		return def;
	}
	
	/**
	 * ダメージによるHP回復（41）　死亡時HP回復（42）
	 **/
	public void RecoveryHP(BattlePlayer player, long damage, bool isDead)
	{
		uint upper = 0;
		uint upper2 = 0;
		foreach (mst_leader_skill ls in lskills)
		{
			switch (ls.leader_skill_type)
			{
				case 41:
				    upper += ls.param1;
					 break;
			        
				case 42:
					if (isDead)
						upper2 += ls.param1;
					break;
			        
				default:
					break;
			}
		}

		if (upper != 0)
		{
			// Type 41 heals a share of the damage passed in on every call (500 damage at 10% heals
			// 50); type 42 heals a share of max HP only when isDead is true.
			long recovery_hp = (long)(damage * ((float)upper/100.0f));
			player.RecoveryHP(recovery_hp);
		}
		    
		if (upper2 != 0)
		{
			long recovery_hp = (long)(player.maxHP * ((float)upper2/100.0f));
			player.RecoveryHP(recovery_hp);
		}
	}

	/**
	 * ダメージ軽減（21）
	 **/
	public long CalcReceiveDamage(long damage, byte attr)
	{
		long result = damage;
	    uint upper = 0;
	    foreach (mst_leader_skill ls in lskills)
	    {
	        uint l_type = ls.leader_skill_type;
	        if (l_type == 21)
	        {
	            if (CheckContainElement(ls, attr))
	                upper += ls.param1;
	        }
	    }

	    if (upper != 0)
	    {
	        // The reduction is truncated: 1000 damage with 25% in total becomes 750.
	        result -= (long)(result*upper/100.0f);
	    }
	    
	    return result;
	}
	
	public uint CalcAddMana(uint mana)
	{
	    foreach (mst_leader_skill ls in lskills)
	    {
	        uint l_type = ls.leader_skill_type;
	        if (l_type == 61)	// カスマ付与量アップ
	        {
	            // Each skill multiplies the running total, so two 10% skills turn 100 into 110 and
	            // then 121.
	            mana += (uint)((float)mana * ls.param1/100.0f);
	        }
	    }
	    
	    return mana;
	}
	
	public uint CalcAddZill(uint zill)
	{
	    foreach (mst_leader_skill ls in lskills)
	    {
	        uint l_type = ls.leader_skill_type;
	        if (l_type == 62)	// ジル付与量アップ
	        {
	            // Type 62 compounds the same way as mana.
	            zill += (uint)((float)zill * ls.param1/100.0f);
	        }
	    }
	    
	    return zill;
	}
	
	private bool CheckContainElement(mst_leader_skill ls, byte attr)
	{
		// An element matches only when it equals element_cd exactly.
		if (attr == ls.element_cd)
			return true;
		
		return false;
	}

	private bool CheckContainWeapon(mst_leader_skill ls, uint weapon_cd)
	{
		// A weapon matches when weapon_cd is in the skill's weapon_cds list.
		return ls.weapon_cds.Contains(weapon_cd);   
	}
}
