/*
 * Lists the entries that the previous menu passed under urawaza_data, and opens the play menu for
 * the tapped entry. The list stays empty if no data was passed. Each row is filled through the
 * callback given to menuList, which receives the row's index.
 */
using System;
using System.Collections.Generic;
using U = UtilMenu;
using Repository;
using System.Linq;

public class MenuUrawazaList : MenuBehaviour
{
    [UnityEngine.SerializeField]
	[UnityEngine.Header("---リスト用")]
    MenuList menuList;

    [UnityEngine.SerializeField]
    MenuUrawazaItem menuItem;

    List<Data_urawaza> m_dataList;

	void Awake()
    {
        base.Awake();
    }

	void Start()
    {
        base.Start();

        menuRoot.PushMenu(this);

        header = UtilText.GetText("Common_Urawaza");
		menuRoot.global.SetHeader(header);

		m_dataList = new List<Data_urawaza>();

		object _obj = menuRoot.LastData("urawaza_data");
		if (_obj != null)
		{
            m_dataList = _obj as List<Data_urawaza>;
		}

		menuList.Initialize(this,
			menuRoot.global.pointTop2,
			menuRoot.global.pointBottom2,
			menuItem,
			m_dataList.Count,
			(item, cnt) =>
			{
				// cnt is the row index into m_dataList, so the count passed above must match the
				// list size.
				item.Initialize(m_dataList[cnt], OnClickButton);
			}
			);
    }

    public void OnClickButton(Data_urawaza _data)
    {
        System.Collections.Hashtable _hash = new System.Collections.Hashtable();
        // Passes the single entry under the same key, which the play menu reads back with
        // LastData.
        _hash["urawaza_data"] = _data;
		
		menuRoot.LoadMenu("MenuUrawazaPlay", _hash);
	}
}
