// Stands in for Unity's WWW, Resources, TextAsset, Application, SystemInfo and Debug.
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		static readonly HttpClient http = new() { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool done;
		Texture2D tex;
		public string error;
		public byte[] bytes;
		public readonly string url;

		public WWW(string url)
		{
			this.url = url;
			Task.Run(async () => {
				try { bytes = url.StartsWith("file://") ? File.ReadAllBytes(new Uri(url).LocalPath) : await http.GetByteArrayAsync(url); }
				catch (Exception e) { error = e.Message; }
				done = true;
			});
		}

		public bool isDone => done;
		public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
		/// <summary>
		/// The texture here has only a name taken from the URL's last segment and no decoded
		/// pixels, where Unity decodes the downloaded image.
		/// </summary>
		public Texture2D texture => bytes == null ? null : tex ??= new Texture2D { name = url.TrimEnd('/').Split('/')[^1] };
	}

	public sealed class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
	}

	public static class Resources
	{
		public static Object Load(string path, Type type = null)
		{
			// Only .txt and .bytes files become TextAssets here and the type argument is ignored;
			// Unity's Resources.Load also loads other asset kinds.
			foreach (var e in new[] { ".txt", ".bytes" }) {
				var f = Path.Combine(AppContext.BaseDirectory, "Resources", path + e);
				if (File.Exists(f)) return new TextAsset { bytes = File.ReadAllBytes(f), name = Path.GetFileName(path) };
			}
			return null;
		}
	}

	public static class Application
	{
		internal static string Env(string n, string d) { var v = Environment.GetEnvironmentVariable(n); return string.IsNullOrEmpty(v) ? d : v; }
		public static string loadedLevelName { get; internal set; } = "";
		public static void LoadLevel(string name) => Engine.level = name;
		public static void Quit() => Engine.Quit = true;
		public static string persistentDataPath => Directory.CreateDirectory(Env("GUGUPON_DATA", Path.Combine(Directory.GetCurrentDirectory(), "persistent"))).FullName;
		public static string dataPath => Env("GUGUPON_DATAPATH", AppContext.BaseDirectory);
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier => Application.Env("GUGUPON_DEVICE_ID",
			Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant());
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
	}
}
