/*
 * Builds the friend invitation URL, adds the server's web parameters with an empty table, and
 * opens it with App.OpenURL instead of the webview.
 */
using UnityEngine;
using System.Collections;

public class MenuWebFriendInvitation : MonoBehaviour {

	public void CreateObject()
	{
        string url = Api.GetWebviewURL(Configuration.WEB_FRIEND_INVITAION);
        string _url = Server.WebParameterAdd(url,new Hashtable());
        // Webview で表示するとボタンが効かなくなる不具合が発生している
        // コレの対応に時間がかかるようで(長期案件)仕方なくSafariを起動させます
        App.OpenURL(_url);


	}
}
