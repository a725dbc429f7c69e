/*
 * Holds the client's copy of the player's account and relays requests to the static Net class
 * while applying its answers. Request methods past login check the socket, reporting "SocketError"
 * when it is down, and send the pid and rkey that S2C_Login stored. Each S2C_ method stores what
 * it needs from the answer, adjusts energy or diamonds locally, and passes its own name to the one
 * callback set by SetConnectEndFunction. A login can carry a payment command that is sent as soon
 * as the login answer arrives, and energy also refills over time through CheckAutoAddEnergy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class NetInfo
{
	public class GameActivity
	{
		public string act_text;
	}

	public class PlayerData
	{
		public string nickname, photo_url;
	}

	public const int MAX_ENERGY = 500, ADD_ENERGY = 10, ADD_ENERGY_SECONDS = 60;

	/// <summary>
	/// Static, so every NetInfo shares one callback; setting it again replaces the old one, and
	/// with none set reports are dropped.
	/// </summary>
	private static Action<string> OnConnectEnd;

	/// <summary>
	/// my is the player's index in topPidList, -1 when absent; ok holds the last accept flag from a
	/// stage, undo or vs answer, where 1 means accepted.
	/// </summary>
	public int pid, rkey, energy, diamond, totalScore, lastStage, earnDiamond, errorCode, ok, aiLevel, my = -1;
	public int find_myscore, find_worldscore, find_try, find_pass;
	public string loginname = "", nickname = "", loginphotoUrl = "";
	public bool paymentFlag, needLoadChartTopData = true;
	public int[] topPidList = new int[10], topScoreList = new int[10], topStageList = new int[10];
	public string[] topNicknameList = new string[10];
	public Dictionary<int, PlayerData> playerInfo = new Dictionary<int, PlayerData>();
	public Dictionary<string, GameActivity> gameActivityList = new Dictionary<string, GameActivity>();

	/// <summary>
	/// A null miliaoUid makes Login use the Mirenor login; C2S_Login_Mi sets it and
	/// C2S_Login_Mirenor clears it.
	/// </summary>
	private string miliaoUid, session;
	private int payCmd;
	/// <summary>
	/// Realtime mark from which the next energy refill is counted; S2C_Load sets it and each refill
	/// moves it on one period.
	/// </summary>
	private float energyTime;

	static public void SetConnectEndFunction(Action<string> func)
	{
		OnConnectEnd = func;
	}

	private static void Report(string act)
	{
		if(OnConnectEnd != null) OnConnectEnd(act);
	}

	/// <summary>
	/// Reports SocketError through the callback when the socket is down, so callers only skip the
	/// send.
	/// </summary>
	private bool Ready()
	{
		if(!Net.IsSocketReady) Report("SocketError");
		return Net.IsSocketReady;
	}

	public bool C2S_Login_Mirenor(string logname, string nickname, string photoUrl)
	{
		loginname = logname;
		this.nickname = nickname;
		loginphotoUrl = photoUrl;
		miliaoUid = null;
		return Login(0);
	}

	public bool C2S_Login_Mi(string miliaoUid, string logname, string session, string nickname, string photoUrl)
	{
		this.miliaoUid = miliaoUid;
		this.session = session;
		loginname = logname;
		this.nickname = nickname;
		loginphotoUrl = photoUrl;
		return Login(0);
	}

	/// <summary>
	/// Logs in again with the details kept from the last C2S_Login_ call; S2C_Login then sends the
	/// payment request.
	/// </summary>
	public void C2S_Login_Then_Payment_Mirenor()
	{
		Login(CMD.C2S_PAYMENT_MIRENOR);
	}

	public void C2S_Login_Then_Payment_Mi()
	{
		Login(CMD.C2S_PAYMENT_MI);
	}

	/// <summary>
	/// pay is 0 or a payment command, held in payCmd until S2C_Login uses it.
	/// </summary>
	private bool Login(int pay)
	{
		payCmd = pay;
		ulong uid;
		// TryParse leaves uid at 0 for a null or non-numeric id; uid is only sent when miliaoUid
		// is not null.
		ulong.TryParse(miliaoUid, out uid);
		bool r = miliaoUid == null ? Net.C2S_Login_Mirenor(loginname, nickname, loginphotoUrl) : Net.C2S_Login_Mi(uid, loginname, session, nickname, loginphotoUrl);
		if(!r) Report("SocketError");
		return r;
	}

	public void C2S_Load()
	{
		if(Ready()) Net.C2S_Load(pid, rkey);
	}

	public void C2S_ChartPercent()
	{
		if(Ready()) Net.C2S_Chart_Percent(pid, rkey);
	}

	public void C2S_Activity()
	{
		if(Ready()) Net.C2S_Activity(pid, rkey);
	}

	public void C2S_ChartTop()
	{
		if(Ready()) Net.C2S_Chart_Top(pid, rkey);
	}

	public void C2S_Player_Data(int pid_player)
	{
		if(Ready()) Net.C2S_Player_Data(pid, rkey, pid_player);
	}

	public void C2S_Stage_Rec()
	{
		if(Ready()) Net.C2S_Stage_Rec(pid, rkey, PlayerManager.playStageNum);
	}

	public void C2S_Stage(int stage)
	{
		if(Ready()) Net.C2S_Stage(pid, rkey, stage);
	}

	public void C2S_Stage_Result()
	{
		if(Ready()) Net.C2S_Stage_Result(pid, rkey, PlayerManager.playStageNum, PlayerManager.playStageScore);
	}

	public void C2S_Stage_Undo()
	{
		if(Ready()) Net.C2S_Stage_Undo(pid, rkey, PlayerManager.playStageNum);
	}

	/// <summary>
	/// aiLevel is stored even when the socket is down, and S2C_Vs and S2C_Vs_Result index the cost
	/// and gain tables with it.
	/// </summary>
	public void C2S_Vs(int kind)
	{
		aiLevel = kind;
		if(Ready()) Net.C2S_Vs(pid, rkey, kind);
	}

	public void C2S_Vs_Result()
	{
		if(Ready()) Net.C2S_Vs_Result(pid, rkey, aiLevel);
	}

	public void S2C_Error(int code)
	{
		errorCode = code;
		Report("S2C_Error");
	}

	public void S2C_Login(int pid, int rkey)
	{
		this.pid = pid;
		this.rkey = rkey;
		// At most one payment request follows, and payCmd is reset so a later plain login sends
		// none.
		if(payCmd == CMD.C2S_PAYMENT_MI) Net.C2S_Payment_Mi(pid, rkey);
		if(payCmd == CMD.C2S_PAYMENT_MIRENOR) Net.C2S_Payment_Mirenor(pid, rkey);
		payCmd = 0;
		Report("S2C_Login");
	}

	public void S2C_Load(int maxStage, int totalScore, int dailyCount, int energy, int diamond)
	{
		lastStage = maxStage;
		this.totalScore = totalScore;
		this.energy = energy;
		this.diamond = diamond;
		// Restarts the refill clock when the server's energy arrives, so refills count from that
		// moment.
		energyTime = Time.realtimeSinceStartup;
		Report("S2C_Load");
	}

	public void S2C_Stage(int ok, int stage, int dailyCount)
	{
		this.ok = ok;
		// An accepted stage costs 100 energy, or one diamond when energy is below 100: with 60
		// energy and 3 diamonds it leaves 60 and 2.
		if(ok == 1 && energy >= 100) energy -= 100;
		else if(ok == 1) diamond--;
		Report("S2C_Stage");
	}

	public void S2C_Stage_Result(int stage, int score, int totalScore)
	{
		GameObject manager = GameObject.Find("/StageManager");
		StageStruct info = manager == null ? null : manager.GetComponent<StageManager>().FindStageMapInfo(PlayerManager.playStageNum);
		// A diamond is earned only when the stage played lies beyond the last one cleared before
		// and the StageManager's map marks it as a diamond reward; with no /StageManager object it
		// is 0.
		earnDiamond = PlayerManager.playStageNum > lastStage && info != null && info.isDiamondReward ? 1 : 0;
		lastStage = stage;
		this.totalScore = totalScore;
		energy += 100;
		diamond += earnDiamond;
		// Scores changed, so the next ranking view reloads the top list.
		needLoadChartTopData = true;
		Report("S2C_Stage_Result");
	}

	public void S2C_Stage_Undo(int ok, int stage)
	{
		this.ok = ok;
		if(ok == 1) diamond -= 2;
		Report("S2C_Stage_Undo");
	}

	public void S2C_Stage_Rec(int stage, ulong myScore, ulong worldScore, int tryCount, int passCount)
	{
		find_myscore = (int)myScore;
		find_worldscore = (int)worldScore;
		find_try = tryCount;
		find_pass = passCount;
		Report("S2C_Stage_Rec");
	}

	public void S2C_Vs(int ok, int stage)
	{
		this.ok = ok;
		if(ok == 1) energy -= BoardVsAI.costEnergyList[aiLevel];
		Report("S2C_Vs");
	}

	public void S2C_Vs_Result(int pid)
	{
		energy += BoardVsAI.earnEnergyList[aiLevel];
		Report("S2C_Vs_Result");
	}

	public void S2C_Chart_Top()
	{
		// The top lists are not filled by this call, so they must hold the server's top ten before
		// it runs; -1 means the player is not among them.
		my = Array.IndexOf(topPidList, pid);
		needLoadChartTopData = false;
		Report("S2C_Chart_Top");
	}

	public void S2C_Chart_Percent(int stage, int percent)
	{
		Report("S2C_Chart_Percent");
	}

	public void S2C_Player_Data(int pid, int pid_player, string nickname, string iconUrl)
	{
		playerInfo[pid_player] = new PlayerData { nickname = nickname, photo_url = iconUrl };
		Report("S2C_Player_Data");
	}

	public void S2C_Payment(int diamond)
	{
		this.diamond = diamond;
		paymentFlag = true;
		Report("S2C_Payment");
	}

	public void S2C_Activity(int state, string title, string description, string discount, string startTime, string packageUrl)
	{
		// Keyed by title, so a repeated title replaces its earlier entry; the separator is a
		// full-width colon.
		gameActivityList[title] = new GameActivity { act_text = title + "：" + description };
		Report("S2C_Activity");
	}

	public bool IsFullEnergy()
	{
		return energy >= MAX_ENERGY;
	}

	/// <summary>
	/// Adds at most one refill per call and returns 0, or else the whole seconds left until the
	/// next refill. Example: energy 480 at 130 s past energyTime gives 490 and moves the mark on 60
	/// s, so the next call adds 10 more at once; at 500 the mark follows now and no time builds up.
	/// With 25.2 s still to wait it returns 26.
	/// </summary>
	public int CheckAutoAddEnergy()
	{
		float now = Time.realtimeSinceStartup;
		if(IsFullEnergy())
			energyTime = now;
		else if(now - energyTime < ADD_ENERGY_SECONDS)
			return (int)Math.Ceiling(energyTime + ADD_ENERGY_SECONDS - now);
		else
		{
			energy = Math.Min(MAX_ENERGY, energy + ADD_ENERGY);
			energyTime += ADD_ENERGY_SECONDS;
		}
		return 0;
	}

	public bool IsAllPlayerDataOk()
	{
		// Pids of zero or below mark empty rows and count as loaded; any other pid needs a
		// playerInfo entry.
		return topPidList.All(p => p <= 0 || playerInfo.ContainsKey(p));
	}

	public string[] GetAllPlayerPhotoUrl()
	{
		// Covers every player fetched so far, not only the current top ten, and may include null
		// URLs.
		return playerInfo.Values.Select(p => p.photo_url).ToArray();
	}
}
