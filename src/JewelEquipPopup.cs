/*
 * Shows a confirmation popup with a card before and after a jewel change, the jewel icon and a
 * formatted description. Setup is a coroutine: it first loads both cards' textures into the card
 * atlas, then builds the two card tiles one frame apart, fills in the icon and text, and opens the
 * popup. The OK and cancel buttons record the choice and close the popup; the callback receives
 * that choice only when closing finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JewelEquipPopup : Popup
{
	private MenuCardData beforeCard;
	private MenuCardData afterCard;

	[SerializeField, Header("---装備させるジュエル")] UISprite jewelIcon = null;

	[SerializeField, Header("---説明文")] UILabel description = null;
	[SerializeField, Header("---カードプレハブ")] private GameObject MenuCardPrefab;

	[SerializeField, Header("---プレハブの親にするオブジェクト")]
	private Transform rootParent = null;

	private System.Action<bool> buttonCallback;

	private bool isPushOk = false;

	private string[] readCardName = new string[2];

	private AtlasManager atlasMgr { get { return SingletonMonoBehaviour<AtlasManager>.Instance; } }

	private void OnDestroy()
	{
	}

	IEnumerator CreateCardAtlas(string[] _readCardName)
	{
		// Creates the atlas named "CardAtlas" and waits until both card textures are added, so the
		// GetAtlas calls in Setup can find them.
		atlasMgr.CreateCardAtlas("CardAtlas");
		yield return StartCoroutine(atlasMgr.AddTexCardAtlas(new List<string>(_readCardName)));
	}

	public IEnumerator Setup(Data_card _beforeCard, Data_card _afterCard, Data_jewel _jewelData, JewelAtlas _jewelAtlas, System.Action<bool> _buttonCallback)
	{
		readCardName[0] = GuardiansUtil.GetTexCardName(_beforeCard);
		readCardName[1] = GuardiansUtil.GetTexCardName(_afterCard);
		yield return StartCoroutine(CreateCardAtlas(readCardName));
		// Has to be set before the popup can close, since closeEnd calls it.
		buttonCallback = _buttonCallback;

		var go = Instantiate(MenuCardPrefab) as GameObject;
		if (go != null)
		{
			Util.Attach(rootParent, go.transform);
			// The before card sits at x -200 and the after card at x 200, both at y 130.
			go.transform.localPosition = new Vector3(-200.0f, 130.0f, 0.0f);

			beforeCard = go.GetComponent<MenuCardData>();
		}

		beforeCard.Init(_beforeCard, eSortType.Element, atlasMgr.cardAtlas.GetAtlas(readCardName[0]), readCardName[0], null, null, false);
		beforeCard.newSpriteEnable(false);
		beforeCard.SetJewelEquipIcon(true);
		beforeCard.SetJewelAtlas(_jewelAtlas, _beforeCard.mst_jewel_id);
		beforeCard.UpdateDepth(16);

		yield return null;
		go = null;

		go = Instantiate(MenuCardPrefab) as GameObject;
		if (go != null)
		{
			Util.Attach(rootParent, go.transform);
			go.transform.localPosition = new Vector3(200.0f, 130.0f, 0.0f);

			afterCard = go.GetComponent<MenuCardData>();
		}

		afterCard.Init(_afterCard, eSortType.Element, atlasMgr.cardAtlas.GetAtlas(readCardName[1]), readCardName[1], null, null, false);
		// The after card shows the equip icon only with a non-zero user jewel id, while the before
		// card always shows it.
		if (_afterCard.usr_user_jewel_id != 0)
		{
			afterCard.SetJewelEquipIcon(true);
		}
		else
		{
			afterCard.SetJewelEquipIcon(false);
		}

		afterCard.newSpriteEnable(false);
		afterCard.SetJewelAtlas(_jewelAtlas, _afterCard.mst_jewel_id);
		afterCard.UpdateDepth(16);

		yield return null;

		var str = GuardiansUtil.GetTexJewelName(_jewelData);
		jewelIcon.atlas = _jewelAtlas.GetAtlas(str);
		jewelIcon.spriteName = str;

		description.text = string.Format(UtilText.GetText("Guardian_JewelEquip_Change_Check"),
			_beforeCard.mst.card_name,
			_jewelData.mst.jewel_name,
			_afterCard.mst.card_name);

		OnOpen();
	}

	protected override void closeEnd()
	{
		base.closeEnd();
		// Runs after the base close handling, with the value last set by OnOkClicked or
		// OnCancelClicked.
		buttonCallback(isPushOk);
	}

	// ボタン押下
	public void OnOkClicked()
	{
		SoundManager.PlaySE(6);
		isPushOk = true;
		OnClose();
	}

	// キャンセル押下
	public void OnCancelClicked()
	{
		SoundManager.PlaySE(7);
		isPushOk = false;
		OnClose();
	}
}
