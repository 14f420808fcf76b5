// Quest loop jobs: quest select, quest info, battle items, battle, quest result, story in quests.
using System;
using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each test builds its own GameRun, seeds ServerUser state on the in-process server, plays a
	/// script of tap, wait and screen commands from the testStartup scene, then checks the printed
	/// scene and label lines and the server's recorded API calls. Label assertions here always have
	/// a "screen" command after the matching wait.
	/// </summary>
	public class QuestTests
	{
		// My page → MenuStage (normal world) → MenuQuest (first stage).
		static readonly string[] ToQuestList =
		{
			"tap MenuMypage.OnQuestSoloClicked", "wait 2",
			"tap MenuStageItem.OnStageClicked", "wait 2", "screen",
		};

		// From my page to the sortie of the first quest of the first stage, with the last helper listed.
		static readonly string[] ToSortie = GameRun.Cmds(GameRun.StartToMyPage, ToQuestList,
			"tap MenuQuestItem.OnQuestClicked", "wait 2",
			"tap MenuSupporterItem.OnFriendClicked", "wait 2");

		[Fact]
		public void QuestSelect_FromMyPageThroughHelperAndSortieToBattle()
		{
			using var run = new GameRun();
			// The true argument is pastTutorial, as the named form in ReturningTests shows, so the
			// start leads to my page rather than into the tutorial.
			ServerUser user = run.RegisterUser(true);
			// A followed helper is listed first (helpers grouped by follow code, 3 to 0).
			ServerUser followed = run.Server.State.Npc(1);
			// A second helper is created but not followed, so the first row can only be the
			// followed one if the follow grouping orders the list.
			run.Server.State.Npc(2);
			user.Follows.Add(followed.Id);
			UserCard sub = run.Server.State.AddCard(user, 120);   // a second sword: the sword slot's one sub card
			string start = null;
			// The log hook keeps the quest/start request line so the sub card list it sends can be
			// checked. If quest/start is never called, start stays null and the last assertion
			// fails.
			run.Server.Log = line => { if (line.StartsWith("API quest/start")) start = line; };

			// The script screens the quest list and the helper list, then taps sortie. The final
			// wait 6 gives the Battle scene time to load.
			string output = run.Play("testStartup", GameRun.Cmds(GameRun.StartToMyPage, ToQuestList,
				"tap MenuQuestItem.OnQuestClicked", "wait 2", "screen",
				"tap MenuSupporterItem.OnFriendClicked", "wait 2", "screen",
				"tap MenuSortie.OnSortieClicked", "wait 6"));

			Assert.Contains("[scene] MenuStage", output);
			Assert.Contains("[scene] MenuQuest", output);
			Assert.Contains("MenuQuest/stageName: Green Plains", output);
			Assert.Contains("[scene] MenuSupporter", output);
			// The first row of the helper list must be the followed helper, not the one created
			// after it.
			Assert.Contains("itemObj(Clone)_000/userName: " + followed.Name, output);
			Assert.Contains("MenuSortie/apLabel: AP 20 > 20", output);
			Assert.Contains("[scene] Battle", output);
			// Filtering to follow/ and quest/ calls and comparing the whole array checks both
			// order and count: one helper list, then one quest/start, and no other call from those
			// families.
			Assert.Equal(new[] { "follow/helperList", "quest/start" }, run.Server.Calls.Where(c => c.StartsWith("follow/") || c.StartsWith("quest/")).ToArray());
			// The server records the step the user started, which is the first quest of the first
			// stage.
			Assert.Equal(1001ul, user.CurrentQuestStepId);
			// The first inner list is the sword slot's: the one sub card's id, then four zeros for
			// empty places. The trailing comma requires further slots to follow.
			Assert.Contains("sub_usr_user_card_ids=[[" + sub.Id + ",0,0,0,0],", start);
		}

		[Fact]
		public void QuestSelect_EventTabOffersOnlyStagesInsideTheirTimeWindow()
		{
			using var run = new GameRun();
			run.RegisterUser(true);
			// MenuStage.ClickEvent switches to the event world instead of tapping a stage of the
			// normal world.
			string output = run.Play("testStartup", GameRun.Cmds(GameRun.StartToMyPage,
				"tap MenuMypage.OnQuestSoloClicked", "wait 2",
				"tap MenuStage.ClickEvent", "wait 2", "screen"));

			Assert.Contains("MenuStage/worldName: Events", output);
			Assert.Contains("stageName: Festival Road", output);
			Assert.DoesNotContain("Last Year's Fair", output);   // mst_stage 202 ended in 2021
		}

		[Fact]
		public void QuestSelect_TooLittleStaminaOffersRecoveryThenGoesOn()
		{
			using var run = new GameRun();
			ServerUser user = run.RegisterUser(true);
			user.ApNow = 3;   // the event quest costs 10 AP
			// The ore is kept before the run so the cost of the recovery can be checked exactly.
			uint ore = user.Ore;
			// Tapping the quest raises the stamina popup. The first OnClick 1 accepts recovery,
			// the second dismisses the following alert, and the quest is tapped again, now with
			// enough AP.
			string output = run.Play("testStartup", GameRun.Cmds(GameRun.StartToMyPage,
				"tap MenuMypage.OnQuestSoloClicked", "wait 2",
				"tap MenuStage.ClickEvent", "wait 2",
				"tap MenuStageItem.OnStageClicked", "wait 2",
				"tap MenuQuestItem.OnQuestClicked", "wait 1", "screen",
				"tap PopupAlert.OnClick 1", "wait 2", "screen",
				"tap PopupAlert.OnClick 1", "wait 1",
				"tap MenuQuestItem.OnQuestClicked", "wait 2"));

			Assert.Contains("Pop Up Stamina Lack: ", output);
			Assert.Contains("user/recover", run.Server.Calls);
			// Recovery fills AP up to ApMax: 3 becomes ApMax, not 3 plus a fixed amount.
			Assert.Equal(user.ApMax, user.ApNow);
			// One recovery costs exactly one ore.
			Assert.Equal(ore - 1, user.Ore);
			Assert.Contains("[scene] MenuSupporter", output);
		}

		[Fact]
		public void QuestSelect_QuestCostingMoreThanTheMaximumStaminaIsRefusedWithoutRecovery()
		{
			using var run = new GameRun();
			ServerUser user = run.RegisterUser(true);
			user.ApMax = 5;   // the event quest costs 10 AP: no recovery can pay it
			user.ApNow = 5;
			string output = run.Play("testStartup", GameRun.Cmds(GameRun.StartToMyPage,
				"tap MenuMypage.OnQuestSoloClicked", "wait 2",
				"tap MenuStage.ClickEvent", "wait 2",
				"tap MenuStageItem.OnStageClicked", "wait 2",
				"tap MenuQuestItem.OnQuestClicked", "wait 1", "screen"));

			// The check refuses with the rank message instead of the stamina popup, so no recovery
			// is offered and the helper list never opens.
			Assert.Contains("Quest Rank Lack", output);
			Assert.DoesNotContain("Pop Up Stamina Lack", output);
			Assert.DoesNotContain("[scene] MenuSupporter", output);
		}

		[Fact]
		public void QuestSelect_FullCardBoxStopsTheQuest()
		{
			using var run = new GameRun();
			ServerUser user = run.RegisterUser(true);
			// MaxCard one below the current card count leaves the box already over capacity. The
			// solo quest button checks this before the stage list opens.
			user.MaxCard = (uint)user.Cards.Count - 1;
			string output = run.Play("testStartup", GameRun.Cmds(GameRun.StartToMyPage,
				"tap MenuMypage.OnQuestSoloClicked", "wait 1", "screen"));

			Assert.Contains("Guardian Possession Over", output);
			Assert.DoesNotContain("[scene] MenuStage", output);
		}

		[Fact]
		public void QuestInfo_ShowsTheBossAndTheDropsFromQuestInfo()
		{
			using var run = new GameRun();
			ServerUser user = run.RegisterUser(true);
			// "tree" prints the widget hierarchy of the open popup, which is what the drop-table
			// assertions read.
			string output = run.Play("testStartup", GameRun.Cmds(GameRun.StartToMyPage, ToQuestList,
				"tap MenuQuestItem.OnQuestInfoClicked", "wait 3", "screen", "tree"));

			Assert.Contains("PopupQuestInfo(Clone)/m_QuestTitleLabel: First Battle", output);
			Assert.Contains("PopupQuestInfo(Clone)/m_BossNameLabel: Goblin Chief", output);   // step 1001's boss team
			Assert.Contains("PopupQuestInfo(Clone)/m_HintMessageLabel: Watch out for Goblin Chief.", output);
			// The popup's contents come from the server's quest/info call, not only from the local
			// master data.
			Assert.Contains("quest/info", run.Server.Calls);
			// The drops that quest/info names: the slime's guardian (a card tile) and its material (an icon).
			Assert.Contains("[tree] UI Root(Popup)/PopupQuestInfo(Clone)/m_DropGuardianUITable/Card(Clone): UIWidget MenuCardData", output);
			Assert.Contains("[tree] UI Root(Popup)/PopupQuestInfo(Clone)/m_DropOtherUITable/itemObj(Clone): UISprite", output);

			// The first popup of a session for a quest whose first-clear reward is a card (Forest Keeper, in the second stage).
			foreach (ulong step in new ulong[] { 1001, 1002, 1003, 1004, 1011 }) user.ClearedSteps.Add(step);
			// This second Play uses the same run, so the new session sees the cleared steps added
			// just before it.
			string card = run.Play("testStartup", GameRun.Cmds(GameRun.StartToMyPage,
				"tap MenuMypage.OnQuestSoloClicked", "wait 2",
				"tap MenuStageItem.OnStageClicked itemObj(Clone)_000", "wait 2",
				"tap MenuQuestItem.OnQuestInfoClicked itemObj(Clone)_000", "wait 3", "screen"));
			Assert.Contains("PopupQuestInfo(Clone)/m_RewardNameLabel: Kage the Lancer x 1", card);
		}

		[Fact]
		public void BattleItems_ChosenItemIsKeptForTheSortie()
		{
			using var run = new GameRun();
			run.RegisterUser(true);
			// OnItemSelect opens the item scene, the tapped item fills the first battle-item slot,
			// and Back returns to the sortie.
			string output = run.Play("testStartup", GameRun.Cmds(ToSortie,
				"tap MenuSortie.OnItemSelect", "wait 2", "screen",
				"tap MenuItemData.OnClicked", "wait 1",
				"tap MenuGlobal.OnBackClicked", "wait 2", "screen"));

			Assert.Contains("[scene] MenuItemSet", output);
			Assert.Contains("MenuItemSet/menuList/table/itemPrefab(Clone)_001/itemName: Power Tonic", output);
			Assert.Contains("MenuSortie/itemSelect/itemTra0/item_0/itemName: Power Tonic", output);

			// The choice is kept in the local file: the next visit to the sortie shows it again.
			string again = run.Play("testStartup", GameRun.Cmds(ToSortie, "screen"));
			Assert.Contains("MenuSortie/itemSelect/itemTra0/item_0/itemName: Power Tonic", again);
		}

		[Fact]
		public void Battle_WinThroughTheWavesThenTheClosingStoryAndTheResult()
		{
			using var run = new GameRun();
			ServerUser user = run.RegisterUser(true);
			// Auto battle runs through all waves during the long wait. Skipping the closing story
			// then leads on to the result scene.
			string output = run.Play("testStartup", GameRun.Cmds(ToSortie,
				"tap MenuSortie.OnSortieClicked", "wait 8", "tap BattleManager.OnAutoPress", "wait 30", "screen",
				"tap Story.OnClickedSkipButton", "wait 8"));

			Assert.Contains("Battle: quest step 1001, 3 waves, from wave 1", output);
			Assert.Contains("Battle: wave 2/3", output);
			Assert.Contains("Battle: wave 3/3 (boss)", output);
			Assert.Contains("Battle: won, sending quest/result", output);
			Assert.Contains("quest/result", run.Server.Calls);
			// Winning adds the step to the user's cleared steps on the server.
			Assert.Contains(1001ul, user.ClearedSteps);
			// Step 1001 closes with story ME_00_002 on its first clear; skipping it leads to the result.
			Assert.Contains("[scene] Story", output);
			Assert.Contains("Story/StoryFade(Clone)/storyLabel: After the first battle.", output);
			// IndexOf gives -1 when the result scene never printed, so this comparison also fails
			// if the result does not appear at all.
			Assert.True(output.IndexOf("[scene] MenuQuestResult") > output.IndexOf("[scene] Story"), "the result comes after the story");
		}

		[Fact]
		public void QuestResult_FirstClearRewardAndFollowingTheHelperThenBackToTheStages()
		{
			using var run = new GameRun();
			ServerUser user = run.RegisterUser(true);
			uint zill = user.Zill;
			// Row returns the master row for quest 1001, and changes made to it before Play are
			// what the game sees. Here they make card 105 the quest's first-clear reward, with a
			// count of 1.
			var quest = run.Server.Master.Row("mst_quest", 1001);   // a card as the first-clear reward, as Forest Keeper gives
			quest["present_cd"] = 1;
			quest["present_id"] = 105;
			quest["present_count"] = 1;
			// Sequence: the result, its OK, the first-reward popup, the helper list with a follow
			// offer, the confirmation on btn_1, the alert, and finally the stages. The longer wait
			// of 36 covers the whole auto battle.
			string output = run.Play("testStartup", GameRun.Cmds(ToSortie,
				"tap MenuSortie.OnSortieClicked", "wait 8", "tap BattleManager.OnAutoPress", "wait 36",
				"tap Story.OnClickedSkipButton", "wait 8", "screen",
				"tap MenuQuestResult.OnOkClicked", "wait 3", "screen", "tree",
				"tap MenuFirstRewardPopup.OnClickedOk", "wait 3", "screen",
				"tap MenuSupporterItem.OnFriendClicked", "wait 1",
				"tap MenuFriendConfirmationPopup.OnClick btn_1", "wait 2",
				"tap PopupAlert.OnClick 1", "wait 3", "screen"));

			Assert.Contains("MenuQuestResult/Point/questName: First Battle", output);
			Assert.Equal(zill + 150, user.Zill);   // the 5 slimes fought, 30 zill each
			// The first-clear reward card is added to the user's cards on the server.
			Assert.Contains(105ul, user.Cards.Select(c => c.MstCardId));
			Assert.Contains("MenuFirstRewardPopup(Clone)/reward/name: Kage the Lancer", output);
			Assert.Contains("MenuFirstRewardPopup(Clone)/reward/card/Card(Clone): UIWidget MenuCardData", output);
			// No exception line may appear anywhere in the whole reward and follow flow.
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("Follor/memberMenuList/table/memberObj(Clone)_000/userName: Helper 3", output);
			// After the follow confirmation, the server's Npc(2) ends up in the user's follows.
			Assert.Contains(run.Server.State.Npc(2).Id, user.Follows);
			Assert.Contains("mypage/check", run.Server.Calls);
			// Searching only after the result scene makes sure this MenuStage is the return, not
			// the visit on the way into the quest.
			Assert.Contains("[scene] MenuStage", output.Substring(output.IndexOf("[scene] MenuQuestResult")));
		}
	}
}
