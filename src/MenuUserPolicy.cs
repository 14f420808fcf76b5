/*
 * Shows the terms of use by creating the shared webview with a fixed header and a relative path,
 * and deletes that webview whenever this component is disabled.
 */
using UnityEngine;

public class MenuUserPolicy : MonoBehaviour
{
	public GameObject obj;
	private GameObject webviewObj;

    void Start()
	{
	
	}

	void Update ()
	{
	}

	public void CreateObject()
	{
		string headerText = "利用規約";
		SingletonMonoBehaviour<WebviewManager>.Instance.Create (headerText, null);
		SingletonMonoBehaviour<WebviewManager>.Instance.LoadUrl ("web/contract/agreement");
	}

	void OnDisable()
	{
		SingletonMonoBehaviour<WebviewManager>.Instance.Delete ();
	}
}
