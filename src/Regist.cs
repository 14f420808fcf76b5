/*
 * Registers a new user. Start fills read-only labels with app and device details and the push
 * token, and the register button sends those labels with the typed name to the server. On success,
 * the returned id, login hash and invitation code are saved with the name before the login scene
 * loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Regist : MonoBehaviour
{
    [SerializeField]
    private UIInput userName;

    [SerializeField]
    private UILabel appVersion;

    [SerializeField]
    private UILabel deviceCd;

    [SerializeField]
    private UILabel deviceName;

    [SerializeField]
    private UILabel deviceVersion;

    [SerializeField]
    private UILabel deviceUniqueCode;

    [SerializeField]
    private UILabel pushToken;

    private void Start()
    {
        Fade.In(0.5f, Color.white);

        this.appVersion.text = Configuration.appVersion;
        this.deviceCd.text = Configuration.deviceCd.ToString();
        this.deviceName.text = SysInfo.deviceModel;
        this.deviceVersion.text = SysInfo.operatingSystem;
        this.deviceUniqueCode.text = SysInfo.deviceUniqueIdentifier;
        this.pushToken.text = NativeAttachManager.Instance.DeviceToken;
    }

    private void Update()
    {
    }

    /// <summary>
    /// 登録ボタン
    /// </summary>
    public void OnClickedRegister()
    {
        // An empty name sends nothing and gives no feedback here.
        if (string.IsNullOrEmpty(userName.value))
        {
            return;
        }

        Hashtable hash = new Hashtable();
        hash["user_name"] = userName.value;
        // The device fields are read back from the labels filled in Start, so Start must have run
        // first.
        hash["app_version"] = this.appVersion.text;
        hash["device_cd"] = this.deviceCd.text;
        hash["device_name"] = this.deviceName.text;
        hash["device_version"] = this.deviceVersion.text;
        hash["device_unique_code"] = this.deviceUniqueCode.text;
        hash["user_push_token"] = this.pushToken.text;

        // failed is passed as the failure handler; it ends at once and changes nothing here.
        Api.Request("user/regist",hash,(result) => {

            var res = new DataBase(result);
            
            // 保存
            Global.user.id = res.getValue<UInt64>("usr_user_id");
            Global.user.name = userName.value;
            Global.user.loginHash = res.getValue<string>("user_login_hash");
            Global.user.invitation_code = res.getValue<ulong>("invitation_code");
            Global.user.Save();
            
            // フェードアウトしてから画面遷移
            Fade.Out(0, Color.black);
            App.LoadLevel("Login");
        }, failed, null);

    }

    private IEnumerator failed()
    {
        yield break;
    }
}
