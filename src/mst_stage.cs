/*
 * Master row for a stage, keyed by mst_stage_id. Init reads ids and names, sets the optional start
 * and end dates only when their columns exist, and parses the free-text "hours" column into a list
 * of TimeRange values. week_cds stays the raw string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

public class mst_stage : mst_base
{
	public mst_stage(object obj) : base(obj){}
	public mst_stage() : base() {}

	public override void Init(object obj)
	{
		base.Init(obj);

		mst_stage_id = getValue<ulong>("mst_stage_id");
		sort_no = getValue<uint>("sort_no");
		mst_world_id = getValue<ulong>("mst_world_id");
		stage_name = getValue<string>("stage_name");
		week_cds = getValue<string>("week_cds");
		// Without the column, start_date and end_date keep default(DateTime).
		if(Contains("start_date")){
			start_date = getValue<DateTime>("start_date");
		}
		if(Contains("end_date")){
			end_date = getValue<DateTime>("end_date");
		}
		// Always allocated, so hours is an empty list rather than null when the column is absent.
		hours = new List<TimeRange>();
		if(Contains("hours")){
			var tc = new DateTimeConverter();
			// Example: "9:00-12:00, 18:00-20:30" splits into two entries. Each entry is split on
			// '-', and an entry without exactly two parts is dropped.
			var hoursArray = getValue<string>("hours").Split(new char[]{',',' ','\n','\r'},StringSplitOptions.RemoveEmptyEntries);
			foreach(var h in hoursArray){
				var def = h.Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
				if(def.Length == 2){
					try{
						// ":00" is appended to add seconds, e.g. "9:00:00". TimeOfDay keeps only
						// the time part of the parsed DateTime.
						TimeSpan start = ((DateTime)tc.ConvertFromString(def[0]+":00")).TimeOfDay;
						TimeSpan end = ((DateTime)tc.ConvertFromString(def[1]+":00")).TimeOfDay;
						hours.Add(new TimeRange(start,end));
					}catch(FormatException){
						// Times outside the valid day range are ignored.
					}
				}
			}
		}
	}

    override public ulong mst_id
    {
		get {
        	return mst_stage_id;
		}
    }

    public ulong mst_stage_id { get; private set; }				//!< ステージマスタID
	public uint sort_no { get; private set; }					//!< ステージのソート番号
	public ulong mst_world_id { get; private set; }				//!< ワールドマスタID
	public string stage_name { get; private set; }				//!< ステージ名
	public string week_cds { get; private set; }				//!< 開催曜日  曜日に対応するビット位置が1で開催  0:EVERYDAY 1:MONDAY  2:TUESDAY  4:WEDNESDAY  8:THURSDAY 16:FRIDAY	32:SARUTDAY  64:SUNDAY
	public DateTime start_date { get; private set; }			//!< 開始日時
	public DateTime end_date { get; private set; }				//!< 終了日時
	public List<TimeRange> hours { get; private set; }			//!< 開始時間と終了時間(複数指定可能 0:00-23:59の形式で指定 範囲外の場合は無視)
}
