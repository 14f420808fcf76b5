/*
 * Shows one gacha's details in the shared webview: CreateObject sends the id as mst_gacha_id to
 * the gacha list page and passes the optional callback to Create. Disabling this component deletes
 * the webview if a manager instance exists.
 */
using UnityEngine;
using System.Collections;

public class MenuWebGachaList : MonoBehaviour
{
	void OnDisable()
    {
		if( SingletonMonoBehaviour<WebviewManager>.isInstance ){
        	SingletonMonoBehaviour<WebviewManager>.Instance.Delete();
        }
	}

	public void CreateObject( int id, System.Action callback = null)
	{
        string header = Global.GetText("Gacha_SummonsDetail");
		Hashtable data = new Hashtable();
		data.Add ("mst_gacha_id", id);
		SingletonMonoBehaviour<WebviewManager>.Instance.Create (header, null, callback);
		SingletonMonoBehaviour<WebviewManager>.Instance.LoadUrl (Configuration.WEB_GACHA_LIST,data);
	}
}
