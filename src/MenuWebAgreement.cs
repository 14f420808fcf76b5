/*
 * Opens the terms page from Configuration.WEB_AGREEMENT in the shared webview, and deletes the
 * webview on disable if a manager instance still exists.
 */
using UnityEngine;

public class MenuWebAgreement : MonoBehaviour
{
	void OnDisable()
    {
		if( SingletonMonoBehaviour<WebviewManager>.isInstance ){
        	SingletonMonoBehaviour<WebviewManager>.Instance.Delete();
        }
	}

	public void CreateObject()
	{
		string headerText = "利用規約";
		SingletonMonoBehaviour<WebviewManager>.Instance.Create (headerText, null);
		SingletonMonoBehaviour<WebviewManager>.Instance.LoadUrl(Configuration.WEB_AGREEMENT);
	}
}
