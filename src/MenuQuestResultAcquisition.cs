/*
 * Shows the cards obtained from a quest result. InitAcquisition hides the OK button, instantiates
 * the resultOpenObj effect under this transform and calls CreateList. CreateList hands card_list
 * to MenuResultOpen with a per-entry init callback and a completion callback that reveals OK.
 * Subclasses override CreateList for items and materials. OnClickOk forwards to MenuQuestResult
 * only after the effect has finished.
 */
using System.Collections;
using UnityEngine;

public class MenuQuestResultAcquisition : MonoBehaviour {

    [Header("---カード生成用プレハブ"), SerializeField]
    MenuCardData cardDataPrefab;

    [Header("--演出用のプレハブ")]
    public GameObject resultOpenObj;

    [Header("--プレハブ配置用の位置")]
    public Transform Top;
    public Transform Bottom;

    [Header("OKボタン")]
    public GameObject okButtum;

    MenuQuestResult mParent;

    MenuResultOpen resultOpen;

    public void InitAcquisition(MenuQuestResult _mResult, Data_quest_result _dresult, CardAtlas atlas)
    {
        this.mParent = _mResult;

        // OK stays hidden until the completion callback passed in CreateList runs.
        okButtum.SetActive(false);

        var obj = Instantiate(resultOpenObj) as GameObject;
        obj.SetActive(true);
        Util.Attach(this.transform, obj.transform);

        this.resultOpen = obj.GetComponent<MenuResultOpen>();

        // Virtual call, so a subclass's CreateList runs here instead.
        this.CreateList(_mResult, _dresult, atlas, this.resultOpen);
    }

    /// <summary>
    /// OnEnable can run before InitAcquisition, in which case mParent is still null and nothing is
    /// done.
    /// </summary>
    private void OnEnable()
    {
        if (this.mParent != null)
        {
            this.mParent.menuRoot.global.SetButtonActive(false, true, true);
        }
    }

    protected virtual void CreateList(MenuQuestResult mParent ,Data_quest_result _dresult, CardAtlas atlas, MenuResultOpen resultOpen)
    {
        var tmpData = _dresult.card_list;

        // With no cards InitResultOpen is never called, so the OK button is never shown by this
        // class.
        if (tmpData.Count > 0)
        {
            //取得アイテム

            resultOpen.InitResultOpen<MenuCardData, Data_card>(mParent,
                                                                    Top,
                                                                    Bottom,
                                                                    Global.GetText("Quest_Result_Get_Guardian"),
                                                                    this.cardDataPrefab,
                                                                    tmpData,
                                                                    MenuResultOpen.eResultType.QuestGet,
                                                                    (item, cnt, data) =>
                                                                    {
                                                                        // For each card: sprite name, then the atlas holding
                                                                        // it, then the card is initialized with a tap
                                                                        // handler that opens its detail.
                                                                        string cardName = GuardiansUtil.GetTexCardName(data as Data_card);

                                                                        var texCard = atlas.GetAtlas(cardName);
                                                                        var card = item as MenuCardData;
                                                              
                                                                        card.Init(data as Data_card, eSortType.Level, texCard, cardName,
                                                                            null,
                                                                            (_cardData) =>
                                                                            {
                                                                                // These parameters are passed to LoadMenu for
                                                                                // MenuGuardianDetail.
                                                                                Hashtable hash = new Hashtable();
                                                                                hash["Data_card"] = _cardData.GetData;
                                                                                hash["eGuardianDetailPattern"] = eGuardianDetailPattern.Now;
                                                                                hash["eDrawPattern"] = MenuGuardianDetail.eDrawPattern.Other_User;
                                                                                MenuUIRoot.Instance.LoadMenu("MenuGuardianDetail", hash);
                                                                                // After the detail menu opens, only the Back global
                                                                                // button remains usable.
                                                                                mParent.menuRoot.global.SetButtonActive(true, false, true);
                                                                                MenuUIRoot.Instance.global.LockGlobalTypeExcepting(MenuGlobal.eGlobalButton.Back);                                                                           
                                                                            }, false
                                                                            );
                                                                    },

                                                                    () =>
                                                                    {
                                                                        okButtum.SetActive(true);
                                                                    }, true, false);
        }
    }

    public void OnClickOk()
    {
        SoundManager.PlaySE(6,false);

        // Clicks during the effect are ignored, though the sound above has already played.
        if (this.resultOpen.is_Effect )
        {
            return;
        }


        this.mParent.OnOkClicked();

    }
}
