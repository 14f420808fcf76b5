/*
 * Shows the sub-menu popup, decides which of its buttons are visible or enabled, and turns a
 * button tap into a scene name that is handed back to the caller. Open recomputes button states,
 * shows the popup, stores the caller's callback and starts the banner setup coroutine.
 * OnButtonClicked maps the tapped button to a scene name, and Close hides the popup; only when a
 * scene name is pending does Close pass it to the stored callback, then it clears both. OnClose
 * and the banner callback reach Close with no scene pending, so they only hide the menu, and the
 * community button opens an external app or web page instead of a scene.
 */
using UnityEngine;
using GuardianConnect.SDK.VO;
using GuardianConnect.SDK.VO.Base;
using GuardianConnect.Define;
using System.Linq;
using System;

public class MenuPopupMenu : MonoBehaviour
{
	// ボタンが押されたときのイベント
	public enum eButtonClickState
	{
		NONE,
		Shop,
		Kingdom,
		Status,
		Friend,
		Story,
		Lobi,
		Ability,
		Title,
		Campaign,
		Quest,
		Urawaza,
		GZ_Help,
		Config,
	}

	[Header("---バナー用UITexture")]
	[SerializeField] private UITexture banner;
	[Header("---バナー用イベントリスナー")]
	[SerializeField] private UIEventListener listener;

	[Header("---サブメニュータイトル")]
	[SerializeField] private UILabel config;
	[SerializeField] private UILabel campaign;
	[SerializeField] private UILabel status;
	[SerializeField] private UILabel quest;
	[SerializeField] private UILabel help;
	[SerializeField] private UILabel story;
	[SerializeField] private UILabel friend;
	[SerializeField] private UILabel Kingdom;
	[SerializeField] private UILabel Lobi;
	[SerializeField] private UILabel shop;
	[SerializeField] private UILabel urawaza;
	[SerializeField] private UILabel ability;
	[SerializeField] private UILabel title;

	[Header("---うらわざオブジェクト"),SerializeField] 
	private GameObject urawazaBtn;
	[Header("---バナー表示用"),SerializeField] 
	private MenuBannerList menuBanner;

	[Header("レベル制限などで非活性にする必要があるボタン類")]
	[SerializeField] private UIButton abilityButton;
	[SerializeField] private UIButton KingdomButton;
	[Header("キャンペーンの非活性にするボタン")]
	[SerializeField] private UIButton campaignButton;
	[SerializeField] private UISprite campaignSprite;

	// コールバックの登録
	private Action<string> loadMenuCallback = null;
	private string callSceneName = string.Empty; // ロードするシーンの名前

	// 開いている廃棄かのチェック
	bool _isOpen = false;
	/// <summary>
	/// True from Open until the next Close.
	/// </summary>
	public bool isOpen{ get { return _isOpen; } }

	// Use this for initialization
	void Start ()
	{
		listener.onClick = OnBannerTap;
		listener.onPress = OnBannerPress;
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public void Open(Action<string> _loadMenuCallback)
	{
		// Button visibility and enabled states are recomputed on every Open rather than once, so
		// they follow the current volumes, level, stage progress and regulation code.
		SetActiveUrawaza();
		SetRestrictionButton();
		// 使っていなかったらアクティブ
		gameObject.SetActive(true);
		
		// バナーのボタンイベントの設定
		if(this.listener.onClick == null) listener.onClick = OnBannerTap;
		// Covers an Open that runs before Start has assigned the handlers, without replacing
		// handlers that are already set.
		if(this.listener.onPress == null) listener.onPress = OnBannerPress;
		
		_isOpen = true;
		
		// コールバックの登録
		this.loadMenuCallback = _loadMenuCallback;

		// バナーのセットアップ
		StartCoroutine(this.menuBanner.SetupBanner(MenuUIRoot.Instance.global.mypage, 
		                                           MenuUIRoot.Instance.global.bannerTexDictionary,
		                                           BannerCallback));

		//チュートリアル対応
		if(!TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End))  MenuTutorial.Instance.ReinfarcementEndOpenMenu(shop.transform.parent.gameObject);
	}

	/// <summary>
	/// Passed to the banner setup coroutine; closing here loads no scene because callSceneName is
	/// only non-empty inside OnButtonClicked.
	/// </summary>
	private void BannerCallback()
	{
		Close();
	}


