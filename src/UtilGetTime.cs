using System;
using System.Collections.Generic;
using UnityEngine;

public class UtilGetTime
{
	/// <summary>
	/// 0-6 で入ってきた日付データをカレンダー形式に変換して返す
	/// </summary>
	/// <param name="cd">Cd.</param>
	public string GetWeekTimeLeft ( string cd )
	{
		List<string> week_time_left = new List<string>();
		string week_Text = Global.GetText ( "Common_Weeks" );
		string[] cd_list = cd.Split ( ',' );
		foreach ( string w in cd_list ) {
			// Each comma-separated code indexes one character of the "Common_Weeks" text, so each
			// code must be a number within that text's length or int.Parse or the indexer throws.
			week_time_left.Add ( week_Text[int.Parse(w)].ToString() );
		}

		// For cd "1,3" the two picked characters are joined with Common_Dot, and Quest_Week_Limit
		// is appended.
		string week_text = string.Join ( Global.GetText("Common_Dot"), week_time_left.ToArray() ) + Global.GetText ( "Quest_Week_Limit" );
		return week_text;
	}


	/// <summary>
	/// 指定イベント終了までの残り時間文字列を返す
	/// </summary>
	/// <returns>The time left.</returns>
	/// <param name="end">End.</param>
	public string GetEventTimeLeft ( DateTime end )
	{
		DateTime now = DateTime.Now;
		TimeSpan limit = end - now;

		//  秒が発生する場合は丸める
		int minutes	= limit.Minutes;
		// Leftover seconds round the minutes up, e.g. 0 d 0 h 4 m 20 s shows 5 minutes.
		if ( limit.Seconds > 0 ) {
			minutes++;
		}

		string strTime = GetTimeText ( limit.Days,limit.Hours,minutes );

		return strTime;
	}

	/// <summary>
	/// 指定した時間を文字列に変換して返す（日・時・分 まで変換）
	/// </summary>
	/// <returns>The time text.</returns>
	/// <param name="days">Days.</param>
	/// <param name="house">House.</param>
	/// <param name="minutes">Minutes.</param>
	public string GetTimeText ( int days, int house, int minutes )
	{
		string strTime = string.Empty;
		strTime += ( "[bfbfbf]" + Global.GetText("Common_DateTime_After") + "[-]" );

		// Only the largest non-zero unit is shown, e.g. 2 days 5 hours gives just the day count.
		// When all are zero or negative, the result is empty, not just the prefix.
		if ( days > 0 ) {
			strTime += ( days.ToString () + Global.GetText("Common_DataTime_Day") );
		} else if ( house > 0 ) {
			strTime += ( house.ToString () + Global.GetText("Common_DataTime_House") );
		} else if(minutes > 0) {
			strTime += ( minutes.ToString () + Global.GetText("Common_DataTime_Minutes") );
		} else {
			strTime = string.Empty;
		}

		return strTime;
	}


	/// <summary>
	/// イベント開催日と開催時間より、開催状態かを判定する
	/// week_cds == にのみ値を入れれば曜日判定のみ、
	/// hour_cd == にのみ値を入れれば時間判定になる
	/// </summary>
	/// <returns><c>true</c>, if event stage check was campainged, <c>false</c> otherwise.</returns>
	/// <param name="week_cds">Week_cds.</param>
	/// <param name="start_date">Start_date.</param>
	/// <param name="end_date">End date.</param>
	/// <param name="hours">hours.</param>
	public bool EventStageCheck ( string week_cds, DateTime start_date, DateTime end_date, List<TimeRange> hours )
	{
		DateTime now = DateTime.Now;  // 現在の日付を取得
		DayOfWeek week = now.DayOfWeek;  // 現在の曜日 ( System.DayOfWeek ) 日曜が0、月：1・・・・
		// This matches default(DateTime), so a start or end date that was never set skips its
		// bound.
		DateTime defaultTime = DateTime.Parse ( "01/01/0001 00:00:00" );  // 基準となる日付 ※ C#の最小値と思われる

		// 終了・開始日の指定がされているかを判定し、有効期間外だった場合は処理を抜ける
		if ( start_date != defaultTime && start_date > now ) {	return false; }
		if ( end_date != defaultTime && end_date < now ) { return false; }

		// 曜日の指定がされているか、指定の曜日に含まれていいるかを判定し、曜日不一致の場合は処理を抜ける
		if ( week_cds != string.Empty ) {
			// This is a plain substring test on the day number. "0,6" matches Sunday and Saturday,
			// and an empty string allows every day.
			if ( !week_cds.Contains ( ( (int)week ).ToString () ) ) { return false; }
		}
			
		// 時間の指定がされているか、指定の時間に含まれているかを判定し、一致しない場合は処理を抜ける
		if ( hours.Count > 0 ) {
			// One matching range is enough. An empty list means no time-of-day restriction.
			bool matchTime = false;
			TimeSpan nowTime = now.TimeOfDay;
			foreach ( TimeRange range in hours ) {
				if ( range.Contains ( nowTime ) ) {
					matchTime = true;
				}
			}
			if ( !matchTime ) { return false; }
		}

		return true;
	}

