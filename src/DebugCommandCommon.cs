/*
 * Runs the "common" console command set. OnMessage switches on the exact first word, so matching
 * is case-sensitive. Each level-loading command hands its second word to the matching App loader
 * and reports the message as handled. Unknown names, "DrawLog" and commands missing their argument
 * return false.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles fixed console commands. The command names are case-sensitive, unlike the quadetor
/// commands.
/// </summary>
public class DebugCommandCommon : DebugCommandBase
{
	static Dictionary<string,int> itemList = new Dictionary<string, int> ()
	{
		{"HP1", 200301},
		{"HP2", 200302},
		{"HP3", 200303},
		{"FP1", 200201},
		{"FP2", 200202},
		{"FP3", 200203},
		{"御神楽扇子", 20070101},
		{"芽桜扇子", 20070102},
		{"夕桜扇子", 20070103},
		{"疾風の扇子", 20070104},
		{"海神の扇子", 20070105},
		{"夜叉丸の扇子", 20070106},
		{"キャソックドレス", 20020101},
		{"ワインレッドドレス", 20020102},
		{"ゴシックドレス", 20020103},
		{"討滅の舞蝶扇", 20070141},
		{"凰翼の金扇子", 20070142},
		{"華吹雪の金扇子", 20070143},
		{"帝弧扇", 20070144},
		{"疾風の金扇子", 20070145},
		{"海神の金扇子", 20070146},
		{"黒曜の金扇子", 20070147},
		{"ブリュナークロイツ", 20070151},
		{"アーデクランツ", 20070152},
		{"ヴィオレッタ", 20070153},
		{"イスカンタシオ", 20070154},
		{"ミストルテイン", 20070155},
		{"オリヴィエ", 20070156},
		{"ファーブニル=ヒュドリース", 20070157},
		{"トゥールビヨン", 20070158},
		{"ドミナエラデフィアン", 20070159},
		{"ワインレッドの金スーツ", 20020151},
		{"ヘヴンリージャケット", 20020152},
		{"トゥパナロッサジャケット", 20020153},
		{"ドゥンケルハイトジャケット", 20020154},
		{"アカシックジャケット", 20020155},
		{"ヴェァナロフジャケット", 20020156},
		{"マージバースジャケット", 20020157},
		{"エターニティジャケット", 20020158},
		{"アベントジャケット", 20020159}
	};
	
	public override string GetName()
	{
		return "common";
	}

	public override void UpDate(float fDeltaTime)
	{
	}
	
	public override void OnGui()
	{
	}
	
	/// <summary>
	/// args must hold at least one element, since args[0] is read without a length check. The
	/// return value is true only for a branch that explicitly returns true; every break falls
	/// through to false.
	/// </summary>
	public override bool OnMessage(string[] args)
	{
		switch(args[0])
		{
		case "DrawLog":
			break;
		// Counts as handled whenever at least one word follows the command name.
		case "DebugLogEnable":
			if(args.Length >= 2)
			{
				return true;
			}
			break;
		// Each LoadLevel variant needs args.Length >= 2 and reads only args[1]. For example,
		// ["LoadLevel", "Title", "x"] loads "Title" and ignores "x".
		case "LoadLevel":
			if(args.Length >= 2)
			{
				App.LoadLevel(args[1]);
				return true;
			}
			break;
		case "LoadLevelAdditive":
			if(args.Length >= 2)
			{
				App.LoadLevelAdditive(args[1]);
				return true;
			}
			break;
		case "LoadLevelAdditiveAsync":
			if(args.Length >= 2)
			{
				App.LoadLevelAdditiveAsync(args[1]);
				return true;
			}
			break;
		case "LoadLevelAsync":
			if(args.Length >= 2)
			{
				App.LoadLevelAsync(args[1]);
				return true;
			}
			break;
		}
		
		return false;
	}
}