	/// <summary>
	/// うらわざメニューのアクティブを切り替える
	/// </summary>
	private void SetActiveUrawaza()
	{
		// Used when no setting row matches the current year and month; each of its first three
		// characters is compared with one volume below.
		string value = "999";
		var list  = Global.master<mst_urawaza_setting>().list;
		var settingList = list.Where(u => u.year == DateTime.Now.Year.ToString()).ToList() ?? null;
		mst_urawaza_setting setting = null;
		if (settingList != null)
		{
			// The month is compared as a two-digit string, so March is matched as "03";
			// SingleOrDefault throws if two rows share the same year and month.
			setting = settingList.SingleOrDefault(m => m.month == DateTime.Now.Month.ToString("00"));
		}

		if (setting != null)
		{
			value = setting.setting_value;
		}
		

		// 設定値の音量とuraワザのパラメータが一致していたらボタンをアクティブにする
		var isActive = Global.user.bgmVolume == uint.Parse(value.Substring(0, 1))
			&& Global.user.seVolume == uint.Parse(value.Substring(1, 1))
			&& Global.user.voiceVolume == uint.Parse(value.Substring(2, 1));
		// The digits are positional: bgm, se, voice. For example a value of "532" shows the button
		// only when the bgm volume is 5, the se volume 3 and the voice volume 2; a value shorter
		// than three characters or with a non-digit makes Substring or uint.Parse throw.
		urawazaBtn.SetActive(isActive);
	}

	private void SetRestrictionButton()
	{
		// The ability button becomes usable once the player's level reaches the configured ability
		// rank.
		abilityButton.isEnabled = (long) MenuUIRoot.Instance.global.mypage.user_data.lv >= Configuration.RESTRICT_ABLITY_RANK;

		// Single throws unless exactly one world has the SingleNormal type.
		var singleNormalList = MenuUIRoot.Instance.global.mypage.world_list.Single(w => w.world_type_cd == WorldTypeCd.SingleNormal).stage_list;
		// Kingdom is unlocked once the first stage of that world is cleared; the stage list must
		// hold at least one stage.
		KingdomButton.isEnabled = singleNormalList[0].clear_flag;

		// The campaign button and its sprite are enabled together, only when regulation_cd is
		// zero.
		bool isCampaignEnable = Global.user.regulation_cd == 0;
		campaignButton.isEnabled = isCampaignEnable;
		campaignSprite.enabled = isCampaignEnable;
	}


	/// <summary>
	/// ボタンがタップされた
	/// </summary>
	public void OnBannerTap(GameObject _obj)
	{
		SoundManager.PlaySE( (uint)DALVEVIKSoundDefine.cri_bgm_guardians_se_player_menu.decide_se01 );
	}

	/// <summary>
	/// 押下状態に応じてバナーの色を切り替える
	/// </summary>
	public void OnBannerPress(GameObject _obj, bool _isPress)
	{
		// Gray while held and white on release, giving press feedback on the banner.
		banner.color = _isPress ? Color.gray : Color.white;
	}

	public void OnButtonClicked()
	{
		// The button's GameObject name must contain an underscore followed by an integer; a button
		// named "Btn_3" maps to Status. A name without a second segment or with a non-numeric one
		// throws, and a number outside the enum falls to the default case and loads nothing.
		eButtonClickState clickState = (eButtonClickState)(int.Parse(UIButton.current.name.Split('_')[1]));
		// Cleared first so that a click which returns early or maps to no scene leaves nothing for
		// Close to load.
		callSceneName = string.Empty;
		
		// Every sub-menu label is refreshed from localized text on each click, before the tutorial
		// check; during the quest-select tutorial any button except Quest returns right after this
		// without closing the menu.
		config.text = UtilText.GetText("SubMenu_Config");
		campaign.text = UtilText.GetText("SubMenu_Campaign");
		status.text = UtilText.GetText("SubMenu_Status");
		quest.text = UtilText.GetText("SubMenu_Quest");
		help.text = UtilText.GetText("SubMenu_Help");
		story.text = UtilText.GetText("SubMenu_Story");
		friend.text = UtilText.GetText("SubMenu_Friend");
		Kingdom.text = UtilText.GetText("SubMenu_Kingdom");
		Lobi.text = UtilText.GetText("SubMenu_Lobi","ｺﾐｭﾆﾃｨ");
		shop.text = UtilText.GetText("SubMenu_Shop");
		urawaza.text = UtilText.GetText("Common_Urawaza", "ura");
		ability.text = UtilText.GetText("Common_Ability");
		title.text = UtilText.GetText("Common_Title");
		
		//チュートリアル対応
		if(MenuTutorial.isNowQuestSellect() && clickState != eButtonClickState.Quest) return;

		// シーンの切り替え処理
		switch(clickState)
		{
		case eButtonClickState.Config:
			callSceneName = "MenuConfig";
			break;
		case eButtonClickState.Campaign:
			callSceneName = "MenuCampaign";
			break;
		case eButtonClickState.Status:
			callSceneName = "MenuStatus";
			break;
		case eButtonClickState.Quest:
			callSceneName = "MenuStage";
			break;
		case eButtonClickState.GZ_Help:
			callSceneName = "MenuGZ_Help";
			break;
		case eButtonClickState.Story:
			callSceneName = "MenuStoryArchive";
			break;
		case eButtonClickState.Friend:
			callSceneName = "MenuFriend";
			break;
		case eButtonClickState.Kingdom:
			callSceneName = "MenuKingdom";
			break;
		case eButtonClickState.Lobi:
			callSceneName = string.Empty;
			// callSceneName stays empty, so the Close below only hides the menu after the
			// community app or page has been opened.
			officialCommunityHandler();
			break;
		case eButtonClickState.Shop:
			callSceneName = "MenuShop";
			break;
		case eButtonClickState.Urawaza:
			callSceneName = "MenuUrawaza";
			break;
		case eButtonClickState.Ability:
			callSceneName = "MenuAbility";
			break;
		case eButtonClickState.Title:
			callSceneName = "Title";
			break;
		default:
			break;
		}
		// The quest name and card count are hidden before the menu closes, whichever button was
		// pressed.
		MenuUIRoot.Instance.global.questNameObj.SetActive(false);
		MenuUIRoot.Instance.global.DrawCardCount(false);
		// 開放されているかどうかは呼び出し先で判定されるのでここではチェックしない
		Close();
		
		// 決定音を再生
		SoundManager.PlaySE( (uint)DALVEVIKSoundDefine.cri_bgm_guardians_se_player_menu.decide_se01 );
	}
	
