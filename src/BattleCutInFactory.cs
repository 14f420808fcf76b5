/*
 * Holds the scene's battle cut-ins as a singleton, hides them all on wake, and keeps a pool of
 * chain-count labels. Awake starts Initialize, whose body runs up to its only yield inside that
 * call, so the pool exists once Awake returns. Each rushNum call shows the count on the next
 * pooled label and draws it in front of all the others.
 */
using System;
using UnityEngine;

public class BattleCutInFactory : SingletonMonoBehaviour<BattleCutInFactory>
{
	[SerializeField]
	[Header("ラッシュ数カットインのプレファブ")]
	private BattleCutInRushNum rushNumPrefab;

	/// <summary>
	/// Twenty instances of rushNumPrefab, reused round-robin so up to twenty chain labels can be on
	/// screen at once.
	/// </summary>
	private BattleCutInRushNum[] rushNumObjects;

	/// <summary>
	/// Slot used by the latest rushNum call; it is advanced before use, so the first call shows
	/// slot 1 and the twentieth wraps to slot 0.
	/// </summary>
	private int rushNumIndex;

	[Header("ボス登場カットインのプレファブ")]
	public BattleCutInBossStart BossStartObject;

	[Header("アーマーブレイクカットインのプレファブ")]
	public BattleCutInArmorBreak ArmorBreakObject;

	[Header("バトルスタート バトルのカットインのプレファブ")]
	public BattleCutInBattleNo BattleNoObject;

	[Header("バトルスタート スタートのカットインのプレファブ")]
	public BattleCutInBattleStart BattleStartObject;

	[Header("ボスバトル　ワーニングのカットインのプレファブ")]
	public BattleCutInWarning WarningObject;

	[Header("ボスバトル　Fight for you lives!のカットインのプレファブ")]
	public BattleCutInFightFor FightFYLObject;

	[Header("ボススキルのカットインのプレファブ")]
	public BattleCutInBossSkill BossSkillObject;

	[Header("ゲームオーバーのカットインのプレファブ")]
	public BattleCutInGameover GameoverObject;

	[Header("ゲームクリアのカットインのプレファブ")]
	public BattleCutInClear ClearObject;

	[Header("各カットインの親とするトランスフォーム")]
	public Transform parentTrans;

	private void Awake()
	{
		base.Awake();
		base.StartCoroutine(this.Initialize());
	}

	public System.Collections.IEnumerator Initialize()
	{
		this.rushNumObjects = new BattleCutInRushNum[20];
		for (int i = 0; i < 20; i++)
		{
			this.rushNumObjects[i] = (BattleCutInRushNum)UnityEngine.Object.Instantiate(this.rushNumPrefab);
			this.rushNumObjects[i].Initialize();
			this.rushNumObjects[i].gameObject.SetActive(false);
			this.rushNumObjects[i].gameObject.transform.parent = this.parentTrans;
			this.rushNumObjects[i].gameObject.transform.localScale = Vector3.one;
		}
		this.BossStartObject.gameObject.SetActive(false);
		this.ArmorBreakObject.gameObject.SetActive(false);
		this.BattleNoObject.gameObject.SetActive(false);
		this.BattleStartObject.gameObject.SetActive(false);
		this.WarningObject.gameObject.SetActive(false);
		this.FightFYLObject.gameObject.SetActive(false);
		this.BossSkillObject.gameObject.SetActive(false);
		this.GameoverObject.gameObject.SetActive(false);
		this.ClearObject.gameObject.SetActive(false);
		this.BossSkillObject.Initialize();
		yield return null;
	}

	public void rushNum(int num)
	{
		this.rushNumIndex++;
		if (this.rushNumIndex >= this.rushNumObjects.Length)
		{
			this.rushNumIndex = 0;
		}
		this.rushNumObjects[this.rushNumIndex].disp(num);
		BattleCutInRushNum[] array = this.rushNumObjects;
		for (int i = 0; i < array.Length; i++)
		{
			BattleCutInRushNum battleCutInRushNum = array[i];
			// The newest label gets the front styling; every other label, hidden ones included,
			// gets the back look, which setMain undoes when that slot is reused.
			if (this.rushNumObjects[this.rushNumIndex] == battleCutInRushNum)
			{
				battleCutInRushNum.setMain();
			}
			else
			{
				battleCutInRushNum.setBack();
			}
		}
	}
}
