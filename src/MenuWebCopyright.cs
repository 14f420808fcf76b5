using UnityEngine;

public class MenuWebCopyright : MonoBehaviour
{
	void OnDisable()
    {
		// Deleting the webview on disable keeps it from staying on screen after the menu closes.
		if( SingletonMonoBehaviour<WebviewManager>.isInstance ){
        	SingletonMonoBehaviour<WebviewManager>.Instance.Delete();
        }
	}

	public void CreateObject()
	{
		string headerText = "コピーライト";
		SingletonMonoBehaviour<WebviewManager>.Instance.Create (headerText, null);
		SingletonMonoBehaviour<WebviewManager>.Instance.LoadUrl (Configuration.WEB_COPYRIGHT );
	}
}
