/*
 * Shows the first-clear reward of a quest result as a single row with a name, a count and an icon,
 * then runs an optional callback when closed. Open sets the title and message, resets
 * widgetMaterial to zero height, lets SetFirstReward grow it by the reward row's height, anchors
 * it to that height, raises the panel ten steps above the global panel and opens. The icon takes
 * one of three forms chosen by the reward's present code.
 */
using UnityEngine;

public class MenuFirstRewardPopup : Popup
{
	#region Fields
	private const int BASE_BG_HEIGHT = 650;
	
	[SerializeField,Header("---初回報酬確認画面 背景Sprite")] 
	private UISprite spriteBg;
	
	[SerializeField,Header("---初回報酬確認画面 タイトル用Label")] 
	private UILabel labelTitle;

	[SerializeField,Header("---初回報酬確認画面 メッセージ用Label")] 
	private UILabel message;
	
	[SerializeField,Header("---初回報酬確認画面 必要素材Widget")] 
	private UIWidget widgetMaterial;
	
	[SerializeField,Header("---初回報酬確認画面 入手素材")] 
	private FirstReward firstReward;

	[SerializeField,Header("---カードデータオブジェクト")] 
	private GameObject cardDataPrefab;
	
	[SerializeField,Header("---カードデータオブジェクトの親")] 
	private GameObject cardDataPrefabParent;
	
	private string spriteName;

	private MultiAtlas multiAtlas;

	private Data_quest_result result;

	private MenuCardData cardData;

	private GameObject obj;

	private UIAtlas cardAtlas;

	private System.Action callback;

	/// <summary>
	/// Groups the widgets of one reward row so they can be set in the Inspector.
	/// </summary>
	[System.Serializable]
	private class FirstReward
	{
		public UIWidget widgetRoot;
		public UISprite spriteRewardIcon;
		public UILabel labelMaterialName;
		public UILabel labelNum;
	}
	#endregion
	
	#region Built-in Fanctions
	private void Start()
	{
	}

	private void Update()
	{
	}
	#endregion

	#region Custom Fanctions
	public void Open()
	{
		OnOpen();
	}

	/// <summary>
	/// Example: a reward row 120 high leaves widgetMaterial 120 high with its bottom anchor at
	/// -120; with no reward both stay at 0.
	/// </summary>
	public void Open(string title, Data_quest_result resultData, MultiAtlas multiAtlas, System.Action call = null)
	{
		this.multiAtlas = multiAtlas;
		this.callback = call;

		//タイトル
		labelTitle.text = title;
		message.text = Global.GetText("PopUp_FirstReward_Receive");
		
		widgetMaterial.height = 0;
		
		SetFirstReward(firstReward, resultData);
		
		widgetMaterial.topAnchor.absolute = 0;
		widgetMaterial.bottomAnchor.absolute = -widgetMaterial.height;
		GetComponent<UIPanel>().depth = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.panel.depth + 10;
		
		OnOpen();
	}

	/// <summary>
	/// Returns false and leaves the row untouched when there is no result or the count is zero;
	/// Open ignores the return value.
	/// </summary>
	private bool SetFirstReward(FirstReward reward, Data_quest_result resultData)
	{
		if(resultData != null && resultData.quest_reward_data.present_count > 0)
		{
			reward.widgetRoot.gameObject.SetActive(true);
			//個数とアイテム名
			GuardiansUtil.SetLabelM(reward.labelMaterialName, resultData.quest_reward_data.present_name.ToString());
			GuardiansUtil.SetLabelM(reward.labelNum, resultData.quest_reward_data.present_count.ToString());
			widgetMaterial.height += reward.widgetRoot.height;
			
			widgetMaterial.topAnchor.absolute = 0;
			widgetMaterial.bottomAnchor.absolute = -widgetMaterial.height;
			
			//アイテム画像
			//カード
			if(resultData.quest_reward_data.present_cd == 1) {
				reward.spriteRewardIcon.width = 108;
				reward.spriteRewardIcon.height = 136;
				
				obj = (GameObject)GameObject.Instantiate(cardDataPrefab);
				Util.Attach(cardDataPrefabParent, obj);
				cardData = obj.GetComponent<MenuCardData>();
				
				spriteName = resultData.quest_reward_data.GetPresentTexItemName();
				cardAtlas = multiAtlas.GetAtlas(resultData.quest_reward_data.present_cd, spriteName);
				
				cardData.Init(resultData.quest_reward_data.present_id, eSortType.None, cardAtlas, spriteName, null, null, false);
				cardData.statusLabelEnable = false;
				cardData.raritySpriteEnable(false);
				cardData.newSpriteEnable(false);
				reward.spriteRewardIcon.enabled = false;
				
				//アイテム
			} else if(resultData.quest_reward_data.present_cd == 2) {
				reward.spriteRewardIcon.width = 64;
				reward.spriteRewardIcon.height = 64;
				spriteName = resultData.quest_reward_data.GetPresentTexItemName();
				reward.spriteRewardIcon.atlas = multiAtlas.GetAtlas(resultData.quest_reward_data.present_cd, spriteName);
				reward.spriteRewardIcon.spriteName = spriteName;
				
				//眷属
			} else {
				// Other codes use a 96 by 96 sprite; only codes 3 and 4 switch its atlas, so any
				// other code keeps the sprite's current atlas.
				reward.spriteRewardIcon.width = 96;
				reward.spriteRewardIcon.height = 96;
				
				spriteName = resultData.quest_reward_data.GetPresentTexItemName();

				if(resultData.quest_reward_data.present_cd == 4 || resultData.quest_reward_data.present_cd == 3) {
					reward.spriteRewardIcon.atlas = multiAtlas.GetAtlas(resultData.quest_reward_data.present_cd, spriteName);
				}
				reward.spriteRewardIcon.spriteName = spriteName;
			}
			
			return true;
		}
		
		return false;
	}

	protected override void openEnd()
	{
	}
	
	/// <summary>
	/// Runs the callback from Open only after the close has finished.
	/// </summary>
	protected override void closeEnd()
	{
		if(null != this.callback){
			this.callback();
		}
	}

	public void OnClickedOk()
	{
		SoundManager.PlaySE(SoundManager.eSoundId.SE_006);
		OnClose();
	}
	#endregion
	}
