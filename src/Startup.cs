/*
 * Starts black and, once EndDownload is called, fades out and reloads the music bundles. It then
 * loads the saved user and starts tracking with a release or debug cohort. Finally it opens the
 * opening scene for a known user, or the title scene otherwise.
 */
using System.Collections;
using UnityEngine;

public class Startup : MonoBehaviour
{
    private void Start()
    {
        Fade.Out(0, Color.black);
    }

    private void Update()
    {
    }

    private void EndDownload()
    {
        StartCoroutine(Next());
    }

    private IEnumerator Next()
    {
        Fade.Out(0.5f, Color.black);

        while (Fade.isFade)
        {
            yield return null;
        }

        // Resources/SoundListをstring_key_assetnameに上書きするため
        // アセットバンドルを再読み込み
        SoundManager.UninstallMusic();
        SoundManager.InstallMusic();

        // ユーザーがいるかどうか
        Global.user.Load();

        TapjoyManager.Init();

        // ユーザーコホートを設定
		if (Global.server_cd == Priratix.ServerCd.Release)
			TapjoyManager.SetUserCohort (1, "Release");
		else
			TapjoyManager.SetUserCohort (1, "Debug");

        var isUser = Global.user.isExists;
        if (isUser)
        {
            App.LoadLevel("Opening");
        }
        else
        {
            App.LoadLevel("Title");
        }
    }
}
