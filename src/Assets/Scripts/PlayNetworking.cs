using UnityEngine;
using System;

public class Net : MonoBehaviour
{
	static public Net Inst = null;
	public bool IsConnected;

	void Awake()
	{
		Inst = this;
	}


#region Socket implement
	private static readonly string ipServer = Environment.GetEnvironmentVariable("GUGUPON_SERVER") ?? "203.0.113.10";
	private const int portServer = 17800;
	
	private static sock mainServerSocket = new sock();
	private const int BASE_BUFFER_SIZE = 5;
	
	private static byte[] cmdBuf = new byte[BASE_BUFFER_SIZE];
	private static int cmdBufPnt = 0;
	
	private static byte recvCMD = 0;
	private static byte[] recvData = new byte[512];
	private static int dataLen;
	private static int recvPnt = 0;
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
				dataLen = cmdBuf[3] + cmdBuf[4]*256;
				cmdBufPnt = 0;
			}
			return;
		}
		
		if(recvCMD == 10)
		{
			S2C_Error();return;
		}
		if(recvCMD == 32)
		{
			S2C_Login();return;
		}
		if(recvCMD == 48)
		{
			S2C_Load();return;
		}
		
		if(recvCMD == 64)
		{
			S2C_Stage();return;
		}
		if(recvCMD == 65)
		{
			S2C_Stage_Result();return;
		}
		if(recvCMD == 66)
		{
			S2C_Stage_Undo();return;
		}
		if(recvCMD == 69)
		{
			S2C_Stage_Rec();return;
		}
		
		if(recvCMD == 80)
		{
			S2C_Vs();return;
		}
		if(recvCMD == 81)
		{
			S2C_Vs_Result();return;
		}
		
		if(recvCMD == 96)
		{
			S2C_Chart_Top();return;
		}
		if(recvCMD == 97)
		{
			S2C_Chart_Percent();return;
		}
		
		if(recvCMD == 118)
		{
			S2C_Player_Data();return;
		}
		
		if(recvCMD == 128)
		{
			S2C_Payment();return;
		}
		
		if(recvCMD == 144)
		{
			S2C_Activity();return;
		}
		
		mainServerSocket.readSocket(recvData, 0, dataLen);
		recvCMD = 0;
		recvPnt = 0;
	}

	private void S2C_Error()
	{
		recvPnt = mainServerSocket.readSocket(recvData, 0, dataLen);
		if(recvPnt == dataLen)
		{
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
			int maxScore = Read_Int(recvData);
			int dailyCount = Read_Int(recvData);
			int count5 = Read_Int(recvData);
			int count6 = Read_Int(recvData);
			PlayerManager.netInfo.S2C_Load(maxStage, maxScore, dailyCount, count5, count6);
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
			byte mode = Read_Byte(recvData);
			int stage = Read_Int(recvData);
			int dailyCount = Read_Int(recvData);
			PlayerManager.netInfo.S2C_Stage(mode, stage, dailyCount);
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
			int tscore = Read_Int(recvData);
			PlayerManager.netInfo.S2C_Stage_Result(stage, score, tscore);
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
			byte mode = Read_Byte(recvData);
			int stage = Read_Int(recvData);
			PlayerManager.netInfo.S2C_Stage_Undo(mode, stage);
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
			ulong maskWatching = Read_UInt64(recvData);
			ulong maskRec = Read_UInt64(recvData);
			int decade = Read_Int(recvData);
			int count = Read_Int(recvData);
			PlayerManager.netInfo.S2C_Stage_Rec(stage, maskWatching, maskRec, decade, count);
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
			byte mode = Read_Byte(recvData);
			int stage = Read_Int(recvData);
			PlayerManager.netInfo.S2C_Vs(mode, stage);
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
			string discripution = Read_UTF8String(recvData);
			string discount = Read_UTF8String(recvData);
			string startTime = Read_UTF8String(recvData);
			string packageUrl = Read_UTF8String(recvData);
			PlayerManager.netInfo.S2C_Activity(state, title, discripution, discount, startTime, packageUrl);
		}
		recvPnt = 0;
		recvCMD = 0;		
	}
	
