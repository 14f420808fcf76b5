/*
 * Opens the help index page in the shared webview with a localized header, and deletes the webview
 * on disable if a manager instance still exists.
 */
using UnityEngine;

public class MenuWebPlayingManual : MonoBehaviour
{
	void OnDisable()
    {
		if( SingletonMonoBehaviour<WebviewManager>.isInstance ){
        	SingletonMonoBehaviour<WebviewManager>.Instance.Delete();
        }
	}

	public void CreateObject()
	{
		string header = Global.GetText("MenuHelp_ButtonLabel_PlayingManual");
		SingletonMonoBehaviour<WebviewManager>.Instance.Create (header, null);
		SingletonMonoBehaviour<WebviewManager>.Instance.LoadUrl ( Configuration.WEB_HELP_INDEX, null);
	}
}
