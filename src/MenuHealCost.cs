/*
 * Shows two regenerating resources, AP and BP, as now/max labels with a countdown to the next
 * point. InitCost must run first: it builds or refills one CostData per resource from a mypage
 * user record, stores the change callbacks and sets isInitEnd, after which the labels show
 * numbers. CalcHealTime is meant to be called repeatedly; each call asks each CostData whether its
 * heal moment has passed, adds one point when it has, and passes the new value to the stored
 * callback. It also hides a resource's countdown label and row spacing once that resource is full.
 */
using UnityEngine;
using System;

public class MenuHealCost : MonoBehaviour {

	[Header("---AP表示部分"),SerializeField]
	UILabel labelAPTitle;
	[SerializeField]
	UILabel labelAP;
	[Header("---BP表示部分"),SerializeField]
	UILabel labelBPTitle;
	[SerializeField]
	UILabel labelBP;
	[SerializeField, Header("---AP残り回復時間")]
	UILabel labelApRemainingTime;
	[SerializeField, Header("---BP残り回復時間")]
	UILabel labelBpRemainingTime;

	/// <summary>
	/// AP更新の登録.
	/// </summary>
	System.Action<uint> UpdateAp;
	/// <summary>
	/// BP更新の登録.
	/// </summary>
	System.Action<uint> UpdateBp;

	/// <summary>
	/// Both records stay null until InitCost, and the properties and CalcHealTime dereference them,
	/// so none of these may run before it.
	/// </summary>
	CostData		apCostData;
	CostData		bpCostData;

	bool			isInitEnd;

	public uint apCost
	{
		get
		{
			return apCostData.nowCost;
		}
		private set
		{
			apCostData.nowCost = value;
			// Until InitCost finishes, the label is blanked; afterwards it reads like 3/10 for
			// nowCost 3 and maxCost 10.
			labelAP.text = !isInitEnd ? string.Empty : value.ToString() + "/" + apCostData.maxCost;
		}
	}

	public uint apMaxCost
	{
		get
		{
			return apCostData.maxCost;
		}
	}

	public uint bpCost
	{
		get
		{
			return bpCostData.nowCost;
		}
		private set
		{
			bpCostData.nowCost = value;
			labelBP.text = !isInitEnd ? string.Empty : value.ToString() + "/" + bpCostData.maxCost;
		}
	}

	public uint bpMaxCost
	{
		get
		{
			return bpCostData.maxCost;
		}
	}

	/// <summary>
	/// 回復計算処理.
	/// </summary>
	public void CalcHealTime()
	{
		// The record returns true at most once per call, so a backlog of several elapsed intervals
		// is paid out one point per call, each moving the target on by one baseTime.
		if (apCostData.CalcHealTime(labelApRemainingTime))
		{
			apCost = apCost + 1;
			if(UpdateAp != null)
			{
				UpdateAp(apCost);
			}
		}

		if (bpCostData.CalcHealTime(labelBpRemainingTime))
		{
			bpCost = bpCost + 1;
			if(UpdateBp != null)
			{
				UpdateBp(bpCost);
			}
		}

		// A full resource needs no countdown; the spacing of the value and title labels follows
		// the countdown's visibility, 16 when shown and 0 when hidden.
		labelApRemainingTime.enabled = !(apCostData.IsMax());
		labelBpRemainingTime.enabled = !(bpCostData.IsMax());

		labelAP.spacingY = labelApRemainingTime.enabled ? 16 : 0;
		labelAPTitle.spacingY = labelApRemainingTime.enabled ? 16 : 0;
		labelBP.spacingY = labelBpRemainingTime.enabled ? 16 : 0;
		labelBPTitle.spacingY = labelBpRemainingTime.enabled ? 16 : 0;
	}

