/*
 * Displays one member slot in a multiplayer room and redraws it only when the member data changes.
 * Initialize compares the incoming MemberData with the stored copy through GetProperties. On a
 * change it shows either the member's card, name, rank, ready state, comment and host mark, or a
 * waiting placeholder for user id 0. A coroutine then sets the leader card and, if a jewel is
 * equipped, loads the jewel atlas first. SetStamp pops a stamp next to the slot, replacing any
 * earlier one, and the long press handler only logs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuMultiRoomMember : MenuListItem {

	public struct MemberData	
	{
		public ulong usr_user_id;
		public string user_name;
		public uint lv;
		public uint deck_no;
		public uint card_lv;
		public ulong[] mst_card_ids;
		public ulong[] mst_jewel_ids;
		public int ready;
		public bool isMaster;
		public string comment;
	};
	MemberData mData;
	public MemberData memData
	{
		get
		{
			return mData;
		}
	}

	[SerializeField]
	UILabel labelCard;
	[SerializeField]
	UILabel userName;
	[SerializeField]
	UILabel userRank;
	[SerializeField]
	UILabel labelStatus;
	[SerializeField]
	UISprite spriteStatus;
	[SerializeField]
	MenuCardData leaderCard;
	[SerializeField]
	GameObject host;

	[SerializeField]
	ButtonLongPressCheckScroll longPress;

	[SerializeField]
	UILabel comment;

	[SerializeField]
	GameObject InMemberObj;

	[SerializeField]
	GameObject WaitMemberObj;

	MenuMultiRoomStamp mStamp;

	void Awake()
	{
		// These defaults are the baseline GetProperties compares against before the first member
		// data arrives.
		mData.usr_user_id = 0;
		mData.user_name = string.Empty;
		mData.lv = 0;
		mData.deck_no = 0;
		mData.card_lv = 0;
		mData.mst_card_ids = null;
		mData.mst_jewel_ids = null;
		mData.ready = -2;
		mData.isMaster = false;
		mData.comment = string.Empty;
	}

	public bool Initialize(MemberData data, UIAtlas atlas)
	{
		// Returns false without redrawing when nothing compared has changed; an empty slot then
		// only has its card name reset to blank_card when needed.
		bool diff = GetProperties(data);
		if (diff == false)
		{
			if (mData.usr_user_id == 0ul)
			{
				if (leaderCard.CardSpriteName != "blank_card" ||
				    leaderCard.CardAtlas == null)
				{
					leaderCard.CardSpriteName = "blank_card";
				}
			}
			return false;
		}

		// Changed member data clears any stamp still shown.
		if(null != mStamp)
		{
			Destroy(mStamp.gameObject);
		}

		if (!InMemberObj.activeSelf)
		{
			InMemberObj.SetActive(true);
			WaitMemberObj.SetActive(false);
		}
		if ( mData.usr_user_id != 0ul )
		{
			// Only the first card id and first jewel id are read, so both arrays must hold at
			// least one entry for a real member.
			mst_card mstCard = Global.master<mst_card>()[mData.mst_card_ids[0]];
			labelCard.text = mstCard.card_name;
			// For the local user, name and rank come from the client's own user data instead of
			// the received values.
			userName.text = ((mData.usr_user_id != Global.user.id) ? mData.user_name : Global.user.name);
			userRank.text = ((mData.usr_user_id != Global.user.id) ? ("RANK　" + mData.lv) : ("RANK　" + SingletonMonoBehaviour<MenuUIRoot>.Instance.global.udata.lv.ToString()));
			// Any nonzero ready value, negatives included, shows the ready state.
			if (mData.ready != 0)
			{
				labelStatus.text = "準備完了";
				labelStatus.color = Color.white;
				labelStatus.effectColor = Color.gray;
				spriteStatus.spriteName = "mk_multi02";
			}
			else
			{
				labelStatus.text = "準備中";
				labelStatus.color = Color.black;
				labelStatus.effectColor = Color.white;
				spriteStatus.spriteName = "mk_multi01";
			}
			StartCoroutine(InitLeaderCard(mstCard, atlas, data.card_lv));
			comment.text = mData.comment;
			host.gameObject.SetActive(mData.isMaster);
		}
		else
		{
			InMemberObj.SetActive(false);
			WaitMemberObj.SetActive(true);
			StartCoroutine(InitLeaderCard(null, atlas, 1));
			comment.text = string.Empty;
			host.gameObject.SetActive(false);
		}

		// Long press is set up again on each redraw.
		longPress.Initalize();
		// 長クリック時callbackを指定。
		longPress.CheckLongPressInit( StartLongPress );

		return true;
	}

	IEnumerator InitLeaderCard(mst_card mstCard = null, UIAtlas atlas = null, uint _cardLv = 1)
	{
		if(null == leaderCard)
		{
			yield break;
		}
		if (mstCard != null)
		{
			leaderCard.Init(mstCard.mst_card_id, eSortType.Level, atlas, GuardiansUtil.GetTexCardName(mData.mst_card_ids[0]));
			leaderCard.SetCardLv(_cardLv);

			// A jewel id of 0 means no jewel, so only the equip icon is turned off.
			if (mData.mst_jewel_ids[0] != 0)
			{
				yield return StartCoroutine(CreateJewelAtlas(mData.mst_jewel_ids[0]));

				string jewelTexName = GuardiansUtil.GetTexJewelName(mData.mst_jewel_ids[0]);

				// Waits frame by frame until the shared jewel atlas exists before assigning from
				// it.
				while (SingletonMonoBehaviour<AtlasManager>.Instance.jewelAtlas == null)
					yield return null;
				leaderCard.jewelSprite.atlas = SingletonMonoBehaviour<AtlasManager>.Instance.jewelAtlas.GetAtlas(jewelTexName);
				leaderCard.jewelSprite.spriteName = jewelTexName;
				leaderCard.SetJewelEquipIcon(true);
				leaderCard.keySpriteEnable(false);
			}
			else
			{
				leaderCard.SetJewelEquipIcon(false);
			}
		}
		else
		{
			leaderCard.Init(0, eSortType.Level, atlas, "blank_card");
		}
	}

	/// <summary>
	/// ジュエルAtlas生成.
	/// </summary>
	IEnumerator CreateJewelAtlas(ulong jewelId)
	{
		string jewelTexName = GuardiansUtil.GetTexJewelName(jewelId);
		SingletonMonoBehaviour<AtlasManager>.Instance.CreateJewelAtlas("JewelAtlas");
		yield return StartCoroutine(SingletonMonoBehaviour<AtlasManager>.Instance.AddTexJewelAtlas(jewelTexName));
	}

	/// <summary>
	/// 自分自身のステータス,見た目との差分が出ているかどうか.
	/// </summary>
	/// <returns><c>true</c>, if properties was gotten, <c>false</c> otherwise.</returns>
	/// <param name="data">Data.</param>
	bool GetProperties(MemberData data)
	{
		// Compares name, id, level, deck, card level, ready and host flag; a change only in
		// comment, card ids or jewel ids does not count, and the struct is copied only on a
		// difference.
		bool diff = false;

		if ( !data.user_name.Equals(mData.user_name) ||
			data.usr_user_id != mData.usr_user_id ||
			data.lv != mData.lv ||
			data.deck_no != mData.deck_no ||
			data.card_lv != mData.card_lv ||
			data.ready != mData.ready ||
			data.isMaster != mData.isMaster)
		{
			mData = data;
			diff = true;
		}
		return diff;
	}

	public void StartLongPress()
	{
		if ( mData.usr_user_id != 0 )
		{
			Debug.Log("GardianLongTap");
		}
		else
		{
			Debug.Log("Faital Gardian");
		}
	}

	public void SetStamp(string stamp)
	{
		if(null != mStamp)
		{
			Destroy(mStamp.gameObject);
		}
		// The stamp sits 100 units left of the slot and handles its own loading and removal.
		Object prefab = Resources.Load<GameObject>("Menu/MenuMultiRoomStamp");
		mStamp = (Instantiate(prefab) as GameObject).GetComponent<MenuMultiRoomStamp>();
		Util.Attach(transform, mStamp.transform);
		mStamp.transform.localPosition = new Vector3(-100, 0, 0);
		mStamp.Initialize( stamp );
	}
}
