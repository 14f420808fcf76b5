/*
 * Keeps the material cards picked for a base card and derives from them the sell mana, the
 * experience gained, the level the base card would reach and the chance of a skill level-up.
 * Callers set baseCard and fill the material slots with SetMaterialCard or UpdateMaterialCard.
 * They then call Calculcate, which also runs CalcuSkillRate, or Calculate_SellMana, and read the
 * results back from the public properties. Slots may hold null for empty positions, and every
 * calculation skips those. Kill drops the slots and zeroes the counters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;

/// <summary>
/// サブウィンドウからよく呼ばれるメソッド群
/// </summary>
public class SubWindowAccessUtility
{
	public uint level
	{
		get { return _level; }
		set
		{
			_level = value;
		}
	}
	public uint exp
	{
		get { return _exp; }
		set
		{
			_exp = value;
		}
	}
	/// <summary>
	/// Keeps the raw gained experience, while Calculcate reuses exp for the experience still
	/// missing to the next level.
	/// </summary>
	public uint totalExp { get; set; }
	public uint nowExp { get; private set; }
	public uint nextExp { get; private set; }
	public uint nsMana
	{
		get { return _nsMana; }
		set
		{
			_nsMana = value;
		}
	}
	public uint selectCount
	{
		get { return _selectCount; }
		set
		{
			_selectCount = value;
		}
	}
	/// <summary>
	/// Write-only from outside; Calculcate dereferences it unconditionally, so it must be set
	/// before that call.
	/// </summary>
	public Data_card baseCard { private get; set; }
	public List<Data_card> cardList
	{
		get {
			if (_cardList == null)
			{
				// Created lazily as ten null slots, so indexing and SetMaterialCard work before
				// any card has been set.
				_cardList = new List<Data_card>( new Data_card[10]);
			}
			return _cardList;
		}
	}
	/// <summary>
	/// Base chance per skill-matching material before the skill class ratio is applied; it starts
	/// at 0.1.
	/// </summary>
	public double skillLvUpOffset { set { offset = value; } }
	public int skillRate { get; set; }
	private List<Data_card> _cardList;
	private uint _exp;
	private uint _level;
	private uint _nsMana;
	private uint _selectCount;
	private const double ELEMENT_MATCH_BONUS = 1.2;
	public const uint SELL_MANA_BASE = 100;
	private double offset = 0.1;
	public uint limitBreakCnt { get; set; }
	/// <summary>
	/// The slot list is dropped entirely, so the next cardList access recreates ten empty slots.
	/// </summary>
	public void Kill()
	{
		if (_cardList != null)
		{
			_cardList.Clear();
			_cardList.TrimExcess();
			_cardList = null;
		}
		_exp = 0;
		_level = 0;
		_nsMana = 0;
		_selectCount = 0;
		skillRate = 0;
		limitBreakCnt = 0;
	}

	/// <summary>
	/// 素材の最新情報表示
	/// </summary>
	/// <param name="_updateCardList">最新情報リスト</param>
	public void UpdateMaterialCard(List<Data_card> _updateCardList)
	{
		if (_cardList == null)
		{
			return;
		}
		List<Data_card> work = new List<Data_card>();
		for (int i = 0; i < _cardList.Count; i++)
		{
			Data_card card = _cardList[i];
			if (card == null)
			{
				continue;
			}
			// A material survives only if it still appears in the updated list without the
			// favorite flag; cards missing from the update or now favorited fall out.
			foreach (Data_card updateCard in _updateCardList)
			{
				if (card.usr_user_card_id == updateCard.usr_user_card_id)
				{
					if (updateCard.favorite_flag == false)
					{
						Data_card temp = new Data_card();
						temp.CopyFrom(updateCard);
						work.Add(temp);
						break;
					}
				}
			}
		}
		_cardList.Clear();
		// Refills with the surviving copies packed to the front and null padding up to
		// CARD_SELECT_MAX, closing the gaps left by removed cards.
		for (sbyte ii = 0; ii < Configuration.CARD_SELECT_MAX; ii++)
		{
			if (work.Count <= ii)
			{
				_cardList.Add(null);
			}
			else
			{
				Data_card card = new Data_card();
				card.CopyFrom(work[ii]);
				_cardList.Add(card);
			}
		}
	}

	/// <summary>
	/// 素材をセットする。
	/// </summary>
	/// <param name="_materialCardArray">素材カードリスト</param>
	public void SetMaterialCard(Data_card[] _materialCardArray)
	{
		for (sbyte ii = 0; ii < _materialCardArray.Length; ii++)
		{
			Data_card card = _materialCardArray[ii];
			// Reading cardList here creates the slots on first use; existing slots are overwritten
			// in place through CopyFrom, while entries past the current count are appended by
			// reference.
			if (cardList.Count > ii)
			{
				if (card == null) {
					_cardList[ii] = null;
				} else {
					if (_cardList[ii] == null) {
						_cardList[ii] = new Data_card();
					}
					_cardList[ii].CopyFrom(card); 
				}
			}
			else
			{
				_cardList.Add(card);
			}
		}
	}

	/// <summary>
	/// 売却ナカミ計算
	/// </summary>
	public void Calculate_SellMana()
	{
		// Server-set sell_mana wins; otherwise a card adds rarity times 100, so rarity 3 with no
		// sell_mana adds 300.
		nsMana = 0;
		foreach (Data_card var in cardList)
		{
			if (var == null)
			{
				continue;
			}
			else if (var.mst.sell_mana != 0)
			{
				// サーバー側で設定しているカードは設定値通りに表示
				nsMana += var.mst.sell_mana;
			}
			else
			{
				// シリーズを判別して計算
				nsMana += var.mst.rarity * SELL_MANA_BASE;
			}
		}
	}

	/// <summary>
	/// 経験値計算
	/// </summary>
	public void Calculcate()
	{
		exp = 0;
		int count = 0;
		double exp_work = 0.0;
		limitBreakCnt = 0;

		foreach (Data_card card in cardList)
		{
			if (card == null)
			{
				continue;
			}
			else
			{
				exp_work = 0.0;
			}
			// 計算式：経験値＋Ceil（（現レベル－１）＊経験値）
			exp_work = card.mst.material_exp + Math.Ceiling((double)(card.lv - 1) * (double)card.mst.material_exp);

			// エレメント不一致ペナルティしない。
			if (baseCard.mst.element_cd == card.mst.element_cd)
			{
				// With material_exp 100 and lv 5 the formula gives 100 + 400 = 500, and a matching
				// element raises it to 600.
				exp_work *= ELEMENT_MATCH_BONUS;
			}
			// Counts materials that are the same card as the base, stopping at
			// MAX_LIMITBREAK_COUNT.
			if (card.mst_card_id == baseCard.mst_card_id && Configuration.MAX_LIMITBREAK_COUNT > limitBreakCnt) {
				limitBreakCnt++;
			}

			exp += (uint)Math.Ceiling(exp_work);
			count++;
		}

		totalExp = exp;
		// Replaces any earlier sell mana: base level times 100 per material, so level 10 with 3
		// materials gives 3000.
		nsMana = (baseCard.lv * SELL_MANA_BASE) * (uint)count;
		// レベルDB計算
		bool complete = false;
		uint lv = baseCard.lv;
		// Level table rows for the base card's rarity and growth speed, ordered by id; mcl is the
		// current level's row and next the following one.
		List<mst_card_level> mcl_list = Global.master<mst_card_level>().list.Where(n => n.rarity == baseCard.mst.rarity && n.growth_speed_cd == baseCard.mst.growth_speed_cd).ToList();
		mcl_list.Sort((x, y) => { return (int)x.mst_card_level_id - (int)y.mst_card_level_id; });
		mst_card_level mcl = mcl_list.FirstOrDefault(n => n.lv == lv);
		mst_card_level next = mcl_list.FirstOrDefault(n => n.lv == lv + 1);


		if (baseCard.limit_lv <= lv || next == null)
		{
			level = baseCard.limit_lv;
			exp = 0;
			complete = true;
		}
		uint needExp = (next != null) ? next.exp - mcl.exp : 0;
		// baseCard.exp minus mcl.exp is the progress inside the current level, so remainExp is
		// what is still missing after the gain; needing 100 with progress 30 and a gain of 150
		// gives -80.
		int remainExp = (int)(needExp - (exp + baseCard.exp - mcl.exp));
		// With no materials the level stays and exp shows the amount still missing.
		if (!complete && (0 == count))
		{
			level = lv;
			exp = (uint)((remainExp < 0) ? 0 : remainExp);
			nextExp = (next != null) ? needExp : 0;
			complete = true;
		}
		if (!complete)
		{
			exp = (remainExp > 0) ? needExp - (exp + baseCard.exp - mcl.exp) : 0;
			// Each pass climbs one level and adds that level's requirement to the deficit; in the
			// example, a requirement of 120 turns -80 into 40, so exp becomes 40 and the loop
			// ends.
			while (remainExp <= 0)
			{
				lv++;
				mcl = mcl_list.FirstOrDefault(n => n.lv == lv);
				next = mcl_list.FirstOrDefault(n => n.lv == lv + 1);
				if (baseCard.limit_lv <= lv || next == null)
				{
					level = baseCard.limit_lv;
					exp = 0;
					break;
				}
				needExp = next.exp - mcl.exp;
				remainExp = (int)needExp + remainExp;
				if (remainExp > 0)
				{
					exp = (uint)remainExp;
				}
				else
				{
					exp = 0u;
				}
			}
		}
		// Whatever branch ran, level and nextExp are finally taken from lv and needExp.
		level = lv;
		nextExp = needExp;
		CalcuSkillRate();
	}

	/// <summary>
	/// スキル強化確率計算
	/// </summary>
	private void CalcuSkillRate()
	{
		if (baseCard == null ||
			baseCard.mstSkill == null)
		{
			skillRate = 0;
			return;
		}
		// ベースカードのスキルLVが最大なら処理終了
		if (baseCard.skill_lv >= baseCard.mstSkill.max_skill_lv) { return; }
		// A material counts if it shares the base card's skill series, or if it is a Kizuna card
		// with the base card's weapon.
		var sameskillMaterialList = cardList.Where(n => n != null && (n.mstSkill != null && baseCard.mstSkill.skill_series == n.mstSkill.skill_series || n.mst.action_cd == (uint)ActionType.Kizuna && n.mst.weapon_cd == baseCard.mst.weapon_cd));
		if (sameskillMaterialList.Count() == 0)
		{
			skillRate = 0;
			return;
		}
		UtilGetTime getTimeUtil = new UtilGetTime();
		// A campaign entry whose composite_event_cd is 2 scales offset and the Kizuna rate by its
		// up_rate.
		mst_composite_event compositeEvent = getTimeUtil.CompositeCampaignCheck().FirstOrDefault(n => n.composite_event_cd == 2);
		if (compositeEvent != null) {
			offset *= compositeEvent.up_rate;
		}
		double ratePerMaterial = 0.1;
		double rateResult = 1;
		List<double> rateRemainPerMaterial = new List<double>();
		foreach (Data_card material in sameskillMaterialList)
		{
			if (material.mst.action_cd != (uint)ActionType.Kizuna)
			{
				// The skill class ratio scales offset, so a class 2 material on a class 1 base
				// with offset 0.1 gives 0.2.
				ratePerMaterial = (double)material.mstSkill.skill_class / (double)baseCard.mstSkill.skill_class * offset;
			} else {
				mst_skill_lv_up_item_rate skillLvUpData = Global.master<mst_skill_lv_up_item_rate>()[material.mst.rarity];
				ratePerMaterial = skillLvUpData.rate * (compositeEvent != null ? compositeEvent.up_rate : 1);
			}
			rateRemainPerMaterial.Add(1 - ratePerMaterial);
		}
		// The result is one minus the product of each material's miss chance: two materials at 0.1
		// give 1 - 0.81 = 0.19, stored as 19.
		foreach (double remainRate in rateRemainPerMaterial)
		{
			rateResult *= remainRate;
		}
		skillRate = (int)Math.Round((1 - rateResult) * 100);
	}

	/// <summary>
	/// ログ表示
	/// </summary>
	/// <returns>ログ文字列</returns>
	public override string ToString()
	{
		// Debug text listing each slot's user card id or null, followed by the computed values.
		StringBuilder builder = new StringBuilder();
		builder.Append("list : ");
		foreach (Data_card card in cardList)
		{
			if (card == null)
			{
				builder.Append("null, ");
			}
			else
			{
				builder.Append("id = " + card.usr_user_card_id + ", ");
			}
		}
		return builder.ToString() + string.Format("exp={0}, level={1}, nsMana={2}, selectCount={3}]", exp, level, nsMana, selectCount);
	}
}
