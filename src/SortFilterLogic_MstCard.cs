/*
 * Filters and sorts a copy of a master-card list. The constructor copies the input, the base
 * LogicStart removes cards whose element or weapon flag does not match the chosen masks, and Sort
 * dispatches on the sort type. Every group sort follows one pattern: build the ordered group keys;
 * for each key, collect the matching cards into one slot through SetSortData and remove them from
 * editCardList; then let SortEnd concatenate the slots. Within each slot, SortEnd orders by
 * element, weapon and descending rarity, while card id and unlisted sort types order by sort_no
 * directly.
 */
using System.Collections.Generic;
using System.Linq;
using System;

public class SortFilterLogic_MstCard : SortFilterLogicBase<mst_card> 
{
	public SortFilterLogic_MstCard(List<mst_card> _mstCardList)
	{
		// Copies into a new list so that filtering and sorting never change the caller's list.
		this.editCardList = new List<mst_card>(_mstCardList.ToArray());
	}
	
	protected override void ElementFilter(eElementFilterBit _elementBit)
	{
		// Keeps a card only when Util.IsBit matches its element flag from GetElementBit against
		// the mask.
		this.editCardList.RemoveAll(n => !Util.IsBit((uint)_elementBit, GetElementBit(n.element_cd)));
	}
	protected override void WeaponFilter(eWeaponFilterBit _weaponBit)
	{
		// The same test for the card's weapon flag from GetWeaponBit.
		this.editCardList.RemoveAll(n => !Util.IsBit((uint)_weaponBit, GetWeaponBit(n.weapon_cd)));
	}

	protected override void Sort(eElementFilterBit _elementBit, eWeaponFilterBit _weaponBit, eSortType _eSort)
	{
		switch(_eSort)
		{
		case eSortType.Element :
			this.ElementSort(_elementBit);
			break;
		case eSortType.Weapon:
			this.WeaponSort(_weaponBit);
			break;
		case eSortType.Rarity:
			this.RaritySort();
			break;
		case eSortType.Cost:
			this.CostSort();
			break;
		case eSortType.Hp:
			this.HpSort();
			break;
		case eSortType.Atk:
			this.AtkSort();
			break;
		case eSortType.Def:
			this.DefSort();
			break;
		case eSortType.Card_Id:
			// Sorts by sort_no ascending, without grouping.
			this.editCardList.Sort(CardIdComp);
			break;
		// Any type without its own case falls back to sort_no order.
		default:
			this.editCardList.Sort(CardIdComp);
			break;
		}
	}

	protected override void ElementSort(eElementFilterBit _elementBit)
	{
		uint elementBitCount = 0;
		// One slot per code in the mask, in ElementBitCount's order; that order becomes the group
		// order in the result.
		Configuration.eAttrCd[] elementBitArray = this.ElementBitCount(_elementBit);

		List<mst_card>[] eTmpListArray = new List<mst_card>[elementBitArray.Length];

		foreach(Configuration.eAttrCd _attrCd in elementBitArray)
		{
			// This query is deferred and is enumerated inside SetSortData, before the RemoveAll
			// below; running the RemoveAll first would leave every group empty.
			IEnumerable<mst_card> cardEnamerable = from n in this.editCardList where n != null && n.element_cd == (int)_attrCd select n;

			this.SetSortData(eTmpListArray, cardEnamerable, (int)elementBitCount);
			
			// Removing the matched cards shrinks the list scanned for the next code.
			this.editCardList.RemoveAll(n => n.element_cd == (int)_attrCd);
			
			elementBitCount ++;
		}
		this.SortEnd (eTmpListArray);
	}

