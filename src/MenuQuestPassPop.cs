/*
 * Popup for entering a five-character password, either to set one (Setting, where empty is also
 * accepted) or to search for one (Serch, with normal and event toggles). Update forces the input
 * to uppercase and enables OK for valid lengths. OnPasswordOk validates the input and calls
 * okCallBack. In search mode the popup stays open until CallBack reports the result.
 */
using System;
using UnityEngine;
public class MenuQuestPassPop : Popup
{
    [SerializeField]
    private UILabel named;

    [SerializeField]
    private UIInput input;

    [SerializeField]
    private UIToggle normalToggle;

    [SerializeField]
    private UIToggle eventToggle;

    [SerializeField]
    private UILabel warrning;

    [SerializeField, Header("---OKButton")]
    private UIButton okButton;

    private Action<string, int, Action<bool>> okCallBack;
    private Action noCallBack;

    private ePoptype popType = ePoptype.Setting;

    private string text = string.Empty;

    public enum ePoptype
    {
        Setting,
        Serch,
        max
    }
    /// <summary>
    /// 起動
    /// </summary>
    public void Open()
    {
        OnOpen();
    }

    private void Update()
    {
        // text holds the last uppercased value, so the input is rewritten only after it changes,
        // for example "ab1" becomes "AB1".
        if (this.text != this.input.value)
        {
            text = this.input.value.ToUpper();
            input.value = text;
        }

        switch (popType)
        {
            case ePoptype.Setting:
                // Setting accepts 5 characters or an empty input, which clears the password;
                // search requires exactly 5.
                this.okButton.isEnabled = (input.value.Length == 5 || input.value.Length==0);
                break;
            case ePoptype.Serch:
                this.okButton.isEnabled = (input.value.Length == 5);
                break;
        }
    }

    /// <summary>
    /// ポップアップの初期化
    /// </summary>
    public void InitPop(string _name,ePoptype type,Action<string,int,Action<bool>> okCall,Action noCall = null)
    {
        this.okCallBack = okCall;
        this.noCallBack = noCall;
        this.named.text = _name;
        this.popType = type;
        this.warrning.enabled = false;
       
        this.OnOpen();
    }

    /// <summary>
    /// 入力OK時の処理
    /// </summary>
    public void OnPasswordOk()
    {
         // Length 0 passes this check even in search mode; there it is the disabled OK button that
         // stops it.
         if (this.input.value.Length != 5 && this.input.value.Length != 0)
        {
            this.warrning.enabled = true;
            SoundManager.PlaySE(7, false);
            return;
        }

        SoundManager.PlaySE(6,false);
        this.warrning.enabled = false;

        if (ePoptype.Setting == this.popType)
        {
            // Setting passes pattern 0 and no result callback, and closes at once.
            this.okCallBack(this.input.value, 0, null);
            OnClose();
        }
        else
        {
            // Pattern bits: normal adds 1 and event adds 2, so both checked gives 3.
            int pattern = 0;
            if (this.normalToggle.value)
                pattern++;

            if (this.eventToggle.value)
                pattern += 2;

            // The popup stays open; the caller reports the search result through CallBack.
            this.okCallBack(this.input.value, pattern, this.CallBack);
        }
    }

    public void OnPassWordNo()
    {
        SoundManager.PlaySE(7,false);

        // Cancelling discards the typed text before the popup closes.
        this.input.value = string.Empty;

        if (this.noCallBack != null)
        {
            this.noCallBack();
        }
        OnClose();
    }

    /// <summary>
    /// A found room closes the popup; otherwise an alert is shown and the input stays open for
    /// another try.
    /// </summary>
    public void CallBack(bool find)
    {
        if (find)
        {
            OnClose();
        }
        else
        {
            SoundManager.PlaySE(7, false);
            PopupAlert.CreateOk(Global.GetText("PopUp_SearchRoomNotFound_Title"), Global.GetText("PopUp_SearchRoomNotFound"));
        }
    }
}
