/*
 * Turns a login bonus response into a sorted list of bonus clusters. Each master entry becomes a
 * Data_login_bonus_cluster. Two passes then walk the clusters and the user records side by side:
 * the first gives each cluster every matching record from the full list, and the second picks that
 * cluster's records for today. Both passes depend on clusters and records being sorted ascending
 * by mstLoginBonusId, so one moving start index covers each list. A final sort orders clusters by
 * loginBonusCd, then sortNo, then mstLoginBonusId.
 */
using UnityEngine;
using System.Collections.Generic;

public class Api_user_login_bonus : DataBase
{
	//ログインボーナスマスタ(不定期)
	public List<Data_login_bonus_cluster> loginBonusClusterList;

	public Api_user_login_bonus() { }

	public Api_user_login_bonus( object obj ) : base( obj ) { }

	public override void Init( object obj )
	{
		base.Init(obj);

		var loginBonus = getValue< List< object > >( "login_bonus_list" );//今回分
		var allLoginBonus = getValue< List< object > >( "all_login_bonus_list" );//マージ用
		var masterLoginBonus = getValue< List< object > >( "mst_login_bonus" );//マージ用

		//マージ開始
		loginBonusClusterList = new List<Data_login_bonus_cluster>();
		foreach ( object clusterData in masterLoginBonus )
		{
		        loginBonusClusterList.Add ( new Data_login_bonus_cluster( clusterData ) );
		}
		// Sorts ascending by ID so the merge loops below can move through clusters and records in
		// step.
		loginBonusClusterList.Sort( (a,b) => (int)a.mstLoginBonusId - (int)b.mstLoginBonusId );

		List< Data_user_login_bonus > userLoginBonusList = new List<Data_user_login_bonus>();
		foreach ( object data in allLoginBonus )
		{
		        userLoginBonusList.Add ( new Data_user_login_bonus( data ) );
		}
		userLoginBonusList.Sort( (a,b) => (int)a.mstLoginBonusId - (int)b.mstLoginBonusId );

		//マスターデータのmst_login_bonus_idをもとにしてマージと通常ログインボーナスの設定
		int start = 0;
		// For each cluster, scans records from start. A matching ID is collected. A smaller record
		// ID logs a mismatch and skips that record. A larger ID ends this cluster, stores its list
		// and marks where the next cluster begins. Example: clusters 1 and 2 with records 1, 1, 2.
		// Cluster 1 takes indexes 0 and 1 and breaks at index 2 with start = 2. Cluster 2 takes
		// index 2 and the loop ends with j = 3.
		foreach( var master in loginBonusClusterList )
		{
		        // A fresh list per cluster, so no cluster shares the records of another.
		        List< Data_user_login_bonus > tmpLoginBonusList = new List< Data_user_login_bonus >();
		        int j = start;
		        for( ; j < userLoginBonusList.Count; j++ )
		        {
		                Data_user_login_bonus select = userLoginBonusList[ j ];
		                if( master.mstLoginBonusId == select.mstLoginBonusId )
		                {
		                        //通常ログインボーナス
		                        tmpLoginBonusList.Add( select );
		                }
		                else
		                {
		                        if( master.mstLoginBonusId > select.mstLoginBonusId )
		                        {
		                                Debug.Log( "ログインボーナスデータ不整合" );
		                        }
		                        else
		                        {
		                                //そのまま更に豪華の設定
		                                master.SetLoginBonusData( tmpLoginBonusList );
		                                start = j;
		                                break;
		                        }
		                }
		        }
		        //そのまま更に豪華の設定
		        master.SetLoginBonusData( tmpLoginBonusList );
		        // When the loop runs out, j equals Count, so any later cluster scans nothing and
		        // gets an empty list.
		        start = j;
		}

		// Rebuilds the record list from today's records only, sorted the same way for the second
		// pass.
		userLoginBonusList = new List<Data_user_login_bonus>();
		foreach ( object data in loginBonus )
		{
		        userLoginBonusList.Add ( new Data_user_login_bonus( data ) );
		}
		userLoginBonusList.Sort( (a,b) => (int)a.mstLoginBonusId - (int)b.mstLoginBonusId );

		//マスターデータのmst_login_bonus_idをもとにしてマージと今日分の設定
		start = 0;
		Data_user_login_bonus todayLogin;
		Data_user_login_bonus todayExtraLogin;
		foreach( var master in loginBonusClusterList )
		{
		        // Resets both slots, so a cluster with no record today receives two nulls.
		        todayLogin = todayExtraLogin = null;
		        int j = start;
		        for( ; j < userLoginBonusList.Count; j++ )
		        {
		                Data_user_login_bonus select = userLoginBonusList[ j ];
		                if( master.mstLoginBonusId == select.mstLoginBonusId )
		                {
		                        // specialFlag sends a record to the extra slot and anything else
		                        // to the regular slot. If a cluster has several records of the
		                        // same kind, the last one scanned is kept.
		                        if( select.specialFlag )
		                        {
		                                todayExtraLogin = select;
		                        }
		                        else
		                        {
		                                todayLogin = select;
		                        }
		                }
		                else
		                {
		                        if( master.mstLoginBonusId > select.mstLoginBonusId )
		                        {
		                                Debug.Log( "ログインボーナスデータ不整合" );
		                        }
		                        else
		                        {
		                                master.SetTodayLoginBonus( todayLogin, todayExtraLogin );
		                                start = j;
		                                break;
		                        }
		                }
		        }
		        //そのまま更に豪華の設定
		        master.SetTodayLoginBonus( todayLogin, todayExtraLogin );
		        // As in the first pass, j is Count after exhaustion, and later clusters get null,
		        // null.
		        start = j;
		}

		//マージの最後に
		loginBonusClusterList.Sort((a,b) => a.loginBonusCd - b.loginBonusCd == 0 ? 
			(a.sortNo - b.sortNo == 0 ? (int)a.mstLoginBonusId - (int)b.mstLoginBonusId : a.sortNo - b.sortNo) : (int)(a.loginBonusCd - b.loginBonusCd));
	}
}
