/*
 * Drives one item slot in the battle item bar. Initialize fills in the name, icon and capped count
 * from a Data_item and stores the click callback. Use spends one charge, runs the effect for the
 * item type and starts a recast countdown, which Update draws on the recast sprite. Use picks the
 * effect at runtime by sending the message OnEffectNN to this GameObject, where NN is item_type_cd
 * with at least two digits (1 gives OnEffect01, 101 gives OnEffect101), so the private OnEffect
 * methods are reached only by name. Each effect method applies healing or a timed state change,
 * then PlayEffect loads a visual effect prefab, caches it with its resource key and attaches an
 * instance to the player or the targeted enemy; OnDestroy releases that key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleItem : MonoBehaviour
{
	// ラベル系
	[SerializeField]
	UILabel			itemName;

	[SerializeField]
	UISprite		itemSprite;

	[SerializeField]
	UILabel			itemNum;

	[SerializeField]
	UISprite		itemRecast;

	// EventTrigger
	[HeaderAttribute("---タップ判定用")]		// Inspector表示用

	[SerializeField]
	UIEventTrigger	eventTriigger;

	// Delegate設定用
	Action<int>		mClickedCallback;

	// 参照すべきアイテム情報
	Data_item	mItem;

	// 残る回数
	uint		mItemCnt;

	// リキャスト経過時間
	float		mRecastTime;

	// 自分のid
	int			mMyId;

	// 使用したエフェクト.
	private UIAtlas						mAtlas;
	/// <summary>
	/// Resource key of the loaded effect prefab; 0 means nothing is loaded, which OnDestroy checks
	/// before unloading.
	/// </summary>
	private ulong 						mEffKey;
	/// <summary>
	/// Cached effect prefab; once set, later uses instantiate it again instead of loading it.
	/// </summary>
	private GameObject					mEffPrefab;

	public mst_item	mst { get { return mItem.mst; } }

	// Use this for initialization
	void Awake()
	{
		// The recast overlay starts hidden and is shown only while a recast is running.
		itemRecast.gameObject.SetActive(false);

		mEffKey = 0;
		mEffPrefab = null;
	}

	void Start()
	{
	}

	// Update is called once per frame
	void Update() 
	{
		if (itemRecast.gameObject.activeSelf)
		{
			// Counts down with battle delta time, clamped at 0, and the fill is the remaining
			// share: recast_timer 10 with 4 seconds left gives 0.4.
			mRecastTime = Mathf.Max(0, mRecastTime-BattleTimeManager.Instance.GetDeltaTime(true));
			itemRecast.fillAmount = mRecastTime/mItem.mst.recast_timer;

			if (mRecastTime <= 0.0f)
			{
				itemRecast.gameObject.SetActive(false);
				// This branch runs only while the overlay is active and hides it, so the sound
				// plays once per recast.
				SoundManager.PlaySE(1017);
			}
		}
	}

	void OnDestroy()
	{
		if (mEffKey != 0)
		{
			// Frees the effect resource loaded by PlayEffect, only when one was loaded.
			ResourcesLoad.Unload(mEffKey);
			mEffPrefab = null;
			mEffKey = 0;
		}
	}

	public void Initialize(UIAtlas atlas, Data_item item, Action<int> clicked=null)
	{
		mAtlas = atlas;

		// 表示用に使用するデータ
		mItem = item;

		mClickedCallback = clicked;
		// The slot index is read from the GameObject name after the first underscore;
		// BattleItemSelect names slots item_0, item_1 and so on, so item_3 yields 3, and a name
		// with no underscore throws here.
		mMyId = int.Parse(this.name.Split('_')[1]);

		if (mItem != null)
		{
			// 名前/画像/持っている数
			itemName.text = mItem.mst.item_name;
			itemSprite.atlas = mAtlas;
			itemSprite.spriteName = GuardiansUtil.GetTexItemName(mItem);
			mItemCnt = mItem.count;

			// carry_limit以上ある場合はcarry_limitのみ.
			if( mItem.mst.carry_limit != 0 && mItem.count > mItem.mst.carry_limit )
			{
				mItemCnt = mItem.mst.carry_limit;
			}
			itemNum.text = Global.GetText("ItemCountSign") + GuardiansUtil.GetItem(mItemCnt);
		}
		else
		{
			// アイテムデータがない場合は表示しない
			itemName.text = string.Empty;
			itemNum.text = string.Empty;
			itemSprite.atlas = null;
			itemSprite.spriteName = string.Empty;
		}

		// EventTriggers
		EventDelegate.Add(eventTriigger.onPress,	OnPress);
		EventDelegate.Add(eventTriigger.onRelease,	OnRelease);

		itemRecast.gameObject.SetActive(false);
	}

	// イベント受信.
	public void OnClicked()
	{
		// The callback is null for empty slots, so taps on them are ignored without sound.
		if (mClickedCallback != null)
		{
			SoundManager.PlaySE(5);
			mClickedCallback(mMyId);
		}
	}

	public void OnPress()
	{
	}

	public void OnRelease()
	{
	}

	// アイテムが使えるか.
	public static bool isUsable(mst_item item)
	{
		// Type 11 is usable only when the player's CheckChangeInState accepts the state held in
		// param1, types 41 to 43 need a targeted enemy, and every other type is always usable.
		switch (item.item_type_cd)
		{
			case 11:
				BattlePlayer pl = BattlePlayerManager.Instance.myPlayer;
				return pl.CheckChangeInState((BattleChangeInState.eChangeInState)item.param1);
				
	        case 41:
	        case 42:
	        case 43:
				return BattleEnemyManager.Instance.getTargetEnemy != null;
		}

		return true;
	}

	// 使用.
	public void Use()
	{
		// 残り使用可能回数が0.
		if (mItemCnt == 0)
		{
			// With no charges left there is no effect, no use record and no recast.
			return;
		}

		// 使用処理.
		this.gameObject.SendMessage("OnEffect"+mItem.mst.item_type_cd.ToString("00"), SendMessageOptions.DontRequireReceiver);

		// 消滅カウント減らす.
		SingletonMonoBehaviour<BattleManager>.Instance.use_item_list.AddUseItem(mItem.mst_item_id, 1);

		// カウント減らす.
		mItemCnt--;
		itemNum.text = Global.GetText("ItemCountSign") + mItemCnt.ToString();

		// リキャスト開始.
		mRecastTime = mItem.mst.recast_timer;
		// The recast restarts at the full recast_timer, and Update shrinks the fill from 1 to 0.
		itemRecast.gameObject.SetActive(true);
		itemRecast.fillAmount = 1.0f;
	}

	// 使用時の動作を関数化
	// 回復
	private void OnEffect01()
	{
		// Heals only the local player, by param1 HP.
		BattlePlayer pl = BattlePlayerManager.Instance.myPlayer;
		pl.RecoveryHP(mItem.mst.param1);

		PlayEffect("ef_use_item_01");
	}

	// 全体回復
	private void OnEffect02()
	{
		// マルチ対応.
		List<BattleBasePlayer> target_list = BattlePlayerManager.Instance.GetMultiTargets();
		// The local player is healed directly; team players are healed by sending a recovery
		// request with the same amount through BattleManager.photon.
		foreach( BattleBasePlayer target in target_list )
		{
			if( target is BattlePlayer )
			{
				BattlePlayer pl = target as BattlePlayer;
				pl.RecoveryHP(mItem.mst.param1);
			}
			else if( target is BattleTeamPlayer )
			{
				BattleTeamPlayer teamPl = target as BattleTeamPlayer;
				BattleManager.photon.SendPlayerCalcRecovery(teamPl.photon, mItem.mst.param1);
			}
		}

		PlayEffect("ef_use_item_01");
	}

	// 状態異常回復
	private void OnEffect11()
	{
		BattlePlayer pl = BattlePlayerManager.Instance.myPlayer;
		pl.RemoveChangeInState((BattleChangeInState.eChangeInState)mItem.mst.param1);

		PlayEffect("ef_use_item_02");
	}

	// 属性耐性upはturnが無い
	private void OnEffect21()
	{
		Dictionary<Configuration.eAttrCd, BattleChangeInState.eChangeInState> dict =
			new Dictionary<Configuration.eAttrCd, BattleChangeInState.eChangeInState>
			{
				{ Configuration.eAttrCd.Fire, BattleChangeInState.eChangeInState.ProtectFire },
				{ Configuration.eAttrCd.Water, BattleChangeInState.eChangeInState.ProtectWater },
				{ Configuration.eAttrCd.Wind, BattleChangeInState.eChangeInState.ProtectWind },
				{ Configuration.eAttrCd.Light, BattleChangeInState.eChangeInState.ProtectLight },
				{ Configuration.eAttrCd.Dark, BattleChangeInState.eChangeInState.ProtectDark }
				};
		
		// Finds the protection state whose attribute code equals param1; with no match,
		// FirstOrDefault yields a default pair whose Value is 0, which the check below treats as a
		// missing element.
		BattleChangeInState.eChangeInState state = dict.FirstOrDefault(p => (uint)p.Key == this.mst.param1).Value;

		if (state == 0)
		{
			Debug.Log(string.Format("Sample Missing Element_cd in OnEffect21 (BattleItem)."));
			return;
		}
		BattlePlayer pl = BattlePlayerManager.Instance.myPlayer;
		// The resistance value is 1 minus param2 percent, floored at 0, so param2 30 gives 0.7; it
		// lasts timer under the DamageCount rule.
		pl.AddChangeInState(state, BattleChangeInState.eLimitJudge.DamageCount, BattleChangeInState.eMakerState.Item, mst.timer, 0f, subPercent(mst.param2), new byte[]{0}, new byte[]{0});

		PlayEffect("ef_use_item_03");
	}

	// 攻防力upはattack/defense enemy_type=1/2
	private void OnEffect31()
	{
		BattlePlayer pl = BattlePlayerManager.Instance.myPlayer;
		// Attack up passes param1 as a float without percent conversion and lasts timer under the
		// ActionEndCount rule.
		pl.AddChangeInState(BattleChangeInState.eChangeInState.AtkUPMultiplication, BattleChangeInState.eLimitJudge.ActionEndCount, BattleChangeInState.eMakerState.Item, mst.timer, 0f, (float)mst.param1, new byte[]{0}, new byte[]{0});

		PlayEffect("ef_use_item_04");
	}

	private void OnEffect32()
	{
		BattlePlayer pl = BattlePlayerManager.Instance.myPlayer;
		pl.AddChangeInState(BattleChangeInState.eChangeInState.DefUPMultiplication, BattleChangeInState.eLimitJudge.DamageCount, BattleChangeInState.eMakerState.Item, mst.timer, 0f, (float)mst.param1, new byte[]{0}, new byte[]{0});

		PlayEffect("ef_use_item_04");
	}

	private void OnEffect33()
	{
		BattlePlayer pl = BattlePlayerManager.Instance.myPlayer;
		pl.AddChangeInState(BattleChangeInState.eChangeInState.SpdUPMultiplication, BattleChangeInState.eLimitJudge.ActionSeconds, BattleChangeInState.eMakerState.Item, (float)mst.timer, 0f, (float)mst.param1, new byte[]{0}, new byte[]{0});

		PlayEffect("ef_use_item_04");
	}

	// 敵攻防力DOWN
	private void OnEffect41()
	{
		// With no targeted enemy, nothing is applied and no effect plays.
		BattleEnemy target_enemy = BattleEnemyManager.Instance.getTargetEnemy;
		if (target_enemy == null)
		{
			return;
		}
		// Enemy attack is scaled by 1 minus param1 percent: param1 20 gives 0.8.
		target_enemy.AddChangeInState(BattleChangeInState.eChangeInState.AtkDownMultiplication, BattleChangeInState.eLimitJudge.ActionEndCount, BattleChangeInState.eMakerState.Item, mst.timer, 0f, subPercent(mst.param1), new byte[]{0}, new byte[]{0});

		PlayEffect("ef_use_item_04");
	}

	private void OnEffect42()
	{
		BattleEnemy target_enemy = BattleEnemyManager.Instance.getTargetEnemy;
		if (target_enemy == null)
		{
			return;
		}
		target_enemy.AddChangeInState(BattleChangeInState.eChangeInState.DefDownMultiplication, BattleChangeInState.eLimitJudge.DamageCount, BattleChangeInState.eMakerState.Item, mst.timer, 0f, subPercent(mst.param1), new byte[]{0}, new byte[]{0});

		PlayEffect("ef_use_item_04");
	}

	private void OnEffect43()
	{
		BattleEnemy target_enemy = BattleEnemyManager.Instance.getTargetEnemy;
		if (target_enemy == null)
		{
			return;
		}
		target_enemy.AddChangeInState(BattleChangeInState.eChangeInState.SpdDownMultiplication, BattleChangeInState.eLimitJudge.ActionSeconds, BattleChangeInState.eMakerState.Item, (float)mst.timer, 0f, subPercent(mst.param1), new byte[]{0}, new byte[]{0});

		PlayEffect("ef_use_item_04");
	}

	private void OnEffect81()
	{

	}

	private void OnEffect101()
	{

	}

	private void PlayEffect(string effName)
	{
		BattlePlayerManager pm = BattlePlayerManager.Instance;
		// The effect lands on the local player's waist unless the item type targets an enemy.
		Transform effectTarget = BattlePlayerManager.Instance.myPlayer.modelRootCtr.WaistTrans;

		switch (mst.item_type_cd)
		{
			case 41:
			case 42:
			case 43:
				BattleEnemy target = BattleEnemyManager.Instance.getTargetEnemy;
				if (target != null)
				{
					effectTarget = target.modelRootCtr.WaistTrans;
				}
				break;
		}

		if (null != mEffPrefab)
		{
			CreateEffect(effectTarget);
		}
		else
		{
			// The prefab loads asynchronously on BattlePlayerManager's coroutine runner; the
			// callback stores the key and the prefab so later uses and OnDestroy see them, then
			// spawns the effect on the target chosen before loading.
			pm.StartCoroutine(ResourcesLoad.LoadEffect(effName, (key, obj)=> {
				mEffKey = key;
				mEffPrefab = obj;
				
				CreateEffect(effectTarget);
				
			}));
		}
	}
	
	private void CreateEffect(Transform effectTarget)
	{
		GameObject effctObject = (GameObject)Instantiate(mEffPrefab);
		// Parents the new instance under the target transform.
		Util.Attach(effectTarget, effctObject.transform);
	}

	private static float addPercent(uint percent)
	{
		return 1.0f+((float)percent)/100.0f;
	}

	// 減らす計算は0以下にしない.
	private static float subPercent(uint percent)
	{
		// param1 30 gives 0.7; 150 gives 0 rather than -0.5.
		return Mathf.Max(0.0f, 1.0f-((float)percent)/100.0f);
	}

	// 指定回数分カウンタを減らす.
	public void ResumeCount(uint consumptionCount)
	{
		// Subtracts charges reported by BattleItemSelect.ResumeItem and refreshes the label.
		mItemCnt -= consumptionCount;
		itemNum.text = Global.GetText("ItemCountSign") + mItemCnt.ToString();
	}

	public bool IsItem()
	{
		if( mItem != null )
		{
			return true;
		}

		return false;
	}
}
