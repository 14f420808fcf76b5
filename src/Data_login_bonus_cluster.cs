/*
 * Groups one login bonus campaign: its master fields come from Init, and the per-day bonuses are
 * handed in afterwards. SetLoginBonusData splits the given list by specialFlag into two lists
 * sorted by loginBonusCount. SetTodayLoginBonus must follow it, storing today's entries and
 * finding the next special bonus whose count is above today's normal count. isEnable is true only
 * when a normal bonus was supplied for today.
 */
using System.Collections.Generic;

public class Data_login_bonus_cluster : DataBase
{
	//constructure
	//--------------------------------------------
	public Data_login_bonus_cluster(object obj) { Init(obj); }
	public Data_login_bonus_cluster() : base() {}
	//--------------------------------------------
	
	
	//member
	//--------------------------------------------
	public ulong mstLoginBonusId { get; set; }
	public uint loginBonusCd { get; set; }
	public string loginBonusTitle { get; set; }
	public int sortNo { get; set; }
	public System.DateTime startDate { get; set; }
	public System.DateTime endDate { get; set; }
	/// <summary>
	/// Public field written only by SetTodayLoginBonus.
	/// </summary>
	public bool isEnable;

	public List<Data_user_login_bonus> normalLoginBonusList { get; set; }
	public List<Data_user_login_bonus> specialLoginBonusList { get; set; }

	public Data_user_login_bonus todayNormalLoginBonus { get; set; }
	public Data_user_login_bonus todaySpecialLoginBonus { get; set; }
	/// <summary>
	/// Next upcoming special bonus after today's normal count; null when none lies beyond it.
	/// </summary>
	public Data_user_login_bonus neerSpecialLoginBonus { get; set; }
	//--------------------------------------------


	//override
	//--------------------------------------------
	public override void Init(object obj)
	{
		base.Init(obj);

		mstLoginBonusId = getValue<ulong>("mst_login_bonus_id");
		loginBonusCd = getValue<uint>("login_bonus_cd");
		loginBonusTitle = getValue<string>("login_bonus_title");
		sortNo = getValue<int>("sort_no");
		startDate = getValue<System.DateTime>("start_date");
		endDate = getValue<System.DateTime>("end_date");
	}
	//--------------------------------------------



	public void SetLoginBonusData(List<Data_user_login_bonus> list)
	{
		// Each call replaces both lists, so entries from an earlier call are dropped.
		normalLoginBonusList = new List<Data_user_login_bonus>();
		specialLoginBonusList = new List<Data_user_login_bonus>();

		foreach (Data_user_login_bonus item in list)
		{
			if (item.specialFlag)
			{
				specialLoginBonusList.Add(item);
			}
			else
			{
				normalLoginBonusList.Add(item);
			}
		}

		if (specialLoginBonusList.Count > 1)
		{
			// The comparer subtracts counts and casts to int to sort ascending, e.g. counts 3 and
			// 7 give -4, so 3 comes first.
			specialLoginBonusList.Sort((a, b) => (int)(a.loginBonusCount - b.loginBonusCount));
		}

		if (normalLoginBonusList.Count > 1)
		{
			normalLoginBonusList.Sort((a, b) => (int)(a.loginBonusCount - b.loginBonusCount));
		}
	}



	/// <summary>
	/// Linear scan for the normal entry whose count equals day, or null. Unlike the special lookup
	/// it does not check the list for null, so SetLoginBonusData must have run first.
	/// </summary>
	private Data_user_login_bonus GetNormalLoginBonus(uint day)
	{
		Data_user_login_bonus normalBonus = null;

		foreach (Data_user_login_bonus item in normalLoginBonusList)
		{
			if (item.loginBonusCount == day)
			{
				normalBonus = item;
				break;
			}
		}

		return normalBonus;
	}


	/// <summary>
	/// Because the list is sorted ascending, the first count strictly above day is the nearest
	/// upcoming one, e.g. counts 5, 10 and 15 with day 5 give 10; null when none is greater or the
	/// list was never set.
	/// </summary>
	private Data_user_login_bonus GetSpecialLoginBonus(uint day)
	{
		Data_user_login_bonus specialBonus = null;

		if (specialLoginBonusList != null)
		{
			foreach (Data_user_login_bonus item in specialLoginBonusList)
			{
				if (item.loginBonusCount > day)
				{
					specialBonus = item;
					break;
				}
			}
		}

		return specialBonus;
	}


	public void SetTodayLoginBonus(Data_user_login_bonus normal, Data_user_login_bonus special)
	{
		todayNormalLoginBonus = normal;
		todaySpecialLoginBonus = special;

		// normal supplies the day to search from, and the special list is null until
		// SetLoginBonusData runs; when either is missing neerSpecialLoginBonus keeps its previous
		// value.
		if (todayNormalLoginBonus != null && specialLoginBonusList != null)
		{
			neerSpecialLoginBonus = GetSpecialLoginBonus(normal.loginBonusCount);
		}

		isEnable = (todayNormalLoginBonus != null ? true : false);
	}
}
