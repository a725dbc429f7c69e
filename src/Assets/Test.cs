/*
 * Draws two buttons and a scrolling text log for an Android build. The first button, or a new
 * gamepad press, asks the current Android activity to log in. Tab-separated text passed to
 * MsgFromJava is parsed, and a UID message sends its id and session to Net.mainServerLogin. The
 * second button fetches an authorize URL built from the app credentials with a blocking GET and
 * logs the body.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;


public class Test : MonoBehaviour {
	/// <summary>
	/// Set in Awake to the last instance that woke.
	/// </summary>
	public static Test Inst=null;
	private string m_strLog=string.Empty;
	private static Dictionary<string, int> er;

	private const KeyCode OK_BUTTON = KeyCode.JoystickButton0;
	private KeyCode DPAD_CENTER = (KeyCode)10;
	/// <summary>
	/// Holds the key held during the previous frame, so event_Gamepad reacts only when a press
	/// begins.
	/// </summary>
	private KeyCode gamepad_pressed;
	private GUIStyle guiStyle;

	private string appId = "YOUR_APP_ID";
	private string appKey = "YOUR_APP_KEY";
	private string url_return = "http://203.0.113.1";
	private string url_account = Environment.GetEnvironmentVariable("GUGUPON_ACCOUNT") ?? "https://account.xiaomi.com/oauth2/authorize";

	void Awake (){
		Inst = this;
	}
	// Use this for initialization
	void Start () {
		guiStyle = new GUIStyle();
		guiStyle.fontSize = 24;
		guiStyle.wordWrap=true;
	}
	void OnGUI() {
		if (GUI.Button(new Rect(50, 50, 200, 100), "login_test")){
			Java_MILogin();
		}
		if (GUI.Button(new Rect(50, 200, 200, 100), "buy")){
			Testhttp();
		}
		GUI.Label(new Rect(300, 50, 900, 900), m_strLog,guiStyle);
	}

	// Update is called once per frame
	void Update () {
		event_Gamepad ();
	}
	void event_Gamepad(){
		if(Input.GetKey(DPAD_CENTER)){	
			// Login fires once per press, because while the key stays held gamepad_pressed already
			// equals DPAD_CENTER.
			if(gamepad_pressed != DPAD_CENTER){
				Java_MILogin();
			}
			gamepad_pressed = DPAD_CENTER;
		}else{
			gamepad_pressed = KeyCode.None;
		}
	}
	void Java_MILogin(){
		m_strLog+=" login \n";
		// Gets UnityPlayer.currentActivity and calls its mi_login method. The using blocks dispose
		// both JNI handles.
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
				jo.Call("mi_login","hehe");
			}
		}
	}

	public void Java_MIPayment(string stritem,int num){
		m_strLog+=" buy\n ";
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
				jo.Call("buy_test","hehe",stritem,num);
			}
		}
	}

	public void MsgAdd(string str){
		m_strLog=m_strLog + str +"\n";
	}
	public void MsgFromJava(string str){
		m_strLog=m_strLog + "MsgFromJava:" + str +"\n";
		AnalyzeMsg (str);
	}
	private void AnalyzeMsg(string str) {
		// Fields are tab-separated, and a UID message is read as UID, user id, session.
		string[] packet=str.Split ('\t');
		switch (packet [0]) {
		case "UID":
			func_Login (packet [1],packet[2]);     

			break;
		case "PROFILE": 
			break;
		}
	}

	private void func_Login(string struid,string session){
		int uid;
		// If the id is not numeric, TryParse leaves uid at 0, so the token becomes mitv_0.
		int.TryParse (struid, out uid);
		m_strLog=m_strLog + "UID:" + uid.ToString() +" Session:" + session + "\n";
		string accessToken = String.Format("mitv_{0}",uid);
		// IsConnected is set only when mainServerLogin returns true; a false result leaves it
		// unchanged.
		if(Net.mainServerLogin(accessToken, session, "sofaman")){
			Net.Inst.IsConnected=true;
		}
	}

	/// <summary> 
	/// 创建GET方式的HTTP请求 
	/// </summary> 
	/// <param name="url">请求的URL</param> 
	/// <param name="timeout">请求的超时时间</param> 
	/// <param name="userAgent">请求的客户端浏览器信息，可以为空</param> 
	/// <param name="cookies">随同HTTP请求发送的Cookie信息，如果不需要身份验证可以为空</param> 
	/// <returns></returns> 
	public static string CreateGetHttpResponse(string url, int? timeout, string userAgent, CookieCollection cookies) 
	{ 
		string _UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)"; 
		
		if (string.IsNullOrEmpty(url)) 
		{ 
			throw new ArgumentNullException("url"); 
		} 
		HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest; 
		request.Method = "GET"; 
		request.UserAgent = _UserAgent; 
		
		if (!string.IsNullOrEmpty(userAgent)) 
		{ 
			request.UserAgent = userAgent; 
		} 
		if (timeout.HasValue) 
		{ 
			request.Timeout = timeout.Value; 
		} 
		if (cookies != null) 
		{ 
			request.CookieContainer = new CookieContainer(); 
			request.CookieContainer.Add(cookies); 
		} 
		HttpWebResponse response = request.GetResponse() as HttpWebResponse; 
		Stream myResponseStream = null; 
		StreamReader myStreamReader = null; 
		try
		{
		//返回内容 
		myResponseStream = response.GetResponseStream(); 
		myStreamReader = new StreamReader(myResponseStream);
		
		char[] cbReadBuffer = new char[256]; 
		int buffSize = 0; 
		string strBuff = string.Empty; 
		
		while (true) 
		{ 
			// Each pass reads up to 256 characters. Read returns 0 only at end of stream, which
			// ends the loop after an empty chunk is appended.
			buffSize = myStreamReader.Read(cbReadBuffer, 0, cbReadBuffer.Length); 
			string strTempBuff = new string(cbReadBuffer, 0, buffSize); 
			strBuff += strTempBuff; 
			
			if (buffSize == 0) break; 
		} 
		return strBuff; 
		}
		finally
		{
			// Closing the reader also closes the response stream, and the response is closed even
			// if reading throws.
			if (myStreamReader != null) myStreamReader.Close();
			response.Close();
		}
	} 

	#region mi
	private void Testhttp(){
		MsgAdd ("httptest");
		// The sent query carries appKey as client_secret, while logUrl replaces it with *** before
		// it goes to Debug.Log and the screen.
		string url = String.Format(url_account + "?client_id={0}&client_secret={1}&redirect_uri={2}&response_type=code",appId,appKey,url_return);
		string logUrl = String.Format("https://account.xiaomi.com/oauth2/authorize?client_id={0}&client_secret={1}&redirect_uri={2}&response_type=code",appId,"***",url_return);
		Debug.Log (logUrl);

		MsgAdd ("url  " + logUrl);
		// This runs inside OnGUI on the main thread, so the frame stalls until the request
		// completes.
		string str = CreateGetHttpResponse(url, null, null, null); 
		MsgAdd (str);
	}
	#endregion

}
