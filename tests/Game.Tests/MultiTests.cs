// Multiplayer jobs: the entrance, room creation, the lobby, the room and the co-op battle, from the
// program's start with the player's input commands, over the Photon stand-in (the local player alone in its rooms).
using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
	public class MultiTests
	{
		// From the program's start to the multi entrance, Photon connected.
		static string[] ToEntrance(params string[] more)
		{
			return GameRun.StartToMyPage.Concat(new[] { "tap MenuMypage.OnQuestMaltiClicked", "wait 2" }).Concat(more).ToArray();
		}

		// From the entrance to a new room of the event quest, with the room password ABCDE.
		static readonly string[] CreateRoom =
		{
			"tap MenuEntrance.OnMultiCreateClicked", "wait 2",
			"tap MenuStageItem.OnStageClicked", "wait 2",
			"tap MenuQuest.OnClickPassBox", "wait 1",
			"type MenuQuestPassPop.input abcde", "wait 0.5",
			"tap MenuQuestPassPop.OnPasswordOk", "wait 1",
			"tap MenuQuestItem.OnQuestClicked", "wait 3",
		};

		[Fact]
		public void Entrance_OpensTheEventThenTheNormalMultiQuests()
		{
			using var run = new GameRun();
			run.RegisterUser(true);
			string output = run.Play("testStartup", ToEntrance(
				"tap MenuEntrance.OnMultiCreateClicked", "wait 2", "screen",
				"tap MenuStage.ClickStory", "wait 2", "screen"));

			Assert.Contains("[scene] MenuEntrance", output);
			Assert.Contains("PUN: OnJoinedLobby", output);
			int second = output.LastIndexOf("[screen]");
			string first = output.Substring(0, second);
			Assert.Contains("/MenuStage/worldName: Co-op Events", first);
			Assert.Contains("stageName: Co-op Festival", first);
			Assert.Contains("/MenuStage/worldName: Co-op\n", output.Substring(second).Replace("\r", ""));
			Assert.Contains("stageName: Co-op Fields", output.Substring(second));
			Assert.Contains("mypage/check", run.Server.Calls);
		}

		[Fact]
		public void Entrance_RefusesAFullCardBox_AndOffersTheExtension()
		{
			using var run = new GameRun();
			ServerUser user = run.RegisterUser(true);
			user.MaxCard = (uint)user.Cards.Count - 1;
			uint max = user.MaxCard;
			// My page's quest button opens the entrance without the box check; the entrance makes its own.
			string output = run.Play("testStartup", GameRun.StartToMyPage.Concat(new[] {
				"tap MenuMypage.OnQuestClicked", "wait 2",
				"tap MenuEntrance.OnMultiCreateClicked", "wait 1", "screen",
				"tap PopupAlert.OnClick 1", "wait 1",
				"tap PopupAlert.OnClick 1", "wait 1", "screen" }).ToArray());

			Assert.Contains("[scene] MenuEntrance", output);
			Assert.DoesNotContain("[scene] MenuStage", output);
			Assert.Contains("Guardian Possession Over", output);
			Assert.Contains("user/addMaxCard", run.Server.Calls);
			Assert.Equal(max + 5, user.MaxCard);
			Assert.Contains("Shop Possession Extension Completion: " + max + " / " + (max + 5), output);
		}

		[Fact]
		public void Lobby_ListsTheServersTeams_AndJoiningARoomPhotonDoesNotHoldFails()
		{
			using var run = new GameRun();
			run.RegisterUser(true);
			ServerUser host = run.Server.State.Npc(0);
			run.Server.State.Teams.Add(new ServerTeam { Id = run.Server.State.NextTeamId++, HostId = host.Id, StepId = 3001, Members = { host.Id } });
			string output = run.Play("testStartup", ToEntrance(
				"tap MenuEntrance.OnMultiSearchClicked", "wait 2", "screen",
				"tap MenuMultiLobbyItem.OnClicked", "wait 1", "screen"));

			Assert.Contains("[scene] MenuMultiLobby", output);
			Assert.Contains("photon/search", run.Server.Calls);
			int second = output.LastIndexOf("[screen]");
			string list = output.Substring(0, second);
			Assert.Contains("/labelQuest: Team Hunt", list);
			Assert.Contains("/labelName: " + host.Name, list);
			Assert.Contains("/labelMember: 1/4", list);
			Assert.Contains("PUN: OnPhotonJoinRoomFailed", output);
			Assert.Contains("Pop Up Photon Error", output.Substring(second));
			Assert.DoesNotContain("[scene] MenuMultiRoom", output);
		}

		[Fact]
		public void CreateRoom_WithAPassword_PhotonCreatesTheTeamsRoom_AndBackLeavesIt()
		{
			using var run = new GameRun();
			run.RegisterUser(true);
			string output = run.Play("testStartup", ToEntrance(CreateRoom).Concat(new[] { "screen",
				"tap MenuGlobal.OnBackClicked", "wait 1", "tap PopupAlert.OnClick 1", "wait 2" }).ToArray());

			ServerTeam team = run.Server.State.Teams.Single();
			Assert.Equal(4001ul, team.StepId);
			Assert.Equal("ABCDE", team.Keyword);   // the popup upper-cases what was typed
			Assert.Contains("PUN: OnCreatedRoom", output);
			Assert.Contains("PUN: OnJoinedRoom", output);
			Assert.Contains("[scene] MenuMultiRoom", output);
			Assert.Contains("/MenuGlobal/searchWordLabel: ABCDE", output);
			// the host alone in the room, with the first card of its deck
			Assert.Contains("/MenuMultiRoom/menuTable/memberObj(Clone)_000/userName: Tester", output);
			Assert.DoesNotMatch(@"memberObj\(Clone\)_00[1-3]/userName: \S", output);   // the other seats are empty
			// back, then confirm: the room is left cleanly (the room's refresh stays off while the confirmation is open)
			Assert.Contains("PUN: OnLeftRoom", output);
			Assert.DoesNotContain("[exception]", output);
		}

		[Fact]
		public void Room_ShowsTheMemberAndDeck_SetsItems_AndShowsTheSentStamp()
		{
			using var run = new GameRun();
			ServerUser user = run.RegisterUser(true);
			string leader = "Ash the Swordsman";
			string output = run.Play("testStartup", ToEntrance(CreateRoom).Concat(new[] {
				"screen",
				"tap MenuMultiRoom.OnItemSelect", "wait 2",
				"tap MenuItemData.OnClicked", "wait 1",
				"tap MenuGlobal.OnBackClicked", "wait 2", "screen",
				"tap MenuMultiRoom.OnStampClicked", "wait 2",
				"tap StampSelectStamp.OnClicked", "wait 1", "tree" }).ToArray());

			// the member row: the host, ready (the host's flag is set by the room), its deck's leader card
			Assert.Contains("memberObj(Clone)_000/labelCard: " + leader, output);
			Assert.Contains("memberObj(Clone)_000/labelStatus: 準備完了", output);
			Assert.Contains("memberObj(Clone)_000/userRank: RANK　1", output);
			Assert.Contains("/MenuMultiRoom/deckSelect/grid/preDeck(Clone)_000/lSkill: Fire Leader", output);
			// the item chosen in MenuItemSet comes back into the room's slots
			Assert.Contains("[scene] MenuItemSet", output);
			Assert.Contains("/MenuMultiRoom/itemSelect/itemTra0/item_0/itemName: Power Tonic", output);
			// the stamp picked is sent (to the others, by RPC) and shown on the sender's own row
			Assert.DoesNotContain("[tree] UI Root(Stamp)/StampSelect(Clone)", output);   // the picker closed
			Assert.Contains("/MenuMultiRoom/menuTable/memberObj(Clone)_000/MenuMultiRoomStamp(Clone): MenuMultiRoomStamp", output);

			// the item used up (the server lists it no more): the next room leaves its slot empty and shows its member
			user.Items[202] = 0;
			output = run.Play("testStartup", ToEntrance(CreateRoom).Concat(new[] { "screen" }).ToArray());
			Assert.Contains("memberObj(Clone)_000/labelCard: " + leader, output);
			Assert.DoesNotContain("itemName: Power Tonic", output);
			Assert.DoesNotContain("[exception]", output);
		}

		[Fact]
		public void Room_ReadyCommitsTheTeam_AndStartLoadsTheBattle()
		{
			using var run = new GameRun();
			ServerUser user = run.RegisterUser(true);
			string output = run.Play("testStartup", ToEntrance(CreateRoom).Concat(new[] {
				"screen", "tap MenuMultiRoom.OnReadyClicked", "wait 3" }).ToArray());

			ServerTeam team = run.Server.State.Teams.Single();
			Assert.Equal(14u, team.Status);          // committed: on the quest
			Assert.Equal(new[] { team.HostId }, team.Members);
			int commit = run.Server.Calls.IndexOf("photon/commit");
			Assert.True(commit >= 0 && run.Server.Calls.IndexOf("photon/start") > commit);
			Assert.Contains("/bpLabel: BP 3 > 2", output);
			Assert.Equal(2u, user.BpNow);            // the host paid the quest's BP
			Assert.Contains("PUN: OnPhotonCustomRoomPropertiesChanged", output);   // the room's status: Quest
			Assert.Contains("[scene] Battle", output);
		}

		// From the entrance through a new room (no password) to the co-op battle.
		static readonly string[] ToBattle =
		{
			"tap MenuEntrance.OnMultiCreateClicked", "wait 2",
			"tap MenuStageItem.OnStageClicked", "wait 2",
			"tap MenuQuestItem.OnQuestClicked", "wait 3",
			"tap MenuMultiRoom.OnReadyClicked", "wait 12",
		};

		[Fact]
		public void CoopBattle_RunsFromStartToTheResult()
		{
			using var run = new GameRun();
			ServerUser user = run.RegisterUser(true);
			// attacks (six presses: a hit may hold the player) fill the skill gauge and clear wave 1; in wave 2 the
			// magic burst (its gauge filled by the enemies' hits) and a tap on the selected card's skill (twice: a hit
			// may hold the player) send the unison combo
			string output = run.Play("testStartup", ToEntrance(ToBattle).Concat(new[] {
				"wait 3", "tap BattleManager.OnAttackPress", "wait 1", "tap BattleManager.OnAttackPress", "wait 1",
				"tap BattleManager.OnAttackPress", "wait 1", "tap BattleManager.OnAttackPress", "wait 1",
				"tap BattleManager.OnAttackPress", "wait 1", "tap BattleManager.OnAttackPress", "wait 13",
				"tap BattleViolation.ClickViolationStart", "wait 0.5", "tap BattleCard.OnTap BattleCard(Clone)0", "wait 0.5",
				"tap BattleCard.OnTap BattleCard(Clone)0", "wait 1", "tap BattleManager.OnAutoPress", "wait 32", "screen" }).ToArray());

			Assert.Contains("Battle: quest step 4001, 3 waves, from wave 1", output);
			Assert.Contains("Battle: wave 3/3 (boss)", output);
			Assert.Contains("Battle: won, sending quest/result", output);
			Assert.Contains("quest/result", run.Server.Calls);
			Assert.Contains("[scene] MenuQuestResult", output);
			Assert.Contains("/MenuQuestResult/Point/questName: Team Festival", output);
			// the battle's multiplayer side: the Photon room was in use up to the end
			Assert.Contains("PUN: OnDisconnectedFromPhoton", output);
			// BattleManagerPhoton's RPCs: the unison combo (to all) reaches its sender, the skill (to the others) does not
			string skill = output.Substring(output.IndexOf("[tap] BattleCard.OnTap"));
			Assert.Contains("PUN: RPC RecvUnisonCombo to " + user.Id, skill);
			Assert.DoesNotContain("PUN: RPC RecvPlayerSkill", output);
			Assert.DoesNotContain("has no method", output);
		}

		[Fact]
		public void CoopBattle_LosingTheConnection_GoesBackToMyPage()
		{
			using var run = new GameRun();
			run.RegisterUser(true);
			string output = run.Play("testStartup", ToEntrance(ToBattle).Concat(new[] {
				"tap PhotonHandler.LoseConnection", "wait 1", "screen",
				"tap PopupAlert.OnClick 1", "wait 3", "screen" }).ToArray());

			int lost = output.IndexOf("[tap] PhotonHandler.LoseConnection");
			Assert.True(lost > output.IndexOf("[scene] Battle"));
			string after = output.Substring(lost);
			Assert.Contains("PUN: OnConnectionFail", after);
			Assert.Contains("Pop Up Photon Error", after);
			Assert.Contains("[scene] MenuMypage", after.Substring(after.IndexOf("[tap] PopupAlert.OnClick")));
			Assert.DoesNotContain("[scene] MenuQuestResult", output);
		}

		[Fact]
		public void Lobby_SearchByRoomWord_ListsThatTeam_AndAnUnknownWordIsNotFound()
		{
			using var run = new GameRun();
			run.RegisterUser(true);
			ServerState state = run.Server.State;
			ServerUser open = state.Npc(0), closed = state.Npc(1);
			state.Teams.Add(new ServerTeam { Id = state.NextTeamId++, HostId = open.Id, StepId = 3001, Members = { open.Id } });
			state.Teams.Add(new ServerTeam { Id = state.NextTeamId++, HostId = closed.Id, StepId = 4001, Keyword = "QWERT", Members = { closed.Id } });
			string output = run.Play("testStartup", ToEntrance(
				"tap MenuEntrance.OnMultiSearchClicked", "wait 2", "screen",
				"tap MenuMultiLobby.OnSearch", "wait 1",
				"type MenuQuestPassPop.input qwert", "wait 0.5",
				"tap MenuQuestPassPop.OnPasswordOk", "wait 2", "screen",
				"tap MenuMultiLobby.OnSearch", "wait 1",
				"type MenuQuestPassPop.input zzzzz", "wait 0.5",
				"tap MenuQuestPassPop.OnPasswordOk", "wait 2", "screen"));

			string[] screens = output.Split("[screen]");
			// without a word: only the team without one
			Assert.Contains("/labelName: " + open.Name, screens[1]);
			Assert.DoesNotContain("/labelName: " + closed.Name, screens[1]);
			// with its word: only that team
			Assert.Contains("/labelName: " + closed.Name, screens[2]);
			Assert.Contains("/labelQuest: Team Festival", screens[2]);
			Assert.DoesNotContain("/labelName: " + open.Name, screens[2]);
			// an unknown word: nothing found, said so
			Assert.Contains("Pop Up Search Room Not Found", screens[3]);
			Assert.Contains("/MenuMultiLobby/nonRoomLabel: No rooms found", screens[3]);
			Assert.Equal(3, run.Server.Calls.Count(c => c == "photon/search"));
		}
	}
}
