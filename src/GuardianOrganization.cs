/*
 * Runs the deck-editing screen for one deck: it builds a view for each slot, moves cards between
 * the card list and the deck slots, and saves the result to the server. SetNowDeck must run first.
 * It stores the callbacks, loads the working deck `tmpDeck` and fills `changeDeckArray` with one
 * user card id per slot, where 0 means an empty slot. After that, the slot-click and list-click
 * handlers change those two arrays together, recompute the spare cost, the HP total and the cost
 * label, and report the spare cost back to the list through `listChangeCallback`. ApiRequest
 * checks the edited ids and either sends them to "deck/update" or returns without saving.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class GuardianOrganization : MonoBehaviour
{
    [Header("---リスト表示範囲上(編成画面用)")]
    [SerializeField]
    private UIWidget topListWidget;
    public UIWidget TopWidget { get { return this.topListWidget; } }

    [Header("---カード配置用親オブジェクト")]
    [SerializeField]
    private Transform tsCardParent;
    [Header("---カードプレハブ")]
    [SerializeField]
    private GameObject cardPrefab;
    [Header("---リーダースキル")]
    [SerializeField]
    private UILabel lSkill = null;
    [SerializeField]
    private UILabel lSKillDescription = null;

    [Header("---合計HP")]
    [SerializeField]
    private UILabel sumHpLabel = null;
    public string setSumHpText { set { if (this.sumHpLabel != null)this.sumHpLabel.text = value; } }

    [SerializeField]
    [Header("---総コスト")]
    private UILabel sumCostLabel = null;
    public string setSumCostText { set { if (this.sumCostLabel != null)this.sumCostLabel.text = value; } }


    /// <summary>
    /// Slot views, one per deck slot, created in SetNowDeck. Each view's GameObject name ("Card_1",
    /// "Card_2", …) is how DeckCardClicked finds its slot index.
    /// </summary>
    MenuCardData[] deckArray = new MenuCardData[Data_deck.CARD_NUM];

    /// <summary>
    /// Working copy of the deck being edited. It holds full card data per slot, and
    /// `changeDeckArray` holds the matching ids.
    /// </summary>
    Data_deck tmpDeck = new Data_deck();

    public Data_card[] DeckCards { get { return this.tmpDeck.card; } }

    public ulong[] Deck { get { return this.changeDeckArray; } }
    /// <summary>
    /// User card id for each slot, with 0 for an empty slot. Every check in this class reads the
    /// deck from here, not from `tmpDeck`.
    /// </summary>
    private ulong[] changeDeckArray = new ulong[Data_deck.CARD_NUM];

    /// <summary>
    /// Spare cost left under `maxCost`, clamped at 0. It is forced to 0 while no slot is empty, and
    /// DataCheck uses it to gray out list cards that no longer fit.
    /// </summary>
    private uint restCost = 0;

    private UIAtlas blankAtlas = null;
    private AtlasManager atlasMgr { get { return SingletonMonoBehaviour<AtlasManager>.Instance; } }

    private int deckNo = 0;
    public int DeckNo { get { return this.deckNo; } }

    /// <summary>
    /// Slot being worked on during one click, or -1. Each handler resets it to -1 when it finishes.
    /// DataCheck and ApiRequest still use it as the slot that gets `backupCardId`.
    /// </summary>
    private int selectDeckCardIndex = -1;

    private int maxCost = 0;

    private Action<uint, ulong[]> listChangeCallback = null;
    private Action<MenuCardData> detailCallback = null;
    private Action<ulong, int> teamOutCallback = null;
    private Action<ulong> frameChangeCallback = null;

    private bool isInitEnd = false;

    /// <summary>
    /// Id held aside while a slot is changed. Whenever it is non-zero, DataCheck and ApiRequest
    /// write it back into the selected slot.
    /// </summary>
    private ulong backupCardId = 0;
    /// <summary>
    /// Id of the last list card put into the deck. DataCheck frames that card in the list.
    /// </summary>
    private ulong selectListCardId = 0;

    /// <summary>
    /// Set by OnDestroy so that ResetCardAtlas stops its frame-by-frame loop once the object is
    /// gone.
    /// </summary>
    private bool isDestroy = false;

    /// <summary>
    /// Apiリクエスト用フラグ
    /// falseならセーブしてから通信、trueならそのまま通信
    /// </summary>
    public bool isApi { get; set; }

    /// <summary>
    /// Index of the last deck slot clicked, including slots that turn out to be empty.
    /// </summary>
    public int deckIdx { get; set; }
    private UIButton setButton;

    void OnDestroy() { this.isDestroy = true; }

    public void SetActive(bool _isActive)
    {
        this.gameObject.SetActive(_isActive);
    }

    private void SetDeckData(int _index, ulong _value)
    {
        this.changeDeckArray[_index] = _value;
    }

    /// <summary>
    /// Fills the leader skill labels. A null card shows a fixed placeholder name with an empty
    /// description. A card without a leader skill leaves both labels empty. Either label may be
    /// unassigned and is then skipped.
    /// </summary>
    private void SetLeaderSkill(Data_card card)
    {
        string leaderName = string.Empty;
        string leaderDescription = string.Empty;
        if (card == null)
        {
            leaderName = "なし";
        }
        else
        {
            if (card.mstLeaderSkill != null)
            {
                leaderName = card.mstLeaderSkill.leader_skill_name;
                leaderDescription = card.mstLeaderSkill.description;
            }
        }
        if (this.lSkill != null)
        {
            this.lSkill.text = leaderName;
        }
        if (this.lSKillDescription != null)
        {
            this.lSKillDescription.text = leaderDescription;
        }
    }


    /// <summary>
    /// Coroutine that initialises the screen and builds one slot view per deck card. It spends two
    /// frames on each slot, and `isInitEnd` only becomes true at the very end.
    /// </summary>
    public IEnumerator SetNowDeck(object _lastData, Api_mypage _mypage, UIAtlas _blankAtlas, Action<MenuCardData> _detailCallback, Action<uint, ulong[]> _listChangeCallback, Action<ulong, int> _teamOutCallback, Action<ulong> _frameChangeCallback)
    {
        this.isInitEnd = false;
        this.isApi = false;

        // With no deck number given, nothing is set up and `isInitEnd` stays false, so
        // CardColorChange never calls back.
        if (_lastData == null)
        {
            yield break;
        }

        // `_lastData` must be a boxed uint: the unbox to uint throws for any other boxed type
        // before the value is narrowed to int.
        this.deckNo = (int)(uint)_lastData;
        this.maxCost = (int)_mypage.user_data.max_cost;
        this.blankAtlas = _blankAtlas;
        this.detailCallback = _detailCallback;
        this.listChangeCallback = _listChangeCallback;
        this.teamOutCallback = _teamOutCallback;
        this.frameChangeCallback = _frameChangeCallback;

        this.tmpDeck.Init(_mypage.deck_list[this.deckNo].data, _mypage.card_list);

        // Runs while `isInitEnd` is still false, so the spare cost is stored but the list is not
        // told yet.
        this.CalculateLimitCost();

        {
            // Copies each slot's user card id into `changeDeckArray`, writing 0 for empty slots.
            for (int index = 0; index < this.tmpDeck.card.Length; ++index)
            {
                Data_card card = this.tmpDeck.card[index];
                if (card != null)
                {
                    SetDeckData(index, this.tmpDeck.card[index].usr_user_card_id);
                }
                else
                {
                    SetDeckData(index, 0);
                }
            }
        }

        GameObject go = null;
        for (int i = 0; i < this.tmpDeck.card.Length; ++i)
        {
            go = GameObject.Instantiate(this.cardPrefab) as GameObject;

            if (go == null)
            {
                continue;
            }

            Util.Attach(this.tsCardParent, go.transform);
            // Slots 0–3 are spaced 190 apart starting at x = -190, so slot 0 sits at -190, slot 1
            // at 0 and slot 2 at 190. Any later slot uses a 130 step from the same start.
            go.transform.localPosition = (i < 4)
                ? new Vector3(-190 + (i * 190), -100, 0)
                : new Vector3(-190 + (i * 130), -100, 0);

            // Names are 1-based, and DeckCardClicked parses the number after the underscore to
            // find the slot.
            go.name = "Card_" + (i + 1);

            this.deckArray[i] = go.GetComponent<MenuCardData>();

            // Waits one frame between creating a view and initialising it, which spreads the setup
            // over several frames.
            yield return null;

            Data_card card = this.tmpDeck.card[i];

            string name = GuardiansUtil.GetTexCardName(card);

            this.deckArray[i].Init(this.tmpDeck.card[i], eSortType.Level, null, name, this.DeckCardClicked, detailCallback);

            if (card != null)
            {
                this.deckArray[i].SetJewelEquipIcon(false);
            }
            this.deckArray[i].newSpriteEnable(false);
            // An empty slot shows the blank atlas. A filled slot uses the card atlas looked up by
            // the card's texture name.
            this.deckArray[i].CardAtlas = (card == null) ? this.blankAtlas : this.atlasMgr.cardAtlas.GetAtlas(name);
            yield return null;


        }

        this.SetLeaderSkill(this.tmpDeck.card[0]);
        this.setSumHpText = this.tmpDeck.maxHp.ToString();
        // The -1 cast is below zero, so the check always falls back to Multi for the cost shown.
        eCostCalcType costType = (eCostCalcType)(-1);
        costType = (costType < 0) ? eCostCalcType.Multi : costType;
        uint cost = this.tmpDeck.CalculateCost(costType);
        // NGUI colour markup shows the total cost in red when it exceeds `maxCost` and in white
        // otherwise, e.g. "[ff0000]55[-] / 50".
        this.setSumCostText = ((cost > this.maxCost) ? "[ff0000]" : "[ffffff]") + cost + "[-] / " + this.maxCost;
        // The return button is looked up by object name once the slots are built. Later handlers
        // enable or disable it depending on the leader slot.
        setButton = GameObject.Find("ReturnGuradianButton").GetComponent<UIButton>();


        // From here on, CalculateLimitCost also pushes the spare cost and ids to the list through
        // `listChangeCallback`.
        this.isInitEnd = true;
    }

    /// <summary>
    /// デッキにセットしてあるカード
    /// 呼び出すごとにデッキにセットされているパラメータ変動
    /// </summary>
    private void DeckCardClicked(MenuCardData _menuCard)
    {
        // For a view named "Card_3", Split gives "3", so the slot index becomes 3 - 1 = 2.
        this.selectDeckCardIndex = int.Parse(_menuCard.name.Split('_')[1]);
        this.selectDeckCardIndex -= 1;
        this.deckIdx = this.selectDeckCardIndex;

        // リストの上段から操作できないように
        if (this.selectDeckCardIndex < 0) { return; }
        // Clicking an empty slot does nothing.
        if (this.tmpDeck.card[this.selectDeckCardIndex] == null) { return; }

        //リーダーカードがなければ
        if (selectDeckCardIndex == 0 && setButton != null)
        {
            // Emptying the leader slot (index 0) disables the return button and clears the leader
            // skill text until a new leader is set.
            setButton.isEnabled = false;
            SetLeaderSkill(null);
        }
        SoundManager.PlaySE(7);
        // Tells the list that this card has left the team (deck number -1), then clears the
        // backup.
        this.backupCardId = this.Deck[this.selectDeckCardIndex];
        this.SetDeckData(this.selectDeckCardIndex, 0);
        this.teamOutCallback(this.backupCardId, -1);
        this.backupCardId = 0;

        string spriteName = "blank_card";

        _menuCard.SetTeamNumber();

        // Turns the slot view back into a blank card with no jewel or key icon, then empties the
        // same slot in both `tmpDeck` and the id array.
        this.deckArray[this.selectDeckCardIndex].Init(null, eSortType.Level, this.blankAtlas, spriteName, this.DeckCardClicked);
        this.deckArray[this.selectDeckCardIndex].DestroyJewel();
        this.deckArray[this.selectDeckCardIndex].keySpriteEnable(false);
        this.tmpDeck.card[this.selectDeckCardIndex] = null;
        this.SetDeckData(this.selectDeckCardIndex, 0);
        // Recomputes the spare cost with the slot now empty. Because a slot is now empty, this
        // also refreshes the list colours.
        this.CalculateLimitCost();
        this.selectDeckCardIndex = -1;

        // HP and cost are recalculated from the edited `tmpDeck`, so the labels follow every
        // removal.
        this.tmpDeck.CalcMaxHp();
        this.setSumHpText = this.tmpDeck.maxHp.ToString();
        eCostCalcType costType = (eCostCalcType)(-1);
        costType = (costType < 0) ? eCostCalcType.Multi : costType;
        uint cost = this.tmpDeck.CalculateCost(costType);
        this.setSumCostText = ((cost > this.maxCost) ? "[ff0000]" : "[ffffff]") + cost + "[-] / " + this.maxCost;
    }



    /// <summary>
    /// 編成リスト上段のマテリアルカードをクリック
    /// </summary>
    public void ClickOrganization(MenuCardData _menuCard)
    {
        // null対策
        if (_menuCard.GetData == null) { return; }

        // Looks for the clicked list card in the deck by user card id. If it is found, the click
        // removes it from the deck instead of adding it.
        this.selectDeckCardIndex = -1;

        for (int i = 0; i < this.tmpDeck.card.Length; ++i)
        {
            if (this.tmpDeck.card[i] != null)
            {
                if (_menuCard.GetData.usr_user_card_id == this.tmpDeck.card[i].usr_user_card_id)
                {
                    this.selectDeckCardIndex = i;
                }
            }
        }

        //リーダーカードがなければ
        if (selectDeckCardIndex == 0 && setButton != null)
        {
            setButton.isEnabled = false;
            SetLeaderSkill(null);
        }

        bool isFinish = false;

        // Removal path: same steps as DeckCardClicked, but driven from the list card. It returns
        // before any add logic runs.
        if (this.selectDeckCardIndex >= 0)
        {
            isFinish = true;

            SoundManager.PlaySE(7);
            this.teamOutCallback(this.backupCardId, -1);
            this.backupCardId = 0;

            string spriteName = "blank_card";

            _menuCard.SetTeamNumber();

            this.deckArray[this.selectDeckCardIndex].Init(null, eSortType.Level, this.blankAtlas, spriteName, this.DeckCardClicked);
            this.deckArray[this.selectDeckCardIndex].DestroyJewel();
            this.deckArray[this.selectDeckCardIndex].keySpriteEnable(false);
            this.tmpDeck.card[this.selectDeckCardIndex] = null;
            this.SetDeckData(this.selectDeckCardIndex, 0);
            this.CalculateLimitCost();
            this.selectDeckCardIndex = -1;

            this.tmpDeck.CalcMaxHp();
            this.setSumHpText = this.tmpDeck.maxHp.ToString();
            eCostCalcType costType = (eCostCalcType)(-1);
            costType = (costType < 0) ? eCostCalcType.Multi : costType;
            uint cost = this.tmpDeck.CalculateCost(costType);
            this.setSumCostText = ((cost > this.maxCost) ? "[ff0000]" : "[ffffff]") + cost + "[-] / " + this.maxCost;

            return;
        }


        // Finds the first empty slot by scanning every slot except the last. If none of them is
        // empty, the index ends on the last slot.
        for (this.selectDeckCardIndex = 0; this.selectDeckCardIndex < this.tmpDeck.card.Length - 1; ++this.selectDeckCardIndex)
        {
            if (this.tmpDeck.card[this.selectDeckCardIndex] == null) { break; }

            if (this.selectDeckCardIndex == tmpDeck.card.Length - 1) { return; }
        }

        // Ending on slot 2 with that slot still filled means no free slot was found, so nothing is
        // added.
        if (this.selectDeckCardIndex == 2 && tmpDeck.card[this.selectDeckCardIndex] != null)
        {
            return;
        }

        // Spare cost before adding. For example, with `maxCost` 50 and a current Multi cost of 42,
        // `restCost` is 8, so a card costing 10 is refused below.
        int restCost = this.maxCost - (int)this.tmpDeck.CalculateCost(eCostCalcType.Multi);
        this.restCost = (uint)((restCost < 0) ? 0 : restCost);

        if (this.restCost < _menuCard.GetData.mst.cost)
        {
            bool isEqual = false;

            foreach (ulong id in this.Deck)
            {
                if (id != _menuCard.GetData.usr_user_card_id) { continue; }

                isEqual = true;
                break;
            }

            // A card that does not fit and is not already in the deck is rejected. Any backed-up
            // id is put back into the slot, and only the cancel sound plays.
            if (isEqual == false)
            {
                this.SetDeckData(this.selectDeckCardIndex, this.backupCardId);
                this.CalculateLimitCost();
                SoundManager.PlaySE(7);
                return;
            }
        }

        if (isFinish == false)
        {
            if (selectDeckCardIndex < 0) return;
            // Add path. A card placed in slot 0 becomes the leader, so its leader skill is shown
            // at once.
            SoundManager.PlaySE(6);
            if (selectDeckCardIndex == 0)
            {
                this.SetLeaderSkill(_menuCard.GetData);
            }

            if (this.selectDeckCardIndex == 2 && tmpDeck.card[this.selectDeckCardIndex] != null)
            {
                return;
            }

            int deckNo = -1;
            // Marks this list card as the selected frame and tells the list about the team change
            // before the id is written into the slot.
            this.selectListCardId = _menuCard.GetData.usr_user_card_id;
            this.frameChangeCallback(this.selectListCardId);
            this.teamOutCallback(this.backupCardId, deckNo);
            this.backupCardId = 0;

            // Stores the id first. `SetTeamNumber` then labels the list card with the slot it now
            // occupies.
            this.SetDeckData(this.selectDeckCardIndex, _menuCard.GetData.usr_user_card_id);

            _menuCard.SetTeamNumber(this.selectDeckCardIndex);

            // The slot view is set up in a coroutine that keeps selectDeckCardIndex as it starts,
            // before the index is reset to -1 a few lines below.
            this.StartCoroutine(SetCardAtlasData(_menuCard));

            // The empty slot gets a fresh Data_card, which is then filled by copying the list
            // card's data into it rather than keeping a reference.
            if (this.tmpDeck.card[this.selectDeckCardIndex] == null)
            {
                this.tmpDeck.card[this.selectDeckCardIndex] = new Data_card();
            }

            this.tmpDeck.card[this.selectDeckCardIndex].CopyFrom(_menuCard.GetData);
            isFinish = true;

            CalculateLimitCost();
            this.selectDeckCardIndex = -1;

            this.tmpDeck.CalcMaxHp();
            this.setSumHpText = this.tmpDeck.maxHp.ToString();
            eCostCalcType costType = (eCostCalcType)(-1);
            costType = (costType < 0) ? eCostCalcType.Multi : costType;
            uint cost = this.tmpDeck.CalculateCost(costType);
            this.setSumCostText = ((cost > this.maxCost) ? "[ff0000]" : "[ffffff]") + cost + "[-] / " + this.maxCost;
            // The return button is only enabled again once the leader slot is filled.
            if (tmpDeck.card[0] != null)
            {
                setButton.isEnabled = true;
            }
        }
    }

    /// <summary>
    /// UIの設定
    /// </summary>
    private IEnumerator SetCardAtlasData(MenuCardData _menuCard)
    {
        int slotIndex = this.selectDeckCardIndex;
        string name = GuardiansUtil.GetTexCardName(_menuCard.GetData);

        // Loads the card's texture atlas first if it is not yet in the atlas manager, waiting for
        // that load before the slot view is built.
        if (this.atlasMgr.cardAtlas.GetAtlas(name) == null)
        {
            yield return this.StartCoroutine(this.atlasMgr.AddTexCardAtlas(new List<string>() { name }));
        }

        // Rebuilds the slot view with the card's data and atlas, keeping the same click and detail
        // handlers used in SetNowDeck.
        this.deckArray[slotIndex].Init(_menuCard.GetData, eSortType.Level, this.atlasMgr.cardAtlas.GetAtlas(name), name, this.DeckCardClicked, this.detailCallback);

        this.deckArray[slotIndex].newSpriteEnable(false);

    }

    /// <summary>
    /// Coroutine that reloads the art of every slot view, starting one card per frame.
    /// </summary>
    public IEnumerator ResetCardAtlas(UIAtlas _blankAtlas)
    {
        this.blankAtlas = _blankAtlas;

        var deckList = this.deckArray;

        foreach (MenuCardData _cardData in deckList)
        {
            // Stops early once the component is destroyed, so no card loads start on a dead
            // object.
            if (this.isDestroy == true)
            {
                yield break;
            }
            // Each card's load runs as its own coroutine. This loop does not wait for it to
            // finish.
            this.StartCoroutine(_cardData.LoadingCard(this.atlasMgr.cardAtlas, _blankAtlas));
            yield return null;
        }
    }



    /// <summary>
    /// Sets the team badge, frame and colour of one list card from the current deck ids.
    /// </summary>
    public void DataCheck(MenuCardData _menuCard)
    {
        // Puts a held-back id into the selected slot so that card still counts as in the team
        // while the badges are set. The id is cleared again after the loop.
        if (this.backupCardId != 0)
        {
            this.SetDeckData(this.selectDeckCardIndex, this.backupCardId);
        }
        int deckIndex = 0;
        bool isMatch = false;

        // Empty slots are skipped but still counted. A match at slot 0 gets the leader mark, and a
        // match at any other slot gets its slot number.
        foreach (UInt64 tmpDeckId in this.Deck)
        {
            if (tmpDeckId == 0 || _menuCard.GetData == null)
            {
                ++deckIndex;
                continue;
            }

            if (tmpDeckId == _menuCard.GetData.usr_user_card_id)
            {
                if (deckIndex == 0)
                {
                    _menuCard.SetTeamLeader();
                }
                else
                {
                    _menuCard.SetTeamNumber(deckIndex);
                }
                isMatch = true;
                break;
            }

            // Each filled slot that does not match clears the card's team badge before moving on.
            _menuCard.SetTeamNumber();
            ++deckIndex;
        }
        if (this.backupCardId != 0)
        {
            this.SetDeckData(this.selectDeckCardIndex, 0);
        }
        // `isAll` becomes true if at least one slot is empty. `deckCount` counts the empty slots.
        bool isAll = false;
        sbyte deckCount = 0;
        foreach (UInt64 tmpDeckId in this.Deck)
        {
            if (tmpDeckId == 0)
            {
                isAll = true;
                ++deckCount;
            }
        }

        // True only when every slot is empty.
        bool isFullDeck = (deckCount == Data_deck.CARD_NUM);

        // A list entry with no card data is shown as an empty, inactive cell.
        if (_menuCard.GetData == null)
        {
            _menuCard.isStop = true;
            _menuCard.OrganizationEmpty();
            _menuCard.isFrameActive = false;
            // It is grayed when the leader slot holds the last selected list card.
            if (this.Deck[0] == this.selectListCardId)
            {
                _menuCard.CardColor = Color.gray;
            }
            else
            {
                _menuCard.CardColor = Color.white;
            }
            return;
        }

        _menuCard.isStop = false;
        _menuCard.isFrameActive = (_menuCard.GetData.usr_user_card_id == this.selectListCardId);

        // Cards in the deck stay white. If no slot is empty, every other card is grayed. If all
        // slots are empty, they are white.
        if (isMatch == true)
        {
            _menuCard.CardColor = Color.white;
            _menuCard.jewelSprite.color = Color.white;
            _menuCard.keySprite.color = Color.white;

        }
        else if (isAll == false)
        {
            _menuCard.CardColor = Color.gray;
            _menuCard.jewelSprite.color = Color.gray;
            _menuCard.keySprite.color = Color.gray;
        }
        else if (isFullDeck == true)
        {
            _menuCard.CardColor = Color.white;
            _menuCard.jewelSprite.color = Color.white;
            _menuCard.keySprite.color = Color.white;
        }
        else
        {
            // Otherwise a card stays white only if its cost fits the spare cost. With `restCost`
            // 8, a card of cost 8 is white and a card of cost 9 is gray.
            _menuCard.CardColor = (this.restCost >= _menuCard.GetData.mst.cost) ? Color.white : Color.gray;
            _menuCard.jewelSprite.color = _menuCard.CardColor;
            _menuCard.keySprite.color = _menuCard.CardColor;
        }
    }

    /// <summary>
    /// Recomputes `restCost` from the ids and the Multi cost, then passes it to the list.
    /// </summary>
    private void CalculateLimitCost()
    {
        bool isEmpty = false;
        foreach (ulong deckID in this.Deck)
        {
            if (deckID == 0)
            {
                isEmpty = true;
            }
        }

        if (isEmpty == false)
        {
            this.restCost = 0;
        }
        else
        {
            int multiCost = (int)this.tmpDeck.CalculateCost(eCostCalcType.Multi);
            int restCost = this.maxCost - multiCost;

            this.restCost = (uint)((restCost < 0) ? 0 : restCost);
        }
        // Every change to the deck ends here, which is how the list is told to recolour its cards.
        this.CardColorChange(this.restCost);
    }

    /// <summary>
    /// Compares the edited ids with a saved deck slot by slot. An empty saved slot matches only id
    /// 0, and the check stops at the first difference.
    /// </summary>
    private bool DeckCardComp(Data_deck _deck)
    {
        bool isComp = true;

        for (int i = 0; i < Deck.Length; ++i)
        {
            Data_card card = _deck.card[i];
            if (card == null)
            {
                isComp = (this.Deck[i] == 0);
            }
            else
            {
                isComp = (this.Deck[i] == card.usr_user_card_id);
            }

            if (isComp == false)
            {
                break;
            }
        }
        return isComp;
    }

    /// <summary>
    /// The deck is treated as having no leader while slot 0 holds id 0.
    /// </summary>
    private bool IsLeaderEmpty()
    {
        return (this.Deck[0] == 0);
    }

    /// <summary>
    /// True only when every slot holds 0.
    /// </summary>
    private bool IsAllEmpty()
    {
        int count = 0;
        foreach (var id in this.Deck)
        {
            if (id == 0)
            {
                ++count;
            }
        }
        return (count == Data_deck.CARD_NUM);
    }

    /// <summary>
    /// Compares the Multi cost of the working deck against `maxCost`.
    /// </summary>
    private bool IsCostOver()
    {
        uint cost = this.tmpDeck.CalculateCost(eCostCalcType.Multi);
        return (this.maxCost < cost);
    }

    /// <summary>
    /// Decides how to leave the screen. `_returnCallback` receives the server data with true after
    /// a save, null with true when leaving without a save, and null with false when the player must
    /// stay.
    /// </summary>
    public void ApiRequest(List<Data_deck> _deckList, Action<DataBase, bool> _returnCallback)
    {
        // Sends the edited deck to "deck/update", using a deck number that is 1-based. The return
        // callback only runs when the response contains "deck_list". Failures go to Failed, which
        // does nothing.
        Action apiCallback = () =>
        {
            var hash = new Hashtable();

            hash["usr_user_id"] = Global.user.id;
            hash["user_card_ids"] = this.GetOrganizationRequest();
            hash["use_deck_no"] = (uint)(this.DeckNo + 1);

            Api.Request("deck/update", hash, (result) =>
            {
                DataBase data = new DataBase(result);
                if (data.Contains("deck_list"))
                {
                    _returnCallback(data, true);
                }

            }, this.Failed);
        };

        // Shared checks before leaving. An all-empty deck is always refused.
        Action callback = () =>
        {

            if (IsAllEmpty() == true)
            {
                PopupAlert.CreateOk(UtilText.GetText("GuardianOrganization_Bar"), UtilText.GetText("Guardian_Organization_Empty_Deck"), null);
                _returnCallback(null, false);
                return;
            }

            // With `isApi` true the deck is sent without asking. Otherwise it is compared with the
            // saved deck first.
            if (this.isApi == true)
            {
                if (this.backupCardId != 0)
                {
                    this.SetDeckData(this.selectDeckCardIndex, this.backupCardId);
                }
                apiCallback();
            }
            else
            {

                if (this.backupCardId != 0)
                {
                    this.SetDeckData(this.selectDeckCardIndex, this.backupCardId);
                }

                // If the ids differ from the saved deck, the player is asked to confirm. An empty
                // leader stops this with a warning and no return callback.
                if (!this.DeckCardComp(_deckList[this.DeckNo]))
                {

                    if (this.IsLeaderEmpty())
                    {
                        PopupAlert.CreateOk(UtilText.GetText("GuardianOrganization_Bar"), UtilText.GetText("GuardianOrganization_LeaderEmpty"), null);
                        return;
                    }

                    // Button 1 saves and then returns. Button 2 returns without saving. Any other
                    // index does nothing.
                    PopupAlert.CreateOkNg(UtilText.GetText("GuardianOrganization_Bar"), UtilText.GetText("Guardian_Organization_Save_Check"), (_index) =>
                    {
                        switch (_index)
                        {
                            case 1: apiCallback(); break;
                            case 2: _returnCallback(null, true); break;
                            default: break;
                        }
                    });
                }
                else
                {
                    _returnCallback(null, true);
                }
            }
        };

        if (IsLeaderEmpty() == true)
        {
            // The held-back id is written into the leader slot before the checks run. If that id
            // is 0, the leader is still empty.
            this.Deck[0] = backupCardId;
            callback();
        }
        else
        if (IsCostOver() == true)
        {
            // A cost above `maxCost` blocks leaving. Confirming the popup only returns false.
            PopupAlert.CreateOk(UtilText.GetText("GuardianOrganization_Bar"), UtilText.GetText("Guardian_Organization_Cost_Over"), (_index) =>
            {
                switch (_index)
                {
                    case 1: _returnCallback(null, false); break;
                    default: break;
                }
            });
        }
        else
        {
            callback();

        }
    }

    /// <summary>
    /// Builds the "user_card_ids" value from the deck number and the ids in slots 0–2. For `DeckNo`
    /// 0 with ids 11, 0, 35, it builds "1,11,0,35-".
    /// </summary>
    private string GetOrganizationRequest()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append((this.DeckNo + 1) + ",");
        sb.Append(this.Deck[0] + ",");
        sb.Append(this.Deck[1] + ",");
        sb.Append(this.Deck[2] + "-");
        // Drops the trailing "-", so the example above becomes "1,11,0,35".
        sb.Remove(sb.Length - 1, 1);
        return sb.ToString();
    }

    /// <summary>
    /// Empty failure handler passed to Api.Request. It ends at once.
    /// </summary>
    public IEnumerator Failed()
    {
        yield break;
    }

    /// <summary>
    /// Callbacks are held back until SetNowDeck has finished, because the list callback is only
    /// assigned there.
    /// </summary>
    private void CardColorChange(uint _restCost)
    {
        if (this.isInitEnd == false)
        {
            return;
        }

        this.listChangeCallback(_restCost, this.Deck);
    }

    /// <summary>
    /// Reloads `tmpDeck` from the global mypage data for the same deck number and refreshes each
    /// slot view. The id array is left as it is.
    /// </summary>
    public void UpdateDeckCard()
    {
        this.tmpDeck.Init(SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.deck_list[this.deckNo].data, SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.card_list);
        for (int i = 0; i < this.tmpDeck.card.Length; i++)
        {
            this.deckArray[i].UpdateDataCard(this.tmpDeck.card[i]);
        }
    }

    /// <summary>
    /// Replaces each filled slot's card with the entry in the global card list that has the same
    /// user card id, then refreshes its view. SingleOrDefault yields null when no entry matches and
    /// throws when several match.
    /// </summary>
    public void SetNowDeckCard()
    {
        for (int i = 0; i < this.deckArray.Length; i++)
        {
            if (this.DeckCards[i] != null)
            {
                this.DeckCards[i] = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.card_list.SingleOrDefault((c) => c.usr_user_card_id == this.DeckCards[i].usr_user_card_id);
                this.deckArray[i].UpdateDataCard(this.DeckCards[i]);
            }
        }
    }
}
