/*
 * Shows one jewel row in a list: icon, name, description and an equipped marker, and reports a
 * click with the jewel and its equipping card. Setup copies the given data into the row's own
 * instances, waits until the row is active, then starts a coroutine that sets the icon once an
 * atlas is available. UpdateData re-checks the equipped state against a dictionary keyed by user
 * jewel id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuardianJewelEquipList : MonoBehaviour
{
    [Header("---ジュエル画像")]
    [SerializeField]
    UISprite jewelIcon;

    [Header("---ジュエル名")]
    [SerializeField]
    UILabel jewelName;

    [SerializeField]
    [Header("---ジュエル説明文")]
    UILabel jewelDescription;

    [SerializeField]
    [Header("---装備アイコン")]
    GameObject equipGroup;

    /// <summary>
    /// Copies owned by this row, made with CopyFrom, which the click callback receives.
    /// </summary>
    Data_card	equipCard;
    Data_jewel	jewel;

    Action<Data_jewel, Data_card>	clickedCallback;

    bool isDestroy;

    void OnDestroy()
	{
		this.isDestroy = true;
	}

	/// <summary>
	/// With a null _jewelData, the jewel copied earlier stays in use.
	/// </summary>
	public IEnumerator Setup(Data_jewel _jewelData, Data_card _cardData, UIAtlas _jewelAtlas, Action<Data_jewel, Data_card> _clickedCallback)
    {
        if (_cardData != null)
        {
            this.equipCard = new Data_card();
            this.equipCard.CopyFrom(_cardData);
            equipGroup.SetActive(true);
        }
        else
        {
            equipGroup.SetActive(false);
            this.equipCard = null;
        }

        if (_jewelData != null)
        {
            this.jewel = new Data_jewel();
            this.jewel.CopyFrom(_jewelData);
        }

        jewelName.text = jewel.mst.jewel_name;
        jewelDescription.text = jewel.mst.description;
        
        this.clickedCallback = _clickedCallback;

        // Unity cannot start a coroutine on an inactive GameObject, so this waits until the row
        // itself is active.
        while (!this.gameObject.activeSelf)
        {
            yield return null;
        }

        StartCoroutine(JewelAtlasSetupWait(_jewelAtlas));
    }

    public void UpdateData(Dictionary<ulong, Data_card> equipDic)
    {
        // The jewel counts as equipped only when its user jewel id is a key in the dictionary;
        // otherwise the marker is hidden.
        if (equipDic.ContainsKey(jewel.usr_user_jewel_id))
        {
            if (this.equipCard == null)
            {
                this.equipCard = new Data_card();
            }

            this.equipCard.CopyFrom(equipDic[jewel.usr_user_jewel_id]);
            this.equipGroup.SetActive(true);
        }
        else
        {
            this.equipGroup.SetActive(false);
            this.equipCard = null;
        }
    }

    IEnumerator JewelAtlasSetupWait(UIAtlas _jewelAtlas)
    {
        // An atlas not there yet is looked up again each frame, until the gem's texture is in the
        // jewel atlas.
        while (_jewelAtlas == null)
        {
            yield return null;
            _jewelAtlas = SingletonMonoBehaviour<AtlasManager>.Instance.jewelAtlas.GetAtlas(GuardiansUtil.GetTexJewelName(jewel));
        }
        // Stops if the row was destroyed during the wait, so the icon is left untouched.
        if (this.isDestroy == true)
        {
            yield break;
        }

        jewelIcon.atlas = _jewelAtlas;
        jewelIcon.spriteName = GuardiansUtil.GetTexJewelName(jewel);
    }
    
    public void OnClicked()
    {
        if (this.clickedCallback != null)
        {
            this.clickedCallback(this.jewel, this.equipCard);
        }
    }
}
