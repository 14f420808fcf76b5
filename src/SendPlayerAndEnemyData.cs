/*
 * Singleton kept across scene loads. Awake reads isInstance before and after base.Awake, so only
 * the object that becomes the instance calls DontDestroyOnLoad and the init methods.
 */
using UnityEngine;

/// <summary>
/// 対戦シーンで必要なデータを保持するクラス
/// </summary>
public class SendPlayerAndEnemyData : SingletonMonoBehaviour<SendPlayerAndEnemyData>
{
    void Awake()
    {
        bool _is_first = SingletonMonoBehaviour< SendPlayerAndEnemyData >.isInstance;

        base.Awake();

        // 初回起動の場合
        if( !_is_first && SingletonMonoBehaviour< SendPlayerAndEnemyData >.isInstance )
        {
            DontDestroyOnLoad(this);
            InitPlayer();
            InitEnemy();
        }
    }

    private void InitPlayer()
    {
		// ここでのユーザーデータの受け渡しはしない
    }

    private void InitEnemy()
    {
		// ここでのユーザーデータの受け渡しはしない
    }

	public void ChageSexAndWeapon( byte sexCd, byte[] weaponCd ) {
	}
}
