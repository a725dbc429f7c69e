/*
 * Keeps one static socket to the game server, polls it each frame for incoming messages and builds
 * outgoing ones in a shared static buffer. Every message is a 5-byte header, whose third byte is
 * the command and last two bytes the payload length, low byte first, followed by the payload.
 * Receiving is a two-step state machine: with no pending command Update reads a header, and on a
 * later frame the matching S2C handler reads the payload, decodes it in order with the Read_
 * helpers and passes the values to PlayerManager.netInfo. Sending always runs SetCMD, then Buf_
 * writers, then BufSize, then writeSocket, and one message must be finished before the next starts
 * because all share bufData and pntBuf.
 */
using UnityEngine;
using System;

public class Net : MonoBehaviour
{
	static public Net Inst = null;
	public bool IsConnected;

	void Awake()
	{
		// Static access point for the component; if several instances wake, the last one to run
		// Awake is kept.
		Inst = this;
	}


#region Socket implement
	/// <summary>
	/// Server host comes from an environment variable when it is set, otherwise from the literal
	/// fallback.
	/// </summary>
	private static readonly string ipServer = Environment.GetEnvironmentVariable("GUGUPON_SERVER") ?? "203.0.113.10";
	private const int portServer = 17800;
	
	/// <summary>
	/// The single connection shared by every sender and the receiver; the login methods set it up,
	/// while the session commands assume it is already ready.
	/// </summary>
	private static sock mainServerSocket = new sock();
	private const int BASE_BUFFER_SIZE = 5;
	
	/// <summary>
	/// Holds one incoming header; its last two bytes give the payload length.
	/// </summary>
	private static byte[] cmdBuf = new byte[BASE_BUFFER_SIZE];
	private static int cmdBufPnt = 0;
	
	/// <summary>
	/// Pending command from the last header; 0 means none, so the next Update reads a header
	/// instead of a payload.
	/// </summary>
	private static byte recvCMD = 0;
	/// <summary>
	/// Incoming payload area; recvPnt is the decode offset the Read_ helpers advance through it.
	/// </summary>
	private static byte[] recvData = new byte[512];
	private static int dataLen;
	private static int recvPnt = 0;
	/// <summary>
	/// Outgoing message, header included, with pntBuf as its write offset, so header plus payload
	/// must fit in 256 bytes.
	/// </summary>
	private static byte[] bufData = new byte[256];
	private static int pntBuf;

	void Update ()
	{
		NetReceive();
	}
	
	private void NetReceive()
	{
		if(!mainServerSocket.socketReady) return;
		
		if(recvCMD == 0)
		{
			cmdBufPnt = mainServerSocket.readSocket(cmdBuf, 0, BASE_BUFFER_SIZE);
			if(cmdBufPnt == BASE_BUFFER_SIZE)
			{
				recvCMD = cmdBuf[2];
				// Two-byte little-endian length, e.g. bytes 0x2C and 0x01 give 44 + 256 = 300.
				dataLen = cmdBuf[3] + cmdBuf[4]*256;
				cmdBufPnt = 0;
			}
			// Returns even after a full header, so the payload is read no earlier than the next
			// frame; if the header read falls short, recvCMD stays 0 and the next frame tries a
			// header again.
			return;
		}
		
		if(recvCMD == CMD.S2C_ERROR)
		{
			S2C_Error();return;
		}
		if(recvCMD == CMD.S2C_LOGIN)
		{
			S2C_Login();return;
		}
		if(recvCMD == CMD.S2C_LOAD)
		{
			S2C_Load();return;
		}
		
		if(recvCMD == CMD.S2C_STAGE)
		{
			S2C_Stage();return;
		}
		if(recvCMD == CMD.S2C_STAGE_RESULT)
		{
			S2C_Stage_Result();return;
		}
		if(recvCMD == CMD.S2C_STAGE_UNDO)
		{
			S2C_Stage_Undo();return;
		}
		if(recvCMD == CMD.S2C_STAGE_REC)
		{
			S2C_Stage_Rec();return;
		}
		
		if(recvCMD == CMD.S2C_VS)
		{
			S2C_Vs();return;
		}
		if(recvCMD == CMD.S2C_VS_RESULT)
		{
			S2C_Vs_Result();return;
		}
		
		if(recvCMD == CMD.S2C_CHART_TOP)
		{
			S2C_Chart_Top();return;
		}
		if(recvCMD == CMD.S2C_CHART_PERCENT)
		{
			S2C_Chart_Percent();return;
		}
		
		if(recvCMD == CMD.S2C_PLAYER_DATA)
		{
			S2C_Player_Data();return;
		}
		
		if(recvCMD == CMD.S2C_PAYMENT)
		{
			S2C_Payment();return;
		}
		
		if(recvCMD == CMD.S2C_ACTIVITY)
		{
			S2C_Activity();return;
		}
		
		// Command with no handler: its payload is read into recvData and dropped so the next
		// header lines up.
		mainServerSocket.readSocket(recvData, 0, dataLen);
		recvCMD = 0;
		recvPnt = 0;
	}

