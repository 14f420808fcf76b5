// Stand-in for the WebMediator web view plugin (WebMediator, WebMediatorMessage): a web view with no display.
// LoadUrl remembers the url and prints "[webview] url". PollMessage gives null unless the user tapped a link
// in the page: the player's input `tap WebMediator.StandInPostMessage /path[?key=value&...]` (on the installed
// view) queues it.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WebMediatorMessage
{
	public string path;
	public Hashtable args;

	public WebMediatorMessage(string path, Hashtable args)
	{
		this.path = path;
		this.args = args ?? new Hashtable();
	}
}

public class WebMediator : MonoBehaviour
{
	private static WebMediator instance;
	private static readonly Queue<WebMediatorMessage> messages = new Queue<WebMediatorMessage>();

	public static WebMediator Instance { get { return instance; } }

	public static string url { get; private set; }
	public static bool visible { get; private set; }

	public static void Install()
	{
		if (instance != null) return;
		var go = new GameObject("WebMediator");
		DontDestroyOnLoad(go);
		instance = go.AddComponent<WebMediator>();
	}

	public static void SetClearCache() { }

	public static void Show() { visible = true; }

	public static void Hide(bool clear) { visible = false; }

	public static void LoadUrl(string url)
	{
		WebMediator.url = url;
		Debug.Log("[webview] " + url);
	}

	public static void SetMargin(int left, int top, int right, int bottom) { }

	public static void MakeTransparentWebViewBackground() { }

	public static WebMediatorMessage PollMessage()
	{
		return messages.Count > 0 ? messages.Dequeue() : null;
	}

	// A link tapped in the page ("/buyore", "/gacha/3", "/open_URL?URL=…"): the next PollMessage returns it.
	public void StandInPostMessage(string link)
	{
		var args = new Hashtable();
		string[] parts = link.Split('?');
		if (parts.Length > 1)
			foreach (string pair in parts[1].Split('&'))
				args[pair.Split('=')[0]] = pair.Substring(pair.IndexOf('=') + 1);
		messages.Enqueue(new WebMediatorMessage(parts[0], args));
	}
}
