/*
 * Builds a swipeable banner carousel: each my-page banner whose start and end dates include the
 * current time gets a page, with its texture taken from the caller's cache or downloaded and then
 * cached. Pages are stored by the banner's position in the filtered list, and because a failed
 * download makes no page, page numbers map to those positions through the sorted keys. A press
 * released without a 15-pixel horizontal drag opens the centered banner's link, while a longer
 * drag turns the page. Page changes relight the badges and send Tapjoy show events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// バナーリスト.
/// </summary>
public class MenuBannerList : MonoBehaviour
{
	/// <summary>
	/// Static, so it is shared by every instance; TrackShowBanner checks it alongside
	/// m_BannerSender, which each SetupBanner call replaces.
	/// </summary>
	private static TapjoyManager.BannerSender s_BannerSenderOnFirst = new TapjoyManager.BannerSender();
	
	[SerializeField,Header("---バナー")]private GameObject bannerPrefab;
    [SerializeField,Header("---ナビゲーションアイコンプレハブ")]private UISprite navigationPrefab;
	[SerializeField]private UIEventTrigger eventTrigger;
	[SerializeField]private UIScrollPage m_ScrollPage;
    private UIGrid grid;
    private List<Data_banner> drawingBannerList;
    private List<UISprite> navigationIconList;

    private Action callback;
    private UICenterOnChild center;
    private int bannerIndex;
    private Api_mypage mypage;

	private TapjoyManager.BannerSender m_BannerSender;

    void Start()
    {
        grid = m_ScrollPage.grid;
        m_ScrollPage.onUpdatePage.AddListener(OnUpdatePage);
		
		EventDelegate.Add (eventTrigger.onPress, OnPress);
		EventDelegate.Add (eventTrigger.onRelease, OnRelease);
		EventDelegate.Add (eventTrigger.onDrag, OnDrag);
    }

	private void OnDestroy()
	{
		Kill();

		EventDelegate.Remove (eventTrigger.onPress, OnPress);
		EventDelegate.Remove (eventTrigger.onRelease, OnRelease);
		EventDelegate.Remove (eventTrigger.onDrag, OnDrag);

		swaipObjDic.Clear();
	}

	/// <summary>
	/// Destroys every navigation icon at once, and does nothing when no icons exist.
	/// </summary>
	private void Kill()
    {
        if (navigationIconList != null)
        {
            foreach (UISprite s in navigationIconList)
            {
                DestroyImmediate(s.gameObject);
            }
            navigationIconList.Clear();
            navigationIconList.TrimExcess();
            navigationIconList = null;
        }
    }

    /// <summary>
    /// Lays out one badge per banner, 25 units apart at y -60, with the first one active. Traced: 3
    /// banners give x -25, 0, 25, and 4 banners (even, so -20 and calcCount 1 apply) give -45, -20,
    /// 5, 30. A count of zero returns before Kill, so the old icons stay.
    /// </summary>
    private void CreateNavigationIcon(int _count)
    {
		if( _count == 0 ) return;

        Kill();
        navigationIconList = new List<UISprite>();
        const int maxPring = 25;
        float jutge = 0.0f;
        if(_count%2 == 0)jutge = -20;

        GameObject obj = null;
        UISprite item = null;
        float posX = 0.0f;
        
        int idxCheck = _count % 2;
        int calcCount = _count / 2 - 1; //ここの段階で-1する
        calcCount = calcCount < 0 ? 0 : calcCount; //ここの段階で0にする
        
        for (int i = 0; i < _count; i++ )
        {
            obj = Instantiate(navigationPrefab.gameObject) as GameObject;
            Util.Attach(transform, obj.transform);
            obj.SetActive(true);
            
            posX = i * maxPring + jutge;
            posX -= maxPring * ( idxCheck == 0 ? calcCount : _count / 2 );
            
            obj.transform.localPosition = new Vector3(posX,-60.0f,0.0f);
            item = obj.GetComponent<UISprite>();
            item.spriteName = i==0 ? "control_badge_active01" : "control_badge_inactive01";
            
            navigationIconList.Add(item);
            obj = null;
            item = null;
        }
    }

    /// <summary>
    /// Rebuilds the shown list and creates a page per banner, fetching missing images one at a
    /// time. The cache is keyed by index in mypage.banner_list and updated in place, so the caller
    /// keeps the downloads for later calls.
    /// </summary>
    public IEnumerator SetupBanner(Api_mypage _mypage, Dictionary<int, Texture2D> _bannerTexDictionary, Action _action = null)
    {
        yield return null;
        mypage = _mypage;

        callback = _action;

		//ラベルの初期化や、スクロールに必要な情報などの初期化を行う
		m_BannerSender = new TapjoyManager.BannerSender();

		if (drawingBannerList != null )
		{
			drawingBannerList.Clear();
			drawingBannerList.TrimExcess();
			drawingBannerList = null;
		}

		if (drawingBannerList == null) {
			drawingBannerList = new List<Data_banner>();
		}

        List<int> idList = new List<int>();
        // Uses local time, and both ends are inclusive: a banner is shown when start_date <= now
        // <= end_date.
        DateTime date = DateTime.Now;

        for (int i = 0; i < mypage.banner_list.Count; i++)
        {
            Data_banner item = mypage.banner_list[i];

            if (date >= item.start_date && date <= item.end_date)
            {
                drawingBannerList.Add(item);
                // idList[i] holds the banner's index in mypage.banner_list, which is the cache
                // key, for page position i.
                idList.Add(i);
            }
        }

        if (drawingBannerList.Count != 0)
        {
            CreateNavigationIcon(drawingBannerList.Count);

            WWW www = null;
            for (int i = 0; i < drawingBannerList.Count; i++)
            {
                //バナー画像を取得する
				if(_bannerTexDictionary.ContainsKey( idList[i] ) )
                {
                    Texture2D tex2d = _bannerTexDictionary[idList[i]];
                    CreateBannerItem(tex2d, i);
                }
                else
                {
                    www = new WWW(drawingBannerList[i].image_url);

                    while (!www.isDone)
                    {
                        yield return 0;
                    }

                    // On error this index gets no page and the cache is left unchanged.
                    if (www.error != null)
                    {
                        //エラーだったら、何にもしない
                        www.Dispose();
                        www = null;
                    }
                    else
                    {
                        Texture2D tex2d = www.texture;
                        CreateBannerItem(tex2d, i);

                        if (_bannerTexDictionary.ContainsKey(idList[i]))
                        {
                            _bannerTexDictionary[idList[i]] = tex2d;
                        }
                        else
                        {
                            _bannerTexDictionary.Add(idList[i], tex2d);
                        }
                        
                        www.Dispose();
                        www = null;
                    }
                }

                grid.Reposition();
            }
            
            //TapjoyトラックでバナーをShowしたことを最初のを設定する
			TrackShowBanner(drawingBannerList[0].tapjoy_name);
        }
        else
        {
            // With no banner in date range, the whole carousel is hidden.
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Creates at most one page per index; an index already in swaipObjDic keeps its object and its
    /// old texture. OnClickBanner parses the index back from the name banner_&lt;index&gt;.
    /// </summary>
    private void CreateBannerItem(Texture2D _tex2D, int _index)
    {
        if (!swaipObjDic.ContainsKey(_index))
        {
            GameObject obj = Instantiate(bannerPrefab) as GameObject;
            if (obj != null)
            {
                obj.name = "banner_" + _index;
                Util.Attach(grid.transform, obj.transform);
                
                UITexture tex = obj.GetComponentInChildren<UITexture>();
                if (tex != null)
                {
                    tex.mainTexture = _tex2D;
                }
				
                if(!swaipObjDic.ContainsKey(_index))swaipObjDic.Add(_index, obj);
            }
        }
    }

    /// <summary>
    /// bannerIndex starts at 0, matching the badge that is made active first, and an update that
    /// stays on the same page does nothing.
    /// </summary>
    private void OnUpdatePage()
    {
        int index = m_ScrollPage.pageIndex;
        if (bannerIndex == index) {
            return;
        }

        bannerIndex = index;

        for (int i = 0; i < drawingBannerList.Count; i++ ) {
            navigationIconList[i].spriteName = bannerIndex == i ? "control_badge_active01" : "control_badge_inactive01";
        }

		//ユーザーの見たバナーを記録する
		TrackShowBanner(drawingBannerList[PageKey(index)].tapjoy_name);
    }

	/// <summary>
	/// A banner whose image failed gets no page, so a page number is looked up among the sorted
	/// banner indexes that have one.
	/// </summary>
	private int PageKey(int page)
	{
		List<int> keys = new List<int>(swaipObjDic.Keys);
		keys.Sort();
		return keys[page];
	}
	
	/// <summary>
	/// Maps a banner's position in drawingBannerList to its page object; the keys have gaps where
	/// downloads failed.
	/// </summary>
	private Dictionary<int,GameObject> swaipObjDic = new Dictionary<int, GameObject>();
	private Vector2 startPos = Vector2.zero;
	private bool isDrag;
	private bool isPress;
	private int pageIndex{get{return m_ScrollPage.pageIndex; }}

	/// <summary>
	/// 押下時イベント
	/// </summary>
	public void OnPress()
	{
		startPos = new Vector2( Input.mousePosition.x, Input.mousePosition.y);
		isDrag = false;
		isPress = true;
	}

	/// <summary>
	/// 押下終了イベント
	/// </summary>
	public void OnRelease()
	{
		isPress = false;
		
		//押下して離したときに、ドラッグしないように
		if( !isDrag )
		{
			// Reached only when no drag passed 15 pixels, so the release counts as a tap on the
			// current page.
			OnClickBanner( swaipObjDic[PageKey(pageIndex)] );
		}
	}

	/// <summary>
	/// ドラッグイベント
	/// </summary>
	public void OnDrag()
	{
		if ( !isPress){
			//押下してないならドラッグしない
			return;
		}

		float delta = Input.mousePosition.x - startPos.x;
		// Past 15 pixels one page turns, opposite to the drag sign: dragging right by 20 calls
		// ScrollPage(-1). Clearing isPress ignores the rest of the drag, and isDrag keeps
		// OnRelease from opening the banner.
		if (Math.Abs(delta) > 15.0f)
		{
			isDrag = true;
			isPress = false; //ドラッグのときは離した際のイベントに流さない
			m_ScrollPage.ScrollPage( -(int)Mathf.Sign(delta) );
		}
		else
		{
			isDrag = false;
		}
	}

    /// <summary>
    /// Tries the link as an event page, then as an in-app gacha route, then as any http or https
    /// URL for the web view, then as the payment menu; any other link only runs the callback.
    /// </summary>
    public void OnClickBanner(GameObject _obj)
    {
        SoundManager.PlaySE(6);

		//バナーのインデックスを取得
        int index = int.Parse(_obj.name.Split('_')[1]); //[0] banner [1] 数値
        // A name such as banner_2 gives 2, which is an index into drawingBannerList, not a page
        // number.
        string url = drawingBannerList[index].link_url;
		
		//ユーザーの見たバナーを記録する
		TrackClickBanner(drawingBannerList[index].tapjoy_name);

		//baseUrl ( url = strJoin( '/', main.baseUrl, 'event', mst_event_data.id, 'home' ) )
		//http://~/event/アンダースコア/home みたいな感じになるらしい
		string[] splitUrl = url.Split('/');
		if (splitUrl != null && splitUrl.Length >= 4 && splitUrl[3] == "event") {
			//ストーリー再生判定
			//すでにストーリーを再生しているかのチェック
			string[] eventUrlParts = splitUrl [4].Split('_');
			Data_event playedCheck = null;
			foreach (Data_event _event in mypage.startedEventList) {
				if (_event.mst_event_id == ulong.Parse (eventUrlParts[0])) {
					playedCheck = _event;
					break;
				}
			}

			// An event that has not been started, or whose story is unread, plays its story first.
			// After the scene transition, event/story returns the start scenario id, this URL is
			// kept in Global.eventUrl, and the story ends by loading MenuMypage. Otherwise the
			// page opens in the web view.
			if (playedCheck == null || !playedCheck.story_read_flag) {
				SingletonMonoBehaviour<MenuUIRoot>.Instance.global.NextScene (() => {
					var parameters = new Hashtable ();
					parameters ["usr_user_id"] = Global.user.id;
					parameters ["mst_event_id"] = eventUrlParts [0];
					Api.Request ("event/story", parameters, (object obj) => {
						var response = new DataBase(obj);
						var eventData = (Dictionary<string, object>)response.getValue<object>("event_data");
						var storyId = (string)eventData["start_scenario_id"];
						Global.storyId = storyId;
						Story.SetCallback(()=>{
							Global.storyId = string.Empty;
							Fade.Out(0f, Color.black);
							App.LoadLevel("MenuMypage");
						});
						Global.eventUrl = url;
						SingletonMonoBehaviour<MenuUIRoot>.Instance.Exit(0f);
						App.LoadLevel("Story");
					});
				});
			} else {
				//ストーリー再生済みならWebViewを表示
				SingletonMonoBehaviour<WebviewManager>.Instance.Create(string.Empty, null, null);
				SingletonMonoBehaviour<WebviewManager>.Instance.DirectLoadUrl(url);
			}
		} else if (splitUrl != null && splitUrl.Length >= 2 && splitUrl [1] == "gacha") {
			//最初のガシャメニューへの画面遷移の記述の場合、ガシャ画面遷移を行う
			if( !SingletonMonoBehaviour<MenuUIRoot>.isInstance ) return;
			// A relative link such as /gacha/7 splits into an empty part, gacha and 7; a non-empty
			// index 2 becomes mst_gacha_id.
			SingletonMonoBehaviour<MenuUIRoot>.Instance.global.NextScene ( ()=>{
				var parames  = new Hashtable ();
				if (splitUrl.Length >= 3 && !string.IsNullOrEmpty (splitUrl [2])) {
					parames ["mst_gacha_id"] = splitUrl [2];
				}
				SingletonMonoBehaviour<MenuUIRoot>.Instance.ChangeMenu ( "gacha", parames );
			});
		} else if (splitUrl != null && splitUrl.Length >= 1 && (splitUrl[0] == "http:" || splitUrl[0] == "https:")) {
			SingletonMonoBehaviour<WebviewManager>.Instance.Create(string.Empty, null, null);
			SingletonMonoBehaviour<WebviewManager>.Instance.DirectLoadUrl(url);
		} else if (splitUrl != null && splitUrl.Length >= 2 && splitUrl [1] == "payment") {
			if( !SingletonMonoBehaviour<MenuUIRoot>.isInstance ) return;
			SingletonMonoBehaviour<MenuUIRoot>.Instance.ChangeMenu ( "payment", null );
		}

		// Runs after each branch except the early returns taken when no MenuUIRoot instance
		// exists.
		if( callback != null ) callback();
    }

	/// <summary>
	/// バナーが表示されたことを送信する
	/// </summary>
	/// <param name="bnnerName">Tapjoyのショーされるトラック名</param>
	private void TrackShowBanner(string bnnerName)
	{
		// Each event is sent only when its sender's IsShowed is false for this name.
		if (!m_BannerSender.IsShowed (bnnerName))
		{
			m_BannerSender.Track ("Show Banner", bnnerName);
		}
		
		if( !s_BannerSenderOnFirst.IsShowed( bnnerName ))
		{
			s_BannerSenderOnFirst.Track("Show Banner On First", bnnerName);
		}
	}

	/// <summary>
	/// バナーをクリックしたことを記録する
	/// </summary>
	/// <param name="bnnerName">Tapjoyのショーされるトラック名</param>
	private void TrackClickBanner(string bnnerName)
	{
		TapjoyManager.TrackCustomEvent ("Banner", "Click Banner", bnnerName);
	}
}