	private void S2C_Error()
	{
		// Every handler follows this pattern: decode only when readSocket's result equals dataLen,
		// then clear recvPnt and recvCMD either way so the next frame starts on a new header.
		recvPnt = mainServerSocket.readSocket(recvData, 0, dataLen);
		if(recvPnt == dataLen)
		{
			// Reset so decoding starts at offset 0; the Read_ calls that follow must match the
			// server's field order exactly.
			recvPnt = 0;
			byte errorCode = Read_Byte(recvData);
			PlayerManager.netInfo.S2C_Error(errorCode);
		}
		
		recvPnt = 0;
		recvCMD = 0;
	}

	private void S2C_Login()
	{
		recvPnt = mainServerSocket.readSocket(recvData, 0, dataLen);
		if(recvPnt == dataLen)
		{
			recvPnt = 0;
			int pid = Read_Int(recvData);
			int rkey = Read_Int(recvData);
			PlayerManager.netInfo.S2C_Login(pid, rkey);
		}
		
		recvPnt = 0;
		recvCMD = 0;
	}

	private void S2C_Load()
	{
		recvPnt = mainServerSocket.readSocket(recvData, 0, dataLen);
		if(recvPnt == dataLen)
		{
			recvPnt = 0;
			int maxStage = Read_Int(recvData);
			int totalScore = Read_Int(recvData);
			int dailyCount = Read_Int(recvData);
			int energy = Read_Int(recvData);
			int diamond = Read_Int(recvData);
			PlayerManager.netInfo.S2C_Load(maxStage, totalScore, dailyCount, energy, diamond);
		}
		
		recvPnt = 0;
		recvCMD = 0;
	}

	private void S2C_Stage()
	{
		recvPnt = mainServerSocket.readSocket(recvData, 0, dataLen);
		if(recvPnt == dataLen)
		{
			recvPnt = 0;
			byte ok = Read_Byte(recvData);
			int stage = Read_Int(recvData);
			int dailyCount = Read_Int(recvData);
			PlayerManager.netInfo.S2C_Stage(ok, stage, dailyCount);
		}
		recvPnt = 0;
		recvCMD = 0;		
	}

	private void S2C_Stage_Result()
	{
		recvPnt = mainServerSocket.readSocket(recvData, 0, dataLen);
		if(recvPnt == dataLen)
		{
			recvPnt = 0;
			int stage = Read_Int(recvData);
			int score = Read_Int(recvData);
			int totalScore = Read_Int(recvData);
			PlayerManager.netInfo.S2C_Stage_Result(stage, score, totalScore);
		}
		recvPnt = 0;
		recvCMD = 0;		
	}

	private void S2C_Stage_Undo()
	{
		recvPnt = mainServerSocket.readSocket(recvData, 0, dataLen);
		if(recvPnt == dataLen)
		{
			recvPnt = 0;
			byte ok = Read_Byte(recvData);
			int stage = Read_Int(recvData);
			PlayerManager.netInfo.S2C_Stage_Undo(ok, stage);
		}
		recvPnt = 0;
		recvCMD = 0;		
	}

	private void S2C_Stage_Rec()
	{
		recvPnt = mainServerSocket.readSocket(recvData, 0, dataLen);
		if(recvPnt == dataLen)
		{
			recvPnt = 0;
			int stage = Read_Int(recvData);
			// Scores in this reply are 8-byte unsigned values, unlike the 4-byte ints in
			// S2C_Stage_Result.
			ulong myScore = Read_UInt64(recvData);
			ulong worldScore = Read_UInt64(recvData);
			int tryCount = Read_Int(recvData);
			int passCount = Read_Int(recvData);
			PlayerManager.netInfo.S2C_Stage_Rec(stage, myScore, worldScore, tryCount, passCount);
		}
		recvPnt = 0;
		recvCMD = 0;		
	}

