/*
 * Drives one card thumbnail in a menu list. An Init or UpdateDataCard call stores either a player
 * card or a master card id, and SetupDrawData then sets the element frame, weapon icon, key icon
 * and the bottom status text chosen by the stored sort type. Badges such as the sell counter, team
 * belt, name belt, selection frame, favorite and jewel icons are built on first access by lazy
 * properties through SetupSprite and SetAnchors. Card art arrives asynchronously: OnEnable starts
 * Wait and then LoadingCard, which poll AtlasManager atlases and stop once OnDisable sets isStop.
 * Press, release, drag and Update together tell a tap apart from a long press.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Expects cardSprite, statusLabel, raritySprite, newSprite, eventTriigger, the atlases and the
/// font to be assigned in the inspector; weaponIcon and card_frame may instead come from
/// cardThumFramePrefab in Awake.
/// </summary>
public class MenuCardData : MenuListItem
{
    [Header("---タップ判定用")]
    [SerializeField]
    private UIEventTrigger eventTriigger;

    #region カウンター
    UISprite _counterBG = null;
    /// <summary>
    /// Reading this property builds the sell-count badge as a child of this card on first use and
    /// anchors it to this object's transform, so any read, even through isCounterBG, creates it.
    /// </summary>
    UISprite counterBG
    {
        get
        {
            if (_counterBG == null)
            {
                _counterBG = GuardiansUtil.CreateWidget<UISprite>("ReturnBG", transform);
                SetupSprite(_counterBG, "icon_badge01", 12, new Vector2(36f, 37f), UIBasicSprite.Type.Simple);
                SetAnchors(_counterBG, gameObject.transform, new Vector4(0.5f, 1f, 0.5f, 1f), new Vector4(26f, 8f, 38f, 7f));
            }
            return _counterBG;
        }
    }
    /// <summary>
    /// Both the getter and the setter go through counterBG, so either one creates the badge if
    /// needed; toggling its GameObject also shows or hides counterLabel, which is parented under
    /// it.
    /// </summary>
    bool isCounterBG
    {
        get
        {
            if (counterBG != null)
            {
                return counterBG.gameObject.activeSelf;
            }
            return false;
        }
        set
        {
            counterBG.gameObject.SetActive(value);
        }
    }

    UILabel _counterLabel = null;
    /// <summary>
    /// Built as a child of counterBG, so asking for the label also creates the badge, and its
    /// anchors are relative to the badge rather than to the card.
    /// </summary>
    UILabel counterLabel
    {
        get
        {
            if (_counterLabel == null)
            {
                _counterLabel = GuardiansUtil.CreateWidget<UILabel>("Count", counterBG.transform);
                GuardiansUtil.SetupLabel(_counterLabel, uiFont, 20, new Vector2(27, 25), 13);
                SetAnchors(_counterLabel, counterBG.transform, new Vector4(0f, 1f, 0f, 1f), new Vector4(5f, -4f, 6f, -6f));
            }
            return _counterLabel;
        }
    }
    #endregion

    #region ステータスラベル
    [Header("---カード下部に表示するラベル")]
    [SerializeField]
    UILabel statusLabel = null;
    /// <summary>
    /// Toggles only the label component and leaves its GameObject active, unlike the rarity and new
    /// sprites below, which toggle their GameObjects.
    /// </summary>
    public bool statusLabelEnable
    {
        set
        {
            statusLabel.enabled = value;
        }
    }
    public Vector3 statusLabelPos
    {
        get
        {
            return statusLabel.transform.localPosition;
        }
        set
        {
            statusLabel.transform.localPosition = value;
        }
    }

    [SerializeField]
    UISprite raritySprite = null;
    public void raritySpriteEnable(bool isEnable)
    {
        raritySprite.gameObject.SetActive(isEnable);
    }
    #endregion

    #region NEWアイコン
    [Header("---カード上部に表示するスプライト")]
    [SerializeField]
    UISprite newSprite = null;
    public void newSpriteEnable(bool isEnable)
    {
        newSprite.gameObject.SetActive(isEnable);
    }
    #endregion

    #region 鍵アイコン
    /// <summary>
    /// Optional in the inspector: keySpriteEnable does nothing while it is unassigned.
    /// SetupDrawData shows it from the held card's favorite_flag.
    /// </summary>
    [SerializeField]
    UISprite _keySprite;
    public UISprite keySprite
    {
        get { return _keySprite; }
    }

    public void keySpriteEnable(bool isEnable)
    {
        if (_keySprite == null)
        {
            return;
        }

        _keySprite.gameObject.SetActive(isEnable);
    }
    #endregion

    #region チームナンバー
    UISprite _teamNumberBG = null;
    /// <summary>
    /// Lazily built team belt; unlike the counter badge it gets no anchors, only the size and depth
    /// that SetupSprite gives it.
    /// </summary>
    UISprite teamNumberBG
    {
        get
        {
            if (_teamNumberBG == null)
            {
                _teamNumberBG = GuardiansUtil.CreateWidget<UISprite>("TeamNumber", transform);
                SetupSprite(_teamNumberBG, "mk_card_belt_01", 7, new Vector2(97, 80), UIBasicSprite.Type.Simple);
            }
            return _teamNumberBG;
        }
    }

    UILabel _teamNumberLabel = null;
    /// <summary>
    /// Built as a child of the belt and turned 15 degrees around Z, so reading the label also
    /// creates the belt; Update fades both in and out through BlinkLabel once they exist.
    /// </summary>
    UILabel teamNumberLabel
    {
        get
        {
            if (_teamNumberLabel == null)
            {
                _teamNumberLabel = GuardiansUtil.CreateWidget<UILabel>("Number", teamNumberBG.transform);
                _teamNumberLabel.transform.localEulerAngles = new Vector3(0, 0, 15);
                GuardiansUtil.SetupLabel(_teamNumberLabel, uiFont, 18, new Vector2(98, 20), 10);
                SetAnchors(_teamNumberLabel, teamNumberBG.transform, new Vector4(0f, 1f, 0f, 1f), new Vector4(-3f, 3f, 30f, -30f));
                _teamNumberLabel.fontStyle = FontStyle.Bold;
            }
            return _teamNumberLabel;
        }
    }

    /// <summary>
    /// The setter does not rebuild anything beyond the belt; the label follows because it is the
    /// belt's child.
    /// </summary>
    bool isTeamNumberBG
    {
        get
        {
            if (teamNumberBG != null)
            {
                return teamNumberBG.gameObject.activeSelf;
            }
            return false;
        }
        set
        {
            if (teamNumberBG != null)
            {
                teamNumberBG.gameObject.SetActive(value);
            }
        }
    }
    #endregion

    #region カードスプライト
    string _cardName = string.Empty;

    #region color
    /// <summary>
    /// The setter tints card art, weapon icon and element frame together so the whole thumbnail
    /// changes colour at once; the getter reports only the card art colour. weaponIcon and
    /// card_frame must exist, which Awake arranges.
    /// </summary>
    public Color CardColor
    {
        get
        {
            return cardSprite.color;
        }
        set
        {
            cardSprite.color = value;
            weaponIcon.color = value;
            card_frame.color = value;
        }
    }
    #endregion

    #region サイズ
    /// <summary>
    /// Write-only; the int casts drop fractions, so a value of (127.9, 152.2) gives a 127 x 152
    /// sprite.
    /// </summary>
    public Vector2 setSpriteSize
    {
        set
        {
            cardSprite.SetDimensions((int)value.x, (int)value.y);
        }
    }
    #endregion

    #region 選択中画像
    UISprite _selectCardFrame = null;
    /// <summary>
    /// Lazily built selection highlight at depth 9, sized 128 x 152 and not anchored.
    /// </summary>
    UISprite selectCardFrame
    {
        get
        {
            if (_selectCardFrame == null)
            {
                _selectCardFrame = GuardiansUtil.CreateWidget<UISprite>("SelectFrame", transform);
                SetupSprite(_selectCardFrame, "select_0y", 9, new Vector2(128, 152), UIBasicSprite.Type.Simple);
            }
            return _selectCardFrame;
        }
    }
    /// <summary>
    /// Reading this property also builds the selection frame on first use, because selectCardFrame
    /// creates it.
    /// </summary>
    public bool isFrameActive
    {
        get
        {
            if (selectCardFrame != null)
            {
                return selectCardFrame.gameObject.activeSelf;
            }
            return false;
        }
        set
        {
            selectCardFrame.gameObject.SetActive(value);
        }
    }
    #endregion

    #region AtlasAndSpriteName
    /// <summary>
    /// OnDestroy sets this to null before the widgets are freed.
    /// </summary>
    public UIAtlas CardAtlas
    {
        get
        {
            return cardSprite.atlas;
        }
        set
        {
            cardSprite.atlas = value;
        }
    }

    public string CardSpriteName
    {
        get
        {
            return cardSprite.spriteName;
        }
        set
        {
            cardSprite.spriteName = value;
        }
    }
    [Header("---カード画像")]
    [SerializeField]
    UISprite cardSprite = null;
    #endregion
    #endregion

    #region ハイライト
    /// <summary>
    /// Element frame: frameeElement picks its sprite, SetupDrawData enables the component, and Init
    /// and EmptyData disable it.
    /// </summary>
    [SerializeField]
    UISprite card_frame = null;
    #endregion

    #region 宝石装飾アイコン
    UISprite _jewelSprite = null;
    UISprite _jewelBGSprite = null;
    /// <summary>
    /// The first read builds the icon and its backing sprite together, both disabled and anchored
    /// to the same rectangle on the card's left side. The backing uses guardianAtlas in place of
    /// the uiAtlas set by SetupSprite, and the icon's atlas is later replaced by SetJewelAtlas or
    /// CheckJewelAtlas.
    /// </summary>
    public UISprite jewelSprite
    {
        get
        {
            if (_jewelSprite == null)
            {
                _jewelSprite = GuardiansUtil.CreateWidget<UISprite>("JewelIcon", transform);
                _jewelSprite.enabled = false;
                SetupSprite(_jewelSprite, string.Empty, 8, new Vector2(36f, 25f), UIBasicSprite.Type.Simple);
                SetAnchors(_jewelSprite, transform,
                    new Vector4(0f, 0.5f, 0f, 0.5f),
                    new Vector4(0f, -18f, 29f, -5f));

                _jewelBGSprite = GuardiansUtil.CreateWidget<UISprite>("JewelIconBG", transform);
                _jewelBGSprite.enabled = false;
                SetupSprite(_jewelBGSprite, "card_thum_jwelmat", 7, new Vector2(30f, 30f), UIBasicSprite.Type.Simple);
                _jewelBGSprite.atlas = guardianAtlas;
                SetAnchors(_jewelBGSprite, transform, new Vector4(0f, 0.5f, 0f, 0.5f), new Vector4(0, -18, 29, -5));
            }
            return _jewelSprite;
        }
    }

    /// <summary>
    /// The getter never builds the icon. The setter reads jewelSprite first, which guarantees
    /// _jewelBGSprite exists before its enabled flag is set; swapping these two lines would break
    /// on a card with no jewel widgets yet.
    /// </summary>
    public bool isJewelEquip
    {
        get
        {
            if (_jewelSprite != null)
            {
                return _jewelSprite.enabled;
            }
            return false;
        }
        set
        {
            jewelSprite.enabled = value;
            _jewelBGSprite.enabled = value;
        }
    }

    /// <summary>
    /// Destroys both jewel widgets and clears the fields, so the next jewelSprite read rebuilds
    /// them from scratch; EmptyData calls this.
    /// </summary>
    public void DestroyJewel()
    {
        if (_jewelBGSprite == null || _jewelBGSprite == null)
        {
            return;
        }
        GameObject.Destroy(_jewelSprite.gameObject);
        GameObject.Destroy(_jewelBGSprite.gameObject);
        _jewelSprite = null;
        _jewelBGSprite = null;
    }
    #endregion

    #region カード名アイコン
    UISprite _sharingBG = null;
    /// <summary>
    /// Name belt, built inactive. It uses the same sprite as the team belt but depth 10, so NGUI
    /// draws it over the team belt at depth 7.
    /// </summary>
    UISprite sharingBG
    {
        get
        {
            if (_sharingBG == null)
            {
                _sharingBG = GuardiansUtil.CreateWidget<UISprite>("sharingBG", transform);
                _sharingBG.color = Color.white;
                SetupSprite(_sharingBG, "mk_card_belt_01", 10, new Vector2(97, 80), UIBasicSprite.Type.Simple);
                _sharingBG.gameObject.SetActive(false);
            }
            return _sharingBG;
        }
    }
    UILabel _sharingLabel = null;
    /// <summary>
    /// Built as a child of sharingBG, so reading the label also creates the belt; the text is black
    /// and bold and tilted like the team label.
    /// </summary>
    UILabel sharingLabel
    {
        get
        {
            if (_sharingLabel == null)
            {
                _sharingLabel = GuardiansUtil.CreateWidget<UILabel>("SharingLabel", sharingBG.transform);
                _sharingLabel.transform.localEulerAngles = new Vector3(0, 0, 15);
                GuardiansUtil.SetupLabel(_sharingLabel, uiFont, 18, new Vector2(98, 20), 10);
                SetAnchors(_sharingLabel, sharingBG.transform, new Vector4(0f, 1f, 0f, 1f), new Vector4(-3f, 3f, 30f, -30f));
                _sharingLabel.color = Color.black;
                _sharingLabel.fontStyle = FontStyle.Bold;
            }
            return _sharingLabel;
        }
    }
    /// <summary>
    /// The setter keeps the label component and the belt GameObject in step; the getter reads
    /// through sharingLabel and so builds both on first use.
    /// </summary>
    public bool CardNameEnable
    {
        get
        {
            if (sharingLabel != null)
            {
                return sharingLabel.enabled;
            }
            sharingBG.gameObject.SetActive(false);
            return false;
        }
        set
        {
            sharingLabel.enabled = value;
            sharingBG.gameObject.SetActive(value);
        }
    }
    /// <summary>
    /// Write-only; EmptyData later overwrites this text with the organization-remove string.
    /// </summary>
    public string CardName
    {
        set
        {
            sharingLabel.text = value;
        }
    }
    public Color CardNameColor
    {
        set
        {
            sharingLabel.color = value;
        }
    }
    #endregion

    #region FavoriteIcon
    UISprite _favoriteIcon = null;
    /// <summary>
    /// Relative anchors (1, 1, 0, 0) tie left and right to the card's right edge and bottom and top
    /// to its bottom edge, so offsets -25, 0, 0, 25 give a 25 x 25 square in the bottom-right
    /// corner.
    /// </summary>
    UISprite favoriteIcon
    {
        get
        {
            if (_favoriteIcon == null)
            {
                _favoriteIcon = GuardiansUtil.CreateWidget<UISprite>("FavoriteIcon", transform);
                SetupSprite(_favoriteIcon, "control_badge_active01", 9, new Vector2(25f, 25f), UIBasicSprite.Type.Simple);
                SetAnchors(_favoriteIcon, gameObject.transform, new Vector4(1f, 1f, 0f, 0f), new Vector4(-25f, 0f, 0f, 25f));
            }
            return _favoriteIcon;
        }
    }

    #endregion

    #region FrameElementSprite
    /// <summary>
    /// May be wired in the inspector or picked out of cardThumFramePrefab by Awake.
    /// </summary>
    [SerializeField]
    UISprite weaponIcon;
    public bool isWeaponIconActive
    {
        get
        {
            if (weaponIcon == null)
            {
                return false;
            }
            return weaponIcon.gameObject.activeSelf;
        }
        set
        {
            if (weaponIcon != null)
            {
                weaponIcon.gameObject.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Write-only; GuardiansUtil maps the element code to a frame sprite name, and nothing happens
    /// while card_frame is missing.
    /// </summary>
    byte frameeElement
    {
        set
        {
            if (card_frame != null)
            {
                card_frame.spriteName = GuardiansUtil.GetThumbnailCardFrameName(value);
            }
        }
    }
    /// <summary>
    /// Toggles the frame's GameObject, separate from card_frame.enabled used by Init and
    /// SetupDrawData; both must be on for the frame to draw.
    /// </summary>
    public bool isElementFrameActive
    {
        get
        {
            return (card_frame != null ? card_frame.gameObject.activeSelf : false);
        }
        set
        {
            if (card_frame != null)
            {
                card_frame.gameObject.SetActive(value);
            }
        }
    }
    #endregion

    #region UI
    [Header("---UIAtlas")]
    [SerializeField]
    UIAtlas uiAtlas;

    [Header("---GuardianAtlas")]
    [SerializeField]
    UIAtlas guardianAtlas;

    [Header("---UIFont")]
    [SerializeField]
    UIFont uiFont;
    #endregion

    #region カード関係
    [Header("---フレームとアイコンをまとめたオブジェクト")]
    [SerializeField]
    GameObject cardThumFramePrefab = null;
    /// <summary>
    /// This item's own card instance, filled through CopyFrom; null when a master id or an empty
    /// slot is shown.
    /// </summary>
    Data_card card = null;
    /// <summary>
    /// Master record being drawn; SetupDrawData sets it, and SetStatusData returns early while it
    /// is null.
    /// </summary>
    mst_card mstCard = null;

    /// <summary>
    /// Master card id shown when no player card is held; EmptyData resets it to zero, which
    /// LoadingCard and Update read as no card.
    /// </summary>
    ulong _card_id = 0;
    /// <summary>
    /// Generation counter: each JewelEquip call raises it, and a CreateJewelAtlas run that finds a
    /// newer value drops its result.
    /// </summary>
    int jewelRequest = 0;
    #endregion

    /// <summary>
    /// tapCallback is stored before the empty-slot check in each Init, so empty slots still report
    /// taps; pressCallback is stored only for real cards.
    /// </summary>
    Action<MenuCardData> tapCallback = null;
    Action<MenuCardData> pressCallback = null;

    [Header("---長押しと判断する経過時間(s)")]
    [SerializeField]
    float pressTimeLimit = 1f;

    /// <summary>
    /// isPress is set by OnPressCard and cleared by release, drag or a fired long press;
    /// isCallPressFunction tells OnReleaseCard the gesture was already used; isDrag halts
    /// long-press timing until release.
    /// </summary>
    bool isPress = false;
    bool isCallPressFunction = false;
    bool isDrag = false;
    /// <summary>
    /// Set at the end of a non-empty Init; OnEnable does nothing until then, so an item first
    /// initialised as empty starts no art loading.
    /// </summary>
    bool isInitEnd = false;
    bool isTapCheck = true;

    // タップが有効かどうか
    public bool isTap { set { isTapCheck = value; } get { return isTapCheck; } }

    // 自身の持つカードの
    public Data_card GetData { get { return card; } }
    public mst_card GetMstCard { get { return mstCard; } }
    public ulong card_id { get { return _card_id; } }

    /// <summary>
    /// The field shares its type's name; Init stores the sort type here and SetupDrawData passes it
    /// to SetStatusData.
    /// </summary>
    eSortType eSortType = eSortType.None;

    /// <summary>
    /// Seconds the current press has been held; reset on release, on drag and when the long press
    /// fires.
    /// </summary>
    float pressTime = 0f;

    /// <summary>
    /// Cleared by OnEnable and set by OnDisable; LoadingCard and CheckJewelAtlas check it to quit
    /// early.
    /// </summary>
    public bool isStop { get; set; }

    /// <summary>
    /// Despite the name it holds the summed absolute drag distance on each axis since the press
    /// began.
    /// </summary>
    Vector3 startPos = Vector3.zero;

    /// <summary>
    /// When true, LoadingCard shows the blank card art, even if it changes while LoadingCard is
    /// still waiting.
    /// </summary>
    public bool isBookBlankData { private get; set; }

    public bool isDragScrollViewEnable
    {
        set
        {
            // Looks the component up on each set and does nothing when the card has no
            // UIDragScrollView.
            UIDragScrollView dScroll = GetComponent<UIDragScrollView>();
            if (dScroll != null)
            {
                dScroll.enabled = value;
            }
        }
    }

    /// <summary>
    /// 生成したすべてのWidgetを破棄する
    /// </summary>
    void DestroyAllWidget()
    {
        // Frees the badges built by the lazy getters; Unity compares destroyed objects equal to
        // null, so a later getter call would build a new widget.
        GuardiansUtil.DestroyWidget(_counterLabel);
        GuardiansUtil.DestroyWidget(_counterBG);
        GuardiansUtil.DestroyWidget(_teamNumberLabel);
        GuardiansUtil.DestroyWidget(_teamNumberBG);
        GuardiansUtil.DestroyWidget(_selectCardFrame);
        GuardiansUtil.DestroyWidget(_jewelSprite);
        GuardiansUtil.DestroyWidget(_sharingLabel);
        GuardiansUtil.DestroyWidget(_favoriteIcon);

    }

    void OnDestroy()
    {
        // Clearing the atlas drops the sprite's reference to the shared card atlas before the
        // widgets go away.
        CardAtlas = null;
        DestroyAllWidget();

        EventDelegate.Remove(eventTriigger.onPress, OnPressCard);
        EventDelegate.Remove(eventTriigger.onRelease, OnReleaseCard);
    }

    void Awake()
    {
        // When the inspector did not supply the frame and weapon icon, a copy of the frame prefab
        // is attached under this card and searched for sprites by name; the prefab must contain
        // sprites named card_wp_icon and card_frame, or the SetAnchors calls below fail.
        if (weaponIcon == null ||
           card_frame == null)
        {
            GameObject framePrefab = Instantiate(cardThumFramePrefab) as GameObject;
            Util.Attach(transform, framePrefab.transform);
            UISprite[] createdSprites = framePrefab.GetComponentsInChildren<UISprite>();

            foreach (UISprite sprite in createdSprites)
            {
                if (sprite.name == "card_wp_icon")
                {
                    weaponIcon = sprite;
                    // Depth 9 draws the weapon icon above the element frame at depth 6.
                    weaponIcon.depth = 9;
                }
                if (sprite.name == "card_frame")
                {
                    card_frame = sprite;
                    card_frame.depth = 6;
                }
            }

            // The frame stretches over the card art exactly: relatives 0, 1, 0, 1 with zero
            // offsets.
            SetAnchors(card_frame, cardSprite.transform,
                    new Vector4(0f, 1f, 0f, 1f),
                    new Vector4(0, 0, 0, 0));
            // The icon covers the frame's left 30% and the band from 74% of its height to the top,
            // its top-left corner.
            SetAnchors(weaponIcon, card_frame.transform,
                    new Vector4(0f, 0.3f, 0.74f, 1f),
                    new Vector4(0, 0, 0, 0));


        }
    }

    /// <summary>
    /// Shows a master card by id with art supplied by the caller; an id of zero falls through to
    /// EmptyData using the given atlas.
    /// </summary>
    public void Init(ulong _mst_card_id,
        eSortType _eType,
        UIAtlas _cardAtlas,
        string _textureName,
        Action<MenuCardData> _tapCallback = null,
        Action<MenuCardData> _pressCallback = null,
        bool _isEvolution = false)
    {
        // Tap is re-enabled and the frame and weapon icon hidden first, so a reused list item
        // shows no stale state until SetupDrawData turns them back on.
        isTap = true;
        cardSprite.atlas = null;
        weaponIcon.enabled = false;
        card_frame.enabled = false;
        EventDelegate.Add(eventTriigger.onPress, OnPressCard);
        EventDelegate.Add(eventTriigger.onRelease, OnReleaseCard);
        tapCallback = _tapCallback;
        if (_mst_card_id == 0)
        {
            EmptyData(_cardAtlas);
            return;
        }
        card = null;
        // A master-only card has no favorite flag, so the key icon is hidden explicitly.
        keySpriteEnable(false);
        _card_id = _mst_card_id;
        // Looks the id up in the mst_card master table; SetupDrawData reads element_cd from the
        // result, so the id must exist there.
        mst_card makeCard = Global.master<mst_card>()[_card_id];

        eSortType = _eType;
        pressCallback = _pressCallback;

        cardSprite.atlas = _cardAtlas;
        cardSprite.spriteName = _textureName;

        // Passing true makes SetStatusData show level 1 for level sorts, since no player card is
        // held.
        SetupDrawData(makeCard, true);
        isInitEnd = true;
    }
    /// <summary>
    /// Like the overload above but sets no art: the sprite's atlas stays null until OnEnable starts
    /// LoadingCard, which fills it once the card atlas has loaded.
    /// </summary>
    public void Init(ulong _mst_card_id,
        eSortType _eType,
        Action<MenuCardData> _tapCallback,
        Action<MenuCardData> _pressCallback,
        bool _isEvolution = false)
    {
        isTap = true;
        cardSprite.atlas = null;
        weaponIcon.enabled = false;
        card_frame.enabled = false;
        EventDelegate.Add(eventTriigger.onPress, OnPressCard);
        EventDelegate.Add(eventTriigger.onRelease, OnReleaseCard);
        tapCallback = _tapCallback;
        if (_mst_card_id == 0)
        {
            EmptyData(null);
            return;
        }
        card = null;
        keySpriteEnable(false);
        _card_id = _mst_card_id;
        mst_card makeCard = Global.master<mst_card>()[_card_id];

        eSortType = _eType;
        pressCallback = _pressCallback;

        SetupDrawData(makeCard, true);
        isInitEnd = true;
    }
    /// <summary>
    /// カード情報を表示するだけ
    /// </summary>
    /// <param name="_card">カードデータ</param>
    /// <param name="_eType">ソートのタイプ</param>
    /// <param name="_tapCallback">クリック時</param>
    /// <param name="_pressCallback">長押し時</param>
    /// <param name="_isEvolution">すでに進化済みか</param>
    public void Init(Data_card _card,
                        eSortType _eType,
                        Action<MenuCardData> _tapCallback,
                        Action<MenuCardData> _pressCallback,
                        bool _isEvolution = false)
    {
        // Unlike the master-id overloads, this one keeps the current cardSprite atlas and relies
        // on LoadingCard for art.
        isTap = true;
        weaponIcon.enabled = false;
        card_frame.enabled = false;


        EventDelegate.Add(eventTriigger.onPress, OnPressCard);
        EventDelegate.Add(eventTriigger.onRelease, OnReleaseCard);
        tapCallback = _tapCallback;
        if (_card == null)
        {
            EmptyData(null);
            return;
        }

        // The Data_card instance is created once and then reused, with CopyFrom loading the
        // caller's values into it.
        if (card == null)
        {
            card = new Data_card();
        }
        card.CopyFrom(_card);
        eSortType = _eType;
        pressCallback = _pressCallback;
        // A false flag only touches an icon that already exists, so unfavorited cards never build
        // the widget; a true flag builds it. Either way the icon stays hidden for an evolution
        // preview.
        if (_card.favorite_flag == false)
        {
            if (_favoriteIcon != null)
            {
                favoriteIcon.gameObject.SetActive(_isEvolution ? false : _card.favorite_flag);
            }
        }
        else
        {
            favoriteIcon.gameObject.SetActive(_isEvolution ? false : _card.favorite_flag);
        }

        newSpriteEnable(_card.new_flag);

        mst_card makeCard = null;
        // For an evolution preview the master record of the evolved card is drawn, while card
        // keeps the current card's data, so jewel and favorite still come from the current card.
        if (_isEvolution)
        {
            makeCard = Global.master<mst_card>()[_card.mst.evolution_mst_card_id];
        }
        else
        {
            makeCard = _card.mst;
        }

        SetupDrawData(makeCard, _isEvolution);

        // Uses the stored copy, so the jewel check runs against this item's own data.
        JewelEquip(card);

        isInitEnd = true;
    }

    /// <summary>
    /// Loads the card art: picks the texture name, shows the blank card while the real atlas is
    /// missing, then polls AtlasManager's CardAtlas every frame until both the atlas and the sprite
    /// exist.
    /// </summary>
    public IEnumerator LoadingCard(CardAtlas _cardAtlas, UIAtlas _blankAtlas)
    {
        if (isStop)
        {
            yield break;
        }
        // Name priority: player card, then master id, then the blank card; isBookBlankData
        // overrides all of them.
        string loadingName = "blank_card";
        if (card != null)
        {
            loadingName = GuardiansUtil.GetTexCardName(card);
        }
        else if (_card_id != 0)
        {
            loadingName = GuardiansUtil.GetTexCardName(_card_id);
        }

        if (isBookBlankData)
        {
            loadingName = "blank_card";
        }

        // Art already named correctly needs at most its atlas filled in, from the card atlas if
        // present or else the blank atlas; no waiting follows.
        if (cardSprite.spriteName == loadingName)
        {
            if (cardSprite.atlas == null)
            {
                if (_cardAtlas.GetAtlas(loadingName) != null)
                {
                    cardSprite.atlas = _cardAtlas.GetAtlas(loadingName);
                }
                else
                {
                    cardSprite.atlas = _blankAtlas;
                }
            }
            yield break;
        }

        // The blank atlas is put in as a placeholder only when a card atlas was passed in.
        if (_cardAtlas != null)
        {
            cardSprite.atlas = _blankAtlas;
        }

        if (string.IsNullOrEmpty(loadingName) == false)
        {
            cardSprite.spriteName = "blank_card";
        }

        // A blank slot needs no real art, so loading ends with the placeholder in place.
        if (loadingName == "blank_card")
        {
            yield break;
        }

        // A short pause before polling starts; later frames poll once each.
        yield return new WaitForSeconds(0.2f);

        if (isBookBlankData)
        {
            loadingName = "blank_card";
        }
        // If isBookBlankData becomes true during the wait, the loop switches to waiting for the
        // blank card atlas instead; isStop ends the coroutine without touching the sprite.
        while (_cardAtlas.GetAtlas(loadingName) == null)
        {
            if (isBookBlankData)
            {
                loadingName = "blank_card";
            }
            if (isStop)
            {
                yield break;
            }
            yield return null;
        }

        UIAtlas atlas = _cardAtlas.GetAtlas(loadingName);
        if (atlas != null)
        {

            // The atlas object can appear before its sprite is registered, so this waits a frame
            // at a time for the named sprite too.
            while (atlas.GetSprite(loadingName) == null)
            {
                yield return null;
            }

            // The card may have been emptied while waiting; the art is applied only if a card or
            // id is still held.
            if (card != null || _card_id != 0)
            {
                cardSprite.spriteName = loadingName;
                cardSprite.atlas = atlas;
            }
        }
    }


    /// <summary>
    /// カード情報を表示するだけ
    /// </summary>
    /// <param name="_card">カードデータ</param>
    /// <param name="_eType">ソートのタイプ</param>
    /// <param name="_cardAtlas">カードの画像</param>
    /// <param name="_textureName">テクスチャの名前</param>
    /// <param name="_tapCallback">クリック時</param>
    /// <param name="_pressCallback">長押し時</param>
    public void Init(Data_card _card,
                        eSortType _eType,
                        UIAtlas _cardAtlas,
                        string _textureName,
                        Action<MenuCardData> _tapCallback = null,
                        Action<MenuCardData> _pressCallback = null,
                        bool _isEvolution = false)
    {

        // Shows a player card with the caller's atlas and optional texture name; a null card falls
        // through to EmptyData with that atlas.
        isTap = true;
        weaponIcon.enabled = false;
        card_frame.enabled = false;
        EventDelegate.Add(eventTriigger.onPress, OnPressCard);
        EventDelegate.Add(eventTriigger.onRelease, OnReleaseCard);
        tapCallback = _tapCallback;
        if (_card == null)
        {
            EmptyData(_cardAtlas);
            return;
        }

        if (card == null)
        {
            card = new Data_card();
        }
        card.CopyFrom(_card);
        eSortType = _eType;
        pressCallback = _pressCallback;
        // An empty texture name falls back to the name GuardiansUtil derives from the card.
        string loadingName = string.IsNullOrEmpty(_textureName) ? GuardiansUtil.GetTexCardName(card) : _textureName;
        // The atlas and sprite are reassigned only when the name differs, and a null atlas leaves
        // the current one in place.
        if (cardSprite.spriteName != loadingName)
        {
        
            if (_cardAtlas != null)
            {
                cardSprite.atlas = _cardAtlas;
            }
            cardSprite.spriteName = loadingName;
        }


        if (_card.favorite_flag == false)
        {
            if (_favoriteIcon != null)
            {
                favoriteIcon.gameObject.SetActive(_isEvolution ? false : _card.favorite_flag);
            }
        }
        else
        {
            favoriteIcon.gameObject.SetActive(_isEvolution ? false : _card.favorite_flag);
        }

        newSpriteEnable(_card.new_flag);

        mst_card makeCard = null;
        if (_isEvolution)
        {
            makeCard = Global.master<mst_card>()[_card.mst.evolution_mst_card_id];
        }
        else
        {
            makeCard = _card.mst;
        }
        SetupDrawData(makeCard, _isEvolution);

        JewelEquip(card);

        isInitEnd = true;
    }

    /// <summary>
    /// Shows the off-button sprite from uiAtlas for an empty team slot; unlike EmptyData it leaves
    /// the frame, labels and id alone.
    /// </summary>
    public void OrganizationEmpty()
    {
        card = null;
        cardSprite.atlas = uiAtlas;
        cardSprite.spriteName = "btn_card_off";
        isTeamNumberBG = false;
        newSpriteEnable(false);
    }

    /// <summary>
    /// 空のデータであることを表示する
    /// </summary>
    /// <param name="_cardAtlas">空のカードデータ</param>
    void EmptyData(UIAtlas _cardAtlas)
    {
        // Clearing both card and id makes LoadingCard, Update and OnEnable treat the item as
        // empty.
        card = null;
        _card_id = 0;

        if (cardSprite.spriteName != "blank_card")
        {
            if (_cardAtlas != null)
            {
                cardSprite.atlas = _cardAtlas;
            }
            else
            {
                // Without a caller atlas the blank atlas comes from AtlasManager, so blankAtlas
                // must already be created here.
                cardSprite.atlas = SingletonMonoBehaviour<AtlasManager>.Instance.blankAtlas.GetAtlas("blank_card");
            }
            cardSprite.spriteName = "blank_card";
        }
        else if (cardSprite.atlas == null)
        {
            cardSprite.atlas = _cardAtlas != null ? _cardAtlas : SingletonMonoBehaviour<AtlasManager>.Instance.blankAtlas.GetAtlas("blank_card");
        }
        // Reading sharingLabel builds the name belt; its text is set and then hidden straight
        // away.
        sharingLabel.text = Global.GetText("Guardian_Organization_Remove");
        sharingLabel.enabled = false;
        sharingBG.gameObject.SetActive(false);

        statusLabel.enabled = false;
        raritySprite.gameObject.SetActive(false);
        statusLabel.effectStyle = UILabel.Effect.Outline;

        favoriteIcon.gameObject.SetActive(false);

        // Jewel widgets are destroyed instead of hidden, so the next card starts with fresh ones.
        DestroyJewel();

        keySpriteEnable(false);

        weaponIcon.enabled = false;
        card_frame.enabled = false;
    }

    /// <summary>
    /// ソートタイプに応じてステータスラベルに表示する内容を変える
    /// </summary>
    /// <param name="_eType">ソートのタイプ</param>
    public void SetStatusData(eSortType _eType, bool _isEvolution = false)
    {
        // Fills the bottom label and rarity badge for the given sort type; nothing happens until
        // SetupDrawData has set mstCard.
        if (mstCard == null)
        {
            return;
        }

        statusLabel.enabled = true;
        raritySpriteEnable(true);
        // Rarity is zero-padded to two digits, so rarity 3 selects card_thum_raritynum_03.
        raritySprite.spriteName = "card_thum_raritynum_" + mstCard.rarity.ToString("00");

        switch (_eType)
        {
            // No sort type hides the label, the rarity badge and the new icon.
            case eSortType.None:
                statusLabel.enabled = false;
                raritySpriteEnable(false);
                newSpriteEnable(false);
                break;
            case eSortType.Weapon:
                statusLabel.text = GetWeaponString((Configuration.eWeaponCd)mstCard.weapon_cd);
                break;
            case eSortType.Cost:
                statusLabel.text = mstCard.cost.ToString();
                break;
            case eSortType.Element:
            case eSortType.Rarity:
            case eSortType.GetDate:
            // Element, rarity, date and level sorts all show the level.
            case eSortType.Level:
                {
                    string lv = Global.GetText("Common_Lv");
                    if (card == null)
                    {
                        statusLabel.text = lv + "1";
                    }
                    else
                    {
                        if (card.lv == 0 || _isEvolution == true)
                        {
                            statusLabel.text = lv + "1";
                        }
                        else
                        {
                            // The level is capped at limit_lv: level 45 with a limit of 40 shows
                            // Lv40, and level 0 or an evolution preview shows Lv1.
                            statusLabel.text = lv + ((card.lv >= card.limit_lv) ? card.limit_lv.ToString() : card.lv.ToString());
                        }
                    }

                    // While the list header is the picture-book pattern the level text is blanked.
                    if (SingletonMonoBehaviour<MenuUIRoot>.Instance.global.GetHeader() == GuardianListPatternEx.GetPatternName(GuardianListPattern.PictorialBook))
                    {
                        statusLabel.text = string.Empty;
                    }
                    break;
                }
            // Hp, Atk and Def show the held card's current value and otherwise the master record's
            // initial value.
            case eSortType.Hp:
                {
                    if (card != null)
                    {
                        statusLabel.text = card.hp.ToString();
                    }
                    else if (mstCard != null)
                    {
                        statusLabel.text = mstCard.init_hp.ToString();
                    }
                    else if (_card_id != 0)
                    {
                        statusLabel.text = Global.master<mst_card>()[_card_id].init_hp.ToString();
                    }
                    else
                    {
                        statusLabel.text = string.Empty;
                        raritySpriteEnable(false);
                        newSpriteEnable(false);
                    }
                    break;
                }
            case eSortType.Atk:
                {
                    if (card != null)
                    {
                        statusLabel.text = card.atk.ToString();
                    }
                    else if (mstCard != null)
                    {
                        statusLabel.text = mstCard.init_atk.ToString();
                    }
                    else if (_card_id != 0)
                    {
                        statusLabel.text = Global.master<mst_card>()[_card_id].init_atk.ToString();
                    }
                    else
                    {
                        statusLabel.text = string.Empty;
                        raritySpriteEnable(false);
                        newSpriteEnable(false);
                    }
                    break;
                }
            case eSortType.Def:
                {
                    if (card != null)
                    {
                        statusLabel.text = card.def.ToString();
                    }
                    else if (mstCard != null)
                    {
                        statusLabel.text = mstCard.init_def.ToString();
                    }
                    else if (_card_id != 0)
                    {
                        statusLabel.text = Global.master<mst_card>()[_card_id].init_def.ToString();
                    }
                    else
                    {
                        statusLabel.text = string.Empty;
                        raritySpriteEnable(false);
                        newSpriteEnable(false);
                    }
                    break;
                }
            case eSortType.Card_Id:
                {
                    // The master sort_no is appended to the localized number title.
                    statusLabel.text = Global.GetText("Common_Number_Title") + mstCard.sort_no;
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// 武器アイコンの設定
    /// </summary>
    void SetWeaponIcon(mst_card _card)
    {
        // A null record leaves the icon as it was, which after Init means hidden.
        if (_card == null)
        {
            return;
        }
        weaponIcon.enabled = true;
        weaponIcon.spriteName = GuardiansUtil.GetWeaponIconName(_card);
    }

    /// <summary>
    /// 売却数を非表示にする
    /// </summary>
    public void SetSellCount()
    {
        // Hides the badge; the old count text stays on the label until the next SetSellCount(int).
        SetSellCount(false, 0);
    }

    /// <summary>
    /// 売却数を表示する
    /// </summary>
    /// <param name="_count"></param>
    public void SetSellCount(int _count)
    {
        SetSellCount(true, _count);
    }

    /// <summary>
    /// 売却数を切り替える
    /// </summary>
    /// <param name="_isSell"></param>
    /// <param name="count"></param>
    void SetSellCount(bool _isSell, int count)
    {
        // Writing isCounterBG builds the badge if needed; the label is built and filled only when
        // showing.
        isCounterBG = _isSell;
        if (isCounterBG)
        {
            counterLabel.text = count.ToString();
        }
    }

    /// <summary>
    /// リーダーをセット
    /// </summary>
    public void SetTeamLeader()
    {
        // Number 0 is read as the leader by SetTeamNumber.
        SetTeamNumber(true, 0);
    }

    /// <summary>
    /// 編成中のナンバーを非表示にする
    /// </summary>
    public void SetTeamNumber()
    {
        SetTeamNumber(false, 0);
    }

    /// <summary>
    /// 編成中のナンバーを設定する
    /// </summary>
    /// <param name="_number"></param>
    public void SetTeamNumber(int _number)
    {
        SetTeamNumber(true, _number);
    }

    /// <summary>
    /// 編成中のナンバーを表示するかどうか
    /// </summary>
    /// <param name="_isSelect"></param>
    /// <param name="_number"></param>
    void SetTeamNumber(bool _isSelect, int _number)
    {
        // Hiding touches only the belt object; colours and text are set only when shown.
        isTeamNumberBG = _isSelect;
        if (isTeamNumberBG)
        {
            // 0 shows the leader text and 4 the extra text; any other value, such as 2, looks up
            // Guardian_Organization_Member_Title_2 and falls back to a default built from the
            // number.
            if (_number == 0)
            {
                teamNumberBG.color = Color.white;
                teamNumberLabel.color = Color.black;
                // The [i] and [/i] pairs are NGUI markup that italicize the label text.
                teamNumberLabel.text = "[i]" + Global.GetText("Guardian_Organization_Leader_Jp") + "[/i]";
            }
            else if (_number == 4)
            {
                teamNumberBG.color = Color.white;
                teamNumberLabel.color = Color.black;
                teamNumberLabel.text = "[i]" + Global.GetText("Guardian_Organization_Extra") + "[/i]";

            }
            else
            {
                teamNumberBG.color = Color.white;
                teamNumberLabel.color = Color.black;
                string getText = "Guardian_Organization_Member_Title_" + _number.ToString();
                teamNumberLabel.text = "[i]" + UtilText.GetText(getText, "ガーディアン" + _number.ToString()) + "[/i]";
            }
        }
    }

    /// <summary>
    /// 宝石装飾中のアイコンを表示するかどうか
    /// </summary>
    /// <param name="_isEnable"></param>
    public void SetJewelEquipIcon(bool _isEnable)
    {
        // Writing isJewelEquip builds the jewel widgets if needed; the icon's GameObject is
        // toggled as well as the component.
        isJewelEquip = _isEnable;
        jewelSprite.gameObject.SetActive(_isEnable);
    }

    /// <summary>
    /// 宝石装飾中のアイコンのアトラスを設定する
    /// </summary>
    /// <param name="_atlas"></param>
    /// <param name="_id"></param>
    public void SetJewelAtlas(JewelAtlas _atlas, ulong _id)
    {
        // Assigns at once without waiting, so the atlas must already hold the texture;
        // CheckJewelAtlas is the waiting form.
        string textureName = GuardiansUtil.GetTexJewelName(_id);
        jewelSprite.atlas = _atlas.GetAtlas(textureName);
        jewelSprite.spriteName = textureName;
    }

    /// <summary>
    /// 宝石装飾中のアイコンのアトラスを設定するのを確認する
    /// </summary>
    /// <param name="_atlas"></param>
    /// <param name="_id"></param>
    public IEnumerator CheckJewelAtlas(JewelAtlas _atlas, ulong _id)
    {
        // Checks isStop only at the start; an id of zero means no jewel and ends it at once.
        if (isStop)
        {
            yield break;
        }

        if (_id == 0)
        {
            yield break;
        }
        while (_atlas == null)
        {
            yield return null;
        }
        string name = GuardiansUtil.GetTexJewelName(_id);

        // Polls once per frame until the jewel's atlas is available, then applies atlas and sprite
        // name.
        while (_atlas.GetAtlas(name) == null)
        {
            yield return null;
        }
        jewelSprite.atlas = _atlas.GetAtlas(name);
        jewelSprite.spriteName = name;

    }

    /// <summary>
    /// カードのあるパラメータから武器名の表示を決める
    /// </summary>
    /// <param name="_eType"></param>
    /// <returns></returns>
    string GetWeaponString(Configuration.eWeaponCd _eType)
    {
        // Both shield codes share one text; an unmapped code gives an empty string.
        switch (_eType)
        {
            case Configuration.eWeaponCd.Sword:
                return UtilText.GetText("Weapon_Type_LargeSword");
            case Configuration.eWeaponCd.Axe:
                return UtilText.GetText("Weapon_Type_Axe");
            case Configuration.eWeaponCd.Spear:
                return UtilText.GetText("Weapon_Type_Spear");
            case Configuration.eWeaponCd.Longsword:
                return UtilText.GetText("Weapon_Type_LongSword");
            case Configuration.eWeaponCd.Bow:
                return UtilText.GetText("Weapon_Type_Bow");
            case Configuration.eWeaponCd.AttackShield:
                return UtilText.GetText("Weapon_Type_Shield");
            case Configuration.eWeaponCd.Shield:
                return UtilText.GetText("Weapon_Type_Shield");
            case Configuration.eWeaponCd.Cane:
                return UtilText.GetText("Weapon_Type_Wand_MAG_Jp");
            case Configuration.eWeaponCd.Enhance:
                return UtilText.GetText("Weapon_Type_Wand_ENH_Jp");
            case Configuration.eWeaponCd.Jamming:
                return UtilText.GetText("Weapon_Type_Wand_JAM_Jp");
            case Configuration.eWeaponCd.heal:
                return UtilText.GetText("Weapon_Type_Wand_HEAL_Jp");
            default:
                return string.Empty;
        }
    }

    // _mstを使用してカードの表示に必要なデータをセットアップする
    void SetupDrawData(mst_card _mst, bool _isEvolution)
    {
        // mstCard must be set before SetStatusData at the end, which returns early while it is
        // null.
        mstCard = _mst;
        SetWeaponIcon(_mst);
        frameeElement = _mst.element_cd;
        card_frame.enabled = true;

        // The name belt is hidden only when it already exists, so drawing a card never builds it.
        if (_sharingLabel != null)
        {
            sharingLabel.enabled = false;
            sharingBG.gameObject.SetActive(false);
        }
        statusLabel.effectStyle = UILabel.Effect.Outline;
        statusLabel.enabled = true;

        if (card != null)
        {
            // The key icon follows the favorite flag of a held player card; master-only cards
            // leave it as Init set it.
            keySpriteEnable(card.favorite_flag);
        }
        SetStatusData(eSortType, _isEvolution);
    }

    /// <summary>
    /// MenuCardDataが保持するカード情報を更新する
    /// </summary>
    /// <param name="_card"></param>
    public void UpdateDataCard(Data_card _card)
    {
        // A card with a user card id of zero is treated as a bare master card and redrawn by its
        // master id; null empties the slot.
        if (_card != null)
        {
            if (_card.usr_user_card_id != 0)
            {
                if (card == null)
                {
                    card = new Data_card();
                }
                card.CopyFrom(_card);
                favoriteIcon.gameObject.SetActive(card.favorite_flag);
                // A favorited card has its sell-count badge hidden.
                if (card.favorite_flag == true)
                {
                    SetSellCount();
                }
                newSpriteEnable(_card.new_flag);

                SetupDrawData(_card.mst, false);
                JewelEquip(_card);
            }
            else
            {
                UpdateDataCard(_card.mst_card_id);
            }
        }
        else
        {
            EmptyData(null);
        }
    }

    /// <summary>
    /// MenuCardDataが保持するカード情報を更新する
    /// </summary>
    /// <param name="_mst_card"></param>
    public void UpdateDataCard(mst_card _mst_card)
    {
        // The player card is dropped first, so only master data is drawn; a record with id zero
        // reaches the ulong overload, which empties the slot.
        card = null;
        if (_mst_card != null)
        {
            if (_mst_card.mst_card_id != 0)
            {
                mstCard = _mst_card;
                _card_id = _mst_card.mst_card_id;
                SetupDrawData(_mst_card, false);
            }
            else
            {
                UpdateDataCard(_mst_card.mst_card_id);
            }
        }
        else
        {
            EmptyData(null);
        }
    }

    void JewelEquip(Data_card _card)
    {
        if (_card == null)
            return;
        // The coroutine runs on the AtlasManager singleton, so it keeps running when this card's
        // object is disabled.
        jewelRequest++;
        SingletonMonoBehaviour<AtlasManager>.Instance.StartCoroutine(CreateJewelAtlas(_card));
    }

    IEnumerator CreateJewelAtlas(Data_card _card)
    {
        // Captures the generation at start; only the run whose number still matches after loading
        // may change the icon.
        int request = jewelRequest;
        if (_card.usr_user_jewel_id != 0)
        {
            SingletonMonoBehaviour<AtlasManager>.Instance.CreateJewelAtlas("JewelAtlas");
            string name = GuardiansUtil.GetTexJewelName(_card.mst_jewel_id);
            // Waits for AtlasManager to add this jewel's texture to the jewel atlas.
            yield return SingletonMonoBehaviour<AtlasManager>.Instance.StartCoroutine(SingletonMonoBehaviour<AtlasManager>.Instance.AddTexJewelAtlas(name));

            // Stops if this component was destroyed (Unity null), a newer JewelEquip began, or the
            // card was emptied meanwhile.
            if (this == null || request != jewelRequest || card == null)
            {
                yield break;
            }

            SetJewelEquipIcon(true);

            SingletonMonoBehaviour<AtlasManager>.Instance.StartCoroutine(CheckJewelAtlas(SingletonMonoBehaviour<AtlasManager>.Instance.jewelAtlas, _card.mst_jewel_id));
        }
        else
        {
            // A card with no jewel hides the icon at once without waiting.
            SetJewelEquipIcon(false);
        }
    }

    /// <summary>
    /// MenuCardDataが保持するカード情報を更新する
    /// </summary>
    /// <param name="_mst_card_id"></param>
    public void UpdateDataCard(ulong _mst_card_id)
    {
        // Shows a card by master id, dropping any held player card and hiding the favorite icon;
        // zero empties the slot.
        if (_mst_card_id != 0)
        {
            card = null;
            _card_id = _mst_card_id;
            favoriteIcon.gameObject.SetActive(false);
            mst_card makeCard = Global.master<mst_card>()[_card_id];
            SetupDrawData(makeCard, false);
        }
        else
        {
            EmptyData(null);
        }
    }

    /// <summary>
    /// カードの深度の更新
    /// </summary>
    /// <param name="_depth"></param>
    public void UpdateDepth(int _depth)
    {
        // Adds the offset to every widget under this card; GetComponentsInChildren without
        // includeInactive skips inactive objects, so hidden badges keep their old depth.
        UIWidget[] widgetArr = GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in widgetArr)
        {
            widget.depth += _depth;
        }
    }

    bool IsTouchCountCheck(int _count)
    {
        // True when more touches than the given count are down; the touch handlers pass 1 so
        // multi-touch gestures are ignored.
        return Input.touchCount > _count;
    }

    void OnEnable()
    {
        // Art is reloaded on each enable; an uninitialised or empty item starts nothing.
        if (!isInitEnd)
        {
            return;
        }
        if (card != null || _card_id != 0)
        {
            isStop = false;
            if (SingletonMonoBehaviour<AtlasManager>.Instance.blankAtlas == null)
            {
                // If the blank atlas does not exist yet, it is created and filled from here.
                SingletonMonoBehaviour<AtlasManager>.Instance.CreateBlankCardAtlas();
                StartCoroutine(SingletonMonoBehaviour<AtlasManager>.Instance.AddTexBlankCardAtlas("blank_card"));
            }

            StartCoroutine(Wait());
        }
    }

    IEnumerator Wait()
    {
        // LoadingCard needs the blank atlas for its placeholder, so this waits frame by frame for
        // AtlasManager to create it.
        while (SingletonMonoBehaviour<AtlasManager>.Instance.blankAtlas == null)
        {
            yield return null;
        }
        StartCoroutine(LoadingCard(SingletonMonoBehaviour<AtlasManager>.Instance.cardAtlas, SingletonMonoBehaviour<AtlasManager>.Instance.blankAtlas.GetAtlas("blank_card")));
    }

    void OnDisable()
    {
        // Loading coroutines read this flag at their next check and end early.
        isStop = true;
    }

    /// <summary>
    /// タップしたら呼ばれる関数
    /// </summary>
    public void OnClicked()
    {
        // With no callback registered a tap does nothing.
        if (tapCallback != null)
        {
            tapCallback(this);
        }
    }

    /// <summary>
    /// 長押し判定用の関数
    /// </summary>
    public void OnPressCard()
    {
        // Presses made while more than one finger is down are ignored; the drag tally restarts at
        // zero.
        if (IsTouchCountCheck(1))
        {
            return;
        }
        isPress = true;
        startPos = Vector3.zero;
    }

    public void OnReleaseCard()
    {
        // isPress is cleared before the multi-touch check, so a second finger still stops
        // long-press timing; the tap fires only if no long press or drag used this gesture.
        isPress = false;
        if (IsTouchCountCheck(1))
        {
            return;
        }
        if (isCallPressFunction == false)
        {
            OnClicked();
        }
        isCallPressFunction = false;
        isDrag = false;
        pressTime = 0f;
    }

    void OnDrag(Vector2 _delta)
    {
        // Adds absolute deltas so movement in opposite directions still counts: deltas (6, 2), (6,
        // 1) and (5, 0) sum to 17 on x, passing 15.
        startPos = new Vector3(
            startPos.x + Math.Abs(_delta.x),
            startPos.y + Math.Abs(_delta.y),
            startPos.z);

        // Past 15 units on either axis the gesture is a drag: long-press timing stops and the
        // release will not fire a tap.
        if (Math.Abs(startPos.x) > 15f || Math.Abs(startPos.y) > 15f)
        {
            isDrag = true;
            isPress = false;
            isCallPressFunction = true;
            pressTime = 0f;
        }
    }

    void Update()
    {
        // With more than one touch down the long-press timer and the blinking both pause.
        if (IsTouchCountCheck(1))
        {
            return;
        }

        if (isPress == true && isDrag == false)
        {
            pressTime += Time.deltaTime;
            // With the default limit of 1 second and frames about 0.0167 s apart, the press fires
            // after about 60 frames; isCallPressFunction then keeps the release from also tapping.
            if (pressTimeLimit <= pressTime)
            {
                pressTime = 0f;
                isPress = false;
                isCallPressFunction = true;
                if (pressCallback != null)
                {
                    // Empty slots never report a long press; a sound plays before the callback.
                    if (card != null || card_id != 0)
                    {
                        SoundManager.PlaySE(38, false);
                        pressCallback(this);
                    }
                }
            }
        }
        // Blinks only belts that have been built.
        if (_sharingBG != null)
        {
            BlinkLabel(_sharingBG, _sharingLabel);
        }
        if (_teamNumberBG != null)
        {
            BlinkLabel(_teamNumberBG, _teamNumberLabel);
        }
    }

    void BlinkLabel(UISprite _sprite, UILabel _label)
    {
        if (_sprite == null || _label == null)
        {
            return;
        }

        // Since 0.5f / 1f is 0.5, rate is sin(1.2 t) * 0.5 + 0.5, swinging between 0 and 1 about
        // every 5.2 seconds.
        float rate = Mathf.Sin(Time.time * 1.2f) * 0.5f + 0.5f / 1f;
        _sprite.color = new Color(1f, 1f, 1f, rate);
        _label.alpha = rate;
    }

    void SetupSprite(UISprite _sp, string _spriteName, int _depth, Vector2 _size, UIBasicSprite.Type _spType)
    {
        // Every lazily built sprite takes uiAtlas here; the jewel backing sprite swaps in
        // guardianAtlas afterwards.
        _sp.atlas = uiAtlas;
        _sp.spriteName = _spriteName;
        _sp.depth = _depth;
        _sp.SetDimensions((int)_size.x, (int)_size.y);
        _sp.type = _spType;
    }

    /// <summary>
    /// アライメントを設定する
    /// </summary>
    /// <param name="_widget"></param>
    /// <param name="_target"></param>
    /// <param name="_relative"></param>
    /// <param name="_absolute"></param>
    void SetAnchors(UIWidget _widget, Transform _target, Vector4 _relative, Vector4 _absolute)
    {
        // 左位置
        _widget.leftAnchor.target = _target;
        // Vector components map x to left, y to right, z to bottom and w to top; relatives are
        // clamped to 0..1 and offsets truncated, so 1.2 becomes 1 and 29.7 becomes 29.
        _widget.leftAnchor.relative = CheckRelative(_relative.x);
        _widget.leftAnchor.absolute = (int)_absolute.x;

        // 右位置
        _widget.rightAnchor.target = _target;
        _widget.rightAnchor.relative = CheckRelative(_relative.y);
        _widget.rightAnchor.absolute = (int)_absolute.y;

        // 下位置
        _widget.bottomAnchor.target = _target;
        _widget.bottomAnchor.relative = CheckRelative(_relative.z);
        _widget.bottomAnchor.absolute = (int)_absolute.z;

        // 上位置
        _widget.topAnchor.target = _target;
        _widget.topAnchor.relative = CheckRelative(_relative.w);
        _widget.topAnchor.absolute = (int)_absolute.w;

        // ResetAnchors then UpdateAnchors applies the new anchors right away instead of on a later
        // frame.
        _widget.ResetAnchors();
        _widget.UpdateAnchors();
    }

    /// <summary>
    /// 無効な値ならそれを修正して返す
    /// </summary>
    /// <param name="_value"></param>
    /// <returns></returns>
    float CheckRelative(float _value)
    {
        return CheckRelative(_value, 0f, 1f);
    }

    /// <summary>
    /// _minから_maxの間であるか確認して返す
    /// </summary>
    /// <param name="_value"></param>
    /// <param name="_min"></param>
    /// <param name="_max"></param>
    /// <returns></returns>
    float CheckRelative(float _value, float _min, float _max)
    {
        // Clamps into [_min, _max]: with 0 and 1, -0.2 gives 0 and 1.5 gives 1.
        return _value < _min ? _min : (_value > _max ? _max : _value);
    }

    public void SetCardLv(uint _lv)
    {
        string lvText = Global.GetText("Common_Lv");
        // Writes the level text directly with no cap; the next SetStatusData call overwrites it.
        statusLabel.text = lvText + _lv.ToString();
    }
}
