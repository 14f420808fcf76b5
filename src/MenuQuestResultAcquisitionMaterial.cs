/*
 * Same flow as the base acquisition screen but for the quest's material_list, built from
 * MenuVariousMaterialListItem prefabs, with the OK button revealed once the effect completes.
 */
using UnityEngine;

public class MenuQuestResultAcquisitionMaterial : MenuQuestResultAcquisition
{

    [Header("---マテリアル生成用プレハブ"), SerializeField]
    MenuVariousMaterialListItem itemDataPrefab;


    protected override void CreateList(MenuQuestResult mParent, Data_quest_result _dresult, CardAtlas atlas, MenuResultOpen resultOpen)
    {
        var tmpData = _dresult.material_list;

        if (tmpData.Count > 0)
        {
            //取得アイテム
            resultOpen.InitResultOpen<MenuVariousMaterialListItem, Data_material>(mParent,
                                                                    Top,
                                                                    Bottom,
                                                                    Global.GetText("Quest_Result_Get_Material"),
                                                                    this.itemDataPrefab,
                                                                    tmpData,
                                                                    MenuResultOpen.eResultType.QuestGet,
                                                                    (item, cnt, data) =>
                                                                    {
                                                                        // The material's sprite name selects its atlas; the
                                                                        // second Initialize argument is passed as null.
                                                                        string itemName = GuardiansUtil.GetTexMaterialName(data as Data_material);
                                                                        var texItem = atlas.GetAtlas(itemName);
                                                                        (item as MenuVariousMaterialListItem).Initialize(texItem, null, data as Data_material);
                                                                    },

                                                                    () =>
                                                                    {
                                                                        // If material_list is empty this callback never runs
                                                                        // and OK stays hidden.
                                                                        okButtum.SetActive(true);
                                                                    }, true, false);
        }
    }
}