	private void S2C_Vs()
	{
		recvPnt = mainServerSocket.readSocket(recvData, 0, dataLen);
		if(recvPnt == dataLen)
		{
			recvPnt = 0;
			byte ok = Read_Byte(recvData);
			int stage = Read_Int(recvData);
			PlayerManager.netInfo.S2C_Vs(ok, stage);
		}
		recvPnt = 0;
		recvCMD = 0;		
	}

	private void S2C_Vs_Result()
	{
		recvPnt = mainServerSocket.readSocket(recvData, 0, dataLen);
		if(recvPnt == dataLen)
		{
			recvPnt = 0;
			int pid = Read_Int(recvData);
			PlayerManager.netInfo.S2C_Vs_Result(pid);
		}
		recvPnt = 0;
		recvCMD = 0;		
	}

	private void S2C_Chart_Top()
	{
		recvPnt = mainServerSocket.readSocket(recvData, 0, dataLen);
		if(recvPnt == dataLen)
		{
			recvPnt = 0;
			// Fixed ten entries of id, score, stage and a zero-terminated nickname; the strings
			// make entries variable-length, so every field must be read in order.
			for(int i = 0 ; i < 10 ; i ++)
			{
				PlayerManager.netInfo.topPidList[i] = Read_Int(recvData);
				PlayerManager.netInfo.topScoreList[i] = Read_Int(recvData);
				PlayerManager.netInfo.topStageList[i] = Read_Int(recvData);
				PlayerManager.netInfo.topNicknameList[i] = Read_UTF8String(recvData);
			}
			PlayerManager.netInfo.S2C_Chart_Top();
		}
		recvPnt = 0;
		recvCMD = 0;		
	}

	private void S2C_Chart_Percent()
	{
		recvPnt = mainServerSocket.readSocket(recvData, 0, dataLen);
		if(recvPnt == dataLen)
		{
			recvPnt = 0;
			int stage = Read_Int(recvData);
			int percent = Read_Int(recvData);
			PlayerManager.netInfo.S2C_Chart_Percent(stage, percent);
		}
		recvPnt = 0;
		recvCMD = 0;		
	}

	private void S2C_Player_Data()
	{
		recvPnt = mainServerSocket.readSocket(recvData, 0, dataLen);
		if(recvPnt == dataLen)
		{
			recvPnt = 0;
			int pid = Read_Int(recvData);
			int pid_player = Read_Int(recvData);
			string nickname = Read_UTF8String(recvData);
			string iconUrl = Read_UTF8String(recvData);
			PlayerManager.netInfo.S2C_Player_Data(pid, pid_player, nickname, iconUrl);
		}
		recvPnt = 0;
		recvCMD = 0;		
	}

	private void S2C_Payment()
	{
		recvPnt = mainServerSocket.readSocket(recvData, 0, dataLen);
		if(recvPnt == dataLen)
		{
			recvPnt = 0;
			int diamond = Read_Int(recvData);
			PlayerManager.netInfo.S2C_Payment(diamond);
		}
		recvPnt = 0;
		recvCMD = 0;		
	}

	private void S2C_Activity()
	{
		recvPnt = mainServerSocket.readSocket(recvData, 0, dataLen);
		if(recvPnt == dataLen)
		{
			recvPnt = 0;
			int state = Read_Int(recvData);
			string title = Read_UTF8String(recvData);
			string description = Read_UTF8String(recvData);
			string discount = Read_UTF8String(recvData);
			string startTime = Read_UTF8String(recvData);
			string packageUrl = Read_UTF8String(recvData);
			PlayerManager.netInfo.S2C_Activity(state, title, description, discount, startTime, packageUrl);
		}
		recvPnt = 0;
		recvCMD = 0;		
	}
	
/*==============================================================C2S_tools==================================================*/
	public static bool mainServerLogin(string name, string pass, string nickname)
	{
		// Each login opens the socket first and returns false without sending if it is not ready;
		// the client version is always the first field.
		mainServerSocket.setupSocket(ipServer, portServer);
		if(!mainServerSocket.socketReady) return false;

		SetCMD(CMD.C2S_LOGIN);
		
		Buf_Set(Version.versionFromClient);
		Buf_SetString(name);
		Buf_SetString(pass);
		Buf_SetString(nickname);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);

