/*
 * Keeps the player's tutorial position for the session and drives what the tutorial shows. One
 * persistent instance, built by Init with a MenuTutorial beside it, holds the main step as an
 * eDegreeOfProgress and the second-stage tutorials as one flag per eDegreeOfProgressSecond index.
 * Every step change goes through the TutorialProgress setter, which ignores changes once End is
 * reached and sends key steps to the server through SaveProgress and Save. Message windows are
 * created through the manager, so taps come back to OnTouchMessageWindow, which forwards them to
 * the caller's callback or closes the window. ReturnTutorial resumes play by loading the scene or
 * requesting the quest data that matches the saved step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// チュートリアル管理クラス
/// </summary>
public class TutorialManager : SingletonMonoBehaviour<TutorialManager>
{
    /// <summary>
    /// 現在チュートリアルがどこまで進んでいるのかの進行度を管理.
    /// </summary>
    private eDegreeOfProgress tutorialProgress;

    /// <summary>
    /// 二段目のチュートリアル。ガーディアン編成、ガーディアン進化/合成、ストーリー前半のチュートリアルが見終わったか。
    /// フラグが上がっていない場合に表示してフラグを上げてセーブする。
    /// </summary>
    private List<bool> secondTutorialProgress;

    /// <summary>
    /// チュートリアルで表示するポップアップウィンドウを格納.
    /// </summary>
    private Tuto_PopupMassage messagePopupObj;

    /// <summary>
    /// メッセージウィンドウが押された時の処理を保存.
    /// </summary>
    private Action mTouchCallback;

    /// <summary>
    /// 現在チュートリアルがどこまで進んでいるのか取得.
    /// </summary>
    /// <returns>現在の進行度</returns>
    public eDegreeOfProgress TutorialProgress
    {
        get { return tutorialProgress; }
        private set
        {
            // The check reads the registered instance through NowProgress, not this object's
            // field. Once that instance is at End, later assignments, even None, are dropped.
            if (isNowProgress(eDegreeOfProgress.End)) { return; }  //チュートリアル終了時は進行度を変更できない

            // After the value is stored, SaveProgress decides whether the server hears about it.
            // Only the steps listed there are sent.
            tutorialProgress = value;
            //チュートリアルの進行に大きくかかわる部分の進行であった場合
            SaveProgress(value);
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
        // Records whether a singleton existed before base.Awake, so the setup below runs only for
        // the object whose Awake turned isInstance true. A later duplicate skips it.
        bool isBefore = SingletonMonoBehaviour<TutorialManager>.isInstance;
        base.Awake();
        if (isBefore != true && SingletonMonoBehaviour<TutorialManager>.isInstance == true)
        {
            DontDestroyOnLoad(this.gameObject);
            // Starting at None sends nothing to the server, because SaveProgress has no case for
            // None.
            TutorialProgress = eDegreeOfProgress.None;
        }
    }

    private void Start()
    {
    }


    /// <summary>
    /// 読み込み時につけて回る
    /// </summary>
    public static void Init()
    {
        // Default start is step Regist (1) with eleven '0' flags, one per eDegreeOfProgressSecond
        // value before None, so every second-stage tutorial counts as not yet shown.
        Init(((int) eDegreeOfProgress.Regist).ToString(),"00000000000", false);
    }
    
    public static void Init(string prog, string prog2, bool isHalfwayStart=false)
    {
        if (SingletonMonoBehaviour<TutorialManager>.isInstance == false)
        {
            // AddComponent runs Awake on the new manager, so progress is already None when Create
            // applies the given step.
            var gob = new GameObject("TutorialManager");

            TutorialManager tutorialManager = gob.AddComponent<TutorialManager>();
            MenuTutorial menuTutorial = gob.AddComponent<MenuTutorial>();
            tutorialManager.Create(prog, prog2, isHalfwayStart);
        }
    }

    /// <summary>
    /// 中でコールしている
    /// </summary>
    /// <param name="prog"></param>
    /// <param name="prog2"></param>
    /// <param name="isHalfwayStart"></param>
    public void Create(string prog, string prog2, bool isHalfwayStart)
    {
        // The flag list is filled before the step is set, because SetTutorialProgress can reach
        // Save, which walks this list.
        this.secondTutorialProgress = new List<bool>();
        if (prog2 != string.Empty && prog2 != null)
        {
            for (int i = 0; i < prog2.Length; i++)
            {
                // Only the character '1' counts as shown, and any other character gives false. For
                // example, "0101" yields false, true, false, true.
                bool flag = prog2[i].ToString() == "1" ? true : false;
                this.secondTutorialProgress.Add(flag);
            }
        }

        if (prog != string.Empty && prog != null)
        {
            // int.Parse throws on a non-numeric string. A number with no enum member is cast
            // through unchanged.
            int number = int.Parse(prog);
            SetTutorialProgress((eDegreeOfProgress)number, isHalfwayStart);
        }
    }

    /// <summary>
    /// チュートリアルで使う吹き出しウィンドウを作成します.
    /// </summary>
    /// <param name="title">ウィンドウの名前</param>
    /// <param name="message">メッセージ</param>
    /// <param name="touchCallback">タッチ時処理(デフォルトはnull)</param>
    public void CreatePopUpMessageWindow(string title, string message, Action touchCallback, bool isBack = false)
    {
        // The caller's callback is kept here and the popup gets OnTouchMessageWindow instead, so
        // every tap comes back through the manager.
        mTouchCallback = touchCallback;
        messagePopupObj = Tuto_PopupMassage.Create(title, message, OnTouchMessageWindow, isBack, eWindowCharaType.Muyoku);
    }


    /// <summary>
    /// チュートリアルで使う吹き出しウィンドウを作成
    /// </summary>
    /// <param name="title">ウィンドウ表題</param>
    /// <param name="message">メッセージ</param>
    /// <param name="windowPos">ウィンドウ位置</param>
    /// <param name="touchCallback">タッチ時処理</param>
    /// <param name="isback">背景あり</param>
    public Tuto_PopupMassage CreatePopUpMessageWindow(string title, string message, eWindowPosType windowPos, Action touchCallback, bool isback = false, eWindowCharaType chara = eWindowCharaType.Muyoku)
    {
        mTouchCallback = touchCallback;
        messagePopupObj = Tuto_PopupMassage.Create(title, message, windowPos, OnTouchMessageWindow, isback, chara);
        return messagePopupObj;
    }

    public Tuto_PopupMassage CreatePopUpMessageWindow(string title, string message, eWindowPosType windowPos, Action touchCallback, bool isback, Action closeEndCallBack)
    {
        mTouchCallback = touchCallback;
        messagePopupObj = Tuto_PopupMassage.Create(title, message, windowPos, OnTouchMessageWindow, isback, closeEndCallBack);
        return messagePopupObj;
    }

    /// <summary>
    /// チュートリアルで使う吹き出しウィンドウを作成
    /// </summary>
    /// <param name="title">ウィンドウ表題</param>
    /// <param name="message">メッセージ</param>
    /// <param name="windowPos">ウィンドウ位置</param>
    /// <param name="touchCallback">タッチ時処理</param>
    /// <param name="isback">背景あり</param>
    public Tuto_PopupMassage CreatePopUpMessageWindow(string title, List<string> message, eWindowPosType windowPos,  Action touchCallback, bool isBack = false, eWindowCharaType chara = eWindowCharaType.Muyoku)
    {
        // Uses the same wrapping as the other overloads. With a list, the popup pages through the
        // entries before OnTouchMessageWindow runs.
        mTouchCallback = touchCallback;
        messagePopupObj = Tuto_PopupMassage.Create(title, message, windowPos, OnTouchMessageWindow, isBack, chara);
        return messagePopupObj;
    }
    /// <summary>
    /// ウィンドウ表示を消す
    /// </summary>
    public void ClosePopUpMessageWindow()
    {
        // Assumes a window exists, since a null messagePopupObj throws here.
        messagePopupObj.OnClose();
        messagePopupObj = null;
        mTouchCallback = null;
    }

    /// <summary>
    /// ポップアップウィンドウのタイトルやメッセージを更新
    /// </summary>
    /// <param name="title"></param>
    /// <param name="message"></param>
    public void UpdatePopUpMessage(string title, string message)
    {
        if (messagePopupObj == null)
        {
            // With no window open, this makes a centered Muyoku window with no callback, so a tap
            // on it closes it through OnTouchMessageWindow.
            CreatePopUpMessageWindow(title, message, null);
            return;
        }

        messagePopupObj.SetTitle(title);
        messagePopupObj.SetMessage(message);
    }

    /// <summary>
    /// メッセージウインドウが押されたら動く
    /// </summary>
    private void OnTouchMessageWindow()
    {
        // A caller callback takes over completely, including closing the window. Only without one
        // does a tap close the window and clear the stored state.
        if (mTouchCallback != null)
        {
            mTouchCallback.Invoke();
            return;
        }
        ClosePopUpMessageWindow();
    }


    public static bool isPopupOpen()
    {
        if (SingletonMonoBehaviour<TutorialManager>.isInstance == false)
        {
            return false;
        }
        // True while the manager still holds a window reference, which ClosePopUpMessageWindow
        // clears.
        return SingletonMonoBehaviour<TutorialManager>.Instance.messagePopupObj != null;            
    }

    #region インダクション生成管理

    /// <summary>
    /// インダクション描画マーカー
    /// </summary>
    /// <returns></returns>
    public TutorialMarker CreateInductionMarker()
    {
        TutorialMarker marker = TutorialMarker.Create();
        return marker;
    }

    public TutorialMarker CreateInductionMarker(Vector3 position)
    {
        TutorialMarker marker = TutorialMarker.Create(position);
        return marker;
    }

    /// <summary>
    /// インダクション描画フレーム作成
    /// </summary>
    /// <returns></returns>
    public TutorialFrame CreateInductionFrame()
    {
        TutorialFrame frame = TutorialFrame.Create();
        return frame;
    }

    public TutorialFrame CreateInductionFrame(Vector3 position, Vector2 size)
    {
        // Unlike the parameterless overload, this one attaches the frame to the frame root and
        // sets its position and size.
        TutorialFrame frame = TutorialFrame.Create(position, size);
        return frame;
    }
  
    #endregion

    public Tuto_PopupBattleStart CreatePopUpBattleTutoStartWindow(string title, string message, Action okCallback, Action cancelCallback)
    {
        // Returned directly, so the manager keeps no reference to this popup and isPopupOpen does
        // not see it.
        return Tuto_PopupBattleStart.Create(title, message, okCallback, cancelCallback);
    }

    /// <summary>
    /// チュートリアルウィンドウ
    /// </summary>
    /// <param name="title"></param>
    /// <param name="stringArray"></param>
    /// <param name="windowPosType"></param>
    /// <returns></returns>
    public IEnumerator DispPopUpMessageWindow(string title, string[] stringArray, eWindowPosType windowPosType, bool isback = false)
    {
        // Set by the touch callback and polled by this coroutine once per frame.
        bool tutoWindowEnd = false;
        var messageList=new List<string>();
        messageList.AddRange(stringArray);
        // Goes through the manager, so the lambda below runs only after the popup has paged past
        // the last string.
        Tuto_PopupMassage popupMessage= TutorialManager.Instance.CreatePopUpMessageWindow(title
            , messageList
            , windowPosType
            , () =>
            {
                tutoWindowEnd = true;
            }
            , isback,TutorialManager.eWindowCharaType.Marcelo);

        while (tutoWindowEnd == false)
        {
            yield return null;
        }
        // Once the flag is set, the coroutine closes the window itself.
        popupMessage.OnClose();
    }

    /// <summary>
    /// 現在の進行度を設定する.
    /// </summary>
    /// <param name="progress">進行度</param>
    public void SetTutorialProgress(eDegreeOfProgress progress, bool isHalfwayStart = false)
    {
        // The analytics event goes out only for a real change, outside a halfway start, and never
        // for End. The assignment below happens in every case, subject to the setter's End lock.
        if (isHalfwayStart == false && progress != eDegreeOfProgress.End && TutorialProgress != progress)
        {
            TapjoyManager.TrackCustomEvent("Tutorial", "Tutorial Progress", progress.ToString(), null, 0);
        }

        TutorialProgress = progress;
    }

    /// <summary>
    /// 現在の進行度を次の段階に繰り上げる.
    /// </summary>
    public void SetTutorialProgressNext()
    {
        // Works on step numbers, not declaration order. For example, 61 (ReinforcementEnd) plus
        // one is 62 (QuestSelect), which is defined, so it is used directly.
        int progress = (int) NowProgress();
        int progressNext = progress + 1;
        if (Enum.IsDefined(typeof(eDegreeOfProgress), progressNext) == false)
        {
            // For step n this computes ceil(n/10)*10+1, the first step of the next group of ten.
            // For example, 21 gives 2.1, ceiling 3, so 31 (Story02), and 2 gives 0.2, ceiling 1,
            // so 11 (Battle01_BasicOperation).
            float aaa = progress * Mathf.Pow(0.1f, 1);
            //x.xだったらx.x+1する
            progressNext = (int)(Mathf.CeilToInt(aaa) * Mathf.Pow(10, 1)) + 1;
        }
        SetTutorialProgress((eDegreeOfProgress)progressNext);
    }

    /// <summary>
    /// 現在のチュートリアルの進行度を取得
    /// </summary>
    /// <returns>現在の進行度</returns>
    public static eDegreeOfProgress NowProgress()
    {
        if (SingletonMonoBehaviour<TutorialManager>.isInstance == false)
        {
            // Without a manager the tutorial counts as finished, so progress checks treat a
            // missing instance as End.
            return eDegreeOfProgress.End;
        }
        return SingletonMonoBehaviour<TutorialManager>.Instance.TutorialProgress;
    }

    /// <summary>
    /// 現在の進行度が指定された進行度かどうか.
    /// </summary>
    /// <param name="_prog">指定された進行度</param>
    /// <returns>指定された進行度と一緒だったらtrue、そうでなかったらfalse</returns>
    public static bool isNowProgress(eDegreeOfProgress _prog)
    {
        eDegreeOfProgress prog = NowProgress();
        return prog == _prog;
    }

    public static bool isCheckProgress2(eDegreeOfProgressSecond prog)
    {
		// Returns true only when a manager exists, the first tutorial is at End, and the flag for
		// prog exists and is still false, meaning that second-stage tutorial has not been shown.
		// None is one past the last of eleven flags, so it gives false.
		if (!SingletonMonoBehaviour<TutorialManager>.isInstance) { return false; }
		if (!isNowProgress(eDegreeOfProgress.End)) { return false; }
		if (SingletonMonoBehaviour<TutorialManager>.Instance.secondTutorialProgress == null) { return false; }
		if (SingletonMonoBehaviour<TutorialManager>.Instance.secondTutorialProgress.Count <= (int)prog) { return false; }

        return !SingletonMonoBehaviour<TutorialManager>.Instance.secondTutorialProgress[(int) prog];
    }

    /// <summary>
    /// 二段目のチュートリアルを表示したフラグを上げる
    /// </summary>
    /// <param name="prog"></param>
    public void SetSecondTutorialProgress(eDegreeOfProgressSecond prog)
    {
        if (secondTutorialProgress == null) { return; }

        // The analytics event fires only when the flag goes from false to true.
        if (prog != eDegreeOfProgressSecond.None && secondTutorialProgress[(int)prog] == false)
        {
            TapjoyManager.TrackCustomEvent("Tutorial", "Tutorial Progress2", prog.ToString(), null, 0);
        }

        // Every call then saves FirstTutorialEnd, which Save sends as End, along with the updated
        // flag string.
        this.secondTutorialProgress[(int) prog] = true;

        //二段目のチュートは最後までコールされないのでここで保存する。
        Save(eDegreeOfProgress.FirstTutorialEnd);
    }
    
    /// <summary>
    /// チュートリアルを指定された段階に戻します。
    /// </summary>
    /// <param name="prog">指定されたチュートリアルの進行段階</param>
    public void ReturnTutorialSet(eDegreeOfProgress prog)
    {
        // Goes through SetTutorialProgress, so a step back is also tracked and is ignored once End
        // is reached.
        this.SetTutorialProgress(prog);
    }

    /// <summary>
    /// 現在進行しているチュートリアルの段階に応じて、クエストやシーンを開始させたり、
    /// 進行情報を保存します。
    /// </summary>
    public void ReturnTutorial()
    {
        // Filled by the switch below before recallQuestStart runs. The lambda captures this list,
        // so the quest start built in the response callback sees the added item.
        List<Data_item> itemList = new List<Data_item>();
        //
        Action<bool, Action> recallQuestStart = (isStart, call) =>
        {
            Hashtable request = new Hashtable();
            request["usr_user_id"] = Global.user.id;
            // Quest start and quest result come from the same tutorial endpoint. isStart decides
            // which global the response is parsed into, and then the optional continuation runs.
            Api.Request("tutorial/tutorialResponse", request, (result) => {

                if (isStart)
                {
                    Global.quest_start = new Api_quest_start(result, itemList);
                }
                else
                {
                    Global.quest_result = new Api_quest_result(result);
                }
                //コールバックあればコールバック
                if (call != null)
                {
                    call();
                }

               
            });
        };

        // Resumes from the saved step: each case either loads a scene or rebuilds quest data
        // first.
        switch (TutorialProgress)
        {
            case eDegreeOfProgress.Regist:
                StartCoroutine(AppLoadLevel("Opening"));
                break;
			case eDegreeOfProgress.Story01:
                MenuTutorial.Instance.Opening();
                break;
			case eDegreeOfProgress.Story03:
			case eDegreeOfProgress.Story05:
			case eDegreeOfProgress.Story07:
                {
                    //メールガーディアンを所持
                    Data_item dItem = new Data_item(201, 2);
                    // Story03, Story05 and Story07 resume at a quest start, with this item handed
                    // to Api_quest_start.
                    itemList.Add(dItem);

                    recallQuestStart(true, () => { MenuTutorial.Instance.QuestStartStory(true); });
                }
				break;
			case eDegreeOfProgress.Story02:
			case eDegreeOfProgress.Story04:
			case eDegreeOfProgress.Story06:
			case eDegreeOfProgress.Story08:
                // The other story steps resume after a quest, so the quest result is fetched
                // before the ending story.
                recallQuestStart(false, () => { MenuTutorial.Instance.QuestEndStory(); });
				break;
			case eDegreeOfProgress.Battle03_Item:
                {
                    Data_item dItem = new Data_item(201, 1);
                    // Follows the same flow as the battle cases below, plus one item in itemList.
                    itemList.Add(dItem);

                    // If saved battle data exists in the document folder, the battle scene loads
                    // at once without a fade. Otherwise the quest start is requested again first.
                    string dataPath = Path.Combine(Util.GetDocumentPath(), "battle/questdata");
                    if (FileManager.IsFileExists(dataPath) == true)
                    {
                        App.LoadLevel("Battle");
                    }
                    else
                    {
                        recallQuestStart(true, () => { MenuTutorial.Instance.QuestStartStory(false); });
                    }
                }
                break;
			case eDegreeOfProgress.Battle02_SwitchGuardian01:
			case eDegreeOfProgress.Battle02_End:
			case eDegreeOfProgress.Battle04_FreePlay:
			case eDegreeOfProgress.Battle04_End:
			case eDegreeOfProgress.Battle01_BasicOperation:
			case eDegreeOfProgress.Battle01_FreePlay:
			case eDegreeOfProgress.Battle03_VT:
                {
                    string dataPath = Path.Combine(Util.GetDocumentPath(), "battle/questdata");
                    if (FileManager.IsFileExists(dataPath) == true)
                    {
                        App.LoadLevel("Battle");
                    }
                    else
                    {
                        recallQuestStart(true, () => { MenuTutorial.Instance.QuestStartStory(false); });
                    }
                }
                break;
			case eDegreeOfProgress.ReinforcementEnd:
				// ReinforcementEnd moves straight on to QuestSelect before the scene loads, so a
				// later resume also lands in MenuStage.
				SetTutorialProgress(eDegreeOfProgress.QuestSelect);
				StartCoroutine(AppLoadLevel("MenuStage"));
				break;
			case eDegreeOfProgress.QuestSelect:
			case eDegreeOfProgress.QuestSelect2:
			case eDegreeOfProgress.QuestSelect3:
				StartCoroutine(AppLoadLevel("MenuStage"));
				break;
			case eDegreeOfProgress.Gacha:
				StartCoroutine(AppLoadLevel("MenuGachaList"));
				break;
            case eDegreeOfProgress.GachaResult:
            case eDegreeOfProgress.Reinforcement:
                StartCoroutine(AppLoadLevel("MenuGuardianMenuList"));
                break;

			default:
				// Reached by None, FirstTutorialEnd, End and any number with no enum member.
				StartCoroutine(AppLoadLevel("MenuMypage"));
                break;
        }
    }

    /// <summary>
    /// フェードアウト後にシーンを読み込む
    /// </summary>
    /// <param name="name">シーン名</param>
    private IEnumerator AppLoadLevel(string name)
    {
        Fade.Out(0f, Color.black);
        // Waits frame by frame until the fade finishes before switching scenes.
        while (Fade.isFade)
        {
            yield return null;
        }
        App.LoadLevel(name);
    }




    #region Save

    /// <summary>
    /// チュートリアル進行情報をサーバに送信する。
    /// </summary>
    /// <param name="prog">現在のチュートリアル進行情報</param>
    private void SaveProgress(eDegreeOfProgress prog)
    {
        // Only the listed steps reach the server. None, Story01, Gacha, QuestSelect, Battle02_End,
        // Battle04_End and End are never sent from here.
        switch (prog)
        {
			case eDegreeOfProgress.Regist:
			case eDegreeOfProgress.Battle01_BasicOperation:
			case eDegreeOfProgress.Battle01_FreePlay:
			case eDegreeOfProgress.Story02:
			case eDegreeOfProgress.GachaResult:
			case eDegreeOfProgress.Reinforcement:
			case eDegreeOfProgress.ReinforcementEnd:
			case eDegreeOfProgress.Story03:
			case eDegreeOfProgress.Battle02_SwitchGuardian01:
			case eDegreeOfProgress.Story04:
			case eDegreeOfProgress.QuestSelect2:
			case eDegreeOfProgress.Story05:
			case eDegreeOfProgress.Battle03_Item:
			case eDegreeOfProgress.Battle03_VT:
			case eDegreeOfProgress.Story06:
            case eDegreeOfProgress.QuestSelect3:
			case eDegreeOfProgress.Story07:
			case eDegreeOfProgress.Battle04_FreePlay:
			case eDegreeOfProgress.Story08:
			case eDegreeOfProgress.FirstTutorialEnd:
                this.Save(prog);
                break;
        }
    }

    private void Save(eDegreeOfProgress prog)
    {
        // FirstTutorialEnd is sent as End (999), so the server records the first tutorial as
        // finished.
        if (prog == eDegreeOfProgress.FirstTutorialEnd)
        {
            prog = eDegreeOfProgress.End;
        }

        string dmyProg2 = "";
        // Flags are joined in index order, e.g. true, false, true becomes "101", the same format
        // Create parses.
        foreach(bool prog2 in secondTutorialProgress)
        {
            dmyProg2 += prog2 ? "1" : "0";
        }

        Hashtable request = new Hashtable();
        request["usr_user_id"] = Global.user.id;
        request["device_unique_code"] = SysInfo.deviceUniqueIdentifier;
        request["device_cd"] = Configuration.deviceCd.ToString();
        request["tutorial_progress"] = (int) prog;
        request["tutorial_progress2"] = dmyProg2;//二段目のチュートリアル表示フラグ
		Api.Request("tutorial/step", request, (result) => { },null,null,false);
    }

    #endregion

    #region Load
    /// <summary>
    /// チュートリアル進行情報をロードする(現在ロードする形式がなし)
    /// </summary>
    private void Load()
    {
    }

    #endregion

    #region データ削除
    private void DeleteData()
    {
    }
    #endregion

    /// <summary>
    /// チュートリアルの進行度がどこまで進んでいるのかの段階.
    /// </summary>
    public enum eDegreeOfProgress
    {
        /// <summary>
        /// Values are step numbers, mostly ten apart, with +1 for a sub-step. Declaration order
        /// differs from numeric order: QuestSelect (62) is listed after Story03 (71).
        /// SetTutorialProgressNext and the saved data use these numbers.
        /// </summary>
        None = 0,

        //登録・育成ガーディアン取得
        Regist = 1,
        //オープニングストーリー
        Story01 = 2,
        Battle01_BasicOperation = 11,
        Battle01_FreePlay = 21,
        //オープニングストーリー
        Story02 = 31,
        Gacha = 32,
        GachaResult = 41,
        Reinforcement = 51,
        ReinforcementEnd = 61,
        Story03 = 71,

        QuestSelect = 62,

        //ガーディアンチュートリアル
        Battle02_SwitchGuardian01 = 81,
        Battle02_End = 82,
        Story04 = 91,
        QuestSelect2 = 101,
        //アイテムチュートリアル
        Story05 = 111,
        Battle03_Item = 121,
        Battle03_VT = 131,
        Story06 = 141,
        QuestSelect3 = 151,
        Story07 = 161,

        //戦闘見本
        Battle04_FreePlay = 171,
        Battle04_End = 172,
        Story08 = 181,
        FirstTutorialEnd = 191,
        End = 999,
    }

    public enum eDegreeOfProgressSecond
    {
        /// <summary>
        /// Each value is an index into secondTutorialProgress and a character position in the saved
        /// flag string, and None is one past the last flag.
        /// </summary>
        Mypage = 0,
        MypageKingdom,
        MypageAbility,
        Reinforcement,
        Evolution,
        Jewel,
        ItemSet,
        Organization,
        Kingdom,
        Ability,
        Material,
        None,
    }

    public enum eWindowPosType
    {
        /// <summary>
        /// Center puts the window at the root origin, and Bottom places it 404 units below (see
        /// Tuto_PopupMassage._Create).
        /// </summary>
        Center,
        Bottom,
    }

    public enum eWindowCharaType
    {
        /// <summary>
        /// The numeric value indexes the charaName sprite names in Tuto_PopupMassage.
        /// </summary>
        Muyoku,
        Marcelo,
    }
}
