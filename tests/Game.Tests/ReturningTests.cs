// Jobs of a returning user: the start to my page, the login bonus, my page, maintenance, take-over, resume.
using System;
using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// These tests start as an existing user. Only NewDay sets the last login back a day; the
	/// others register the user without that and go straight to my page.
	/// </summary>
	public class ReturningTests
	{
		/// <summary>
		/// LastLogin one day back makes the next login a new day, so the server answers it with the
		/// login bonus.
		/// </summary>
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
			// Two OnClickNext taps are made, one for each bonus campaign, before my page loads.
			var output = run.Play("testStartup", GameRun.StartToMyPage.Concat(new[] { "tap LoginBonus.OnClickNext", "wait 1", "tap LoginBonus.OnClickNext", "wait 3", "screen" }).ToArray());

			// Scene names are joined in print order, so the Contains check needs the whole
			// sequence to be contiguous, with no other scene in between.
			var scenes = string.Join(" ", output.Split('\n').Where(l => l.StartsWith("[scene] ")).Select(l => l.Substring(8)));
			Assert.Contains("Opening Title Login GetUpdate LoginBonus MenuGlobal MenuMypage", scenes);
			// The screen line lists the scenes loaded together once my page shows.
			Assert.Contains("[screen] scenes: LoginBonus, MenuGlobal, MenuMypage", output);
			Assert.Contains("/labelName: Tester", output);
		}

		[Fact]
		public void LoginBonusShowsEachCampaignInTurnThenMyPage()
		{
			using var run = new GameRun();
			var user = NewDay(run);
			uint fp = user.Fp;
			var output = run.Play("testStartup", GameRun.StartToMyPage.Concat(new[] { "screen", "tap LoginBonus.OnClickNext", "wait 1", "screen", "tap LoginBonus.OnClickNext", "wait 3" }).ToArray());

			// The output is cut at the first tap, the last tap and the screen: the daily bonus
			// shows before the first tap, the event bonus between the taps, and my page after the
			// last one.
			var first = output.Substring(output.IndexOf("[screen]"));
			Assert.Contains("Daily Bonus: day 2", first.Substring(0, first.IndexOf("[tap]")));
			var second = first.Substring(first.IndexOf("[tap]"));
			Assert.Contains("Event Bonus: day 2", second.Substring(0, second.LastIndexOf("[tap]")));
			Assert.Contains("[scene] MenuMypage", second.Substring(second.LastIndexOf("[tap]")));
			// The bonuses are granted on the server through user/loginBonus; the FP check reads
			// the server's user.
			Assert.Contains("user/loginBonus", run.Server.Calls);
			// day 2 of each campaign gives its 200 FP
			Assert.Equal(fp + 400, user.Fp);
		}

		[Fact]
		public void MyPageCountsApAndBpAsTheServerHealsThem()
		{
			using var run = new GameRun();
			var user = run.RegisterUser(pastTutorial: true);
			// AP 7, its next point some minutes away; BP 0, with two points due by now
			user.ApNow = 7;
			user.BpNow = 0;
			// Setting the heal time more than one BpBaseTime into the past gives the server points
			// to heal when it is next asked.
			user.BpHealTime = DateTime.Now.AddSeconds(-ServerUser.BpBaseTime - 1);
			var output = run.Play("testStartup", GameRun.StartToMyPage.Concat(new[] { "wait 2", "screen" }).ToArray());

			Assert.Contains("/healCost/labelAP: 7/20", output);
			// The remaining time is checked only to the minute after its colour tag, since the
			// seconds change while the run plays.
			Assert.Contains("/healCost/labelApRemainingTime: [bfbfbf]00:04:", output);
			Assert.Contains("/healCost/labelBP: 2/3", output);
			// The heal is also written to the server's user, not only shown on my page.
			Assert.Equal(2u, user.BpNow);
		}

		[Fact]
		public void MaintenanceShowsItsTextUntilItEndsAndADownloadFlagSendsToGetUpdate()
		{
			using var run = new GameRun();
			run.RegisterUser(pastTutorial: true);
			// Maintenance 1 makes the server report maintenance. The hook clears it at the first
			// mypage/check, so the retry from the maintenance scene can go on to Title.
			run.Server.Maintenance = 1;
			run.Server.Log = line => { if (line.StartsWith("API mypage/check")) run.Server.Maintenance = 0; };
			var output = run.Play("testStartup", "tap testStartup.StartClicked", "wait 4", "tap PopupAlertButton.OnClicked", "wait 2", "screen",
				"tap Maintenance.OnClickedUpdata", "wait 3");

			// Everything from the maintenance scene on is split at the tap on its button: the text
			// shows before the tap, and Title follows after it.
			var shown = output.Substring(output.IndexOf("[scene] Maintenance"));
			Assert.Contains("Maintenance/label: Under maintenance.", shown.Substring(0, shown.IndexOf("[tap] Maintenance")));
			Assert.DoesNotContain("[exception]", shown);
			Assert.Contains("[scene] Title", shown.Substring(shown.IndexOf("[tap] Maintenance")));

			// This hook raises the master version once the gacha list is asked for. The next check
			// after the alert then sees a newer version and sends the client to GetUpdate.
			run.Server.Log = line => { if (line.StartsWith("API gacha/gachaList")) run.Server.MasterVersion = 2; };
			output = run.Play("testStartup", GameRun.StartToMyPage.Concat(new[] { "tap MenuGlobal.OnSummonsClicked", "wait 2", "tap PopupAlertButton.OnClicked", "wait 2" }).ToArray());

			Assert.Contains("[scene] GetUpdate", output.Substring(output.IndexOf("[tap] MenuGlobal.OnSummonsClicked")));
		}

		[Fact]
		public void TakeOverIssuesACodeInHelpAndAnotherDeviceReceivesItOnTitle()
		{
			using var run = new GameRun();
			var user = run.RegisterUser(pastTutorial: true);
			// Btn_12 opens help (the menu table in a later test pairs it with MenuGZ_Help). A
			// take-over code is issued there with the typed password.
			var output = run.Play("testStartup", GameRun.StartToMyPage.Concat(new[] {
				"tap MenuGlobal.OnMenuClicked", "wait 1", "tap MenuPopupMenu.OnButtonClicked Btn_12", "wait 2",
				"tap MenuGZ_Help.OnTakeOverClicked", "wait 1", "type PopupTakeOverIssue.inputText secret99",
				"tap PopupTakeOverIssue.OnClickSet", "wait 2", "screen" }).ToArray());

			Assert.NotNull(user.TransferCode);
			// The code the server stored must be shown on the last screen.
			Assert.Contains(user.TransferCode, output.Substring(output.LastIndexOf("[screen]")));

			// Wiping the data directory removes the saved user, the way another device would start
			// with none.
			Directory.Delete(run.DataDir, true);
			Directory.CreateDirectory(run.DataDir);
			// The first attempt uses a wrong code and is refused. After the alert only the code is
			// typed again; the password field keeps its earlier value.
			output = run.Play("testStartup", new[] { "tap testStartup.StartClicked", "wait 9", "tap Title.OnClickedTakeover", "wait 1",
				"type TakeOvetPop.inputCode WRONGCODE1", "type TakeOvetPop.inputPass secret99", "tap TakeOvetPop.OnClickOK", "wait 1",
				"tap PopupAlertButton.OnClicked", "wait 1", "type TakeOvetPop.inputCode " + user.TransferCode, "tap TakeOvetPop.OnClickOK", "wait 2",
				"tap PopupAlertButton.OnClicked", "wait 4" });

			// One user/loginPw call for the refused attempt and one for the accepted one.
			Assert.Equal(2, run.Server.Calls.Count(c => c == "user/loginPw"));
			// Everything before the second typing of the code belongs to the refused attempt,
			// which must not reach Login.
			var refused = output.Substring(0, output.LastIndexOf("[type] TakeOvetPop.inputCode"));
			Assert.DoesNotContain("[scene] Login", refused);
			Assert.Contains("[scene] Login", output.Substring(refused.Length));
			Assert.Equal(3, run.Server.Calls.Count(c => c == "user/login"));
			// The take-over reuses the existing account: the server still holds one user.
			Assert.Single(run.Server.State.Users);
		}
	
		[Fact]
		public void MyPageShowsTheUserAndDeckAndItsFooterAndMenuOpenTheirScenes()
		{
			using var run = new GameRun();
			run.RegisterUser(pastTutorial: true);
			var commands = GameRun.StartToMyPage.Concat(new[] { "screen", "tap MenuMypage.OnInfomationButton", "wait 1",
				"tap MenuGlobal.OnGuardianClicked", "wait 2", "tap MenuGlobal.OnBackClicked", "wait 2",
				"tap MenuGlobal.OnSummonsClicked", "wait 2", "tap MenuGlobal.OnHomeClicked", "wait 2",
				"tap MenuGlobal.OnClickedOrb", "wait 2", "tap MenuGlobal.OnHomeClicked", "wait 2" }).ToList();
			// Each pair is a popup menu button number and the scene it must open.
			var menus = new[] { (1, "MenuShop"), (3, "MenuStatus"), (4, "MenuFriend"), (5, "MenuStoryArchive"),
				(9, "MenuCampaign"), (10, "MenuStage"), (12, "MenuGZ_Help"), (13, "MenuConfig") };
			// Every menu scene is opened from the popup menu and left through Home, so each visit
			// starts from my page.
			foreach (var (button, _) in menus)
				commands.AddRange(new[] { "tap MenuGlobal.OnMenuClicked", "wait 1", "tap MenuPopupMenu.OnButtonClicked Btn_" + button, "wait 2", "tap MenuGlobal.OnHomeClicked", "wait 2" });
			// the ability stays closed below rank 12
			commands.AddRange(new[] { "tap MenuGlobal.OnMenuClicked", "wait 1", "tap MenuPopupMenu.OnButtonClicked Btn_7", "wait 2" });
			var output = run.Play("testStartup", commands.ToArray());

			// Without NewDay the login is not a new day, so no login bonus shows.
			Assert.DoesNotContain("[scene] LoginBonus", output);
			var page = output.Substring(output.IndexOf("[screen]"));
			Assert.Contains("/labelName: Tester", page);
			Assert.Contains("/healCost/labelAP: 20/20", page);
			Assert.Contains("/guardianName: Ash the Swordsman", page);
			// The info button opens the web page at this path.
			Assert.Contains("/web/info/index", output.Substring(output.IndexOf("[tap] MenuMypage.OnInfomationButton")));
			// Only scene lines and Home taps are kept, enough to see every scene and each return
			// to my page.
			var scenes = output.Split('\n').Where(l => l.StartsWith("[scene] ") || l.StartsWith("[tap] MenuGlobal.OnHome")).ToList();
			foreach (var scene in new[] { "MenuGuardianMenuList", "MenuGachaList", "MenuShopCharges" }.Concat(menus.Select(m => m.Item2)))
				Assert.Contains("[scene] " + scene, scenes);
			// My page must be reached at least three times, not only once at the start.
			Assert.True(scenes.Count(l => l == "[scene] MenuMypage") >= 3);
			// The disabled button logs its refusal instead of opening the ability scene.
			Assert.Contains("[tap] MenuPopupMenu.OnButtonClicked: Btn_7 is disabled", output);
			Assert.DoesNotContain("[scene] MenuAbility", output);
		}

		// My page checks for a new day against the time of this run's login, kept only in memory: a
		// run that reaches my page without the Title's login (the debug console's LoadLevel) meets the
		// check, and the server, whose saved last login is yesterday, answers with the day's reset.
		[Fact]
		public void TheDayChangeOnMyPageSendsTheUserThroughTheLoginBonusAgain()
		{
			using var run = new GameRun();
			var user = run.RegisterUser(pastTutorial: true);
			user.LastLogin = DateTime.Now.AddDays(-1);
			// The debug console's LoadLevel GetUpdate skips Title and its login. Then come the
			// first bonus pair, my page with the popup, its dismissal, and the second bonus pair.
			var output = run.Play("testStartup", "tap testStartup.StartClicked", "wait 9",
				"type DebugManager.commandInput LoadLevel GetUpdate", "tap DebugManager.OnCommandSubmit", "wait 4",
				"tap LoginBonus.OnClickNext", "wait 1", "tap LoginBonus.OnClickNext", "wait 3", "screen",
				"tap PopupAlertButton.OnClicked", "wait 4",
				"tap LoginBonus.OnClickNext", "wait 1", "tap LoginBonus.OnClickNext", "wait 3");

			var page = output.Substring(output.IndexOf("[scene] MenuMypage"));
			// The popup's message is checked only in the part before its button is tapped.
			Assert.Contains("/message: 日付が変わりました。", page.Substring(0, page.IndexOf("[tap] PopupAlertButton.OnClicked")));
			// then GetUpdate (my page's notice page, held back while the popup was open, opens as it goes), the bonus and my page again
			Assert.Matches(@"\[tap\] PopupAlertButton\.OnClicked\n\[scene\] GetUpdate\n(\[webview\] \S+\n)?\[scene\] LoginBonus\n[\s\S]*\[scene\] MenuMypage", page);
			// "user/login" as a prefix also matches loginBonus, so the last three calls must be a
			// bonus, the re-login, then a bonus again.
			Assert.Equal(new[] { "user/loginBonus", "user/login", "user/loginBonus" }, run.Server.Calls.Where(c => c.StartsWith("user/login")).TakeLast(3).ToArray());
		}

		[Fact]
		public void AFullCardBoxStopsTheQuestUntilTheBoxIsExtended()
		{
			using var run = new GameRun();
			var user = run.RegisterUser(pastTutorial: true);
			// MaxCard one below the card count leaves the box over capacity before any quest.
			user.MaxCard = (uint)user.Cards.Count - 1;
			// The first OnClick 1 accepts the extension and the second dismisses the following
			// alert. The stage list still must not open.
			var output = run.Play("testStartup", GameRun.StartToMyPage.Concat(new[] { "tap MenuMypage.OnQuestSoloClicked", "wait 1",
				"tap PopupAlert.OnClick 1", "wait 1", "tap PopupAlert.OnClick 1", "wait 2", "screen" }).ToArray());

			Assert.DoesNotContain("[scene] MenuStage", output);
			Assert.Contains("user/addMaxCard", run.Server.Calls);
			// MaxCard was count − 1 and becomes count + 4, so one extension adds 5 here.
			Assert.Equal((uint)user.Cards.Count + 4, user.MaxCard);
		}
	
		[Fact]
		public void BannersOpenTheGachaTheOreShopAndAnEventStory()
		{
			using var run = new GameRun();
			run.RegisterUser(pastTutorial: true);
			// Tapped in order: the news-page link, banner_1, banner_2, banner_0 with its story,
			// then banner_0 again.
			var output = run.Play("testStartup", GameRun.StartToMyPage.Concat(new[] {
				// a link tapped in the news page
				"tap MenuMypage.OnInfomationButton", "wait 1", "tap WebMediator.StandInPostMessage /kingdom", "wait 2", "tap MenuGlobal.OnHomeClicked", "wait 2",
				"tap MenuBannerList.OnClickBanner banner_1", "wait 3", "tap MenuGlobal.OnHomeClicked", "wait 2",
				"tap MenuBannerList.OnClickBanner banner_2", "wait 3", "tap MenuGlobal.OnHomeClicked", "wait 2",
				"tap MenuBannerList.OnClickBanner banner_0", "wait 4", "screen",
				"tap Story.OnClickedSkipButton", "wait 9", "tap MenuBannerList.OnClickBanner banner_0", "wait 3" }).ToArray());

			// Splitting on the banner tap drops the text before the first banner. taps[0] to
			// taps[3] then follow banner_1, banner_2, banner_0 and banner_0 again.
			var taps = output.Split("[tap] MenuBannerList.OnClickBanner").Skip(1).ToArray();
			Assert.Contains("[scene] MenuGachaList", taps[0]);
			Assert.Contains("[scene] MenuShopCharges", taps[1]);
			Assert.Contains("[scene] Story", taps[2]);
			Assert.Contains("Story/StoryFade(Clone)/titleLabel: Chapter 1", taps[2]);   // event 1's story, ME_01_001
			// the story seen, my page's event_list has it: the banner opens the event's page instead
			Assert.DoesNotContain("[scene] Story", taps[3]);
			// The webview address uses run.Port, the port of this run's server.
			Assert.Contains("[webview] http://127.0.0.1:" + run.Port + "/event/1_story/home", taps[3]);
			// event/story is called only once: the second tap on banner_0 opens the page instead.
			Assert.Single(run.Server.Calls, "event/story");
			var link = output.Substring(output.IndexOf("[tap] WebMediator.StandInPostMessage"));
			// The news-page link must open MenuKingdom before the Home tap that follows it.
			Assert.Contains("[scene] MenuKingdom", link.Substring(0, link.IndexOf("[tap] MenuGlobal.OnHomeClicked")));
		}
	
		[Fact]
		public void AQuestLeftInBattleResumesInBattleAtTheNextStart()
		{
			using var run = new GameRun();
			run.RegisterUser(pastTutorial: true);
			// The run ends while the battle is open, so the quest is left unfinished.
			run.Play("testStartup", GameRun.StartToMyPage.Concat(new[] {
				"tap MenuMypage.OnQuestSoloClicked", "wait 2", "tap MenuStageItem.OnStageClicked", "wait 2",
				"tap MenuQuestItem.OnQuestClicked", "wait 2", "tap MenuSupporterItem.OnFriendClicked", "wait 2",
				"tap MenuSortie.OnSortieClicked", "wait 6" }).ToArray());

			// The questdata file under Documents/battle is what remains of the unfinished quest.
			Assert.True(File.Exists(Path.Combine(run.DataDir, "Documents", "battle", "questdata")));
			// The next start goes from GetUpdate straight into Battle, without calling quest/start
			// again.
			var output = run.Play("testStartup", GameRun.StartToMyPage.Append("wait 4").ToArray());

			Assert.Contains("[scene] GetUpdate\n[scene] Battle", output);
			Assert.Equal(1, run.Server.Calls.Count(c => c == "quest/start"));
		}

		[Fact]
		public void AMultiplayerBattleLeftOpenIsGivenUpAtTheNextStart()
		{
			using var run = new GameRun();
			run.RegisterUser(pastTutorial: true);
			// A multiplayer room is created and readied, and the run ends in its battle.
			run.Play("testStartup", GameRun.StartToMyPage.Concat(new[] {
				"tap MenuMypage.OnQuestMaltiClicked", "wait 2", "tap MenuEntrance.OnMultiCreateClicked", "wait 2",
				"tap MenuStageItem.OnStageClicked", "wait 2", "tap MenuQuestItem.OnQuestClicked", "wait 3",
				"tap MenuMultiRoom.OnReadyClicked", "wait 5" }).ToArray());

			Assert.True(File.Exists(Path.Combine(run.DataDir, "Documents", "battle", "questdata")));
			// This time the next start calls quest/giveUp, goes to my page instead of Battle, and
			// deletes questdata.
			var output = run.Play("testStartup", GameRun.StartToMyPage);

			Assert.Contains("quest/giveUp", run.Server.Calls);
			var afterUpdate = output.Substring(output.IndexOf("[scene] GetUpdate"));
			Assert.Contains("[scene] MenuMypage", afterUpdate);
			Assert.DoesNotContain("[scene] Battle", afterUpdate);
			Assert.False(File.Exists(Path.Combine(run.DataDir, "Documents", "battle", "questdata")));
		}
	}
}
