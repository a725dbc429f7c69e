/*
 * Runs a login and purchase handshake with the Android activity, guarded by a 30-second timeout.
 * Java_MILogin and Java_Buy store the shared static callback, set the deadline and call the
 * activity. The activity answers through MsgFromJava, which clears the timeout and dispatches on
 * the first tab-separated field. The UID reply must come before PROFILE, because PROFILE logs in
 * with the stored id and session.
 */
using UnityEngine;

public class MitvManager : MonoBehaviour
{
	public const string ITEM_DIAMOND_TEST = "ITEM_DIAMOND_3";
	public const string ITEM_DIAMOND_20 = "ITEM_DIAMOND_20";
	public const string ITEM_DIAMOND_100 = "ITEM_DIAMOND_100";

	private string miUid = string.Empty; // 小米帳號
	private string miSession = string.Empty; // 小米來通關token
	private string miliaoNickname = string.Empty; // 米聊暱稱
	private string miliaoUid = string.Empty; // 米聊帳號
	private string miliaoPhotoUrl = string.Empty; // 米聊大頭貼
	private string miliaoCpOrderID = string.Empty; // CP訂單號
	
	private const float connectTime = 30.0f;
	private float connectTimeOut;
	private bool isConnecting;
	static private System.Action<string> OnCallback = null;

	void Update()
	{
		// A reply of any kind through MsgFromJava clears isConnecting, so the timeout text reaches
		// the callback only if nothing arrives within 30 seconds of the last request.
		if(isConnecting && Time.time > connectTimeOut)
		{
			isConnecting = false;
			if(OnCallback != null) OnCallback("小米登入逾时");
		}
	}

	public void Java_MILogin()
	{
		Java_MILogin(null);
	}

	public void Java_MILogin(System.Action<string> callback)
	{
		OnCallback = callback;
		// Each new request restarts the 30-second window from the current time.
		connectTimeOut = Time.time + connectTime;
		isConnecting = true;
		using(var jco = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
			using(AndroidJavaObject jo = jco.GetStatic<AndroidJavaObject>("currentActivity")){
				jo.Call("mi_login", "hehe");
			}
		}		
	}
	
	public void Java_Buy(string itemID)
	{
		Java_Buy(null, itemID);
	}
	
	public void Java_Buy(System.Action<string> callback, string itemID)
	{
		OnCallback = callback;
		connectTimeOut = Time.time + connectTime;
		isConnecting = true;
		using(var jco = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
			using(AndroidJavaObject jo = jco.GetStatic<AndroidJavaObject>("currentActivity")){
				jo.Call("buy_test", "hehe", itemID, 1);
			}
		}		
	}
	
	public void MsgFromJava(string str)
	{
		isConnecting = false;
		AnalyzeMsg(str);
	}
	
	private void AnalyzeMsg(string str)
	{
		string[] ls = str.Split('\t');
		switch(ls[0]){
		case "UID":
			// UID replies need at least three fields, and PROFILE replies need four; fewer fields
			// throw IndexOutOfRangeException.
			miUid = ls[1];
			miSession = ls[2];
			break;
		case "PROFILE":
			miliaoNickname = ls[1];
			miliaoUid = ls[2];
			miliaoPhotoUrl = ls[3];
			// Login uses miUid and miSession from an earlier UID reply; without one they stay
			// empty.
			func_Login(miUid, miSession, miliaoNickname);
			break;
		case "BUY":
			miliaoCpOrderID = ls[1];
			break;
		case "MI_XIAOMI_GAMECENTER_SUCCESS":
			if(OnCallback != null) NetInfo.SetConnectEndFunction(OnCallback);
			PlayerManager.netInfo.C2S_Login_Then_Payment_Mi();
			break;
		default:
			// Any unrecognized first field is reported to the callback as a connection failure.
			if(OnCallback != null) OnCallback("小米连线失败");
			break;
		}
	}

	private void func_Login(string uid, string session, string nickname)
	{
		// The login name combines this prefix with the id from the UID reply, while the separately
		// received profile uid is passed as its own argument.
		string logname = "mitv_" + uid;
		if(OnCallback != null) NetInfo.SetConnectEndFunction(OnCallback);
		if(PlayerManager.netInfo.C2S_Login_Mi(miliaoUid, logname, session, nickname, miliaoPhotoUrl)){
			Net.Inst.IsConnected = true;
		}
	}
}
