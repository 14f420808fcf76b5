/*
 * Runs the my-page menu. Start registers the page with menuRoot and waits for the mypage data. It
 * then fills the deck view, the present badge, the kingdom blink and the help/kingdom visibility,
 * and chains the info WebView, the friend-point popup and the tutorial. OnEnable refreshes counts,
 * deck and banner when the page is shown again, and asks the server whether the date has changed.
 * Navigation handlers pass through IsButtonPush so only one press counts, call
 * changeBackObj(false), load the next menu and call Exit to hide the banner.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Priratix;

// マイページ
public class MenuMypage : MenuBehaviour
{
	// プレゼントボックスボタン
	[SerializeField]
	[Header("---プレゼントボックスボタン")]
	private UISprite presentBoxButtonBG;

	// プレゼントボックスの件数のアクティブ制御用
	[SerializeField]
	[Header("---プレゼントボックスの件数のアクティブ制御用")]
	private BadgesController presentBadges;
	
	// 公国ボタンの画像(点滅用)
	[SerializeField]
	[Header("---公国ボタンの画像(点滅用)")]
	private UISprite kingdomBtSprite;
	
	// マイページ用デッキ表示クラス
	[Header("---マイページ用デッキ表示クラス")]
	[SerializeField]
	private MenuMypageDeckDraw mypageDeckDraw;

	// バナー表示用
	[Header("---バナー表示用")]
	[SerializeField]
	private MenuBannerList menuBanner;
	
	// 全身用Spineデータ
	[SerializeField]
	[Header("---全身用Spineデータ")]
	private PlayerSpineControl spineCtrl;

	/// <summary>
	/// Debug entry point, hidden unconditionally in Awake.
	/// </summary>
	[SerializeField]
	private UIButton LoginBonusTestButton;

	/// <summary>
	/// Shown only while the first normal-world stage is uncleared; kingdomObj is shown only after
	/// it is cleared, and both are handed to the tutorial.
	/// </summary>
	[Header("序章クリアまでのあいだ使うヘルプ系")]
	[SerializeField]
	GameObject HelpButton;
	
	[SerializeField]
	GameObject HelpObj;

	[SerializeField]
	GameObject kingdomObj;

	/// <summary>
	/// Set by the first IsButtonPush call and cleared by the next Update, so any further presses
	/// before that Update are ignored.
	/// </summary>
	private bool isButtonPush;

	/// <summary>
	/// Holds present_count; when it is zero, OnPresentBoxClicked only plays a buzzer.
	/// </summary>
	private uint totalPresentCount; // プレゼントボックスの合計件数を保持
	// 配達物とキャラ契約の合計を表示してたが、配達物系(プレゼントボックス)とキャラ契約系を分けたので、キャラ契約側プロパティは不要
	private uint deliveryBoxCount { get; set; } // 配達物

	/// <summary>
	/// Static, so it outlives this instance. While true, Start plays slide-in moves and opens the
	/// info WebView. Start and OnInfomationButton both clear it.
	/// </summary>
	private static bool is_first = true;

	private void Awake()
	{
		base.Awake();
		// The test button is hidden for every instance.
		LoginBonusTestButton.gameObject.SetActive(false);
	}

	private IEnumerator Start()
	{
		base.Start();

		// The "reset" entry is set to true by MenuPhoton.OnConnectionFail, so returning from a
		// failed multiplayer connection clears the menu stack instead of pushing onto it.
		object isreset = menuRoot.LastData("reset");
		if(isreset != null && (bool)isreset) {
			menuRoot.ResetAndPushMenu(this);
		}
		else {
			menuRoot.PushMenu(this);
		}

		header = UtilText.GetText("Menu_TitleBar");
		menuRoot.global.SetHeader(header);

		spineCtrl.SetPanel(panel);
		spineCtrl.Init();

		if (is_first)
		{
			// Enters the character from an offset of -400 on x, only on the first visit.
			UtilMove.enter(spineCtrl.gameObject, new Vector2(-400.0f, 0.0f));
		}

		// Polls once per frame until the mypage data exists, since every later step dereferences
		// it.
		while(menuRoot.global.mypage == null) {
			yield return null;
		}

		this.exitCallback = Exit;

		// Finds the list index whose deck_no matches the user's current deck. For example, deck_no
		// 2 stored at index 1 gives 1. With no match, the first deck (index 0) is shown.
		int deckNo = 0;
		Data_deck deck = null;
		for(var i = 0; i < menuRoot.global.mypage.deck_list.Count; ++i) {
			deck = menuRoot.global.mypage.deck_list[i];
			if((int)menuRoot.global.mypage.user_data.deck_no == deck.deck_no) {
				deckNo = i;
				break;
			}
		}

		// マイページ用デッキ表示初期化
		StartCoroutine(this.mypageDeckDraw.Init(menuRoot.global.mypage.deck_list[deckNo].card));
		
		if (is_first)
		{
			UtilMove.enter(this.mypageDeckDraw.gameObject, new Vector2(350.0f, 0.0f));
		}

		// Called with true on entry, and with false before every navigation below.
		menuRoot.global.changeBackObj(true);

		// デリバリーボックスにある合計件数を設定
		this.deliveryBoxCount = menuRoot.global.mypage.present_unread_count;
		// The badge shows the unread count, while present_count alone decides button colour and
		// whether the box can be opened.
		this.SetCounterData(eCounterType.DeliveryBox, this.deliveryBoxCount);

		// プレゼントボックス(配達物を受け取る画面)の合計件数を設定
		CheckPresentCount(menuRoot.global.mypage.present_count);
		
		if(menuRoot.global.mypage.kingdom_blink_flag == true)
		{
			// 公国解放済み、未観覧なら点滅
			Hashtable hash = new Hashtable();
			hash["from"] = 1.0f;
			hash["to"] = 0.5f;
			hash["looptype"] = iTween.LoopType.pingPong;
			hash["time"] = 0.7f;
			hash["onupdate"] = "OnBlinkUpdate";
			// Tweens a value from 1 to 0.5 and back, 0.7 s per leg, calling OnBlinkUpdate with
			// each value to set the kingdom button's alpha.
			iTween.ValueTo(this.gameObject, hash);
		}

		// マイページ遷移時にキングダムを機能させるためBGMを再生する。
		SoundManager.PlayBGM(1);


		// 通常ワールド最初のステージのクリア状況でヘルプボタンと公国の表示を切り替える
		var stegeList = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.world_list.Where(w => w.world_type_cd == WorldTypeCd.SingleNormal).Single().stage_list;
		// Single throws unless exactly one SingleNormal world exists; element 0 is taken as the
		// first stage.
		if (!stegeList[0].clear_flag)
			HelpButton.SetActive(true);
		else
			HelpButton.SetActive(false);

		if (stegeList[0].clear_flag)
			kingdomObj.SetActive(true);
		else
			kingdomObj.SetActive(false);

		// EntryScaleMoveが終わってからUtilMove.enter()実行
		while(transform.localScale.x < 1f) {
			yield return null;
		}
		{
			// バナー取得
			StartCoroutine(this.menuBanner.SetupBanner(menuRoot.global.mypage, menuRoot.global.bannerTexDictionary));
		}
		
		// WebView
		if (is_first)
		{
			// フェードアウト完了待ち
			while(Fade.isFade) {
				yield return null;
			}
			// アラートポップアップ、コネクト中ポップアップが消えてない場合でもWebViewのポップアップを表示させない
			while(PopupAlert.isAlert) {
				yield return null;
			}

			// アラートポップアップ後にWebViewを即座に起動するとWebViewのバックグラウンドが表示し終わる前に起動してしまうため、
			// 表示し終わってから開放する必要がある。
			string titleText = "お知らせ";
			// The close callback of the info WebView starts the chain, so the friend-point popup,
			// the tutorial and any pending event page appear only after the notice is dismissed.
			SingletonMonoBehaviour<WebviewManager>.Instance.Create(titleText, null, () =>
			{
				this.GetFriendPointPopupOpen(()=>
				{
					GameObject[] objs = new GameObject[]
					{
						HelpButton, kingdomObj
					};
					MenuTutorial.secondTutoRun(TutorialManager.eDegreeOfProgressSecond.Mypage, objs);

					//イベント画面から戻ってきた場合専用のメソッド内容
					if (Global.eventUrl != null)
					{
						// A second WebView is opened straight onto the stored event URL. Clearing
						// Global.eventUrl afterwards makes it open only once.
						SingletonMonoBehaviour<WebviewManager>.Instance.Create(string.Empty, null, null);
						//イベント画面へのURLが設定されていればイベント画面をロード
						SingletonMonoBehaviour<WebviewManager>.Instance.DirectLoadUrl(Global.eventUrl);
						Global.eventUrl = null;
					}
				});
			});
			SingletonMonoBehaviour<WebviewManager>.Instance.LoadUrl(Configuration.WEB_INFO_INDEX);
			
			// Later Start runs take the else branch, which skips the info WebView but runs the
			// same follow-up chain.
			is_first = false;
		}
		else
		{
			this.GetFriendPointPopupOpen(()=>
			{
				GameObject[] objs = new GameObject[]{HelpButton, kingdomObj};
				MenuTutorial.secondTutoRun(TutorialManager.eDegreeOfProgressSecond.Mypage, objs);

				//イベント画面から戻ってきた場合専用のメソッド内容
				if (Global.eventUrl != null)
				{
					SingletonMonoBehaviour<WebviewManager>.Instance.Create(string.Empty, null, null);

					SingletonMonoBehaviour<WebviewManager>.Instance.DirectLoadUrl(Global.eventUrl);
					Global.eventUrl = null;
				}
			});
		}
	}

	// 画面終了
	public void Exit(Action _end)
	{

		// Hides the banner; WaitScale shows it again when the page is re-enabled.
		if(this.menuBanner != null) {
			this.menuBanner.gameObject.SetActive(false);
		}

		// Navigation handlers pass null, so no follow-up runs in that case.
		if(_end != null) {
			_end();
		}
	}

	public void OnBlinkUpdate(float _value)
	{
		this.kingdomBtSprite.alpha = _value;
	}

	private void OnDestroy()
	{
	}

	// ボタン押したかチェック
	public bool IsButtonPush()
	{
		// Returns false to the first caller and marks the press; callers before the next Update
		// get true and return early.
		if(this.isButtonPush == true) 
            return true;
		
        this.isButtonPush = true;
		
        return false;
	}

	private void Update()
	{
		if(this.isButtonPush == true) {
			this.isButtonPush = false;
		}
	}

	private void OnEnable()
	{
		// On the very first enable the global data or mypage may not exist yet; Start covers that
		// case by waiting.
		if (menuRoot.global != null)
		{
			menuRoot.global.changeBackObj(true);

			if(menuRoot.global.mypage != null)
			{
				// Atlases are released before the deck view and badge are refreshed.
				atlasMgr.DestroyAllAtlas(); //最適化のため一旦削除

				// プレゼントボックス(配達物を受け取る画面)から戻ってきた場合受信データから表示数を更新
				this.deliveryBoxCount = menuRoot.global.mypage.present_unread_count;
				this.SetCounterData(eCounterType.DeliveryBox, this.deliveryBoxCount);
				
				// プレゼントボックス(配達物を受け取る画面)から戻ってきたらボタンを押したのでここで合計件数を設定します。
				CheckPresentCount(menuRoot.global.mypage.present_count);

				// 戦場から戻った時、デッキの更新だけでいいのに全身SDいらない
				// deckNoを使いたいのですが、同じくIndexから名前取得を実施していました。
				uint _currentDeckNo = menuRoot.global.mypage.user_data.deck_no - 1;
				// Here the index is deck_no minus 1, which assumes the decks are listed in deck_no
				// order starting at 1. For example, deck_no 3 reads deck_list[2].
				mypageDeckDraw.Enable(menuRoot.global.mypage.deck_list[(int)_currentDeckNo].card);

				// EntryScaleMoveが終わってからUtilMove.enter()実行
				StartCoroutine(this.WaitScale());
				
				// Runs on every re-enable, but the request goes out only when the stored login
				// time falls before the current date.
				CheckLoginBonus();
			}
		}
	}

	/// <summary>
	/// Waits for the entry scale animation to reach full size before re-showing the banner hidden
	/// by Exit.
	/// </summary>
	private IEnumerator WaitScale()
	{
		while(transform.localScale.x < 1f) {
			yield return null;
		}

		if(this.menuBanner != null) {
			this.menuBanner.gameObject.SetActive(true);
		}
	}

	// ログインボーナスのチャック
	void CheckLoginBonus()
	{
		// The request is sent when the last login's day, month or year is lower than the current
		// one. For example, a last login on the 10th seen on the 11th triggers it.
		var last = Global.lastLoginTime;
		var now = DateTime.Now;
		if( last.Day < now.Day
			|| last.Month < now.Month
			|| last.Year < now.Year )
		{
			var param = new Hashtable();
			param["usr_user_id"] = Global.user.id;
			param["app_version"] = Configuration.appVersion;
			Api.Request("user/login", param, (result) => {
				var res = result as Dictionary<string, object>;
				if( res != null )
				{
					uint login_bonus_flag = DataGetter.GetDictData<uint>(res, "login_bonus_flag");
					// A login_bonus_flag of 0 marks the login bonus as available; the fp values
					// are shown later by GetFriendPointPopupOpen.
					Global.isLoginBonus = (login_bonus_flag == 0);

					Global.fp_charge = DataGetter.GetDictData<uint>(res, "fp_charge");
					Global.fp_count = DataGetter.GetDictData<uint>(res, "fp_count");
					Global.user.regulation_cd = DataGetter.GetDictData<byte>(res, "regulation_cd");

					// Updating the time stops further requests from re-enables later the same day.
					Global.lastLoginTime = DateTime.Now;
					// A nonzero flag means a reset is needed: after OK the screen fades out, the
					// menu root exits if present, and the GetUpdate scene reloads resources.
					if(login_bonus_flag != 0) {
						// リセットフラグがたっていたので、startからリソースリロードする

						PopupAlert.CreateOk(string.Empty, "日付が変わりました。", (int id) => {
							Fade.Out();
							if (SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
								SingletonMonoBehaviour<MenuUIRoot>.Instance.Exit (0f);
							}
							App.LoadLevel("GetUpdate");	
						});
					}
				}
			});
		}
	}

	// クエスト
	public void OnQuestClicked()
	{
		if(IsButtonPush()) 
            return;
		
        SoundManager.PlaySE(SEID.PUSH2);

        menuRoot.global.changeBackObj(false);
		menuRoot.LoadMenu("MenuEntrance");
		Exit(null);
	}

	// シングルクエスト
	public void OnQuestSoloClicked()
	{
		if(IsButtonPush()) 
            return;
		
        SoundManager.PlaySE(SEID.PUSH2);
		// The popup appears only when owned cards exceed max_card. For example, max 50 with 51
		// cards is blocked, while 50 cards passes.
		if(menuRoot.global.mypage.user_data.max_card < (uint)menuRoot.global.mypage.card_list.Count) 
        {//上限値都合のダイアログ表示
			Streage();
			return;
		}

		menuRoot.global.changeBackObj(false);
		if(menuRoot.global.mypage != null)
        {
			var data = new Hashtable();
            // The single normal world is passed to MenuStage under "data_world".
            data["data_world"] = menuRoot.global.mypage.world_list.Where(w => w.world_type_cd == WorldTypeCd.SingleNormal).Single();
            menuRoot.LoadMenu("MenuStage", data);
			
            Exit(null);
		}
	}

	// 上限値を超えているのでパネル表示
	void Streage()
	{
		// Builds the over-capacity warning with {0} as max_card and {1} as the owned count. It
		// then offers to extend the box or to go to the guardian list.
		StringBuilder text = new StringBuilder();
		text.Append(UtilText.GetText("Guardian_PossessionOver", "ガーディアンの所持数が\nガーディアンBOXの上限を超えています。\nガーディアンBOXを拡張するか\nガーディアンを整理してください。\n\n"));
		string text_storage_max = UtilText.GetText("Guardian_Possession", "ガーディアンBOX  {0}\n所持数\u3000\u3000\u3000\u3000 [ff0000]{1}[-]");
		text.Append(string.Format(text_storage_max, menuRoot.global.mypage.user_data.max_card, menuRoot.global.mypage.card_list.Count));
		PopupAlert.CreateOkNg(UtilText.GetText("PopUp_Warning", "注意"), text.ToString(), (int _idx) =>
         {
			// Index 1 opens the extension confirmation; index 2 leaves for MenuGuardianMenuList.
			switch(_idx)  
            {
			 case 1:
				string text_extension = string.Format(Global.GetText("Shop_Possession_Extension"), menuRoot.global.mypage.user_data.max_card.ToString());
				PopupAlert.CreateOkNg(UtilText.GetText("Common_Storage", "ガーディアンBOX拡張"), text_extension, (int _index) =>
				{
					switch(_index) 
                    {
					 case 1:
								var param = new Hashtable();
								param["usr_user_id"] = Global.user.id;
								// On success the returned user data replaces mypage.user_data and
								// is pushed to global before the completion text is built.
								Api.Request("user/addMaxCard", param, (obj)=>
								{
									DataBase db = new DataBase(obj);
									menuRoot.global.mypage.UpdateData(db, Api_mypage.eUpdateType.User_data);
									menuRoot.global.updateMypage(menuRoot.global.mypage);
									var _strageNum = menuRoot.global.mypage.user_data.max_card;
									// The old size is shown as the new max_card minus 5. For
									// example, a new size of 55 is reported as 50 to 55.
									string complete_text = string.Format(Global.GetText("Shop_Possession_Extension_Completion"),(_strageNum - 5).ToString(),_strageNum.ToString());
									PopupAlert.CreateOk(UtilText.GetText("Common_Storage", "ガーディアンBOX拡張"), complete_text, null);
								});
						break;

					 case 2:
						break;
					}
				});
				break;
			 case 2:
				menuRoot.global.changeBackObj(false);
				menuRoot.LoadMenu("MenuGuardianMenuList");
				Exit(null);
				break;
			}
		},UtilText.GetText("Common_Extension", "拡張"), UtilText.GetText("Common_Reduction", "整理"));
	}

    // マルチクエスト
    public void OnQuestMaltiClicked()
    { //MenuQuestModeを飛ばしてMenuEntranceへ
        // Same capacity check as solo quest, then goes straight to MenuEntrance.
        if (IsButtonPush()) return;

        SoundManager.PlaySE(SEID.PUSH2);
        if (  menuRoot.global.mypage.user_data.max_card < (uint)menuRoot.global.mypage.card_list.Count)
        {//上限値都合のダイアログ表示
            Streage();
            return;
        }

        menuRoot.global.changeBackObj(false);
		menuRoot.LoadMenu("MenuEntrance");
		Exit(null);
    }
	/// <summary>
	/// プレゼントボックスボタンを押した
	/// </summary>
	public void OnPresentBoxClicked()
	{
		if(IsButtonPush()) return;

		// プレゼントボックスの合計件数を保持しているプロパティが0なら
		// ボタンを押しても受取画面に行かない
		if(this.totalPresentCount <= 0)
		{
			// ブービー音再生
			SoundManager.PlaySE(SEID.BUZZER);
		}
		else
		{
			// SE再生
			SoundManager.PlaySE(SEID.PUSH2);

			// プレゼントボックス画面へ
			menuRoot.global.changeBackObj(false);
			// Passes both the total and the unread counts so MenuPresentBox can show them.
			Hashtable data = new Hashtable();
			data ["present_cnt"] = menuRoot.global.mypage.present_count;
			data ["present_unread_cnt"] = this.deliveryBoxCount;

			this.menuRoot.LoadMenu ("MenuPresentBox", data);

			this.Exit (null);
		}
	}

	//公国遷移ボタン
	public void OnKingdomClicked()
	{
		if(IsButtonPush()) return;

		SoundManager.PlaySE(SEID.PUSH2);
		
		menuRoot.global.changeBackObj(false);
		menuRoot.LoadMenu("MenuKingdom");		

		Exit(null);
	}

	/// <summary>
	/// ボタン押したらWebViewで/info/を開く
	/// </summary>
	public void OnInfomationButton() // お知らせ
	{
		if(IsButtonPush()) 
            return;

		// SE再生
		SoundManager.PlaySE(SEID.PUSH1);

		//WebView
		string titleText = "お知らせ";
		// Opens the notice WebView with no close callback, so the friend-point and tutorial chain
		// from Start does not run here.
		SingletonMonoBehaviour<WebviewManager>.Instance.Create(titleText, null, null);
		SingletonMonoBehaviour<WebviewManager>.Instance.LoadUrl(Configuration.WEB_INFO_INDEX);
		is_first = false;
	}

	/// <summary>
	/// このマイページ上で表示されてるガーディアンのタップで契約ガーディアン参照できる
	/// </summary>
	public void OnCharactor()
	{
		if(IsButtonPush())
		{
			return;
		}
		//契約ガーディアンは特定のランク以上でないと解放されない
		if (menuRoot.global.mypage.user_data.lv < Configuration.RESTRICT_ABLITY_RANK)
		{
			// Below the required rank the tap is ignored silently, with no sound.
			return;
		}
		// SE再生
		SoundManager.PlaySE(SEID.PUSH2);

		menuRoot.global.changeBackObj(false);
		menuRoot.LoadMenu("MenuAbility");
		Exit(null);
	}
	
	public void OnHelp()
	{
		// Toggles the help panel on each press.
		this.HelpObj.SetActive(!HelpObj.activeSelf);
	}

	// カウンターの値を設定
	public enum eCounterType
	{
		None,		
		DeliveryBox,// プレゼントボックス
	}
	/// <summary>
	/// Only DeliveryBox updates anything; None falls through without effect.
	/// </summary>
	private void SetCounterData(eCounterType _eCounterType ,uint _count)
	{
		switch(_eCounterType)
		{
		case eCounterType.DeliveryBox: presentBadges.Initialize((int)_count); break; // プレゼントボックス
		}
	}

	// プレゼントボックスの合計件数をチェック
	// 0なら()大丈夫だけど0じゃなければカウンターの中身をチェック
	private void CheckPresentCount(uint _presentCount)
	{
		this.totalPresentCount = _presentCount;

		// プレゼントが0ならボタンを押しても何も起こらない
		if(this.totalPresentCount > 0)
		{
			// White marks an openable present box; gray marks an empty one.
			this.presentBoxButtonBG.color = Color.white;
		}
		else
		{
			this.presentBoxButtonBG.color = Color.gray;
		}
	}

	// フレンドポイントがチャージされてたら吸い取りポップアップをオープンする
	void GetFriendPointPopupOpen(Action callback = null)
	{
		//前回ログイン時からフレンドポイントがチャージされてたら吸い取りポップアップをオープンする
		if(Global.fp_charge != 0 && Global.fp_count != 0)
		{
			string title = UtilText.GetText("MyPage_Get_FriendPoint_Title", "フレンドポイント獲得");
			string message =UtilText.GetText("MyPage_Get_FriendPoint_Message", "{0}人のプレイヤーに協力しました\nフレンドポイントを\n{1}入手しました");
			// {0} is the number of players helped and {1} is the points gained. Both globals are
			// zeroed after OK, so the popup shows once per charge.
			PopupAlert.CreateOk(title, string.Format(message,Global.fp_count,Global.fp_charge), (index)=>{
				//フレンドポイントを吸い取ったことで、フレンドポイントチャージと、フレンド協力者数は0になる
				Global.fp_charge = Global.fp_count = 0; 
				if(callback != null)
				{
					callback();
				}
				});
		}
		else if(callback != null)
		{
			// With nothing charged the callback runs at once, keeping the Start chain going.
			callback();
		}
	}
}
