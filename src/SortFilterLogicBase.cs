/*
 * Provides the shared filter-and-sort engine for card lists. LogicStart first narrows editCardList
 * with the subclass's element and weapon filters, then calls the subclass's Sort. In the card
 * subclass, Sort splits the remaining cards into ordered groups, fills an array of lists through
 * SetSortData and hands it to SortEnd, which rebuilds editCardList. The bit helpers translate
 * between element or weapon codes and filter flag values, in both directions. SortFilterGroup
 * bundles a sort type with raw masks that its accessors cast to the flag enums.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// Keeps the masks as plain uint; GetElementBit and GetWeaponBit cast them to the flag enums
/// without checking which bits are set.
/// </summary>
public struct SortFilterGroup
{
	public eSortType sortType;
	public uint elementBit;
	public uint weaponBit;

	public eElementFilterBit GetElementBit()
	{
		return (eElementFilterBit)elementBit;
	}

	public eWeaponFilterBit GetWeaponBit()
	{
		return (eWeaponFilterBit)weaponBit;
	}
}

public abstract class SortFilterLogicBase<T>  where T : DataBase
{
	/// <summary>
	/// Exposes the working list itself, not a copy, so callers see every later filter, sort or
	/// Kill; after Kill it returns null.
	/// </summary>
	public List<T> cardList{get{return this.editCardList;}}
	
	protected List<T> editCardList;

	protected abstract void ElementFilter(eElementFilterBit _elementBit);
	protected abstract void WeaponFilter(eWeaponFilterBit _weaponBit);
	/// <summary>
	/// The element filter runs before the weapon filter, and both remove cards from editCardList in
	/// place.
	/// </summary>
	protected void Filter(eElementFilterBit _elementBit, eWeaponFilterBit _weaponBit)
	{
		this.ElementFilter(_elementBit);
		this.WeaponFilter(_weaponBit);
	}

	protected abstract void Sort(eElementFilterBit _elementBit, eWeaponFilterBit _weaponBit, eSortType _eSort);
	protected abstract int LogicComp(T _a, T _b);

	/// <summary>
	/// Ascending by default; _isCompBig swaps the operands to give descending order. For example,
	/// a=3 and b=5 give a negative result normally (3 first) and a positive one with _isCompBig (5
	/// first).
	/// </summary>
	protected int DataComp<U>(U _a, U _b, bool _isCompBig = false) where U : IComparable
	{
		return (_isCompBig)? _b.CompareTo(_a) : _a.CompareTo(_b);
	}

	protected abstract void SetSortData(List<T>[] _listArray, IEnumerable<T> _cardEnamerable, int _index);
	protected abstract void ElementSort(eElementFilterBit _elementBit);
	/// <summary>
	/// Rebuilds editCardList from the groups in array order. Null slots are skipped, and each group
	/// with two or more cards is ordered by LogicComp before it is appended. Group order is
	/// therefore the primary key, and LogicComp breaks ties. Because the list is cleared first,
	/// cards not placed in any group are absent from the result.
	/// </summary>
	protected void SortEnd(List<T>[] _listArray)
	{
		this.editCardList.Clear();

		foreach(List<T> tmpList in _listArray)
		{
			if(tmpList == null) {continue;}

			if(tmpList.Count > 1)
			{
				tmpList.Sort(LogicComp);
			}
			
			this.editCardList.AddRange(tmpList.ToArray());
		}
	}

	/// <summary>
	/// Filters must run before sorting, because the sorts build their groups from whatever remains
	/// in editCardList.
	/// </summary>
	public void LogicStart(eElementFilterBit _elementBit, eWeaponFilterBit _weaponBit, eSortType _eSort)
	{
		this.Filter(_elementBit, _weaponBit);
		this.Sort(_elementBit, _weaponBit, _eSort);
	}

	protected abstract void WeaponSort(eWeaponFilterBit _weaponBit);
	protected abstract void RaritySort();
	protected abstract void CostSort();
	protected virtual void DateTimeSort(){}
	protected virtual void LevelSort(){}
	protected virtual void HpSort(){}
	protected virtual void AtkSort(){}
	protected virtual void DefSort(){}
	protected abstract int CardIdComp(T _x, T _y);

	#region Data作成
	/// <summary>
	/// Maps a weapon code to its filter flag. AttackShield and Shield both give 192, which is flags
	/// 64 and 128 combined, and unknown codes give 0.
	/// </summary>
	public uint GetWeaponBit(int _index)
	{
		switch((Configuration.eWeaponCd)_index)
		{
		case Configuration.eWeaponCd.None: 
			return 1u;
		case Configuration.eWeaponCd.Sword: 
			return 2u;
		case Configuration.eWeaponCd.Axe: 
			return 4u;
		case Configuration.eWeaponCd.Spear: 
			return 8u;
		case Configuration.eWeaponCd.Longsword: 
			return 16u;
		case Configuration.eWeaponCd.Bow: 
			return 32u;
		case Configuration.eWeaponCd.AttackShield: 
		case Configuration.eWeaponCd.Shield:
			return 192u;
		case Configuration.eWeaponCd.Cane:
			return 256u;
		case Configuration.eWeaponCd.Enhance:
			return 512u;
		case Configuration.eWeaponCd.Jamming:
			return 1024u;
		case Configuration.eWeaponCd.heal:
			return 2048u;
		default:		
			return 0u;
		}
	}
	/// <summary>
	/// Blank, Metal, Gold and None all share flag 32, so a single filter choice covers all four;
	/// unknown codes give 0.
	/// </summary>
	public uint GetElementBit(int _index)
	{
		switch((Configuration.eAttrCd)_index)
		{
		case Configuration.eAttrCd.Fire: 
			return 1u;
		case Configuration.eAttrCd.Water: 
			return 2u;
		case Configuration.eAttrCd.Wind: 
			return 4u;
		case Configuration.eAttrCd.Light: 
			return 8u;
		case Configuration.eAttrCd.Dark: 
			return 16u;
		case Configuration.eAttrCd.Blank: 
		case Configuration.eAttrCd.Metal:
		case Configuration.eAttrCd.Gold:
		case Configuration.eAttrCd.None:
			return 32u;
		default:		
			return 0u;
		}
	}

	/// <summary>
	/// The inverse of GetElementBit: lists the codes selected by the mask in a fixed order, Fire
	/// through Dark, then the four codes under flag 32. For example, mask 5 (1 and 4) gives [Fire,
	/// Wind]. The array length sets how many groups the element sort builds.
	/// </summary>
	protected Configuration.eAttrCd[] ElementBitCount(eElementFilterBit _bit)
	{
		List<Configuration.eAttrCd> eTmpAttrCdList = new List<Configuration.eAttrCd>();
	
		if(Util.IsBit((uint)_bit, 1u))	{eTmpAttrCdList.Add(Configuration.eAttrCd.Fire);}
		if(Util.IsBit((uint)_bit, 2u))	{eTmpAttrCdList.Add(Configuration.eAttrCd.Water);}
		if(Util.IsBit((uint)_bit, 4u))	{eTmpAttrCdList.Add(Configuration.eAttrCd.Wind);}
		if(Util.IsBit((uint)_bit, 8u))	{eTmpAttrCdList.Add(Configuration.eAttrCd.Light);}
		if(Util.IsBit((uint)_bit, 16u))	{eTmpAttrCdList.Add(Configuration.eAttrCd.Dark);}
		if(Util.IsBit((uint)_bit, 32u))
		{
			eTmpAttrCdList.Add(Configuration.eAttrCd.Metal);
			eTmpAttrCdList.Add(Configuration.eAttrCd.Gold);
			eTmpAttrCdList.Add(Configuration.eAttrCd.None);
			eTmpAttrCdList.Add(Configuration.eAttrCd.Blank);
		}

		return eTmpAttrCdList.ToArray();
	}
	/// <summary>
	/// The weapon counterpart: codes follow the order of the flag values, and the 192 check adds
	/// both shield codes together.
	/// </summary>
	protected Configuration.eWeaponCd[] WeaponBitCount(eWeaponFilterBit _bit)
	{
		List<Configuration.eWeaponCd> eTmpWeaponCdList = new List<Configuration.eWeaponCd>();

		if(Util.IsBit((uint)_bit, 1u)) {eTmpWeaponCdList.Add(Configuration.eWeaponCd.None);}
		if(Util.IsBit((uint)_bit, 2u)) {eTmpWeaponCdList.Add(Configuration.eWeaponCd.Sword);}
		if(Util.IsBit((uint)_bit, 4u)) {eTmpWeaponCdList.Add(Configuration.eWeaponCd.Axe);}
		if(Util.IsBit((uint)_bit, 8u)) {eTmpWeaponCdList.Add(Configuration.eWeaponCd.Spear);}
		if(Util.IsBit((uint)_bit, 16u)) {eTmpWeaponCdList.Add(Configuration.eWeaponCd.Longsword);}
		if(Util.IsBit((uint)_bit, 32u)) {eTmpWeaponCdList.Add(Configuration.eWeaponCd.Bow);}
		if(Util.IsBit((uint)_bit, 192u))
		{
			eTmpWeaponCdList.Add(Configuration.eWeaponCd.AttackShield);
			eTmpWeaponCdList.Add(Configuration.eWeaponCd.Shield);
		}
		if(Util.IsBit((uint)_bit, 256u)) {eTmpWeaponCdList.Add(Configuration.eWeaponCd.Cane);}
		if(Util.IsBit((uint)_bit, 512u)) {eTmpWeaponCdList.Add(Configuration.eWeaponCd.Enhance);}
		if(Util.IsBit((uint)_bit, 1024u)) {eTmpWeaponCdList.Add(Configuration.eWeaponCd.Jamming);}
		if(Util.IsBit((uint)_bit, 2048u)) {eTmpWeaponCdList.Add(Configuration.eWeaponCd.heal);}
		
		return eTmpWeaponCdList.ToArray();
	}
	#endregion

	/// <summary>
	/// Releases the working list; afterwards cardList returns null, so this object is not meant to
	/// be sorted again.
	/// </summary>
	public void Kill()
	{
		if(this.editCardList != null)
		{
			this.editCardList.Clear();
			this.editCardList.TrimExcess();
			this.editCardList = null;
		}
	}
}
