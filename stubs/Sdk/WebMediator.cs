// Stand-in for the WebMediator web view plugin (WebMediator, WebMediatorMessage): a web view with no display.
// LoadUrl remembers the url and prints "[webview] url". PollMessage gives null unless a test queued a page
// message with the TEST-ONLY WebMediator.StandInPostMessage (nothing in stubs or src calls it).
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

	// Test-only: a page message ("/open_URL", "/buyore"…) that the next PollMessage returns.
	public static void StandInPostMessage(string path, Hashtable args)
	{
		messages.Enqueue(new WebMediatorMessage(path, args));
	}
}
