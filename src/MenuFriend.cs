/*
 * Friend menu: Start sets the header and pushes the menu, resetting the stack when the last data
 * says reset. The follow and follower buttons open MenuFriendList with a list type, a CreateList
 * function that filters profile_list and a CheckRemove predicate. The search button shows a popup
 * whose input is sent to follow/search, and a non-empty result opens the same list. IsButtonPush
 * lets only one handler run until Update clears the flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MenuFriend : MenuBehaviour
{
	private bool isButtonPush;
		
	[SerializeField, HeaderAttribute("--フォロー検索Pop")] private GameObject searchPopPrefab;
	
	[SerializeField, HeaderAttribute("--招待ボタン")] private GameObject inviteButton;
	
	[SerializeField, HeaderAttribute("--WebViewクラス")]
	private MenuWebFriendInvitation friendInvitation;
	
	void Awake()
	{
		base.Awake();
		
		if(Global.user.regulation_cd == 1) inviteButton.SetActive(false);
	}

	void Start()
	{
		base.Start();
		
		header = UtilText.GetText("SubMenu_Friend");
		menuRoot.global.SetHeader(header);

		object reset = menuRoot.LastData("reset");
        Debug.Log("isreset : "+reset);
		if (reset != null && (bool)reset) {
			menuRoot.ResetAndPushMenu(this);
		}
		else {
			menuRoot.PushMenu(this, null, true);
		}
	}

	void Update()
	{ 
		if(isButtonPush) { isButtonPush = false; }
	}
	
	/// <summary>
	/// Returns false and sets the flag on the first press; later presses return true until the next
	/// Update.
	/// </summary>
	private bool IsButtonPush()
	{
		if(isButtonPush) return true;
		isButtonPush = true;
		return false;
	}

	public void OnFollowButtonClicked()
	{
		if(IsButtonPush()) return;
		SoundManager.PlaySE(6);
		
		Hashtable hash = new Hashtable ();
		hash.Add ("FriendListType", eFriendListType.FollowList);
		// The list evaluates this when it calls it, so it reads profile_list at that moment; the
		// menu argument is not used.
		Func<MenuFriendList, List<Data_supporter>> createList = delegate (MenuFriendList menu) {
			return menuRoot.global.mypage.profile_list.FindAll (x => x.CheckFollow());
		};
		hash.Add ("CreateList", createList);
		// True for an entry the user no longer follows.
		Predicate<Data_supporter> checkRemove = delegate (Data_supporter x) {
			return !x.CheckFollow();
		};
		hash.Add ("CheckRemove", checkRemove);
		
		menuRoot.LoadMenu("MenuFriendList", hash);
	}
	
	public void OnFollowerButtonClicked()
	{
		if(IsButtonPush()) return;
		SoundManager.PlaySE(6);
		
		Hashtable hash = new Hashtable ();
		hash.Add ("FriendListType", eFriendListType.FollowerList);
		Func<MenuFriendList, List<Data_supporter>> createList = delegate (MenuFriendList menu) {
			return menuRoot.global.mypage.profile_list.FindAll (x => x.CheckFollower());
		};
		hash.Add ("CreateList", createList);
		Predicate<Data_supporter> checkRemove = delegate (Data_supporter x) {
			return !x.CheckFollower();
		};
		hash.Add ("CheckRemove", checkRemove);
		
		menuRoot.LoadMenu("MenuFriendList", hash);
	}

	public void OnSearchFriendButtonClicked()
	{
		if(IsButtonPush()) return;
		SoundManager.PlaySE(5);
		
		GameObject viewObject = Instantiate(searchPopPrefab) as GameObject;
		Util.Attach(menuRoot.transform, viewObject.transform);
		UIPanel viewPanel = viewObject.GetComponent<UIPanel>();
		// NGUI draws higher depth on top, so 1100 places the popup above panels with lower depth.
		viewPanel.depth = 1100;
		var pop = viewObject.GetComponent<MenuFriendSearchPopup>();
		pop.InitPop((popup, user_name, player_id) => {
			Hashtable param = new Hashtable();
			param["usr_user_id"] = Global.user.id;
			param["user_name"] = user_name;
			param["player_id"] = player_id;
			param["page"] = 0;
			Api.Request("follow/search", param, delegate (object obj) {
				var data = new DataBase(obj);
				var searchList = data.CreateList<Data_supporter>("profile_list");
				// An empty result keeps the popup open and marks it not found; otherwise the popup
				// closes before the list loads.
				if (searchList.Count > 0) {
					popup.OnClose();
					Hashtable hash = new Hashtable ();
					hash.Add ("FriendListType", eFriendListType.SearchList);
					hash.Add ("SearchList", searchList);
					hash.Add ("SearchName", user_name);
					hash.Add ("SearchId", player_id);
					Predicate<Data_supporter> checkRemove = delegate (Data_supporter x) {
						// Search results are never removed from the list.
						return false;
					};
					hash.Add ("CheckRemove", checkRemove);
					menuRoot.LoadMenu("MenuFriendList", hash);
				}
				else {
					popup.SetNotFound();
				}
			});
		});
	}
	
	public void OnFriendInvitationButtonClicked()
	{
		if(IsButtonPush()) return;
		SoundManager.PlaySE(6);
		
		friendInvitation.CreateObject();
	}
}
