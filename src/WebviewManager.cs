/*
 * Singleton that owns one UtilWebView: Create instantiates it from Resources, LoadUrl and
 * DirectLoadUrl add parameters and load a page, and Delete destroys it. While a view exists,
 * Update polls WebMediator for one message per frame and MessagePros dispatches it by path, mostly
 * switching menus through MenuUIRoot and then deleting the view. The callback given to Create
 * receives each message that reaches the end of MessagePros, and null on Delete. Any exception
 * while handling a message hides the webview.
 */
using UnityEngine;
using System;
using System.Collections;

public class WebviewManager : SingletonMonoBehaviour<WebviewManager>
{
	public UtilWebView webview;
	private Action<WebMediatorMessage> messageProsCallback;

	void Awake()
	{
		// isInstance is read before base.Awake so the fields are cleared only when this call is
		// the one that establishes the instance.
		var oldInstance = isInstance;
		base.Awake();
		if (!oldInstance && isInstance) {
			webview = null;
			messageProsCallback = null;
		}
	}
	
	public void Create(string _text, Action<WebMediatorMessage> callback = null, Action endcallBack = null)
    {
        // The default corners span -320 to 320 horizontally and 390 to -390 vertically.
        var topPosition = new Vector3(-320f, 390f);
        var bottomPosition = new Vector3(320f, -390f);

        string text = _text;
        Create(topPosition, bottomPosition, text, callback, endcallBack);
    }

	public void Create(Vector3 topTra,Vector3 bottomTra, string _text, Action<WebMediatorMessage> callback = null, Action endcall = null )
	{
		messageProsCallback = callback;
		// A new view is made when none is held or whenever a MenuUIRoot exists; otherwise the
		// current one is kept, though the callback is replaced either way.
		if(webview == null || SingletonMonoBehaviour<MenuUIRoot>.isInstance ) 
		{
			UtilWebView utilWebview = Resources.Load("Menu/Webview", typeof(UtilWebView)) as UtilWebView;
			webview = (UtilWebView)Instantiate(utilWebview);
			webview.Initialize(GetComponent<Camera>(), topTra, bottomTra, endcall, _text);  
		}
	}
	
	public void Delete()
	{

		// The callback hears null before the view is destroyed, and it stays registered
		// afterwards.
		if(messageProsCallback != null)
			messageProsCallback(null);
		
		if(webview != null) 
		{
			Destroy(webview.gameObject);
			webview = null;
		}
	}
	
	public void LoadUrl(string url, Hashtable hash = null)
	{
		if(hash == null) hash = new Hashtable();

		// LoadUrl passes the url through Api.GetWebviewURL, while DirectLoadUrl uses it as given;
		// both need Create to have set webview first.
		string URL = Api.GetWebviewURL(url);
		
		string ParamURL = Server.WebParameterAdd(URL, hash);
		
		webview.LoadUrl(ParamURL);
	}
	
	public void DirectLoadUrl(string url, Hashtable hash = null)
	{
		if(hash == null) hash = new Hashtable();
		
		string ParamURL = Server.WebParameterAdd(url, hash);
		webview.LoadUrl(ParamURL);
		Debug.Log("----------"+ParamURL);
	}
	


	void Update()
	{
		if(webview == null)
		{
			return;
		}
		
		// At most one message is handled per frame.
		WebMediatorMessage message = WebMediator.PollMessage();
		if(message != null)
		{
			MessagePros(message);
		}
	}
	
