/*
 * Sends game API requests to a server chosen by Global.server_cd, parses the JSON reply, and
 * routes the result. Every request goes through one persistent Api component, which hands the URL
 * and parameters to Server.Request. The reply handler copies the common fields into static
 * properties, which every response overwrites. It then picks exactly one outcome, in this order:
 * maintenance screen, download screen, error handling, or the success callback. Error handling and
 * screen changes run as coroutines on the same component and go through alert, so popups appear
 * one after another.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class Api : SingletonMonoBehaviour<Api> {
	/// <summary>
	/// Handed to Server.SetHash in Awake before any request is made.
	/// </summary>
	private static readonly string ADD_HASH = "YOUR_RESPONSE_HASH_KEY";
	public static uint master_version { get; private set; }
	public static uint code { get; private set; }
	public static string code_message { get; private set; }
	public static uint code_status { get; private set; }
    public static uint maintenance { get; private set; }
	public static byte download_flag { get; private set; }
	public static string debug_error_text { get; private set; }
	/// <summary>
	/// 各APIの戻りhash。DataBaseで解析必要。
	/// </summary>
	public static object result { get; private set; }

	/// <summary>
	/// Runs on first use of any static member, such as Request, so the component exists before
	/// Instance is read. If an instance is already registered, no second object is made.
	/// </summary>
	static Api()
	{
		if( !SingletonMonoBehaviour<Api>.isInstance) {
            GameObject obj = new GameObject("Api");
            obj.AddComponent<Api>();
		}
	}

	private static string URL{
		get{
			// Any server code without its own case falls back to the same base as Develop.
			switch (Global.server_cd) {
				case Priratix.ServerCd.Develop:	return "http://203.0.113.10";				// 開発鯖
				case Priratix.ServerCd.Staging:	return "http://203.0.113.10:9191";			// ステージング鯖
				case Priratix.ServerCd.Release: 	return "https://api.game-server.example:443";	// 本番鯖
				default: return "http://203.0.113.10"; 									// 開発鯖がデフォルト
			}
		}
	}

	/// <summary>
	/// 初期化
	/// インスタンス生成時に1度行う
	/// </summary>
	void Awake(){
        // DontDestroyOnLoad keeps this object alive through the App.LoadLevel calls made by the
        // handlers below, which would otherwise destroy it while its coroutines are still running.
        base.Awake();

		// レスポンスを解析する時本当に使うのかチェックする文字列
		Server.SetHash( ADD_HASH );
		// このオブジェクトは破棄しない
		DontDestroyOnLoad(gameObject);
	}
	
	// --- 呼ばれてくるインターフェース ---

	/// <summary>
	/// description:  APIのURLを叩く
	/// </summary>
	/// <param name='api'>
	/// APIのURL
	/// </param>
	/// <param name='hash'>
	/// Hash 送信するパラメータ
	/// </param>
	/// <param name='success'>
	/// Success  成功コールバック
	/// </param>
	/// <param name='failed'>
	/// Failed  失敗コールバック
	/// </param>
	/// <param name='silent_codes'>
	/// Silent codes  通信エラーのポップアップを表示しないエラーコード配列
	/// </param>
	static public void Request(string api, Hashtable hash, System.Action<object> success = null, System.Func<IEnumerator> failed = null, ulong[] silent_codes = null){
        // Default overload: the loading indicator is always on and maintenance replies are not
        // exempt.
        SingletonMonoBehaviour<Api>.Instance.request( api, hash, success, failed, silent_codes, true, false );
	}


	/// <summary>
	/// description:  APIのURLを叩く(Indicatorのオンオフ指定)
	/// </summary>
	/// <param name='api'>
	/// APIのURL
	/// </param>
	/// <param name='hash'>
	/// Hash 送信するパラメータ
	/// </param>
	/// <param name='success'>
	/// Success  成功コールバック
	/// </param>
	/// <param name='failed'>
	/// Failed  失敗コールバック
	/// </param>
	/// <param name='silent_codes'>
	/// Silent codes  通信エラーのポップアップを表示しないエラーコード配列
	/// </param>
	static public void Request(string api, Hashtable hash, System.Action<object> success, System.Func<IEnumerator> failed, ulong[] silent_codes, bool indicatorOn){
        SingletonMonoBehaviour<Api>.Instance.request( api, hash, success, failed, silent_codes, indicatorOn, false );
	}

    /// <summary>
    /// For callers that must get a reply even during maintenance. No silent codes and no indicator;
    /// when is_mainte is true, a nonzero maintenance flag does not redirect to the maintenance
    /// screen.
    /// </summary>
    static public void Request(string api, Hashtable hash, System.Action<object> success, System.Func<IEnumerator> failed, bool is_mainte){
        SingletonMonoBehaviour<Api>.Instance.request( api, hash, success, failed, null, false, is_mainte );
    }
	// --- 内部使用 ---
	
	/// <summary>
	/// description:  HTTPアクセスする
	/// </summary>
	/// <param name='api'>
	/// Api  APIのURL
	/// </param>
	/// <param name='hash'>
	/// Hash  送信するパラメータ
	/// </param>
	/// <param name='success'>
	/// Success  成功コールバック
	/// </param>
	/// <param name='failed'>
	/// Failed  失敗したときのコールバック
	/// </param>
	/// <param name='silent_codes'>
	/// 通信エラーのポップアップを表示しないエラーコード配列
	/// </param>
    /// <param name='indicatorOn'>
    /// Indicatorのオンオフを指定
    /// </param>
    private void request(string api, Hashtable hash, System.Action<object> success, System.Func<IEnumerator> failed, ulong[] silent_codes, bool indicatorOn, bool is_maintenance){
        // For example, api "user/info" becomes the selected base, then "/user/info".
        string url = URL + "/" + api;
        // Each AddCount here is matched by the SubCount at the start of the reply handler.
        if (indicatorOn) {
            Loading.AddCount();
        }
		// hash must not be null, since ContainsKey would throw. The caller's Hashtable itself gets
		// the extra "ulh" entry, and only when it carries "usr_user_id".
		if (hash.ContainsKey("usr_user_id")) {
			hash["ulh"] = Global.user.loginHash;
		}

		Server.Request( 
		    url,
		    hash, 
		    (uint procCode) => {
		    },
		    (WWW www) => { 
                if (indicatorOn) { Loading.SubCount(); }    // indicatorローディングが存在したら一つ減らす
				
                // A parse exception and a non-object JSON root (for example an array) both end up
                // as null and take the parse-failure path. On that path neither callback is
                // called.
                Dictionary<string, object> json = null;
                try {
	                json = Json.Deserialize(www.text) as Dictionary<string, object>;
                }
                catch {
                    json = null;
                }
                if (json == null) {   // パースエラー
                    StartCoroutine( parseFailed(www.text) );
                    return;
                }
                DataBase data = new DataBase(json);
                // These statics are shared state that the next reply replaces. Code that reads
                // them later, such as the code_status checks in apiFailed's delegates, sees the
                // newest reply.
                master_version = data.getValue<uint>("master_version");
                code = data.getValue<uint>("code");
                code_message = data.getValue<string>("code_message");
                code_status = data.getValue<uint>("code_status");
                maintenance = data.getValue<uint>("maintenance");
                download_flag = data.getValue<byte>("download_flag");
                debug_error_text = data.getValue<string>("debug_error_text");
                result = data.getValue<object>("result");
                // Checks run in a fixed order, and each return skips the rest. For example,
                // maintenance=1 with code=5 shows only the maintenance flow, and neither success
                // nor failed is called.
                if (maintenance != 0 && !is_maintenance) {    // メンテナンス
                    StartCoroutine( appMaintenance(result) );
                    return;
                }
                if (download_flag != 0) {   // ダウンロードを促す
                    StartCoroutine( appDownload() );
                    return;
                }
                // success is called only when code is 0. It gets the "result" value, which is read
                // again from the parsed data.
                if (code != 0) {    // APIエラー
                    StartCoroutine( apiFailed(code, code_message + "\n" + debug_error_text, failed, silent_codes, result) );
                }
                else if (success != null) {    // API成功
                    success(data.getValue<object>("result"));
                }
		    },
		    wwwFailed,
		    true,
		    1,
		    true,
		    "api"
		);
	}
	
    /// <summary>
    /// Shows a fixed retry message and waits for OK. The err text is not displayed.
    /// </summary>
    private IEnumerator wwwFailed(string err) {
        yield return StartCoroutine( alert("通信に失敗しました。\nリトライします。") );
    }

    /// <summary>
    /// The code parameter hides the static code property inside this method, but code_status in the
    /// delegates below is still the static one.
    /// </summary>
    private IEnumerator apiFailed(ulong code, string msg, System.Func<IEnumerator> failed, ulong[] silent_codes, object result) {
        bool silent = false;
        // silent_codes only suppresses this first popup. Codes 50, 1100 and 1300 still show their
        // own alert below, so a non-silent 50 shows the same message twice.
        if (silent_codes != null && System.Array.IndexOf(silent_codes, code) >= 0) {
            silent = true;
        }
        if (!silent) {
            // On the Develop server the message gets a "code: N" line in front, for example "code:
            // 12\n" plus the message.
            yield return StartCoroutine( alert((Global.server_cd == Priratix.ServerCd.Develop ? "code: " + code.ToString() + "\n" : string.Empty) + msg) );
        }
        // Codes 90 and 91 open the store URL taken from the reply's result. The failed callback is
        // not run for them.
        if (code == 90 || code == 91) {    // アプリバージョンアップ
            DataBase data = new DataBase(result);
            StartCoroutine( appUpdated(0, msg, data) );
        }
        else if (code == 50) { // シリアルキーの有効期限切れ
			StartCoroutine( alert(msg, delegate() {
	            // code_status is read when the user taps OK. Only the value 2 closes the menu and
	            // returns to the Title scene.
	            if (code_status == 2) {
	                if (SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
	                    SingletonMonoBehaviour<MenuUIRoot>.Instance.Exit(0.0f);
	                }
	                App.LoadLevel("Title");
	            }
	        }) );
		}
		else if (code == 1100) { // イベント前
			StartCoroutine( alert(msg, delegate() {
	            if (code_status == 2) {
	                if (SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
	                    SingletonMonoBehaviour<MenuUIRoot>.Instance.Exit(0.0f);
	                }
	                App.LoadLevel("Title");
	            }
	        }) );
		}
		else if (code == 1300) { // イベント後
			StartCoroutine( alert(msg, delegate() {
	            if (code_status == 2) {
	                if (SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
	                    SingletonMonoBehaviour<MenuUIRoot>.Instance.Exit(0.0f);
	                }
	                App.LoadLevel("Title");
	            }
	        }) );
        }
        else if (failed != null) {
            yield return StartCoroutine( failed() );
        }
    }

    /// <summary>
    /// Shows the raw response text as the alert message.
    /// </summary>
    private IEnumerator parseFailed(string error) {
        yield return StartCoroutine( alert(error) );
    }

    private IEnumerator appUpdated(ulong code, string msg, DataBase data) {
        string market_url = data.getValue<string>("market_url");
        App.OpenURL(market_url);
        yield break;
    }

    /// <summary>
    /// The result object is stored in Global.maintenance_data before the Maintenance scene loads,
    /// so that scene can read it after the switch.
    /// </summary>
    private IEnumerator appMaintenance(object data) {
        StartCoroutine( alert("ただ今メンテナンス中です。\nしばらくお待ちください。", delegate() {
            if (SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
                SingletonMonoBehaviour<MenuUIRoot>.Instance.Exit(0.0f);
            }
            Global.maintenance_data = data;
            App.LoadLevel("Maintenance");
        }) );
        yield break;
    }

    private IEnumerator appDownload() {
        StartCoroutine( alert("新しいダウンロードデータがあります。\nダウンロードを開始します。", delegate() {
            // The screen fades to black before the menu exits and GetUpdate loads.
            Fade.Out(0.0f, Color.black);
			
            if (SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
                SingletonMonoBehaviour<MenuUIRoot>.Instance.Exit(0.0f);
            }
            App.LoadLevel("GetUpdate");
        }) );
        yield break;
    }

	/// <summary>
	/// Waits for any open PopupAlert to close, shows an OK popup, then waits for the tap before
	/// calling callback. This keeps Api popups from stacking.
	/// </summary>
	private IEnumerator alert(string message, System.Action callback = null) {
        bool isok = false;
        while(PopupAlert.isAlert) {
            yield return null;
        }
		PopupAlert.CreateOk("注意", message, delegate( int idx ) {
		    isok = true;
		});
        while(!isok) {
            yield return null;
        }
		if (callback != null) {
			callback();
		}
	}

	/// <summary>
	/// Webviewのフルパスを返す
	/// </summary>
	/// <returns>The W base URL.</returns>
	public static string GetWebviewURL(string url){
		System.Text.StringBuilder str = new System.Text.StringBuilder();
		str.Append( URL );
		str.Append( "/" );
		str.Append( url );
		return str.ToString();
	}
}
