// Stands in for Unity's Android player (AndroidJavaClass, AndroidJavaObject) and the game's Java side: Xiaomi sign-in and billing for a test account.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public static bool Paid;
		static List<(Type, string)> q = new();

		public void Call(string method, params object[] args)
		{
			var who = Caller();
			void Say(string s) => q.Add((who, s));
			switch (method) {
			case "mi_login":
				var photo = (Resources.Load("data/PhotoUrl") as TextAsset)?.text.Split('\n')[0].Trim() ?? "";
				Say("UID\t10001\t" + Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant());
				Say("PROFILE\tMiTester\t20001\t" + photo);
				break;
			case "buy_test":
				Say(Paid ? "MI_XIAOMI_GAMECENTER_SUCCESS" : "MI_XIAOMI_GAMECENTER_FAIL\tnot paid");
				break;
			case "mirenor_pay":
				Say(Paid ? "MIRENOR_PAY_SUCCESS" : "MIRENOR_PAY_FAIL\tnot paid");
				break;
			default:
				// An unknown method only writes a line to standard error here, unlike Unity, which
				// throws AndroidJavaException.
				Console.Error.WriteLine("AndroidJavaException: no method " + method);
				break;
			}
		}

		static Type Caller()
		{
			foreach (var f in new StackTrace().GetFrames())
				for (var t = f.GetMethod()?.DeclaringType; t != null; t = t.DeclaringType)
					if (t.IsSubclassOf(typeof(MonoBehaviour)) && t.Assembly != typeof(MonoBehaviour).Assembly) return t;
			return null;
		}

		internal static void Deliver()
		{
			var a = q.ToArray();
			q.Clear();
			foreach (var (t, s) in a)
				if (t != null && Object.FindObjectOfType(t) is Component c) c.SendMessage("MsgFromJava", s);
		}

		/// <summary>
		/// Dispose does nothing here; Unity's frees the Java reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		readonly string n;
		public AndroidJavaClass(string className) { n = className; }
		public T GetStatic<T>(string field) =>
			n == "com.unity3d.player.UnityPlayer" && field == "currentActivity" ? (T)(object)new AndroidJavaObject() : default;
	}
}
