/*
 * Runs the maintenance screen. Start reads Global.maintenance_data for the notice text and a
 * banner list, downloads every banner image, and builds one banner and one page dot per image that
 * loads. Banners are named "banner_" plus their index in m_BannerList, and OnCenter and
 * OnClickedBanner parse that index back to look up the entry and set the dots. Shown and clicked
 * banners are reported through tracking senders: one per screen and one static for the whole run.
 * The refresh button fades out and asks the server again before loading the title scene, and the
 * inquiry button opens a prefilled mail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Maintenance : MonoBehaviour
{
    [SerializeField, Header("--バージョン表示")]
    private UILabel version;

    
    [SerializeField]
    private UILabel userID;

    [SerializeField, Header("--バナー関連")]
    private Transform bannerParent;

    [SerializeField]
    private GameObject bannerPrefab;

    [SerializeField]
    private UIGrid grid;
    
    [SerializeField]
    private UIScrollPage m_ScroolPage;

    [SerializeField, Header("--メンテ文言")]
    private UILabel label;

    [SerializeField, Header("--アイコン系")]
    private UIScrollView scrollView;

    [SerializeField]
    private UISprite pageIcon;

    [SerializeField]
    private UIGrid iconGrid;

    [SerializeField, Header("外部をテキスト参照するオブジェクト")]
    private UILabel nowMenteLabel;

    [SerializeField]
    private UILabel helpLabel;

    [SerializeField]
    private UILabel updataLabel;

    private List<Data_banner> m_BannerList;

    // マスク用のバナーページアイコンリスト
    private List<UISprite> mPageIconList;

	/// <summary>
	/// Per-screen sender, made anew in Start, so a banner counts as shown once for each visit to
	/// this screen.
	/// </summary>
	private TapjoyManager.BannerSender m_BannerSender;
	/// <summary>
	/// Static, so its record survives when this screen is loaded again. TrackShowBanner reports
	/// through it only while it says the name hasn't been shown.
	/// </summary>
	private static TapjoyManager.BannerSender s_BannerSenderOnFirst = new TapjoyManager.BannerSender ();


    /// <summary>
    /// -1 matches no banner, so the first OnCenter call always refreshes the dots and reports a
    /// show.
    /// </summary>
    private int mIdx = -1;
	void Awake()
    {
		// Labels keep their prefab text unless localized text is enabled.
		if (Global.isText()) {
			nowMenteLabel.text = Global.GetText("Maintenance_Now");//"現在メンテナンス中です。";
			helpLabel.text = Global.GetText("Title_Help_Inquiry");//"お問い合わせ";
			updataLabel.text = Global.GetText("Quest_Multi_Reload");//"更新する";
		}
	}

    IEnumerator Start()
    {
        Texture bannerTex = new Texture();
        mPageIconList = new List<UISprite>();
        m_BannerList = new List<Data_banner>();
		m_BannerSender = new TapjoyManager.BannerSender ();

        var json = Global.maintenance_data as Dictionary<string, object>;
        if (json != null)
        {
            label.text = DataGetter.GetDictData<string>(json, "text");
        }
        var data = new DataBase(Global.maintenance_data);
        this.m_BannerList = data.CreateList<Data_banner>("maintenance_banner_list", null);

        // All requests are created first so the images download together; the loop below then
        // waits for them in list order.
        List<WWW> wwwList = new List<WWW>();
        foreach (var banner in this.m_BannerList)
        {
            WWW www = new WWW(banner.image_url);
            wwwList.Add(www);
        }

        Fade.In(0.5f, Color.black);

        // バージョンを表示します。
        version.text = Global.GetText("Title_Version") + Configuration.appVersion;

        // ユーザIDを表示します。
        Global.user.Load();
        userID.gameObject.SetActive(false);
        if (Global.user.isExists)
        {
            userID.text = Global.GetText("Title_User_Id") + Global.user.invitation_code.ToString();
        }
        else
        {
            userID.gameObject.SetActive(false);
        }

        for (int i = 0; i < wwwList.Count; i++)
        {
            var www = wwwList[i];
            yield return www;

            // A failed image gets no banner and no dot, but later banners keep their list index in
            // their names.
            if (www.error != null)
            {
                www.Dispose();
                www = null;
                continue;
            }
            else
            {
                // 取ってきたテクスチャをセット
                bannerTex = www.texture;

                var bar = Instantiate(this.bannerPrefab) as GameObject;
                bar.name = "banner_" + i;
                Util.Attach(this.bannerParent, bar.transform);
                var listener = bar.GetComponent<UIEventListener>();
                if(listener != null)
                {
                    listener.onClick = OnClickedBanner;
                }
                bar.SetActive(true);

                var texture = bar.GetComponentInChildren<UITexture>();
                texture.mainTexture = bannerTex;

                // The first banner reuses the dot already in the scene; each later one adds a
                // clone to iconGrid.
                var icon = this.pageIcon;
                if(i != 0)
                {
                    icon = Instantiate(this.pageIcon) as UISprite;
                    Util.Attach(this.iconGrid.transform, icon.transform);
                }

                this.mPageIconList.Add(icon);
            }
        }

        this.grid.Reposition();
        this.iconGrid.Reposition();
        
		// The first list entry is reported as shown whenever the list is not empty.
		if (0 < wwwList.Count) {
			TrackShowBanner (m_BannerList [0].tapjoy_name);
		}
		
        // スクロールビューに中心にバナーがきたらイベント発火
        if (null != this.scrollView.centerOnChild)
        {
            this.scrollView.centerOnChild.onCenter += OnCenter;
        }
        // Sets the dots for the first banner in the grid before any swipe.
        OnCenter(grid.GetChild(0).gameObject);
    }

    public void OnCenter(GameObject gobj)
    {
        // For example, a banner named "banner_2" gives idx 2, lighting the third dot and dimming
        // the rest.
        var idx = int.Parse(gobj.name.Split('_')[1]);
        
        // 現在のインデックスと中心に来たバナーのインデックスが違ったら
        if (this.mIdx != idx)
        {
            for(int i = 0; i < this.mPageIconList.Count; ++i)
            {
                if(i == idx)
                {
                    this.mPageIconList[i].spriteName = "btn_radio_active01";
                }
                else
                {
                    this.mPageIconList[i].spriteName = "btn_radio_inactive01";
                }
            }

            this.mIdx = idx;
			TrackShowBanner (m_BannerList[mIdx].tapjoy_name);
        }
    }
    /// <summary>
    /// 更新するボタンをクリック
    /// </summary>
    public void OnClickedUpdata()
    {
        SoundManager.PlaySE(6);
        StartCoroutine(this.Startup());
    }

    private IEnumerator Startup()
    {
        Fade.Out(0.5f, Color.black);

        // Waits for the fade to finish before requesting, so the scene change happens behind
        // black.
        while (Fade.isFade)
        {
            yield return null;
        }

        System.Collections.Hashtable hash = new System.Collections.Hashtable();
        hash["a"] = 1;

        // The title scene loads only from the success callback.
        Api.Request("mypage/check", hash
            , (obj) => App.LoadLevel("Title")
            );

    }

    /// <summary>
    /// TwitterのURLを開く
    /// </summary>
    public void OnClickedTwitter()
    {
        SoundManager.PlaySE(6);
        Application.OpenURL(UtilText.GetText("Twitter_URL", "https://twitter.com/ExampleGameAccount"));
    }

    /// <summary>
    /// バナークリック時
    /// </summary>
    /// <param name="_obj">クリックされたバナー</param>
    public void OnClickedBanner(GameObject _obj)
    {

        SoundManager.PlaySE(6);
        // Same name parse as OnCenter; the number indexes m_BannerList for the tracking name and
        // the link to open.
        var no = int.Parse(_obj.name.Split('_')[1]);

		TrackClickBanner (m_BannerList [no].tapjoy_name);
        Application.OpenURL(this.m_BannerList[no].link_url);
    }

    /// <summary>
    /// お問い合わせクリック時
    /// </summary>
    public void OnClickedInquiry()
    {
        SoundManager.PlaySE(6);
        // Subject and body are built from localized text plus the time, user name, user id,
        // device, OS, language and app version.
        string mail_address = Global.GetText("Title_Help_Inquiry_Adress");
        //メール内容
        string changeLine = "\n";
        string insertText = Global.GetText("Title_Help_Inquiry_Caution") + changeLine;
        string inquiryTitle = Global.GetText("Title_Help_Inquiry_Title") + "  "+ System.DateTime.Now.ToString("yyyy/M/d HH:mm:ss");
        string deviceModel = UnityEngine.SystemInfo.deviceModel; // 端末機種
        string mail_body = Global.GetText("Title_Help_Inquiry_Message") + changeLine + changeLine// メッセージ
                        + Global.GetText("Title_Help_Inquiry_Time") + changeLine + changeLine + changeLine // 発生日時
                        + Global.GetText("Title_Help_Inquiry_Status") + changeLine + changeLine + changeLine // 発生状況
                        + Global.GetText("Title_Help_Inquiry_Error") + changeLine + changeLine + changeLine  // エラー    
                        + insertText + changeLine
                        + "Day      : " + System.DateTime.Now.ToString("yyyy/M/d HH:mm:ss") + changeLine
                        + "UserName : " + Global.user.name + changeLine
                        + "UserID   : " + Global.user.invitation_code + changeLine
                        + "Device   : " + deviceModel + changeLine
                        + "OS       : " + UnityEngine.SystemInfo.operatingSystem + changeLine
                        + "Language : " + Application.systemLanguage.ToString() + changeLine
                        + "AppVersion : " + Configuration.appVersion + changeLine
                        ;
        // Escaped so line breaks, spaces and ampersands survive inside the mailto query.
        mail_body = System.Uri.EscapeDataString(mail_body);
        inquiryTitle = System.Uri.EscapeDataString(inquiryTitle);
        Application.OpenURL("mailto:" + mail_address + "?subject=" + inquiryTitle + "&body=" + mail_body);
    }

	private void TrackShowBanner(string bnnerName ){
		// Each sender reports a name only while IsShowed is false for it, so moving back to a
		// banner doesn't repeat the per-screen report.
		if( !m_BannerSender.IsShowed(bnnerName) ){
			m_BannerSender.Track ("Show Banner", bnnerName);
		}
		if (!s_BannerSenderOnFirst.IsShowed (bnnerName)) {
			s_BannerSenderOnFirst.Track ("Show Banner On First", bnnerName);
		}
	}

	private void TrackClickBanner( string bnnerName ){
		TapjoyManager.TrackCustomEvent ("Banner", "Click Banner", bnnerName);
	}

}
