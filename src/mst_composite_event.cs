/*
 * Holds one composite event master row: ID, event code, name, start and end dates, and an optional
 * rate.
 */
using UnityEngine;
using System;

public class mst_composite_event : mst_base 
{
	public mst_composite_event( object obj ) : base( obj ) {}
	public mst_composite_event() {}
	
	public override void Init( object obj )
	{
		base.Init( obj );
		mst_composite_event_id = getValue<ulong>( "mst_composite_event_id" );
		composite_event_cd = getValue<uint>( "composite_event_cd" );
		composite_event_name = getValue<string>( "composite_event_name" );
		// Both dates are read straight as DateTime through getValue.
		start_date = getValue<System.DateTime>( "start_date" );
		end_date = getValue<System.DateTime>( "end_date" );
		// up_rate is optional in the source. When the key is absent it is set to 0 instead of
		// being read.
		up_rate = Contains( "up_rate" ) ? getValue<uint>( "up_rate" ) : 0;
	}
	
	public override ulong mst_id { get { return mst_composite_event_id;} }
	public ulong mst_composite_event_id { get; private set;}
	public uint composite_event_cd { get; private set;}
	public string composite_event_name { get; private set;}
	public DateTime start_date { get; private set;}
	public DateTime end_date { get; private set;}
	public uint up_rate { get; private set;}
}
