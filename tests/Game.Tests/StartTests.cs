// Jobs of the start: boot, data download, title, registration, login.
using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// These tests start with an empty data directory unless a user is registered first.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void BootShowsTheDevelopPanelAndStartFadesIntoStartup()
		{
			using var run = new GameRun();
			// The screen before Start shows the panel's user id label.
			var output = run.Play("testStartup", "screen", "tap testStartup.StartClicked", "wait 2");

			Assert.Contains("[label] testStartup/userID_label", output);
			// The Fade scene must be the line right after the Start tap.
			Assert.Contains("[tap] testStartup.StartClicked\n[scene] Fade", output);
			Assert.Contains("[scene] Startup", output);
		}

		[Fact]
		public void DataDownloadFetchesEveryFileEncryptedThenTitleDownloadsAgain()
		{
			using var run = new GameRun();
			// With no saved data, wait 14 gives the whole download time to finish and reach Title.
			var output = run.Play("testStartup", "tap testStartup.StartClicked", "wait 14");

			// Every master file of the repository must be saved under download/master, and with
			// bytes different from the source.
			var masters = Directory.GetFiles(Path.Combine(GameRun.RepoRoot, "data", "master"));
			foreach (var master in masters)
			{
				var saved = Path.Combine(run.DataDir, "download", "master", Path.GetFileName(master));
				Assert.True(File.Exists(saved), saved);
				Assert.NotEqual(File.ReadAllBytes(master), File.ReadAllBytes(saved));
			}
			Assert.Contains("download/downloadList", run.Server.Calls);
			// A first download never sets the user's master version.
			Assert.DoesNotContain("download/setUserMasterVersion", run.Server.Calls);
			Assert.Contains("[scene] Title", output);

			// The second Play reaches Title, then asks for a new download from its help, which
			// goes through Startup again.
			output = run.Play("testStartup", "tap testStartup.StartClicked", "wait 9",
				"tap Title.OnClickHelp", "wait 1", "tap TitleHelpPop.ClickDataDownload", "wait 1",
				"tap PopupAlert.OnClick 1", "wait 16");

			var again = output.Substring(output.IndexOf("[tap] PopupAlert.OnClick"));
			Assert.Contains("[scene] Startup", again);
			Assert.Contains("[scene] Title", again.Substring(again.IndexOf("[scene] Startup")));
			// One downloadList per pass through Startup: the first run's, the second run's start,
			// and the requested download.
			Assert.Equal(3, run.Server.Calls.Count(c => c == "download/downloadList"));
			Assert.True(File.Exists(Path.Combine(run.DataDir, "download", "master", Path.GetFileName(masters[0]))));
		}

		[Fact]
		public void TitleShowsTheSavedUsersIdAndItsHelpClearsTheCacheAndWritesAnInquiry()
		{
			using var run = new GameRun();
			var user = run.RegisterUser(pastTutorial: true);
			// A planted battledata file shows whether the cache clear removes the battle folder's
			// contents.
			var battle = Path.Combine(run.DataDir, "Documents", "battle");
			Directory.CreateDirectory(battle);
			File.WriteAllText(Path.Combine(battle, "battledata"), "saved");

			var output = run.Play("testStartup", "tap testStartup.StartClicked", "wait 14", "screen",
				"tap Title.OnClickHelp", "wait 1", "tap TitleHelpPop.ClikCacheclear", "wait 1",
				"tap PopupAlert.OnClick 1", "wait 1", "tap TitleHelpPop.ClickInquiry");

			Assert.Contains("[label] Title/id: ", output);
			// The title shows the saved user's invitation code as the id.
			Assert.Contains(user.InvitationCode.ToString(), output);
			Assert.False(File.Exists(Path.Combine(battle, "battledata")));
			// The inquiry opens a mailto link.
			Assert.Contains("[openurl] mailto:", output);
		}

		[Fact]
		public void RegistrationRefusesAnEmptyNameThenSavesTheUserAndLoadsLogin()
		{
			using var run = new GameRun();
			// Register is tapped first with no name typed and screened. Only then is the name
			// typed and Register tapped again.
			var output = run.Play("testStartup", "tap testStartup.StartClicked", "wait 9",
				"tap Title.OnClickedStart", "wait 1", "tap TitleTutorialPop.OnClickedOK",
				"tap TitleTutorialPop.OnClickedRegister", "wait 1", "screen",
				"type TitleTutorialPop.userName Tester", "tap TitleTutorialPop.OnClickedRegister", "wait 2");

			// The part before the typing belongs to the empty-name attempt, which must not reach
			// Login.
			var refused = output.Substring(0, output.IndexOf("[type]"));
			Assert.DoesNotContain("[scene] Login", refused);
			var user = run.Server.State.Users.Values.Single();
			Assert.Equal("Tester", user.Name);
			// Only one user/regist reaches the server, so the empty name is refused before any
			// call.
			Assert.Equal(1, run.Server.Calls.Count(c => c == "user/regist"));
			Assert.Contains("[scene] Login", output);
			// Registration writes the save file under Documents.
			Assert.True(File.Exists(Path.Combine(run.DataDir, "Documents", "save")));
		}

		[Fact]
		public void LoginSendsANewUserToTheTutorialAndAFailedLoginReturnsToTitle()
		{
			using var run = new GameRun();
			// A user still in the tutorial goes from GetUpdate straight into Opening.
			var output = run.Play("testStartup", GameRun.StartToRegistration.Append("wait 4").ToArray());

			Assert.Contains("user/login", run.Server.Calls);
			Assert.Contains("[scene] Login", output);
			Assert.Contains("[scene] GetUpdate\n[scene] Opening", output);

			ServerUser user = run.Server.State.Users.Values.Single();
			// TutorialProgress 999 puts the user past the tutorial. The new LoginHash no longer
			// matches the one the client saved.
			user.TutorialProgress = 999;
			user.LoginHash = run.Server.State.NewHash();   // as a take-over to another device does
			output = run.Play("testStartup", GameRun.StartToMyPage.Append("screen").Append("tap PopupAlertButton.OnClicked").Append("wait 2").ToArray());

			// Only the output after the last Login counts: the refusal message, then Title, and no
			// GetUpdate.
			var afterLogin = output.Substring(output.LastIndexOf("[scene] Login"));
			Assert.Contains("This account is in use on another device.", afterLogin);
			Assert.Contains("[scene] Title", afterLogin);
			Assert.DoesNotContain("[scene] GetUpdate", afterLogin);
		}
	}
}
