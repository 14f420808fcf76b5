/*
 * Builds a deck of up to three main cards from a server record and the player's card list, then
 * derives stats from them and their sub cards. Init resolves each main slot by its card id, leaves
 * every sub group null and computes maxHp. SetSubCard later fills the sub groups from the player's
 * collection but does not rerun CalcMaxHp, so maxHp counts sub cards only after a further
 * CalcMaxHp call. Every sub-stat method counts each sub card at a tenth of its base stat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Data_deck : DataBase
{
	/// <summary>
	/// Number of main slots; sub is indexed by main slot, so it has the same length.
	/// </summary>
	public static readonly int CARD_NUM = 3;

	/// <summary>
	/// Upper limit on cards in one sub group.
	/// </summary>
	public static readonly int CARD_SUB_NUM = 5;

	public ulong usr_user_deck_id
	{
		get;
		set;
	}

	public uint deck_no
	{
		get;
		set;
	}

	public string deck_name
	{
		get;
		set;
	}

	public uint maxHp
	{
		get;
		private set;
	}

	public Data_card[] card
	{
		get;
		set;
	}

	public Data_card[][] sub
	{
		get;
		set;
	}

	public Data_deck(object obj, List<Data_card> cardList)
	{
		this.Init(obj, cardList);
	}

	public Data_deck()
	{
	}

	/// <summary>
	/// SingleOrDefault throws if cardList holds two cards with the same usr_user_card_id.
	/// </summary>
	public void Init(object obj, List<Data_card> cardList)
	{
		base.Init(obj);
		this.usr_user_deck_id = base.getValue<ulong>("usr_user_deck_id");
		this.deck_no = base.getValue<uint>("deck_no");
		this.deck_name = base.getValue<string>("deck_name");
		this.card = new Data_card[Data_deck.CARD_NUM];
		for (int i = 0; i < Data_deck.CARD_NUM; i++)
		{
			string str = "usr_user_card_id";
			int num = i + 1;
			// Keys are numbered from 1, so slot index 0 reads "usr_user_card_id1".
			string name = str + num.ToString();
			if (base.Contains(name))
			{
				ulong id = base.getValue<ulong>(name);
				// The slot gets a new Data_card initialized from the matched card's data, not the
				// list's own instance.
				this.card[i] = new Data_card();
				Data_card data_card = cardList.SingleOrDefault((Data_card c) => c.usr_user_card_id == id);
				if (data_card != null)
				{
					this.card[i].Init(data_card.data);
				}
				else
				{
					// No card with that id, so the slot ends up null, as when the key is absent.
					this.card[i] = data_card;
				}
			}
			else
			{
				this.card[i] = null;
			}
		}
		this.sub = new Data_card[Data_deck.CARD_NUM][];
		for (int j = 0; j < Data_deck.CARD_NUM; j++)
		{
			this.sub[j] = null;
		}
		this.CalcMaxHp();
	}

	/// <summary>
	/// Uses each main card's jewel-adjusted hp plus a tenth of each of its sub cards' defaultHp.
	/// Example: a main hp of 1000 with sub cards of defaultHp 500 and 300 gives 1000 + 50 + 30 =
	/// 1080. The float is truncated only once, at the end.
	/// </summary>
	public void CalcMaxHp()
	{
		this.maxHp = 0u;
		float num = 0f;
		for (int i = 0; i < this.card.Length; i++)
		{
			if (this.card[i] != null)
			{
				num += (float)this.card[i].hp;
				if (this.sub != null)
				{
					if (i < this.sub.Length)
					{
						if (this.sub[i] != null)
						{
							for (int j = 0; j < this.sub[i].Length; j++)
							{
								num += (float)this.sub[i][j].defaultHp * 0.1f;
							}
						}
					}
				}
			}
		}
		this.maxHp = (uint)num;
	}

	public uint GetTotalSubHp()
	{
		if (this.card == null)
		{
			return 0u;
		}
		if (this.sub == null)
		{
			return 0u;
		}
		float num = 0f;
		// Skips null groups; a null card ends the count.
		foreach (Data_card[] array in this.sub)
		{
			if (array == null)
			{
				continue;
			}
			foreach (Data_card data_card in array)
			{
				if (data_card == null)
				{
					return (uint)num;
				}
				num += (float)data_card.defaultHp * 0.1f;
			}
		}
		return (uint)num;
	}

	/// <summary>
	/// Mirrors GetTotalSubHp, over defaultAtk.
	/// </summary>
	public uint GetTotalSubATK()
	{
		if (this.card == null)
		{
			return 0u;
		}
		if (this.sub == null)
		{
			return 0u;
		}
		float num = 0f;
		foreach (Data_card[] array in this.sub)
		{
			if (array == null)
			{
				continue;
			}
			foreach (Data_card data_card in array)
			{
				if (data_card == null)
				{
					return (uint)num;
				}
				num += (float)data_card.defaultAtk * 0.1f;
			}
		}
		return (uint)num;
	}

	/// <summary>
	/// Mirrors GetTotalSubHp, over defaultDef.
	/// </summary>
	public uint CalcTotalSubDef()
	{
		if (this.card == null)
		{
			return 0u;
		}
		if (this.sub == null)
		{
			return 0u;
		}
		float num = 0f;
		foreach (Data_card[] array in this.sub)
		{
			if (array == null)
			{
				continue;
			}
			foreach (Data_card data_card in array)
			{
				if (data_card == null)
				{
					return (uint)num;
				}
				num += (float)data_card.defaultDef * 0.1f;
			}
		}
		return (uint)num;
	}

	/// <summary>
	/// Adds mst.cost for each occupied main slot; sub cards are not counted.
	/// </summary>
	public uint CalculateCost(eCostCalcType _type)
	{
		uint num = 0u;
		for (int i = 0; i < Data_deck.CARD_NUM; i++)
		{
			Data_card data_card = this.card[i];
			if (data_card != null)
			{
				num += data_card.mst.cost;
			}
		}
		return num;
	}

	public uint CalculateCost()
	{
		return this.CalculateCost(eCostCalcType.Single);
	}

	/// <summary>
	/// Totals one slot's sub group and returns 0 when the main slot or its group is empty. Example:
	/// two sub cards of defaultHp 155 give 15.5 + 15.5, which truncates to 31.
	/// </summary>
	public uint GetSubHp(int _index)
	{
		if (this.card == null)
		{
			return 0u;
		}
		if (this.card[_index] == null)
		{
			return 0u;
		}
		if (this.sub == null)
		{
			return 0u;
		}
		if (_index >= this.sub.Length)
		{
			return 0u;
		}
		if (this.sub[_index] == null)
		{
			return 0u;
		}
		float num = 0f;
		foreach (Data_card data_card in this.sub[_index])
		{
			num += (float)data_card.defaultHp * 0.1f;
		}
		return (uint)num;
	}

	public uint GetSubAtk(int _index)
	{
		if (this.card == null)
		{
			return 0u;
		}
		if (this.card[_index] == null)
		{
			return 0u;
		}
		if (this.sub == null)
		{
			return 0u;
		}
		if (_index >= this.sub.Length)
		{
			return 0u;
		}
		if (this.sub[_index] == null)
		{
			return 0u;
		}
		float num = 0f;
		foreach (Data_card data_card in this.sub[_index])
		{
			num += (float)data_card.defaultAtk * 0.1f;
		}
		return (uint)num;
	}

	public uint GetSubDef(int _index)
	{
		if (this.card == null)
		{
			return 0u;
		}
		if (this.card[_index] == null)
		{
			return 0u;
		}
		if (this.sub == null)
		{
			return 0u;
		}
		if (_index >= this.sub.Length)
		{
			return 0u;
		}
		if (this.sub[_index] == null)
		{
			return 0u;
		}
		float num = 0f;
		foreach (Data_card data_card in this.sub[_index])
		{
			num += (float)data_card.defaultDef * 0.1f;
		}
		return (uint)num;
	}

	/// <summary>
	/// Fills sub groups from the player's card list held by the MenuUIRoot singleton, and needs
	/// Init to have created card and sub first. Main slots that share a weapon group take the same
	/// candidate pool.
	/// </summary>
	public void SetSubCard(Action _callback = null)
	{
		List<Data_card> card_list = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.card_list;
		// Marks slots whose sub group is already assigned, so a group is built only once, starting
		// from its lowest slot.
		bool[] array = new bool[Data_deck.CARD_NUM];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = false;
		}
		for (int j = 0; j < this.card.Length; j++)
		{
			if (this.card[j] != null)
			{
				if (!array[j])
				{
					List<int> sameWeaponIdx = new List<int>();
					// Weapon codes of 8 and above form one shared group; codes below 8 match only
					// exactly. Only slots from j onward are scanned, since earlier slots are
					// already marked.
					for (int k = j; k < this.card.Length; k++)
					{
						if (this.card[k] != null)
						{
							if (this.card[j].mst.weapon_cd >= 8)
							{
								if (this.card[k].mst.weapon_cd >= 8)
								{
									sameWeaponIdx.Add(k);
								}
							}
							else if (this.card[j].mst.weapon_cd == this.card[k].mst.weapon_cd)
							{
								sameWeaponIdx.Add(k);
							}
						}
					}
					List<Data_card> list = null;
					if (this.card[j].mst.weapon_cd >= 8)
					{
						list = (from c in card_list
						where c.mst.weapon_cd >= 8
						select c).ToList<Data_card>();
					}
					else
					{
						list = (from c in card_list
						where this.card[j].mst.weapon_cd == c.mst.weapon_cd
						select c).ToList<Data_card>();
					}
					// Removes the main-slot cards themselves from the pool, by user card id, so no
					// card is both main and sub.
					for (int l = 0; l < sameWeaponIdx.Count; l++)
					{
						if (this.card[sameWeaponIdx[l]] != null)
						{
							list = (from c in list
							where c.usr_user_card_id != this.card[sameWeaponIdx[l]].usr_user_card_id
							select c).ToList<Data_card>();
						}
					}
					// Sorting by defaultAtk descending hands out the highest-attack cards first.
					list = (from c in list
					orderby c.defaultAtk descending
					select c).ToList<Data_card>();
					if (sameWeaponIdx.Count < 2)
					{
						int num = (list.Count < Data_deck.CARD_SUB_NUM) ? list.Count : Data_deck.CARD_SUB_NUM;
						this.sub[j] = new Data_card[num];
						for (int m = 0; m < num; m++)
						{
							this.sub[j][m] = list[m];
						}
						array[j] = true;
					}
					else
					{
						// Deals the cards round robin across the group's slots and stops when the
						// slot whose turn it is already has five. Example: slots 0 and 2 with 12
						// candidates alternate 0, 2, 0, 2 until each has five, then the loop
						// breaks.
						int num2 = 0;
						List<Data_card>[] array2 = new List<Data_card>[Data_deck.CARD_NUM];
						for (int n = 0; n < array2.Length; n++)
						{
							array2[n] = new List<Data_card>();
						}
						foreach (Data_card item in list)
						{
							if (array2[sameWeaponIdx[num2]].Count >= Data_deck.CARD_SUB_NUM)
							{
								break;
							}
							array2[sameWeaponIdx[num2]].Add(item);
							num2 = (num2 + 1) % sameWeaponIdx.Count;
						}
						foreach (int num3 in sameWeaponIdx)
						{
							this.sub[num3] = array2[num3].ToArray();
							array[num3] = true;
						}
					}
				}
			}
		}
		// Invoked synchronously once every group is assigned.
		if (_callback != null)
		{
			_callback();
			_callback = null;
		}
	}
}
