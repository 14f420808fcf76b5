/*
 * Offers to post the battle's recorded movie to a video service. Create reuses or builds the
 * shared popup root. Initialize resumes battle time in single mode, clears two recording
 * preferences, registers this object's name with the SuccessMoviePost and FailedMoviePost method
 * names for the SDK's notifications, and opens the popup. SetTagData fills meta_json later, from a
 * quest/info response. The right button starts a coroutine that waits for meta_json before showing
 * the post screen, and the left and OK buttons run the caller's _callPost and close.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;



public class PopupMoviePost : Popup
{
    [SerializeField]
    [Header("---バックの黒背景")]
    UISprite mBackSingle;
    [SerializeField]
    UISprite mBackMulti;
    //-------------------------------------------
    [SerializeField]
    // 文言
    [Header("---メッセージ")]
    UILabel message;

    [Header("---ボタン")]
    [SerializeField]
    GameObject selectButton;
    [SerializeField]
    GameObject okButton;

    Action mCallBack;
    Action mCallRight;
    Action<int> mButtonCallBack;
    Action mCallPost;
    /// <summary>
    /// This field is separate from PopupContinue's root, so each class builds its own "UI
    /// Root(Popup)".
    /// </summary>
    static GameObject sRoot = null;

    string meta_json;

    bool isTouch;

    public static void Delete(){
        if(null != sRoot){
            Destroy(sRoot);
        }
    }

    void OnDestroy(){
        CallBack();
    }

	//Popup作成
	public static PopupMoviePost Create(PopupContinue.eQuestType _type, Action _callPost)
	{
		// UI Rootが空だったら作る
        if(null == sRoot){
	        UnityEngine.Object res = Resources.Load("UI/UI Root", typeof(GameObject));
			sRoot = Instantiate(res) as GameObject;
			sRoot.name = "UI Root(Popup)";
	        DontDestroyOnLoad(sRoot);
	    }

		// ポップアップのオブジェクトを作る
        UnityEngine.Object goCR = Resources.Load("Popup/PopupMoviePost", typeof(GameObject));
        // Unlike PopupContinue, nothing stops a second instance; each call creates a new popup.
        GameObject gobj = Instantiate(goCR) as GameObject;

		// UI Rootの子としてアタッチ
        Util.Attach(sRoot, gobj);

		// 作ったポップアップを初期化
        PopupMoviePost csPop = gobj.GetComponent<PopupMoviePost>();
        csPop.Initialize(_type, _callPost);

        // SE
        SoundManager.PlaySE(6);

        return csPop;
    }

	public void Open()
	{
		OnOpen();
	}

	protected override void openEnd()
	{
        base.openEnd();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Initialize(PopupContinue.eQuestType _type, Action _callPost)
	{
        // The right button goes through mCallRight, which Initialize sets to MoviePost.
        mCallRight = MoviePost;

        mCallPost = _callPost;

        bool single = (_type == PopupContinue.eQuestType.single);

        //----------------------------------------
        //片方のみ表示
        mBackSingle.color = new Color(0f, 0f, 0f, single ? mBackSingle.color.a : 0.01f);
        mBackMulti.enabled = !single;


        //----------------------------------------
        //Battle処理再開
        if (single)
        {
            BattleTimeManager btime = BattleTimeManager.Instance;
            btime.SetMasterTimeRate(1f);
            btime.SetTimeScale(1f);
        }

        // レックスの飾り要素の削除
        PlayerPrefs.SetInt("RecConfig_isRec", 0);
        PlayerPrefs.SetInt("RecConfig_isVoice", 0);

        // 投稿完了
        Beltelio.Lobi.SDK.LobiRecBridge.RegisterMovieCreatedNotification(name, "SuccessMoviePost");

        Beltelio.Lobi.SDK.LobiRecBridge.RegisterMovieCreatedErrorNotification(name, "FailedMoviePost");

        Open();
    }


    public void OnClickRightButton()
    {
        // Once OK has been tapped, every button handler returns at once.
        if (isTouch)
        {
            return;
        }

        mCallRight();
    }

    public void OnClickLeftButton()
    {
        if (isTouch)
        {
            return;
        }

        mCallPost();

        OnClose();
    }

    public void OnClickOk()
    {
        if (isTouch)
        {
            return;
        }

        // Only the OK path sets this flag; the left button closes without setting it.
        isTouch = true;

        SoundManager.PlaySE(7);

        mCallPost();

        OnClose();
    }


    /// <summary>
    /// 動画投稿
    /// </summary>
    void MoviePost()
    {
        PresentLobiPost();
    }

    // 投稿の成功が返ってきた
    public void SuccessMoviePost(string _message)
    {
        // On success the choice buttons are hidden and only the OK button stays.
        selectButton.SetActive(false);
        message.text = UtilText.GetText("Popup_Battle_MoviePost_CompText", "動画を投稿しました。");
        okButton.SetActive(true);
    }

    // 投稿の失敗が返ってきた
    public void FailedMoviePost(string _message)
    {
        message.text = "Movie Post Failed : " + _message;
    }



	void CallBack()
    {
        if (null != mCallBack) {
            mCallBack();
            mCallBack = null;
        }
    }

    /// <summary>
    /// 最後にクリアしたクエスト情報を記録
    /// </summary>
    public void SetTagData(uint continue_count, bool single, ulong mst_quest_step_id)
    {
        // Emptied first so that _PresentLobiPost waits for this request's result, not an older
        // one.
        meta_json = string.Empty;
        // ノーコン記録
        Dictionary<string, object> dict = new Dictionary<string, object>();

        // A continue count of 0 gets one label and any other count gets the other.
        if (0 == continue_count)
        {
            dict.Add("continue", "ノーコン");
        }
        else
        {
            dict.Add("continue", "クリア");
        }
        // シングルマルチ
        if (single)
        {
            dict.Add("quest_style", "シングル");
        }
        else
        {
            dict.Add("quest_style", "マルチ");
        }

        // クエスト名
        dict.Add("quest_name", Global.quest_name);



        // ボス名
        List<mst_enemy> mstEnemy = Global.master<mst_enemy>().list;

        Hashtable prms = new Hashtable();
        prms["mst_quest_step_id"] = mst_quest_step_id;
        // ボスのIDを経由して名前を入れるためにクエスト情報を取得する
        Api.Request("quest/info", prms, (res) =>
            {
                DataBase b = new DataBase(res);

                // ボスの情報
                if (b != null)
                {
                    // boss_name is added only when the id is non-zero and matches an enemy in the
                    // master list; otherwise the metadata has no boss entry.
                    var boss_id = b.getValue<ulong>("boss_mst_enemy_id");
                    if (boss_id != 0)
                    {
                        var boss_name = mstEnemy.FirstOrDefault(e => e.mst_enemy_id == boss_id);
                        if (boss_name != null)
                        {
                            dict.Add("boss_name", boss_name.enemy_name);
                        }
                    }
                }

                // meta_json is set only inside this callback, so it stays empty until the response
                // arrives; until then _PresentLobiPost keeps waiting.
                meta_json = Json.Serialize(dict);
            },
            null
        );
    }


    /// <summary>
    /// Lobiに投稿
    /// </summary>
    void PresentLobiPost()
    {

        // リクエストが返ってくるまで待つ
        StartCoroutine(_PresentLobiPost());


    }

    IEnumerator _PresentLobiPost()
    {
        // 取得したデータが入るまで待つ

        while (string.IsNullOrEmpty(meta_json))
        {
            yield return null;
        }

        // テキスト名
        System.DateTime dt = DateTime.Now;
        // The title is the quest name followed by the current local date and time, and meta_json
        // is attached as metadata.
        Beltelio.Lobi.SDK.LobiRecBridge.PresentLobiPost(Global.quest_name + dt.ToString(), "", 0, "gplay_movie", meta_json);

    }
}
