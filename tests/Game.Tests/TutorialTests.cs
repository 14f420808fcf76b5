// Jobs of the new user's tutorial: the tutorial chain, the opening movie, the story scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	public class TutorialTests
	{
		static string[] Then(string[] first, params string[] more) { return first.Concat(more).ToArray(); }

		static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

		static void InOrder(string output, params string[] parts)
		{
			int at = 0;
			foreach (var part in parts)
			{
				int found = output.IndexOf(part, at, StringComparison.Ordinal);
				Assert.True(found >= 0, "missing after index " + at + ": " + part + "\n" + output);
				at = found + part.Length;
			}
		}

		// Every tutorial_progress that the client saves (tutorial/step), in order.
		static List<int> TrackProgress(GameRun run)
		{
			var saved = new List<int>();
			run.Server.Log = line =>
			{
				var m = Regex.Match(line, @"^API tutorial/step .*tutorial_progress=(\d+)");
				if (m.Success) lock (saved) saved.Add(int.Parse(m.Groups[1].Value));
			};
			return saved;
		}

		// The tutorial's battles end in quest/result, which the client sends as the battle closes:
		// sent here as it would send them, with the progress the client saves at that point.
		static void BattleWon(GameRun run, ulong stepId, int progressAfter)
		{
			var user = run.Server.State.Users.Values.Single();
			using var http = new HttpClient();
			foreach (var api in new[] { "quest/start", "quest/result" })
			{
				var form = new FormUrlEncodedContent(new Dictionary<string, string>
				{
					["usr_user_id"] = user.Id.ToString(), ["deck_no"] = "1", ["helper_usr_user_id"] = "0",
					["mst_quest_step_id"] = stepId.ToString(),
				});
				http.PostAsync("http://127.0.0.1:" + run.Port + "/" + api, form).Result.EnsureSuccessStatusCode();
			}
			user.TutorialProgress = progressAfter;
		}

		// A registered user comes back: Title's start tap, login, then GetUpdate resumes the tutorial.
		static readonly string[] StartAgain = { "tap testStartup.StartClicked", "wait 9", "tap Title.OnClickedStart", "wait 3" };

		// The tutorial battle's lesson (BattleTutorial.Battle01_BasicOperation): two messages, the
		// lesson chosen, three attacks one at a time, four messages, the skill's three, the skill on
		// the first card, its last message; then the battle is fought out with the attack button.
		static readonly string[] FirstBattle = Then(new[] {
			"tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5", "tap Tuto_PopupMassage.OnTouchScreen", "wait 1",
			"tap Tuto_PopupBattleStart.OnOK", "wait 1", "tap Tuto_PopupMassage.OnTouchScreen", "wait 1",
			"tap BattleManager.OnAttackPress", "wait 2", "tap BattleManager.OnAttackPress", "wait 2",
			"tap BattleManager.OnAttackPress", "wait 2", "screen",
			"tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5", "tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5",
			"tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5", "tap Tuto_PopupMassage.OnTouchScreen", "wait 1",
			"tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5", "tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5",
			"tap Tuto_PopupMassage.OnTouchScreen", "wait 1",
			"tap BattleCard.OnTap cardSoloParentTrans0/BattleCard(Clone)0", "wait 4", "screen",
			"tap Tuto_PopupMassage.OnTouchScreen", "wait 1" },
			Enumerable.Range(0, 36).SelectMany(i => new[] { "tap BattleManager.OnAttackPress", "wait 1" }).ToArray());

		[Fact]
		public void WholeTutorial_FromRegistrationThroughTwoBattlesTheGachaReinforcementAndFollowToTheNextQuestSelect()
		{
			using var run = new GameRun();
			var saved = TrackProgress(run);
			var output = run.Play("testStartup", GameRun.Cmds(GameRun.StartToRegistration,
				"tap Story.OnClickedSkipButton", "wait 8", "tap StoryButton.OnClickButton", "wait 6", FirstBattle,
				"wait 1", "tap Story.OnClickedSkipButton", "wait 8", "screen",
				"tap MenuQuestResult.OnOkClicked", "wait 3",
				"tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5", "tap Tuto_PopupMassage.OnTouchScreen", "wait 1",
				"tap MenuGachaList.OnTutorialGachaClicked", "wait 2",
				"tap MenuGachaList.OnOrePressed", "wait 0.5", "tap MenuGachaList.OnLongpressFinished", "wait 1",
				"tap MenuGachaList.OnFadeFinished", "wait 3",
				"tap ProductionNewCard.OnScreenClicked", "wait 1.5", "tap ProductionNewCard.OnScreenClicked", "wait 2",
				"tap MenuGlobal.OnBackClicked", "wait 2",
				"tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5", "tap Tuto_PopupMassage.OnTouchScreen", "wait 1",
				"tap MenuGlobal.OnGuardianClicked", "wait 2",
				"tap Tuto_PopupMassage.OnTouchScreen", "wait 1",
				// the reinforcement: the drawn guardian as the base, the battle's Training Doll as material
				"tap MenuGuardianMenuList.OnReinforcementClicked", "wait 2",
				"tap MenuCardData.OnClicked 00/Card_0", "wait 2",
				"tap SubWindowMaterialData.OnListclicked", "wait 2",
				"tap MenuCardData.OnClicked 00/Card_0", "wait 1", "screen",
				"tap SubParamReinforceGroup.OnRightButtonClicked", "wait 2",
				"tap SubParamReinforceGroup.OnRightButtonClicked", "wait 1", "touch", "wait 2", "screen",
				"tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5", "tap Tuto_PopupMassage.OnTouchScreen", "wait 2",
				// the menu opened for the quest button: on to the stage list
				"tap MenuPopupMenu.OnButtonClicked Btn_10", "wait 2", "screen",
				// quest select: the second quest (the list is built last quest first), the tutorial's helper, the sortie
				"tap MenuStageItem.OnStageClicked", "wait 2",
				"tap MenuQuestItem.OnQuestClicked itemObj(Clone)_002", "wait 3", "screen",
				"tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5", "tap Tuto_PopupMassage.OnTouchScreen", "wait 1",
				"tap MenuSupporterItem.OnFriendClicked", "wait 2",
				"tap MenuSortie.OnSortieClicked", "wait 3",
				// Story03, then the second battle's lesson: two messages on the guardian switch, one on the cards to switch to
				"tap Story.OnClickedSkipButton", "wait 13",
				"tap Tuto_PopupBattleStart.OnOK", "wait 1",
				"tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5", "tap Tuto_PopupMassage.OnTouchScreen", "wait 1",
				"screen", "tap Tuto_PopupMassage.OnTouchScreen", "wait 1",
				Enumerable.Range(0, 36).SelectMany(i => new[] { "tap BattleManager.OnAttackPress", "wait 1.5" }).ToArray(),
				// Story04 (it ends by itself), the result: points and the rank-up, the materials (the wolf's box
				// holds no card), the first-clear reward, then the helper followed as the tutorial asks
				"wait 12", "screen", "tap PopupAlert.OnClick 1", "wait 0.5",
				"tap MenuQuestResult.OnOkClicked", "wait 3", "touch", "wait 1", "touch", "wait 1", "screen",
				"tap MenuQuestResult.OnOkClicked", "wait 3", "screen",
				"tap MenuFirstRewardPopup.OnClickedOk", "wait 3", "screen",
				"tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5", "tap Tuto_PopupMassage.OnTouchScreen", "wait 1",
				"tap MenuSupporterItem.OnFriendClicked", "wait 1", "tap MenuFriendConfirmationPopup.OnClick btn_1", "wait 2",
				"screen", "tap PopupAlert.OnClick 1", "wait 3", "screen"));

			var user = run.Server.State.Users.Values.Single();
			InOrder(output, "[scene] GetUpdate", "[scene] Opening", "[scene] Story", "[scene] Battle",
				"Battle: quest step 1001, 3 waves, from wave 1 (tutorial)", "[tap] Tuto_PopupBattleStart.OnOK",
				// three single attacks, time stopping after each, then the lesson goes on to the skill
				"[label] UI Root(Popup)/Tuto_PopupMassage(Clone)/message: [000000]Tuto Battle Message Attack02",
				"[tap] BattleCard.OnTap", "SkillCutIn(Clone)/skillname: ",
				"[label] UI Root(Popup)/Tuto_PopupMassage(Clone)/message: [000000]Tuto Battle Message Skill04",
				"Battle: wave 2/3", "Battle: wave 3/3 (boss)", "Battle: won, sending quest/result",
				"[scene] Story", "[scene] MenuQuestResult",
				"[label] MenuQuestResult/MenuQuestResult/Point/questName: First Battle",
				"[tap] MenuQuestResult.OnOkClicked", "[scene] MenuGachaList", "[tap] MenuGachaList.OnTutorialGachaClicked",
				"[scene] MenuGuardianDetail", "[tap] MenuGlobal.OnBackClicked",
				"[scene] MenuGuardianMenuList", "[scene] MenuGuardianListReturn",
				"MenuGuardianReinforcementMaterialList/frontPanel/ReinforceGroup(Clone)/tsGetExp/EXP: 100",
				"[tap] SubParamReinforceGroup.OnRightButtonClicked",
				"[label] UI Root(Popup)/Tuto_PopupMassage(Clone)/message: [000000]Tuto Menu Reinforcement End 1",
				"[tap] MenuPopupMenu.OnButtonClicked", "[scene] MenuStage",
				// quest select: the tutorial's helper list, then the sortie; Story03 and the second battle's lesson
				"[scene] MenuQuest", "[scene] MenuSupporter",
				"[label] UI Root(Popup)/Tuto_PopupMassage(Clone)/title: Tuto Menu Support Sellect Title",
				"[scene] MenuSortie", "[tap] MenuSortie.OnSortieClicked", "[scene] Story", "[scene] Battle",
				"Battle: quest step 1002, 3 waves, from wave 1 (tutorial)",
				"[label] UI Root(Popup)/Tuto_PopupMassage(Clone)/message: [000000]Tuto Battle Message Switch Guardian03",
				"Battle: wave 3/3 (boss)", "Battle: won, sending quest/result", "[scene] Story", "[scene] MenuQuestResult",
				"[label] MenuQuestResult/MenuQuestResult/Point/questName: Switching Guardians",
				"[label] UI Root(Popup)/PopupAlert(Clone)/title: Quest Result RANKUP Title",
				"AcquisitionMaterial/GachaResultOpen(Clone)/titleLabel: Quest Result Get Material",
				"MenuFirstRewardPopup(Clone)/reward/name: Healing Potion",
				"[label] UI Root(Popup)/Tuto_PopupMassage(Clone)/title: Tuto Menu Support Forrow Title",
				"[label] UI Root(Popup)/PopupAlert(Clone)/title: Friend Follow Completion",
				"[tap] PopupAlert.OnClick", "[scene] MenuStage");
			// Only the player's input: the client started and ended the battle, drew and reinforced itself.
			Assert.Equal(new[] { "quest/start", "quest/result", "tutorial/gachaExec", "composite/levelUp", "quest/start", "quest/result", "follow/follow" },
				run.Server.Calls.Where(c => c.StartsWith("quest/") || c.EndsWith("gachaExec") || c == "composite/levelUp" || c == "follow/follow"));
			Assert.Contains("tutorial/tutorialHelperList", run.Server.Calls);
			Assert.DoesNotContain("follow/helperList", run.Server.Calls);
			// Regist (1), Battle01_BasicOperation (11), Battle01_FreePlay (21) after the lesson's wave, Story02 (31) as
			// the battle ends, GachaResult (41), Reinforcement (51), ReinforcementEnd (61) after the reinforcement,
			// QuestSelect (62, not saved), Story03 (71) at the sortie, Battle02_SwitchGuardian01 (81), Story04 (91) as
			// the second battle ends, QuestSelect2 (101) after its result, kept by the server.
			Assert.Equal(new[] { 1, 11, 21, 31, 41, 51, 61, 71, 81, 91, 101 }, saved.Distinct());
			Assert.Equal(101, user.TutorialProgress);
		}

		[Fact]
		public void TutorialAfterTheFirstBattle_StoryResultGachaAndGuardianMenu()
		{
			using var run = new GameRun();
			run.RegisterUser(pastTutorial: false);
			BattleWon(run, 1001, 31);   // Story02: the story after the first battle
			var saved = TrackProgress(run);
			var output = run.Play("testStartup", Then(StartAgain,
				"tap Story.OnClickedSkipButton", "wait 8",
				"screen", "tap MenuQuestResult.OnOkClicked", "wait 3",
				"screen", "tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5", "tap Tuto_PopupMassage.OnTouchScreen", "wait 1",
				"tap MenuGachaList.OnTutorialGachaClicked", "wait 2", "tap MenuGachaList.OnTutorialGachaClicked",
				"tap MenuGachaList.OnOrePressed", "wait 0.5", "tap MenuGachaList.OnLongpressFinished", "wait 1",
				"tap MenuGachaList.OnFadeFinished", "wait 3", "screen",
				"tap ProductionNewCard.OnScreenClicked", "wait 1.5", "tap ProductionNewCard.OnScreenClicked", "wait 2",
				"tap MenuGlobal.OnBackClicked", "wait 2", "screen",
				"tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5", "tap Tuto_PopupMassage.OnTouchScreen", "wait 1",
				"tap MenuGlobal.OnGuardianClicked", "wait 2", "screen",
				"tap Tuto_PopupMassage.OnTouchScreen", "wait 1",
				"tap MenuGuardianMenuList.OnReinforcementClicked", "wait 2", "screen"));

			var user = run.Server.State.Users.Values.Single();
			InOrder(output, "[scene] GetUpdate", "[scene] Story", "[scene] MenuQuestResult",
				"[label] MenuQuestResult/MenuQuestResult/Point/questName: First Battle",
				"[tap] MenuQuestResult.OnOkClicked", "[scene] MenuGachaList",
				"[label] UI Root(Popup)/Tuto_PopupMassage(Clone)/title: ",
				"[tap] MenuGachaList.OnTutorialGachaClicked",
				"ProductionNewCard(Clone)/getCardTexture/cardFramePrefab(Clone)/guardianName: ",
				// the drawn guardian's detail, back to the list: the tutorial points at the guardian menu
				"[scene] MenuGuardianDetail", "[tap] MenuGlobal.OnBackClicked",
				"[label] UI Root(Popup)/Tuto_PopupMassage(Clone)/message: [000000]Tuto Menu Gacha End 1",
				"[tap] MenuGlobal.OnGuardianClicked", "[scene] MenuGuardianMenuList",
				"[label] UI Root(Popup)/Tuto_PopupMassage(Clone)/title: Tuto Menu Reinforcement Start Title",
				"[tap] MenuGuardianMenuList.OnReinforcementClicked", "[scene] MenuGuardianListReturn",
				"MenuGuardianReinforcementBaseList/menuCardListObj/wrap/00/Card_0/statusLabel: ");
			// The result to show came back from the server (the tutorial's resume).
			Assert.Contains("tutorial/tutorialResponse", run.Server.Calls);
			// The tutorial's draw, free, on the tutorial's own list.
			Assert.Contains("tutorial/gachaList", run.Server.Calls);
			// A second tap on the draw button once the draw is made does not draw again.
			Assert.Single(run.Server.Calls, c => c == "tutorial/gachaExec");
			Assert.DoesNotContain("gacha/exec", run.Server.Calls);
			// Resumed at Story02 (31), then GachaResult (41) and Reinforcement (51), kept by the server.
			Assert.Equal(new[] { 31, 41, 51 }, saved.Distinct());
			Assert.Equal(51, user.TutorialProgress);
		}

		[Fact]
		public void TutorialQuestSelectAfterReinforcement_StageQuestTutorialHelperAndSortieStartTheNextBattle()
		{
			using var run = new GameRun();
			var user = run.RegisterUser(pastTutorial: false);
			user.TutorialProgress = 61;   // ReinforcementEnd, as the client saves it after the reinforcement
			var saved = TrackProgress(run);
			var output = run.Play("testStartup", Then(StartAgain, "wait 1",
				"tap MenuStageItem.OnStageClicked", "wait 2",
				"tap MenuQuestItem.OnQuestClicked", "wait 3", "screen",
				"tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5", "tap Tuto_PopupMassage.OnTouchScreen", "wait 1",
				"tap MenuSupporterItem.OnFriendClicked", "wait 2",
				"tap MenuSortie.OnSortieClicked", "wait 5"));

			// ReturnTutorial moves ReinforcementEnd on to QuestSelect and opens the stage list.
			InOrder(output, "[scene] GetUpdate", "[scene] MenuStage", "[scene] MenuQuest", "[scene] MenuSupporter",
				"[label] UI Root(Popup)/Tuto_PopupMassage(Clone)/title: Tuto Menu Support Sellect Title",
				"[scene] MenuSortie", "[tap] MenuSortie.OnSortieClicked", "[scene] Battle");
			// The helpers come from the tutorial's own list; the sortie starts the quest and moves the
			// tutorial on: QuestSelect (not saved) to Story03 (71), then the battle's Battle02_SwitchGuardian01 (81).
			Assert.Contains("tutorial/tutorialHelperList", run.Server.Calls);
			Assert.DoesNotContain("follow/helperList", run.Server.Calls);
			Assert.Contains("quest/start", run.Server.Calls);
			Assert.Equal(new[] { 61, 71, 81 }, saved.Distinct());
			Assert.Equal(81, user.TutorialProgress);
		}

		[Fact]
		public void TutorialFromTheThirdQuest_ItemAndVTLessonsTheLastBattleAndFinishToMyPage()
		{
			using var run = new GameRun();
			var user = run.RegisterUser(pastTutorial: false);
			// where the whole tutorial's run ends: two quests cleared, the helper followed, QuestSelect2 (101)
			user.TutorialProgress = 101;
			user.ClearedSteps.UnionWith(new ulong[] { 1001, 1002 });
			var saved = TrackProgress(run);
			var output = run.Play("testStartup", GameRun.Cmds(StartAgain, "wait 1", "screen",
				"tap MenuStageItem.OnStageClicked", "wait 2", "screen",
				"tap MenuQuestItem.OnQuestClicked itemObj(Clone)_001", "wait 3", "screen",
				"tap MenuSupporterItem.OnFriendClicked", "wait 2", "screen",
				"tap MenuSortie.OnSortieClicked", "wait 5", "screen",
				"tap Story.OnClickedSkipButton", "wait 13", "screen",
				"tap Tuto_PopupBattleStart.OnOK", "wait 3", "screen",
				"tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5", "tap Tuto_PopupMassage.OnTouchScreen", "wait 1", "screen",
				"tap BattleManager.OnItemPress", "wait 1", "screen",
				"tap BattleItem.OnClicked item_0", "wait 1", "screen", "tap BattleItem.OnClicked item_0", "wait 1", "screen",
				"tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5", "tap Tuto_PopupMassage.OnTouchScreen", "wait 1", "screen",
				Enumerable.Range(0, 12).SelectMany(i => new[] { "tap BattleManager.OnAttackPress", "wait 1" }).ToArray(), "screen",
				"tap Tuto_PopupBattleStart.OnOK", "wait 1",
				Enumerable.Range(0, 5).SelectMany(i => new[] { "tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5" }).ToArray(), "screen",
				"tap BattleViolation.ClickViolationStart", "wait 1", "screen",
				Enumerable.Range(0, 5).SelectMany(i => new[] { "tap Tuto_PopupMassage.OnTouchScreen", "wait 0.5" }).ToArray(), "screen",
				Enumerable.Range(0, 21).SelectMany(i => new[] { "tap BattleManager.OnAttackPress", "wait 1" }).ToArray(),
				// Story06 (it ends by itself), the result: the rank-up, the materials, the first-clear reward, the helper
				"wait 12", "screen",
				"tap MenuQuestResult.OnOkClicked", "wait 3", "touch", "wait 1", "touch", "wait 1", "screen", "tap PopupAlert.OnClick 1", "wait 0.5",
				"tap MenuQuestResult.OnOkClicked", "wait 3", "screen",
				"tap MenuFirstRewardPopup.OnClickedOk", "wait 2", "screen",
				"tap MenuQuestResult.OnOkClicked", "wait 3", "screen",
				// QuestSelect3: the fourth quest, the helper, the sortie; Story07 and the last battle, fought out
				"tap MenuStageItem.OnStageClicked", "wait 2",
				"tap MenuQuestItem.OnQuestClicked itemObj(Clone)_000", "wait 3",
				"tap MenuSupporterItem.OnFriendClicked", "wait 2",
				"tap MenuSortie.OnSortieClicked", "wait 3",
				"tap Story.OnClickedSkipButton", "wait 9", "screen",
				Enumerable.Range(0, 38).SelectMany(i => new[] { "tap BattleManager.OnAttackPress", "wait 1" }).ToArray(),
				// Story08, the result: the cards, the materials, the first-clear reward, the helper; the tutorial's end
				"wait 2", "tap Story.OnClickedSkipButton", "wait 8", "screen",
				"tap MenuQuestResult.OnOkClicked", "wait 3", "touch", "wait 1", "touch", "wait 1", "tap PopupAlert.OnClick 1", "wait 0.5",
				"tap MenuQuestResult.OnOkClicked", "wait 3", "touch", "wait 1", "touch", "wait 1",
				"tap MenuQuestResult.OnOkClicked", "wait 3", "screen",
				"tap MenuFirstRewardPopup.OnClickedOk", "wait 2", "tap MenuQuestResult.OnOkClicked", "wait 3", "screen",
				"tap Tuto_PopupMassage.OnTouchScreen", "wait 7",
				"tap LoginBonus.OnClickNext", "wait 1.5", "tap LoginBonus.OnClickNext", "wait 3", "screen"));

			InOrder(output, "[scene] GetUpdate", "[scene] MenuStage", "[scene] MenuQuest",
				"itemObj(Clone)_001/missionName: Using Items", "[scene] MenuSupporter", "[scene] MenuSortie",
				"[scene] Story", "Story/StoryFade(Clone)/storyLabel: Using items.", "[scene] Battle",
				"Battle: quest step 1003, 3 waves, from wave 1 (tutorial)",
				// the item lesson: the enemy's hit, the item list, the potion chosen then used, its last messages
				"[label] UI Root(Popup)/Tuto_PopupMassage(Clone)/message: [000000]Tuto Battle Message Item01",
				"[tap] BattleManager.OnItemPress", "[tap] BattleItem.OnClicked", "[label] Battle/itemList/descText: Healing Potion",
				"[tap] BattleItem.OnClicked", "hp_gauge/label: 1957 / 1957",
				"[label] UI Root(Popup)/Tuto_PopupMassage(Clone)/message: [000000]Tuto Battle Message Item03",
				// the VT lesson on the next wave: chosen, its messages, the VT started, its last messages
				"Battle: wave 2/3", "[label] UI Root(Popup)/Tuto_PopupBattleStart(Clone)/message: (Tuto Battle Description VT)",
				"[tap] BattleViolation.ClickViolationStart",
				"[label] UI Root(Popup)/Tuto_PopupMassage(Clone)/message: [000000]Tuto Battle Message VT06",
				"Battle: wave 3/3 (boss)", "Battle: won, sending quest/result", "[scene] Story", "[scene] MenuQuestResult",
				"[label] MenuQuestResult/MenuQuestResult/Point/questName: Using Items",
				"MenuFirstRewardPopup(Clone)/reward/name: Soul",
				// QuestSelect3: the last quest, Story07, the last battle fought out, Story08 and its result
				"[scene] MenuStage", "[scene] MenuQuest", "[scene] MenuSupporter", "[scene] MenuSortie",
				"[scene] Story", "[scene] Battle",
				"Battle: quest step 1004, 3 waves, from wave 1 (tutorial)", "Battle: wave 3/3 (boss)",
				"Battle: won, sending quest/result", "[scene] Story", "[scene] MenuQuestResult",
				"[label] MenuQuestResult/MenuQuestResult/Point/questName: Free Play",
				"MenuFirstRewardPopup(Clone)/reward/name: Ore", "[tap] MenuFirstRewardPopup.OnClickedOk",
				// FinishTutorial: its message, then Opening, Login and my page
				"[scene] MenuStage", "[label] UI Root(Popup)/Tuto_PopupMassage(Clone)/title: Tuto Menu Finish Title",
				"[tap] Tuto_PopupMassage.OnTouchScreen",
				"[scene] Opening", "[scene] Login", "[scene] GetUpdate", "[scene] LoginBonus", "[scene] MenuMypage",
				"[screen] scenes: LoginBonus, MenuGlobal, MenuMypage",
				"MenuMypage/mypageDeckDraw/deckTeamArray0/cardFramePrefab(Clone)/guardianName: Ash the Swordsman");
			// Only the player's input: the client started and ended both battles.
			Assert.Equal(new[] { "quest/start", "quest/result", "quest/start", "quest/result" },
				run.Server.Calls.Where(c => c.StartsWith("quest/")));
			Assert.Superset(new HashSet<ulong> { 1003, 1004 }, user.ClearedSteps);
			// The resumed progress (101), Story05 (111), Battle03_Item (121), Battle03_VT (131), Story06 (141), QuestSelect3 (151), Story07 (161),
			// Battle04_FreePlay (171), Story08 (181), then the tutorial saved as done (999), kept by the server.
			Assert.Equal(new[] { 101, 111, 121, 131, 141, 151, 161, 171, 181, 999 }, saved.Distinct());
			Assert.Equal(999, user.TutorialProgress);
			Assert.Contains("user/login", run.Server.Calls.Skip(run.Server.Calls.LastIndexOf("tutorial/step")));
		}

		[Fact]
		public void OpeningPlaysTheIntroductionForANewUserAndTheOpeningForAReturningOne()
		{
			using var run = new GameRun();
			var output = run.Play("testStartup", Then(GameRun.StartToRegistration, "wait 1"));

			// The new user: GetUpdate hands over to the tutorial, whose intro movie ends at once
			// (no CRI) and goes on to the first story.
			InOrder(output, "[scene] Login", "[scene] GetUpdate", "[scene] Opening", "[scene] Story");

			// The same user starting again: Startup sends a saved user through the opening movie to Title.
			output = run.Play("testStartup", "tap testStartup.StartClicked", "wait 14", "screen");
			InOrder(output, "[scene] Startup", "[scene] Opening", "[scene] Title");
			Assert.DoesNotContain("[scene] Story", output);
			Assert.Contains("[label] Title/id: ", output);
		}

		[Fact]
		public void StoryShowsItsLinesAndCharactersSkipsAndItsButtonStartsTheTutorialBattle()
		{
			using var run = new GameRun();
			var saved = TrackProgress(run);
			var output = run.Play("testStartup", Then(GameRun.StartToRegistration,
				"tap Story.OnClickedSkipButton", "wait 8", "tree", "screen",
				"tap StoryButton.OnClickButton", "wait 2"));

			var story = output.Substring(output.IndexOf("[scene] Story", StringComparison.Ordinal));
			var shown = story.Substring(0, story.IndexOf("[tap] StoryButton.OnClickButton", StringComparison.Ordinal));
			// The title screen, then the lines on their speakers' sides, the user's name put in.
			Assert.Contains("[label] Story/StoryFade(Clone)/titleLabel: Prologue", shown);
			InOrder(shown,
				"MessageBalloon(Clone)/objLeft/labelLeft: Wake up, Tester! Monsters are coming",
				"MessageBalloon(Clone)/objRight/labelRight: We need a Guardian",
				"MessageBalloon(Clone)/objLeft/labelLeft: Take this sword");
			// Of the two characters that came in, the second left again.
			Assert.Equal(1, Count(shown, "[tree] Story/tweenShake/StoryCharacter(Clone): StoryCharacter"));
			// The story waits on its button until it is tapped; then the tutorial battle starts.
			Assert.Contains("[label] Story/scrollMessageParent/StoryButton(Clone)/m_label: Battle", shown);
			Assert.DoesNotContain("[scene] Battle", shown);
			var after = story.Substring(shown.Length);
			InOrder(after, "[scene] Battle");
			Assert.Contains("quest/start", run.Server.Calls);
			// Regist (1) saved at registration, Battle01_BasicOperation (11) as the battle loads.
			Assert.Equal(new[] { 1, 11 }, saved.Distinct());
			Assert.Equal(11, run.Server.State.Users.Values.Single().TutorialProgress);
		}
	}
}
