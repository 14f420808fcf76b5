/*
 * Same flow as the base acquisition screen but for the quest's item_list, built from MenuItemData
 * prefabs. During the Story04 tutorial step the menu root is locked, and when the effect completes
 * the tutorial's ItemGet coroutine is started.
 */
using UnityEngine;

public class MenuQuestResultAcquisitionItem : MenuQuestResultAcquisition {

    [Header("--アイテム生成用プレハブ"), SerializeField]
    MenuItemData itemDataPrefab;

    protected override void CreateList(MenuQuestResult mParent, Data_quest_result _dresult, CardAtlas atlas, MenuResultOpen resultOpen)
    {
        // The lock is applied before the list check, so it happens even when no items were
        // obtained.
        if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Story04))
        {
            mParent.menuRoot.Lock();
        }

        var tmpData = _dresult.item_list;

        if (tmpData.Count > 0)
        {
            //取得アイテム
            resultOpen.InitResultOpen<MenuItemData, Data_item>(mParent,
                                                                    Top,
                                                                    Bottom,
                                                                    Global.GetText("Quest_Result_Get_Item"),
                                                                    this.itemDataPrefab,
                                                                    tmpData,
                                                                    MenuResultOpen.eResultType.QuestGet,
                                                                    (item, cnt, data) =>
                                                                    {
                                                                        // Each item's sprite name selects its atlas from the
                                                                        // same CardAtlas that the base class uses for cards.
                                                                        string itemName = GuardiansUtil.GetTexItemName(data as Data_item);
                                                                        var texItem = atlas.GetAtlas(itemName);
                                                                        (item as MenuItemData).Initialize(texItem, data as Data_item,MenuItemData.eItemType.Get,this.transform);
                                                                    },

                                                                    () =>
                                                                    {
                                                                        okButtum.SetActive(true);
                                                                        // The tutorial step runs only when a TutorialManager
                                                                        // instance exists; the coroutine is started on the
                                                                        // MenuTutorial instance.
                                                                        if (SingletonMonoBehaviour<TutorialManager>.isInstance)
                                                                        {
                                                                            SingletonMonoBehaviour<MenuTutorial>.Instance.StartCoroutine(SingletonMonoBehaviour<MenuTutorial>.Instance.ItemGet());
                                                                        }

                                                                    }, true, false);
        }
    }
}
