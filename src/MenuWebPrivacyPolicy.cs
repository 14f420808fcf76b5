/*
 * Opens the privacy policy page in the shared webview with a fixed header, and deletes the webview
 * on disable if a manager instance still exists.
 */
using UnityEngine;

public class MenuWebPrivacyPolicy : MonoBehaviour
{

	void OnDisable()
    {
		if( SingletonMonoBehaviour<WebviewManager>.isInstance ){
        	SingletonMonoBehaviour<WebviewManager>.Instance.Delete();
        }
	}

	public void CreateObject()
	{
		string headerText = "プライバシーポリシー";
		SingletonMonoBehaviour<WebviewManager>.Instance.Create (headerText,null);
		SingletonMonoBehaviour<WebviewManager>.Instance.LoadUrl(Configuration.WEB_PRIVACY_POLICY);
	}
}
