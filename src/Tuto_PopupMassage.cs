/*
 * Builds the tutorial message window, which shows a title, black message text, a character sprite
 * and an optional background. Each Create overload calls _Create to load the prefab under a root
 * shared by this class and place it at the center or the bottom. An Initialize overload then fills
 * the window in and opens it, and a sound plays. A window holds either one message or a list that
 * is paged one entry per tap. Taps are ignored until openEnd sets isOpenEnd. After the last page,
 * a tap runs the touch callback, or closes the window if there is none, and closeEnd runs a
 * one-shot callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class Tuto_PopupMassage : Popup
{
    /// <summary>
    /// Created from the UI Root prefab on the first _Create and reused by later windows of this
    /// class. Tuto_PopupBattleStart keeps a separate root under the same name.
    /// </summary>
    private static GameObject sRoot = null;

    [SerializeField]
    [Header("---メッセージ部分")]
    private UILabel title;

    [SerializeField]
    private UILabel message;

    [SerializeField]
    private UISprite charaSprite;

    [SerializeField]
    private GameObject back;

    /// <summary>
    /// メッセージを保存しておく
    /// </summary>
    private string mMessageText;
    
    /// <summary>
    /// メッセージを保存しておく
    /// </summary>
    private List<string> mMessageTexts;

    /// <summary>
    /// Index of the page shown from mMessageTexts. It has no effect while mMessageTexts is null.
    /// </summary>
    private int mMessageCnt;

    /// <summary>
    /// タッチした時に行う処理を保存
    /// </summary>
    private Action mTouchCallback;

    /// <summary>
    /// Run once by closeEnd and then cleared. Only the Create overload that takes closeEndCallback
    /// sets it.
    /// </summary>
    private Action mcloseEndCallBack;

    /// <summary>
    /// Only openEnd sets this to true. Until then, OnTouchScreen returns at once.
    /// </summary>
    private bool isOpenEnd;

    /// <summary>
    /// Indexed by the int value of eWindowCharaType: Muyoku (0) picks the first sprite name and
    /// Marcelo (1) the second.
    /// </summary>
    private string[] charaName = {"t_frame_f01", "t_frame_f02"};

    /// <summary>
    /// チュートリアルウィンドウを作る.
    /// </summary>
    /// <param name="_title">表題</param>
    /// <param name="_message">内容</param>
    public static Tuto_PopupMassage Create(
        string _title, string _message,
        Action touchCallback, bool isBack = false, TutorialManager.eWindowCharaType chara = TutorialManager.eWindowCharaType.Muyoku)
    {
        GameObject go = _Create(TutorialManager.eWindowPosType.Center);
        Tuto_PopupMassage comp = go.GetComponent<Tuto_PopupMassage>();
        comp.Initialize(_title, _message, touchCallback, isBack, chara);
        SoundManager.PlaySE(7);
        return comp;
    }

    /// <summary>
    /// チュートリアルウィンドウを作る.
    /// </summary>
    /// <param name="_title">表題</param>
    /// <param name="_message">内容</param>
    public static Tuto_PopupMassage Create(
        string _title, string _message,
        TutorialManager.eWindowPosType winPosType,
        Action touchCallback, bool isBack = false, TutorialManager.eWindowCharaType chara = TutorialManager.eWindowCharaType.Muyoku)
    {
        GameObject go = _Create(winPosType);
        Tuto_PopupMassage comp = go.GetComponent<Tuto_PopupMassage>();
        comp.Initialize(_title, _message, touchCallback, isBack, chara);
        SoundManager.PlaySE(7);
        return comp;
    }

    public static Tuto_PopupMassage Create(
        string _title, string _message,
        TutorialManager.eWindowPosType winPosType,
        Action touchCallback, bool isBack, Action closeEndCallback)
    {
        GameObject go = _Create(winPosType);
        Tuto_PopupMassage comp = go.GetComponent<Tuto_PopupMassage>();
        // This overload always shows the Marcelo character.
        comp.Initialize(_title, _message, touchCallback, isBack, TutorialManager.eWindowCharaType.Marcelo, closeEndCallback);
        SoundManager.PlaySE(7);
        return comp;
    }

    public static GameObject _Create(TutorialManager.eWindowPosType winPosType)
    {


        if (sRoot == null)
        {
            var loadObject = Resources.Load("UI/UI Root", typeof (GameObject));
            sRoot = Instantiate(loadObject) as GameObject;
            sRoot.name = "UI Root(Popup)";
        }

        var obj = Resources.Load("Popup/Tuto_PopupMassage", typeof (GameObject));
        var go = Instantiate(obj) as GameObject;
        Util.Attach(sRoot, go);
        // Positions are local to the root. Any other eWindowPosType value leaves the prefab's own
        // position.
        switch (winPosType)
        {
            case TutorialManager.eWindowPosType.Center:
                go.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                break;

            case TutorialManager.eWindowPosType.Bottom:
                go.transform.localPosition = new Vector3(0.0f, -404.0f, 0.0f);
                break;
        }

        return go;
    }

    /// <summary>
    /// ウィンドウを作った直後の初期化フロー
    /// </summary>
    /// <param name="_title"></param>
    /// <param name="_message"></param>
    /// <param name="touchCallback"></param>
    /// <param name="chara">キャラ</param>
    private void Initialize(string _title, string _message, Action touchCallback, bool isBack, TutorialManager.eWindowCharaType chara, Action callback=null)
    {
        isOpenEnd = false;
        title.text = _title;
        mMessageText = _message;
        mTouchCallback = touchCallback;
        // Clearing the page list makes OnTouchScreen treat the window as a single message.
        mMessageTexts = null;
        mMessageCnt = 0;
        back.SetActive(isBack);
        // MakePixelPerfect resizes the sprite to the native size of the frame just chosen.
        this.charaSprite.spriteName = this.charaName[(int) chara];
        this.charaSprite.MakePixelPerfect();
        mcloseEndCallBack = callback;

        // The [000000] prefix is an NGUI color tag that draws the text in black.
        message.text = "[000000]" + mMessageText;

        OnOpen();
    }

    /// <summary>
    /// ウィンドウを閉じる
    /// </summary>
    public void Close()
    {
        // Cleared first, so a tap after closing has started reaches Close again instead of the
        // caller's callback.
        mTouchCallback = null;
        OnClose();
    }

    private void OnDestoroy()
    {
        Destroy(sRoot);
    }

    /// <summary>
    /// 開いた後に呼ばれる
    /// </summary>
    protected override void openEnd()
    {
        isOpenEnd = true;
    }

    protected override void closeEnd()
    {
        if (mcloseEndCallBack != null)
        {
            mcloseEndCallBack.Invoke();
            // Cleared after the call, so the callback runs at most once per window.
            mcloseEndCallBack = null;
        }
    }


    /// <summary>
    /// 表題設定
    /// </summary>
    /// <param name="_title"></param>
    public void SetTitle(string _title)
    {
        this.title.text = _title;
    }

    /// <summary>
    /// メッセージ設定
    /// </summary>
    /// <param name="_message"></param>
    public void SetMessage(string _message)
    {
        mMessageText = _message;
        // In paged mode, the next tap replaces this text with the next entry of mMessageTexts.
        message.text = "[000000]" + mMessageText;
    }

    /// <summary>
    /// OK/CANCELの処理を更新
    /// </summary>
    /// <param name="touchCallback"></param>
    public void SetTouchCallback(Action touchCallback)
    {
        mTouchCallback = touchCallback;
    }

    /// <summary>
    /// 画面をタッチしたときの処理
    /// </summary>
    public void OnTouchScreen()
    {
        Debug.Log("OnTouchScreen isOpen=" + isOpenEnd);
        if (isOpenEnd == false)
        {
            return;
        }

        SoundManager.PlaySE(5);
        if (mMessageTexts != null)
        {
            // Paging example with three entries: entry 0 shows at open, taps one and two show
            // entries 1 and 2, and the third tap falls through to the callback below.
            mMessageCnt++;
            if (mMessageCnt < mMessageTexts.Count)
            {
                message.text = "[000000]" + mMessageTexts[mMessageCnt];
                return;
            }   
        }

        // When a callback is set, it replaces the self-close, and the window stays open unless
        // that callback closes it.
        if (mTouchCallback != null)
        {
            mTouchCallback.Invoke();
        }
        else
        {
            Close();
        }

    }


    /// <summary>
    /// チュートリアルウィンドウを作る.
    /// </summary>
    /// <param name="_title">表題</param>
    /// <param name="_message">内容</param>
    public static Tuto_PopupMassage Create(
        string _title, List<string> _message,
        TutorialManager.eWindowPosType winPosType,
        Action touchCallback, bool isBack = false, TutorialManager.eWindowCharaType chara = TutorialManager.eWindowCharaType.Muyoku)
    {
        GameObject go = _Create(winPosType);
        Tuto_PopupMassage comp = go.GetComponent<Tuto_PopupMassage>();
        comp.Initialize(_title, _message, touchCallback, isBack, chara);
        SoundManager.PlaySE(7);
        return comp;
    }
    
    /// <summary>
    /// ウィンドウを作った直後の初期化フロー
    /// </summary>
    /// <param name="_title"></param>
    /// <param name="_message"></param>
    /// <param name="touchCallback"></param>
    /// <param name="chara">キャラ</param>
    private void Initialize(string _title, List<string> _message,
        Action touchCallback, bool isBack, TutorialManager.eWindowCharaType chara)
    {
        isOpenEnd = false;
        title.text = _title;
        // The list is stored as given, so changes the caller makes to it later affect paging.
        mMessageTexts = _message;
        mTouchCallback = touchCallback;
        mMessageCnt = 0;
        back.SetActive(isBack);
        this.charaSprite.spriteName = this.charaName[(int) chara];
        this.charaSprite.MakePixelPerfect();

        // The list needs at least one entry, because an empty list throws here.
        message.text = "[000000]" + mMessageTexts[mMessageCnt];

        OnOpen();
    }

    public int PanelDepth()
    {
        UIPanel panel = this.gameObject.GetComponent<UIPanel>();
        if (panel != null)
        {
            return panel.depth;
        }
        // If this object has no UIPanel of its own, the depth of the global menu panel is returned
        // instead.
        return MenuUIRoot.Instance.global.panel.depth;
    }
}
