// Debug and test scenes: testStartup's Develop panel and debug window, the debug console
// (DebugManager with its command groups), GuardiansDebugManager and the dev test scenes.
using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
	public class DebugTests
	{
		// The console line of DebugManager (kept across scenes from Startup on): type, then submit.
		static string[] Console(string line)
		{
			return new[] { "type DebugManager.commandInput " + line, "tap DebugManager.OnCommandSubmit" };
		}

		[Fact]
		public void PanelReDownloadDeletesTheDownloadsAndFetchesThemAgain()
		{
			using var run = new GameRun();
			run.Play("testStartup", "tap testStartup.StartClicked", "wait 9");
			var stale = Path.Combine(run.DataDir, "download", "stale.txt");
			File.WriteAllText(stale, "old");

			var output = run.Play("testStartup", "tap testStartup.ReDownloadClicked", "wait 10");

			Assert.False(File.Exists(stale));
			var master = Directory.GetFiles(Path.Combine(GameRun.RepoRoot, "data", "master")).First();
			Assert.True(File.Exists(Path.Combine(run.DataDir, "download", "master", Path.GetFileName(master))));
			Assert.Equal(2, run.Server.Calls.Count(c => c == "download/downloadList"));
			Assert.Contains("[tap] testStartup.ReDownloadClicked\n[scene] Fade\n[scene] Startup", output);
		}

		[Fact]
		public void PanelCleanupAsksFirstThenResetsTheUserOnlyOrDeletesDocumentsAndDownloads()
		{
			using var run = new GameRun();
			run.RegisterUser(false);
			var documentsMark = Path.Combine(run.DataDir, "Documents", "mark.txt");
			var downloadMark = Path.Combine(run.DataDir, "download", "mark.txt");
			File.WriteAllText(documentsMark, "x");
			File.WriteAllText(downloadMark, "x");

			// NG closes the confirmation and deletes nothing; the user reset keeps the files.
			var output = run.Play("testStartup", "tap testStartup.CleanupClicked", "screen",
				"tap testStartup.ClickCleanupNg", "screen",
				"tap testStartup.DeleteUserClicked", "tap testStartup.ClickCleanupOk", "wait 10");

			var asked = output.Substring(0, output.IndexOf("[tap] testStartup.ClickCleanupNg"));
			Assert.Contains("[label] testStartup/cleanObj/cleanLabel: ", asked);
			var closed = output.Substring(output.IndexOf("[tap] testStartup.ClickCleanupNg"));
			Assert.DoesNotContain("cleanLabel", closed.Substring(0, closed.IndexOf("[tap] testStartup.DeleteUserClicked")));
			Assert.Contains("[scene] Startup", closed);
			Assert.True(File.Exists(documentsMark));
			Assert.True(File.Exists(downloadMark));
			// The saved user is gone: the next start is a new install's (Title), and the debug
			// window, which needs a saved user, stays closed.
			Assert.Contains("[scene] Title", closed);
			Assert.DoesNotContain("[scene] Opening", closed);
			output = run.Play("testStartup", "tap testStartup.DebugClicked", "screen");
			Assert.DoesNotContain("debugWindow", output);
			Assert.DoesNotContain("userID:", output);

			output = run.Play("testStartup", "tap testStartup.CleanupClicked", "tap testStartup.ClickCleanupOk", "wait 1");

			Assert.False(File.Exists(documentsMark));
			Assert.False(File.Exists(downloadMark));
			Assert.Contains("[scene] Startup", output);
		}

		[Fact]
		public void PanelDeletesTheBattleSavesOnly()
		{
			using var run = new GameRun();
			var battle = Path.Combine(run.DataDir, "Documents", "battle");
			Directory.CreateDirectory(battle);
			foreach (var name in new[] { "battledata", "questdata", "resultdata", "other" })
				File.WriteAllText(Path.Combine(battle, name), "saved");

			var output = run.Play("testStartup", "tap testStartup.BattleSaveDataDeleteClicked", "wait 0.2");

			Assert.Equal(new[] { "other" }, Directory.GetFiles(battle).Select(Path.GetFileName).ToArray());
			Assert.DoesNotContain("[scene] Startup", output);
			Assert.DoesNotContain("[exception]", output);
		}

		[Fact]
		public void DebugWindowSetsAUserFieldAddsCardsAndSkipsTheTutorial()
		{
			using var run = new GameRun();
			ServerUser user = run.RegisterUser(false);
			int cards = user.Cards.Count;

			var output = run.Play("testStartup", "tap testStartup.DebugClicked", "screen",
				"type testStartup.inputVal 25", "tap testStartup.OnDebugOk lv_1", "wait 1",
				"type testStartup.inputId 102", "type testStartup.inputNum 2", "type testStartup.inputLv 5",
				"type testStartup.inputLimit 1", "tap testStartup.OnDebugOk card_2", "wait 1",
				"tap testStartup.OnDebugOk tutorial_3", "wait 1",
				"tap testStartup.StartClicked", "wait 10", "tap Title.OnClickedStart", "wait 6", "screen");

			Assert.Contains("[label] testStartup/userID_label: userID:" + user.Id, output);
			Assert.DoesNotContain("code: 500", output);
			Assert.Contains("[label] testStartup/debugWindow/inputVal/label", output);
			Assert.Equal(25u, user.Lv);
			// each level stored with the exp it starts at: my page's bar is empty, not overflowing
			Assert.Contains("MenuGlobal/expBar/label: 0 / 2450", output);
			var added = user.Cards.Skip(cards).ToList();
			Assert.Equal(2, added.Count);
			Assert.All(added, c => { Assert.Equal(102ul, c.MstCardId); Assert.Equal(5u, c.Lv); Assert.Equal(320u, c.Exp); Assert.Equal(1u, c.LimitBreakCount); });
			Assert.Equal(999, user.TutorialProgress);
			Assert.Equal("11111111111", user.TutorialProgress2);
			Assert.Equal(2, run.Server.Calls.Count(c => c == "debug/changeParam"));
			// With the tutorial skipped the next start goes to my page, not back into the tutorial.
			Assert.Contains("[scene] MenuMypage", output);
			Assert.DoesNotContain("[scene] Story", output);
		}

		[Fact]
		public void DebugWindowNeedsASavedUserAndTakesEntriesAsTheCodeDoes()
		{
			using var run = new GameRun();
			var output = run.Play("testStartup", "tap testStartup.DebugClicked", "screen");
			Assert.DoesNotContain("debugWindow", output);

			ServerUser user = run.RegisterUser(false);
			output = run.Play("testStartup", "tap testStartup.DebugClicked",
				// non-numeric: int.Parse throws before any request
				"type testStartup.inputVal many", "tap testStartup.OnDebugOk zill_1", "wait 0.5",
				// empty: sent as 0
				"type testStartup.inputVal", "tap testStartup.OnDebugOk zill_1", "wait 1",
				// a card needs its id: nothing is sent without one
				"tap testStartup.OnDebugOk card_2", "wait 0.5");

			Assert.Contains("[exception] System.FormatException", output);
			Assert.Equal(1, run.Server.Calls.Count(c => c == "debug/changeParam"));
			Assert.Equal(0u, user.Zill);
		}

		[Fact]
		public void ConsoleRunsTheCommandGroupsFromTypedLines()
		{
			using var run = new GameRun();
			var output = run.Play("testStartup", GameRun.Cmds("tap testStartup.StartClicked", "wait 9",
				Console("SysInfo"), Console("fps 30"), Console("quadetor vsync 1"), Console("pstatus"),
				Console("battleend"), Console("LogBattlePlayer"), Console("LoadLevel"), Console("nosuch 1"),
				// the FPS toggle of GuardiansDebugManager
				"key Z", Console("LoadLevel TestSpineM"), "wait 1"));

			foreach (var line in new[] { "SysInfo", "fps 30", "quadetor vsync 1", "pstatus", "battleend", "LogBattlePlayer", "LoadLevel TestSpineM" })
				Assert.Contains("DebugManager: " + line + "\n", output);
			Assert.Contains("DebugManager: LoadLevel (not handled)", output);
			Assert.Contains("DebugManager: nosuch 1 (not handled)", output);
			Assert.Contains("[scene] TestSpineM\n", output);
			Assert.Contains("Spine LoadEnd", output);
			Assert.DoesNotContain("[exception]", output);
		}

		[Fact]
		public void TestScenesRunAsTheFirstSceneOverTheStandIns()
		{
			using var run = new GameRun();
			// Test's OnGUI launcher as the first scene: back to the start (whose download the scenes
			// below load from), to a battle, and to the motion check
			var title = run.Play("Test", "tap GUI.Button Title", "wait 10");
			var battle = run.Play("Test", "tap GUI.Button Start", "wait 3", "screen");
			var motion = run.Play("Test", "tap GUI.Button Motion Play", "wait 1",
				"tap GUI.Button Sword", "wait 1", "tap GUI.Button Back", "wait 1", "tap GUI.Button heal", "wait 1", "tree");
			string[] scenes = { "TestSpine", "TestSpine2", "TestSpineM", "TestSpine3", "TestNavigation", "TestPackTexture", "TestStateTransition", "SkillCutinPositionEditor", "TestMotionCheck" };
			var outputs = scenes.Select(s => run.Play(s, "wait 1", "key UpArrow", "key RightArrow", "key LeftArrow", "key DownArrow",
				"tap GUI.Button Attack", "tap GUI.Button Damage", "tap GUI.Button Sword", "wait 1", "tree")).ToArray();

			Assert.Contains("[tap] GUI.Button Title\n[scene] Startup", title);
			Assert.Contains("[scene] Title", title);
			// a battle with no quest started goes back to my page, shown without a logged-in user's data
			Assert.Contains("[tap] GUI.Button Start\n[scene] Battle", battle);
			Assert.Contains("[label] MenuMypage/MenuGlobal/labelHeader: Menu Title Bar", battle);
			Assert.Contains("[tap] GUI.Button Motion Play\n[scene] TestMotionCheck", motion);
			for (int i = 0; i < scenes.Length; i++)
				Assert.StartsWith("[scene] " + scenes[i] + "\n", outputs[i]);
			Assert.Contains("Spine LoadEnd", outputs[2]);
			// the motion check's player is built and takes the sword
			Assert.Contains("/BattlePlayer(Clone)/ch_1(Clone)/Root/Waist/RightWrist/wp_01001(Clone)", outputs[8]);
			// its Back button leads from the sword's clips to the weapons again, and the healer's weapon is taken
			Assert.Contains("/wp_11001(Clone)", motion);
			Assert.All(outputs.Append(title).Append(battle).Append(motion), o => Assert.DoesNotContain("[exception]", o));
		}

		[Fact]
		public void BattleCarriedClearsAQuestStepWithoutItsBattle()
		{
			using var run = new GameRun();
			ServerUser user = run.RegisterUser(true);
			var output = run.Play("testStartup", GameRun.Cmds(GameRun.StartToMyPage, Console("BattleCarried"),
				"tap MenuMypage.OnQuestSoloClicked", "wait 2", "tap MenuStageItem.OnStageClicked", "wait 2",
				"tap MenuQuestItem.OnQuestClicked", "wait 2", "tap MenuSupporterItem.OnFriendClicked", "wait 2",
				Console("BattleCarried"), "wait 3", "screen"));

			// Away from the sortie screen the line is not handled; there it starts the step and
			// sends a result with every enemy defeated, and the result screen follows at once.
			Assert.Contains("DebugManager: BattleCarried (not handled)", output);
			Assert.Equal(new[] { "quest/start", "quest/result" }, run.Server.Calls.Where(c => c.StartsWith("quest/")).ToArray());
			Assert.Contains(1001ul, user.ClearedSteps);
			Assert.Contains("[scene] MenuQuestResult", output);
			Assert.DoesNotContain("[scene] Battle", output);
		}

		[Fact]
		public void CheatPopupPausesTheBattleAndHandsBackItsButtonsIdByName()
		{
			using var run = new GameRun();
			run.SavedUser(true);
			var output = run.Play("testStartup", GameRun.Cmds(GameRun.StartToSortie, "tap MenuSortie.OnSortieClicked", "wait 10",
				"tap BattleManager.OnCheatPress", "wait 1", "screen", "wait 3", "screen", "tree",
				"tap PopupCheat.OnClicked Button_1", "wait 1", "tree", "wait 3", "screen"));

			// The slimes' attacks have begun; while the popup is open they stop and the player's HP
			// holds; after the button (its id read from the name) the popup closes and they go on.
			var hp = output.Split("[screen]").TakeLast(3).Select(part => part.Split('\n')
				.Last(l => l.StartsWith("[label]") && l.Contains("myPlayerStatusBar/hp_gauge/label: ")).Split(": ")[1].Split(" / ")).ToArray();
			var open = output.Substring(output.IndexOf("[tap] BattleManager.OnCheatPress"));
			var closed = output.Substring(output.IndexOf("[tap] PopupCheat.OnClicked"));
			Assert.NotEqual(hp[0][1], hp[0][0]);
			Assert.Equal(hp[0][0], hp[1][0]);
			Assert.True(int.Parse(hp[2][0]) < int.Parse(hp[1][0]), string.Join(", ", hp.Select(h => h[0])));
			Assert.Contains("[tree] UI Root(Popup)/PopupCheat(Clone)/root/Button_1: UIButton", open.Substring(0, open.IndexOf("[tap] PopupCheat.OnClicked")));
			Assert.Contains("buttonId1\nBattle: cheat 1\n", closed);
			Assert.DoesNotContain("PopupCheat", closed.Substring(closed.IndexOf("[tree]")));
			Assert.DoesNotContain("[exception]", output);
		}
	}
}
