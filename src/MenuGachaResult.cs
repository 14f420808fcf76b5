/*
 * Shows the result of a card draw. Start reads the draw list, the premium flag and the bonus flag
 * that the previous menu stored in menuRoot, and builds a card atlas from the drawn cards. It then
 * creates the result-opening list and gives it one Data_card per draw. The global buttons stay
 * locked while the atlas loads and the reveal plays. When the reveal ends, the callback shows the
 * OK button, unlocks the buttons and, for a bonus draw, shows a popup. OnNextClicked pops this
 * menu, and clicking a card opens the guardian detail menu for it.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// ガチャ用リザルトメニュー
/// </summary>
public class MenuGachaResult : MenuBehaviour {

	[Header("---カード生成用プレハブ")]
	[SerializeField]
	private MenuCardData		cardDataPrefab;		// カード生成用プレハブ

	[Header("--演出用リストのプレハブ")]
	[SerializeField]
	private GameObject			resultOpenObj;		// 演出用リストのプレハブ

	[SerializeField,Header("--プレハブ配置用の位置")]
	private Transform			Top;				// カード配置用の上固定位置
	[SerializeField]
	private Transform			Bottom;				// カード配置用の下固定位置
	[SerializeField]
	private Transform			parent;				// 演出リストを配置する場所

	[SerializeField]
	private GameObject			okButton;			// クリアボタン

	/// <summary>
	/// IsButtonPush sets this on the first click and Update clears it every frame, so a second
	/// click in the same frame is ignored.
	/// </summary>
	private bool				isButtonPush;		// ボタンを押したかどうか
	private byte				omake;				// おまけフラグ

	/// <summary>
	/// Entries may be null; each null becomes a blank card in the atlas and a null slot in the
	/// reveal list.
	/// </summary>
	private List<Data_gacha_result> resultList = new List<Data_gacha_result>();
	/// <summary>
	/// Distinct texture names collected by CreateCardAtlas and handed to the atlas manager.
	/// </summary>
	private List<string>		cardNames	= new List<string>();

	//================================================================================
	//================================================================================
	void Awake()
	{
		base.Awake();
	}

	void OnDestroy()
	{
		// Frees assets that are no longer referenced once this menu's objects are destroyed.
		Resources.UnloadUnusedAssets();
	}

	// Use this for initialization
	IEnumerator Start()
	{
		// Hidden until the reveal has finished; the end callback shows it again.
		okButton.SetActive(false);
		base.Start();
						
		//--オーバーライド登録
		menuRoot.PushMenu(this, () => {
			// eGlobalButton.None has the value 6, so every global button at index 0 to 5 is
			// disabled while this menu is on top.
			menuRoot.global.LockGlobalTypeExcepting( MenuGlobal.eGlobalButton.None);
		},true);

		// ExitCallback登録
		menuRoot.global.exitCallback = ExitCallback;

		// The opening menu must store these three keys; unboxing to bool or byte throws if a value
		// is missing.
		resultList = (List<Data_gacha_result>)menuRoot.LastData("gacha_result");	// フェーズのデータを受け取る
		bool isPremium = (bool)menuRoot.LastData("gacha_isPremium");				// プレミアム演出かどうか
		omake = (byte)menuRoot.LastData("omake");									// おまけか（1:おまけ演出 0:通常演出）で取得

		// カードのアトラス生成
		yield return StartCoroutine(CreateCardAtlas());
		// ボタン等をロック
		menuRoot.global.LockGlobalTypeExcepting( MenuGlobal.eGlobalButton.None);

		//--リストビューの初期化
		GameObject obj = Instantiate(resultOpenObj) as GameObject;
		obj.SetActive(true);
		// The list is parented under the configured parent transform before its component is read.
		Util.Attach(parent.transform, obj.transform);

		MenuResultOpen resultOpen = obj.GetComponent<MenuResultOpen>();
		
		// DataCardに変更
		List<Data_card> dCardList = new List<Data_card>();
		foreach(Data_gacha_result card in resultList)
		{
			// Null draws stay null so the list keeps exactly one slot per draw.
			dCardList.Add(card != null ? card.present_card_info : null);
		}

		resultOpen.InitResultOpen<MenuCardData, Data_card>(this, Top, Bottom, "獲得カード",
				cardDataPrefab, dCardList, isPremium ? MenuResultOpen.eResultType.SUMMON_PREMIUM : MenuResultOpen.eResultType.SUMMON_NORMAL,
			//--生成時のイベント
			(MenuListItem item,int cnt,DataBase data) =>
			{
				Data_card card = data as Data_card;
				string name = GuardiansUtil.GetTexCardName(card);
				
				// The atlas must already contain this name, which is why Start waits for
				// CreateCardAtlas before building the list.
				UIAtlas atlas = atlasMgr.cardAtlas.GetAtlas(name);

				MenuCardData cardObj = item as MenuCardData;
				cardObj.Init(data as Data_card, eSortType.Level, atlas, name, CardClickedCallback);

			},
			//--演出終了時のイベント
			() =>
			{
				// 1 marks a bonus draw; any other value skips the popup.
				if(omake == 1)
				{
					PopupAlert.CreateOk(Global.GetText("gacha_omake_title"), Global.GetText("gacha_omake_message"));
				}

				okButton.SetActive(true);
				// Buttons become usable only after the whole reveal, not when it starts.
				menuRoot.global.UnLockGlobal();	//ロック解除
			},false,
			false
			);

		//--0.5秒待機
		yield return new WaitForSeconds(0.5f);

		//--フェードイン
		Fade.In(0.5f, Color.white);
		// The BGM and the reveal wait until the white fade-in has completed.
		while(Fade.isFade){ yield return null; }

		SoundManager.PlayBGM((uint)MenuSound.Sound.BGM_RESULT_DRAW);

		resultOpen.StartOpenEffect();// 結果表示開始

		
	}


	// Update is called once per frame
	void Update () {

		//--ボタンを押したフラグを下して押せるようにする
		if(isButtonPush){ isButtonPush = false; }
	}

	/// <summary>
	/// カードの画像をアトラスにして生成
	/// </summary>
	private IEnumerator CreateCardAtlas()
	{
		string name = string.Empty;

		//--獲得されたカードのmst_card_idのリストを作っている
		for(int i = 0; i < resultList.Count; i++)
		{
			// Card IDs are padded to seven digits; for example, mst_card_id 123 gives "0000123".
			if(resultList[ i ] != null)	{ name = resultList[ i ].present_card_info.mst_card_id.ToString("0000000");}
			else						{ name = Configuration.CARD_BLANK_NAME;}

			// Duplicates are skipped, so two draws of card 123 add "0000123" only once.
			if(!cardNames.Contains(name) && name != string.Empty){
				cardNames.Add(name);
			}

		}

		//--カード用のアトラスを作成
		atlasMgr.CreateCardAtlas("CardAtlas");

		//--上で指定したアトラスに追加
		yield return	StartCoroutine(atlasMgr.AddTexCardAtlas(cardNames));
	}

	/// <summary>
	/// ボタンを押したフラグが立っているかどうか
	/// </summary>
	private bool IsButtonPush()
	{
		//--既にボタンが押されている
		if(isButtonPush){ return true; }
		//--ボタンを押したフラグを上げる
		else {isButtonPush = true;}
		// Returns false on the first call in a frame and true on later calls until Update clears
		// the flag.
		return false;
	}

	/// <summary>
	/// 決定ボタンを押した時の処理
	/// </summary>
	public void OnNextClicked()
	{
		if(IsButtonPush()){ return; }

		SoundManager.PlaySE((uint)MenuSound.Sound.CONFIRM);

		// Pops this result menu, returning to whichever menu lies beneath it on the stack.
		menuRoot.PopMenu();	//--結果メニューを抜ける
	}

	//================================================================================
	
	/// <summary>
	/// ExitButton
	/// </summary>
	public void ExitCallback(System.Action _end)
	{
		// Runs the continuation straight away, so NextScene and the back button proceed without
		// any extra step.
		if(null != _end)
		{
			_end();
		}
	}


	/// <summary>
	/// カードがクリックされた時のコールバック(獲得したカード用)
	/// </summary>
	/// <param name="data"></param>
	private void CardClickedCallback(Data_card data)
	{
		// Overload taking a Data_card; it builds the same detail request as the MenuCardData
		// overload below.
		SoundManager.PlaySE((uint)MenuSound.Sound.GUARDIAN_DETAIL);

		//--カード詳細に渡す情報
		Hashtable hash = new Hashtable();
		hash["Data_card"] = data;
		hash["eGuardianDetailPattern"] = eGuardianDetailPattern.Now;

		//--カード詳細をロード
		menuRoot.LoadMenu("MenuGuardianDetail",hash);
		
	}

	/// <summary>
	/// カードがクリックされた時のコールバック(獲得したカード用)
	/// </summary>
	/// <param name="cardData"></param>
	private void CardClickedCallback(MenuCardData cardData)
	{
		SoundManager.PlaySE((uint)MenuSound.Sound.GUARDIAN_DETAIL);

		//--カード詳細に渡す情報
		Hashtable hash = new Hashtable();
		// The card data is read back from the list item instead of being passed in.
		hash["Data_card"] = cardData.GetData;
		hash["eGuardianDetailPattern"] = eGuardianDetailPattern.Now;

		//--カード詳細をロード
		menuRoot.LoadMenu("MenuGuardianDetail",hash);
		
	}

}
