/*
 * Holds the NPC messages configured in the inspector and hands one out at random for display.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// NPCメッセージ制御クラス
/// </summary>
[AddComponentMenu("Scripts/Menu/MenuNpcMessage")]
public class MenuNpcMessage : MonoBehaviour
{
    /// <summary>
    /// NPCメッセージデータ
    /// </summary>
    [System.Serializable]
    public class NpcMessageData {
        /// <summary>
        /// 差し替えテキスト
        /// </summary>
        [Header("---差し替えテキスト")]
        public string textName;

        /// <summary>
        /// キャラクター画像種別
        /// </summary>
        [Header("---キャラクター画像種別")]
        public int characterIndex;
    }

    /// <summary>
    /// ランダムで表示するメッセージデータ
    /// </summary>
    [Header("---ランダムで表示するメッセージデータ")]
    [SerializeField]
    protected List<NpcMessageData> randomMessageData;
    
    /// <summary>
    /// ランダムでメッセージデータを返す
    /// </summary>
    /// <returns>メッセージデータ（無い場合はnull）</returns>
    public virtual NpcMessageData GetMessageData()
    {
        // Returns null for a missing or empty list instead of throwing.
        if ((this.randomMessageData == null) || (this.randomMessageData.Count <= 0))
        {
            return null;
        }

        // The int overload of Random.Range excludes the upper bound, so the index runs from 0 to
        // Count-1 and each entry is equally likely.
        return this.randomMessageData[UnityEngine.Random.Range(0, this.randomMessageData.Count)];
    }
}
