/*
 * Parses a record with an id, a download code and URL, and an optional sound name and start and
 * end dates, all with public setters so other code can overwrite them.
 */
using System;
using UnityEngine;

public class Data_urawaza : DataBase
{
	public ulong mst_urawaza_id{ get; set; }
	public uint download_cd{ get; set; }
	public string download_url{ get; set; }
	public string sound_name { get; set; }
	public DateTime start_date { get; set; }
	public DateTime end_date { get; set; }

	public Data_urawaza( object obj ) : base( obj )
	{
	}

	public Data_urawaza()
	{
	}

	public override void Init( object obj )
	{
		base.Init( obj );
		mst_urawaza_id = getValue<ulong>( "mst_urawaza_id" );
		download_cd = getValue<uint>( "download_cd" );
		download_url = getValue<string>( "download_url" );
		// The three optional fields are assigned only when present, so a missing key keeps the
		// earlier value, null or DateTime.MinValue on a new object.
		if (Contains("sound_name")) {
			sound_name	 = getValue<string>("sound_name");
		}
		if (Contains("start_date")) {
			start_date = getValue<DateTime>("start_date");
		}
		if (Contains("end_date")) {
			end_date = getValue<DateTime>("end_date");
		}
	}
}
