/*
 * Runs a popup where the player picks element filters, weapon filters and one sort type for a card
 * list, then hands the filtered and sorted result back through a callback. One of four Open
 * overloads builds a SortFilterGroup (either defaults or values restored from PlayerPrefs), stores
 * the callback and creates the matching sort logic. openEnd then wires the toggles and sort
 * buttons to that group and sets isOpenEnd, which the handlers that edit the group check before
 * doing anything. Those handlers change group.elementBit, group.weaponBit and group.sortType.
 * OnLogicStart runs the logic with them and closes, and closeEnd passes the logic's cardList and
 * the group to the callback. eType decides which logic, button group and callback apply
 * throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuGuardianSortFilter : Popup
{
    //属性選択用UIToggle配列
    [SerializeField,Header("---属性選択用UIToggle配列")]
    private UIToggle[] elementToggleArray;

    //武器選択用UIToggle配列
    [Header("---武器選択用UIToggle配列"), SerializeField]
    private UIToggle[] weaponToggleArray;

    //ソート用UIButton親オブジェクト(通常時)
    [SerializeField, Header("---ソート用UIButton(通常時)")]
    private GameObject SortButtonGroup_Normal;

    //ソート用UIButton親オブジェクト(図鑑)
    [Header("---ソート用UIButton(図鑑)"), SerializeField]
    private GameObject SortButtonGroup_Dictionary;

    //ソート用ボタン配列
    private UIButton[] sortButtonArray;

    //ソート用ボタンラベル配列
    private UILabel[] buttonLabelArray;

    //ボタンインデックス格納配列
    private int[] buttonIndexList;

    //OnOpen後flag
    private bool isOpenEnd = false;

    //SortFilter終了時コールバック
    private Action<List<Data_card>, SortFilterGroup> finishCallback_dataCard;
    /// <summary>
    /// Only the callback that matches eType is invoked in closeEnd; the other one is left
    /// untouched.
    /// </summary>
    private Action<List<mst_card>, SortFilterGroup> finishCallback_mstCard;

    //ソートロジック
    private SortFilterLogic_DataCard logic_DataCard;
    /// <summary>
    /// Open creates only the logic that matches eType. ChangeElementBit dereferences it through
    /// eType, so it must exist before any element toggle is handled.
    /// </summary>
    private SortFilterLogic_MstCard logic_MstCard;

    //キャンセルフラグ
    private bool isCancel = false;

    //ソート情報データ格納クラス
    private SortFilterGroup group;

    //ソートロジックタイプ
    private eSortLogicType eType;

    //ソートロジックタイプ
    public enum eSortLogicType
    {
        /// <summary>
        /// Player-owned Data_card lists: the normal sort buttons are shown, and the chosen sort
        /// type is returned unchanged.
        /// </summary>
        DataCard,
        /// <summary>
        /// Master mst_card lists: the dictionary sort buttons are shown, and closeEnd turns GetDate
        /// or Level into Card_Id.
        /// </summary>
        MstCard,
    }

    //SpriteName
    private static readonly string SELECT_SPRITE = "btn_chan_01";
    /// <summary>
    /// SELECT_SPRITE marks the chosen sort button and this sprite marks all the others. The label
    /// colours swap with them: the selected label is white with a black effect, the others are the
    /// reverse.
    /// </summary>
    private static readonly string UNSELECT_SPRITE = "btn_chan_02";

    //SortFilter開きます
    public void Open(List<Data_card> _myCardList, Action<List<Data_card>, SortFilterGroup> _finishCallback)
    {
        // The defaults are Element sort, elementBit 63 (bits 0 to 5) and weaponBit 4095 (bits 0 to
        // 11). These are the exact values the "all" handlers treat as everything selected.
        group = new SortFilterGroup();
        group.sortType = eSortType.Element;
        group.elementBit = 63u;
        group.weaponBit = 4095u;
        finishCallback_dataCard = _finishCallback;
        // group and the callback are set before OnOpen, and the logic and eType after it. openEnd
        // reads all of them, so they must be in place by the time it runs.
        OnOpen();

        //SortFilterロジック生成
        logic_DataCard = new SortFilterLogic_DataCard(_myCardList);

        //ボタン親アクティブ切り変え
        SortButtonGroup_Normal.SetActive(true);
        SortButtonGroup_Dictionary.SetActive(false);

        // openEnd switches on eType to collect the sort buttons, so this must be set before
        // openEnd runs.
        eType = eSortLogicType.DataCard;
    }

    //SortFilter開きます(復元)
    public void Open(SortFilterGroup _group, List<Data_card> _myCardList, Action<List<Data_card>, SortFilterGroup> _finishCallback)
    {
        group = new SortFilterGroup();
        // Saved PlayerPrefs values win, and _group's values are only the fallback for a missing
        // key. The masks are stored as strings and read back with uint.Parse, so a non-numeric
        // stored string throws.
        group.sortType = (eSortType)PlayerPrefs.GetInt("sortType", (int)_group.sortType);
        group.elementBit = uint.Parse(PlayerPrefs.GetString("elementBit", _group.elementBit.ToString()));
        group.weaponBit = uint.Parse(PlayerPrefs.GetString("weaponBit", _group.weaponBit.ToString()));
        finishCallback_dataCard = _finishCallback;
        OnOpen();

        //SortFilterロジック生成
        logic_DataCard = new SortFilterLogic_DataCard(_myCardList);

        //ボタン親アクティブ切り変え
        SortButtonGroup_Normal.SetActive(true);
        SortButtonGroup_Dictionary.SetActive(false);

        eType = eSortLogicType.DataCard;
    }

    //SortFilter開きます
    public void Open(List<mst_card> _mstCardList, Action<List<mst_card>, SortFilterGroup> _finishCallback)
    {
        group = new SortFilterGroup();
        group.sortType = eSortType.Element;
        group.elementBit = 63u;
        group.weaponBit = 4095u;
        finishCallback_mstCard = _finishCallback;
        OnOpen();
        
        //ボタン親アクティブ切り変え
        SortButtonGroup_Normal.SetActive(false);
        // Here the dictionary buttons are shown, the reverse of the Data_card overloads.
        SortButtonGroup_Dictionary.SetActive(true);

        //SortFilterロジック生成
        logic_MstCard = new SortFilterLogic_MstCard(_mstCardList);

        eType = eSortLogicType.MstCard;
    }

    //SortFilter開きます(復元)
    public void Open(SortFilterGroup _group, List<mst_card> _mstCardList, Action<List<mst_card>, SortFilterGroup> _finishCallback)
    {
        group = new SortFilterGroup();
        // Restores from the same three PlayerPrefs keys as the Data_card overload, so both list
        // kinds share one saved state.
        group.sortType = (eSortType)PlayerPrefs.GetInt("sortType", (int)_group.sortType);
        group.elementBit = uint.Parse(PlayerPrefs.GetString("elementBit", _group.elementBit.ToString()));
        group.weaponBit = uint.Parse(PlayerPrefs.GetString("weaponBit", _group.weaponBit.ToString()));
        finishCallback_mstCard = _finishCallback;
        OnOpen();

        //ボタン親アクティブ切り変え
        SortButtonGroup_Normal.SetActive(false);
        SortButtonGroup_Dictionary.SetActive(true);

        //SortFilterロジック生成
        logic_MstCard = new SortFilterLogic_MstCard(_mstCardList);

        eType = eSortLogicType.MstCard;
    }

    /// <summary>
    /// Sets isOpenEnd so the handlers stop ignoring taps. It then registers onChange on every
    /// toggle except the last ("all") one, sets each toggle from the group's bits, and builds the
    /// sort button, label and index arrays from the active button group.
    /// </summary>
    protected override void openEnd()
    {
        //OnOpen処理終了

        isOpenEnd = true;

        // Element toggle i shows bit i of elementBit, so the default 63 turns on toggles 0 to 5.
        // The last toggle is skipped here and gets no handler.
        for (int i = 0; i < elementToggleArray.Length - 1; i++)
        {
            EventDelegate.Add(elementToggleArray[i].onChange, OnElementToggleClicked);

            bool isSelect = ((group.elementBit >> i) & 1) != 0;
            elementToggleArray[i].value = isSelect;
        }

        for (int i = 0; i < weaponToggleArray.Length - 1; i++)
        {
            EventDelegate.Add(weaponToggleArray[i].onChange, OnWeaponToggleClicked);
            // Weapon toggle i reads bit i+1, and from the seventh toggle onward one bit further,
            // so bit 7 is skipped: i=5 reads bit 6 and i=6 reads bit 8. In GetWeaponBit, Shield's
            // mask 192 spans bits 6 and 7, so one toggle can show it through bit 6.
            int _index = i + 1;
            if (_index > 6)
                _index++;
            bool isSelect = ((group.weaponBit >> _index) & 1) != 0;
            weaponToggleArray[i].value = isSelect;
        }

        switch (eType)
        {
            case eSortLogicType.DataCard:
                // The order of this array fixes the position i that the starting highlight below
                // compares with sortType.
                sortButtonArray = SortButtonGroup_Normal.GetComponentsInChildren<UIButton>();
                break;
            case eSortLogicType.MstCard:
                sortButtonArray = SortButtonGroup_Dictionary.GetComponentsInChildren<UIButton>();
                break;
        }

        buttonLabelArray = new UILabel[sortButtonArray.Length];
        // buttonIndexList[i] will hold the integer after the first '_' in button i's name, so a
        // name like Sort_3 gives 3. A name without '_', or with a non-number after it, makes the
        // parse throw. All three arrays share one index.
        buttonIndexList = new int[sortButtonArray.Length];
        //ソートボタンタップ登録
        for (int i = 0; i < sortButtonArray.Length; i++)
        {
            // The starting highlight compares sortType with the button's position in the array,
            // while OnSortButtonClicked compares it with the number in the button's name.
            UIButton button = sortButtonArray[i];

            //タップ処理登録
            EventDelegate.Add(button.onClick, OnSortButtonClicked);

            // Takes the first UILabel under the button; the colour swap needs one to exist.
            buttonLabelArray[i] = button.GetComponentInChildren<UILabel>();

            //初期状態で選択状態のボタンを上記中身に合わせて切り変える
            if ((int)group.sortType == i)
            {
                buttonLabelArray[i].color = Color.white;
                buttonLabelArray[i].effectColor = Color.black;
                sortButtonArray[i].normalSprite = SELECT_SPRITE;
            }
            else
            {
                buttonLabelArray[i].color = Color.black;
                buttonLabelArray[i].effectColor = Color.white;
                sortButtonArray[i].normalSprite = UNSELECT_SPRITE;
            }

            //ソートタイプと対応したボタン名の数値をインデックスに突っ込む
            buttonIndexList[i] = int.Parse(button.name.Split('_')[1]);
        }
    }

    /// <summary>
    /// Drops the three button arrays, then hands the logic's cardList and the group to the callback
    /// for eType, unless isCancel is set.
    /// </summary>
    protected override void closeEnd()
    {
        if (sortButtonArray != null)
        {
            sortButtonArray = null;
        }
        
        if (buttonLabelArray != null)
        {
            buttonLabelArray = null;
        }

        if (buttonIndexList != null)
        {
            buttonIndexList = null;
        }

        //クローズ
        switch (eType)
        {
            case eSortLogicType.DataCard:
                if (finishCallback_dataCard != null && isCancel == false)
                    finishCallback_dataCard(logic_DataCard.cardList, group);
                break;
            case eSortLogicType.MstCard:
                // For master lists the returned group never holds GetDate or Level: either one
                // becomes Card_Id. This changes only the group passed on, not the order of the
                // list.
                if (group.sortType == eSortType.GetDate || group.sortType == eSortType.Level)
                    group.sortType = eSortType.Card_Id;//強制的に切り替え
                if (finishCallback_mstCard != null && isCancel == false)
                    finishCallback_mstCard(logic_MstCard.cardList,group);
                break;
        }
    }

    //全属性選択用トグルタップ処理
    public void OnElementAllClicked()
    {
        // Taps are ignored until openEnd has run. Only the exact value 63 counts as all elements
        // on: any other value selects every toggle and sets its bit, while 63 clears them all.
        if (isOpenEnd == false)
            return;

        SoundManager.PlaySE(5u, false);

        if (group.elementBit != 63u)
        {
            // The "all" toggle is set first. The loop then stops when it reaches that toggle, so
            // only the individual toggles have their name index parsed.
            elementToggleArray.Last().value = true;

            foreach (var toggle in elementToggleArray)
            {
                toggle.value = true;
                if (toggle == elementToggleArray.Last())
                    break;

                int index = int.Parse(toggle.name.Split('_')[1]);
                ChangeElementBit(toggle.value, index);
            }
            // Index 0 is set in this branch and in the clearing branch alike. CheckElementBit then
            // recomputes the last toggle and index 8.
            ChangeElementBit(true, 0);
        }
        else if (group.elementBit == 63u)
        {
            elementToggleArray.Last().value = false;
            foreach (var toggle in elementToggleArray)
            {
                toggle.value = false;
                if (toggle == elementToggleArray.Last())
                    break;

                int index = int.Parse(toggle.name.Split('_')[1]);
                ChangeElementBit(toggle.value, index);
            }
            ChangeElementBit(true, 0);
        }

        CheckElementBit();
    }

    //各属性トグルタップ処理
    public void OnElementToggleClicked()
    {
        if (isOpenEnd == false)
            return;

        //全属性タップ
        elementToggleArray.Last().value = false;

        // UIToggle.current is the toggle whose onChange fired, and its index is the number after
        // '_' in its name.
        int index = int.Parse(UIToggle.current.name.Split('_')[1]);

        ChangeElementBit(UIToggle.current.value, index);

        // Index 0 follows the combined mask: it is set only when elementBit equals exactly 31
        // after this change, and cleared otherwise.
        if (group.elementBit == 31)
        {
            ChangeElementBit(true, 0);
        }
        else
        {
            ChangeElementBit(false, 0);
        }

        //属性を全て選択していないかチェック
        CheckElementBit();
    }

    //全武器トグルタップ処理
    public void OnWeaponAllClicked()
    {
        if (isOpenEnd == false)
            return;

        SoundManager.PlaySE(5u, false);

        //全武器オフ->全武器オン
        if (group.weaponBit != 4095u)
        {
            // Unlike the element version, no extra bit is forced here. CheckWeponBit afterwards
            // sets or clears the index 0 bit.
            weaponToggleArray.Last().value = true;

            foreach (var toggle in weaponToggleArray)
            {
                toggle.value = true;
                if (toggle == weaponToggleArray.Last())
                    break;

                // Each toggle's name number goes through GetWeaponBit, so a Shield toggle sets or
                // clears two bits at once.
                int index = int.Parse(toggle.name.Split('_')[1]);
                ChangeWeaponBit(toggle.value, index);
            }
        }
        //全武器オン->全武器オフ
        else if (group.weaponBit == 4095u)
        {
            weaponToggleArray.Last().value = false;
            foreach (var toggle in weaponToggleArray)
            {
                toggle.value = false;
                if (toggle == weaponToggleArray.Last())
                    break;

                int index = int.Parse(toggle.name.Split('_')[1]);
                ChangeWeaponBit(toggle.value, index);
            }
        }

        //武器を全て選択していないかチェック
        CheckWeponBit();
    }

    //各武器トグルタップ処理
    public void OnWeaponToggleClicked()
    {
        if (isOpenEnd == false)
            return;

        //全武器タップ
        weaponToggleArray.Last().value = false;

        // Only the tapped toggle's bits change here; CheckWeponBit then brings the "all" toggle
        // and the index 0 bit in line.
        int index = int.Parse(UIToggle.current.name.Split('_')[1]);

        ChangeWeaponBit(UIToggle.current.value, index);

        //武器を全て選択していないかチェック
        CheckWeponBit();
    }

    //各トグルタップ効果音処理
    public void OnToggleClickedSE()
    {
        // Has no isOpenEnd check, so it plays even before openEnd.
        SoundManager.PlaySE(5u, false);
    }

    //各ソートボタンタップ処理
    public void OnSortButtonClicked()
    {
        if (isOpenEnd == false)
            return;

        SoundManager.PlaySE(5u, false);

        // The sort type is the number after '_' in the tapped button's name, cast straight to
        // eSortType. The highlight loop then matches it against buttonIndexList rather than array
        // position.
        int i = int.Parse(UIButton.current.name.Split('_')[1]);

        group.sortType = (eSortType)i;

        //ボタンの選択状態表示変更
        for (int j = 0; j < sortButtonArray.Length; j++)
        {
            if(buttonIndexList[j] == i)
            {
                buttonLabelArray[j].color = Color.white;
                buttonLabelArray[j].effectColor = Color.black;
                sortButtonArray[j].normalSprite = SELECT_SPRITE;
            }
            else
            {
                buttonLabelArray[j].color = Color.black;
                buttonLabelArray[j].effectColor = Color.white;
                sortButtonArray[j].normalSprite = UNSELECT_SPRITE;
            }   
        }
    }

    //ソート処理開始
    public void OnLogicStart()
    {
        SoundManager.PlaySE(6u, false);

        // Runs the active logic with the group's masks and sort type, then closes, which delivers
        // the result in closeEnd. If neither logic exists, nothing runs and the popup stays open.
        if (logic_DataCard != null || logic_MstCard != null)
        {
            switch (eType)
            {
                case eSortLogicType.DataCard:
                    logic_DataCard.LogicStart(group.GetElementBit(), group.GetWeaponBit(), group.sortType);
                    break;
                case eSortLogicType.MstCard:
                    logic_MstCard.LogicStart(group.GetElementBit(), group.GetWeaponBit(), group.sortType);
                    break;
            }

            OnClose();
        }
    }

    //武器ビット計算
    private void ChangeWeaponBit(bool _isFlag, int _index)
    {
        // The mask comes from GetWeaponBit, and an index it does not list yields 0, an empty mask.
        if (_isFlag)
        {
            Util.SetBit(ref group.weaponBit, GetWeaponBit(_index));
        }
        else
        {
            Util.ResetBit(ref group.weaponBit, GetWeaponBit(_index));
        }
    }

    //属性ビット計算
    private void ChangeElementBit(bool _isFlag, int _index)
    {
        // Element masks come from the active logic's GetElementBit, so the logic for eType must
        // already exist.
        switch (eType)
        {
            case eSortLogicType.DataCard:
                if (_isFlag)
                {
                    Util.SetBit(ref group.elementBit, logic_DataCard.GetElementBit(_index));
                }
                else
                {
                    Util.ResetBit(ref group.elementBit, logic_DataCard.GetElementBit(_index));
                }
                break;
            case eSortLogicType.MstCard:
                if (_isFlag)
                {
                    Util.SetBit(ref group.elementBit, logic_MstCard.GetElementBit(_index));
                }
                else
                {
                    Util.ResetBit(ref group.elementBit, logic_MstCard.GetElementBit(_index));
                }
                break;
        }
    }

    //属性ビットチェック
    private void CheckElementBit()
    {
        // True only when every toggle before the last one is on. An array holding just the "all"
        // toggle counts as all on.
        bool isAllElement = true;

        foreach (var toggle in elementToggleArray)
        {
            if (toggle == elementToggleArray.Last())
                break;

            if (toggle.value == false)
            {
                isAllElement = false;
            }
        }

        elementToggleArray.Last().value = isAllElement;

        // The same result also sets or clears index 8 in elementBit.
        ChangeElementBit(isAllElement, 8);
    }

    //武器ビットチェック
    private void CheckWeponBit()
    {
        bool isAllWepon = true;

        foreach (var toggle in weaponToggleArray)
        {
            if (toggle == weaponToggleArray.Last())
                break;

            if (toggle.value == false)
            {
                isAllWepon = false;
            }
        }

        weaponToggleArray.Last().value = isAllWepon;

        // Index 0 in weaponBit carries the all-weapons state, through whatever bit GetWeaponBit
        // gives for it.
        ChangeWeaponBit(isAllWepon, 0);
    }

    //武器ビット返します
    public uint GetWeaponBit(int _index)
    {
        // Maps a weapon filter index to its mask in weaponBit, one bit each. The exceptions are
        // Shield, whose 192 covers bits 6 and 7, and unlisted values, which get 0.
        switch ((eWeaponFilterType)_index)
        {
            case eWeaponFilterType.None:
                return 1u;
            case eWeaponFilterType.LargeSword:
                return 2u;
            case eWeaponFilterType.Axe:
                return 4u;
            case eWeaponFilterType.Spear:
                return 8u;
            case eWeaponFilterType.LongSword:
                return 16u;
            case eWeaponFilterType.Bow:
                return 32u;
            case eWeaponFilterType.Shield:
                return 192u;
            case eWeaponFilterType.Wand_MAG:
                return 256u;
            case eWeaponFilterType.Wand_ENH:
                return 512u;
            case eWeaponFilterType.Wand_JAM:
                return 1024u;
            case eWeaponFilterType.Wand_HEAL:
                return 2048u;
            default:
                return 0;
        }
    }
}
