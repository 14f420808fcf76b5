/*
 * Shows a continue prompt over a battle. Create builds a shared popup UI root once, keeps it
 * across scene loads and puts the popup prefab under it. Initialize pauses battle time in single
 * mode and stores a resume action in mCallBack. Set redraws the gauge and reward labels every
 * frame until openEnd sets mPopend. A button click reads an id from the button's name, resumes the
 * battle only for id 1, and hands the id and a close action to the caller's callback.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;

public class PopupContinue : Popup
{
	public enum eQuestType{
        single=0,
        Multi,
    }
    [SerializeField][Header("---バックの黒背景")]
    UISprite mBackSingle;
    [SerializeField]
    UISprite mBackMulti;
    //-------------------------------------------
    [SerializeField][Header("---ジルマナトレジャー")]
    UILabel mZillLabel;
    [SerializeField]
    UILabel mManaLabel;
    [SerializeField]
    UILabel mTreasureLabel;


    [SerializeField][Header("---ゲージ")]
    UtilGauge mGauge;

    [SerializeField][Header("---ライン鉱石のラベル")]
    UILabel oreLabel;

    [Header("---決定ボタン")]
    [SerializeField]
    UIButton rightButton;

	/// <summary>
	/// Holds the live popup. While it is non-null, Create returns null and the static Close can
	/// reach it; closeEnd clears it.
	/// </summary>
	static GameObject gobj = null;

    Action mCallBack;
    Action<int,System.Action> mButtonCallBack;

    bool mPopend = false;

    /// <summary>
    /// One UI root shared by every popup created here; it is created on first use and removed only
    /// by Delete.
    /// </summary>
    static GameObject sRoot = null;
    public static void Delete(){
        if(null != sRoot){
            GameObject.Destroy(sRoot);
        }
    }

    /// <summary>
    /// A popup destroyed without a click still runs any resume action that is left, so single-mode
    /// battle time returns to 1.
    /// </summary>
    void OnDestroy(){
        CallBack(1);
    }

	//Popup作成
	public static PopupContinue Create(eQuestType _type, Action<int, Action> callback)
	{
		// Only one continue popup may exist at a time, so callers must handle a null result.
		if (gobj != null) {
			return null;
		}

        if(null == sRoot){
	        UnityEngine.Object res = Resources.Load("UI/UI Root", typeof(GameObject));
			sRoot = Instantiate(res) as GameObject;
			sRoot.name = "UI Root(Popup)";
	        GameObject.DontDestroyOnLoad(sRoot);
	    }
        UnityEngine.Object goCR = Resources.Load("Popup/PopupContinue", typeof(GameObject));
        gobj = Instantiate(goCR) as GameObject;
        Util.Attach(sRoot, gobj);

        PopupContinue csPop = gobj.GetComponent<PopupContinue>();
        csPop.Initialize(_type, callback);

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

        mPopend = true;
	}

    /// <summary>
    /// 初期化
    /// </summary>
    void Initialize(eQuestType _type, Action<int, Action> callback)
	{
		mButtonCallBack = callback;

        bool single = (_type == eQuestType.single);

        //----------------------------------------
        //片方のみ表示
        mBackSingle.color = new Color(0f, 0f, 0f, single ? mBackSingle.color.a : 0.01f);
        mBackMulti.enabled = !single;


        //----------------------------------------
        //Battle処理停止

        if(   single   ){
            BattleTimeManager btime = BattleTimeManager.Instance;
            btime.SetMasterTimeRate(0f);
            btime.SetTimeScale(0f);

            mCallBack = () => {
                //Battle処理再開
                btime.SetMasterTimeRate(1f);
                btime.SetTimeScale(1f);
            };
        }
        //ラインの持ち数を取得
        if (Global.user.ore <= 0)
        {
            rightButton.isEnabled = false;
        }

        Open();
        // The labels are filled once now, then again each frame by Set until the open animation
        // ends.
        InitMenu();

        StartCoroutine(Set());
    }

	protected override void closeEnd ()
	{
        base.closeEnd();

		// Clearing the static reference after the close animation lets the next Create succeed.
		gobj = null;
	}



    /// <summary>
    /// Id 1 runs the resume action; any other id drops it, so the battle stays paused. Either way
    /// it is cleared, so it runs at most once.
    /// </summary>
    void CallBack(byte id=1)
    {
        if (null != mCallBack) {
            if(id==1){
                mCallBack();
            }
            mCallBack = null;
        }
    }

    IEnumerator Set(){
        while(mPopend==false){
            yield return null;

            InitMenu();
        }
    }

    void InitMenu()
    {
        //floatへ
        float gval = 0f;

        //現在ステージ取得
        if (BattleManager.Instance.questData.enemy_team.Count == 1)
        {
            //ゲージの最大/最小/現在値を設定
            mGauge.Initialize(BattleManager.Instance.questData.enemy_team.Count, 0);
            gval = 1;
        }
        else
        {
            //ゲージの最大/最小/現在値を設定
            mGauge.Initialize(BattleManager.Instance.questData.enemy_team.Count - 1, 0);
            gval = BattleManager.Instance.stageNum;
        }
        mGauge.SetValue(gval + (0.0001f));




        //ジル取得
        mZillLabel.text = BattleManager.Instance.quest_result.get_zill.ToString();
        //マナ取得
        mManaLabel.text = BattleManager.Instance.quest_result.get_mana.ToString();
        //トレジャー数取得
        mTreasureLabel.text = BattleManager.Instance.quest_result.get_treasure_data.Count.ToString();


        // ラインの数
        uint next_ore = Global.user.ore == 0 ? 0 : Global.user.ore - 1;
        // {0} gets the current ore and {1} the count after spending; the built-in string is the
        // fallback text.
        oreLabel.text = string.Format(UtilText.GetText("Popup_Battle_Continue_Ore", "(ライン鉱石\u3000{0}個\u3000→\u3000[FF0000]{1}[-]個)"), Global.user.ore, next_ore);
    }
    
    //-----------------------------------------
    //ボタンタップ
	public void OnClicked()
	{
		SoundManager.PlaySE(6);

		// The id is the text after the first underscore in the button's name, so "Button_1" gives
		// 1. A name with no underscore or a non-numeric part throws here.
		byte uid = Byte.Parse(UIButton.current.name.Split('_')[1]);
        CallBack(uid);

        // The caller decides when the popup closes by calling the action it is given.
        mButtonCallBack(uid, () => {
            OnClose();
        });
	}


	//-----------------------------------------
	//PlayEffect上から削除時
    public static void Close()
    {
		// Does nothing when no continue popup is open.
		if (gobj != null) {
			gobj.GetComponent<PopupContinue>().OnClose();
		}
    }
}
