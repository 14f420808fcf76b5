/*
 * Builds and runs the battle item bar. The Initialize coroutine takes the quest's starting items,
 * or five empty slots when there are none, loads their icons into the item atlas and then spawns
 * one BattleItem per slot. Taps come back through OnClicked: the first tap on a slot selects it
 * and shows its description, and a second tap on the selected slot uses the item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleItemSelect : MonoBehaviour
{
	[SerializeField]
	BattleItem	itemPrefab;

	[SerializeField]
	UISprite	selectFrame;

	[SerializeField]
	UILabel		descText;

	BattleItem[]	mItemList;
	/// <summary>
	/// Index of the selected slot, -1 until the first tap.
	/// </summary>
	int				mSelected;

	void Awake()
	{
		selectFrame.gameObject.SetActive(false);
	}

	public IEnumerator Initialize()
	{
		// クエストスタートのアイテム情報
		List<Data_item> itemList = null;

		if (Global.quest_start != null)
		{
			itemList = Global.quest_start.item_list;
		}

		if (itemList == null)
		{
			itemList = new List<Data_item>();
			for (int cnt=0; cnt<5; ++cnt)
			{
				itemList.Add(null);
			}
		}

		// 必要なアトラス作成
		AtlasManager atlasMgr = SingletonMonoBehaviour<AtlasManager>.Instance;

		// アトラスリスト作成
		List<string> nameList = new List<string>();
		foreach (Data_item item in itemList)
		{
			if (item == null)
			{
				continue;
			}

			string name = GuardiansUtil.GetTexItemName(item.mst_item_id);
			nameList.Add(name);
		}

		// Itemやカードになかったマルチボタンで使用するTextureだけ追加.
		nameList.Add("box_list01");

		// アトラスがなければ作成.
		if (atlasMgr.itemAtlas == null)
		{
			atlasMgr.CreateItemAtlas();
		}

		// アトラス作成.
		yield return StartCoroutine(atlasMgr.AddTexItemAtlas(nameList));

		mSelected = -1;
		mItemList = new BattleItem[itemList.Count];
		for (int cnt=0; cnt<itemList.Count; ++cnt)
		{
			Data_item		data	= itemList[cnt];
			UIAtlas			atlas	= atlasMgr.itemAtlas.GetAtlas(GuardiansUtil.GetTexItemName(data));
			BattleItem		item	= Instantiate(itemPrefab) as BattleItem;
			// Empty slots get no callback, so they can never be selected or used.
			Action<int>		clicked = (data != null) ? OnClicked : null;

			// BattleItem.Initialize reads its slot index back from this name.
			item.name = "item_"+cnt;
			item.Initialize(atlas, data, clicked);

			Util.Attach(transform, item.transform);
			// Slots sit 100 units apart starting at x -140: slot 0 at -140, slot 4 at 260.
			item.transform.localPosition = new Vector3(-140+100*cnt, 0, 0);
			
			mItemList[cnt] = item;
		}
		itemPrefab.gameObject.SetActive(false);

	}

	void OnClicked(int idx)
	{
		BattlePlayer pl = BattlePlayerManager.Instance.myPlayer;

		if (idx == mSelected)
		{
			// A second tap on the selected slot uses the item only if its type allows it now and
			// the player is alive; otherwise the tap does nothing.
			if (!BattleItem.isUsable(mItemList[idx].mst))
			{
				return;
			}

			if (!pl.IsDead())
			{
				mItemList[idx].Use();
				SoundManager.PlaySE(1022);

				SingletonMonoBehaviour<BattleManager>.Instance.OnItemUseClicked();
			}
		}
		else
		{
			SetSelected(idx);
			SoundManager.PlaySE(5);
		}
	}

	// 選択変更
	void SetSelected(int idx)
	{
		mSelected = idx;
		selectFrame.transform.localPosition = mItemList[mSelected].transform.localPosition;
		if (!selectFrame.gameObject.activeSelf)
		{
			selectFrame.gameObject.SetActive(true);
		}
		// The name and description are joined by an ideographic space.
		descText.text = mItemList[idx].mst.item_name+"\u3000"+mItemList[idx].mst.item_desc;
	}

	// 指定されたアイテムのうち、リザルト時点で残存している値を反映する.
	public void ResumeItem(List<Data_item> useItemList)
	{
		for( int i = 0; i < mItemList.Length; ++i )
		{
			if( !mItemList[i].IsItem() )
			{
				continue;
			}

			// Every matching entry subtracts its count, so two entries with the same id both
			// apply.
			foreach( Data_item data in useItemList )
			{
				if( mItemList[i].mst.mst_item_id == data.mst_item_id )
				{
					mItemList[i].ResumeCount(data.count);
				}
			}
		}
	}

	public GameObject TutoGetItemHeal()
	{
		return mItemList[0].gameObject;
	}
}