		return true;
	}

	public static bool C2S_Login_Mi(ulong miliao_user_id, string logname, string logkey, string nickname, string icon_url)
	{
		mainServerSocket.setupSocket(ipServer, portServer);
		if(!mainServerSocket.socketReady) return false;
		
		SetCMD(CMD.C2S_LOGIN_MI);
		
		Buf_Set(Version.versionFromClient);
		Buf_SetULong(miliao_user_id);
		Buf_SetString(logname);
		Buf_SetString(logkey);
		Buf_SetString(nickname);
		Buf_SetString(icon_url);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);
		
		return true;
	}
	
	public static bool C2S_Login_Mirenor(string logname, string nickname, string icon_url)
	{
		mainServerSocket.setupSocket(ipServer, portServer);
		if(!mainServerSocket.socketReady) return false;
		
		SetCMD(CMD.C2S_LOGIN_MIRENOR);
		
		Buf_Set(Version.versionFromClient);
		Buf_SetString(logname);
		Buf_SetString(nickname);
		Buf_SetString(icon_url);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);
		
		return true;
	}

	public static void C2S_Load(int pid, int rkey)
	{
		// Session commands start with pid and rkey, the same two ints S2C_Login decodes, and do
		// not open the socket themselves.
		SetCMD(CMD.C2S_LOAD);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);
	}

	public static void C2S_Ping(int pid, int rkey)
	{
		SetCMD(CMD.C2S_PING);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);
	}
	
	public static void C2S_Stage(int pid, int rkey, int xstage)
	{
		SetCMD(CMD.C2S_STAGE);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		Buf_Set(xstage);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);
	}
	
	public static void C2S_Stage_Result(int pid, int rkey, int xstage, int score)
	{
		SetCMD(CMD.C2S_STAGE_RESULT);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		Buf_Set(xstage);
		Buf_Set(score);

		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);
	}

	public static void C2S_Stage_Undo(int pid, int rkey, int xstage)
	{
		SetCMD(CMD.C2S_STAGE_UNDO);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		Buf_Set(xstage);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);
	}

	public static void C2S_Stage_Rec(int pid, int rkey, int xstage)
	{
		SetCMD(CMD.C2S_STAGE_REC);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		Buf_Set(xstage);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);
	}
	
	public static void C2S_Vs(int pid, int rkey, int kind)
	{
		SetCMD(CMD.C2S_VS);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		Buf_Set(kind);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);
	}
	
	public static void C2S_Vs_Result(int pid, int rkey, int kind)
	{
		SetCMD(CMD.C2S_VS_RESULT);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		Buf_Set(kind);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);
	}

	public static void C2S_Chart_Top(int pid, int rkey)
	{
		SetCMD(CMD.C2S_CHART_TOP);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);
	}
	
	public static void C2S_Chart_Percent(int pid, int rkey)
	{
		SetCMD(CMD.C2S_CHART_PERCENT);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);
	}

	public static void C2S_Player_Data(int pid, int rkey, int pid_player)
	{
		SetCMD(CMD.C2S_PLAYER_DATA);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		Buf_Set(pid_player);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);
	}

	public static void C2S_Activity(int pid, int rkey)
	{
		SetCMD(CMD.C2S_ACTIVITY);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);
	}
	
	public static void C2S_Payment_Mi(int pid, int rkey)
	{
		SetCMD(CMD.C2S_PAYMENT_MI);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);
	}
	
	public static void C2S_Payment_Mirenor(int pid, int rkey)
	{
		SetCMD(CMD.C2S_PAYMENT_MIRENOR);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf + BASE_BUFFER_SIZE);
	}
	
	public static void SetCMD(byte cmd)
	{
		// Starts a new message: resets the write offset, fills the first three header bytes and
		// skips the two length bytes, which BufSize fills later.
		pntBuf = 0;
		bufData[0] = CMD.C2S_MARK; //protect CMD
		bufData[1] = 1;	  //protect CMD
		bufData[2] = cmd; //CMD
		pntBuf += BASE_BUFFER_SIZE;
	}
	
	public static int BufSize()
	{
		// Turns the write offset into the payload length. Example: C2S_Load writes 5 header plus 8
		// payload bytes, so pntBuf goes from 13 to 8, bytes 3 and 4 become 8 and 0, and the caller
		// sends pntBuf + 5 = 13 bytes.
		pntBuf -= BASE_BUFFER_SIZE;
		bufData[3] = (byte)(pntBuf & 255);
		bufData[4] = (byte)(pntBuf / 256);
		return pntBuf;
	}
	
	public static void Buf_Set(int data)
	{
		// BitConverter uses the machine's byte order, the same one the Read_ helpers decode with.
		byte[] temp = BitConverter.GetBytes(data);
		for(int i = 0 ; i < 4 ; i++) bufData[pntBuf + i] = temp[i];
		pntBuf += 4;
	}
	
	public static void Buf_SetUInt(uint data)
	{
		byte[] temp = BitConverter.GetBytes(data);
		for(int i = 0 ; i < 4 ; i++) bufData[pntBuf + i] = temp[i];
		pntBuf += 4;
	}
	
	public static void Buf_SetShort(short data)
	{
		byte[] temp = BitConverter.GetBytes(data);		
		for(int i = 0 ; i < 2 ; i++) bufData[pntBuf + i] = temp[i];
		pntBuf += 2;
	}
	
	public static void Buf_SetUShort(ushort data)
	{
		byte[] temp = BitConverter.GetBytes(data);		
		for(int i = 0 ; i < 2 ; i++) bufData[pntBuf + i] = temp[i];
		pntBuf += 2;
	}
	
	public static void Buf_SetULong(ulong data)
	{
		byte[] temp = BitConverter.GetBytes(data);		
		for(int i = 0 ; i < 8 ; i++) bufData[pntBuf + i] = temp[i];
		pntBuf += 8;
	}
	
	public static void Buf_SetChar(char data)
	{
		byte[] temp = BitConverter.GetBytes(data);
		// BitConverter gives a char two bytes; only the first of them is written.
		bufData[pntBuf] = temp[0];
		pntBuf ++;
	}
	
	public static void Buf_SetFloat(float data)
	{
		byte[] temp = BitConverter.GetBytes(data);
		for(int i = 0 ; i < 4 ; i++) bufData[pntBuf + i] = temp[i];
		pntBuf += 4;
	}
	
	public static void Buf_SetBool(bool data)
	{
		byte[] temp = BitConverter.GetBytes(data);
		// One byte, 1 for true and 0 for false.
		bufData[pntBuf] = temp[0];
		pntBuf ++;
	}
	
	public static void Buf_SetString(string data)
	{
		// Writes the UTF-8 bytes then a 0 terminator, the marker Read_UTF8String scans for; an
		// empty string becomes a lone 0 byte.
		byte[] temp = System.Text.Encoding.UTF8.GetBytes(data);
		Array.Copy(temp, 0, bufData,pntBuf, temp.Length);
		pntBuf += temp.Length;
		bufData[pntBuf] = 0;
		pntBuf ++;
	}

