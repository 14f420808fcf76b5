/*
 * Entrance to multiplayer: Start waits for the mypage data, then resets and connects MenuPhoton.
 * On success it leaves any room and only then runs the base Start and pushes itself onto the menu
 * stack; on failure it returns to MenuMypage. Exiting disconnects through exitCallback. The create
 * and search buttons refuse to go on while the card list exceeds max_card and open the Streage
 * popup instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class MenuEntrance : MenuBehaviour
{
	private MenuPhoton mPhoton;

	void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// This hides the base Start, which Leave calls later, so the panel keeps the zero alpha from
	/// Awake until the connection and room leave finish.
	/// </summary>
	IEnumerator Start()
	{
		while (true) {
			if (menuRoot.global.mypage != null) {
				break;
			}
			yield return null;
		}
		exitCallback = Disconnect;
		mPhoton = MenuPhoton.Instance;
		mPhoton.Reset();
		mPhoton.Connect(menuRoot.global.mypage, Connected);
	}

	void Update()
	{
	}

    void OnEnable()
    {

        // A stored event_result_url opens a webview and loads that address as given, without the
        // Api URL conversion.
        var webviewUrl = menuRoot.LastData("event_result_url");
        if (webviewUrl!=null)
        {
            var title = string.Empty;
            SingletonMonoBehaviour<WebviewManager>.Instance.Create(title);
            SingletonMonoBehaviour<WebviewManager>.Instance.DirectLoadUrl((string)webviewUrl);
        }
     
    }

    public void OnMultiCreateClicked()
	{
		SoundManager.PlaySE(6);

		DownloadCheck();
		
		// The comparison is strict: 100 cards with a max_card of 100 goes on, while 101 opens the
		// popup.
		if (menuRoot.global.mypage.user_data.max_card < menuRoot.global.mypage.card_list.Count) {
			Streage();
			return;
		}
		if (menuRoot.global.mypage != null) {
			var hash = new Hashtable();
			// Single throws unless exactly one world has this type, and the normal world is used
			// only when the event world has a non-null, empty stage list.
			var data_world = menuRoot.global.mypage.world_list.Single(w => w.world_type_cd == WorldTypeCd.MultiEvent);
			var eventFlag = true;
			
			if (data_world.stage_list != null && data_world.stage_list.Count <= 0) {
				data_world = menuRoot.global.mypage.world_list.Single(w => w.world_type_cd == WorldTypeCd.MultiNormal);
				eventFlag = false;
			}
			hash["data_world"] = data_world;
			hash["event_flag"] = eventFlag;
			hash["reset"]      = false;
			menuRoot.LoadMenu("MenuStage", hash);
		}
	}
	
	public void OnMultiSearchClicked()
	{
		SoundManager.PlaySE(6);
		
		DownloadCheck();
		
		if (menuRoot.global.mypage.user_data.max_card < menuRoot.global.mypage.card_list.Count) {
			Streage();
			return;
		}
		menuRoot.LoadMenu("MenuMultiLobby");
	}

	public void BackMenu(Action end)
	{
		Hashtable reload = new Hashtable();
		reload["reset"] = true;
		menuRoot.LoadMenu("MenuMypage", reload);
		end();
	}

	private void Connected(bool connected)
	{
		if (connected) {
			mPhoton.LeaveRoom(Leave);
		} else {
			// 接続できないので、ここでもとに戻す
			Hashtable reload = new Hashtable();
			reload["reset"] = true;
			menuRoot.LoadMenu("MenuMypage", reload);
		}
	}

	private void Leave()
	{
		base.Start();
		object reset = menuRoot.LastData("reset");
		if (reset != null && (bool)reset) {
			// With a reset, going back runs BackMenu, which reloads MenuMypage with reset before
			// calling the completion action.
			insMenuCallback = BackMenu;
			menuRoot.ResetAndPushMenu(this);
		}
		else {
			menuRoot.PushMenu(this, null, true);
		}
		menuRoot.global.SetBackButton(true);
	}
	
	private void Disconnect(Action end)
	{
		MenuPhoton.Instance.Disconnect(end);
	}
	
	public void DownloadCheck()
	{
		Hashtable hash = new Hashtable ();
		hash["usr_user_id"] = Global.user.id;
		
		Api.Request("mypage/check", hash , delegate(object obj) {
		});
	}
	
	private void Streage()
	{
		string text = Global.GetText("Guardian_PossessionOver");
		text +=string.Format(Global.GetText("Guardian_Possession"),menuRoot.global.mypage.user_data.max_card, menuRoot.global.mypage.card_list.Count);
		// Button 1 asks for confirmation and requests user/addMaxCard, then stores the returned
		// user data and refreshes the global mypage; button 2 opens the guardian list.
		PopupAlert.CreateOkNg( Global.GetText("PopUp_Warning"), text, delegate(int idx) {
			switch(idx)
			{
			case 1: /* 拡張 */
			{
				var text2 = string.Format(Global.GetText("Shop_Possession_Extension"), menuRoot.global.mypage.user_data.max_card);
				PopupAlert.CreateOkNg(UtilText.GetText("Common_Storage", "ガーディアンBOX拡張"), text2, delegate(int index){
					switch(index)
					{
					case 1:
					{
						var hash = new Hashtable();
						hash["usr_user_id"] = Global.user.id;
						Api.Request("user/addMaxCard", hash, delegate(object obj) {
							var data = new DataBase (obj);
							menuRoot.global.mypage.UpdateData(data, Api_mypage.eUpdateType.User_data);
							menuRoot.global.updateMypage(menuRoot.global.mypage);
							var Maxcard = menuRoot.global.mypage.user_data.max_card;
							// A new max_card of 105 formats the message with 100 and 105.
							var text3 =string.Format(Global.GetText("Shop_Possession_Extension_Completion"), (Maxcard - 5), Maxcard);
							
							PopupAlert.CreateOk(UtilText.GetText("Common_Storage", "ガーディアンBOX拡張"), text3);
						});
						break;
					}
					case 2: /* 閉じる */
						break;
					}
				});
				break;
			}
			case 2: /* 整理 */
				menuRoot.global.changeBackObj(false);
				menuRoot.LoadMenu("MenuGuardianMenuList");
				break;
			}
		} ,UtilText.GetText("Common_Extension", "拡張"), UtilText.GetText("Common_Reduction", "整理")); 
	}
}