	protected override void WeaponSort(eWeaponFilterBit _weaponBit)
	{
		int bitCount = 0;
		// The same grouping as ElementSort, keyed by weapon code in WeaponBitCount's order.
		Configuration.eWeaponCd[] weaponBitArray = this.WeaponBitCount(_weaponBit);
		
		List<mst_card>[] eTmpListArray = new List<mst_card>[weaponBitArray.Length];
		
		foreach(Configuration.eWeaponCd _weaponCd in weaponBitArray)
		{
			IEnumerable<mst_card> cardEnamerable = from n in this.editCardList where n != null && n.weapon_cd == (int)_weaponCd select n;
			
			this.SetSortData(eTmpListArray, cardEnamerable, bitCount);
			this.editCardList.RemoveAll(n => n.weapon_cd == (int)_weaponCd);
			
			bitCount ++;
		}
		this.SortEnd (eTmpListArray);
	}

	protected override void RaritySort()
	{
		// Collects distinct rarity values in first-seen order.
		List<uint> eRarityBit = new List<uint>();
		
		foreach(mst_card _card in this.editCardList)
		{
			if(eRarityBit.Contains(_card.rarity))
			{
				continue;
			}
			else
			{
				eRarityBit.Add(_card.rarity);
			}
		}
		
		// Sorted descending, so the highest-rarity group comes first: rarities 3, 5, 3, 4 give
		// keys 5, 4, 3.
		eRarityBit.Sort((uint x, uint y) => y.CompareTo(x));
		
		// An empty list yields a zero-length array, and SortEnd then leaves editCardList empty.
		List<mst_card>[] eTmpListArray = new List<mst_card>[eRarityBit.Count];

		int bitCount = 0;
		
		foreach(uint _rarity in eRarityBit)
		{
			IEnumerable<mst_card> cardEnamerable = from n in this.editCardList where n != null && n.rarity == _rarity select n;

			this.SetSortData(eTmpListArray, cardEnamerable, bitCount);
			this.editCardList.RemoveAll(n => n.rarity == _rarity);
			
			bitCount ++;
		}
		this.SortEnd (eTmpListArray);
	}

	protected override void CostSort()
	{
		// The same scheme as RaritySort, keyed on cost, with the highest cost first.
		List<uint> eCostBit = new List<uint>();

		foreach(mst_card _card in this.editCardList)
		{
			if(eCostBit.Contains(_card.cost))
			{
				continue;
			}
			else
			{
				eCostBit.Add(_card.cost);
			}
		}

		eCostBit.Sort((uint x, uint y) => y.CompareTo(x));

		List<mst_card>[] eTmpListArray = new List<mst_card>[eCostBit.Count];

		int bitCount = 0;

		foreach(uint _cost in eCostBit)
		{
			IEnumerable<mst_card> cardEnamerable = from n in this.editCardList where n != null && n.cost == _cost select n;

			this.SetSortData(eTmpListArray, cardEnamerable, bitCount);
			this.editCardList.RemoveAll(n => n.cost == _cost);

			bitCount ++;
		}
		this.SortEnd (eTmpListArray);
	}
	
	protected override void HpSort()
	{
		// Groups by init_hp, with the highest value first.
		List<uint> eHpBit = new List<uint>();
		
		foreach(mst_card _card in this.editCardList)
		{
			if(eHpBit.Contains(_card.init_hp))
			{
				continue;
			}
			else
			{
				eHpBit.Add(_card.init_hp);
			}
		}
		
		eHpBit.Sort((uint x, uint y) => y.CompareTo(x));
		
		List<mst_card>[] eTmpListArray = new List<mst_card>[eHpBit.Count];
		
		int bitCount = 0;
		
		foreach(uint _hp in eHpBit)
		{
			IEnumerable<mst_card> cardEnamerable = from n in this.editCardList where n != null && n.init_hp == _hp select n;
			
			this.SetSortData(eTmpListArray, cardEnamerable, bitCount);
			this.editCardList.RemoveAll(n => n.init_hp == _hp);
			
			bitCount ++;
		}
		this.SortEnd (eTmpListArray);
	}

