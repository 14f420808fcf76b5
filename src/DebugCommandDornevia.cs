/*
 * Debug console command set named "dornevia". OnMessage returns true when it accepts a command and
 * false otherwise. Some commands act on battle or debug singletons.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Its enum mirrors the member names of Configuration.eFluctuationType.
/// </summary>
public class DebugCtrlDornevia : MonoBehaviour {
	// 揺らぎの種類
	public enum eFluctuationType
	{
		Normal, One, Min, Max
	}
}

public class DebugCommandDornevia : DebugCommandBase {

	//------------------------------------------------------------
	// デバッグコマンド用 引数受け渡し用ネタ
	private static Dictionary<string,int>	asn;

	public DebugCommandDornevia () {
	}


	public override string GetName () {
		return "dornevia";
	}

	/// <summary>
	/// 毎フレーム更新.
	/// </summary>
	public override void UpDate(float fDeltaTime)
	{

	}

	/// <summary>
	/// GUI表示用.
	/// </summary>
	public override void OnGui () {
	}

	/// <summary>
	/// debug用のメッセージコマンドを受ける メッセージ受信関数
	/// </summary>
	/// <returns><c>true</c>, if message was the given args, <c>false</c> otherwise.</returns>      
	/// <param name="args">Arguments.</param>
	public override bool OnMessage(string[] args)
	{
		// args must hold at least one element, because args[0] is read first.
		int	argc = args.Length;
        switch(args[0])
		{
		case "Log":	{
				// The three log commands need a second argument to count as accepted.
				if (argc < 2) {	// 引数が足りない
					return false;
				}
				return	true;
			}
		case "LogWarning": {
				if (argc < 2) {	// 引数が足りない
					return false;
				}
				return	true;
			}
		case "LogError": {
				if (argc < 2) {	// 引数が足りない
					return false;
				}
				return	true;
			}
		case "help": {
				return	true;
			}
		case "JSON_test": {
				return	true;
			}
		case "LogBattlePlayer": {
				// The command is accepted whether or not a manager instance exists.
				if (SingletonMonoBehaviour<BattlePlayerManager>.Instance != null)
				{
					SingletonMonoBehaviour<BattlePlayerManager>.Instance.LogPlayerData();
				}
				return	true;
			}
		case "battleend": {
				if (SingletonMonoBehaviour<BattleManager>.Instance != null)
				{
					SingletonMonoBehaviour<BattleManager>.Instance.battleMode = BattleManager.eMode.End;
				}
				return	true;
			}
        case "pstatus":
            // Each call flips pStatusCFlag. It reads Instance directly, with no null check, unlike
            // the cases above.
            SingletonMonoBehaviour<GuardiansDebugManager>.Instance.pStatusCFlag = !SingletonMonoBehaviour<GuardiansDebugManager>.Instance.pStatusCFlag;
            return true;
		// そのほか...
		default:
			break;
		}
		// Unknown commands fall through to false.
		return false;
	}
}
