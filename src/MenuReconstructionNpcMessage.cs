/*
 * Returns the level-up message data while a MenuKingdomCommon instance exists and reports that
 * some reconstruction is possible. Otherwise it falls back to the base message;
 * finishLevelUpMessageData is not read here.
 */
using UnityEngine;

public class MenuReconstructionNpcMessage : MenuNpcMessage
{
    [Header("---レベルアップ可能時に表示するメッセージデータ")]
    [SerializeField]
    protected NpcMessageData canLevelUpMessageData;

    [Header("---レベルアップ完了可能時に表示するメッセージデータ")]
    [SerializeField]
    protected NpcMessageData finishLevelUpMessageData;

    public override NpcMessageData GetMessageData()
    {
        MenuKingdomCommon common = MenuKingdomCommon.Instance;
        if (common != null)
        {
            if (common.CheckAnyReconstruction() == true)
            {
                return this.canLevelUpMessageData;
            }
        }

        return base.GetMessageData();
    }
}
