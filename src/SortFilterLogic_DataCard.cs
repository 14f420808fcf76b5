/*
 * Filters and sorts a working copy of the player's Data_card list for SortFilterLogicBase. The
 * constructor copies the caller's list. The filter overrides drop cards whose element or weapon
 * bit is missing from the given mask, and Sort dispatches on eSortType. Most sorts build buckets:
 * they collect the distinct values present and order them, descending for numbers and dates. For
 * each value, they copy the matching cards into one list via SetSortData and remove them from
 * editCardList, then hand the bucket array to SortEnd. Card_Id instead sorts editCardList in place
 * with CardIdComp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SortFilterLogic_DataCard : SortFilterLogicBase<Data_card>
{
    /// <summary>
    /// The caller's list is copied, so RemoveAll and Sort on editCardList leave it untouched; the
    /// Data_card objects themselves are shared.
    /// </summary>
    public SortFilterLogic_DataCard(List<Data_card> _myCardList)
    {
        if (editCardList != null)
        {
            editCardList.Clear();
            editCardList = null;
        }

        //編集用のリスト生成
        editCardList = new List<Data_card>(_myCardList);

        //キャパシティ削る
        editCardList.TrimExcess();
    }

    /// <summary>
    /// Keeps only the cards whose mst.element_cd maps, through GetElementBit, to a bit set in the
    /// mask.
    /// </summary>
    protected override void ElementFilter(eElementFilterBit _elementBit)
    {
        editCardList.RemoveAll((n) => { return !Util.IsBit((uint)_elementBit, GetElementBit(n.mst.element_cd)); });
    }

    /// <summary>
    /// Keeps only the cards whose mst.weapon_cd maps, through GetWeaponBit, to a bit set in the
    /// mask.
    /// </summary>
    protected override void WeaponFilter(eWeaponFilterBit _weaponBit)
    {
        editCardList.RemoveAll((n) => { return !Util.IsBit((uint)_weaponBit, GetWeaponBit(n.mst.weapon_cd)); });
    }

    /// <summary>
    /// Any eSortType without a case of its own falls back to ElementSort.
    /// </summary>
    protected override void Sort(eElementFilterBit _elementBit,eWeaponFilterBit _weaponBit, eSortType _eSort)
    {
        switch (_eSort)
        {
            case eSortType.Element:
                ElementSort(_elementBit);
                break;
            case eSortType.Weapon:
                WeaponSort(_weaponBit);
                break;
            case eSortType.Rarity:
                RaritySort();
                break;
            case eSortType.Cost:
                CostSort();
                break;
            case eSortType.GetDate:
                DateTimeSort();
                break;
            case eSortType.Level:
                LevelSort();
                break;
            case eSortType.Hp:
                HpSort();
                break;
            case eSortType.Atk:
                AtkSort();
                break;
            case eSortType.Def:
                DefSort();
                break;
            case eSortType.Card_Id:
                // This is the only in-place sort: it builds no buckets and does not call SortEnd.
                editCardList.Sort(CardIdComp);
                break;
            default:
                ElementSort(_elementBit);
                break;
        }
    }

    /// <summary>
    /// Buckets follow the order in which ElementBitCount returns the attributes for the mask. Cards
    /// whose element is not in that array are still in editCardList after the loop.
    /// </summary>
    protected override void ElementSort(eElementFilterBit _elementBit)
    {
        Configuration.eAttrCd[] elementArray = ElementBitCount(_elementBit);

        List<Data_card>[] sortList = new List<Data_card>[elementArray.Length];

        int index = 0;

        IEnumerable<Data_card> query = null;

        foreach (var element in elementArray)
        {
            Configuration.eAttrCd attr = element;
            // Where is lazy, so SetSortData must copy the matches into a list before RemoveAll
            // deletes them. Swapping those two steps would leave every bucket empty.
            query = editCardList.Where((n) => { return n != null && n.mst.element_cd == (int)attr; });

            SetSortData(sortList, query, index);
            // Removing each bucket's cards shrinks the list that later queries have to scan.
            editCardList.RemoveAll((n) => { return n.mst.element_cd == (int)attr; });
            index++;
        }

        SortEnd(sortList);
    }

    /// <summary>
    /// Uses the same bucket scheme as ElementSort, keyed on mst.weapon_cd, in the order
    /// WeaponBitCount returns.
    /// </summary>
    protected override void WeaponSort(eWeaponFilterBit _weaponBit)
    {
        Configuration.eWeaponCd[] weaponArray = WeaponBitCount(_weaponBit);

        List<Data_card>[] sortList = new List<Data_card>[weaponArray.Length];

        int index = 0;

        IEnumerable<Data_card> query = null;

        foreach (var weapon in weaponArray)
        {
            Configuration.eWeaponCd wep = weapon;

            query = editCardList.Where((n) => { return n != null && n.mst.weapon_cd == (int)wep; });

            SetSortData(sortList, query, index);
            editCardList.RemoveAll((n) => { return n.mst.weapon_cd == (int)wep; });
            index++;
        }
        SortEnd(sortList);
    }

    /// <summary>
    /// For example, rarities 3, 5, 3, 4 give the distinct list 3, 5, 4, sorted to 5, 4, 3, so
    /// sortList[0] holds every rarity-5 card. Within a bucket, cards keep their order from
    /// editCardList.
    /// </summary>
    protected override void RaritySort()
    {
        List<uint> rarityList = new List<uint>();

        foreach (var card in editCardList)
        {
            if (rarityList.Contains(card.mst.rarity))
                continue;

            rarityList.Add(card.mst.rarity);
        }
        // y.CompareTo(x) reverses the usual order, so the highest value comes first.
        rarityList.Sort((x, y) => y.CompareTo(x));

        List<Data_card>[] sortList = new List<Data_card>[rarityList.Count];

        int index = 0;

        IEnumerable<Data_card> query = null;

        foreach (var rarity in rarityList)
        {
            uint r = rarity;
            query = editCardList.Where((n) => { return n != null && n.mst.rarity == r; });

            SetSortData(sortList, query, index);
            editCardList.RemoveAll((n) => { return n.mst.rarity == r; });
            index++;
        }
        SortEnd(sortList);
    }

    protected override void CostSort()
    {
        List<uint> costList = new List<uint>();

        foreach (var card in editCardList)
        {
            if (costList.Contains(card.mst.cost))
                continue;

            costList.Add(card.mst.cost);
        }
        costList.Sort((x, y) => y.CompareTo(x));

        List<Data_card>[] sortList = new List<Data_card>[costList.Count];

        int index = 0;

        IEnumerable<Data_card> query = null;

        foreach (var cost in costList)
        {
            // SetSortData enumerates the query within this same iteration, so it reads the current
            // cost.
            uint c = cost;//無理矢理クロージャ対策
            query = editCardList.Where((n) => { return n != null && n.mst.cost == c; });

            SetSortData(sortList, query, index);
            editCardList.RemoveAll((n) => { return n.mst.cost == c; });
            index++;
        }

        SortEnd(sortList);
    }

    /// <summary>
    /// Two dates count as equal only when CompareTo returns 0, meaning the same tick count. The
    /// newest date comes first.
    /// </summary>
    protected override void DateTimeSort()
    {
        List<DateTime> dateTimeList = new List<DateTime>();

        foreach (var card in editCardList)
        {
            // Distinctness is checked by scanning the whole list for each card, so this pass grows
            // with the square of the card count.
            if (dateTimeList.Where((n) => { return n.CompareTo(card.get_date) == 0; }).Count() > 0)
                continue;

            dateTimeList.Add(card.get_date);
        }
        dateTimeList.Sort((x, y) => y.CompareTo(x));

        List<Data_card>[] sortList = new List<Data_card>[dateTimeList.Count];

        int index = 0;

        IEnumerable<Data_card> query = null;

        foreach (var dateTime in dateTimeList)
        {
            DateTime dt = dateTime;
            query = editCardList.Where((n) =>{ return n != null && n.get_date.CompareTo(dt) == 0; });

            SetSortData(sortList, query, index);
            editCardList.RemoveAll((n) => { return n.get_date.CompareTo(dt) == 0; });
            index++;
        }

        SortEnd(sortList);
    }

    /// <summary>
    /// Buckets by the card's own lv rather than a master field, highest level first.
    /// </summary>
    protected override void LevelSort()
    {
        List<uint> levelList = new List<uint>();

        foreach (var card in editCardList)
        {
            if (levelList.Contains(card.lv))
                continue;

            levelList.Add(card.lv);
        }
        levelList.Sort((x, y) => y.CompareTo(x));

        List<Data_card>[] sortList = new List<Data_card>[levelList.Count];

        int index = 0;

        IEnumerable<Data_card> query = null;

        foreach (var lv in levelList)
        {
            uint _lv = lv;
            query = editCardList.Where((n) => { return n != null && n.lv == _lv; });

            SetSortData(sortList, query, index);
            editCardList.RemoveAll((n) => { return n.lv == _lv; });
            index++;
        }

        SortEnd(sortList);
    }

    /// <summary>
    /// Uses the same scheme on the card's own hp, highest first.
    /// </summary>
    protected override void HpSort()
    {
        List<uint> hpList = new List<uint>();

        foreach (var card in editCardList)
        {
            if (hpList.Contains(card.hp))
                continue;

            hpList.Add(card.hp);
        }
        hpList.Sort((x, y) => y.CompareTo(x));

        List<Data_card>[] sortList = new List<Data_card>[hpList.Count];

        int index = 0;

        IEnumerable<Data_card> query = null;

        foreach (var hp in hpList)
        {
            uint _hp = hp;
            query = editCardList.Where((n) => { return n != null && n.hp == _hp; });

            SetSortData(sortList, query, index);
            editCardList.RemoveAll((n) => { return n.hp == _hp; });
            index++;
        }

        SortEnd(sortList);
    }

    /// <summary>
    /// Uses the same scheme on the card's own atk, highest first.
    /// </summary>
    protected override void AtkSort()
    {
        List<uint> atkList = new List<uint>();

        foreach (var card in editCardList)
        {
            if (atkList.Contains(card.atk))
                continue;

            atkList.Add(card.atk);
        }
        atkList.Sort((x, y) => y.CompareTo(x));

        List<Data_card>[] sortList = new List<Data_card>[atkList.Count];

        int index = 0;

        IEnumerable<Data_card> query = null;

        foreach (var atk in atkList)
        {
            uint _atk = atk;
            query = editCardList.Where((n) => { return n != null && n.atk == _atk; });

            SetSortData(sortList, query, index);
            editCardList.RemoveAll((n) => { return n.atk == _atk; });
            index++;
        }

        SortEnd(sortList);
    }

    /// <summary>
    /// Uses the same scheme on the card's own def, highest first.
    /// </summary>
    protected override void DefSort()
    {
        List<uint> defList = new List<uint>();

        foreach (var card in editCardList)
        {
            if (defList.Contains(card.def))
                continue;

            defList.Add(card.def);
        }

        // With zero or one value the buckets come out the same with or without sorting.
        if (defList.Count > 1)
            defList.Sort((x, y) => y.CompareTo(x));

        List<Data_card>[] sortList = new List<Data_card>[defList.Count];

        int index = 0;

        IEnumerable<Data_card> query = null;

        foreach (var def in defList)
        {
            uint _def = def;
            query = editCardList.Where((n) => { return n != null && n.def == _def; });

            SetSortData(sortList, query, index);
            editCardList.RemoveAll((n) => { return n.def == _def; });
            index++;
        }
        SortEnd(sortList);
    }

    /// <summary>
    /// Replaces slot _index with a new, trimmed list built by enumerating _cardEnamerable now. This
    /// is what fixes each bucket before the caller's RemoveAll.
    /// </summary>
    protected override void SetSortData(List<Data_card>[] _listArray, IEnumerable<Data_card> _cardEnamerable, int _index)
    {
        if (_listArray[_index] != null)
        {
            _listArray[_index].Clear();
            _listArray[_index] = null;
        }

        _listArray[_index] = new List<Data_card>(_cardEnamerable);
        _listArray[_index].TrimExcess();
    }

    /// <summary>
    /// Orders by mst.sort_no through the base DataComp, passing the same false flag that LogicComp
    /// passes for element and weapon.
    /// </summary>
    protected override int CardIdComp(Data_card _x, Data_card _y)
    {
        return DataComp(_x.mst.sort_no,_y.mst.sort_no, false);
    }

    /// <summary>
    /// Compares element, then weapon, rarity, level and get_date, returning at the first
    /// difference. Rarity, level and date pass true to DataComp; element and weapon pass false.
    /// </summary>
    protected override int LogicComp(Data_card _a, Data_card _b)
    {
        int result = DataComp(_a.mst.element_cd, _b.mst.element_cd, false);
        if (result != 0)
            return result;

        result = DataComp(_a.mst.weapon_cd, _b.mst.weapon_cd, false);
        if (result != 0)
            return result;

        result = DataComp(_a.mst.rarity, _b.mst.rarity, true);
        if (result != 0)
            return result;

        result = DataComp(_a.lv, _b.lv, true);
        if (result != 0)
            return result;

        result = DataComp(_a.get_date, _b.get_date, true);
        return result;
    }
}
