/*
 * Keeps an enemy's gauge and timer state in step over Photon. The owner writes six values on each
 * serialization tick, and other clients read them back and pass them to UpdatePhoton.
 * CreateEnemyPhoton spawns a scene object carrying the enemy's unique id as a string.
 * OnPhotonInstantiate parses that id, finds the matching local BattleEnemy and links this
 * component to it.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// 敵同期処理
/// </summary>
public class BattleEnemyPhoton : Photon.MonoBehaviour {

	private BattleEnemy			m_Enemy;
	public bool isMine {
		get {
			return photonView.isMine;
		}
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// The receive branch must read the same six values in the same order and types as they are
	/// written. The two enum values travel as int.
	/// </summary>
	void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info) {
		if (stream.isWriting) {
			stream.SendNext (m_Enemy.spdGaugeMax);
			stream.SendNext (m_Enemy.nowSpdGauge);
			stream.SendNext (m_Enemy.nowSkillCount);
			stream.SendNext (m_Enemy.nowGuardGauge);
			stream.SendNext ((int)m_Enemy.timerMode);
			stream.SendNext ((int)m_Enemy.flinchState);
		}
		else {
			float spdGaugeMax = (float)stream.ReceiveNext ();
			float nowSpdGauge = (float)stream.ReceiveNext ();
			int nowSkillCount = (int)stream.ReceiveNext ();
			float nowGuardGauge = (float)stream.ReceiveNext ();
			int timerMode = (int)stream.ReceiveNext ();
			int flinchState = (int)stream.ReceiveNext ();
			
			m_Enemy.UpdatePhoton(spdGaugeMax,nowSpdGauge,nowSkillCount,nowGuardGauge,timerMode,flinchState);
		}
	}
	
	void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		object[] objParam = this.photonView.instantiationData;
		ulong enemyUniqueId = ulong.Parse(objParam[0].ToString());
	
		m_Enemy = SingletonMonoBehaviour<BattleEnemyManager>.Instance.GetEnemyList().FirstOrDefault(e => e.unique_id == enemyUniqueId);
		m_Enemy.photon = this;
	}
	
	public static BattleEnemyPhoton CreateEnemyPhoton(ulong enemyUniqueId)
	{
		object[] objParam = {enemyUniqueId.ToString()};
		// The id goes as a string in the instantiation data, which OnPhotonInstantiate parses back
		// into a ulong.
		GameObject go = PhotonNetwork.InstantiateSceneObject ("Battle/BattleEnemyPhoton", Vector3.zero, Quaternion.identity, 0, objParam);
		BattleEnemyPhoton enemyPhoton = go.GetComponent<BattleEnemyPhoton>();
		return enemyPhoton;
	}
}
