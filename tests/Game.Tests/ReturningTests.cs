// Jobs of a returning user: the start to my page, the login bonus, my page, maintenance, take-over, resume.
using System;
using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
	public class ReturningTests
	{
		static ServerUser NewDay(GameRun run)
		{
			var user = run.RegisterUser(pastTutorial: true);
			user.LastLogin = DateTime.Now.AddDays(-1);
			return user;
		}

		[Fact]
		public void StartGoesThroughLoginAndTheLoginBonusToMyPageWithItsHeader()
		{
			using var run = new GameRun();
			NewDay(run);
			var output = run.Play("testStartup", GameRun.StartToMyPage.Concat(new[] { "tap LoginBonus.OnClickNext", "wait 1", "tap LoginBonus.OnClickNext", "wait 3", "screen" }).ToArray());

			var scenes = string.Join(" ", output.Split('\n').Where(l => l.StartsWith("[scene] ")).Select(l => l.Substring(8)));
			Assert.Contains("Opening Title Login GetUpdate LoginBonus MenuGlobal MenuMypage", scenes);
			Assert.Contains("[screen] scenes: LoginBonus, MenuGlobal, MenuMypage", output);
			Assert.Contains("/labelName: Tester", output);
		}

		[Fact]
		public void LoginBonusShowsEachCampaignInTurnThenMyPage()
		{
			using var run = new GameRun();
			NewDay(run);
			var output = run.Play("testStartup", GameRun.StartToMyPage.Concat(new[] { "screen", "tap LoginBonus.OnClickNext", "wait 1", "screen", "tap LoginBonus.OnClickNext", "wait 3" }).ToArray());

			var first = output.Substring(output.IndexOf("[screen]"));
			Assert.Contains("Daily Bonus: day 2", first.Substring(0, first.IndexOf("[tap]")));
			var second = first.Substring(first.IndexOf("[tap]"));
			Assert.Contains("Event Bonus: day 2", second.Substring(0, second.LastIndexOf("[tap]")));
			Assert.Contains("[scene] MenuMypage", second.Substring(second.LastIndexOf("[tap]")));
			Assert.Contains("user/loginBonus", run.Server.Calls);
		}
	}
}
