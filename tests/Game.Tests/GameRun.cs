// Test helper: starts the game server stand-in in process on a free loopback port, then runs the
// game's player (the built Game.dll) as a child process with a fresh data folder and input commands.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using GameServer;
using Xunit;

// Each test has its own server, data folder and player, which mostly waits in real time: test classes run side by side.
[assembly: CollectionBehavior(MaxParallelThreads = 8)]

namespace Game.Tests
{
	public sealed class GameRun : IDisposable
	{
		public static readonly string RepoRoot = FindRepoRoot();
		public readonly GameServerHost Server;
		public readonly string DataDir;
		public readonly int Port;

		public GameRun()
		{
			DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataDir);
			Server = new GameServerHost(Path.Combine(RepoRoot, "data"));
			Port = Server.Start(0);
		}

		// Runs the player from firstScene with the given input commands; returns everything it printed.
		public string Play(string firstScene, params string[] commands)
		{
			var psi = new ProcessStartInfo("dotnet")
			{
				WorkingDirectory = RepoRoot,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Game.dll"));
			psi.ArgumentList.Add(firstScene);
			psi.Environment["GAME_HOSTS"] = "203.0.113.10=127.0.0.1:" + Port;
			psi.Environment["GAME_DATA_DIR"] = DataDir;
			using var process = Process.Start(psi);
			var stderr = process.StandardError.ReadToEndAsync();
			var stdout = process.StandardOutput.ReadToEndAsync();
			foreach (var command in commands)
				process.StandardInput.WriteLine(command);
			process.StandardInput.Close();
			if (!process.WaitForExit(480000))
			{
				process.Kill(true);
				throw new TimeoutException("player did not stop:\n" + stdout.Result);
			}
			return stdout.Result + stderr.Result;
		}

		// From the program's start to the Title, then through the first-run popup's registration.
		public static readonly string[] StartToRegistration =
		{
			"tap testStartup.StartClicked", "wait 9",
			"tap Title.OnClickedStart", "wait 1",
			"tap TitleTutorialPop.OnClickedOK",
			"type TitleTutorialPop.userName Tester",
			"tap TitleTutorialPop.OnClickedRegister", "wait 3",
		};

		// From the program's start to my page, for a registered user past the tutorial.
		public static readonly string[] StartToMyPage =
		{
			"tap testStartup.StartClicked", "wait 10",
			"tap Title.OnClickedStart", "wait 6",
		};

		// From my page to the sortie of the first quest of the first stage, with the last helper listed.
		public static readonly string[] StartToSortie = Cmds(StartToMyPage,
			"tap MenuMypage.OnQuestSoloClicked", "wait 2",
			"tap MenuStageItem.OnStageClicked", "wait 2",
			"tap MenuQuestItem.OnQuestClicked", "wait 2",
			"tap MenuSupporterItem.OnFriendClicked", "wait 2");

		// ... then into its battle (3 waves of slimes, the last one the boss's).
		public static readonly string[] StartToBattle = Cmds(StartToSortie, "tap MenuSortie.OnSortieClicked", "wait 8");

		// Commands and arrays of commands, in order, as one array.
		public static string[] Cmds(params object[] parts)
		{
			return parts.SelectMany(p => p is string[] a ? a : new[] { (string)p }).ToArray();
		}

		// A user past the tutorial, saved on the device as the game saves it (volumes as the config
		// screen keeps them); loggedInToday skips the day's login bonus.
		public ServerUser SavedUser(bool loggedInToday, uint bgm = 10, uint se = 10, uint voice = 10)
		{
			ServerUser u = Server.State.CreateUser("Tester");
			u.TutorialProgress = 999;
			u.TutorialProgress2 = "11111111111";
			if (loggedInToday) u.LastLogin = DateTime.Now;
			string doc = Path.Combine(DataDir, "Documents");
			Directory.CreateDirectory(doc);
			FileManager.WriteBinary(Path.Combine(doc, "save"), bw =>
			{
				bw.Write(u.Id); bw.Write(u.Name); bw.Write(u.LoginHash); bw.Write(0u);
				bw.Write(bgm); bw.Write(se); bw.Write(voice); bw.Write(1u); bw.Write(u.InvitationCode);
			});
			return u;
		}

		// Registers a user through the Title, as a new player does; with pastTutorial the server
		// marks its tutorial done, as the debug window's skip does. Returns the server's user.
		public ServerUser RegisterUser(bool pastTutorial)
		{
			Play("testStartup", StartToRegistration);
			var user = Server.State.Users.Values.Single(u => u.Name == "Tester");
			if (pastTutorial)
			{
				user.TutorialProgress = 999;
				user.TutorialProgress2 = "11111111111";
			}
			return user;
		}

		public void Dispose()
		{
			Server.Stop();
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}

		static string FindRepoRoot([CallerFilePath] string source = "")
		{
			var dir = new DirectoryInfo(Path.GetDirectoryName(source));
			while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Game.csproj")))
				dir = dir.Parent;
			return dir?.FullName ?? throw new DirectoryNotFoundException("Game.csproj not found");
		}
	}
}
