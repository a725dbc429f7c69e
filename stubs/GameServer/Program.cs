// Stands in for GuguPon's game server: the console program (--version N --closed --energy N --diamond N --stages FILE).
using System;
using System.Threading;

namespace GameServer;

static class Program
{
	static void Main(string[] args)
	{
		var o = new ServerOptions();
		for (int i = 0; i < args.Length; i++)
			switch (args[i])
			{
				case "--version": o.Version = int.Parse(args[++i]); break;
				case "--closed": o.Closed = true; break;
				case "--energy": o.StartEnergy = int.Parse(args[++i]); break;
				case "--diamond": o.StartDiamond = int.Parse(args[++i]); break;
				case "--stages": o.StagesFile = args[++i]; break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return;
			}
		new Server(o).Start();
		Console.WriteLine("GameServer listening on 127.0.0.1:" + o.Port);
		Thread.Sleep(Timeout.Infinite);
	}
}
