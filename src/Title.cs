/*
 * Runs the title screen. Awake blacks out the screen; Start sets the labels, starts the BGM and
 * loads the saved user, showing the invitation code only if a user exists. It then fades in (a tap
 * cuts the fade short), pulses the start prompt and calls RankingUtility.Auth. A start press goes
 * to Login for an existing user. Otherwise it opens the tutorial popup, whose callbacks lead to
 * the terms page, the takeover popup or registration. onTap blocks double starts, and both the
 * registered and the existing-user paths leave through GoNext.
 */
using UnityEngine;
using System.Collections;

public class Title : MonoBehaviour
{
	[SerializeField]
	private GameObject helpPop;
	[SerializeField]
	private GameObject takeoverPop;
	[SerializeField]
	private UIWidget tapStart;
	
	[SerializeField]
	private UILabel version;
	[SerializeField]
	private UILabel id;
	
	[SerializeField,Header("--チュートリアル時のオブジェクト")]
	private GameObject tutoPop;

	[SerializeField,Header("--外部をテキスト参照するオブジェクト")]
	private UILabel tapStartLabel;
	[SerializeField]
	private UILabel helpLabel;

	/// <summary>
	/// Set on the first start press and cleared only when the takeover choice is made, so
	/// OnClickedStart can run again when takeover completes.
	/// </summary>
	bool onTap = false;
	
	private void Awake()
	{
		// A duration of 0 makes the screen black at once, before Start fades it in.
		Fade.Out(0, Color.black);
		
		// Turns on the first two UITextures found under the "UI Camera" object.
		UITexture[] uiTexBg = GameObject.Find("UI Camera").GetComponentsInChildren<UITexture>();
		if ( uiTexBg != null ){
			uiTexBg[ 0 ].enabled = true;
			uiTexBg[ 1 ].enabled = true;
		}
	}
	
	private IEnumerator Start ()
	{
		//ボタンのテキスト
		tapStartLabel.text = Global.GetText( "Title_TouchtoStart" );
		helpLabel.text = Global.GetText( "Title_Help_Inquiry" );

		// Waits one frame before the rest of the setup.
		yield return null;
		
		SoundManager.PlayBGM(1);
		
		version.text = Global.GetText("Title_Version")+Configuration.appVersion;
		// Hidden until the user is loaded, and shown again only when a saved user exists.
		id.gameObject.SetActive(false);
		
		Global.user.Load();
		
		bool isUser = Global.user.isExists;
		
		if ( isUser ){
			id.text = Global.GetText("Title_User_Id") + Global.user.invitation_code.ToString();
		}
		id.gameObject.SetActive(isUser);
		
		
		tapStart.gameObject.SetActive(true);

		Fade.In(1, Color.black);

		// A tap during the fade calls Fade.In with duration 0, which ends the fade; the loop exits
		// once isFade is false.
		while (Fade.isFade)
		{
			//フェードが完了する前に画面をタップされたらフェードを終了する。
			if ( Input.GetMouseButtonDown(0) ){
				Fade.In(0, Color.black);
			}

			yield return null;
		}

		StartCoroutine(ButtonAnimation());
		RankingUtility.Auth();
	}

	private IEnumerator ButtonAnimation ()
	{
		tapStart.gameObject.SetActive(true);
		float time_zero = Time.time;
		while (true)
		{
			// Alpha is |sin(t·π/2)|: 0 at t=0, 1 at t=1 and 0 again at t=2, so each pulse lasts 2
			// seconds. The loop itself never ends.
			float time = (Time.time - time_zero) * Mathf.PI / 2;
			float alpha = Mathf.Abs(Mathf.Sin(time));

			tapStart.alpha = alpha;

			yield return 0;
		}
	}

