// Battle jobs: a quest battle from the sortie, fought through BattleManager.
using System;
using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
	public class BattleTests
	{
		[Fact]
		public void Battle_WithoutInputTheEnemiesAttackAndNothingEnds()
		{
			using var run = new GameRun();
			run.SavedUser(true);
			// No taps come between reaching the battle and the 8 s wait, so everything in the dump
			// happens without player input.
			string output = run.Play("testStartup", GameRun.Cmds(GameRun.StartToBattle, "wait 8", "screen"));

			Assert.Contains("Battle: wave 1/3", output);
			Assert.DoesNotContain("Battle: wave 2/3", output);
			Assert.DoesNotContain("quest/result", run.Server.Calls);
			// the two slimes stand untouched while their attacks wear the player's HP down
			Assert.Contains("BattleEnemyGauge(Clone)/hpGauge/label: 120 / 120", output);
			// Last picks the final HP line, the one from the closing screen dump; from a label
			// such as "80 / 120", the text after the last ": " splits into 80 and 120, and the
			// first must be below the second.
			string hp = output.Split('\n').Last(l => l.Contains("myPlayerStatusBar/hp_gauge/label: "));
			string[] nums = hp.Substring(hp.LastIndexOf(": ") + 2).Split(" / ");
			Assert.True(int.Parse(nums[0]) < int.Parse(nums[1]), hp);
		}

		[Fact]
		public void Battle_AttackButtonDefeatsASlimeAndItsZillIsCounted()
		{
			using var run = new GameRun();
			run.SavedUser(true);
			// Range(0, 6) with SelectMany gives six tap-and-wait pairs in order, twelve commands
			// and 9 s of waiting in all.
			var taps = Enumerable.Range(0, 6).SelectMany(i => new[] { "tap BattleManager.OnAttackPress", "wait 1.5" }).ToArray();
			string output = run.Play("testStartup", GameRun.Cmds(GameRun.StartToBattle, taps, "screen"));

			// a slime falls to the attacks and drops its 30 zill, which reach the HUD
			Assert.Contains("BattleDropNo(Clone)/zillLabel: Quest Result Zill 30", output);
			// The last Battle zill label is parsed as a number; ">= 30" lets more than one slime's
			// drop pass.
			string zill = output.Split('\n').Last(l => l.Contains("[label] Battle/zillLabel: "));
			Assert.True(int.Parse(zill.Substring(zill.LastIndexOf(": ") + 2)) >= 30, zill);
			Assert.DoesNotContain("quest/result", run.Server.Calls);
		}

		[Fact]
		public void Battle_AutoPlayFightsThroughTheWavesAndTheBossToAWin()
		{
			using var run = new GameRun();
			ServerUser user = run.SavedUser(true);
			// Zill is read before the run so the gain can be measured on the same user object
			// afterwards; the later check allows more than 150.
			uint zill = user.Zill;
			string output = run.Play("testStartup", GameRun.Cmds(GameRun.StartToBattle, "tap BattleManager.OnAutoPress", "wait 42", "screen"));

			Assert.Contains("Battle: wave 2/3", output);
			Assert.Contains("Battle: wave 3/3 (boss)", output);
			Assert.Contains("Battle: won, sending quest/result", output);
			Assert.Contains("quest/result", run.Server.Calls);
			// 5 slimes defeated, 30 zill each
			Assert.Contains("MenuQuestResult/Point/zill: 150", output);
			Assert.True(user.Zill >= zill + 150, "zill " + zill + " -> " + user.Zill);
		}
	}
}
