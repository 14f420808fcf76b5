// Battle pause jobs: a quest battle's pause menu with its sound panel and give-up, and a loss with its continue.
using System;
using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
	public class BattlePauseTests
	{
		[Fact]
		public void Pause_SoundPanelKeepsTheVolumeAndGiveUpLeavesTheBattle()
		{
			using var run = new GameRun();
			ServerUser user = run.SavedUser(true);
			string output = run.Play("testStartup", GameRun.Cmds(GameRun.StartToBattle,
				"tap BattleManager.OnMenuPress", "tap PopupBattle.OnClickClose", "wait 1",
				"tap PopupBattle.OnClickClose", "wait 1", "screen",
				"tap BattleManager.OnMenuPress", "wait 1", "screen",
				"tap PopupBattle.OnClickLeftButton", "wait 0.5",
				"type PopupBattle.mMusic 0.3", "wait 0.5", "screen",
				"tap PopupBattle.OnClickRightButton", "wait 0.5",
				"tap PopupBattle.OnClickRightButton", "wait 0.5", "screen",
				"tap PopupBattle.OnClickRightButton", "wait 3", "screen"));

			// closed at once while it opens, the menu still closes with a second tap, then opens again
			int shut = output.LastIndexOf("[tap] PopupBattle.OnClickClose");
			Assert.DoesNotContain("PopupBattle(Clone)/", output.Substring(shut, output.IndexOf("[tap] BattleManager.OnMenuPress", shut) - shut));
			Assert.Contains("PopupBattle(Clone)/mMenuRoot/mQuestName: ", output);
			// the music slider dragged to 3 of 10, shown and, decided, kept in the user's save
			Assert.Contains("PopupBattle(Clone)/mSoundRoot/mMusicLabel: 3", output);
			uint bgm = 0, se = 0, voice = 0;
			FileManager.ReadBinary(Path.Combine(run.DataDir, "Documents", "save"), br =>
			{
				br.ReadUInt64(); br.ReadString(); br.ReadString(); br.ReadUInt32();
				bgm = br.ReadUInt32(); se = br.ReadUInt32(); voice = br.ReadUInt32();
			});
			Assert.Equal((3u, 10u, 10u), (bgm, se, voice));
			// give-up: the server is told, the saved battle is gone and the stages show again
			Assert.Contains("PopupBattle(Clone)/mGiveupRoot/mgivZillLabel: 0", output);
			Assert.Contains("quest/giveUp", run.Server.Calls);
			Assert.DoesNotContain("quest/result", run.Server.Calls);
			Assert.Null(user.LastQuestStart);
			Assert.False(File.Exists(Path.Combine(run.DataDir, "Documents", "battle", "battledata")));
			Assert.Contains("[scene] MenuStage", output.Substring(output.LastIndexOf("[tap] PopupBattle.OnClickRightButton")));
		}

		[Fact]
		public void Loss_ContinueRevivesThenDeclinedTheQuestEnds()
		{
			using var run = new GameRun();
			ServerUser user = run.SavedUser(true);
			// slimes strong enough to beat the player at a blow
			run.Server.Master.Row("mst_enemy", 1)["atk"] = 3000;
			string output = run.Play("testStartup", GameRun.Cmds(GameRun.StartToBattle,
				"wait 4", "screen",
				"tap PopupContinue.OnClicked Button_1", "wait 0.5", "screen", "wait 10", "screen",
				"tap PopupContinue.OnClicked Button_0", "wait 2", "screen",
				"tap PopupRetire.OnClicked Button_0", "wait 6", "screen"));

			// down: the continue offer costs one of the 10 ore; taken, the player stands again at full HP
			Assert.Contains("PopupContinue(Clone)/oreLabel: Popup Battle Continue Ore: 10 / 9", output);
			string revived = output.Substring(output.IndexOf("[tap] PopupContinue.OnClicked"));
			Assert.Contains("myPlayerStatusBar/hp_gauge/label: 1957 / 1957", revived);
			// down again: declined, then the retire popup's give-up ends the battle as lost
			Assert.Contains("PopupContinue(Clone)/oreLabel: Popup Battle Continue Ore: 9 / 8", revived);
			string end = output.Substring(output.IndexOf("[tap] PopupRetire.OnClicked"));
			Assert.Contains("Battle: lost, sending quest/result", end);
			Assert.Contains("[scene] MenuQuestResult", end);
			Assert.DoesNotContain("[error]", output);
			Assert.Contains("quest/result", run.Server.Calls);
			Assert.DoesNotContain("quest/giveUp", run.Server.Calls);
			// the server charged the one continue
			Assert.Equal(9u, user.Ore);
		}
	}
}