	/// <summary>
	/// サブメニューを閉じる
	/// </summary>
	public void Close()
	{
		_isOpen = false;
		
		gameObject.SetActive(false);
		
		// コールバックの登録がある場合はシーン遷移をかける
		if(!string.IsNullOrEmpty(callSceneName))
		{
			// The callback runs only for a pending scene name, and both fields are reset
			// afterwards so a later Close cannot repeat the request.
			loadMenuCallback(callSceneName);
			loadMenuCallback = null;
			callSceneName = string.Empty;
		}
	}
	
	/// <summary>
	/// 共通のポップアップを閉じる処理を行う
	/// </summary>
	public void OnClose()
	{
		//チュートリアル対応
		if(MenuTutorial.isNowQuestSellect()) return;
		
		// 取消音を再生
		SoundManager.PlaySE( (uint)DALVEVIKSoundDefine.cri_bgm_guardians_se_player_menu.cancel_se01 );
		
		// Drops any pending scene so Close only hides the menu.
		callSceneName = string.Empty;
		Close();
	}
	#region ===ロビ設定===
	/// <summary>
	///   Lobiプレゼントボタンを押したとき
	/// </summary>
	private void PresentLobiPlay() {
		Beltelio.Lobi.SDK.LobiRecBridge.PresentLobiPlay();
	}

	/// <summary>
	///   Android用アプリ内コミュニティ起動　コード
	/// </summary>
	private void OpenOfficialCommunity_android() {
		// Each Java proxy is held in a using block so its JNI reference is released when the block
		// exits.
		using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
				using (var packageManager = activity.Call<AndroidJavaObject>("getPackageManager")) {
					AndroidJavaObject launchIntent = null;
					try {
						// Yields null when the target app is not installed; an exception from the
						// call is treated the same way.
						launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", "com.beltelio.nakamap");
					} catch (Exception) {
						launchIntent = null;
					}

					if (launchIntent == null) {
						// Without the app, the community page is opened through the system URL
						// handler instead.
						Application.OpenURL ("https://web.lobi.co/special/community-lp/guardians_v?backScheme=guardiansviolation:");
					} else {
						// The launch intent only detects that the app exists and is released; a
						// separate VIEW intent carrying a custom-scheme URI is the one started.
						launchIntent.Dispose ();
						using (var intentObject = new AndroidJavaObject ("android.content.Intent")) {
							using (var uriClass = new AndroidJavaClass ("android.net.Uri")) {
								intentObject.Call<AndroidJavaObject> ("setAction", "android.intent.action.VIEW");
								intentObject.Call<AndroidJavaObject> ("setData", uriClass.CallStatic<AndroidJavaObject> ("parse", "lobi://game_community?gameId=guardians_v&backScheme=guardiansviolation:"));
								activity.Call ("startActivity", intentObject);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	///   公式コミュニティへの遷移	コードスクリプト分岐
	/// </summary>
	private void officialCommunityHandler() {
		// Forwards straight to the Android implementation.
		OpenOfficialCommunity_android ();
	}
	#endregion
}
