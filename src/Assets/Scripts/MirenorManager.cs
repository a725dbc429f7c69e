/*
 * Bridges the game to the Android activity for account login and in-app purchase. Login builds a
 * device-based account name and asks the game server to log in, while Java_Buy hands an order to
 * the activity's mirenor_pay method. The activity replies through MsgFromJava with a tab-separated
 * message, and a success reply makes the server log in and then process the payment. The static
 * OnCallback is shared by both paths, so whichever call set it last is the one that receives the
 * connection result.
 */
using UnityEngine;
using System.Collections.Generic;

public class MirenorManager : MonoBehaviour
{
	public const string ITEM_DIAMOND_TEST = "ggpitem001";
	public const string ITEM_DIAMOND_20 = "ggpitem002";
	public const string ITEM_DIAMOND_100 = "ggpitem003";
	/// <summary>
	/// Maps each of the three item IDs to the description text sent with a purchase; Awake must run
	/// before Java_Buy, or the lookup fails.
	/// </summary>
	Dictionary<string,string> itemDescribe = new Dictionary<string,string>();

	private string mirenorUid = string.Empty; // 葡萄帳號
	private string mirenorNickname = string.Empty; // 葡萄暱稱
	private string mirenorPhotoUrl = string.Empty; // 葡萄大頭貼
	
	private const float connectTime = 30.0f;
	private float connectTimeOut;
	private bool isConnecting;
	static private System.Action<string> OnCallback = null;

	void Awake()
	{
		itemDescribe[ITEM_DIAMOND_TEST] = "钻石测试";
		itemDescribe[ITEM_DIAMOND_20] = "钻石20颗";
		itemDescribe[ITEM_DIAMOND_100] = "钻石100颗";
	}

	public void Login(string setNickname, string setPhotoUrl)
	{
		Login(setNickname, setPhotoUrl, null);
	}

	public void Login(string setNickname, string setPhotoUrl, System.Action<string> callback)
	{
		OnCallback = callback;
		// The account name is tied to this device's unique identifier, so the same device always
		// gets the same login name.
		mirenorUid = SystemInfo.deviceUniqueIdentifier;
		mirenorNickname = setNickname;
		mirenorPhotoUrl = setPhotoUrl;
		string logname = "mirenor_" + mirenorUid;
		// The callback is registered only when one was passed; a null callback leaves whatever
		// NetInfo already had.
		if(OnCallback != null) NetInfo.SetConnectEndFunction(OnCallback);
		if(PlayerManager.netInfo.C2S_Login_Mirenor(logname, mirenorNickname, mirenorPhotoUrl)){
			Net.Inst.IsConnected = true;
		}
	}

	public void Java_Buy(string itemID, float costMoneyFloat)
	{
		Java_Buy(null, itemID, costMoneyFloat);
	}
	
	/// <summary>
	/// The int amount widens to float and reaches the float overload, so 6 becomes 600 there.
	/// </summary>
	public void Java_Buy(string itemID, int costMoney)
	{
		Java_Buy(null, itemID, costMoney);
	}

	public void Java_Buy(System.Action<string> callback, string itemID, float costMoneyFloat)
	{
		// The player's pid serves as the order ID.
		string orderID = PlayerManager.netInfo.pid.ToString();

		OnCallback = callback;
		connectTimeOut = Time.time + connectTime;
		isConnecting = true;
		using(var jco = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
			using(AndroidJavaObject jo = jco.GetStatic<AndroidJavaObject>("currentActivity")){
				// Price is sent in hundredths, rounded: 0.99 becomes 99. An itemID missing from
				// itemDescribe throws KeyNotFoundException before the call.
				jo.Call("mirenor_pay", orderID, itemID, Mathf.RoundToInt(costMoneyFloat*100), itemDescribe[itemID], itemDescribe[itemID]);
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
		// Only the first tab-separated field is checked; any other message is ignored.
		switch(ls[0]){
		case "MIRENOR_PAY_SUCCESS":
			if(OnCallback != null) NetInfo.SetConnectEndFunction(OnCallback);
			PlayerManager.netInfo.C2S_Login_Then_Payment_Mirenor();
			break;
		default:
			break;
		}
	}
}
