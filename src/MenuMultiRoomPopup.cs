/*
 * Room popup: InitPop sets the quest name and the OK callback, starts a dot animation and opens;
 * OnOk runs the callback before closing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuMultiRoomPopup : Popup
{
	[SerializeField]
	UILabel questName;

	[SerializeField]
	UILabel label;

	System.Action callBack;

	public void Open()
	{
		OnOpen();
	}

	public void InitPop(string _name, System.Action _call )
	{
		root.gameObject.SetActive(false);

		questName.text = _name;
		callBack = _call;
		StartCoroutine("Loading");

		OnOpen();
	}

	public void OnOk()
	{
		if(callBack != null )
		{
			callBack();
		}

		OnClose();
	}

	IEnumerator Loading()
	{
		label.text = string.Empty;
		int cnt = 0;
		// Adds a dot every 0.2 seconds; after the third dot it waits 0.2 plus 1.5 seconds, clears
		// and starts over, ending only with the coroutine.
		while(true)
		{
			yield return new WaitForSeconds(0.2f);
			if( cnt >= 3 )
			{
				yield return new WaitForSeconds(1.5f);
				label.text = string.Empty;
				cnt = 0;
			}
			else
			{
				label.text += ".  ";
				cnt ++;
			}
		}
	}
}
