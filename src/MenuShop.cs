/*
 * Drives the shop menu screen: on start it registers with menuRoot, positions itself and, when
 * mypage data exists, shows the card count against max_card. AP/BP recovery and storage extension
 * follow the same path: an OK/NG popup, then, on index 1, a server request. The reply updates the
 * shared mypage data, its used_ore value goes to a tracking call, and a completion popup ends the
 * flow. OnAccaunting instead loads the MenuShopCharges screen.
 */
using UnityEngine;
using System.Collections;

public class MenuShop : MenuBehaviour
{
	enum eType
	{
		ap,
		bp,
		MAX,
	}
	
	[Header("--現在のストレージの表示")]
	[SerializeField] private UILabel	storage;


	[Header("--NPC")]
	[SerializeField] private MenuNpcCharacter	npcCharacter;
	[SerializeField] private MenuNpcMessage		npcMessage;
	[SerializeField] private UITexture			npcTex;

	void Awake()
	{
		base.Awake();
	}

	void Start()
	{
		base.Start();

		menuRoot.PushMenu(this);

		menuRoot.SetPosY(this.transform, menuRoot.global.pointTop2);

		// Without mypage data the storage label is left unset, since Strage reads card_list and
		// max_card from it.
		if(menuRoot.global.mypage==null)
		{
			return;
		}

		Strage();
	}

	void Update()
	{
		// While npcTex is hidden, the NPC message is set again every frame from npcMessage's
		// current data.
		if( npcTex.gameObject.activeSelf == false)
			npcCharacter.SetMessage( npcMessage.GetMessageData() , 0.0f );
	}

	public void OnAccaunting()
	{
		SoundManager.PlaySE(SoundManager.eDefault.TouchButton);
		menuRoot.LoadMenu("MenuShopCharges");
	}

	/// <summary>
	/// Colours the count red only when the cards exceed max_card: 52 cards with a max of 50 gives
	/// "[ff0000]52[-]/50", while 50 of 50 stays white.
	/// </summary>
	void Strage()
	{
		//現在のレベルを所持可能数を越えているか
		bool count = menuRoot.global.mypage.user_data.max_card < menuRoot.global.mypage.card_list.Count;
		storage.text = (count?"[ff0000]":"[ffffff]")
							+ menuRoot.global.mypage.card_list.Count + "[-]/" 
							+ menuRoot.global.mypage.user_data.max_card;
	}
	

	void Recoevry(eType type)
	{
		Debug.Log(type.ToString());
		SoundManager.PlaySE(SoundManager.eDefault.Success);

		// The enum name is upper-cased for display, so ap shows as AP, while the request body
		// below sends the lower-case name.
		string text = string.Format(Global.GetText("Shop_Recovery_Pop"), type.ToString().ToUpper());
		string title = string.Empty;
		string productName = string.Empty;

		switch(type)
		{
			case eType.ap:
				title = Global.GetText("Shop_AP_Recovery");
				productName = "Recovery AP";
				break;
			case eType.bp:
				title = Global.GetText("Shop_BP_Recovery");
				productName = "Recovery BP";
				break;
		}
		
		// Only index 1 sends the request; any other choice closes the popup without action.
		PopupAlert.CreateOkNg(title,text,(int idx)=>{
			switch (idx)
			{
				case 1:
					var body = new Hashtable();
					body["usr_user_id"]	= Global.user.id;
					body["apbp"]	= type.ToString();
					
					Api.Request("user/recover", body, (result)=> {
						var db = new DataBase(result);
						menuRoot.global.mypage.UpdateData(db, Api_mypage.eUpdateType.User_data);
						menuRoot.global.updateMypage(menuRoot.global.mypage);
						
						//--課金ユーザーは、オレ捨てフラグ有効
						Data_used_ore used_ore = new Data_used_ore();
						used_ore.Init(db.getValue("used_ore"));
						TapjoyManager.TrackUseOreEvent(productName, used_ore);

						PopupAlert.CreateOk(title, string.Format(Global.GetText("Shop_Recivery_Completion"), type.ToString().ToUpper()));
					});
					break;
			}
		});
	}
	
	public void OnClickRecoevryAP()
	{
		Recoevry(eType.ap);
	}
	
	public void OnClickRecoevryBP()
	{
		Recoevry(eType.bp);
	}
	
	public void OnExtension()
	{
		SoundManager.PlaySE(SoundManager.eDefault.Success);

		string strageText = string.Format(Global.GetText("Shop_Possession_Extension"),menuRoot.global.mypage.user_data.max_card.ToString() );

		PopupAlert.CreateOkNg(UtilText.GetText("Common_Storage", "ガーディアンBOX拡張"), strageText, (int idx)=>{
			switch (idx)
			{
				case 1:
					var body = new Hashtable();
					body["usr_user_id"]	= Global.user.id;
					
					Api.Request("user/addMaxCard", body, (result)=> {
						var db = new DataBase(result);
						menuRoot.global.mypage.UpdateData(db, Api_mypage.eUpdateType.User_data);
						menuRoot.global.updateMypage(menuRoot.global.mypage);

						//--課金ユーザーは、オレ捨てフラグ有効
						Data_used_ore used_ore = new Data_used_ore();
						used_ore.Init(db.getValue("used_ore"));
						TapjoyManager.TrackUseOreEvent("Extension Strage", used_ore);
						
						// Strage runs after the mypage update so the label shows the new max_card.
						Strage();
						uint index = menuRoot.global.mypage.user_data.max_card;

						// The message shows the previous limit as the new max_card minus 5, so 55
						// gives 50 and 55.
						string text = string.Format(Global.GetText("Shop_Possession_Extension_Completion"),(index-5).ToString(),index.ToString());

						PopupAlert.CreateOk(UtilText.GetText("Common_Storage", "ガーディアンBOX拡張"), text);
					});
					break;
			}
		});
	}
}
