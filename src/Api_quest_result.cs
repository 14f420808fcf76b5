/*
 * Parses a quest result response into the result data, the user record and a list of profiles, all
 * read in Init after the base class takes the raw object.
 */
using System.Collections.Generic;
using UnityEngine;

public class Api_quest_result : DataBase
{
	public Data_quest_result quest_result_data{ get; private set; }
	public Data_user user_data{ get; private set; }
	public List<Data_supporter> profile_list{ get; private set; }
	public string event_result_url{ get; private set; }

	public Api_quest_result( object obj ) : base( obj )
	{
	}

	public Api_quest_result()
	{
		profile_list = new List<Data_supporter>();
	}

	public override void Init( object obj )
	{
		base.Init( obj );
		quest_result_data = new Data_quest_result( getValue<object>( "quest_result_data" ) );
		user_data = new Data_user( getValue<object>( "user_data" ) );
		profile_list = CreateList<Data_supporter>( "profile_list" );
		// event_result_url is null when the response has no such key, so callers must test it
		// before use.
		event_result_url = ( FindHashKey( "event_result_url" ) )? getValue<string>( "event_result_url" ) : null;
	}
}
