/*
 * Battle status icons that ask BattleDataFactory for their GameObject and store it in
 * StatusIcon.iconObj through a callback. Buff icons are built from a sprite name. Debuff icons are
 * built from the state number and start hidden unless Disp was already called.
 */
using UnityEngine;

/// <summary>
/// 状態異常アイコン
/// </summary>
public class BuffIcon : StatusIcon
{
	/// <summary>
	/// StatusIcon methods that check iconObj do nothing until the factory callback assigns it.
	/// </summary>
	public BuffIcon( int stateType, Transform parent)
	{
		stateTypeNo = stateType;
		deleteFlag = false;

		// ★該当の状態異常IDからスプライト名を取得してアイコンを作成する
        string spriteName = "bat_status_" + stateTypeNo;

        SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateStateIcon(parent, spriteName, delegate(GameObject icon)
        {
            iconObj = icon;
        });

	}
}

public class DeBuffIcon : StatusIcon
{
    public DeBuffIcon(int stateType, Transform parent)
	{
		stateTypeNo = stateType;
		deleteFlag = false;

        // Disp or Hide may run before this callback does; dipsFlag records that choice, so the new
        // object is hidden only if Disp has not been called.
        SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateStateObj(parent, stateTypeNo, delegate(GameObject icon)
        {
            iconObj = icon;

            //初期は表示しない
            if (iconObj != null && !dipsFlag)
            {
                iconObj.SetActive(false);
            }
        });
	}
}
