/*
 * Shows one entry of the present list. Initialize fills the title, date and "name × count" text,
 * the read or unread tint and the protection state from a Data_present, then chooses how to draw
 * the icon from present_cd. Card, jewel, material and item icons come from AtlasManager atlases in
 * the SetTexture coroutine, and a card also gets an instantiated card prefab under the icon
 * sprite. Ore and friend-point icons reuse the background sprite's atlas. A click marks the row
 * read through ItemOpen and reports listIndex to the owning MenuPresentBox.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuPresentItem : MenuListItem
{
    [SerializeField,Header("---New表示用ラベル")]
    private UILabel newLabel;

    [Header("---プレゼント詳細ラベル"),SerializeField]
    private UILabel messageLabel;

    [SerializeField,Header("---受け取り/削除 ラベル")]
    private UILabel actionLabel;

    [Header("---プレゼントタイトル"),SerializeField]
    private UILabel presentTitle;

    [Header("---プレゼントアイテムアイコン"),SerializeField]
    private UISprite presentItemSprite;

    [SerializeField]
    private UISprite presentItemBG;

    /// <summary>
    /// Only set when SetTexture instantiates a card prefab, so it stays null for every non-card
    /// present; ColorChange checks for null for that reason.
    /// </summary>
    private MenuCardData menuCardData;
    private Data_present dataPresent;

    [Header("---保護用UIToggle"),SerializeField]
    private UIToggle protectionIcon;
    [SerializeField]
    private UISprite protectionBg;

    [Header("---日時ラベル"),SerializeField]
    private UILabel dateLabel;

    [Header("---何日め"),SerializeField]
    private UILabel dayLabel;

    /// <summary>
    /// Owner given in Initialize; OnItemClicked skips the notification when it is null.
    /// </summary>
    private MenuPresentBox menuPresentBox;

    /// <summary>
    /// Index sent back to menuPresentBox on click; SetListIndex lets the owner renumber rows after
    /// the list changes.
    /// </summary>
    private int listIndex;
    public bool newLabelEnabled
    {
        set
        {
            newLabel.gameObject.SetActive(value);
        }
    }
    public bool isPresentItemSprite
    {
        set
        {
            presentItemSprite.enabled = value;
            presentItemBG.enabled = value;
        }
    }
    public Color presentItemColor
    {
        set
        {
            presentItemSprite.color = value;
            presentItemBG.color = value;
        }
    }
    private AtlasManager atlasMgr
    {
        get
        {
            return SingletonMonoBehaviour<AtlasManager>.Instance;
        }
    }
    /// <summary>
    /// Inverse pairing: the toggle shows the protected state, while protectionBg is visible only
    /// when the present is not protected.
    /// </summary>
    public bool isProtection
    {
        set
        {
            this.protectionIcon.value = value;
            this.protectionBg.gameObject.SetActive(!value);
        }
    }

    public uint presentCd
    {
        get;
        private set;
    }
    public ulong usr_user_presentId
    {
        get;
        private set;
    }

    public void Initialize(MenuPresentBox _menuPresent,Data_present _presentItem,int _index)
    {
        this.dayLabel.gameObject.SetActive(false);

        menuPresentBox = _menuPresent;

        // read_flag drives three things: the NEW label is hidden, the row is tinted gray, and the
        // action text becomes delete instead of receive.
        this.newLabelEnabled = !_presentItem.read_flag;
        this.ColorChange((_presentItem.read_flag)?Color.gray:Color.white);
        this.actionLabel.text = (_presentItem.read_flag) ? UtilText.GetText("Present_Delete","削除")  : UtilText.GetText("Present_Get","受け取る");
        this.protectionIcon.value = _presentItem.protect_flag;
        this.presentTitle.text = _presentItem.title;

        // Localized format string, with yyyy/MM/dd as the fallback pattern passed to
        // DateTime.ToString.
        string dateFormat = UtilText.GetText("Common_DateTime_Ymd", "yyyy/MM/dd");
        this.dateLabel.text = _presentItem.get_date.ToString(dateFormat);

        this.listIndex = _index;
        this.presentCd = _presentItem.present_cd;
        // dataPresent must be assigned before GetItemTitleName on the message line, which reads
        // it.
        this.dataPresent = _presentItem;
        this.isProtection = _presentItem.protect_flag;
        this.usr_user_presentId = (ulong)_presentItem.usr_user_present_id;
        // For example, a present with count 3 shows "<name> × 3"; an unknown type gives an empty
        // name and so " × 3".
        this.messageLabel.text = GetItemTitleName() + " × " +_presentItem.present_count.ToString();
        
        // A present_cd of 0 leaves the icon untouched.
        if(_presentItem.present_cd != 0)
        {
            string itemName = GetItemName((ePresentCD)_presentItem.present_cd,_presentItem.present_id);

            // Removes a card left from an earlier Initialize, so SetTexture's childCount check
            // builds a new card for the new data.
            if (this.presentItemSprite.transform.childCount > 0)
            {
                foreach (Transform obj in this.presentItemSprite.transform)
                {
                    UnityEngine.Object.DestroyImmediate(obj.gameObject);
                }
            }

            // Atlas-backed types load their icon in SetTexture; everything else is drawn directly
            // from the background's atlas.
            if (this.IsCreateAtlas((ePresentCD)_presentItem.present_cd))
            {
                StartCoroutine(this.SetTexture(itemName));
            }
            else
            {
                // Ore and friend points use fixed sprite names; mana, zill and unknown types get
                // an empty sprite name.
                this.presentItemSprite.SetDimensions(96, 96);
                this.presentItemSprite.atlas = presentItemBG.atlas;
                this.presentItemSprite.spriteName = itemName;
                this.presentItemColor = (dataPresent.read_flag) ? Color.gray : Color.white;

                this.isPresentItemSprite = true;
                
            }
        }
    }

    /// <summary>
    /// True for the same four types that GetAtlas resolves; for any other type GetAtlas returns
    /// without a callback.
    /// </summary>
    private bool IsCreateAtlas(ePresentCD _ePresentCd)
    {
        switch (_ePresentCd)
        {
            case ePresentCD.Card:
            case ePresentCD.Jewel:
            case ePresentCD.Material:
            case ePresentCD.Item:
                return true;
            default:
                return false;
        }
    }
    
    /// <summary>
    /// Maps type and master id to a sprite name; only card, item, jewel and material depend on the
    /// id.
    /// </summary>
    private string GetItemName(ePresentCD _ePresentCd ,ulong _mst_id)
    {
        switch (_ePresentCd)
        {
            case ePresentCD.Card:
                return GuardiansUtil.GetTexCardName(_mst_id);
            case ePresentCD.Item:
                return GuardiansUtil.GetTexItemName(_mst_id);
            case ePresentCD.Jewel:
                return GuardiansUtil.GetTexJewelName(_mst_id);
            case ePresentCD.Material:
                return GuardiansUtil.GetTexMaterialName(_mst_id);
            case ePresentCD.Ore:
                return "item_icon_01_";
            case ePresentCD.Mana:
                return string.Empty;
            case ePresentCD.Zill:
                return string.Empty;
            case ePresentCD.Fp:
                return "item_icon_02_";
            default:
                return string.Empty;
        }
    }
    
    /// <summary>
    /// GetAtlas runs its callback synchronously, so atlas is already set when the checks below run;
    /// the coroutine never yields a frame.
    /// </summary>
    private IEnumerator SetTexture(string _name)
    {
        this.isPresentItemSprite = false;
        UIAtlas atlas = null;

        GetAtlas((ePresentCD)dataPresent.present_cd, _name, (a) =>
        {
            atlas = a;
        }
        );

        // Non-card icons are shown as a plain sprite: jewels at 64x64, items and materials at
        // 96x96.
        if (dataPresent.present_cd != (byte)ePresentCD.Card)
        {
            isPresentItemSprite = true;
            this.presentItemSprite.atlas = atlas;
            this.presentItemSprite.spriteName = _name;

            if (dataPresent.present_cd == (byte)ePresentCD.Jewel)
            {
                this.presentItemSprite.SetDimensions(64, 64);
            }
            else
            {
                this.presentItemSprite.SetDimensions(96, 96);
            }

            this.presentItemColor = (dataPresent.read_flag) ? Color.gray : Color.white;

            yield break;
        }

        // Cards are drawn by a card prefab instead, so the plain sprite stays hidden.
        this.isPresentItemSprite = false;

        // A card is created only when the icon has no child; otherwise the existing menuCardData
        // is just restyled below.
        if (this.presentItemSprite.transform.childCount <= 0)
        {
            GameObject cardObj = Resources.Load("Menu/Card") as GameObject;

            if (cardObj == null)
            {
                // If the Resources prefab cannot be loaded, the row is left with no icon.
                yield break;
            }

            GameObject pCard = UnityEngine.Object.Instantiate(cardObj) as GameObject;
            cardObj = null;
            Util.Attach(this.presentItemSprite.transform, pCard.transform);

            menuCardData = pCard.GetComponent<MenuCardData>();
            menuCardData.Init(dataPresent.present_id, eSortType.Level, atlas, _name);
            
        }

        // The card takes the row's tint and has its status, rarity and NEW markers hidden.
        menuCardData.CardColor = (dataPresent.read_flag) ? Color.gray : Color.white;
        menuCardData.statusLabelEnable = false;
        menuCardData.raritySpriteEnable(false);
        menuCardData.newSpriteEnable(false);
    }

    /// <summary>
    /// Display name: a master table lookup by present_id for the four item types, localized text
    /// with a fallback for currencies.
    /// </summary>
    private string GetItemTitleName()
    {
        switch ((ePresentCD)this.dataPresent.present_cd)
        {
            case ePresentCD.Card:
                return Global.master<mst_card>()[this.dataPresent.present_id].card_name;
            case ePresentCD.Item:
                return Global.master<mst_item>()[this.dataPresent.present_id].item_name;
            case ePresentCD.Jewel:
                return Global.master<mst_jewel>()[this.dataPresent.present_id].jewel_name;
            case ePresentCD.Material:
                return Global.master<mst_material>()[this.dataPresent.present_id].material_name;
            case ePresentCD.Ore:
                return UtilText.GetText("Common_Orb", "ライン鉱石");
            case ePresentCD.Zill:
                return UtilText.GetText("Quest_Result_Zill", "ジル");
            case ePresentCD.Mana:
                return UtilText.GetText("Quest_Result_Mana", "ソウル");
            case ePresentCD.Fp:
                return UtilText.GetText("Quest_Result_FriendPoint", "フレンドポイント");
            default:
                return string.Empty;
        }
    }

    public void SetListIndex(int _index)
    {
        this.listIndex = _index;
    }

    /// <summary>
    /// The title always takes the color; the date, message, icon and card are recolored only for
    /// gray, so passing white changes just the title.
    /// </summary>
    private void ColorChange(Color _color)
    {
        this.presentTitle.color = _color;
        if(_color == Color.gray)
        {
            this.dateLabel.color = _color;
            this.messageLabel.color = _color;
            this.presentItemColor = _color;
            if(menuCardData != null)
            {
                this.menuCardData.CardColor = _color;
            }
        }
    }

    /// <summary>
    /// Gives the row its read appearance locally; dataPresent.read_flag itself is not changed here.
    /// </summary>
    public void ItemOpen()
    {
        this.ColorChange(Color.gray);
        this.newLabelEnabled = false;
        this.actionLabel.text = UtilText.GetText("Present_Delete","削除");
    }
    
    /// <summary>
    /// The sound and the read appearance are applied before the owner is notified with this row's
    /// index.
    /// </summary>
    public void OnItemClicked()
    {
        SoundManager.PlaySE(5,false);
        this.ItemOpen();

        if (menuPresentBox != null)
        {
            this.menuPresentBox.OnPresentListClicked(this.listIndex);
        }
    }

    /// <summary>
    /// Picks the AtlasManager collection by type; if that collection is null the callback receives
    /// a null atlas. For any other type it returns without calling the callback.
    /// </summary>
    private void GetAtlas(ePresentCD precentCd, string spriteName, Action<UIAtlas> callbak)
    {
        UIAtlas atlas = null;

        switch (precentCd)
        {
            case ePresentCD.Card:
                if (atlasMgr.cardAtlas != null)
                {
                    atlas = atlasMgr.cardAtlas.GetAtlas(spriteName);
                }
                break;

            case ePresentCD.Material:
                if (atlasMgr.materialAtlas != null)
                {
                    atlas = atlasMgr.materialAtlas.GetAtlas(spriteName);
                }
                break;

            case ePresentCD.Item:
                if (atlasMgr.itemAtlas != null)
                {
                    atlas = atlasMgr.itemAtlas.GetAtlas(spriteName);
                }
                break;

            case ePresentCD.Jewel:
                if (atlasMgr.jewelAtlas != null)
                {
                    atlas = atlasMgr.jewelAtlas.GetAtlas(spriteName);
                }
                break;
            default:
                return;

        }
        callbak(atlas);
    }
}
