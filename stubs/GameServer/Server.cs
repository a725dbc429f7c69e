// Stands in for GuguPon's game server: Net's protocol on 127.0.0.1:Port, photo placeholders and the Xiaomi account page on HttpPort.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer;

public class ServerOptions
{
	public int Port = 17800, HttpPort = 17801, Version = 1, StartEnergy = 500, StartDiamond = 5;
	public bool Closed;
	// Net's data/Stage.txt form: a stage a line, tab-separated, column 7 is 1 for a stage that gives a diamond
	public string StagesFile;
}

class Player
{
	public int Pid, Rkey, Energy, Diamond, LastStage, Tries;
	public string Nickname, PhotoUrl;
	public DateTime EnergyTime;
	public Dictionary<int, int> Best = new();
	public int Total => Best.Values.Sum();
}

public class Server
{
	public const int MaxEnergy = 500, AddEnergy = 10, AddEnergySeconds = 60;
	const byte ErrVersion = 0x0A, ErrData = 0x11, ErrCheck = 0x12, ErrLoginClose = 0x30;
	static readonly int[] VsCost = { 0, 10, 50 }, VsEarn = { 10, 30, 250 };
	// a 1x1 transparent PNG
	static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

	readonly ServerOptions o;
	readonly HashSet<int> diamondStages = new();
	readonly Dictionary<string, Player> byName = new();
	readonly List<Player> players = new();
	readonly Dictionary<int, int> tries = new(), passes = new();
	readonly List<TcpListener> listeners = new();
	readonly List<Socket> conns = new();
	readonly Random rnd = new();

	public Server(ServerOptions o)
	{
		this.o = o;
		if (o.StagesFile == null) return;
		var lines = File.ReadAllLines(o.StagesFile).Select(l => l.Split('\t')).TakeWhile(c => c[0].Trim() != "").ToList();
		for (int i = 0; i < lines.Count; i++)
			if (lines[i].Length > 7 && lines[i][7].Trim() == "1") diamondStages.Add(i + 1);
	}

	public void Start()
	{
		Listen(o.Port, Serve);
		Listen(o.HttpPort, Http);
	}

	public void Stop()
	{
		lock (conns)
		{
			listeners.ForEach(l => l.Stop());
			listeners.Clear();
			conns.ForEach(s => s.Close());
		}
	}

	void Listen(int port, Action<Socket> serve)
	{
		var l = new TcpListener(IPAddress.Loopback, port);
		l.Start();
		listeners.Add(l);
		Run(() =>
		{
			while (true)
			{
				Socket s = l.AcceptSocket();
				lock (conns) conns.Add(s);
				Run(() =>
				{
					try
					{
						serve(s);
					}
					finally
					{
						s.Close();
						lock (conns) conns.Remove(s);
					}
				});
			}
		});
	}

	static void Run(Action a) => new Thread(() => { try { a(); } catch (Exception) { } }) { IsBackground = true }.Start();

	static void ReadFull(Stream s, byte[] b)
	{
		for (int n = 0, r; n < b.Length; n += r)
			if ((r = s.Read(b, n, b.Length - n)) == 0) throw new EndOfStreamException();
	}

	void Serve(Socket s)
	{
		var ns = new NetworkStream(s);
		var head = new byte[5];
		while (true)
		{
			ReadFull(ns, head);
			if (head[0] != 0xB5 || head[1] != 1) return;
			var data = new byte[head[3] + head[4] * 256];
			ReadFull(ns, data);
			var w = new Writer();
			lock (players) Answer(head[2], new Reader(data), w);
			s.Send(w.ToArray());
		}
	}

