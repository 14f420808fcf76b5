/*
 * Logs in a saved user at startup. With no stored user, the Title scene loads. Otherwise local
 * push reminders are scheduled, the user is loaded, and "user/login" is requested with the user id
 * and app version. The response sets the login bonus, fp and regulation globals plus the tutorial
 * progress, then the push token is registered and GetUpdate loads. A failed request returns to
 * Title.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// <para>ログイン処理</para>
/// </summary>
public class Login : MonoBehaviour
{
    private void Start()
    {
        if (Global.user.isExists == false)
        {
            App.LoadLevel("Title");
        }
        else
        {
            // ローカルプッシュの設定
            SingletonMonoBehaviour<LocalPushManager>.Instance.SetLocalPushLunchTime();
            SingletonMonoBehaviour<LocalPushManager>.Instance.SetLocalPushComeBack();

            Global.user.Load(false);

            Hashtable req = new Hashtable();
            req["usr_user_id"] = Global.user.id;
            req["app_version"] = Configuration.appVersion;
            Api.Request("user/login", req,
                (response) =>
                {
                    string tutorialProgress = string.Empty;     //チュートリアル値
                    string tutorialProgress2 = string.Empty;    //失踪チュートリアル対応

                    Dictionary<string, object> dict = response as Dictionary<string, object>;
                    if (dict != null)
                    {
                        uint loginBonus = DataGetter.GetDictData<uint>(dict, "login_bonus_flag");
                        // A flag of 0 sets isLoginBonus to true, which GetUpdate reads as a reason
                        // to go to MenuMypage instead of LoginBonus.
                        Global.isLoginBonus = (loginBonus == 0) ? true : false;
                        Global.fp_charge = DataGetter.GetDictData<uint>(dict, "fp_charge");
                        Global.fp_count = DataGetter.GetDictData<uint>(dict, "fp_count");
                        Global.lastLoginTime = DateTime.Now;
                        // チュートリアル対応
                        tutorialProgress = DataGetter.GetDictData<string>(dict, "tutorial_progress");
                        tutorialProgress2 = DataGetter.GetDictData<string>(dict, "tutorial_progress2");
                        Global.user.regulation_cd = DataGetter.GetDictData<byte>(dict, "regulation_cd");
                    }

                    // Runs even when the response is not a dictionary; both values are then empty
                    // strings.
                    TutorialInit(tutorialProgress, tutorialProgress2);

                    if (Global.isFirstTutrialEnd)
                    {
                        // When isFirstTutrialEnd is set, the flag is cleared, so GetUpdate routes
                        // to the LoginBonus scene.
                        Global.isLoginBonus = false;
                    }

                    SingletonMonoBehaviour<NativeAttachManager>.Instance.SendPushRegistPushTokenFromLogin();
                    App.LoadLevel("GetUpdate");
                },
                failed);
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Failure callback for Api.Request; it loads Title and ends at once.
    /// </summary>
    private IEnumerator failed()
    {
        App.LoadLevel("Title");
        yield break;
    }

    /// <summary>
    /// チュートリアル
    /// </summary>
    private void TutorialInit(string step, string step2)
    {
        // s2 is true when step2 has no '0' character: "111" and "" give true, while "101" and null
        // give false.
        bool s2 = step2 != null && step2.IndexOf('0') == -1;
        //分岐点対応
        int stepValue;
        // Step 999 together with s2 returns without calling TutorialManager.Init; a non-numeric
        // step always reaches Init.
        if (int.TryParse(step, out stepValue) && stepValue == 999 && s2 == true)
        {
            return;
        }

        // Nulls are turned into empty strings before they reach Init.
        step = step == null ? string.Empty : step;

        //失踪
        step2 = step2 == null ? string.Empty : step2;

        TutorialManager.Init(step, step2, true);
    }
}
