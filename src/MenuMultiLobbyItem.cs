/*
 * Shows one team entry in the multiplayer lobby: quest, host name, member count and rank go into
 * label templates by placeholder replacement, and a card prefab under parent shows the host
 * supporter's card. Clicking reports the team back to the lobby.
 */
using UnityEngine;

public class MenuMultiLobbyItem : MenuListItem {
	[SerializeField, Header("---カード生成用プレハブ")]
	GameObject cardDataPrefab;

	[SerializeField]
	Transform parent;
	[SerializeField]
	UILabel labelQuest;
	[SerializeField]
	UILabel labelName;
	[SerializeField]
	UILabel labelMember;
	[SerializeField]
	UILabel labelComment;
	[SerializeField]
	UILabel labelRank;

	MenuMultiLobby mLobby;
	Data_team mData;

	public void Initialize(MenuMultiLobby lobby, Data_team data, CardAtlas atlas)
	{
		mLobby = lobby;
		mData = data;


		Data_supporter supporter = mData.profile_data;
		labelQuest.text = mData.mstQuest.quest_name;
		// Replace works on the label's current text, so the placeholder must still be there; once
		// replaced, a later Initialize leaves the first value in place.
		labelName.text = labelName.text.Replace("%NAME%", supporter.user_name);
		labelMember.text = labelMember.text.Replace("%NUM%", mData.member_count.ToString());
		labelRank.text = labelRank.text.Replace("%RANK%", supporter.user_lv.ToString());
		labelComment.text = string.Empty;

		string name = GuardiansUtil.GetTexCardName (supporter.card_data.mst_card_id);

		GameObject card = Instantiate(cardDataPrefab) as GameObject;
		Util.Attach(parent, card.transform);
		MenuCardData cardData = card.GetComponent<MenuCardData>();
		cardData.Init(supporter.card_data, eSortType.Level, atlas.GetAtlas(name), name);
	}

	public void OnClicked()
	{
		SoundManager.PlaySE(6);
		if (null != mLobby)
		{
			mLobby.OnTeamClicked(mData);
		}
	}
}