	/// <summary>
	/// 引き継ぎ処理
	/// </summary>
	public void OnClickedTakeover()
	{
		SoundManager.PlaySE(5);
		
		var instance = GameObject.Instantiate(takeoverPop) as GameObject;
		Util.Attach(this.transform, instance.transform);
		instance.SetActive(true);
		
		// When takeover completes it calls OnClickedStart, which only goes ahead if onTap is
		// false.
		instance.GetComponent<TakeOvetPop>().Open(() =>
		{
			OnClickedStart();
		});
	}
	
	// 利用規約の確認
	public void OnClickedTermOfUse()
	{
		string titleName = "利用規約";
		SingletonMonoBehaviour<WebviewManager>.Instance.Create( titleName, null, null );

		string url = string.Empty;
		
		url = Configuration.WEB_AGREEMENT;

		SingletonMonoBehaviour<WebviewManager>.Instance.LoadUrl( url, null );
	}
	
	// ヘルプ(仮)
	public void OnClickHelp()
	{
		SoundManager.PlaySE(5);
		
		var instance = GameObject.Instantiate(helpPop) as GameObject;
		Util.Attach(this.transform, instance.transform);
		instance.SetActive(true);
		
		instance.GetComponent<TitleHelpPop>().Open();
	}
	
	// 開始ボタンの処理
	public void OnClickedStart()
	{
		// 多重呼び出し防止
		if (onTap)
			return;
		onTap = true;
		
		SoundManager.PlaySE( 47 );
		
		// Loaded again so the branch uses the currently saved state rather than the state read in
		// Start.
		Global.user.Load();
		
		//データがなければチュートリアルへ
		if (Global.user.isExists == false)
		{
			var instance = GameObject.Instantiate(tutoPop) as GameObject;
			Util.Attach(this.transform, instance.transform);
			instance.SetActive(true);

			TitleTutorialPop tuto = instance.GetComponent<TitleTutorialPop>();
			tuto.Open(() =>
			{
			//同意しますボタン
				//同意文書の表示（WEB画面）
				OnClickedTermOfUse();
			},
			() =>
			{
			//引き継ぐボタン
				OnClickedTakeover();
				tuto.OnClose();
				// Cleared so that the start flow can run again after takeover.
				onTap = false;
			},
			userName =>
			{
				OnClickedRegister(userName);
			});
		}
		else
		{
			//データがあればチュートリアルをスキップしてホーム
			StartCoroutine(GoNext());
		}
	}
	
	/// <summary>
	/// 新規登録処理
	/// </summary>
	public void OnClickedRegister(string userName)
	{
		// An empty or null name returns without sending any request.
		if (string.IsNullOrEmpty(userName))
			return;
		
		var param = new System.Collections.Hashtable();
		param ["user_name"] = userName;
		param ["app_version"] = Configuration.appVersion;
		param ["device_cd"] = Configuration.deviceCd.ToString();
		param ["device_name"] = SysInfo.deviceModel;
		param ["device_version"] = SysInfo.operatingSystem;
		param ["device_unique_code"] = SysInfo.deviceUniqueIdentifier;
		param ["user_push_token"] = SingletonMonoBehaviour<NativeAttachManager>.Instance.DeviceToken;

		Api.Request("user/regist", param, (result) =>
		{
			DataBase result1 = new DataBase(result);

			Global.user.id = result1.getValue<ulong>("usr_user_id");
			Global.user.name = userName;
			Global.user.loginHash = result1.getValue<string>("user_login_hash");
			Global.user.invitation_code = result1.getValue<ulong>("invitation_code");

			Global.user.Save();

			// ※新規登録完了までは無チュートリアルになるから
            // ※ユーザー情報が作成された後に呼ばないと同じ処理を何回も通る
			TutorialManager.Init();
			TutorialManager.Instance.SetTutorialProgress(TutorialManager.eDegreeOfProgress.Regist);

			StartCoroutine (GoNext());
		});
    }
	
	private IEnumerator GoNext ()
	{
		// Fades out over 0.25 s and waits for the fade to finish before loading the Login scene.
		Fade.Out(0.25f, Color.black);
		while (Fade.isFade) {
			yield return null;
		}
		App.LoadLevel("Login");
	}
}