/*==============================================================S2C_tools==================================================*/

	private static ulong Read_UInt64(byte[] buf)
	{
		ulong r = BitConverter.ToUInt64(buf, recvPnt);
		recvPnt += 8;
		return r;
	}

	private static int Read_Int(byte[] buf)
	{
		int r = BitConverter.ToInt32(buf, recvPnt);
		recvPnt += 4;
		return r;
	}
	
	private static uint Read_UInt(byte[] buf)
	{
		uint r = BitConverter.ToUInt32(buf, recvPnt);
		recvPnt += 4;
		return r;
	}
	
	private static short Read_Short(byte[] buf)
	{
		short r = BitConverter.ToInt16(buf, recvPnt);
		recvPnt += 2;
		return r;
	}
	
	private static ushort Read_UShort(byte[] buf)
	{
		ushort r = BitConverter.ToUInt16(buf, recvPnt);
		recvPnt += 2;
		return r;
	}
	
	private static byte Read_Byte(byte[] buf)
	{
		byte r = buf[recvPnt];
		recvPnt ++;
		return r;
	}
	
	private static char Read_Char(byte[] buf)
	{
		char r = BitConverter.ToChar(buf, recvPnt);
		recvPnt ++;
		return r;
	}
	
	private static float Read_Float(byte[] buf)
	{
		float r = BitConverter.ToSingle(buf, recvPnt);
		recvPnt += 4;
		return r;
	}
	
	private static string Read_UTF8String(byte[] buf)
	{
		int size = 0;
		// Scans from recvPnt to the first zero byte or the end of the 512-byte buffer, not to
		// dataLen.
		for(int i = recvPnt ; i < buf.Length ; i++)
		{
			if(buf[i] == 0) break;
			size ++;
		}
		
		string r = System.Text.Encoding.UTF8.GetString(buf, recvPnt, size);
		// Skips the terminator too: bytes 'a', 'b', 0 give "ab" and advance recvPnt by 3.
		recvPnt += size + 1;
		return r;
	}
	

	public static bool IsSocketReady
	{
		// Same flag that NetReceive and the login methods check before using the socket.
		get{return mainServerSocket.socketReady;}
	}
#endregion
}
