/*
 * Parses one response into the player's user record and owned collections (cards, decks, items,
 * materials, jewels, abilities, profiles and more), then lets later responses or already-built
 * objects refresh single sections through the two UpdateData overloads. Init reads card_list
 * before deck_list, because every Data_deck is built with that card list, and reads jewels after
 * cards so SetEquipJewelData can mark equipped jewels. Card, item, material and jewel refreshes
 * empty and refill the existing list objects, while decks and the other replaced sections get new
 * list objects. After parsing, Init starts a ranking check coroutine on the RankingUtility
 * singleton with this object.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class Api_mypage : DataBase
{
	public Data_user user_data{ get; private set; }
	public List<Data_card> card_list{ get; private set; }
	public List<Data_deck> deck_list{ get; private set; }
	public List<Data_world> world_list{ get; private set; }
	public List<Data_item> item_list{ get; private set; }
	public List<Data_item> item_set{ get; private set; }
	public List<Data_material> material_list{ get; private set; }
	public List<Data_banner> banner_list{ get; private set; }
	public uint present_unread_count{ get; private set; }
	public uint present_count{ get; private set; }
	public bool kingdom_blink_flag{ get; private set; }
	public List<Data_info> info_list{ get; private set; }
	public List<Data_jewel> jewel_list{ get; private set; }
	public List<Data_ability> ability_list{ get; private set; }
	public List<Data_campaign> campaign_list{ get; private set; }
	public List<Data_charges> charges_list{ get; private set; }
	public List<Data_supporter> profile_list{ get; private set; }
	public List<Data_event> startedEventList{ get; private set; }

	/// <summary>
	/// デッキを返す
	/// </summary>
	public Data_deck deck {
		get {
			// Picks the first deck whose deck_no equals user_data.deck_no; First throws
			// InvalidOperationException when none matches, so with deck_no 2 the list must hold a
			// deck numbered 2.
			Data_deck result = deck_list.First( d => d.deck_no == user_data.deck_no );
			return result;
		}
	}

	/// <summary>
	/// Hands the raw response to the DataBase constructor; unlike the parameterless constructor, no
	/// list is pre-created here.
	/// </summary>
	public Api_mypage( object obj ) : base( obj )
	{
	}

	/// <summary>
	/// Starts every collection except startedEventList as an empty list, so optional sections that
	/// Init skips stay empty rather than null.
	/// </summary>
	public Api_mypage()
	{
		card_list = new List<Data_card>();
		deck_list = new List<Data_deck>();
		world_list = new List<Data_world>();
		item_list = new List<Data_item>();
		item_set = new List<Data_item>();
		info_list = new List<Data_info>();
		banner_list = new List<Data_banner>();
		ability_list = new List<Data_ability>();
		campaign_list = new List<Data_campaign>();
		material_list = new List<Data_material>();
		jewel_list = new List<Data_jewel>();
		charges_list = new List<Data_charges>();
		profile_list = new List<Data_supporter>();
	}

	public override void Init( object obj )
	{
		base.Init( obj );
		user_data = new Data_user( getValue<object>( "user_data" ) );
		// Cards are parsed before decks because each Data_deck below is constructed with this
		// card_list.
		card_list = CreateList<Data_card>( "card_list" );
		deck_list = CreateList<Data_deck>( "deck_list", delegate( object data ) {
			return new Data_deck( data, card_list );
		} );
		// Orders decks by ascending deck_no: for deck numbers 3 and 1 the delegate returns 2, so
		// deck 3 is placed after deck 1.
		deck_list.Sort( delegate( Data_deck d1, Data_deck d2 ) {
			return ( int )( d1.deck_no - d2.deck_no );
		} );
		world_list = CreateList<Data_world>( "world_list" );
		banner_list = CreateList<Data_banner>( "banner_list" );
		present_unread_count = getValue<uint>( "present_unread_count" );
		present_count = getValue<uint>( "present_count" );
		kingdom_blink_flag = getBool( "kingdom_blink_flag" );
		info_list = CreateList<Data_info>( "info_list" );
		item_list = CreateList<Data_item>( "item_list" );
		// item_set, the charges list under the key chaeges_list, and jewel_list are optional; when
		// a key is missing the property keeps its earlier value.
		if ( Contains( "item_set" ) ) {
			item_set = CreateList<Data_item>( "item_set" );
		}
		ability_list = CreateList<Data_ability>( "ability_list" );
		material_list = CreateList<Data_material>( "material_list" );
		campaign_list = CreateList<Data_campaign>( "campaign_list" );
		if ( Contains( "chaeges_list" ) ) {
			charges_list = CreateList<Data_charges>( "chaeges_list" );
		}
		if ( Contains( "jewel_list" ) ) {
			jewel_list = CreateList<Data_jewel>( "jewel_list" );
			// Runs only once jewels are loaded, because it walks card_list and flags matching
			// entries in jewel_list.
			SetEquipJewelData( );
		}
		profile_list = CreateList<Data_supporter>( "profile_list" );
		startedEventList = CreateList<Data_event>( "event_list" );

		// Every field is filled by this point, so the coroutine started on the RankingUtility
		// singleton receives a complete object.
		SingletonMonoBehaviour<RankingUtility>.Instance.StartCoroutine( SingletonMonoBehaviour<RankingUtility>.Instance.RankingCheckMypage( this ) );
	}

	/// <summary>
	/// Refreshes one section from a response wrapper by reading that section's key and passing the
	/// parsed value to the matching Update helper or replacing the property outright. A null
	/// wrapper, NONE, World_list, Banner_list and Info_list change nothing.
	/// </summary>
	public void UpdateData( DataBase _data, eUpdateType _update )
	{
		if( _data == null ) { return; }

		switch( _update ){
		case eUpdateType.User_data:
			Data_user tmpUser = new Data_user( _data.getValue<object>( "user_data" ) );
			this.UpdateUserData( tmpUser );
			break;
		case eUpdateType.Card_list:
			List<Data_card> tmpCardList = _data.CreateList<Data_card>( "card_list" );
			this.UpdateCardList( tmpCardList );
			break;
		case eUpdateType.Deck_list:
			// Decks are rebuilt with the current card_list, so when cards and decks both change,
			// apply Card_list first.
			List<Data_deck> tmpDeckList = _data.CreateList<Data_deck>( "deck_list", delegate( object data ) {
				return new Data_deck( data, card_list );
			} );
			tmpDeckList.Sort( delegate( Data_deck d1, Data_deck d2 ) {
				return ( int )( d1.deck_no - d2.deck_no );
			} );
			this.UpdateDeckList( tmpDeckList );
			break;
		case eUpdateType.World_list:
			break;
		case eUpdateType.Item_list:
			List<Data_item> tmpItemList = _data.CreateList<Data_item>( "item_list" );
			this.UpdateItemList( tmpItemList );
			break;
		case eUpdateType.Item_set:
			List<Data_item> tmpItemSet = _data.CreateList<Data_item>( "item_set" );
			// Item_set, Ability_list, Charges_list and Profile_list replace the property with the
			// new list object instead of refilling the old one.
			item_set = tmpItemSet;
			break;
		case eUpdateType.Banner_list:
			break;
		case eUpdateType.Present_unread_count:
			present_unread_count = _data.getValue<uint>( "present_unread_count" );
			break;
		case eUpdateType.Present_count:
			present_count = _data.getValue<uint>( "present_count" );
			break;
		case eUpdateType.Kingdom_blink_flag:
			kingdom_blink_flag = _data.getBool( "kingdom_blink_flag" );
			break;
		case eUpdateType.Info_list:
			break;
		case eUpdateType.Ability_list:
			ability_list = _data.CreateList<Data_ability>( "ability_list" );
			break;
		case eUpdateType.Material_list:
			List<Data_material> tmpMaterialList = _data.CreateList<Data_material>( "material_list" );
			this.UpdateMaterialList( tmpMaterialList );
			break;
		case eUpdateType.Jewel_list:
			List<Data_jewel> tmpJewelList = _data.CreateList<Data_jewel>( "jewel_list" );
			this.UpdateJewelList( tmpJewelList );
			break;
		case eUpdateType.Charges_list:
			List<Data_charges> tmpChargesData = _data.CreateList<Data_charges>( "charges" );
			charges_list = tmpChargesData;
			break;
		case eUpdateType.Profile_list:
			List<Data_supporter> tmpProfiles = _data.CreateList<Data_supporter>( "profile_list" );
			profile_list = tmpProfiles;
			break;
		}
	}

	/// <summary>
	/// Refreshes one section from an already-built value. List and user sections use as-casts, so a
	/// value of the wrong type becomes null: the Update helpers then ignore it, while Item_set,
	/// Charges_list and Profile_list store that null. The counts and flag are unboxed, so _data
	/// must be exactly a boxed uint or bool, or the cast throws InvalidCastException. Ability_list
	/// matches no case here and changes nothing.
	/// </summary>
	public void UpdateData( object _data, eUpdateType _update )
	{
		if( _data == null ) { return; }

		switch( _update ){
		case eUpdateType.User_data:
			Data_user tmpUser = _data as Data_user;
			this.UpdateUserData( tmpUser );
			break;
		case eUpdateType.Card_list:
			List<Data_card> tmpCardList = _data as List<Data_card>;
			this.UpdateCardList( tmpCardList );
			break;
		case eUpdateType.Deck_list:
			// Decks passed here are not re-sorted; UpdateDeckList keeps their given order.
			List<Data_deck> tmpDeckList = _data as List<Data_deck>;
			this.UpdateDeckList( tmpDeckList );
			break;
		case eUpdateType.World_list:
			break;
		case eUpdateType.Item_list:
			List<Data_item> tmpItemList = _data as List<Data_item>;
			this.UpdateItemList( tmpItemList );
			break;
		case eUpdateType.Item_set:
			List<Data_item> tmpItemSet = _data as List<Data_item>;
			item_set = tmpItemSet;
			break;
		case eUpdateType.Banner_list:
			break;
		case eUpdateType.Present_unread_count:
			present_unread_count = ( uint )_data;
			break;
		case eUpdateType.Present_count:
			present_count = ( uint )_data;
			break;
		case eUpdateType.Kingdom_blink_flag:
			kingdom_blink_flag = ( bool )_data;
			break;
		case eUpdateType.Info_list:
			break;
		case eUpdateType.Material_list:
			List<Data_material> tmpMaterialList = _data as List<Data_material>;
			this.UpdateMaterialList( tmpMaterialList );
			break;
		case eUpdateType.Jewel_list:
			List<Data_jewel> tmpJewelList = _data as List<Data_jewel>;
			this.UpdateJewelList( tmpJewelList );
			break;
		case eUpdateType.Charges_list:
			List<Data_charges> tmpChargesData = _data as List<Data_charges>;
			charges_list = tmpChargesData;
			break;
		case eUpdateType.Profile_list:
			List<Data_supporter> tmpProfiles = _data as List<Data_supporter>;
			profile_list = tmpProfiles;
			break;
		}
	}

	/// <summary>
	/// CopyFrom re-runs Init on the existing user_data, so code holding that object sees the new
	/// values; a null source returns false and leaves it unchanged.
	/// </summary>
	private void UpdateUserData( Data_user _tmp )
	{
		if( !user_data.CopyFrom( _tmp ) ) {
			// 通常は何もしなくて良い
		}
	}

	/// <summary>
	/// Empties and refills the existing list object so references to card_list stay current;
	/// TrimExcess drops the old capacity and AddRange copies the elements, not the source list.
	/// Jewel flags are then marked again for the new cards. A null list leaves everything as it
	/// was.
	/// </summary>
	private void UpdateCardList( List<Data_card> _tmpList )
	{
		if( _tmpList != null ) {
			if( card_list == null ) { card_list = new List<Data_card>(); }
			card_list.Clear();
			card_list.TrimExcess();
			card_list.AddRange( _tmpList.ToArray() );
			SetEquipJewelData( );
		}else {
			// 通常は何もしなくて良い
		}
	}

	/// <summary>
	/// Replaces deck_list with a new list, so an earlier reference keeps the emptied old one. Each
	/// deck is rebuilt from its raw data with Init and this object's card_list rather than reused.
	/// </summary>
	private void UpdateDeckList( List<Data_deck> _tmpList )
	{
		if( _tmpList != null ) {
			deck_list.Clear();
			deck_list.TrimExcess();
			deck_list = null;

			if( deck_list == null ) { deck_list = new List<Data_deck>(); }
			for (int i=0, count=_tmpList.Count; i<count; i++) {
				Data_deck tmp = new Data_deck();
				tmp.Init( _tmpList[i].data ,card_list);
				deck_list.Add(tmp);
			}
		}else {
			// 通常は何もしなくて良い
		}
	}

	/// <summary>
	/// Same clear-and-refill as UpdateCardList, without the jewel step.
	/// </summary>
	private void UpdateItemList( List<Data_item> _tmpList )
	{
		if( _tmpList != null ) {
			if( item_list == null ) { item_list = new List<Data_item>(); }
			item_list.Clear();
			item_list.TrimExcess();
			item_list.AddRange( _tmpList.ToArray() );
		}else {
			// 通常は何もしなくて良い
		}
	}

	/// <summary>
	/// Clear-and-refill like UpdateItemList; the existing list object is kept.
	/// </summary>
	private void UpdateMaterialList( List<Data_material> _tmpList )
	{
		if( _tmpList != null ) {
			if( material_list == null ) { material_list = new List<Data_material>(); }
			material_list.Clear();
			material_list.TrimExcess();
			material_list.AddRange( _tmpList.ToArray() );
		}else {
			// 通常は何もしなくて良い
		}
	}

	/// <summary>
	/// After refilling, equipped flags are set again, because the flags set earlier sat on the
	/// replaced jewel objects.
	/// </summary>
	private void UpdateJewelList( List<Data_jewel> _tmpList )
	{
		if( _tmpList != null ) {
			if( jewel_list == null ) { jewel_list = new List<Data_jewel>(); }
			jewel_list.Clear();
			jewel_list.TrimExcess();
			jewel_list.AddRange( _tmpList.ToArray() );

			SetEquipJewelData();
		}else {
			// 通常は何もしなくて良い
		}
	}

	/// <summary>
	/// プレゼント数更新
	/// </summary>
	/// <param name="hash">Hash.</param>
	public void UpdatePresentCount( Hashtable hash ) {
		// Both values must be strings holding unsigned integers: a missing key gives uint.Parse a
		// null and throws ArgumentNullException, a non-string value throws InvalidCastException,
		// and text such as "-1" throws OverflowException.
		present_unread_count = uint.Parse( ( string )hash[ "present_unread_count" ] );
		present_count = uint.Parse( ( string )hash[ "present_count" ] );
	}

	/// <summary>
	/// カードに装備されているジュエルに装備ジュエルフラグ入れてやる
	/// </summary>
	private void SetEquipJewelData( ) {
		// For each card with a non-zero usr_user_jewel_id, flags the first jewel with the same id,
		// e.g. a card with id 42 marks jewel 42 as equipped; cards with id 0 are skipped. Flags
		// are only set to true here, never cleared.
		foreach( Data_card hCard in card_list) {
			if( hCard.usr_user_jewel_id == 0 ) {
				continue;
			}
			foreach( Data_jewel hJewel in jewel_list) {
				if( hCard.usr_user_jewel_id == hJewel.usr_user_jewel_id) {
					hJewel.isEquiped = true;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Selects the section UpdateData refreshes; the explicit numbers fix each value, and NONE
	/// matches no case in either overload.
	/// </summary>
	public enum eUpdateType
	{
		NONE					= 0,
		User_data				= 1,	// ユーザーデータ
		Card_list				= 2,	// 所持カードリスト
		Deck_list				= 3,	// デッキリスト
		World_list				= 4,	// ワールドリスト
		Item_list				= 5,	// 所持アイテムリスト
		Item_set				= 6,	// よく使うアイテムセット
		Banner_list				= 7,	// バナーリスト
		Present_unread_count	= 8,	// プレゼント未開封数
		Present_count			= 9,	// プレゼント総数
		Kingdom_blink_flag		= 10,	// 王国点滅フラグ
		Info_list				= 11,	// お知らせ情報リスト
		Ability_list			= 12,	// 特性リスト
		Material_list			= 13,	// 所持素材リスト
		Jewel_list				= 14,	// 所持ジュエルリスト
		Charges_list			= 15,	// 特訓用覚書情報
		Profile_list			= 16,	// プロフィールを通知
	}
}
