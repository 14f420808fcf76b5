/*
 * Shows the battle-tutorial start popup with a start button and a skip button. Create loads the
 * prefab under a root built once for this class, centers it, and passes the text and callbacks to
 * Initialize, which also opens the popup. OK and Cancel do nothing until openEnd has set
 * isOpenEnd. After that, each plays a sound and runs its stored callback, and neither one closes
 * the popup itself.
 */
using System;
using UnityEngine;

public class Tuto_PopupBattleStart : Popup
{
    /// <summary>
    /// Root that popups of this class are parented to. It is built from the UI Root prefab on the
    /// first Create and reused while it exists.
    /// </summary>
    private static GameObject sRoot = null;

    [Header("---メッセージ部分")]
    [SerializeField]
    private UILabel title;

    [SerializeField]
    private UILabel message;

    [Header("---ボタン部分")]
    [SerializeField]
    private UILabel okButtonLabel;

    [SerializeField]
    private UILabel skipButtonLabel;

    /// <summary>
    /// OKのボタンを押した時の処理を保存.
    /// </summary>
    private Action mTouchOKCallback;

    /// <summary>
    /// キャンセルのボタンを押した時の処理を保存.
    /// </summary>
    private Action mTouchCancelCallback;

    /// <summary>
    /// Stays false until openEnd runs, so OnOK and OnCancel ignore taps that arrive before then.
    /// </summary>
    private bool isOpenEnd;

    /// <summary>
    /// メッセージウィンドウを作る.
    /// </summary>
    /// <param name="_title">表題</param>
    /// <param name="_message">内容</param>
    /// <param name="touchOKCallback">OK処理</param>
    /// <param name="touchCancelCallback">キャンセル処理</param>
    /// <returns></returns>
    public static Tuto_PopupBattleStart Create(
        string _title, string _message,
        Action touchOKCallback, Action touchCancelCallback)
    {
        if (sRoot == null)
        {
            var loadObject = Resources.Load("UI/UI Root", typeof(GameObject));
            sRoot = Instantiate(loadObject) as GameObject;
            sRoot.name = "UI Root(Popup)";
        }

        var obj = Resources.Load("Popup/Tuto_PopupBattleStart", typeof(GameObject));
        var go = Instantiate(obj) as GameObject;
        Util.Attach(sRoot, go);
        go.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        Tuto_PopupBattleStart comp = go.GetComponent<Tuto_PopupBattleStart>();

        // Initialize ends by calling OnOpen, so the popup is already opening when Create returns
        // it.
        comp.Initialize(_title, _message, touchOKCallback, touchCancelCallback);
        SoundManager.PlaySE(1003);
        return comp;
    }

    /// <summary>
    /// メッセージウィンドウの初期化.
    /// </summary>
    /// <param name="_title">表題</param>
    /// <param name="_message">内容</param>
    /// <param name="touchOKCallback">OK時処理</param>
    /// <param name="touchCancelCallback">キャンセル時処理</param>
    private void Initialize(string _title, string _message,
        Action touchOKCallback, Action touchCancelCallback)
    {
        title.text = _title;
        message.text = _message;
        mTouchOKCallback = touchOKCallback;
        mTouchCancelCallback = touchCancelCallback;

        // The button captions come from the tutorial text table by key, not from the Create
        // arguments.
        okButtonLabel.text = Global.GetTutorialText("Tuto_Battle_Button_Start");
        skipButtonLabel.text = Global.GetTutorialText("Tuto_Battle_Button_Skip");

        OnOpen();
    }

    /// <summary>
    /// 開いた後に呼ばれる
    /// </summary>
    protected override void openEnd()
    {
        isOpenEnd = true;
    }

    public void OnOK()
    {
        if (this.isOpenEnd == false)
        {
            return;
        }

        SoundManager.PlaySE(6);
        // Invoke throws if Create was given a null OK callback. The cancel callback in OnCancel
        // behaves the same way.
        mTouchOKCallback.Invoke();
    }

    public void OnCancel()
    {
        if (this.isOpenEnd == false)
        {
            return;
        }

        SoundManager.PlaySE(7);
        mTouchCancelCallback.Invoke();
    }
}
