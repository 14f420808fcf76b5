/*
 * Shows the jewel equipped on a guardian. An id of 0 shows the empty group. Otherwise the master
 * record fills the name and description, and a coroutine adds the frame and jewel textures to the
 * shared jewel atlas before pointing the icon at the jewel sprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Master;

/// <summary>
/// ガーディアン詳細 ジュエルステータス表示
/// </summary>
public class GuardianDetailJewel : MonoBehaviour {

	[SerializeField] private UISprite jewelIcon;
	[SerializeField] private UILabel jewelName;
	[SerializeField] private UILabel jewelDescription;
	[SerializeField] private GameObject EquipGroup;
	[SerializeField] private GameObject NoEquipGroup;

	private AtlasManager atlasMgr {
		get{ return SingletonMonoBehaviour<AtlasManager>.Instance; }
	}

	/// <summary>
	/// ジュエルの詳細を表示する
	/// </summary>
	/// <param name="_mst_jewel_id"></param>
	public void Setup(ulong _mst_jewel_id) {
		if(_mst_jewel_id == 0) {
			EquipGroup.SetActive(false);
			NoEquipGroup.SetActive(true);
			return;
		}

		// The master table is indexed by id; only the reserved id 0 is handled above.
		mst_jewel mstData = Global.master<mst_jewel>()[_mst_jewel_id];
		EquipGroup.SetActive(true);
		NoEquipGroup.SetActive(false);

		jewelName.text = mstData.jewel_name;
		jewelDescription.text = mstData.description;

		StartCoroutine(CreateJewelAtlas(mstData));
	}

	/// <summary>
	/// ジュエルのテクスチャをAtlasから取得する
	/// </summary>
	/// <param name="_jewelData">ジュエルのマスターデータ</param>
	/// <returns></returns>
	private IEnumerator CreateJewelAtlas(mst_jewel _jewelData) {
		if(_jewelData == null) {
			yield break;
		}

		// The frame sprite goes first so that the jewel's sprite name is at index 1, which the
		// icon reads below.
		List<string> itemName = new List<string>();
 		
		// 枠
		itemName.Add("box_list01");

		// ジュエル
		if(_jewelData != null) {
			string name = GuardiansUtil.GetTexJewelName(_jewelData.mst_jewel_id);
			if(!itemName.Contains(name)) {
				itemName.Add(name);
			}
		}

		atlasMgr.CreateJewelAtlas ("jewelAtlas");
		// Waits until the textures have been added before asking the atlas for the jewel sprite.
		yield return StartCoroutine (atlasMgr.AddTexJewelAtlas (itemName));
		jewelIcon.atlas = atlasMgr.jewelAtlas.GetAtlas(itemName[1]);
		jewelIcon.spriteName = itemName[1];
	}
}
