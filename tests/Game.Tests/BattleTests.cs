// Battle jobs (issue 12 job 4, issue 8): a quest battle from the sortie, fought through BattleManager.
using System;
using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
	public class BattleTests
	{
		static readonly string[] ToSortie = Cmds(GameRun.StartToMyPage,
			"tap MenuMypage.OnQuestSoloClicked", "wait 2",
			"tap MenuStageItem.OnStageClicked", "wait 2",
			"tap MenuQuestItem.OnQuestClicked", "wait 2",
			"tap MenuSupporterItem.OnFriendClicked", "wait 2");

		static string[] Cmds(params object[] parts)
		{
			return parts.SelectMany(p => p is string[] a ? a : new[] { (string)p }).ToArray();
		}

		[Fact]
		public void Diag()
		{
			using var run = new GameRun();
			run.RegisterUser(true);
			var extra = (Environment.GetEnvironmentVariable("BATTLE_CMDS") ?? "wait 30|screen").Split('|');
			string output = run.Play("testStartup", Cmds(ToSortie, "tap MenuSortie.OnSortieClicked", extra));
			File.WriteAllText("/tmp/hbattle/out.txt", output + "\nCALLS: " + string.Join(",", run.Server.Calls));
		}
	}
}
