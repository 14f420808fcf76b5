// Stands in for the game's HTTP server (own code, written from the client's callers): `dotnet run -- --port 8080 [--data <dir>]`.
// Lines typed on its standard input change it while it runs: `maintenance on`, `maintenance off`, `master-version N`.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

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
			new Thread(() => Control(host)) { IsBackground = true, Name = "stdin" }.Start();
			var quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
			quit.WaitOne();
			host.Stop();
			return 0;
		}

		[DllImport("libc")]
		static extern IntPtr signal(int sig, IntPtr handler);

		// Reads the control lines until standard input ends; closed or empty, the server runs on untouched. A
		// terminal is read raw (fd 0, its settings left alone) with SIGTTIN ignored, so that from the background
		// (`&`) a read fails and is tried again later, instead of stopping the server.
		static void Control(GameServerHost host)
		{
			bool terminal = !Console.IsInputRedirected;
			try
			{
				if (!InputIsOwn()) return;
				if (terminal) signal(21, (IntPtr)1);   // SIGTTIN: SIG_IGN
				using var input = new StreamReader(new FileStream(new SafeFileHandle((IntPtr)0, false), FileAccess.Read, 1));
				while (true)
				{
					string line;
					try { line = input.ReadLine(); }
					catch (IOException) when (terminal) { Thread.Sleep(1000); continue; }
					if (line == null) return;
					string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					uint version;
					lock (host.State)
					{
						if (w.Length == 2 && w[0] == "maintenance" && (w[1] == "on" || w[1] == "off")) host.Maintenance = w[1] == "on" ? 1u : 0u;
						else if (w.Length == 2 && w[0] == "master-version" && uint.TryParse(w[1], out version)) host.MasterVersion = version;
						else if (w.Length != 0) Console.WriteLine("commands: maintenance on | maintenance off | master-version N");
					}
					if (w.Length != 0) Console.WriteLine("maintenance " + (host.Maintenance != 0 ? "on" : "off") + ", master version " + host.MasterVersion);
				}
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("standard input not read: " + ex.Message);
			}
		}

		// With standard input closed, the runtime reuses fd 0 for a pipe of its own, whose writing end it holds
		// too: not ours to read.
		static bool InputIsOwn()
		{
			if (!Directory.Exists("/proc/self/fd")) return true;
			string zero = new FileInfo("/proc/self/fd/0").LinkTarget;
			return zero == null || !zero.StartsWith("pipe:") || !Directory.GetFiles("/proc/self/fd").Any(f => new FileInfo(f).LinkTarget == zero
				&& (Convert.ToInt32(File.ReadLines("/proc/self/fdinfo/" + Path.GetFileName(f)).First(l => l.StartsWith("flags:")).Substring(6).Trim(), 8) & 3) == 1);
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
