// Stand-in for the game's server: command line entry, `server --port N [--notifications FILE]`.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 0; string notifications = null;
			for (int i = 0; i + 1 < args.Length; i++) {
				if (args[i] == "--port") port = int.Parse(args[++i]);
				else if (args[i] == "--notifications") notifications = args[++i];
			}
			var server = new StandInServer(port > 0 ? port : StandInServer.FreePort(), notifications);
			server.Start();
			Console.WriteLine("listening on " + server.Url);
			var done = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; done.Set(); });
			done.Wait();
			server.Stop();
		}
	}
}
