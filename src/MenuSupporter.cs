/*
 * Shows the helper list for the chosen quest and hands the picked helper to the sortie menu. Start
 * registers the menu, raises the loading count, takes quest and stage from the previous menu's
 * data and runs InitFriendSelect. That coroutine fetches the helpers (from a tutorial API until
 * the tutorial has ended), waits for the reply, then builds the card and jewel atlases in two
 * parallel coroutines and waits for both flags before InitSupportList orders the helpers and
 * builds the animated list. A click locks the menu, moves the other items off screen and loads
 * MenuSortie with quest, stage and helper.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RaldeZa;

public class MenuSupporter : MenuBehaviour {

	[SerializeField]
	private MenuList menuList;
	[SerializeField]
	private MenuSupporterItem itemObj;
	[SerializeField]
	private Transform bottom;

	private List<Data_supporter> mFriendlist;
	private Data_quest mQuest;
	private Data_stage mStage;
	private string mPass;
	/// <summary>
	/// Set by CardAtras and JewelAtras when their atlas is built; InitFriendSelect waits until both
	/// are true.
	/// </summary>
	private bool cardFlag;
	private bool jewelFlag;

	void Awake()
	{
		base.Awake();
		header = Global.GetText("Quest_Helper");
	}

	void OnDestroy()
	{
	}

	// Use this for initialization
	IEnumerator Start () {
		base.Start();

		menuRoot.PushMenu( this, null, false );

		Loading.AddCount();

		var quest = menuRoot.LastData( "data_quest" );
		// Without stored data an empty Data_quest is used, so later reads of mst_quest_id still
		// have an object.
		if ( mQuest == null )
		{
			mQuest = new Data_quest();
			if( quest != null )
			{
				mQuest = quest as Data_quest;
			}
		}
		var stage = menuRoot.LastData( "data_stage" );
		if ( mStage == null )
		{
			mStage = new Data_stage();
			if( stage != null )
			{
				mStage = stage as Data_stage;
			}
		}

		// Start does not finish until the list has been built.
		yield return StartCoroutine( "InitFriendSelect" );
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator InitFriendSelect()
	{
		User user = Global.user;
		bool isend = false;
		if( user.isExists )
		{
			string api = "follow/helperList";
			// The helper-list API is used only once the tutorial has reached End.
			if( ! TutorialManager.isNowProgress ( TutorialManager.eDegreeOfProgress.End ) )
			{
				api = "tutorial/tutorialHelperList";
			}

			Hashtable hash = new Hashtable();
			hash["usr_user_id"] = user.id;
			hash["mst_world_id"] = mStage.mst.mst_world_id;
			hash["mst_stage_id"] = mStage.mst_stage_id;
			hash["mst_quest_id"] = mQuest.mst_quest_id;
			Api.Request( api, hash, (result)=>
           	{
				DataBase responsJson = new DataBase( result );
				mFriendlist = responsJson.CreateList<Data_supporter>( "profile_list" );

                // In the QuestSelect tutorial the list is cut to its first four; e.g. 7 entries
                // give RemoveRange(4, 3), leaving 4, and four or fewer stay as they are.
                if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.QuestSelect))
                {
                    if (mFriendlist.Count >= 5)
                    {
                        mFriendlist.RemoveRange(4, mFriendlist.Count-4);
                    }
                }

				isend = true;
			} , null, null, false);
		}
		else
		{
			// With no user the list is empty and isend is already true, so the wait loop below is
			// skipped.
			mFriendlist = new List<Data_supporter>();
			isend = true;
		}

		while( ! isend )
		{
			yield return null;
		}

		// Balances the AddCount in Start once the reply has arrived.
		Loading.SubCount();
		
		cardFlag = false;
		jewelFlag = false;
		StartCoroutine( CardAtras( mFriendlist ) );
		StartCoroutine( JewelAtras( mFriendlist ) );

		while( ! ( cardFlag && jewelFlag ) )
		{
			yield return null;
		}

		InitSupportList();
	}

	void InitSupportList()
	{
		List<Data_supporter> friendList = new List<Data_supporter>();

		// Takes follow_cd 3, then 2, 1, 0, keeping reply order within each value; e.g. codes 0, 3,
		// 5 give the order 3, 0, and the 5 is left out.
		for(  byte i = 4; i > 0; i-- )
		{
			List<Data_supporter> cd_list = (mFriendlist.Where( s => s.follow_cd == (i - 1) )).ToList();
			foreach( Data_supporter f in cd_list )
			{
				friendList.Add( f );
			}
		}

		// Each item looks up its card and jewel sprites by index in the atlases built before this
		// call.
		menuList.Initialize<MenuSupporterItem>( this, menuRoot.global.pointTop1, bottom, itemObj, friendList.Count, (item, cnt)=>
		                                       {
		                                       		var atlas = atlasMgr.cardAtlas.GetAtlas( GuardiansUtil.GetTexCardName( friendList[cnt].card_data ) );
													var jewel = atlasMgr.jewelAtlas.GetAtlas( GuardiansUtil.GetTexJewelName( friendList[cnt].card_data.mst_jewel_id ) );
													item.Initialize( OnFriendClicked, friendList[cnt], atlas, jewel , 0);
		                                       }, menuRoot.global.pointTop2, menuRoot.global.pointBottom2, true
		                                       );
		
		// Items enter from the bottom with 0.05 s more delay each: item k starts after 0.05·k s.
		float c = 0f;
		foreach( MenuListItem fri in menuList.list )
		{
			UtilMove.enter( fri.gameObject, UtilMove.SIDE.BOTTOM, 0.4f, c, iTween.EaseType.easeOutCubic );
			c += 0.05f;
		}

		if( MenuTutorial.isNowQuestSellect() )
		{
			SingletonMonoBehaviour<MenuTutorial>.Instance.StartCoroutine( SingletonMonoBehaviour<MenuTutorial>.Instance.SupportSellect() );
		}
	}

	IEnumerator CardAtras( List<Data_supporter> frilist )
	{
		List<string> cardName = new List<string>();
		foreach( Data_supporter fri in frilist )
		{
			// Entries without card data are skipped, and each texture name is added once.
			if( fri.card_data != null && ! cardName.Contains( GuardiansUtil.GetTexCardName( fri.card_data.mst_card_id ) ) )
			{
				cardName.Add( GuardiansUtil.GetTexCardName( fri.card_data.mst_card_id ) );
			}
		}
		atlasMgr.CreateCardAtlas( "CardAtlas" );
		yield return StartCoroutine( atlasMgr.AddTexCardAtlas( cardName ) );
		
		cardFlag = true;
	}

	IEnumerator JewelAtras( List<Data_supporter> frilist )
	{
		List<string> jewelName = new List<string>();
		foreach( Data_supporter fri in frilist )
		{
			// Entries with mst_jewel_id 0 are skipped, and each texture name is added once.
			if( fri.card_data.mst_jewel_id != 0 && ! jewelName.Contains( GuardiansUtil.GetTexJewelName( fri.card_data.mst_jewel_id ) ) )
			{
				jewelName.Add( GuardiansUtil.GetTexJewelName( fri.card_data.mst_jewel_id ) );
			}
		}
		atlasMgr.CreateJewelAtlas( "JewelAtlas" );
		yield return StartCoroutine( atlasMgr.AddTexJewelAtlas( jewelName ) );
		
		jewelFlag = true;
	}

	public void OnFriendClicked( Data_supporter dsupport )
	{
		// Frientの選択音
		SoundManager.PlaySE( SE.SE_006_Cancel );
		// MenuSortie receives quest, stage and the chosen helper under these keys.
		Hashtable hash = new Hashtable();
		hash["data_quest"] = mQuest;
		hash["data_stage"] = mStage;
		hash["data_support"] = dsupport;

		// The lock stays on while the items leave and the next menu loads.
		menuRoot.Lock();
		StartCoroutine( clickMove( "MenuSortie", hash ) );
	}

	private IEnumerator clickMove( string menuScene, Hashtable hash )
	{
		// Items before the clicked one in list order leave upward, the clicked one stays and has
		// its flag cleared, and those after leave downward; e.g. A, B clicked, C: A goes up, B
		// stays, C goes down.
		bool up = true;
		float time = 0.4f;
		foreach( MenuListItem item in menuList.list )
		{
			if( ((MenuSupporterItem)item).clicked )
			{
				((MenuSupporterItem)item).clicked = false;
				up = false;
			}
			else if( up )
			{
				UtilMove.leave( item.gameObject, UtilMove.SIDE.TOP, time, 0f, iTween.EaseType.easeInCubic );
			}
			else
			{
				UtilMove.leave( item.gameObject, UtilMove.SIDE.BOTTOM, time, 0f, iTween.EaseType.easeInCubic );
			}
		}
		
		// Waits the same 0.4 s as the leave animation before loading the next menu.
		yield return new WaitForSeconds( time );
		menuRoot.LoadMenu( menuScene, hash );
	}

	public override void OnBack ()
	{
		// Puts back the items that clickMove moved off screen.
		base.OnBack ();
		// 要素の位置リセット
		menuList.resetItemPos();
	}
	
}
