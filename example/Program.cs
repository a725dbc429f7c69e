// The host's part (it builds the scenes in code in place of Unity's scene files): starts the server's stand-in and reads commands.
using System;
using System.IO;
using UnityEngine;

namespace GuguPonHost
{
	static class Program
	{
		static void Main(string[] args)
		{
			Console.OutputEncoding = System.Text.Encoding.UTF8;
			if (Array.IndexOf(args, "--server") >= 0) {
				new GameServer.Server(new GameServer.ServerOptions { StagesFile = Path.Combine(AppContext.BaseDirectory, "Resources", "data", "Stage.txt") }).Start();
				Default("GUGUPON_SERVER", "127.0.0.1");
				Default("GUGUPON_ACCOUNT", "http://127.0.0.1:17801/oauth2/authorize");
			}
			Host.Start();
			string line;
			while (!Engine.Quit && (line = Console.ReadLine()) != null && line.Trim() != "quit") {
				if (line.Trim() == "") continue;
				Console.WriteLine("> " + line);
				string o = Host.Command(line);
				if (o != "") Console.WriteLine(o);
			}
		}

		static void Default(string name, string value)
		{
			if (Environment.GetEnvironmentVariable(name) == null) Environment.SetEnvironmentVariable(name, value);
		}
	}
}