	/// <summary>
	/// AP,BPのコストを再びセットする処理.
	/// </summary>
	/// <param name="_mypage">Mypage.</param>
	/// <param name="_updateAp">Update ap.</param>
	/// <param name="_updateBp">Update bp.</param>
	public void InitCost(Api_mypage _mypage, System.Action<uint> _updateAp, System.Action<uint> _updateBp)
	{
		Data_user user = _mypage.user_data;

		// An existing record is reused, and Set overwrites every field and restarts its countdown
		// from the server's heal time.
		if (apCostData == null)
		{
			apCostData = new CostData (
				 _now: user.ap_now, 
				 _max: user.ap_max, 
				 _healTime: user.ap_heal_time, 
				 _baseTime: user.ap_base_time);
		}
		else
		{
			apCostData.Set (
				_now: user.ap_now, 
				_max: user.ap_max, 
				_healTime: user.ap_heal_time, 
				_baseTime: user.ap_base_time);
		}

		if (bpCostData == null)
		{
			bpCostData = new CostData (
				 _now: user.bp_now, 
				 _max: user.bp_max, 
				 _healTime: user.bp_heal_time, 
				 _baseTime: user.bp_base_time);
		}
		else
		{
			bpCostData.Set (
				_now: user.bp_now, 
				_max: user.bp_max, 
				_healTime: user.bp_heal_time, 
				_baseTime: user.bp_base_time);
		}

		UpdateAp = _updateAp;
		UpdateBp = _updateBp;

		// The flag must be set before the property writes below, or they would blank the labels
		// instead of writing now/max.
		isInitEnd = true;

		apCost = apCostData.nowCost;
		bpCost = bpCostData.nowCost;
	}

	/// <summary>
	/// AP、BP引き算のデータ.
	/// </summary>
	public class CostData
	{
		public CostData(uint _now, uint _max, System.DateTime _healTime, uint _baseTime)
		{
			Set (_now, _max, _healTime, _baseTime);
		}

		public uint nowCost { get; set; }
		public uint maxCost { get; private set; }
		public uint baseTime { get; private set; }

		public System.DateTime			healTime { get; private set;}
		public System.DateTime			nextHealTime { get; private set;}
		public System.TimeSpan			remainingTime { get; private set; }

		/// <summary>
		/// 現在のAPがMAXかどうか.
		/// </summary>
		/// <returns><c>true</c>, if max was ised, <c>false</c> otherwise.</returns>
		public bool IsMax()
		{
			// At or above max counts as max and stops healing.
			return (nowCost >= maxCost);
		}
		public void Set(uint _now, uint _max, System.DateTime _healTime, uint _baseTime)
		{
			nowCost = _now;
			maxCost = _max;
			healTime = _healTime;
			baseTime = _baseTime;

			nextHealTime = healTime;
			// A heal time already in the past gives a negative span, and the next CalcHealTime
			// then grants a point at once.
			remainingTime = nextHealTime - System.DateTime.Now;
		}

		/// <summary>
		/// 残り秒数が0になったかどうか.
		/// </summary>
		/// <returns><c>true</c>, if total seconds was ised, <c>false</c> otherwise.</returns>
		public bool IsTotalSeconds()
		{
			// Zero and negative both count as due, so a point is granted on the exact second as
			// well as when overdue.
			return (remainingTime.TotalSeconds <= 0);	
		}

		/// <summary>
		/// 次回回復時間Update.
		/// </summary>
		public void UpdataHealTime()
		{
			healTime = nextHealTime;
			// The next target counts from the previous target, not from now, so late calls keep
			// the schedule: a target at t reached at t+2 seconds with baseTime 300 gives t+300,
			// not t+302.
			nextHealTime = healTime.AddSeconds(baseTime);
			remainingTime = nextHealTime - System.DateTime.Now;
		}

		/// <summary>
		/// 残り時間H:M;S取得.
		/// </summary>
		/// <returns>The remaining time H M S.</returns>
		string GetRemainingTimeHMS()
		{
			// Each of the span's Hours, Minutes and Seconds parts is padded to two digits, so 1 h
			// 5 min 9 s gives [bfbfbf]01:05:09 with the NGUI color tag in front.
			return "[bfbfbf]" + remainingTime.Hours.ToString("00") +
				":" + remainingTime.Minutes.ToString("00") +
				":" + remainingTime.Seconds.ToString("00");
		}

		/// <summary>
		/// BP/APの回復計算.
		/// </summary>
		public bool CalcHealTime()
		{
			if(IsMax())
			{
				return false;
			}

			remainingTime = nextHealTime - System.DateTime.Now;
			if(IsTotalSeconds())
			{
				UpdataHealTime();
				return true;
			}

			return false;
		}

		/// <summary>
		/// BP/APの回復計算(表示付き).
		/// </summary>
		/// <param name="_labelRemainingTime">Label remaining time.</param>
		public bool CalcHealTime(UILabel _labelRemainingTime)
		{
			if(IsMax())
			{
				return false;
			}

			// The remainder is recomputed against the current clock on every call.
			remainingTime = nextHealTime - System.DateTime.Now;

			// The text uses the remainder computed above, before UpdataHealTime moves the target
			// on.
			_labelRemainingTime.text = GetRemainingTimeHMS();
			if(IsTotalSeconds())
			{
				UpdataHealTime();
				return true;
			}

			return false;
		}
	}
}