	/// <summary>
	/// Same start/end rule as EventStageCheck, without the weekday or hour checks.
	/// </summary>
	public bool EventCheck ( System.DateTime _start_date, System.DateTime _end_date )
	{
		System.DateTime now = System.DateTime.Now;  // 現在の日付を取得
		System.DateTime defaultTime = System.DateTime.Parse ( "01/01/0001 00:00:00" );  // 基準となる日付 ※ C#の最小値と思われる

		// 終了・開始日の指定がされているかを判定し、有効期間外だった場合は処理を抜ける
		if ( _start_date != defaultTime && _start_date > now ) {	return false; }
		if ( _end_date != defaultTime && _end_date < now ) { return false; }

		return true;
	}

	/// <summary>
	/// 開催中キャンペーンの中からステージを探しメッセージを取得
	/// 存在しない場合は空文字を返す
	/// </summary>
	/// <returns>The campaign check message.</returns>
	/// <param name="campaignList">Campaign list.</param>
	/// <param name="worldID">World I.</param>
	/// <param name="stageID">Stage I.</param>
	/// <param name="questID">Quest I.</param>
	public string CampaignCheckMessage ( List<Data_campaign> campaignList ,ulong worldID, ulong stageID, ulong questID )
	{

		string message = string.Empty;

		foreach ( Data_campaign campaign in campaignList ) {
			// A campaign applies if any one of world, stage or quest id matches.
			if ( campaign.mst_world_id == worldID || campaign.mst_stage_id == stageID || campaign.mst_quest_id == questID ) {

				if ( EventStageCheck ( campaign.week_cds, campaign.start_date, campaign.end_date, new List<TimeRange>() ) ) {
					// When several active campaigns match, the last one in list order supplies the
					// message.
					message = campaign.message;
				}
			}
		}

		return message;
	}

	/// <summary>
	/// 取得BaseポイントにBase * 取得Apポイント確率をして返す
	/// </summary>
	/// <returns>The apbp.</returns>
	/// <param name="ApBp">Ap bp.</param>
	/// <param name="campaignList">Campaign list.</param>
	/// <param name="worldID">World I.</param>
	/// <param name="stageID">Stage I.</param>
	/// <param name="questID">Quest I.</param>
	public uint CampaignCheckApBp ( uint ApBp, List<Data_campaign> campaignList, ulong worldID, ulong stageID, ulong questID )
	{
		int multiplier = 0;

		foreach ( Data_campaign campaign in campaignList ) {
			if ( campaign.mst_world_id == worldID || campaign.mst_stage_id == stageID || campaign.mst_quest_id == questID ) {

				if ( EventStageCheck ( campaign.week_cds, campaign.start_date, campaign.end_date, new List<TimeRange>() ) ) {
					// Multipliers of all matching active campaigns add up, e.g. 20 and 30 give
					// +50%.
					multiplier += (int)campaign.ap_multiplier;
				}
			}
		}	

		return addPercent ( ApBp , multiplier );
	}

	/// <summary>
	/// 基数をパーセントで返還する
	/// </summary>
	/// <returns>The percent.</returns>
	/// <param name="point">Point.</param>
	/// <param name="add">Add.</param>
	static uint addPercent ( uint point, float add )
	{
		// Example: point 15, add 50 gives 15 * 150 / 100 = 22.5, rounded up to 23. Max clamps
		// below zero before the uint cast, so add under -100 yields 0. With add 0 the point is
		// returned unchanged.
		return (add == 0) ? point : (uint)Mathf.Max(0, Mathf.Ceil( point * (add + 100) / 100 ));
	}

	/// <summary>
	/// 開催中合成キャンペーンがあるか確認する
	/// </summary>
	/// <returns>開催中の合成キャンペーンのリスト</returns>
	public List<mst_composite_event> CompositeCampaignCheck()
	{

		// Composite events are filtered by start/end date only.
		List<mst_composite_event> mst_composite_event_list = Global.master<mst_composite_event>().list;
		List<mst_composite_event> retList = new List<mst_composite_event>();

		foreach ( mst_composite_event data in mst_composite_event_list ) {
			if ( EventCheck ( data.start_date,data.end_date ) ) {
				retList.Add ( data );
			}
		}

		return retList;
	}
}
