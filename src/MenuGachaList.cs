/*
 * Drives the gacha list menu. It fetches the gacha list from the server, sorts it by sort_no in
 * descending order and splits it into pages of four. Each page is shown as tabs, and each gacha
 * gets a banner texture in a centered scroll grid. The selection is held as a page index
 * (m_NowSceneNum) and a slot index (m_NowGachaNum). Their flat position, slot + 4 * page, must
 * match the order of m_ScollObjList. After a draw is confirmed, a fixed chain of callbacks runs:
 * the ore long press finishes, the fade ends, a movie chosen by the highest rarity plays, and then
 * either a single-card production or the result menu loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Menu component whose fields are wired in the Unity inspector. It relies on menuRoot for
/// navigation, locking and the shared mypage data.
/// </summary>
public class MenuGachaList : MenuBehaviour
{

    // ガチャメニュー構成要素
    // (0) ヘッダー
    // (1) バナー表示のスクロールビューコンポーネント
    // (2) タブボタンコンポーネント
    // (3) 左ボタン
    // (4) 右ボタン
    // (5) フレンドポイントガチャのボタン
    // (6) ヘルプボタン
    // (7) 獲得カード(例外系)

    private enum GachaMode
    {
        /// <summary>
        /// Each mode selects which ore object OnGachaExecutionClicked shows. EventGacha has no case
        /// of its own, so it falls into the default branch with PremiumContinuity.
        /// </summary>
        Friendpoint,
        Premium,
        PremiumContinuity,
        EventGacha,
    }

    /// <summary>
    /// Type of execGacha. The only check made on that field is whether it is null.
    /// </summary>
    private delegate void SomeDelegate();

    /// <summary>"---グローバルヘッダの下と位置を合わせるObject"</summary>
    [SerializeField, Header("---グローバルヘッダの下と位置を合わせるObject")]
    private Transform tsMenuTop;
    /// <summary>"---実行確認画面Prefab"</summary>
    [SerializeField, Header("---実行確認画面Prefab")]
    private GameObject prefConfirmation;

    /** 表示パーツ機能グループ **/
    /// <summary>バナー表示のスクロールビューコンポーネント</summary>
    [Header("---バナー表示のスクロールビューコンポーネント")]
    [SerializeField] private UIPanel m_Panel;
    /// <summary>
    /// Centers the scroll view on one banner transform, found in m_ScollObjList by its flat index.
    /// </summary>
    [SerializeField] private UICenterOnChild m_center;
    /// <summary>
    /// Guards against repeated button handling. IsButtonPush sets it, and the next Update clears
    /// it.
    /// </summary>
    private bool isButtonPush;
    /// <summary>"タブボタンのリスト"</summary>
    [SerializeField, Header("タブボタンのリスト")]
	private UISprite[] tabButtonList;
	/// <summary>"---ガチャ画像Texture"</summary>
	[SerializeField, Header("---ガチャ画像Texture")]
	private UITexture texMain;
    /// <summary>
    /// Created from prefConfirmation the first time a confirmation is opened. It is recreated
    /// whenever the reference has become null.
    /// </summary>
    private MenuGachaConfirmation gachaConfirmation;

    /** 入力ボタン機能グループ **/
    /// <summary>"---左ボタン"</summary>
    [SerializeField, Header("---左ボタン")]
	private GameObject leftButton;
    /// <summary>"---左ボタンテキスト(大)Label"</summary>
    [SerializeField, Header("---左ボタンテキスト(大)Label")]
    private UILabel labelLeftButtonBig;
    /// <summary>"---左ボタンテキスト(小)Label"</summary>
    [SerializeField, Header("---左ボタンテキスト(小)Label")]
	private UILabel labelLeftButtonSmall;
    /// <summary>"---右ボタン"</summary>
    [SerializeField, Header("---右ボタン")]
	private GameObject rightButton;
    /// <summary>"---右ボタンテキスト(大)Label"</summary>
    [SerializeField, Header("---右ボタンテキスト(大)Label")]
    private UILabel labelRightButtonBig;
    /// <summary>"---右ボタンテキスト(小)Label"</summary>
    [SerializeField, Header("---右ボタンテキスト(小)Label")]
	private UILabel labelRightButtonSmall;
    /// <summary>"---FPガチャボタン"</summary>
    [SerializeField, Header("---FPガチャボタン")]
	private GameObject FriendGachaButton;
    /// <summary>"---FPボタンテキスト(大)Label"</summary>
    [SerializeField, Header("---FPボタンテキスト(大)Label")]
    private UILabel labelFriendButtonBig;
    /// <summary>"---FPボタンテキスト(小)Label"</summary>
    [SerializeField, Header("---FPボタンテキスト(小)Label")]
	private UILabel labelFriendButtonSmall;

    /// <summary>"---ガチャ説明Label"</summary>
    [SerializeField, Header("---ガチャ説明Label")]
	private UILabel labelGachaDesc;
    
    /// <summary>"---長押し演出ベースオブジェクト"</summary>
    [SerializeField, Header("---長押し演出ベースオブジェクト")]
    private GameObject longpressBaseObject;
    /// <summary>"---フレンドポイント用鉱石プレハブ"</summary>
    [SerializeField, Header("---フレンドポイント用鉱石プレハブ")]
    private GameObject friendpointOre;
    /// <summary>"---プレミアム用鉱石プレハブ"</summary>
    [SerializeField, Header("---プレミアム用鉱石プレハブ")]
    private GameObject premiumOre;
    /// <summary>"---プレミアム連続用鉱石プレハブ"</summary>
    [SerializeField, Header("---プレミアム連続用鉱石プレハブ")]
    private GameObject premiumContinuityOre;
    /// <summary>"---パーティクルプレハブ"</summary>
    [SerializeField, Header("---パーティクルプレハブ")]
    private ParticleSystem particlePref;
    /// <summary>"---パーティクル回転用TweenRotation"</summary>
    [SerializeField, Header("---パーティクル回転用TweenRotation")]
    private TweenRotation rotationParticle;
    /// <summary>"---パーティクル生成位置用Transform"</summary>
    [SerializeField, Header("---パーティクル生成位置用Transform")]
    private Transform transformParticle;
    /// <summary>"---タップ示唆アニメーションオブジェクト"</summary>
    [SerializeField, Header("---タップ示唆アニメーションオブジェクト")]
    private GameObject tapNavi;

    /// <summary>"---フェード用TweenAlpha"</summary>
    [SerializeField, Header("---フェード用TweenAlpha")]
    private TweenAlpha alphaFade;

    /// <summary>
    /// The arrows are shown by TabSet only when a page exists after (next) or before (prev) the
    /// current one.
    /// </summary>
    [SerializeField, Header("---矢印")]
    private GameObject m_ArrowNext;
    [SerializeField] private GameObject m_ArrowPrev;

    [SerializeField, Header("---WebView用オブジェクト")]
    private MenuWebGachaList webGacha;

    [Header("---ドラッグ判定用のやつ")]
    [SerializeField] private UtilDragCeck m_DragCheck;

    /// <summary>
    /// These are assigned as a button's normalSprite so it looks usable or unavailable. Only the
    /// sprite changes here.
    /// </summary>
    private readonly string activeButtonName = "btn_emphasis_inactive01";
    private readonly string inActiveButtonName = "btn_emphasis_unavailable";

    /// <summary>"タブで分割するvisible数"</summary>
    private const int GACHA_TAB_MAX = 4;

    /// <summary>ガチャリストデータ</summary>
    private List<Data_gacha> m_GachaDataList;
    /// <summary>ガチャのリストを配列で格納</summary>
    private List<List<Data_gacha>> m_GachaList;
    /// <summary>ガチャの配列の中にあるガチャの何番目か</summary>
    private int m_NowGachaNum;
    /// <summary>ガチャの配列番号</summary>
    private int m_NowSceneNum;

	/// <summary>
	/// mst_gacha_id of the gacha selected by UpdataGachaScene. It is passed to webGacha when the
	/// banner is tapped.
	/// </summary>
	private int gacha_id;

    /// <summary>
    /// Banner transforms in page-major order. Index = slot + GACHA_TAB_MAX * page, so page 1 slot 2
    /// is element 6.
    /// </summary>
    private List<Transform> m_ScollObjList;

	/// <summary>ガチャ結果リスト</summary>
	private List<Data_gacha_result> gachaResultList = new List<Data_gacha_result> ();

    /// <summary>
    /// Banner textures keyed by mst_gacha_id. BannerTextureGet fills it, and BannerTextureSet polls
    /// it until its id appears. It is replaced with an empty dictionary on each list fetch.
    /// </summary>
    private Dictionary<int, Texture2D> bannerTexList;

	/// <summary>
	/// ガチャ実行コールバック
	/// </summary>
	private SomeDelegate execGacha;

    /// <summary>おまけフラグ</summary>
    private byte omake;

    /// <summary>
    /// Set by each draw button before its confirmation opens. Read by OnGachaExecutionClicked to
    /// pick the ore object.
    /// </summary>
    private GachaMode selectedGachaMode;

    /// <summary>生成したパーティクル</summary>
    private ParticleSystem m_Particle;

    /// <summary>
    /// Key of the card texture loaded by loadGachaOneResult. Nonzero means a texture is held and
    /// must be unloaded in OnDestroy.
    /// </summary>
    private ulong texKey;

	/// <summary>
	/// Counts mouse-down events while a movie is active. Two of them stop the movie.
	/// </summary>
	private UInt32 clickCnt;
	/// <summary>
	/// Set when the long press completes, so that OnOreReleased does not restore the tap prompt and
	/// idle music. OnEnable clears it.
	/// </summary>
	private bool playStart = false;
	/// <summary>ムービーID</summary>
	private int movieID = -1;
	/// <summary>
	/// Releases the single-card texture, if one is loaded, and resets the BGM when the menu is
	/// destroyed.
	/// </summary>
	private void OnDestroy()
	{
		if (texKey != 0) {
			ResourcesLoad.Unload (texKey);
			texKey = 0;
		}
        SoundManager.PlayBGM(1);

	}

    /// <summary>
    /// Only forwards to the base Awake.
    /// </summary>
    void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    IEnumerator Start()
    {
		// Waits one frame at a time until mypage exists, because UpdataGachaScene reads its
		// user_data and card_list.
		while(true)
		{
			if( menuRoot.global.mypage != null )
				break;
			yield return null;
		}

        // Must exist before SetGachaScene fills it in the API callback.
        m_ScollObjList = new List<Transform>();

        m_ArrowNext.SetActive(false);
        m_ArrowPrev.SetActive(false);

        // The menu's music. The same id is restored after results and after a single-card
        // production.
        SoundManager.PlayBGM(1013);

        // Everything else, including base.Start, runs only after the list API succeeds. On failure
        // the menu is never pushed.
        CallGachaListApi(() =>
        {
			base.Start();
        	SetGachaScene();
        	// A true "reset" entry replaces the menu stack instead of pushing onto it. Both
        	// branches center the current banner and then start drag detection once the push
        	// completes.
        	object reset = menuRoot.LastData("reset");
            Debug.Log("isreset : " + reset);
        	if( reset != null && (bool)reset)
			{
        		menuRoot.ResetAndPushMenu(this, () =>
        		{
        			// Flat index of the selected banner, for example slot 1 on page 2 gives 1 + 4
        			// * 2 = 9.
        			m_center.CenterOn(m_ScollObjList[m_NowGachaNum + (GACHA_TAB_MAX * m_NowSceneNum)]);
                    m_DragCheck.DragStart((num) =>
                    {
                        OnDrag(num);
                    });
        		});
        	}
			else 
			{
				menuRoot.PushMenu(this, () =>
                {
                    m_center.CenterOn(m_ScollObjList[m_NowGachaNum + (GACHA_TAB_MAX * m_NowSceneNum)]);
                    m_DragCheck.DragStart((num) =>
                    {
                        OnDrag(num);
                    });
                },true);
			}
            
            menuRoot.SetPosY(tsMenuTop, menuRoot.global.pointTop1);
            menuRoot.global.exitCallback = ExitCallback;

            // Draws the banner panel five depth steps above this menu's own panel.
            m_Panel.depth = gameObject.GetComponent<UIPanel>().depth + 5;

            if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Gacha))
            {
                // During the gacha tutorial step, the tutorial coroutine is given the friend point
                // button to point at.
                MenuTutorial.Instance.StartCoroutine(MenuTutorial.Instance.Gacha(FriendGachaButton));
            }

            // An optional preselected gacha id arrives as a string. Int32.Parse throws a
            // FormatException for text that is not a number.
            string gachaID = (string)(menuRoot.LastData("mst_gacha_id"));
            if (!string.IsNullOrEmpty(gachaID))
            {
                int targetId = -1;
                int nowGachaNum = -1;
                int targetNum = Int32.Parse(gachaID);
                // 対象のガチャを探して基本設定
                foreach (List<Data_gacha> list in m_GachaList)
                {
                    foreach (Data_gacha dgacha in list)
                    {
                        // The counter is incremented before the comparison, so it ends as the
                        // zero-based flat position in sorted order.
                        nowGachaNum++;
                        if (targetNum == (int)dgacha.mst_gacha_id)
                        {
                            targetId = nowGachaNum;
                        }
                        if (targetId >= 0)
                        {
                            // 見つかれIDを登録
                            break;
                        }
                    }
                    if (targetId >= 0)
                    {
                        break;
                    }
                }
                // If the id is not found, the first gacha (page 0, slot 0) is used.
                if (targetId == -1)
                {
                    // 登録されていなければデフォルト設定
                    targetId = 0;
                }
                // IDがいくつ目のシーンにあるか登録
                m_NowSceneNum = targetId / GACHA_TAB_MAX;
                m_NowGachaNum = targetId % GACHA_TAB_MAX;
            }

            // Repaints the tabs and details for the chosen slot. This overrides the page 0 setup
            // done by SetGachaScene.
            TabSet(m_NowGachaNum);
            UpdataGachaScene(m_NowGachaNum);
        });
    }

    void Update()
    {
        // Clearing the flag here lets IsButtonPush accept a new press only after a frame has
        // passed.
        if (isButtonPush)
        {
            isButtonPush = false;
        }
		// While a movie plays, the second mouse-down stops it and clears both movieID and the
		// counter.
		if( movieID != -1)
		{
			if (Input.GetMouseButtonDown(0))
			{
				clickCnt++;
				if( clickCnt >= 2)
				{
					Movie.MovieStop(movieID);
					clickCnt = 0;
					movieID = -1;					
				}
			}
		}
    }

    /// <summary>
    /// Also runs when the menu is reactivated, for example when returning from the result screen. A
    /// non-null execGacha means a draw was started earlier, so m_GachaList and bannerTexList
    /// already exist; on the very first enable it is null, so this block is skipped.
    /// </summary>
    void OnEnable()
    {
        Debug.Log("back");
        m_DragCheck.DragStop(false);
        playStart = false;
        // Restores the tab and button state, since the draw changed the user's currency and cards.
        if (execGacha != null)
        {
            TabSet(m_NowGachaNum);
            UpdataGachaScene(m_NowGachaNum);
            // i advances only for gachas whose banner texture is missing. It selects which scroll
            // object to reuse, and one is cloned when the list is too short.
            int i = 0;
            foreach (List<Data_gacha> list in m_GachaList)
            {
                foreach (Data_gacha gacha in list)
                {
                    if (bannerTexList.ContainsKey((int)gacha.mst_gacha_id))
                    {
                        continue;
                    }
                    else
                    {
                        StartCoroutine(BannerTextureGet(gacha.main_img, (int)gacha.mst_gacha_id));

                        if (m_ScollObjList.Count <= i)
                        {
                            GameObject go = Instantiate(texMain.gameObject) as GameObject;
                            Util.Attach(texMain.transform.parent, go.transform);
                            m_ScollObjList.Add(go.transform);
                        }

                        UITexture tex = m_ScollObjList[i].GetComponent<UITexture>();
                        StartCoroutine(BannerTextureSet(tex, (int)gacha.mst_gacha_id));
                        i++;
                    }
                }
            }

            // Advances the tutorial once the gacha result step has been reached.
            if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.GachaResult))
            {
                MenuTutorial.Instance.StartCoroutine(MenuTutorial.Instance.GachaResultEnd());
            }
       }
    }
	
    /// <summary>
    /// ガチャ画面の１シーンを作成
    /// </summary>
    private void SetGachaScene()
    {
        // Pages are walked in order, so m_ScollObjList ends up in the same page-major order as the
        // flat index.
        for (int i = 0; i < m_GachaList.Count; i++)
        {
            for (int j = 0; j < m_GachaList[i].Count; j++)
            {
                GameObject go;

                // The first banner reuses the template texMain itself. Every later one is a clone
                // attached to the same parent.
                if (i > 0 || j > 0)
                {
                    go = Instantiate(texMain.gameObject) as GameObject;
                }
                else
                {
                    go = texMain.gameObject;
                }

                Util.Attach(texMain.transform.parent, go.transform);
                m_ScollObjList.Add(go.transform);
                UITexture tex = go.GetComponent<UITexture>();
                if (tex == null)
                {
                    tex = tex.gameObject.AddComponent<UITexture>();
                }

                // Each banner waits for its own texture, because the downloads started in
                // CallGachaListApi may still be running.
                StartCoroutine(BannerTextureSet(tex, (int)m_GachaList[i][j].mst_gacha_id));
            }
                         
        }
        
        // Lays out the grid again after all the banners have been added.
        texMain.transform.parent.GetComponent<UIGrid>().Reposition();

		// Defaults to page 0, slot 0. Start may override this from "mst_gacha_id".
		m_NowSceneNum = 0;
		TabSet(0);
		UpdataGachaScene(0);
    }

    /// <summary>
    /// グループのタブを設定
    /// </summary>
    private void TabSet(int nowNum = 0)
    {
        // Shows one tab for each gacha on the current page. For example, with 6 gachas, page 1
        // holds 2, so tabs 2 and 3 are hidden.
        for (int i = 0; i < GACHA_TAB_MAX; i++)
        {
            bool visible = (m_GachaList[m_NowSceneNum].Count > i) ? true : false;
            tabButtonList[i].gameObject.SetActive(visible);
            if (!visible)
            {
                continue;
            }
            // The active sprite is set both on the sprite and as the button's normal sprite, so a
            // hover or press does not revert it.
            tabButtonList[i].spriteName = (i == nowNum) ? "tab_category_active01" : "tab_category_inactive01";
            tabButtonList[i].gameObject.GetComponent<UIButton>().normalSprite = (i == nowNum) ? "tab_category_active01" : "tab_category_inactive01";
            UILabel label = tabButtonList[i].transform.GetComponentInChildren<UILabel>();
            label.text = m_GachaList[m_NowSceneNum][i].gacha_name;
        }
        // Next appears only if a later page exists, and Prev only when the page is past the first.
        m_ArrowNext.SetActive((m_GachaList.Count - 1 > m_NowSceneNum));
        m_ArrowPrev.SetActive((m_NowSceneNum > 0));
    }

    /// <summary>
    /// Selects slot _num on the current page, centers its banner and rebuilds the draw buttons.
    /// m_NowSceneNum must already point to the intended page.
    /// </summary>
    private void UpdataGachaScene(int _num)
    {
        m_NowGachaNum = _num;
		Data_gacha gacha = m_GachaList [m_NowSceneNum] [_num];

        m_center.CenterOn(m_ScollObjList[_num + (GACHA_TAB_MAX * m_NowSceneNum)]);

        // ボタン切り替え
        labelGachaDesc.text = gacha.gacha_desc;

        // Gacha id 1 is treated as the friend point gacha and gets the single FP button instead of
        // the left and right pair.
        bool isFriendPoint = (gacha.mst_gacha_id == 1);

		gacha_id = (int)gacha.mst_gacha_id;

        
        // In both tutorial steps, only the FP button is shown. Its first click target is switched
        // to OnTutorialGachaClicked by method name.
        if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Gacha)
            || TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.GachaResult))
        {
            leftButton.SetActive(false);
            rightButton.SetActive(false);
            FriendGachaButton.SetActive(true);

            labelFriendButtonBig.text = UtilText.GetText("Menu_Summons");
            labelFriendButtonSmall.text = string.Empty;

            UIButton button = FriendGachaButton.GetComponent<UIButton>();
            button.onClick[0].methodName = "OnTutorialGachaClicked";
        }
        else
        {
            leftButton.SetActive(!isFriendPoint);
            rightButton.SetActive(!isFriendPoint);
            FriendGachaButton.SetActive(isFriendPoint);
            if (!isFriendPoint)
            {
                //LeftButton
                labelLeftButtonBig.text = gacha.left_btn_txt_big;
                labelLeftButtonSmall.text = gacha.left_btn_txt_small;
                labelLeftButtonSmall.color = Color.white;
                //RightButton
                labelRightButtonBig.text = gacha.right_btn_txt_big;
                labelRightButtonSmall.text = gacha.right_btn_txt_small;
                labelRightButtonSmall.color = Color.white;
                leftButton.GetComponent<UIButton>().normalSprite = activeButtonName;
                rightButton.GetComponent<UIButton>().normalSprite = activeButtonName;

                //カード保持上限を超えたら両方ガチャをさせない
                if( menuRoot.global.mypage.user_data.max_card <= menuRoot.global.mypage.card_list.Count)
                {
                    labelLeftButtonSmall.color = Color.red;
                    labelRightButtonSmall.color = Color.red;
					leftButton.GetComponent<UIButton> ().normalSprite = inActiveButtonName;
					rightButton.GetComponent<UIButton> ().normalSprite = inActiveButtonName;
                }
                //右ボタンを引くことができない時
                else if (menuRoot.global.mypage.user_data.ore < gacha.currency_count_n)
                {
					labelRightButtonSmall.color = Color.red;
					rightButton.GetComponent<UIButton>().normalSprite = inActiveButtonName;
                    if (menuRoot.global.mypage.user_data.ore < gacha.currency_count)
                    {
                        labelLeftButtonSmall.color = Color.red;
						leftButton.GetComponent<UIButton>().normalSprite = inActiveButtonName;
                    }
                }
            }
            else
            {
                //FriendGacha
                labelFriendButtonBig.text = (gacha.gacha_count_n > 1) ? gacha.gacha_count_n + "連召喚" : UtilText.GetText("Menu_Summons");

                // A count of 0 is costed as one draw. For example, currency_count 200 with a count
                // of 10 costs 2000, while a count of 0 costs 200.
                uint currency_count = gacha.gacha_count_n;
                if (currency_count == 0)
                {
                    currency_count = 1;
                }
                // Label text is the cost in points, then the owned points in parentheses, both
                // formatted by GuardiansUtil.GetFriendPoint.
                string nowState = GuardiansUtil.GetFriendPoint(gacha.currency_count * currency_count) + "pt(所持" + GuardiansUtil.GetFriendPoint(menuRoot.global.mypage.user_data.fp) + "pt)";
                labelFriendButtonSmall.color = Color.white;

                // check1 is true when the card limit is reached or the friend points do not cover the cost.
                bool check1 = menuRoot.global.mypage.user_data.max_card <= menuRoot.global.mypage.card_list.Count
                    || menuRoot.global.mypage.user_data.fp < gacha.currency_count * currency_count;
                FriendGachaButton.GetComponent<UIButton>().normalSprite = check1 ? inActiveButtonName : activeButtonName;
                labelFriendButtonSmall.text = nowState;

                if (check1)
                {
                    labelFriendButtonSmall.color = Color.red;
                    if (menuRoot.global.mypage.user_data.max_card <= menuRoot.global.mypage.card_list.Count)
                    {
                        labelFriendButtonSmall.color = Color.red;
                    }
                    else if (menuRoot.global.mypage.user_data.fp < gacha.currency_count)
                    {
                        labelFriendButtonSmall.color = Color.red;
                    }
                }
            }  
        }
    }

    #region テクスチャ保存関係
    /// <summary>
    /// Clears the texture first, then polls every frame until the id maps to a non-null texture. If
    /// both download attempts fail, it keeps polling for as long as the component runs.
    /// </summary>
    private IEnumerator BannerTextureSet(UITexture _uitex, int _id)
    {

        _uitex.mainTexture = null;
        while (true)
        {
            if (bannerTexList.ContainsKey(_id) && bannerTexList[_id] != null)
            {
                break;
            }
            yield return null;
        }

        _uitex.mainTexture = (Texture)bannerTexList[_id];
        yield break;
    }
    #endregion

	/// <summary>
	/// Returns true when the caller should ignore the press. The first call in a frame returns
	/// false and sets the flag; later calls return true until Update clears it.
	/// </summary>
	private bool IsButtonPush()
	{
		// During the gacha result tutorial step, every draw handler returns at once.
		if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.GachaResult))
		{
			//強制遷移
			return true;
		}
		else
		{
			if (isButtonPush)
			{
				return true;
			}
			else
			{
				isButtonPush = true;
			}
		}
		return false;
	}

    #region ボタン操作系
    /// <summary>
    /// フレンドガチャのボタン（チュートリアル用）
    /// </summary>
    public void OnTutorialGachaClicked()
    {
        // Tutorial draw: it skips the confirmation dialog and calls the tutorial execution API
        // directly.
        if (IsButtonPush())
        {
            return;
        }
        if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Gacha))
        {
            MenuTutorial.Instance.GachaConfirmation(FriendGachaButton);
        }

        SoundManager.PlaySE(6);

        // Makes execGacha non-null so that OnEnable refreshes the screen when the menu returns
        // from the result.
        execGacha = OnPremiumGachaClicked;

        // 選択したガチャ (プレミアムガチャ)に設定 
		selectedGachaMode = GachaMode.Premium;

        // The current selection, which during the tutorial is set up by UpdataGachaScene.
        Data_gacha gacha = m_GachaList[m_NowSceneNum][m_NowGachaNum];

        Hashtable hashConfirm = new Hashtable();
        hashConfirm["usr_user_id"] = Global.user.id;
        hashConfirm["mst_gacha_id"] = gacha.mst_gacha_id;
        // 0, meaning a single draw.
        hashConfirm["continuity_flag"] = Convert.ToUInt32(false);

        string apiPath = "tutorial/gachaExec";
        // The menu stays locked until loadGachaResult or loadGachaOneResult unlocks it after the
        // movie.
        menuRoot.Lock();
        Api.Request(apiPath, hashConfirm, (result) =>
        {
            if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Gacha))
            {
                MenuTutorial.Instance.GachaSuccess();
            }

            // データの読み込み
            DataBase db = new DataBase(result);

            // The tutorial results are stored here. playMovie does not overwrite them during the
            // tutorial steps.
            gachaResultList = db.CreateList<Data_gacha_result>("get_list");

            // Loads the new-card flags, adds this draw's cards, and saves them again.
            UtilNewFlagControl nfc = new UtilNewFlagControl();
            nfc.Load();
            nfc.AddList(gachaResultList);
            nfc.Save();

            FoxManager.SendEvent(FoxManager.eFoxEvent.RareGacha);

            // There is no ore usage data for this call, so an empty Data_used_ore is reported.
            TrackPremiumGachaEvent(new Data_used_ore(), "Tutorial");

            // Refreshes the user data before the long press sequence starts.
            UpdateData(db);
            OnGachaExecutionClicked();

        },
        null,
        null
        );
    }

    /// <summary>
    /// フレンドガチャのボタン
    /// </summary>
	public void OnFriendPointGachaClicked()
	{
		// Opens the friend point confirmation. The draw itself is carried out by the dialog, which
		// calls back here.
		if (IsButtonPush ()) {
			return;
		}
		SoundManager.PlaySE (6);
		execGacha = OnFriendPointGachaClicked;
		selectedGachaMode = GachaMode.Friendpoint;
		openGachaConfirmationFriendPoint ();
	}

	/// <summary>
	/// プレミアムガチャのボタン
	/// </summary>
	public void OnPremiumGachaClicked ()
	{
		if (IsButtonPush ()) {
			return;
		}
		SoundManager.PlaySE (6);
		// Opens the single premium confirmation. OnPremiumContinuityGachaClicked differs only in
		// mode and in the continuity flag passed on.
		execGacha = OnPremiumGachaClicked;
		selectedGachaMode = GachaMode.Premium;
		openGachaConfirmationPremium (false);
	}

	/// <summary>
	/// プレミアムガチャ(ガチャスタート)ボタン
	/// </summary>
	public void OnPremiumContinuityGachaClicked ()
	{
		if (IsButtonPush ()) {
			return;
		}
		SoundManager.PlaySE (6);

		execGacha = OnPremiumContinuityGachaClicked;
		selectedGachaMode = GachaMode.PremiumContinuity;
		openGachaConfirmationPremium (true);
	}

	/// <summary>
	/// プレミアムガチャ(ガチャスタート)
	/// </summary>
	private void openGachaConfirmationPremium (bool isContinuity, bool isTutorial = false)
	{
		// The confirmation dialog is created under the global root; closing destroys it, so the
		// next draw creates it again.
		if (gachaConfirmation == null) {
			GameObject confirmation = Instantiate (prefConfirmation) as GameObject;
			Util.Attach (menuRoot.global.transform, confirmation.transform);
			gachaConfirmation = confirmation.GetComponent<MenuGachaConfirmation> ();	
		}
		// Null here only if the prefab has no MenuGachaConfirmation component, in which case
		// nothing opens.
		if (gachaConfirmation != null) {
			Data_gacha gacha = m_GachaList [m_NowSceneNum] [m_NowGachaNum];
            // Shared by both dialog modes. It reads "used_ore" from the draw response, reports it,
            // then refreshes the user data and gacha list.
            System.Action<DataBase> _updateAction = (DataBase db) =>
            {
                Data_used_ore usedOre = new Data_used_ore();
                usedOre.Init(db.getValue<System.Object>("used_ore"));
                TrackPremiumGachaEvent(usedOre, isTutorial ? "Tutorial" : "Normal");
                UpdateData(db);
            };

            // Pauses drag paging while the dialog is open. The close callback resumes it, and the
            // tutorial path passes no close callback.
            m_DragCheck.DragStop(true);
			// The callers here pass only isContinuity, so isTutorial stays false.
			if (isTutorial) {
				gachaConfirmation.OpenTutorial (gacha,
					() => {
						OnGachaExecutionClicked ();
					},
					_updateAction
				);
			} else {
				// Callbacks in order: execute (starts the long press sequence), charge ore, update
				// after the draw, and close.
				gachaConfirmation.OpenPremium (gacha,
					isContinuity,
					() => {
						OnGachaExecutionClicked ();
					},
					() => {
						OnOreChargeClicked ();
					},
					_updateAction,
					() =>{
                        m_DragCheck.DragStop(false);
					}
				);
			}
		}
	}
		
	/// <summary>
	/// ガチャスタート(フレンドポイント)
	/// </summary>
	private void openGachaConfirmationFriendPoint ()
	{
		if (gachaConfirmation == null) {
			GameObject confirmation = Instantiate (prefConfirmation) as GameObject;
			Util.Attach (menuRoot.global.transform, confirmation.transform);
			gachaConfirmation = confirmation.GetComponent<MenuGachaConfirmation>();
		}
		if (gachaConfirmation != null) {
            // Same pattern as the premium dialog, but it has no charge callback.
            m_DragCheck.DragStop(true);
            Data_gacha gacha = m_GachaList [m_NowSceneNum] [m_NowGachaNum];
			gachaConfirmation.OpenFriendPoint (gacha, () => {
				OnGachaExecutionClicked ();				
			}, (db) => {	
				// Reports currency_count times gacha_count_n. Unlike the button label, a count of
				// 0 is not raised to 1, so 0 is reported.
				TrackFriendGachaEvent (gacha.currency_count * gacha.gacha_count_n, "Normal");
				UpdateData (db);				
            }, ()=>{
                m_DragCheck.DragStop(false);
            });
		}
	}

	/// <summary>
	/// (決定)ガチャ実行
	/// </summary>
	private void OnGachaExecutionClicked ()
	{
        // Hides the tutorial marker, if a tutorial instance exists, before the draw sequence.
        if(MenuTutorial.isInstance)
        {
            MenuTutorial.Instance.ActiveMarker(false);
        }

        // Rewinds the fade so that OnLongpressFinished can play it forward again on every draw.
        alphaFade.ResetToBeginning();

        switch (selectedGachaMode)
        {
            case GachaMode.Friendpoint:
                friendpointOre.SetActive(true);
                premiumOre.SetActive(false);
                premiumContinuityOre.SetActive(false);
                break;
            case GachaMode.Premium:
                friendpointOre.SetActive(false);
                premiumOre.SetActive(true);
                premiumContinuityOre.SetActive(false);
                break;
            case GachaMode.PremiumContinuity:
            default:
                friendpointOre.SetActive(false);
                premiumOre.SetActive(false);
                premiumContinuityOre.SetActive(true);
                break;
        }
        // Shows the ore the player must hold. OnOrePressed, OnOreReleased and OnLongpressFinished
        // drive the next steps.
        longpressBaseObject.SetActive(true);
        tapNavi.SetActive(true);

        // Switches to the music for the long press, which OnOreReleased restarts whenever a hold
        // is cut short.
        SoundManager.StopBGM(false);
        SoundManager.PlayBGM(1015);

        return;
    }

    /// <summary>
    /// ガチャムービー再生
    /// </summary>
    private void playMovie()
    {
		// Stays true in the tutorial. Otherwise it is taken from the dialog along with a copy of
		// its results.
		bool is_premiun = true;

		if (	TutorialManager.isNowProgress( TutorialManager.eDegreeOfProgress.Gacha )
			||	TutorialManager.isNowProgress( TutorialManager.eDegreeOfProgress.GachaResult )
			)
		{
			// gachaResultList は上書きしない
		}
		else
		{
			gachaResultList = new List<Data_gacha_result>(gachaConfirmation.GetGachaResult());
			is_premiun = gachaConfirmation.is_gachaPremium;
		}

		// Releases any earlier movie instance before a new one is created.
		if ( movieID != -1 )
		{
			Movie.MovieRelease(movieID);
		}

		// Highest card rarity in the results. Null results and unknown cards are skipped, so an
		// empty list leaves 0.
		uint max_rarity = 0;
		foreach( Data_gacha_result dgr in gachaResultList )
		{
			mst_card card = dgr == null ? null : Global.master<mst_card>()[dgr.present_card_info.mst_card_id];
			if (card != null)
			{
				Debug.Log("==Rarity : " + card.rarity);
				if(max_rarity < card.rarity )
				{
					max_rarity = card.rarity;
				}
			}
		}

		string path = string.Empty;
		// Rarity thresholds: 0–2 picks movie A, 3–4 movie B, and 5 or above movie C. For example,
		// a best card of rarity 4 gives B.
		if( max_rarity <= 2 )
		{
			path = "sigrud_idle_talkA.usm";
		}
		else if(max_rarity <= 4 )
		{
			path = "sigrud_idle_talkB.usm";
		}
		else 
		{
			path = "sigrud_idle_talkC.usm";
		}

		// Locks input for the movie. The lock is released by the result loaders.
		menuRoot.Lock();
		Movie.MovieAllRelease();
		// The menu's own transform is set to full screen plus 2 units while the movie instance is
		// created, then reset to the origin and unit scale.
		Transform baseTr = transform;
		baseTr.localPosition = new Vector3 (0, 0, -0.1f);
		baseTr.localScale = new Vector3 (Configuration.WIDTH + 2, Configuration.HEIGHT + 2);
		// When the movie ends, it fades out to white and shows the results.
		movieID = Movie.CreateMovieInstance (string.Empty, path, this.gameObject, baseTr, () => {
            Fade.Out(0.0f, Color.white);
			loadGachaResult (is_premiun);
		}, false);

		this.transform.localPosition = Vector3.zero;
		this.transform.localScale = Vector3.one;
		Movie.MovieStart (movieID,false);

		SoundManager.StopBGM(false);
		SoundManager.PlaySE( 113 , false);
		return;
    }

    /// <summary>
    /// ガチャ結果のカードを表示
    /// </summary>
    /// <param name="_isPremium">プレミアムガチャかどうか。</param>
	private void loadGachaResult(bool _isPremium) {
		// Zero or one result takes the single-card production, which reads element 0. More results
		// open the MenuGachaResult screen.
		if (gachaResultList.Count <= 1) {
			StartCoroutine (loadGachaOneResult ());
		} else {
			SoundManager.StopSEGroup( 113 );
			SoundManager.PlayBGM( 1013 );
			longpressBaseObject.SetActive (false);

			// Unlocks before the result menu loads, since that menu needs input.
			menuRoot.Unlock ();

			Hashtable args = new Hashtable ();
			args ["gacha_result"] = gachaResultList;
			args ["gacha_isPremium"] = _isPremium;		//プレミアム(真)フレンドポイント(偽)
			args ["omake"] = omake;
			menuRoot.LoadMenu ("MenuGachaResult", args);
		}
	}

    private IEnumerator loadGachaOneResult()
    {
        // Short pause before the card texture loads, while the long press object is still shown.
        yield return new WaitForSeconds(0.5f);
        longpressBaseObject.SetActive(false);

		Texture2D tex2D = null;
		string cardName = GuardiansUtil.GetTexCardName(gachaResultList[0].present_card_info);

		// Waits for the card texture. The key is stored so that OnDestroy can unload it.
		yield return StartCoroutine(ResourcesLoad.LoadCardTexture(cardName, (key,tex) => {
			texKey = key;
			tex2D = tex;
		}));

        // If the production prefab fails to load or instantiate, the coroutine stops early and
        // does not unlock the menu.
        GameObject rs = Resources.Load("Menu/ProductionNewCard") as GameObject;
        if (rs == null)
        {
            yield break;
        }
        GameObject go = Instantiate(rs) as GameObject;
        if (go == null)
        {
            yield break;
        }

        go.SetActive(true);
        Util.Attach(this.transform, go.transform);
        ProductionNewCard production = go.GetComponent<ProductionNewCard>();

        // Draws the production two depth steps above the global panel.
        production.PanelDepth = menuRoot.global.panel.depth + 2;
        SoundManager.StopSEGroup( 113 );
        // The end callback restores the menu music after the production finishes.
        production.Init(gachaResultList[0].present_card_info, tex2D, true,()=>{
            Debug.Log("production End");
            SoundManager.PlayBGM(1013);
        },omake);

        // ゲームシーン自体は動いているのでガチャ中にLockしたままだと操作ができないので
        menuRoot.Unlock();
        yield return new WaitForSeconds(0.5f);

        // Also restores the music here and fades its volume in over 2 seconds.
        SoundManager.PlayBGM(1013);
        SoundManager.FadeInVolumeBGM(2f);

        yield break;
    }

    /// <summary>
    /// Oreチャージボタン
    /// </summary>
    private void OnOreChargeClicked()
    {
        // Ore charge callback from the premium dialog. It opens the shop charge menu.
        menuRoot.LoadMenu("MenuShopCharges", null);
    }

	/// <summary>
	/// 戻るボタン
	/// </summary>
	/// <param name="_end">終了コールバック</param>
	public void ExitCallback (System.Action _end)
	{
		if (_end != null) {
			_end ();
		}
	}

	/// <summary>
	/// ガチャリストをAPIから取得
	/// </summary>
	/// <param name="_success">取得成功ならコールバック</param>
	private void CallGachaListApi (System.Action _success)
	{
		Hashtable args = new Hashtable ();
        args ["usr_user_id"] = Global.user.id;

        string apiPath = "gacha/gachaList";
        // Both tutorial steps fetch the list from the tutorial endpoint.
        if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Gacha)
            || TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.GachaResult))
        {
            apiPath = "tutorial/gachaList";
        }

        Api.Request(apiPath, args, result =>
        {

            DataBase db = new DataBase(result);
            m_GachaDataList = db.CreateList<Data_gacha>("gacha_list");
            	
            // Sorted in place, so m_GachaDataList stays in descending sort_no order.
            SortList(m_GachaDataList);

            List<Data_gacha> sortDataList = new List<Data_gacha>();
            sortDataList.AddRange(m_GachaDataList);

            // A new dictionary drops any earlier banner textures before new downloads start.
            bannerTexList = new Dictionary<int, Texture2D>();

            m_GachaList = new List<List<Data_gacha>>();
            List<Data_gacha> gachaList = new List<Data_gacha>();
            for (int i = 0; i < sortDataList.Count; i++)
            {
                gachaList.Add(sortDataList[i]);
                StartCoroutine(BannerTextureGet(sortDataList[i].main_img, (int)sortDataList[i].mst_gacha_id));
                // Closes a page every fourth item and at the last item. For example, with 6
                // gachas, i = 3 closes page 0 with four items and i = 5 closes page 1 with two.
                if (i % GACHA_TAB_MAX == GACHA_TAB_MAX - 1 || (i >= sortDataList.Count - 1))
                {
                    m_GachaList.Add(gachaList);
                    gachaList = new List<Data_gacha>();
                }
            }

            if (_success != null)
            {
                _success();
            }
        },
        failed);
    }

    // エラーのコールバック
    private IEnumerator failed()
    {
        yield break;
    }

    #region テクスチャ取得
    /// <summary>
    /// Downloads one banner and stores it under _id. On an error or a null texture it starts one
    /// more attempt with _again set, and a second failure is only logged.
    /// </summary>
    private IEnumerator BannerTextureGet(string _path, int _id, bool _again = false)
    {
        WWW www = new WWW(_path);
        yield return www;

        if (www.error != null)
        {
            Debug.LogError("バナー取得失敗" + www.error);
            if (!_again)
            {
                StartCoroutine(BannerTextureGet(_path, _id, true));
            }
            yield break;
        }
        Texture2D tex = www.texture;

        if (tex == null)
        {
            Debug.LogError("Not Get Texture. I will try again");
            if (!_again)
            {
                StartCoroutine(BannerTextureGet(_path, _id, true));
            }
            yield break;
        }

        // Dictionary.Add throws if _id is already present. OnEnable only starts downloads for ids
        // that are missing.
        bannerTexList.Add(_id, tex);
        yield break;

    }
    #endregion

    /// <summary>
    /// タブボタンクリック
    /// </summary>
    public void OnClickedTab()
    {
        // Tab button names carry the index after the first underscore, so "tab_2" gives 2.
        string str = UIButton.current.name;
        int num = int.Parse(str.Split('_')[1]);

        SoundManager.PlaySE(5);

		// Only the old and new tabs are repainted here. TabSet is not called, because the page
		// does not change.
		tabButtonList[m_NowGachaNum].spriteName = "tab_category_inactive01";
		tabButtonList[m_NowGachaNum].gameObject.GetComponent<UIButton>().normalSprite = "tab_category_inactive01";
		
		tabButtonList[num].spriteName = "tab_category_active01";
		tabButtonList[num].gameObject.GetComponent<UIButton>().normalSprite = "tab_category_active01";
        UpdataGachaScene(num);
    }

    public void OnClickedArrow()
    {
        // A name ending in "_1" goes to the next page, and anything else to the previous one.
        // There is no bounds check: the arrows are visible only when that page exists.
        string str = UIButton.current.name;
        int num = int.Parse(str.Split('_')[1]);

        if (num == 1)
        {
            m_NowSceneNum++;
            // Moving forward selects the first slot of the new page.
            TabSet(0);
            UpdataGachaScene(0);
        }
        else
        {
            m_NowSceneNum--;
            // Moving back selects the last slot of the previous page.
            TabSet(m_GachaList[m_NowSceneNum].Count - 1);
            UpdataGachaScene(m_GachaList[m_NowSceneNum].Count - 1);
        }
        return;
    }

    /// <summary>
    /// -1 advances and 1 goes back, crossing page boundaries. Past either end, the selection wraps
    /// around the whole list; a single gacha does not move.
    /// </summary>
    public void OnDrag(int num)
    {
        if (num == -1)
        {
            // At the last slot of a page, it moves to the next page if there is one. Otherwise it
            // wraps to page 0, slot 0 unless already there.
            if(m_GachaList[m_NowSceneNum].Count <= (m_NowGachaNum + 1))
            {
                if (m_GachaList.Count > (m_NowSceneNum + 1))
                {
                    m_NowSceneNum++;
                    TabSet(0);
                    UpdataGachaScene(0);
                }
                else if(m_NowGachaNum != 0 || m_NowSceneNum != 0)
                {
                    m_NowSceneNum = 0;
                    m_NowGachaNum = 0;
                    TabSet(0);
                    UpdataGachaScene(0);
                }
            }
            else
            {
                m_NowGachaNum++;
                TabSet(m_NowGachaNum);
                UpdataGachaScene(m_NowGachaNum);
            }
        }
        else if (num == 1)
        {
            // At slot 0, it moves to the last slot of the previous page. On page 0 it wraps to the
            // last gacha overall if more than one exists.
            if((m_NowGachaNum - 1) < 0)
            {
                if((m_NowSceneNum - 1) >= 0)
                {
                    m_NowSceneNum--;
                    TabSet(m_GachaList[m_NowSceneNum].Count-1);
                    UpdataGachaScene(m_GachaList[m_NowSceneNum].Count-1);
                }
                else if(((m_GachaList.Count - 1) > m_NowSceneNum) || ((m_GachaList[m_NowSceneNum].Count - 1) > m_NowGachaNum))
                {
                    m_NowSceneNum = m_GachaList.Count-1;
                    m_NowGachaNum = m_GachaList[m_NowSceneNum].Count-1;
                    TabSet(m_NowGachaNum);
                    UpdataGachaScene(m_NowGachaNum);
                }
            }
            else
            {
                m_NowGachaNum--;
                TabSet(m_NowGachaNum);
                UpdataGachaScene(m_NowGachaNum);
            }
        }
    }

    /// <summary>バナークリック</summary>
    public void OnClickImage()
    {
        // Banner taps are ignored during the tutorial steps.
        if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Gacha)
        || TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.GachaResult))
        {
            return;
        }

        // Pauses dragging while the web view is open. The close callback resumes it.
        m_DragCheck.DragStop(true);

        webGacha.CreateObject(gacha_id,()=>{
            m_DragCheck.DragStop(false);
        });
        return;
    }

    /// <summary>
    /// データの更新
    /// </summary>
    private void UpdateData(DataBase db)
    {
        // Updates the card list and user data from the draw response, then pushes the refreshed
        // mypage to the global display.
        menuRoot.global.mypage.UpdateData(db, Api_mypage.eUpdateType.Card_list);
        menuRoot.global.mypage.UpdateData(db, Api_mypage.eUpdateType.User_data);

        menuRoot.global.updateMypage(menuRoot.global.mypage);

		List<Data_gacha> gachaDataList = db.CreateList<Data_gacha>("gacha_list");

        if (db.Contains("omake"))
        {
            // おまけフラグ
            omake = (byte)db.getValue<byte>("omake");
        }
        else
        {
            omake = 0;
        }

		// In the gacha result tutorial step, the displayed list is kept as it is.
		if ( TutorialManager.isNowProgress( TutorialManager.eDegreeOfProgress.GachaResult ) )
		{
			//更新しない
		}
		else
		{
	        SortList(gachaDataList);

			// m_GachaListの表示/非表示はそのままでデータ更新 (存在しないことはあり得ないのでこの処理で)
			for (int i = 0; i < gachaDataList.Count; i++)
			{
				// Replaces entries in place by flat index, with pages of 4, leaving the tabs,
				// banners and page sizes unchanged.
				m_GachaList[i / 4][i % 4] = gachaDataList[i];
			}
		}
    }

    private void SortList(List<Data_gacha> _gachaList)
    {
        // Sorts in descending sort_no, so 10, 30, 20 becomes 30, 20, 10. List.Sort is not stable,
        // so gachas with equal values may come out in any order.
        _gachaList.Sort(
            delegate(Data_gacha x, Data_gacha y)
            {
                int reset_x = (int)x.sort_no;
                int reset_y = (int)y.sort_no;

                return Comparer<int>.Default.Compare(reset_y, reset_x);
            });
    }

	/// <summary>
	/// Reports premium ore use with the given type label ("Tutorial" or "Normal").
	/// </summary>
	private void TrackPremiumGachaEvent(Data_used_ore usedOre, string type)
	{
		TapjoyManager.TrackUseOreEvent ("Premium Gacha", usedOre, type, null);
	}

	/// <summary>
	/// Reports a friend point draw as an item purchase, with the point amount.
	/// </summary>
	private void TrackFriendGachaEvent(uint point, string type)
	{
		TapjoyManager.TrackCustomEvent ("BuyItem", "Friend Gacha", type, null, point);
	}
	#endregion // ボタン操作系

	/// <summary>
	/// Start of the hold on the ore. It hides the tap prompt, spins the rotation tween, and plays
	/// the particle, which is created once under transformParticle.
	/// </summary>
	public void OnOrePressed()
	{
        SoundManager.PlaySE(112, false);

        tapNavi.SetActive(false);

        if (m_Particle == null)
        {
            m_Particle = Instantiate(particlePref) as ParticleSystem;
            // SetParent with false keeps the prefab's local position, rotation and scale relative
            // to the spawn point.
            m_Particle.transform.SetParent(transformParticle, false);
        }
        rotationParticle.enabled = true;
        rotationParticle.PlayForward();

        m_Particle.Play();
    }

    /// <summary>
    /// Assumes OnOrePressed has already created m_Particle.
    /// </summary>
    public void OnOreReleased()
    {
        // An early release restores the prompt and the long press music and stops the hold sound.
        // After a completed hold, playStart skips this.
        if (!playStart)
        {
            tapNavi.SetActive(true);
            SoundManager.StopBGM(false);
            SoundManager.PlayBGM(1015);
            SoundManager.StopSEGroup(112);
        }
        m_Particle.Stop();

        // Rewinds the rotation tween so that the next hold starts from its first pose.
        rotationParticle.ResetToBeginning();
        rotationParticle.enabled = false;
    }

    public void OnLongpressFinished()
    {
        m_Particle.Stop();
        // Set before OnOreReleased so that the prompt and music are not restored. The fade that
        // follows leads to OnFadeFinished.
        playStart = true;
        OnOreReleased();
        alphaFade.PlayForward();

    }

    public void OnFadeFinished()
    {
        // The end of the fade starts the result movie.
        playMovie();
    }
}
