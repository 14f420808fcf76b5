/*
 * Runs the header and footer shared by the menu screens. Awake registers this object as
 * menuRoot.global, and Start requests the mypage data before fading in. UpdateTopMenu then fills
 * the rank, name, ore, news and experience bar from the response. Each frame, Update refreshes the
 * AP/BP timers and the news alpha once data exists, and fades the back image. Footer buttons go
 * through NextScene, which lets the top menu's exit callback run first and disconnects MenuPhoton
 * if an instance exists. They then trim the menu stack with CheckLoadScene and load the target
 * menu. Other helpers slide the bars with iTween, lock the global buttons and set the count, deck,
 * title and search-word labels.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// メニュー共通グローバル管理
/// </summary>
public class MenuGlobal : MenuBehaviour {
	
	/// <summary>
	/// メニュー共通コンポーネント
	/// </summary>
	public UISprite			baseTop;
	public GameObject		baseBottom;
	public UISprite 		menuButton;
	public Transform		pointTop1;
	public Transform		pointTop2;
	public Transform		pointBottom1;
	public Transform		pointBottom2;

	public GameObject		backObj;
	public GameObject		backObj2;
	public GameObject		backObjWhite;
	/// <summary>
	/// Fetched from backObj the first time UpdateBackObj activates it.
	/// </summary>
	private UITexture		backObjTexture;

	/// <summary>
	/// The user data of the last mypage response, set in UpdateTopMenu.
	/// </summary>
	public Data_user		udata;

	/// <summary>
	/// メニューの最上部に表示されるランクの名前
	/// </summary>
	[SerializeField]
	private UILabel labelHeader;

	/// <summary>
	/// 戻るボタン
	/// </summary>
	[SerializeField]
	private UIButton backButton;

	/// <summary>
	/// プレイヤーのランク
	/// </summary>
	[SerializeField]
	private UILabel labelRankNum;

	/// <summary>
	/// プレイヤー名
	/// </summary>
	[SerializeField]
	private UILabel labelName;

	/// <summary>
	/// ガーディアンメニューボタンの名前表示ラベル
	/// </summary>
	[SerializeField]
	private UILabel guardianBtn;

	/// <summary>
	/// サモンメニューボタンの名前表示ラベル
	/// </summary>
	[SerializeField]
	private UILabel summonsBtn;

	/// <summary>
	/// 経験値バー
	/// </summary>
	[SerializeField,Header("---経験値バー")]
	private UtilGauge expBar;
	
	/// <summary>
	/// AP, BPの表示と回復処理用
	/// </summary>
	[SerializeField,Header("---AP, BPの表示と回復処理用")]
	private MenuHealCost healCost;
	
	/// <summary>
	/// ニュース表示部分スクロール処理
	/// </summary>
	[SerializeField,Header("---ニュース表示部分スクロール処理")]
	private MenuNewsScroll newsScroll;
	
	/// <summary>
	/// グローバルフッダから呼ぶメニュー
	/// </summary>
	[SerializeField,Header("---グローバルフッダから呼ぶメニュー")]
	private MenuPopupMenu popupMenu;
	public MenuPopupMenu popupMenuPropaty { get { return popupMenu; } }
	/// <summary>
	/// Set only in the RequestMypage callback and null until the first response; Update checks it
	/// before touching AP/BP or the news.
	/// </summary>
	public Api_mypage mypage { get; private set; }
	public delegate void UpdateMypage(Api_mypage data);
	/// <summary>
	/// Called with every new mypage response; Awake points it at UpdateTopMenu.
	/// </summary>
	public UpdateMypage updateMypage { get; set; }

	/// <summary>
	/// UpdateTopMenu empties and recreates this on every response, and OnDestroy sets it to null.
	/// </summary>
	public Dictionary<int, Texture2D> bannerTexDictionary { get; set; }


	/// <summary>
	/// マルチ等で表示する合言葉の親オブジェクト
	/// </summary>
	[SerializeField,Header("---マルチ等で表示する合言葉の親オブジェクト")]
	private UISprite	searchWordBG;

	/// <summary>
	/// マルチ等で表示する合言葉
	/// </summary>
	[SerializeField,Header("---マルチ等で表示する合言葉")]
	private UILabel		searchWordLabel;

	/// <summary>
	/// カード一覧系で表示するカード所持数の親オブジェクト
	/// </summary>
	[SerializeField,Header("---カード一覧系で表示するカード所持数の親オブジェクト")]
	private UISprite	cardCountBG;

	/// <summary>
	/// カード一覧系で表示するカード所持数
	/// </summary>
	[SerializeField,Header("---カード一覧系で表示するカード所持数")]
	private UILabel		cardCountLabel;

	/// <summary>
	/// カード一覧系で表示するタイトル
	/// </summary>
	[SerializeField,Header("---カード一覧系で表示するタイトル")]
	private UILabel		cardTitleLabel;

	/// <summary>
	/// ライン鉱石所持数
	/// </summary>
	[SerializeField,Header("---ライン鉱石所持数")]
	private UILabel orePossessionLabel;

	/// <summary>
	/// ガーディアン画面所持数
	/// </summary>
	[SerializeField,Header("---ガーディアン関連数値")]
	private UILabel gardianCount;

	/// <summary>
	/// ガーディアン画面所持数の説明
	/// </summary>
	[SerializeField]
	private UILabel gardianTitle;

	/// <summary>
	/// ガーディアン画面デッキ番号
	/// </summary>
	[SerializeField]
	private UILabel DeckNo;

	[SerializeField]
	private UILabel subNo;
	/// <summary>
	/// クエスト名
	/// </summary>
	[SerializeField]private UILabel questName;
	public GameObject questNameObj { get { return questName.gameObject; } }
	/// <summary>
	/// None is the state before any slide, and SetMenuDisp accepts it both for showing and for
	/// hiding.
	/// </summary>
	public enum eTelleRixenuState
	{
		None = 0,
		Hidden,
		DispIn,
		Disp,
		DispOut,
	}
	/// <summary>
	/// Blocks InAnim and OutAnim while a slide runs; the iTween end methods clear it.
	/// </summary>
	private bool mIsAnim		= false;// アニメーション中
	private bool mIsDisp		= true;// 表示状態であるか
	/// <summary>
	/// The values index globalButton in LockGlobalTypeExcepting, so passing None (6) disables every
	/// button at index 0 to 5.
	/// </summary>
	public enum eGlobalButton
	{
		Back = 0,
		Home,
		Guardian,
		summon,
		Menu,
		Ore,
		None,
	}

	[SerializeField,Header("グローバルに置いてあるボタンのenableを管理するのに使う")]
	private UIButton[] globalButton;

	/// <summary>
	/// メニューの表示状態
	/// </summary>
	private eTelleRixenuState menuState = eTelleRixenuState.None;

	void Awake()
	{
		base.Awake();

		//--セルフ登録
		menuRoot.global = this;

		//--マイページのデータを更新
		updateMypage = UpdateTopMenu;

		if ( bannerTexDictionary == null ) {
			bannerTexDictionary = new Dictionary<int, Texture2D>();
		}

		mIsAnim		= false;
		mIsDisp		= true;
		// Marks this MenuBehaviour as the shared global one.
		isGlobal	= true;
		menuState = eTelleRixenuState.None;
	}

	IEnumerator Start()
	{
		bool isEnd = false;


		// The screen starts fully faded out and stays that way until the mypage request returns.
		Fade.Out(0f);

		//--トップメニュー用情報のリクエスト
		RequestMypage(()=> {
			isEnd = true;
		});

		// マイページ作成シーケンス待ち
		while(!isEnd)
			yield return null;
		
		// base.Start runs only after the request completes, or at once when no user exists.
		base.Start();


		yield return null;

		// One-second fade in from black.
		Fade.In(1,Color.black);
		
	}

	void OnDestroy()
	{
		DeleteBannerTex();
	}

	private void DeleteBannerTex() {
		if ( bannerTexDictionary != null ) {
			bannerTexDictionary.Clear();
			bannerTexDictionary = null;
		}
	}

	void Update()
	{
		// mypage is null before the first response, so these HUD updates wait for it.
		if(mypage != null) 
		{
			//--残り時間表示とマイページON/OFF判定を行う
			healCost.CalcHealTime();

			
			//--ポップアップメニューが表示されているときはニュースを薄くする
			newsScroll.scrollPanelAlpha =  popupMenuPropaty.isOpen ? 0.25f : 1f;
		}

		// Runs every frame, whether or not mypage data has arrived.
		UpdateBackObj();
	}


	//================================================================================
	/// <summary>
	/// トップ用の情報をサーバーからリクエストする
	/// </summary>
	public void RequestMypage(Action reqEnd = null,bool indicator = true) {
		User user = Global.user;

		// With no stored user, nothing is requested, but reqEnd is still called so a waiting
		// caller can continue.
		if(!user.isExists){
			if(reqEnd != null) reqEnd();
			return;
		}

		//--クエストリザルト表示中は警告なしのAPIを使う
		string apiName = GameObject.Find("MenuQuestResult") != null ? "mypage/index_nowarning" : "mypage";

		// The request identifies the user by id and login hash.
		Hashtable requestData = new Hashtable();
		requestData["usr_user_id"]	= user.id;
		requestData["login_hash"]	= user.loginHash;

		//--Mypageの構造体に格納する
		Api.Request(apiName, requestData, (object result) => {
			mypage = new Api_mypage(result);

			// updateMypage runs before reqEnd, so the HUD is filled before the caller goes on.
			updateMypage(mypage);
			if(reqEnd != null) reqEnd();

		}, failed,
		null,indicator);
	}

	//================================================================================
	/// <summary>
	/// 通信失敗した場合の挙動
	/// </summary>
	IEnumerator failed()
	{
		// Failure handler passed to Api.Request; it does nothing, and reqEnd is not invoked on
		// this path.
		yield break;
	}

	//================================================================================
	/// <summary>
	/// トップHUDのデータとアクションを更新
	/// </summary>
	private void UpdateTopMenu(Api_mypage data)
	{
		// Banner textures from the previous response are dropped and a fresh dictionary is made.
		DeleteBannerTex();
		
		if ( bannerTexDictionary == null ) {
			bannerTexDictionary = new Dictionary<int, Texture2D>();
		}

		udata = data.user_data;
		
		//--apとbpを設定
		healCost.InitCost(data, 
			(uint ap)=>{mypage.user_data.UpdateNowAp(ap); },
			(uint bp)=>{mypage.user_data.UpdateNowBp(bp); }
		);

		//--ランク
		labelRankNum.text = udata.lv.ToString();
		//--ユーザー名
		labelName.text = udata.user_name;
		//--オブジェクトの変更
		orePossessionLabel.text = GuardiansUtil.GetOre(udata.ore);

		//--インフォメーションスクロールバーに表示する情報の生成
		List<string> information = new List<string>();

		// Each info message becomes one entry of the news scroll, in list order.
		foreach(Data_info info in data.info_list){
			information.Add(info.message);
		}

		//--インフォメーションスクロールバーに表示する情報の登録
		newsScroll.Init(information.ToArray());

		//--現在のレベルの情報
		mst_user_level nowLevel = Global.master<mst_user_level>().list.FirstOrDefault(m => m.lv == udata.lv);

		//--次のレベルの情報
		mst_user_level nextLevel = Global.master<mst_user_level>().list.FirstOrDefault(m => m.lv == udata.lv+1);

		//--経験値計算
		float value,max;
		// At the highest level there is no next-level row, so the bar is given 1 of 1.
		if(nextLevel == null)
		{
			//--最大レベルの場合
			value		= 1.0f;
			max		= 1.0f;
		}else
		{
			// For example, with a current total of 100, a next total of 250 and exp 160, the bar
			// gets value 60 of max 150.
			value	= (float)(udata.exp - nowLevel.total_exp);		//--獲得した経験値 - 現在のレベルの経験値
			max		= (float)(nextLevel.total_exp - nowLevel.total_exp);	//--次のレベルの経験値 - 現在のレベルの経験値
		}
		
		//--経験値バーの設定
		expBar.Initialize(max,value);
	}


	/// <summary>
	/// 戻るボタンを押した時の処理
	/// </summary>
	public void OnBackClicked(bool is_sound = false)
	{
		// The top menu's callbacks choose how back works. An insMenuCallback receives an empty
		// continuation, so nothing is popped here. Otherwise the exit or home callback receives a
		// continuation that pops, and with neither the menu is popped directly.
		System.Action<System.Action> callback = menuRoot.menuStack.Peek().insMenuCallback;
		System.Action<System.Action> exitCallback = menuRoot.menuStack.Peek().exitCallback;
		System.Action<System.Action> homeCallback = menuRoot.menuStack.Peek().homeCallback;

		// 戻るアクションを処理する前に停止するアクション
		if(callback != null) callback(()=>{});
		// 停止アクションのみ設定されている場合
		else if(homeCallback == null && exitCallback != null) exitCallback(()=>{ menuRoot.PopMenu(); });
		// ホームボタンの機能など
		else if(homeCallback != null) homeCallback(()=>{ menuRoot.PopMenu(); });
		else menuRoot.PopMenu();
		
		// When is_sound is true, the back sound is not played.
		if(!is_sound)
		{
			SoundManager.PlaySE((uint)MenuSound.Sound.BACK);
		}
	}
	/// <summary>
	/// ガーディアンボタンを押した時の処理
	/// </summary>
	public void OnGuardianClicked()
	{
		// Each footer button uses the same order inside NextScene: trim the stack, reset the back
		// image, then load the target.
		NextScene(()=> {
			CheckLoadScene();
			changeBackObj(false);
			menuRoot.LoadMenu("MenuGuardianMenuList",null);
		});
		SoundManager.PlaySE((uint)MenuSound.Sound.OTHER_MENU);
	}

	/// <summary>
	/// Homeボタンを押した時の処理
	/// </summary>
	public void OnHomeClicked()
	{
		// The quest name and card count are hidden before leaving for mypage.
		MenuUIRoot.Instance.global.questNameObj.SetActive(false);
		MenuUIRoot.Instance.global.DrawCardCount(false);
		Hashtable hash = new Hashtable();
		// The reset flag is passed to MenuMypage.
		hash["reset"]	= true;
		
		List<string> information = new List<string>();
		
		// The news is rebuilt from the stored mypage data, not from a new request.
		foreach(Data_info info in menuRoot.global.mypage.info_list){
			information.Add(info.message);
		}
		newsScroll.Init(information.ToArray());
		
		NextScene(()=> {
			DrawCardCount(false);
			CheckLoadScene();
			menuRoot.LoadMenu("MenuMypage",hash);
			changeBackObj(false);
		});

		SoundManager.PlaySE((uint)MenuSound.Sound.OTHER_MENU);
	}

	/// <summary>
	/// Summonsボタンを押した時の処理
	/// </summary>
	public void OnSummonsClicked()
	{
		NextScene(()=> {
			CheckLoadScene();
			menuRoot.LoadMenu("MenuGachaList",null);
			changeBackObj(false);
			DrawCardCount(false);
		});

		SoundManager.PlaySE((uint)MenuSound.Sound.OTHER_MENU);
	}

	/// <summary>
	/// メニューボタンを押した時の処理
	/// </summary>
	public void OnMenuClicked()
	{
		SoundManager.PlaySE((uint)MenuSound.Sound.MENU);

		// 選択時の挙動
		System.Action<string> clicked = (string sceneName) => {
			Hashtable hash = new Hashtable();
			if(sceneName == "MenuMypage")
			{
				hash["reset"] = true;
			}
			// The stage menu gets the single-player normal world; LINQ Single throws unless
			// exactly one such world exists.
			if(sceneName == "MenuStage")
			{
				//--ストーリーのデータを引き継ぎ
				hash["data_world"] = menuRoot.global.mypage.world_list.Single(w => w.world_type_cd == WorldTypeCd.SingleNormal);
			}
			
			//--通知情報更新
			List<string> information = new List<string>();
			
			foreach(Data_info info in menuRoot.global.mypage.info_list){
				information.Add(info.message);
			}
			newsScroll.Init(information.ToArray());
			
			// The title scene is reached by a level load after exiting MenuUIRoot, not through the
			// menu stack.
			if(sceneName == "Title")
			{
				if(SingletonMonoBehaviour<MenuUIRoot>.isInstance){ SingletonMonoBehaviour<MenuUIRoot>.Instance.Exit(0); }
				App.LoadLevel(sceneName);
			}else
			{
				DrawCardCount(false);
				CheckLoadScene();
				menuRoot.LoadMenu(sceneName,hash);
				changeBackObj(false);
			}
		};
		// In multiplayer the stack is first reset to mypage, with NextScene disconnecting Photon,
		// and only then does the popup open, so cancelling leaves the player on mypage.
		if(null != MenuPhoton.Instance)
		{
			// マルチ中に別シーンに飛ぶ場合
			NextScene(()=> {
				Hashtable hash = new Hashtable();
				hash["reset"] = true;
				DrawCardCount(false);
				CheckLoadScene();
				menuRoot.LoadMenu("MenuMypage",hash);
				changeBackObj(false);
				
				// キャンセルしたときにシーンが迷子にならないように今のシーンをロードしておく
				popupMenu.Open(clicked);
			});
		}
		else
		{
			// 選択前処理：現在表示されているメニューを消す(後で戻す)
			popupMenu.Open((st)=>{
				// Outside multiplayer the current menu stays until a choice is made; NextScene
				// then runs the exit callback before clicked.
				NextScene(()=> {
					clicked(st);
				});
			});
		}
	}

	/// <summary>
	/// Destroys and pops menus from the top until a MenuMypage is on top or one menu remains. For
	/// example, the stack [Mypage, GachaList, GachaResult] ends as [Mypage].
	/// </summary>
	private void CheckLoadScene()
	{
		while(true)
		{
			MenuBehaviour menu = menuRoot.menuStack.Peek();
			if(menu != null)
			{
				// ここに指定したマイページでないシーンは削除を繰り返す,
				MenuMypage mypage = menu as MenuMypage;
				if(mypage == null)
				{
					GameObject.Destroy(menu.gameObject);
					menuRoot.menuStack.Pop();
				}
				else
					break;
			}
			// Stops when only one menu is left, even if that menu is not MenuMypage.
			if(menuRoot.menuStack.Count <= 1)
				break;
		}
	}

	public void OnClickedOrb()
	{
		NextScene(()=> {
			CheckLoadScene();
			// Opens the charge shop in the same way as the other footer buttons.
			menuRoot.LoadMenu("MenuShopCharges",null);
			changeBackObj(false);
			DrawCardCount(false);
		});
		
		SoundManager.PlaySE((uint)MenuSound.Sound.OTHER_MENU);
	}

	/// <summary>
	/// 指定したボタンだけenableな状態にして、それ以外を無効にする
	/// </summary>
	public void LockGlobalTypeExcepting(eGlobalButton type)
	{
		// Button i is enabled only when i equals the given value; for example, Home (1) leaves
		// only globalButton[1] usable.
		for(int i = 0; i < globalButton.Count(); i++)
		{
			globalButton[i].enabled = (int)type == i;
		}
	}

	/// <summary>
	/// globalButtonが持っているボタンを全部有効にして押せるようにする
	/// </summary>
	public void UnLockGlobal(){
		for(int i = 0; i < globalButton.Count(); i++)
		{
			globalButton[i].enabled = true;
		}
	}

	/// <summary>
	/// ボタンを押して戻ることができる状態にしてシーン遷移
	/// </summary>
	/// <param name="nextScene">遷移先のシーンへのデリゲート</param>
	public void NextScene(System.Action nextScene)
	{
		// 停止アクションの存在チェック
		System.Action<System.Action> exitAction = menuRoot.menuStack.Peek().exitCallback;

		// 停止アクションがかかっているシーンのとき
		MenuGuardianDetailScene guardianDetail = 
				menuRoot.menuStack.Peek() as MenuGuardianDetailScene;

		// The continuation goes through the Photon disconnect when a MenuPhoton instance exists,
		// so the next menu loads only after that call.
		System.Action callback = ()=>{
			// マルチ中の場合はPhotonから切断してシーン移動
			if(null != MenuPhoton.Instance)
			{
				MenuPhoton.Instance.Disconnect(nextScene);
			}
			else
			{
				nextScene();
			}
		};

		// When a MenuGuardianDetailScene is on top, its exit callback is skipped; other menus that
		// have one run it and decide when to call the continuation.
		if(exitAction != null && guardianDetail == null)
		{
			// exitアクションをかける場合
			exitAction(callback);
		}
		else
		{
			// なかったら通常の挙動
			callback();
		}
	}
	
	/// <summary>
	/// ヘッダー名(ページ名)を設定
	/// </summary>
	public void SetHeader(string label)
	{
		labelHeader.text = label;
	}

	/// <summary>
	/// ヘッダー名を取得
	/// </summary>
	public string GetHeader()
	{
		return labelHeader.text;
	}

	/// <summary>
	/// 戻るボタンの有効化
	/// </summary>
	public void SetBackButton(bool isActive)
	{
		backButton.gameObject.SetActive(isActive);
	}

	/// <summary>
	/// ボタンの有効化
	/// </summary>
	public void SetButtonActive(bool isRootActive,bool menuActive,bool isBackActive)
	{
		// baseBottom holds the whole footer; the menu and back buttons are toggled separately.
		baseBottom.SetActive(isRootActive);

		menuButton.gameObject.SetActive(menuActive);

		backButton.gameObject.SetActive(isBackActive);
	}

	/// <summary>
	/// メニューの描画:In
	/// </summary>
	public bool InAnim( float time = 1.0f )
	{
		// While another slide runs, the call returns false and the request is dropped.
		if( mIsAnim ) return false;

		// Moves from off-screen (0) to rest (1); InAnimEnd then sets the state to Disp.
		Anim( 0.0f, 1.0f, time, "InAnimEnd" );
		mIsAnim = true;
		baseTop.gameObject.SetActive(true);
		baseBottom.gameObject.SetActive(true);
		menuState = eTelleRixenuState.DispIn;
		return true;
	}

	/// <summary>
	/// メニューの描画:Out
	/// </summary>
	public bool OutAnim( float time = 1.0f )
	{
		if( mIsAnim ) return false;

		// OutAnimEnd deactivates both bars once they are off-screen.
		Anim( 1.0f, 0.0f, time, "OutAnimEnd" );
		mIsAnim = true;
		menuState = eTelleRixenuState.DispOut;
		return true;
	}

	/// <summary>
	/// AnimTween is applied at from first, so the bars start in place. iTween then calls AnimTween
	/// with each value and calls the named end method, ignoring the time scale.
	/// </summary>
	private void Anim( float from, float to, float time, string animEndMethod = "AnimEnd" )
	{
		// 初期化処理
		AnimTween( from );

		// アニメーション生成
		iTween.ValueTo( this.gameObject, iTween.Hash( 
			"from", from, 
			"to", to, 
			"time", time,
			"easeType", "easeOutQuint",
			"loopType", "none",
			"delay", 	0.0f,
			"onupdatetarget",	this.gameObject,
			"onupdate",			"AnimTween",
			"oncompletetarget",	this.gameObject,
			"oncomplete",		animEndMethod,
			"ignoretimescale",	true
		) );
	}

	/// <summary>
	/// メニューの描画:アニメーション
	/// </summary>
	/// <param name = "rate">パーセント</param>
	private void AnimTween( float rate )
	{
		// アニメーション担当位置調整
		baseTop.transform.localPosition			= VecTween( new Vector3( 0.0f, baseTop.height, 0.0f ), Vector3.zero, rate );
		// Rate 0 puts the header its own height above rest and the footer the menu button's height
		// below; rate 1 puts both at zero.
		baseBottom.transform.localPosition	= VecTween( new Vector3( 0.0f, -menuButton.height, 0.0f ), Vector3.zero, rate );
	}

	/// <summary>
	/// 位置修正:VectorTween
	/// </summary>
	/// <param name = "from">開始位置</param>
	/// <param name = "to">目標位置</param>
	/// <param name = "rate">パーセント</param>
	/// <returns></returns>
	private Vector3 VecTween( Vector3 from, Vector3 to, float rate )
	{
		// Linear blend; rate 0.5 gives the midpoint.
		Vector3 v = from + ( to - from ) * rate;
		return v;
	}

	/// <summary>
	/// メニューの描画:アニメーション終了(アニメーション共通)
	/// </summary>
	private void AnimEnd()
	{
		mIsAnim = false;
	}

	/// <summary>
	/// メニューの描画:アニメーション終了(In専用)
	/// </summary>
	private void InAnimEnd()
	{
		mIsAnim		= false;
		menuState = eTelleRixenuState.Disp;
	}

	/// <summary>
	/// メニューの描画:アニメーション終了(Out専用)
	/// </summary>
	private void OutAnimEnd()
	{
		mIsAnim		= false;
		baseTop.gameObject.SetActive(false);
		baseBottom.gameObject.SetActive(false);
		menuState = eTelleRixenuState.Hidden;
	}

	/// <summary>
	/// ユーザー名を設定する
	/// </summary>
	/// <param name="_name"></param>
	public void SetUserName(string _name)
	{
		if(string.IsNullOrEmpty(_name))return;
		labelName.text = udata.user_name;
	}

	/// <summary>
	/// インフォメーション欄を設定する
	/// </summary>
	/// <param name="_infoArray"></param>
	public void SetInfomation( string[] _infoArray )
	{
		newsScroll.Init(_infoArray);
	}

	/// <summary>
	/// カードの枚数を設定する
	/// </summary>
	/// <param name="_isActive"></param>
	public void DrawCardCount(bool _isActive)
	{
		gardianCount.transform.parent.gameObject.SetActive(_isActive);
		if(_isActive){
			
			// The count turns red when owned cards exceed max_card; for example, 105 of 100 gives
			// "[ff0000]105[-]/100".
			bool isMaxCheck = (long)mypage.user_data.max_card < mypage.card_list.Count;
			gardianCount.text = (isMaxCheck ? "[ff0000]" : "[ffffff]") +
				mypage.card_list.Count + "[-]/" + mypage.user_data.max_card;
			gardianTitle.text = UtilText.GetText("Common_Possession_Number");
		}else{
			gardianCount.text = gardianTitle.text = string.Empty;
		}
	}

	public void DrawCardCount(bool _isActive,int _count){
		gardianCount.transform.parent.gameObject.SetActive(_isActive);
		if(_isActive){
			
			// Same as above, but with a caller-given count instead of card_list.Count.
			bool isMaxCheck = (long)mypage.user_data.max_card < _count;
			gardianCount.text = (isMaxCheck ? "[ff0000]" : "[ffffff]") +
				_count + "[-]/" + mypage.user_data.max_card;
			gardianTitle.text = UtilText.GetText("Common_Possession_Number");
		}else{
			gardianCount.text = gardianTitle.text = string.Empty;
		}
	}

	public void DrawCardCount(bool _isActive,int _count,int _maxCount){
		gardianCount.transform.parent.gameObject.SetActive(_isActive);
		if(_isActive){
			
			// Both the count and the limit come from the caller, so mypage is not read here.
			bool isMaxCheck = (long)_maxCount < _count;
			gardianCount.text = (isMaxCheck ? "[ff0000]" : "[ffffff]") +
				_count + "[-]/" + _maxCount;
			gardianTitle.text = UtilText.GetText("Common_Possession_Number");
		}else{
			gardianCount.text = gardianTitle.text = string.Empty;
		}
	}
	/// <summary>
	/// デッキNo.を設定する
	/// </summary>
	/// <param name="_deckNo"></param>
	public void DrawDeckNo( int _deckNo )
	{
		// The deck label shares its parent with the card count, so the parent is turned on first.
		if(!gardianCount.transform.parent.gameObject.activeSelf)
		{
			gardianCount.transform.parent.gameObject.SetActive(true);
		}
		DeckNo.text = "[i]" + UtilText.GetText("Common_Number_Title") + "[/i]" + _deckNo.ToString();
	}
	/// <summary>
	/// サブを設定する
	/// </summary>
	/// <param name="_subNo"></param>
	public void DrawSubNo( string _subNo ,bool _active = false)
	{
		// btnNum 0 gives "Leader "; any other n gives "Main" followed by n+1. For example, btnNum
		// 1 with _subNo "3" shows "Main2 sub3/5".
		string mainNum = MenuGuardianSubConfirmation.btnNum == 0 ? "Leader " : "Main" + (MenuGuardianSubConfirmation.btnNum + 1) ;

		subNo.text = mainNum + " sub" + _subNo + "/5" ;
		subNo.gameObject.SetActive(_active);
	}

	/// <summary>
	/// タイトルを設定する
	/// </summary>
	/// <param name="_isActive"></param>
	/// <param name="_title"></param>
	public void DrawTitle(bool _isActive,string _title)
	{
		// Writes the title into the DeckNo label and toggles the same parent used by the counts.
		gardianCount.transform.parent.gameObject.SetActive(_isActive);
		if(_isActive){
			DeckNo.text = _title;
		}else{
			DeckNo.text = string.Empty;
		}
	}

	/// <summary>
	/// ガーディアン図鑑の所持数
	/// </summary>
	/// <param name="_isActive"></param>
	/// <param name="_count"></param>
	/// <param name="_maxCount"></param>
	public void DrawBookCount(bool _isActive , int _count, int _maxCount){
		gardianCount.transform.parent.gameObject.SetActive(_isActive);
		if(_isActive){
			// Unlike DrawCardCount, there is no colour tag here.
			gardianCount.text = _count + "/" + _maxCount;
			gardianTitle.text = UtilText.GetText("Guardian_Book_Discoveries");
		}else{
			gardianCount.text = gardianTitle.text = string.Empty;
		}
	}

	public void DrawCustomButton(bool _isActive,string _isTitle = "",string _isContest = ""){
		// Labels are written only when shown; hiding keeps their old text.
		cardCountBG.gameObject.SetActive(_isActive);
		if(_isActive){
			cardCountLabel.text	= _isContest;
			cardTitleLabel.text		= _isTitle;
		}
	}

	public void DrawSearchWord(bool _isActive,string _word){
		searchWordBG.gameObject.SetActive(_isActive);
		if(_isActive){
			searchWordLabel.text = _word;
		}
	}

	public void SetQuestName(string _name){
		if(!questNameObj.activeSelf)questNameObj.SetActive(true);
		questName.text = _name;
	}

	/// <summary>
	/// A show request starts InAnim only from None or Hidden, and a hide request starts OutAnim
	/// only from None or Disp. During DispIn or DispOut the request is ignored, though mIsDisp is
	/// still updated.
	/// </summary>
	public void SetMenuDisp(bool disp, float time)
	{
		mIsDisp = disp;

		if(mIsDisp)
		{
			if(menuState == eTelleRixenuState.None || menuState == eTelleRixenuState.Hidden)
			{
				InAnim(time);
			}
		}
		else
		{
			if(menuState == eTelleRixenuState.None || menuState == eTelleRixenuState.Disp)
			{
				OutAnim(time);
			}
		}
	}

	public void changeBackObj(bool disp){
		// UpdateBackObj fades toward this value over the following frames.
		dispBackObj = disp;
	}

	bool dispBackObj;
	/// <summary>
	/// Runs from 0 to 0.75 seconds and drives the back image's fade and offset.
	/// </summary>
	float backObjTime;
	void UpdateBackObj(){
		// Nothing is done once the image is fully shown or fully hidden.
		if((backObjTime >= 0.75f && dispBackObj ) || (backObjTime <= 0 && !dispBackObj))return;
		if(dispBackObj && !backObj.activeSelf){
			backObj.SetActive(true);
			backObjTexture = backObj.GetComponent<UITexture>();
		}

		if(dispBackObj){backObjTime += Time.deltaTime;}
		else{backObjTime -= Time.deltaTime;}

		// For example, at 0.375 seconds alpha is 0.5, backObj sits 10 units up and backObj2 sits
		// 20 units up.
		backObjTime = Mathf.Clamp(backObjTime, 0, 0.75f);
		float alpha = Mathf.Clamp(backObjTime / 0.75f, 0 , 1);
		backObjTexture.color = new Color(alpha,alpha,alpha,alpha);
		backObj.transform.localPosition = new Vector3(0,((1 - alpha) * 20f),0);
		backObj2.transform.localPosition = new Vector3(0,(alpha * 40f),0);
	}

	public void whiteBack(){
		// Replaces both back images with the white one; UpdateBackObj reactivates backObj when it
		// next fades in from a hidden state.
		backObj.SetActive(false);
		backObj2.SetActive(false);
		backObjWhite.SetActive(true);
	}
}