	void MessagePros(WebMediatorMessage message)
	{
		try
		{
		// The whole-path cases run first; the path is then split and tested again by its first
		// segment, so both switches see every message.
		switch(message.path)
		{
		case "/open_URL":
			if(message.args.ContainsKey("URL"))
			{
				string url = message.args["URL"].ToString();
				Application.OpenURL(url);
			}
			break;
		case "/premium":
		case "/friend":
			// Without a MenuUIRoot the method returns here, so the callback at the end is skipped.
			if (!SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
				return;
			}
			SingletonMonoBehaviour<MenuUIRoot>.Instance.ChangeMenu("friend");
			Delete();
			break;
		case "/buyore":
			if (!SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
				return;
			}
			SingletonMonoBehaviour<MenuUIRoot>.Instance.ChangeMenu("buyore");
			Delete();
			break;
        case "/multi_event":
            if (!SingletonMonoBehaviour<MenuUIRoot>.isInstance)
            {
                return;
            }
            SingletonMonoBehaviour<MenuUIRoot>.Instance.ChangeMenu("multi_event");
            Delete();
            break;
		case "/se_decide":
			SoundManager.PlaySE(6);
			break;
		case "/se_back_cancel":
			SoundManager.PlaySE(7);
			break;		
		case "/se_play":
			if(message.args.ContainsKey("se_number"))
			{
				// A non-numeric se_number makes uint.Parse throw, and the catch turns that into
				// hiding the webview.
				uint number = uint.Parse(message.args["se_number"].ToString());
				SoundManager.PlaySE(number);
			}
			break;
		}
				
		// For example "/gacha/12" splits into "", "gacha" and "12", so strList[1] is the first
		// segment and strList[2] its argument.
		string[] strList = message.path.Split(new char[] {'/'}); // 送られてきたパスを/区切りで
		if(strList.Length >= 2 && !string.IsNullOrEmpty(strList[1]))
		{
			switch(strList[1])
			{
			case "set_title":
				// "/set_title" with no third segment throws here and hides the webview.
				webview.UpdateTitle(strList[2]);
				break;
			case "quest_multi_host":
				if (!SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
					return;
				}
				// The menu change and Delete run inside the NextScene callback, not at once.
				SingletonMonoBehaviour<MenuUIRoot>.Instance.global.NextScene(() => {
					SingletonMonoBehaviour<MenuUIRoot>.Instance.ChangeMenu("multi_romal");
					Delete();
				});
                break;
			
			case "quest_multi_guest":
				if (!SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
					return;
				}
				SingletonMonoBehaviour<MenuUIRoot>.Instance.global.NextScene(() => {
					SingletonMonoBehaviour<MenuUIRoot>.Instance.ChangeMenu("multi_romal");
					Delete();
				});
                break;
			
			case "guardian_rainforce":
				if (!SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
					return;
				}
				SingletonMonoBehaviour<MenuUIRoot>.Instance.global.NextScene(() => {
					SingletonMonoBehaviour<MenuUIRoot>.Instance.ChangeMenu("guardian_rainforce");
					Delete();
				});
                break;
			
			case "guardian_evolution":
				if (!SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
					return;
				}
				SingletonMonoBehaviour<MenuUIRoot>.Instance.global.NextScene(() => {
					SingletonMonoBehaviour<MenuUIRoot>.Instance.ChangeMenu("guardian_evolution");
					Delete();
				});
                break;
			
			case "quest_single":
				if (!SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
					return;
				}
				SingletonMonoBehaviour<MenuUIRoot>.Instance.global.NextScene(() => {
					SingletonMonoBehaviour<MenuUIRoot>.Instance.ChangeMenu("single_normal");
					Delete();
				});
                break;
			
			case "event_single":
				if (!SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
					return;
				}
				SingletonMonoBehaviour<MenuUIRoot>.Instance.global.NextScene(() => {
					SingletonMonoBehaviour<MenuUIRoot>.Instance.ChangeMenu("single_event");
					Delete();
				});
                break;
			
			case "quest_multi":
				if (!SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
					return;
				}
				SingletonMonoBehaviour<MenuUIRoot>.Instance.global.NextScene(() => {
					SingletonMonoBehaviour<MenuUIRoot>.Instance.ChangeMenu("multi_romal");
					Delete();
				});
                break;
			case "gacha":
				if (!SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
					return;
				}
				SingletonMonoBehaviour<MenuUIRoot>.Instance.global.NextScene(() => {
					Hashtable sendDataHashtable = new Hashtable();
					
					if(strList.Length >= 3 && !string.IsNullOrEmpty(strList[2]))
					{
						// The gacha id is optional; without it the gacha menu gets an empty table.
						sendDataHashtable["mst_gacha_id"] = strList[2];
					}
					
					SingletonMonoBehaviour<MenuUIRoot>.Instance.ChangeMenu("gacha", sendDataHashtable);
                    Delete();
                }); 
                break;
			case "kingdom":
				if (!SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
					return;
				}
				SingletonMonoBehaviour<MenuUIRoot>.Instance.global.NextScene(() => {
					SingletonMonoBehaviour<MenuUIRoot>.Instance.ChangeMenu("kingdom");
					Delete();
				});
                break;
			case "present_box":
				if (!SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
					return;
				}
				SingletonMonoBehaviour<MenuUIRoot>.Instance.global.NextScene(() => {
					Hashtable hashtable = new Hashtable();
					
					if(strList.Length >= 3 && !string.IsNullOrEmpty(strList[2]))
					{
						// Two dash-separated numbers are expected: "3-10" gives an unread count of
						// 3 and a total of 10.
						string[] split = strList[2].Split(new char[] {'-'});
						
						hashtable["present_unread_cnt"] = uint.Parse(split[0]);
						hashtable["present_cnt"] = uint.Parse(split[1]);
					}
					
					SingletonMonoBehaviour<MenuUIRoot>.Instance.ChangeMenu("present_box", hashtable);
                    Delete();
                });
                break;
			case "payment":
				if (!SingletonMonoBehaviour<MenuUIRoot>.isInstance) {
					return;
				}
				SingletonMonoBehaviour<MenuUIRoot>.Instance.global.NextScene(() => {
					SingletonMonoBehaviour<MenuUIRoot>.Instance.ChangeMenu("payment");
					Delete();
				});
                break;
			case "story":
				// The story id is stored before the menu exits and the Story level loads; the
				// callback set on Story clears it, fades to black and loads MenuMypage.
				SingletonMonoBehaviour<MenuUIRoot>.Instance.global.NextScene(() => {
					if(strList.Length >= 3 && !string.IsNullOrEmpty(strList[2]))
					{
						Global.storyId = strList[2];
						Story.SetCallback(() => { 
							Global.storyId = string.Empty;
							Fade.Out(0f, Color.black);
							App.LoadLevel("MenuMypage");
						});
						SingletonMonoBehaviour<MenuUIRoot>.Instance.Exit(0f);
						App.LoadLevel("Story");
					}
				});
				break;
				
			}
           

		}


		
		if(messageProsCallback != null)
			messageProsCallback(message);
		}
	catch
		{
			// メッセージが異常時はWebView消し
			WebMediator.Hide(true);
		}
	}
}
