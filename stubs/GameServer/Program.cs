// Stands in for the game's HTTP server (own code, written from the client's callers): `dotnet run -- --port 8080 [--data <dir>]`.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8080;
			string dataDir = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
				else if (args[i] == "--data" && i + 1 < args.Length) dataDir = args[++i];
			}
			dataDir = dataDir ?? FindDataDir();
			if (dataDir == null || !Directory.Exists(dataDir))
			{
				Console.Error.WriteLine("data folder not found; pass --data <dir>");
				return 1;
			}
			var host = new GameServerHost(dataDir);
			host.Log = Console.WriteLine;
			int used = host.Start(port);
			Console.WriteLine("GameServer listening on http://127.0.0.1:" + used + "/ (data: " + Path.GetFullPath(dataDir) + ")");
			var quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
			quit.WaitOne();
			host.Stop();
			return 0;
		}

		// The repo's data/ folder, found by walking up from the working folder, then from the binary.
		public static string FindDataDir()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				var dir = new DirectoryInfo(start);
				while (dir != null)
				{
					string candidate = Path.Combine(dir.FullName, "data");
					if (Directory.Exists(Path.Combine(candidate, "master"))) return candidate;
					dir = dir.Parent;
				}
			}
			return null;
		}
	}
}