	void Answer(byte cmd, Reader r, Writer w)
	{
		if (cmd >= 0x20 && cmd <= 0x22)
		{
			Login(cmd, r, w);
			return;
		}
		int pid = r.Int(), rkey = r.Int();
		Player p = pid > 0 && pid <= players.Count && players[pid - 1].Rkey == rkey ? players[pid - 1] : null;
		if (p == null)
		{
			w.Begin(0x0A).Byte(ErrCheck).End();
			return;
		}
		Tick(p);
		bool ok;
		int n;
		switch (cmd)
		{
			case 0x30:
				w.Begin(0x30).Int(p.LastStage).Int(p.Total).Int(p.Tries).Int(p.Energy).Int(p.Diamond).End();
				break;
			case 0x40:
				n = r.Int();
				ok = p.Energy >= 100 || p.Diamond >= 1;
				if (p.Energy >= 100) p.Energy -= 100;
				else if (ok) p.Diamond--;
				if (ok)
				{
					p.Tries++;
					tries[n + 1] = tries.GetValueOrDefault(n + 1) + 1;
				}
				w.Begin(0x40).Byte(ok ? 1 : 0).Int(n).Int(p.Tries).End();
				break;
			case 0x41:
				n = r.Int();
				int score = r.Int();
				passes[n] = passes.GetValueOrDefault(n) + 1;
				p.Best[n] = Math.Max(p.Best.GetValueOrDefault(n), score);
				if (n > p.LastStage && diamondStages.Contains(n)) p.Diamond++;
				p.LastStage = Math.Max(p.LastStage, n);
				p.Energy += 100;
				w.Begin(0x41).Int(p.LastStage).Int(score).Int(p.Total).End();
				break;
			case 0x42:
				n = r.Int();
				ok = p.Diamond >= 2;
				if (ok) p.Diamond -= 2;
				w.Begin(0x42).Byte(ok ? 1 : 0).Int(n).End();
				break;
			case 0x45:
				n = r.Int();
				w.Begin(0x45).Int(n).ULong(p.Best.GetValueOrDefault(n)).ULong(players.Max(q => q.Best.GetValueOrDefault(n)))
					.Int(tries.GetValueOrDefault(n)).Int(passes.GetValueOrDefault(n)).End();
				break;
			case 0x50:
				n = r.Int();
				ok = n >= 0 && n < VsCost.Length && p.Energy >= VsCost[n];
				if (ok) p.Energy -= VsCost[n];
				w.Begin(0x50).Byte(ok ? 1 : 0).Int(n).End();
				break;
			case 0x51:
				n = r.Int();
				if (n >= 0 && n < VsEarn.Length) p.Energy += VsEarn[n];
				w.Begin(0x51).Int(p.Pid).End();
				break;
			case 0x60:
				w.Begin(0x60);
				var top = Ranked().Take(10).ToList();
				for (int i = 0; i < 10; i++)
				{
					Player q = i < top.Count ? top[i] : null;
					w.Int(q?.Pid ?? 0).Int(q?.Total ?? 0).Int(q?.LastStage ?? 0).Str(q?.Nickname ?? "", 38);
				}
				w.End();
				break;
			case 0x61:
				w.Begin(0x61).Int(p.LastStage).Int(100 * players.Count(q => q.Total <= p.Total) / players.Count).End();
				break;
			case 0x76:
				n = r.Int();
				if (n < 1 || n > players.Count)
					w.Begin(0x0A).Byte(ErrData).End();
				else
					w.Begin(0x76).Int(p.Pid).Int(n).Str(players[n - 1].Nickname, 100).Str(players[n - 1].PhotoUrl, 380).End();
				break;
			case 0x80:
			case 0x81:
				w.Begin(0x80).Int(p.Diamond).End();
				break;
			case 0x90:
				Player best = Ranked().First();
				var notes = new[] {
					("欢迎", p.Nickname + "，欢迎来到咕咕碰"),
					("排行榜", "目前共有" + players.Count + "位玩家，第一名是" + best.Nickname + "，" + best.Total + "分"),
					("体力", "每" + AddEnergySeconds + "秒恢复" + AddEnergy + "点体力，上限" + MaxEnergy) };
				foreach (var (title, text) in notes)
					w.Begin(0x90).Int(1).Str(title, 60).Str(text, 300).Str("", 10).Str(DateTime.Now.ToString("yyyy-MM-dd"), 20).Str("", 10).End();
				break;
		}
	}

	IEnumerable<Player> Ranked() => players.OrderByDescending(q => q.Total).ThenByDescending(q => q.LastStage).ThenBy(q => q.Pid);

	void Login(byte cmd, Reader r, Writer w)
	{
		int version = r.Int();
		if (cmd == 0x21) r.ULong();
		string name = r.Str();
		if (cmd != 0x22) r.Str();
		string nickname = r.Str(), photo = r.Str();
		if (version != o.Version || o.Closed)
		{
			w.Begin(0x0A).Byte(version != o.Version ? ErrVersion : ErrLoginClose).End();
			return;
		}
		if (!byName.TryGetValue(name, out Player p))
		{
			p = byName[name] = new Player { Pid = players.Count + 1, Energy = o.StartEnergy, Diamond = o.StartDiamond, EnergyTime = DateTime.UtcNow };
			players.Add(p);
		}
		p.Nickname = nickname;
		p.PhotoUrl = photo;
		p.Rkey = rnd.Next(1, int.MaxValue);
		Tick(p);
		w.Begin(0x20).Int(p.Pid).Int(p.Rkey).End();
	}

	// the energy rule, as NetInfo's: +AddEnergy every AddEnergySeconds while below MaxEnergy
	static void Tick(Player p)
	{
		DateTime now = DateTime.UtcNow;
		if (p.Energy < MaxEnergy)
		{
			int n = (int)((now - p.EnergyTime).TotalSeconds / AddEnergySeconds);
			p.Energy = Math.Min(MaxEnergy, p.Energy + n * AddEnergy);
			p.EnergyTime = p.EnergyTime.AddSeconds(n * AddEnergySeconds);
		}
		if (p.Energy >= MaxEnergy) p.EnergyTime = now;
	}

	void Http(Socket s)
	{
		var ns = new NetworkStream(s);
		var reader = new StreamReader(ns);
		string line = reader.ReadLine() ?? "";
		while (!string.IsNullOrEmpty(reader.ReadLine())) { }
		var url = new Uri("http://localhost" + (line.Split(' ').ElementAtOrDefault(1) ?? "/"));
		string status = "200 OK", type = "text/html; charset=utf-8";
		byte[] body;
		if (url.AbsolutePath.StartsWith("/photo/"))
		{
			type = "image/png";
			body = Png;
		}
		else if (url.AbsolutePath == "/oauth2/authorize")
			body = Encoding.UTF8.GetBytes("<html><body>Xiaomi account (stand-in): sign in to app " + WebUtility.HtmlEncode(System.Web.HttpUtility.ParseQueryString(url.Query)["client_id"]) + "</body></html>");
		else
		{
			status = "404 Not Found";
			body = Encoding.UTF8.GetBytes("not found");
		}
		ns.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
		ns.Write(body);
	}
}