/*==============================================================C2S_tools==================================================*/
	public static bool mainServerLogin(string name, string pass, string nickname)
	{
		mainServerSocket.setupSocket(ipServer, portServer);
		if(!mainServerSocket.socketReady) return false;

		SetCMD(32);
		
		Buf_Set(Version.versionFromClient);
		Buf_SetString(name);
		Buf_SetString(pass);
		Buf_SetString(nickname);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf+5);

		return true;
	}

	public static bool C2S_Login_Mi(ulong miliao_user_id, string logname, string logkey, string nickname, string icon_url)
	{
		mainServerSocket.setupSocket(ipServer, portServer);
		if(!mainServerSocket.socketReady) return false;
		
		SetCMD(33);
		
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
		
		SetCMD(34);
		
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
		SetCMD(48);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf+5);
	}

	public static void C2S_Ping(int pid, int rkey)
	{
		SetCMD(11);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf+5);
	}
	
	public static void C2S_Stage(int pid, int rkey, int xstage)
	{
		SetCMD(64);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		Buf_Set(xstage);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf+5);
	}
	
	public static void C2S_Stage_Result(int pid, int rkey, int xstage, int score)
	{
		SetCMD(65);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		Buf_Set(xstage);
		Buf_Set(score);

		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf+5);
	}

	public static void C2S_Stage_Undo(int pid, int rkey, int xstage)
	{
		SetCMD(66);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		Buf_Set(xstage);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf+5);
	}

	public static void C2S_Stage_Rec(int pid, int rkey, int xstage)
	{
		SetCMD(69);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		Buf_Set(xstage);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf+5);
	}
	
	public static void C2S_Vs(int pid, int rkey, int kind)
	{
		SetCMD(80);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		Buf_Set(kind);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf+5);
	}
	
	public static void C2S_Vs_Result(int pid, int rkey, int kind)
	{
		SetCMD(81);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		Buf_Set(kind);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf+5);
	}

	public static void C2S_Chart_Top(int pid, int rkey)
	{
		SetCMD(96);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf+5);
	}
	
	public static void C2S_Chart_Percent(int pid, int rkey)
	{
		SetCMD(97);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf+5);
	}

	public static void C2S_Player_Data(int pid, int rkey, int pid_player)
	{
		SetCMD(118);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		Buf_Set(pid_player);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf+5);
	}

	public static void C2S_Activity(int pid, int rkey)
	{
		SetCMD(144);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf+5);
	}
	
	public static void C2S_Payment_Mi(int pid, int rkey)
	{
		SetCMD(128);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf+5);
	}
	
	public static void C2S_Payment_Mirenor(int pid, int rkey)
	{
		SetCMD(129);
		
		Buf_Set(pid);
		Buf_Set(rkey);
		
		BufSize();
		mainServerSocket.writeSocket(bufData, pntBuf+5);
	}
	
	public static void SetCMD(byte cmd)
	{
		pntBuf = 0;
		bufData[0] = 181; //protect CMD
		bufData[1] = 1;	  //protect CMD
		bufData[2] = cmd; //CMD
		pntBuf += 5;
	}
	
	public static int BufSize()
	{
		pntBuf -= 5;
		bufData[3] = (byte)(pntBuf & 255);
		bufData[4] = (byte)(pntBuf / 256);
		return pntBuf;
	}
	
	public static void Buf_Set(int data)
	{
		byte[] temp = new byte[4];
		temp = BitConverter.GetBytes(data);
		for(int i = 0 ; i < 4 ; i++) bufData[pntBuf + i] = temp[i];
		pntBuf += 4;
	}
	
	public static void Buf_SetUInt(uint data)
	{
		byte[] temp = new byte[4];
		temp = BitConverter.GetBytes(data);
		for(int i = 0 ; i < 4 ; i++) bufData[pntBuf + i] = temp[i];
		pntBuf += 4;
	}
	
	public static void Buf_SetShort(short data)
	{
		byte[] temp = new byte[2];
		temp = BitConverter.GetBytes(data);		
		for(int i = 0 ; i < 2 ; i++) bufData[pntBuf + i] = temp[i];
		pntBuf += 2;
	}
	
	public static void Buf_SetUShort(ushort data)
	{
		byte[] temp = new byte[2];
		temp = BitConverter.GetBytes(data);		
		for(int i = 0 ; i < 2 ; i++) bufData[pntBuf + i] = temp[i];
		pntBuf += 2;
	}
	
	public static void Buf_SetULong(ulong data)
	{
		byte[] temp = new byte[8];
		temp = BitConverter.GetBytes(data);		
		for(int i = 0 ; i < 8 ; i++) bufData[pntBuf + i] = temp[i];
		pntBuf += 8;
	}
	
	public static void Buf_SetChar(char data)
	{
		byte[] temp = new byte[2];
		temp = BitConverter.GetBytes(data);
		bufData[pntBuf] = temp[0];
		pntBuf ++;
	}
	
	public static void Buf_SetFloat(float data)
	{
		byte[] temp = new byte[4];
		temp = BitConverter.GetBytes(data);
		for(int i = 0 ; i < 4 ; i++) bufData[pntBuf + i] = temp[i];
		pntBuf += 4;
	}
	
	public static void Buf_SetBool(bool data)
	{
		byte[] temp = new byte[2];
		temp = BitConverter.GetBytes(data);
		bufData[pntBuf] = temp[0];
		pntBuf ++;
	}
	
	public static void Buf_SetString(string data)
	{
		byte[] temp = null;
		temp = System.Text.Encoding.UTF8.GetBytes(data);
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
		for(int i = recvPnt ; i < buf.Length ; i++)
		{
			if(buf[i] == 0) break;
			size ++;
		}
		
		string r = System.Text.Encoding.UTF8.GetString(buf, recvPnt, size);
		recvPnt += size + 1;
		return r;
	}
	

	public static bool IsSocketReady
	{
		get{return mainServerSocket.socketReady;}
	}
#endregion
}
