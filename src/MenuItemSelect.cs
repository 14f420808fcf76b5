/*
 * Builds a fixed grid of item slots, one per entry of itemTra, from a list of Data_item.
 * Initialize stores the list, the callback and the slot type, then starts CreateItem. CreateItem
 * destroys earlier slots, waits for CreateAtlas to load every needed item texture plus the
 * empty-box texture, then instantiates the prefab under each anchor. Clicks from any slot come
 * back through OnItemClicked to the stored callback, and ChangeSimple refits one slot in place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuItemSelect : MonoBehaviour {

	[SerializeField]
	private Transform[] itemTra;

	[SerializeField]
	GameObject itemPrefab;

	List<Data_item> dataItemList;

	private AtlasManager atlasMgr
	{
		get { return SingletonMonoBehaviour<AtlasManager>.Instance; }
	}

	System.Action<int> callBack;

	MenuItemData.eItemType itemType;

	List<MenuItemData> mitemList;
	public List<Data_item> dataList
	{
		get { return dataItemList; }
	}

	void Awake()
	{
	}
	
	void Start()
	{
	}

	void Update()
	{
	}

	void OnDestroy()
	{
	}

	public void Initialize(List<Data_item> _itemList, System.Action<int> changeCallback = null)
	{
		callBack = changeCallback;
		dataItemList = _itemList;
		itemType = MenuItemData.eItemType.Set;
		
		StartCoroutine(CreateItem());
	}
	
	public void Initialize(List<Data_item> _itemList, MenuItemData.eItemType _type ,System.Action<int> changeCallback = null)
	{
		callBack = changeCallback;
		dataItemList = _itemList;
		itemType = _type;
		
		StartCoroutine(CreateItem());

	}

	IEnumerator CreateItem()
	{
		if (mitemList != null)
		{
			for (int i = 0; i < mitemList.Count; i++)
			{
				Destroy(mitemList[i].gameObject);
			}
			mitemList = null;
		}

		mitemList = new List<MenuItemData>();

		yield return StartCoroutine(CreateAtlas());

		if (itemTra == null)
		{
			yield break;
		}

		for (int i = 0; i < itemTra.Length; ++i)
		{
			GameObject obj = Instantiate(itemPrefab) as GameObject;
			obj.SetActive(true);
			// MenuItemData parses the number after the underscore as its slot number, so the
			// callback receives the index into itemTra and dataItemList.
			obj.name = "item_" + i.ToString();
			Util.Attach(itemTra[i], obj.transform);
			MenuItemData itemData = obj.GetComponent<MenuItemData>();

			Data_item dItem = new Data_item();

			string name;
			if (dataItemList != null)
			{
				if (dataItemList.Count > i && dataItemList[i] != null)
				{
					dItem = dataItemList[i];
					name = GuardiansUtil.GetTexItemName(dItem);
				}
				else
				{
					// Anchors beyond the list or with a null entry get an empty slot showing the
					// box_list01 sprite.
					dItem = null;
					name = "box_list01";
				}
			}
			else
			{
				dItem = null;
				name = "box_list01";
			}

			UIAtlas atlas = atlasMgr.itemAtlas.GetAtlas(name);
			// With a null parent transform and no pressed callback, a long press here shows no
			// description; only clicks reach OnItemClicked.
			itemData.Initialize(atlas, dItem, itemType, null, OnItemClicked);
			mitemList.Add(itemData);
		}
	}

	public void ChangeSimple(int _ID ,Data_item item)
	{
		string name = null;
		if (item == null)
		{
			name = "box_list01";
		}
		else
		{
			name = GuardiansUtil.GetTexItemName(item);
		}
		UIAtlas _atlas = atlasMgr.itemAtlas.GetAtlas(name);

		// _ID indexes the slots made by CreateItem, so CreateItem must have finished and _ID must
		// be below the itemTra count.
		mitemList[_ID].Initialize(_atlas, item, itemType, null, OnItemClicked);
	}

	/// <summary>
	/// アトラスを追加.
	/// </summary>
	/// <returns>The atlas.</returns>
	IEnumerator CreateAtlas()
	{
		// box_list01 always comes first, and duplicates are skipped, so each texture is requested
		// once.
		List<string> itemName = new List<string>();
		itemName.Add("box_list01");
		if (dataItemList != null)
		{
			foreach (Data_item item in dataItemList)
			{
				if (item == null)
				{
					continue;
				}

				string name = GuardiansUtil.GetTexItemName(item);

				if (!itemName.Contains(name))
				{
					itemName.Add(name);
				}
			}
		}

		//複数アイテム追加Atlas生成
		atlasMgr.CreateItemAtlas("ItemAtlas");
		yield return StartCoroutine(atlasMgr.AddTexItemAtlas(itemName));
	}

	public void OnItemClicked(int _ID)
	{
		if (callBack != null)
		{
			callBack(_ID);
		}

		if (itemType != MenuItemData.eItemType.Set)
		{
			return;
		}

	}

}
