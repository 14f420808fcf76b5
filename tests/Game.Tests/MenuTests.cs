// Jobs of the menu screens (presents, friends, status, ability, campaign, config, help,
// story archive, urawaza, notifications), from the program's start with the player's input commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	/// <summary>
	/// Drives the game's menu screens end to end through GameRun and checks three things: the text
	/// its screens print, the order of the server API calls, and the server-side user state those
	/// calls change. Each test builds a fresh GameRun, prepares the saved user and any other
	/// players directly on the server state, then calls Play. Play replays the shared start up to
	/// my page and then the test's own tap, type, drag and wait commands. The shared Open* arrays
	/// reach a sub-menu entry by its Btn_ index. The urawaza tests first read this month's required
	/// volumes from the master data and save them for the user.
	/// </summary>
	public class MenuTests
	{
		/// <summary>
		/// Receives the full transcript of each run, so a failing assertion can be read against
		/// what the screens actually printed.
		/// </summary>
		readonly ITestOutputHelper output;
		public MenuTests(ITestOutputHelper output) { this.output = output; }

		// The volumes (BGM, SE, voice) that mst_urawaza_setting asks for this month: the secret code.
		static (uint, uint, uint) UrawazaVolumes()
		{
			// Reads the master table straight from the repository's data folder rather than from
			// the server, so the test and the game read the same rows.
			var rows = System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(GameRun.RepoRoot, "data", "master", "mst_urawaza_setting"))).RootElement;
			// Matches the month as two digits (March is "03"); First throws when no row exists for
			// the current year and month, so these tests need a row for the month they run in.
			string v = rows.EnumerateArray().First(r => r.GetProperty("year").GetString() == DateTime.Now.Year.ToString()
				&& r.GetProperty("month").GetString() == DateTime.Now.Month.ToString("00")).GetProperty("setting_value").GetString();
			// Reads only the first three characters, each taken as a single digit, so a
			// setting_value of "735" gives BGM 7, SE 5 and voice 3.
			return ((uint)(v[0] - '0'), (uint)(v[1] - '0'), (uint)(v[2] - '0'));
		}

		// From the program's start to my page (its news page closed), then the given commands.
		string Play(GameRun run, params string[] commands)
		{
			// Copies the shared start into a new list, so appending this test's commands never
			// changes GameRun.StartToMyPage for other tests.
			var all = new List<string>(GameRun.StartToMyPage);
			// past the login bonus's two campaigns, if the shared start does not go past them
			if (!all.Any(c => c.Contains("LoginBonus"))) all.AddRange(new[] { "tap LoginBonus.OnClickNext", "wait 1.5", "tap LoginBonus.OnClickNext", "wait 2" });
			// Closes the news web view that my page opens on arrival; without it the following
			// taps would land behind the page.
			all.AddRange(new[] { "tap UtilWebView.Delete", "wait 1" });
			all.AddRange(commands);
			// The transcript is returned whole and also echoed to the test output before any
			// assertion runs.
			string o = run.Play("testStartup", all.ToArray());
			output.WriteLine(o);
			return o;
		}

		// The sub-menu (Menu button), then the entry whose button is named Btn_<n> (MenuPopupMenu.eButtonClickState).
		static readonly string[] OpenStatus = { "tap MenuGlobal.OnMenuClicked", "wait 1", "tap MenuPopupMenu.OnButtonClicked Btn_3", "wait 2" };
		/// <summary>
		/// Every Open* array has the same shape: open the sub-menu, let it appear, tap the numbered
		/// entry, then give the new scene two seconds to load.
		/// </summary>
		static readonly string[] OpenFriend = { "tap MenuGlobal.OnMenuClicked", "wait 1", "tap MenuPopupMenu.OnButtonClicked Btn_4", "wait 2" };
		static readonly string[] OpenCampaign = { "tap MenuGlobal.OnMenuClicked", "wait 1", "tap MenuPopupMenu.OnButtonClicked Btn_9", "wait 2" };
		static readonly string[] OpenConfig = { "tap MenuGlobal.OnMenuClicked", "wait 1", "tap MenuPopupMenu.OnButtonClicked Btn_13", "wait 2" };
		static readonly string[] OpenStory = { "tap MenuGlobal.OnMenuClicked", "wait 1", "tap MenuPopupMenu.OnButtonClicked Btn_5", "wait 2" };
		static readonly string[] OpenHelp = { "tap MenuGlobal.OnMenuClicked", "wait 1", "tap MenuPopupMenu.OnButtonClicked Btn_12", "wait 2" };

		/// <summary>
		/// Row 001 is the guardian and row 000 the potions. Each is opened once to receive it, then
		/// opened again for a second action: protect or delete. The lump button then takes whatever
		/// is left.
		/// </summary>
		[Fact]
		public void PresentBox_ReceiveOneProtectDeleteAndReceiveAll()
		{
			using var run = new GameRun();
			ServerUser u = run.SavedUser(false);
			uint ore = u.Ore;
			uint potions = u.Items.TryGetValue(201, out var n) ? n : 0;
			string o = Play(run,
				"tap MenuMypage.OnPresentBoxClicked", "wait 2", "screen",
				// the guardian: received, then protected
				"tap MenuPresentItem.OnItemClicked 001", "wait 1", "screen",
				"tap MenuPresentDetail.OnCloseClicked", "wait 1",
				"tap MenuPresentItem.OnItemClicked 001", "wait 1",
				"tap MenuPresentDetail.OnProtectionClicked", "wait 1",
				// the potions: received, then deleted
				"tap MenuPresentItem.OnItemClicked 000", "wait 1",
				"tap MenuPresentDetail.OnCloseClicked", "wait 1",
				"tap MenuPresentItem.OnItemClicked 000", "wait 1",
				"tap MenuPresentDetail.OnDeleteClicked", "wait 1.5",
				// the rest at once
				"tap MenuPresentBox.OnLumpingClicked", "wait 1", "screen",
				"tap MenuPresentDetail.OnCloseClicked", "wait 1", "screen");
			// The screen checks assume the presents the saved user starts with; the first screen
			// dump is the source of the row 002 title.
			Assert.Contains("[scene] MenuPresentBox", o);
			Assert.Contains("wrap/002/presentTitle: Welcome gift", o);
			Assert.Contains("MenuPresentDetail(Clone)/getItemName: Bram the Axeman", o);
			Assert.Contains("MenuPresentDetail(Clone)/messageText: 1 presents received.", o);
			Assert.Contains("LumpingLabel: Present Delete All", o);
			Assert.DoesNotContain("[exception]", o);
			var calls = run.Server.Calls;
			// The list fetches are filtered out because the box reloads its list between actions,
			// but the five actions must reach the server in exactly this order.
			Assert.Equal(new[] { "present/receive", "present/protect", "present/receive", "present/delete", "present/allReceive" },
				calls.Where(c => c.StartsWith("present/") && c != "present/presentList"));
			// the guardian, the potions and the orbs reached the user; the protected guardian's present stays
			Assert.Contains(u.Cards, c => c.MstCardId == 106);
			// The user is read after the run from the same server object, so these counts show
			// what the server actually credited: two potions and 10 ore.
			Assert.Equal(potions + 2, u.Items[201]);
			Assert.Equal(ore + 10, u.Ore);
			// After receiving everything, exactly these two presents remain, sorted by title so
			// the order on the server does not matter; all of them have been opened.
			Assert.Equal(new[] { "Welcome gift", "Welcome guardian" }, u.Presents.Select(p => p.Title).OrderBy(t => t));
			Assert.True(u.Presents.Single(p => p.Title == "Welcome guardian").Protect);
			Assert.All(u.Presents, p => Assert.True(p.Read));
		}

		/// <summary>
		/// Bob and six fans follow the user, which gives seven followers, and the user already
		/// follows Helper 3. The test then follows the 7th follower back, tries three searches,
		/// follows Bob, and unfollows him again.
		/// </summary>
		[Fact]
		public void Friends_ListsSearchByNameAndCodeFollowAndUnfollow()
		{
			using var run = new GameRun();
			ServerUser u = run.SavedUser(false);
			ServerUser bob = run.Server.State.CreateUser("Bob");
			bob.InvitationCode = 12345678;
			bob.Follows.Add(u.Id);
			// Npc takes a zero-based index, so 2 is the third helper.
			ulong helper3 = run.Server.State.Npc(2).Id;   // the server's helpers, Helper 1 to 3
			u.Follows.Add(helper3);
			for (int i = 1; i <= 6; i++) run.Server.State.CreateUser("Fan " + i).Follows.Add(u.Id);
			string o = Play(run, GameRun.Cmds(OpenFriend, "screen",
				// seven followers: the list is dragged up to bring the 7th row in, and he is followed back
				"tap MenuFriend.OnFollowerButtonClicked", "wait 2", "screen",
				"drag tableBox 0 240", "wait 1", "screen",
				"tap MenuFriendListItem.OnFriendClicked dummyPrefab(Clone)_006/itemObj(Clone)", "wait 1",
				"tap MenuFriendConfirmationPopup.OnClick Btn_1", "wait 1",
				"tap PopupAlert.OnClick 0", "wait 1",
				"tap MenuGlobal.OnBackClicked", "wait 1.5",
				// an unknown code is refused
				"tap MenuFriend.OnSearchFriendButtonClicked", "wait 1",
				"type MenuFriendSearchPopup.inputID 99999999",
				"tap MenuFriendSearchPopup.OnSearchButtonClick", "wait 1", "screen",
				"tap MenuFriendSearchPopup.OnClikedClose", "wait 1",
				// a name lists every player so called, a row each
				"tap MenuFriend.OnSearchFriendButtonClicked", "wait 1",
				"type MenuFriendSearchPopup.inputName Helper",
				"tap MenuFriendSearchPopup.OnSearchButtonClick", "wait 2", "screen",
				"tap MenuGlobal.OnBackClicked", "wait 1.5",
				// Bob's code finds him: follow him
				"tap MenuFriend.OnSearchFriendButtonClicked", "wait 1",
				"type MenuFriendSearchPopup.inputID 12345678",
				"tap MenuFriendSearchPopup.OnSearchButtonClick", "wait 2",
				"tap MenuFriendListItem.OnFriendClicked", "wait 1",
				"tap MenuFriendConfirmationPopup.OnClick Btn_1", "wait 1", "screen",
				"tap PopupAlert.OnClick 0", "wait 1",
				"tap MenuGlobal.OnBackClicked", "wait 1.5",
				// the follow list holds Helper 3, the 7th follower and him: unfollow him
				"tap MenuFriend.OnFollowButtonClicked", "wait 2", "screen",
				"tap MenuFriendListItem.OnFriendClicked dummyPrefab(Clone)_002/itemObj(Clone)", "wait 1",
				"tap MenuFriendConfirmationPopup.OnClick Btn_1", "wait 1", "screen"));
			// Bob's row only appears once he has been found by his code, so this line proves the
			// code search worked.
			Assert.Contains("MenuFriend/inviteButton/label: Invite friends", o);
			Assert.Contains("[scene] MenuFriendList", o);
			Assert.Contains("itemObj(Clone)/userName: Bob", o);
			Assert.Contains("notFoundRoot/message: No player has that name or id.", o);
			Assert.Contains("PopupAlert(Clone)/title: Friend Follow Completion", o);
			Assert.Contains("PopupAlert(Clone)/title: Friend Un Follow Completion", o);
			Assert.DoesNotContain("[exception]", o);
			// The name search for Helper must list all three helpers, in rows _000 to _002.
			for (int i = 0; i < 3; i++)
				Assert.Contains("table/dummyPrefab(Clone)_00" + i + "/itemObj(Clone)/userName: Helper " + (i + 1), o);
			// Only the output after the drag is searched for the 7th row, because before the drag
			// that row is out of view. This assumes a drag line was printed.
			string dragged = o.Substring(o.IndexOf("[drag]"));
			Assert.Contains("table/dummyPrefab(Clone)_006/itemObj(Clone)/userName: Fan 6", dragged);
			Assert.Contains("table/dummyPrefab(Clone)_006/itemObj(Clone)/parent/Card(Clone)/statusLabel: Common Lv1", dragged);
			Assert.Contains("table/dummyPrefab(Clone)_002/itemObj(Clone)/userName: Bob", o);
			// Three searches are expected: the unknown code, the name and Bob's code. The
			// follow-back and Bob's follow each send follow/follow, and the unfollow of Bob sends
			// follow/unFollow last.
			Assert.Equal(new[] { "follow/follow", "follow/search", "follow/search", "follow/search", "follow/follow", "follow/unFollow" },
				run.Server.Calls.Where(c => c.StartsWith("follow/")));
			// Bob is gone again after the unfollow, and the follow list keeps the order of
			// following: Helper 3 first, then Fan 6.
			Assert.Equal(new[] { helper3, run.Server.State.Users.Values.Single(x => x.Name == "Fan 6").Id }, u.Follows);
		}

		[Fact]
		public void Status_ShowsTheProfileAndChangesCommentAndName()
		{
			using var run = new GameRun();
			ServerUser u = run.SavedUser(false);
			string o = Play(run, GameRun.Cmds(OpenStatus, "screen",
				"type MenuStatusStatus.comment Hello there",
				"tap MenuStatusStatus.OnCommentSet", "wait 1",
				"tap PopupAlert.OnClick 0",
				"tap MenuStatusStatus.OnChangeNameClicked", "wait 1",
				"type MenuStatusNameChangePop.input Alice",
				"tap MenuStatusNameChangePop.OnClickedRegister", "wait 1", "screen"));
			Assert.Contains("[scene] MenuStatus", o);
			// The profile must show the user's own invitation code as the player ID, read from the
			// same server user.
			Assert.Contains("MenuStatusStatus/playerID: " + u.InvitationCode, o);
			Assert.Contains("MenuStatusStatus/zill: 5,000", o);
			Assert.Contains("MenuStatusStatus/streage: 50/300", o);
			Assert.Contains("PopupAlert(Clone)/title: Status Name Change", o);
			Assert.Contains("MenuGlobal/labelName: Alice", o);
			Assert.DoesNotContain("[exception]", o);
			// The comment and the name both change on the server object itself, not only on
			// screen.
			Assert.Contains("user/status", run.Server.Calls);
			Assert.Equal("Hello there", u.Comment);
			Assert.Equal("Alice", u.Name);
		}

		/// <summary>
		/// An empty comment and an empty name are both submitted. The name popup shows its warning,
		/// and Tester, the saved user's name, is kept.
		/// </summary>
		[Fact]
		public void Status_AnEmptyNameOrCommentKeepsTheOldOne()
		{
			using var run = new GameRun();
			ServerUser u = run.SavedUser(false);
			string o = Play(run, GameRun.Cmds(OpenStatus,
				"type MenuStatusStatus.comment", "tap MenuStatusStatus.OnCommentSet", "wait 1",
				"tap PopupAlert.OnClick 0",
				"tap MenuStatusStatus.OnChangeNameClicked", "wait 1",
				"type MenuStatusNameChangePop.input", "wait 0.2", "screen",
				"tap MenuStatusNameChangePop.OnClickedRegister", "wait 1", "screen"));
			// the popup warns and the old name is what goes to the server
			Assert.Contains("nameChangePop(Clone)/warrning: Enter a name", o);
			Assert.Contains("MenuGlobal/labelName: Tester", o);
			Assert.Equal("Tester", u.Name);
			// the empty comment goes as the old (empty) one, not as the input's prompt
			Assert.Equal(2, run.Server.Calls.Count(c => c == "user/edit"));
			Assert.Equal("", u.Comment);
		}

		/// <summary>
		/// Each help button opens its web page, which is closed before the next button is tapped.
		/// The three share buttons Btn_0 to Btn_2 each open an external URL.
		/// </summary>
		[Fact]
		public void Help_OpensEachPageAtItsPathAndShares()
		{
			using var run = new GameRun();
			run.SavedUser(false);
			string o = Play(run, GameRun.Cmds(OpenHelp, "screen",
				"tap MenuGZ_Help.OnHowToPlayButtonClicked", "wait 0.5", "tap UtilWebView.Delete", "wait 0.5",
				"tap MenuGZ_Help.OnUserPolicyButtonClicked", "wait 0.5", "tap UtilWebView.Delete", "wait 0.5",
				"tap MenuGZ_Help.OnCopyrightButtonClicked", "wait 0.5", "tap UtilWebView.Delete", "wait 0.5",
				"tap MenuGZ_Help.OnPrivacyPolicyButtonClicked", "wait 0.5", "tap UtilWebView.Delete", "wait 0.5",
				"tap MenuGZ_Help.OnClicked Btn_0", "tap MenuGZ_Help.OnClicked Btn_1", "tap MenuGZ_Help.OnClicked Btn_2", "wait 0.5"));
			Assert.Contains("[scene] MenuGZ_Help", o);
			Assert.Contains("MenuGZ_Help/labels0: Menu Help Button Label Playing Manual", o);
			// Every page is loaded from the game server's base URL with the p query parameter
			// appended.
			foreach (var path in new[] { "web/help/index", "web/contract/agreement", "web/contract/copyright", "web/contract/privacy" })
				Assert.Contains("[webview] http://203.0.113.10/" + path + "?p=", o);
			Assert.Contains("[openurl] http://twitter.com/intent/tweet?text=", o);
			Assert.Contains("[openurl] http://line.naver.jp/R/msg/text/?", o);
			Assert.Contains("[openurl] mailto:", o);
			Assert.DoesNotContain("[exception]", o);
		}

		/// <summary>
		/// At level 12 the character button opens the ability screen. Strength is raised twice: the
		/// confirmation alert after the first raise is dismissed, and the back button then sends
		/// the second point.
		/// </summary>
		[Fact]
		public void Ability_FromLevel12SpendsPoints()
		{
			using var run = new GameRun();
			ServerUser u = run.SavedUser(false);
			u.Lv = 12;
			string o = Play(run,
				"tap MenuMypage.OnCharactor", "wait 2", "screen",
				"tap MenuStatusAbilityMain.OnClickAbility Btn_1", "wait 1",
				"tap MenuStatusAbility.OnClickStrength", "wait 2",
				"tap PopupAlert.OnClick 0",
				"tap MenuStatusAbility.OnClickStrength", "wait 0.5", "screen",
				"tap MenuGlobal.OnBackClicked", "wait 2", "screen");
			Assert.Contains("[scene] MenuAbility", o);
			Assert.Contains("MenuStatus/abiMain/abilityLabel0: Common Lv0", o);
			Assert.Contains("MenuStatus/ability/nextLabel: Level 2 bonus", o);
			Assert.Contains("MenuStatus/abiMain/abilityLabel0: Common Lv1", o);
			Assert.DoesNotContain("[exception]", o);
			// the first point levels up at once (sent then), the second goes when leaving the page
			Assert.Equal(2, run.Server.Calls.Count(c => c == "ability/set"));
			Assert.Equal(2u, u.Abilities[1]);
			Assert.Equal(1u, u.Abp);
		}

		/// <summary>
		/// One level below the threshold, the same tap leaves the player on my page and no ability
		/// scene loads.
		/// </summary>
		[Fact]
		public void Ability_ClosedBelowLevel12()
		{
			using var run = new GameRun();
			ServerUser u = run.SavedUser(false);
			u.Lv = 11;
			string o = Play(run, "tap MenuMypage.OnCharactor", "wait 2", "screen");
			Assert.Contains("[scene] MenuMypage", o);
			Assert.DoesNotContain("[scene] MenuAbility", o);
		}

		/// <summary>
		/// A campaign code and then Bob's invitation code are entered into the same popup. Both
		/// give presents, to the user and to Bob as the inviter.
		/// </summary>
		[Fact]
		public void Campaign_CodeAndInviteCodeGivePresents()
		{
			using var run = new GameRun();
			ServerUser u = run.SavedUser(false);
			ServerUser bob = run.Server.State.CreateUser("Bob");
			bob.InvitationCode = 12345678;
			int before = u.Presents.Count;
			string o = Play(run, GameRun.Cmds(OpenCampaign, "screen",
				"tap MenuCampaign.OnClickCampaign", "wait 0.5",
				"type MenuPopupCampaign.inputText SPRING2026",
				"tap MenuPopupCampaign.OnClickSend", "wait 1", "screen",
				"tap PopupAlert.OnClick 0", "wait 0.5",
				"tap MenuCampaign.OnClickInvite", "wait 0.5",
				"type MenuPopupCampaign.inputText 12345678",
				"tap MenuPopupCampaign.OnClickSend", "wait 1", "screen"));
			Assert.Contains("[scene] MenuCampaign", o);
			Assert.Contains("MenuCampaign/popupCampaign/labels0: Pop Up Campaign Title", o);
			Assert.Contains("MenuCampaign/popupCampaign/labels0: Pop Up Friend Invite Code Title", o);
			// The success alert's text is compared exactly as the game prints it.
			Assert.Contains("PopupAlert(Clone)/message: キャンペーンアイテムを受け取りました", o);
			Assert.DoesNotContain("[exception]", o);
			Assert.Contains("campaign/receive", run.Server.Calls);
			Assert.Contains("invite/regist", run.Server.Calls);
			// The user gains exactly two presents across the two entries, and one of them must be
			// the campaign's.
			Assert.Equal(before + 2, u.Presents.Count);
			Assert.Contains(u.Presents, p => p.Title == "Spring campaign");
			Assert.Contains(bob.Presents, p => p.Title == "Invitation gift");
		}

		/// <summary>
		/// The unknown code is still sent to the server but yields no present and no success alert.
		/// A second, separate run then checks the regulation flag.
		/// </summary>
		[Fact]
		public void Campaign_UnknownCodeAndRegulationAreRefused()
		{
			using var run = new GameRun();
			ServerUser u = run.SavedUser(false);
			int before = u.Presents.Count;
			string o = Play(run, GameRun.Cmds(OpenCampaign,
				"tap MenuCampaign.OnClickCampaign", "wait 0.5",
				"type MenuPopupCampaign.inputText NOSUCHCODE",
				"tap MenuPopupCampaign.OnClickSend", "wait 1", "screen"));
			Assert.Contains("campaign/receive", run.Server.Calls);
			Assert.DoesNotContain("キャンペーンアイテムを受け取りました", o);
			Assert.Equal(before, u.Presents.Count);

			// with login's regulation_cd 1 the friend menu hides its invite button and the campaign stays closed
			using var run2 = new GameRun();
			ServerUser v = run2.SavedUser(false);
			// RegulationCd is set on the server user before the run, so the login response carries
			// it.
			v.RegulationCd = 1;
			string o2 = Play(run2, GameRun.Cmds(OpenFriend, "screen", OpenCampaign));
			Assert.Contains("[scene] MenuFriend", o2);
			Assert.DoesNotContain("inviteButton/label: Invite friends", o2);
			// The disabled entry is reported by the tap command itself, so the campaign scene
			// never loads.
			Assert.Contains("[tap] MenuPopupMenu.OnButtonClicked: Btn_9 is disabled", o2);
			Assert.DoesNotContain("[scene] MenuCampaign", o2);
		}

		/// <summary>
		/// The user is saved with volumes 7, 5 and 3. The test toggles push notifications, drags
		/// music to 0.2, and reads the save file written on leaving the screen.
		/// </summary>
		[Fact]
		public void Config_ShowsSavedVolumesAndTogglesPush()
		{
			using var run = new GameRun();
			run.SavedUser(false, 7, 5, 3);
			string o = Play(run, GameRun.Cmds(OpenConfig, "screen",
				"tap MenuConfig.OnClick", "wait 1", "type MenuConfig.Music 0.2", "wait 1",
				"tap MenuGlobal.OnBackClicked", "wait 2"));
			Assert.Contains("[scene] MenuConfig", o);
			Assert.Contains("MenuConfig/musicLabel: 7", o);
			Assert.Contains("MenuConfig/seLabel: 5", o);
			Assert.Contains("MenuConfig/voiceLabel: 3", o);
			Assert.DoesNotContain("[exception]", o);
			Assert.Contains("push/registPushFlag", run.Server.Calls);
			// leaving the screen keeps the volumes (music dragged to 2) and the push flag (now off) in the save
			uint bgm = 0, se = 0, voice = 0, push = 9;
			FileManager.ReadBinary(Path.Combine(run.DataDir, "Documents", "save"), br =>
			{
				// Skips the save's leading fields, in their written order (a ulong, two strings
				// and a uint), to reach the four uint values that follow.
				br.ReadUInt64(); br.ReadString(); br.ReadString(); br.ReadUInt32();
				bgm = br.ReadUInt32(); se = br.ReadUInt32(); voice = br.ReadUInt32(); push = br.ReadUInt32();
			});
			// The slider value 0.2 is stored as volume 2, SE and voice keep their saved values,
			// and the single toggle turns push from on to off (0).
			Assert.Equal((2u, 5u, 3u, 0u), (bgm, se, voice, push));
		}

		/// <summary>
		/// Clearing every step of the first world unlocks its chapter in the archive. The first
		/// episode is then played, skipped, and must lead back to the archive.
		/// </summary>
		[Fact]
		public void StoryArchive_ChaptersOfClearedStagesAndAnEpisodeReturns()
		{
			using var run = new GameRun();
			ServerUser u = run.SavedUser(false);
			// the whole first world cleared: its first stage's quests hold the stories
			foreach (ulong step in new ulong[] { 1001, 1002, 1003, 1004, 1011, 1012 }) u.ClearedSteps.Add(step);
			string o = Play(run, GameRun.Cmds(OpenStory, "screen",
				"tap EpisodeGroup.OnEpisodeStepClicked 000", "wait 2",
				"tap Story.OnClickedSkipButton", "wait 9", "screen"));
			Assert.Contains("MenuStoriesArchive/chapLabel: Green Plains", o);
			Assert.Contains("Green Plains/Switching Guardians/02/label: 2Story Episode", o);
			Assert.Contains("Green Plains/Free Play/001/label: 2", o);
			// The scene name is matched with its line end and ordinal comparison, so longer names
			// such as StoryArchive do not match; the returns are only looked for after it.
			int story = o.IndexOf("[scene] Story\n", StringComparison.Ordinal);
			Assert.True(story > 0, o);
			Assert.Contains("[scene] MenuStoryArchive", o.Substring(story));
			Assert.Contains("Sub Menu Story", o.Substring(story));
		}

		/// <summary>
		/// With only step 1001 cleared, the archive opens but lists no chapter and no episode.
		/// </summary>
		[Fact]
		public void StoryArchive_NothingBeforeAWorldIsCleared()
		{
			using var run = new GameRun();
			ServerUser u = run.SavedUser(false);
			u.ClearedSteps.Add(1001);
			string o = Play(run, GameRun.Cmds(OpenStory, "screen"));
			Assert.Contains("[scene] MenuStoryArchive", o);
			Assert.DoesNotContain("chapLabel: Green Plains", o);
			Assert.DoesNotContain("Story Episode", o);
		}

		/// <summary>
		/// The saved volumes equal this month's code, so the sub-menu shows the urawaza entry. The
		/// test opens a text file and then a picture, and checks both files and their expiry record
		/// on disk.
		/// </summary>
		[Fact]
		public void Urawaza_ShownForTheMonthsVolumesListsAndKeepsItsFiles()
		{
			using var run = new GameRun();
			var (bgm, se, voice) = UrawazaVolumes();
			run.SavedUser(false, bgm, se, voice);
			string o = Play(run,
				"tap MenuGlobal.OnMenuClicked", "wait 1", "screen",
				"tap MenuPopupMenu.OnButtonClicked Btn_11", "wait 2", "screen",
				// the text: listed, fetched and shown
				"tap MenuUrawaza.OnClickButton Btn_4", "wait 1.5", "screen",
				"tap MenuUrawazaItem.OnClickButton", "wait 2", "screen",
				"tap MenuGlobal.OnBackClicked", "wait 1.5", "tap MenuGlobal.OnBackClicked", "wait 1.5",
				// the picture: fetched and put on a texture
				"tap MenuUrawaza.OnClickButton Btn_3", "wait 1.5",
				"tap MenuUrawazaItem.OnClickButton", "wait 2", "tree");
			Assert.Contains("popupMenu/urawazaBtn/caption: Urawaza", o);
			Assert.Contains("[scene] MenuUrawaza", o);
			// Badge 4 counts the single text entry the list offers.
			Assert.Contains("MenuUrawaza/badges4/badgeInfo: 1", o);
			Assert.Contains("menuItem(Clone)_000/m_fileName: secret_note.txt", o);
			Assert.Contains("m_textRoot/m_textLabel: The guardians of the old forest once guarded a secret gate.", o);
			Assert.Contains("/DLUrawazaTexture: UITexture", o);
			Assert.Contains("urawaza/urawazaList", run.Server.Calls);
			// both files are kept, listed for 7 days
			string temp = Path.Combine(run.DataDir, "temp");
			Assert.True(File.Exists(Path.Combine(temp, "Text", "secret_note.txt")));
			Assert.True(File.Exists(Path.Combine(temp, "Image", "secret_picture.png")));
			// The record is one string of entries separated by '|', with commas between fields;
			// empty pieces from the trailing '|' are dropped.
			string kept = "";
			FileManager.ReadBinary(Path.Combine(run.DataDir, "Documents", "urawaza"), br => kept = br.ReadString());
			var entries = kept.Split('|', StringSplitOptions.RemoveEmptyEntries);
			Assert.Equal(2, entries.Length);
			// The fourth field is each file's expiry. It must lie between 6.9 and 7 days from now,
			// which leaves room for the time the run itself takes.
			Assert.All(entries, e => Assert.InRange(DateTime.Parse(e.Split(',')[3]), DateTime.Now.AddDays(6.9), DateTime.Now.AddDays(7)));
		}

		/// <summary>
		/// The list handler is wrapped to add a movie entry. Pressing play twice must end without
		/// an exception, and the movie file must still be downloaded.
		/// </summary>
		[Fact]
		public void Urawaza_AMovieWithoutThePlayerEndsAtOnce()
		{
			using var run = new GameRun();
			var (bgm, se, voice) = UrawazaVolumes();
			run.SavedUser(false, bgm, se, voice);
			// the list also offers a movie (its file served from the picture's)
			ApiHandler list = run.Server.Handlers["urawaza/urawazaList"];
			run.Server.Handlers["urawaza/urawazaList"] = r =>
			{
				var n = list(r);
				// The added entry uses download_cd 6 and points its URL at the picture, so the
				// download succeeds and the file is stored under the Movie folder.
				n["urawaza_list"].AsArray().Add(new JsonObject { ["mst_urawaza_id"] = 3, ["download_cd"] = 6,
					["download_url"] = r.BaseUrl + "/download/common/urawaza/secret_picture.png", ["file_name"] = "Secret movie" });
				return n;
			};
			string o = Play(run,
				"tap MenuGlobal.OnMenuClicked", "wait 1",
				"tap MenuPopupMenu.OnButtonClicked Btn_11", "wait 2",
				"tap MenuUrawaza.OnClickButton Btn_6", "wait 1.5",
				"tap MenuUrawazaItem.OnClickButton", "wait 2",
				"tap MenuUrawazaPlay.OnPlayButton", "wait 1",
				"tap MenuUrawazaPlay.OnPlayButton", "wait 1", "screen");
			Assert.Contains("[scene] MenuUrawazaPlay", o);
			Assert.True(File.Exists(Path.Combine(run.DataDir, "temp", "Movie", "secret_picture.png")));
			Assert.DoesNotContain("[exception]", o);
		}

		/// <summary>
		/// Only the voice volume differs from this month's code, which hides the entry. An expired
		/// record left on disk must still lead to its file being deleted.
		/// </summary>
		[Fact]
		public void Urawaza_HiddenForOtherVolumesAndExpiredFilesAreDeleted()
		{
			using var run = new GameRun();
			var (bgm, se, voice) = UrawazaVolumes();
			// For a voice digit v from 0 to 8 this gives v + 1, and for 9 it gives 1, so it always
			// differs from the code.
			run.SavedUser(false, bgm, se, (voice % 9) + 1);
			// a text fetched 8 days ago (kept until a day ago)
			string file = Path.Combine(run.DataDir, "temp", "Text", "secret_note.txt");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, "old text");
			FileManager.WriteBinary(Path.Combine(run.DataDir, "Documents", "urawaza"),
				bw => bw.Write("2," + file + ",4," + DateTime.Now.AddDays(-1) + "|"));
			string o = Play(run,
				"tap MenuGlobal.OnMenuClicked", "wait 1", "screen",
				"tap MenuPopupMenu.OnButtonClicked Btn_11", "wait 2", "screen");
			Assert.DoesNotContain("popupMenu/urawazaBtn/caption: Urawaza", o);
			// The list is still fetched although the entry stays hidden, and the expired file is
			// gone afterwards.
			Assert.Contains("urawaza/urawazaList", run.Server.Calls);
			Assert.False(File.Exists(file));
		}

		/// <summary>
		/// Checks that the push token is registered only after login, using the order of the
		/// server's call list. The sub-menu's Btn_6 entry opens an external community page.
		/// </summary>
		[Fact]
		public void Notifications_TokenRegisteredAtLoginAndCommunityOpens()
		{
			using var run = new GameRun();
			ServerUser u = run.SavedUser(false);
			string o = Play(run, "tap MenuGlobal.OnMenuClicked", "wait 1", "tap MenuPopupMenu.OnButtonClicked Btn_6", "wait 1");
			// the local pushes are set and the device's push token goes to the server after login
			Assert.Contains("+++++ SendPushRegistPushTokenFromLogin", o);
			Assert.Contains("push/registPushToken", run.Server.Calls);
			// IndexOf gives each call's first position, so the login must come before the first
			// token registration.
			Assert.True(run.Server.Calls.IndexOf("user/login") < run.Server.Calls.IndexOf("push/registPushToken"));
			// The server keeps exactly the token string the device side sent.
			Assert.Equal("stand-in-gcm-registration-id", u.PushToken);
			// the sub-menu's Lobi entry opens the community page, loading no scene
			Assert.Contains("[openurl] https://web.lobi.co/special/community-lp/guardians_v?backScheme=guardiansviolation:", o);
			Assert.DoesNotContain("[exception]", o);
		}
	}
}