	protected override void AtkSort()
	{
		// Groups by init_atk, with the highest value first.
		List<uint> eAtkBit = new List<uint>();
		
		foreach(mst_card _card in this.editCardList)
		{
			if(eAtkBit.Contains(_card.init_atk))
			{
				continue;
			}
			else
			{
				eAtkBit.Add(_card.init_atk);
			}
		}
		
		eAtkBit.Sort((uint x, uint y) => y.CompareTo(x));
		
		List<mst_card>[] eTmpListArray = new List<mst_card>[eAtkBit.Count];
		
		int bitCount = 0;
		
		foreach(uint _atk in eAtkBit)
		{
			IEnumerable<mst_card> cardEnamerable = from n in this.editCardList where n != null && n.init_atk == _atk select n;
			
			this.SetSortData(eTmpListArray, cardEnamerable, bitCount);
			this.editCardList.RemoveAll(n => n.init_atk == _atk);
			
			bitCount ++;
		}
		this.SortEnd (eTmpListArray);
	}
	
	protected override void DefSort()
	{
		List<uint> eDefBit = new List<uint>();
		
		foreach(mst_card _card in this.editCardList)
		{
			if(eDefBit.Contains(_card.init_def))
			{
				continue;
			}
			else
			{
				eDefBit.Add(_card.init_def);
			}
		}
		
		// With zero or one key the order is already fixed, so the sort is skipped; otherwise the
		// highest init_def comes first, as in the other stat sorts.
		if(eDefBit.Count > 1)
		{
			eDefBit.Sort((uint x, uint y) => y.CompareTo(x));
		}
		
		List<mst_card>[] eTmpListArray = new List<mst_card>[eDefBit.Count];
		
		int bitCount = 0;
		
		foreach(uint _def in eDefBit)
		{
			IEnumerable<mst_card> cardEnamerable = from n in this.editCardList where n != null && n.init_def == _def select n;
			
			this.SetSortData(eTmpListArray, cardEnamerable, bitCount);
			this.editCardList.RemoveAll(n => n.init_def == _def);
			
			bitCount ++;
		}
		this.SortEnd (eTmpListArray);
	}

	/// <summary>
	/// Fills a slot only when the query yields at least one non-null card; otherwise the slot stays
	/// null and SortEnd skips it. An existing slot is replaced with a fresh list. Count and the
	/// list constructor each enumerate the deferred query, so both run before the caller's
	/// RemoveAll.
	/// </summary>
	protected override void SetSortData(List<mst_card>[] _listArray, IEnumerable<mst_card> _cardEnamerable, int _index)
	{
		if(_cardEnamerable != null && _cardEnamerable.Count(n => n != null) > 0)
		{
			if(_listArray[_index] == null)
			{
				_listArray[_index] = new List<mst_card>(_cardEnamerable);
			}
			else
			{
				_listArray[_index].Clear ();
				_listArray[_index] = null;
				_listArray[_index] = new List<mst_card>(_cardEnamerable);
			}
			_listArray[_index].TrimExcess ();
		}
	}

	protected override int CardIdComp(mst_card _x, mst_card _y)
	{
		// Orders by sort_no ascending.
		return this.DataComp<ulong>(_x.sort_no, _y.sort_no);
	}

	/// <summary>
	/// Breaks ties within a group by element code ascending, then weapon code ascending, then
	/// rarity descending. For example, two cards with equal element and weapon and rarities 3 and 5
	/// put the rarity-5 card first.
	/// </summary>
	protected override int LogicComp (mst_card _a, mst_card _b)
	{
		int result;
		
		result = this.DataComp<byte>(_a.element_cd, _b.element_cd);
		if(result != 0){return result;}

		result = this.DataComp<byte>(_a.weapon_cd, _b.weapon_cd);
		if(result != 0){return result;}
		
		result = this.DataComp<uint>(_a.rarity, _b.rarity, true);
		
		return result;
	}
}
