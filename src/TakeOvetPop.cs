/*
 * Popup for taking over an account on this device. The player enters a transfer code and password,
 * and OnClickOK checks their lengths and sends them with device details to the server. On success,
 * the user from transfer_user_data is saved and the back button is hidden. A completion alert then
 * closes the popup and runs the callback given to Open.
 */
using System;
using System.Collections;
using UnityEngine;
using Gz.Masterdata;

public class TakeOvetPop : Popup
{
    /// <summary>
    /// 戻るボタン
    /// </summary>
    [SerializeField]
    private GameObject back;

    [SerializeField]
    private UIInput inputCode;

    [SerializeField]
    private GameObject warningCode;

    [SerializeField]
    private UIInput inputPass;

    [SerializeField]
    private GameObject warningPass;

    /// <summary>
    /// 戻るのコールバック
    /// </summary>
    private Action callBack;

    /// <summary>
    /// Stores the callback before opening, since the success alert is the only place it is read.
    /// </summary>
    public void Open(Action call)
    {
        this.callBack = call;
        OnOpen();
    }

    private void Start()
    {
        // Clears both fields and warnings, so a fresh popup shows no old input.
        this.inputCode.value = string.Empty;
        this.inputPass.value = string.Empty;

        this.warningCode.SetActive(false);
        this.warningPass.SetActive(false);

        OnOpen();
    }

    /// <summary>
    /// OKクリック時
    /// </summary>
    public void OnClickOK()
    {
        // Both lengths are checked before returning, so each warning is shown or hidden on every
        // press. For example, an 8-character code with a 6-character password shows only the code
        // warning.
        var isWarning = false;
        if (this.inputCode.value.Length < 9)
        {
            this.warningCode.SetActive(true);
            isWarning = true;
        }
        else
        {
            this.warningCode.SetActive(false);
        }

        if (this.inputPass.value.Length < 6)
        {
            this.warningPass.SetActive(true);
            isWarning = true;
        }
        else
        {
            this.warningPass.SetActive(false);
        }

        // Any warning plays sound 7 and sends nothing; a passing form plays 6 and goes on to the
        // request.
        if (isWarning)
        {
            SoundManager.PlaySE(7);
            return;
        }

        SoundManager.PlaySE(6);

        Hashtable hash = new Hashtable();
        hash["transfer_code"] = this.inputCode.value;
        hash["user_password"] = this.inputPass.value;
        hash["app_version"] = Configuration.appVersion;
        hash["device_cd"] = Configuration.deviceCd.ToString();
        hash["device_name"] = SysInfo.deviceModel;
        hash["device_version"] = SysInfo.operatingSystem;
        hash["device_unique_code"] = SysInfo.deviceUniqueIdentifier;

        Api.Request("user/loginPw", hash, (result) =>
        {
            DataBase results = new DataBase(result);
            DataBase trans_user = new DataBase(results.getValue<object>("transfer_user_data"));

            // 保存
            Global.user.id = trans_user.getValue<UInt64>("usr_user_id");
            Global.user.loginHash = trans_user.getValue<string>("user_login_hash");
            Global.user.name = trans_user.getValue<string>("user_name");
            Global.user.invitation_code = trans_user.getValue<uint>("invitation_code");
            Global.user.Save();

            // Hides the back button behind the completion alert; nothing here shows it again.
            back.SetActive(false);
            PopupAlert.CreateOk("完了！", "引き継ぎ処理が完了しました。", (idex) => {
                this.OnClose();
                // callBack is only set by Open; a popup opened by Start alone has none to run.
                if (callBack != null)
                {
                    callBack();
                }
            });

        });
    }

    /// <summary>
    /// 閉じるボタンクリック時
    /// </summary>
    public void ClickeClose()
    {
        SoundManager.PlaySE(7);
        this.OnClose();
    }
}
