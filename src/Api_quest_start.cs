/*
 * Parses a quest start response: the quest step id and enemy teams from the nested quest_data, the
 * player's cards, user record, abilities and flags, plus an optional per-card sub card list packed
 * into subDeck. It also carries the item list sent with the request, turning it into JSON with
 * ToJsonItemList and replacing it from the server's JSON with DecompJsonItemList. The item list
 * given to the object constructor is stored after base construction, and Init never touches it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using MiniJSON;

public class Api_quest_start : DataBase
{
	private Data_card[][] subCard_list;

	public Api_quest_start( object obj, List<Data_item> itemList = null ) : base( obj )
	{
		this.item_list = itemList;
	}

	public Api_quest_start()
	{
		enemy_team = new List<Data_enemy_team>();
		card_list = new List<Data_card>();
		item_list = new List<Data_item>();
		ability_list = new List<Data_ability>();
	}

	public ulong mst_quest_step_id{ get; private set; }
	public List<Data_enemy_team> enemy_team{ get; private set; }
	public List<Data_item> item_list{ get; private set; }
	public List<Data_card> card_list{ get; private set; }				// プレイヤーに所属しているカードリスト
	public List<Data_ability> ability_list{ get; private set; }
	public Data_user user_data{ get; private set; }
	public float sync_wait_second{ get; private set; }					// ゲームデータ作成にかかった時間
	public byte helper_follow_cd{ get; private set; }					// フレンドフラグ
	public Data_deck subDeck{ get; private set; }						// パネル効果用デッキデータ

	/// <summary>
	/// クエスト開始データの初期化
	/// </summary>
	/// <param name="obj">Object.</param>
	public override void Init( object obj )
	{
		base.Init( obj );

		DataBase quest_data = new DataBase( getValue<object>( "quest_data" ) );
		mst_quest_step_id = quest_data.getValue<ulong>( "mst_quest_step_id" );
		enemy_team = new List<Data_enemy_team>();
		// Teams are appended zako, then boss, then rare, each tagged with its type by CreateTeam,
		// so one list holds all three kinds.
		this.enemy_team.AddRange( CreateTeam( quest_data, "zako_enemy_team", EnemyTeamType.Zako ) );
		this.enemy_team.AddRange( CreateTeam( quest_data, "boss_enemy_team", EnemyTeamType.Boss ) );
		this.enemy_team.AddRange(CreateTeam(quest_data, "rare_enemy_team", EnemyTeamType.Rare));
		card_list = CreateList<Data_card>( "card_list" );
		user_data = new Data_user( getValue<object>( "user_data" ) );
		ability_list = CreateList<Data_ability>( "ability_list" );

		// When sync_wait_second is absent the property keeps its previous value, 0 on a new
		// object.
		if( Contains( "sync_wait_second" ) ) {
			sync_wait_second = getValue<float>( "sync_wait_second" );
		}

		helper_follow_cd = getValue<byte>( "helper_follow_cd" );

		subCard_list = null;
		subDeck = new Data_deck();
		// subCard_list gets one slot per main card, each starting null, so sub card groups line up
		// with card_list by index; without the key subDeck stays a new Data_deck with nothing
		// assigned.
		if( Contains( "sub_card_list" ) ) {
			subCard_list = new Data_card[card_list.Count][];
			for (int i = 0; i < card_list.Count; ++i) {
				subCard_list[i] = null;
			}
			GetSubList();
		}
	}

	/// <summary>
	/// success内からsub_card_listを切り取って格納するやつ
	/// </summary>
	private void GetSubList()
	{
		// Each entry of sub_card_list is stored in _tmpDic under sub0, sub1 and so on, then read
		// back as a list of raw cards; null cards are skipped, so a group's array can be shorter
		// than its raw list.
		List<object> tmp_sub_card_list = getValue<List<object>>("sub_card_list");
		List<Data_card> tmpCards = new List<Data_card>();
		Dictionary<string, object> _tmpDic = new Dictionary<string, object>();
		int cardSlot = 0;

		foreach(object card in tmp_sub_card_list ) {
			string key = "sub" + cardSlot;
			_tmpDic.Add( key, card );

			//切り取ったカードをData_cardに書きなおす
			tmpCards.Clear();
			List<object> card_info = DataGetter.GetDictData<List<object>> ( _tmpDic, key);
			foreach ( object eachCard in card_info ) {
				Data_card newCard = null;
				if( eachCard != null) {
					newCard = new Data_card();
					newCard.Init( eachCard);
					tmpCards.Add( newCard);
				}
			}

			//切り取ったカード情報をsubCard_listに格納する
			if ( cardSlot < subCard_list.Length ) {
				// Groups beyond the number of main cards are dropped: with three main cards, the
				// group at slot 3 is parsed but not stored.
				subCard_list[cardSlot] = new Data_card[tmpCards.Count];
				subCard_list[cardSlot] = tmpCards.ToArray();
			}

			cardSlot += 1;
		}

		// subDeck pairs an array of the main cards with the sub groups, slot i lining up with card
		// i.
		subDeck.card = card_list.ToArray();
		subDeck.sub = subCard_list;
	}

	private List<Data_enemy_team> CreateTeam( DataBase questData, string name, EnemyTeamType type )
	{
		List<Data_enemy_team> tmp = questData.CreateList<Data_enemy_team>( name );
		foreach(Data_enemy_team team in tmp) {
			team.teamType = type;
		}
		return tmp;
	}

	/// <summary>
	/// itemListを丸ごと送信するためにデータをjsonデータにして返す
	/// なかに何も無い場合はstring.Emptyが返ってくる
	/// </summary>
	/// <returns>The I tem list.</returns>
	public string ToJsonItemList( ) {

		// A null item list gives string.Empty, while an empty list serializes to an empty JSON
		// array.
		if( item_list == null ) {
			Debug.Log( "itemList NUll" );
			return string.Empty;
		}

		List<object> jsonData = new List<object>();
		foreach( Data_item item in item_list ) {
			// Null items are kept as JSON null so positions match item_list; every other item
			// becomes an object with only mst_item_id and count.
			if( item == null ) {
				jsonData.Add( null);
				continue;
			}

			Dictionary<string, object> tmp = new Dictionary<string, object>();
			tmp.Add( "mst_item_id", item.mst_item_id);
			tmp.Add( "count", item.count);
			jsonData.Add( tmp );
		}
		string result = MiniJSON.Json.Serialize( jsonData );
		return result;
	}

	/// <summary>
	/// サーバーから送られてきたアイテムリスト(つまり獲得アイテムリスト)を取得する
	/// </summary>
	/// <param name="json">JSON.</param>
	public void DecompJsonItemList( string json ) {

		// Null or empty text sets item_list to null rather than emptying it, which ToJsonItemList
		// then reports as string.Empty.
		if( string.IsNullOrEmpty( json ) ) {
			item_list = null;
			return;
		}
		DataBase tmpData = new DataBase( Json.Deserialize( json ) );
		if( item_list != null ) {
			item_list.Clear( );
		} else {
			item_list = new List<Data_item>();
		}

		// The JSON must be an array; each null element stays a null entry so positions are kept.
		List<object> itemList = tmpData.data as List<object>;

		foreach( object item in itemList ) {
			if( item == null ) {
				item_list.Add( null);
				continue;
			}
			Data_item tmp = new Data_item( item );
			item_list.Add( tmp );
		}
	}

}
