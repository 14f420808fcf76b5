/*
 * Shows, after a quest, the supporters the player does not yet follow and lets each be followed
 * through a confirmation popup. InitFollor stores the result screen and supporter list, draws the
 * header title and starts CreateList, which builds and slides in one item per unfollowed supporter
 * and runs the tutorial's friend-request steps. Each item calls Follow_Supporter. A confirmed
 * follow removes that item, and when none remain control returns to MenuQuestResult.OnOkClicked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuQuestResultFollor : MonoBehaviour {

	[SerializeField] MenuList memberMenuList;
	[SerializeField] MenuSupporterItem memberObj;
	[SerializeField] Transform top;
	[SerializeField] Transform buttom;

	[Header("--フォロー確認Pop")]
	[SerializeField] GameObject popPrefab;

	[Header("チュートリアルで使う")]
	[SerializeField] GameObject tutorialObj;
	
	MenuQuestResult mResult;
	List<Data_supporter> supList;

	/// <summary>
	/// Maps each listed supporter to its item's GameObject. CreateList fills it, and
	/// Follow_Supporter destroys and removes entries; its emptying ends this screen.
	/// </summary>
	Dictionary<Data_supporter, GameObject> supportObj;
	
	AtlasManager atlasMgr {
		get {
			return SingletonMonoBehaviour<AtlasManager>.Instance;
		}
	}
	
	void OnEnable(){

		//RaQuestResultかエラーが出ちゃうので初めに検査
		if(mResult == null){
			return;
		}
		mResult.menuRoot.global.DrawTitle(true, UtilText.GetText("Quest_Result_Not_Follow_User"));
	}
	
	public void InitFollor( 
		MenuQuestResult _mResult, 
		List<Data_supporter> _suprtlist)
	{
        mResult = _mResult;
        supList = _suprtlist;
        mResult.menuRoot.global.DrawTitle(true, UtilText.GetText("Quest_Result_Not_Follow_User"));
		StartCoroutine( CreateList() );
	}
	
	IEnumerator CreateList()
	{
		supportObj = new Dictionary<Data_supporter, GameObject>();

		// Only supporters whose CheckFollow is false are listed; with none, the screen closes at
		// once through OnClickOk.
		List<Data_supporter> NonFollowList = supList.FindAll(s => !s.CheckFollow());

        if (NonFollowList.Count <= 0) {
            OnClickOk();
        }

		//Listを作る
		memberMenuList.Initialize<MenuSupporterItem>( 
			mResult,
			top, buttom,
			memberObj,
			NonFollowList.Count,
			( MenuSupporterItem item, int cnt ) => {
			
			// Runs once per item with its index into NonFollowList. It fetches that supporter's
			// card and jewel atlases, wires the item to Follow_Supporter and records it in
			// supportObj. Dictionary.Add throws if the same supporter object appears twice.
			UIAtlas mypageBG = atlasMgr.cardAtlas.GetAtlas(GuardiansUtil.GetTexCardName(NonFollowList[cnt].card_data));
			UIAtlas jewelBG  = atlasMgr.jewelAtlas.GetAtlas(GuardiansUtil.GetTexJewelName(NonFollowList[cnt].card_data.mst_jewel_id));
			
			item.Initialize(Follow_Supporter, NonFollowList[cnt], mypageBG, jewelBG, 1);
			supportObj.Add(NonFollowList[cnt], item.gameObject);
			
		} , top, buttom, true);
		
		// Items slide in from the right edge over 0.5 seconds each, started 0.05 seconds apart;
		// the third item starts after 0.1 seconds.
		float delay = 0;
        foreach (MenuListItem item in memberMenuList.list)
        {
            iTween.MoveFrom(item.gameObject,
								iTween.Hash( "x", Configuration.WIDTH, "time", 0.5f, "islocal", true, "delay", delay));
			delay += 0.05f;
		}
        // One frame passes so the list is in place before the tutorial step at Story04 runs and is
        // waited for.
        yield return null;

        if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Story04)) {
            yield return StartCoroutine(SingletonMonoBehaviour<MenuTutorial>.Instance.FriendRequest());
        }

        if (!TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End)) {
            SingletonMonoBehaviour<MenuTutorial>.Instance.FriendRequestOpen();
        }

	}

    public void Follow_Supporter(Data_supporter member) {

        SoundManager.PlaySE(5);

        if (!TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End)) {
            SingletonMonoBehaviour<MenuTutorial>.Instance.FriendRecestPopOpen();
        }

		// The popup is attached under the global menu root. Choice 1 confirms the follow; 2 or any
		// other choice just closes it.
		GameObject objpop = Instantiate(popPrefab) as GameObject;
		Util.Attach(mResult.menuRoot.global.transform, objpop.transform);
		objpop.GetComponent<MenuFriendConfirmationPopup>().InitPop(Global.GetText("Friend_Follow_Setting"), Global.GetText("Friend_Follow_Confirmation"), member, supportObj[member], 
            (idex) =>
            {
                switch(idex){
                case 1:
                    if(!TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End))
                    {
                        SingletonMonoBehaviour<MenuTutorial>.Instance.FriendRecestPopOK();
                    }
                    Hashtable param = new Hashtable();
                    param["usr_user_id"] = Global.user.id;
                    param["follow_user_id"] = member.usr_user_id;
                    // Sends the player's and the supporter's user ids to follow/follow. The
                    // response refreshes the mypage profile list, and a completion alert naming
                    // the supporter is shown.
                    Api.Request("follow/follow", param,
                        (obj) =>
                        {
                            mResult.menuRoot.global.mypage.UpdateData(new DataBase(obj), Api_mypage.eUpdateType.Profile_list);
                            PopupAlert.CreateOk(Global.GetText("Friend_Follow_Completion"),member.user_name +"\n"+ Global.GetText("Friend_Follow_Completion_Text"),(_idx) =>
                            {
                                // Once the alert closes, the item is destroyed and dropped from
                                // supportObj. After the last one, the title is cleared and the
                                // result flow continues as in OnClickOk, without its sound.
                                Destroy(supportObj[member]);
                                supportObj.Remove(member);

                                if( supportObj.Count <= 0 )
                                {
                                    mResult.menuRoot.global.DrawTitle(false, string.Empty);
                                    mResult.OnOkClicked();
                                }
                                if(!TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End))
                                {
                                    SingletonMonoBehaviour<MenuTutorial>.Instance.FriendRecestPopOK();
                                }

                            });
                        }, null, null);
                    break;
                case 2:
                break;
                default:
                break;
                }
            });
	}
	
	public void OnClickOk() {
        SoundManager.PlaySE(6);

        mResult.menuRoot.global.DrawTitle(false, string.Empty);
		mResult.OnOkClicked();
	}
}
