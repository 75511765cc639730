// Stand-in of the engine's services on the Android player: Application, Screen, Time, Input,
// PlayerPrefs, Resources, WWW, Debug and AndroidJavaObject (the Java side, which only prints
// what it is asked to do).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RuntimePlatform { Android, IPhonePlayer }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English, Japanese, Unknown }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public static class Application
	{
		static string dataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");

		/// <summary>
		/// Fixed values, unlike Unity, which reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static string loadedLevelName { get; internal set; }

		public static NetworkReachability internetReachability { get; set; } = NetworkInterface.GetIsNetworkAvailable()
			? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

		public static SystemLanguage systemLanguage
		{
			get
			{
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "ja": return SystemLanguage.Japanese;
					case "en": return SystemLanguage.English;
					default: return SystemLanguage.Unknown;
				}
			}
		}

		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(dataPath); return dataPath; }
			set { dataPath = value; }
		}

		// At the end of the frame.
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }

		// Stands for the browser.
		public static void OpenURL(string url) { Console.WriteLine("[browser] " + url); }

		public static void Quit() { Engine.quit = true; }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed size whatever the window, unlike Unity, which reports the real screen.
		/// </summary>
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
	}

	public static class Time
	{
		/// <summary>
		/// A fixed step per frame, unlike Unity, which measures the time each frame took.
		/// </summary>
		public static float deltaTime { get { return Engine.step; } }
	}

	public static class Input
	{
		internal static int pressFrame = -1;

		public static Vector3 mousePosition { get; set; }

		public static bool GetMouseButtonDown(int button) { return button == 0 && pressFrame == Engine.frame; }
	}

	// Kept as key=value lines in a file under persistentDataPath.
	public static class PlayerPrefs
	{
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Read()
		{
			if (!File.Exists(FilePath)) return new Dictionary<string, string>();
			return File.ReadAllLines(FilePath).Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string value;
			return Read().TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Dictionary<string, string> prefs = Read();
			prefs[key] = value.ToString();
			File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; }
		public override string ToString() { return text; }
	}

	// Finds Resources/<name>.xml beside the game assembly.
	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".xml");
			// Null for any type other than TextAsset and for anything but an .xml file, unlike
			// Unity, which loads any asset type.
			if (systemTypeInstance != typeof(TextAsset) || !File.Exists(file)) return null;
			return new TextAsset(File.ReadAllText(file)) { name = path };
		}

		/// <summary>
		/// An empty body that frees nothing, unlike Unity.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// A real HTTP GET; a coroutine that yields it resumes when it is done.
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<string> request;

		public WWW(string url) { request = client.GetStringAsync(url); }

		public bool isDone { get { return request.IsCompleted; } }
		public string error { get { return request.IsFaulted || request.IsCanceled ? request.Exception?.GetBaseException().Message ?? "canceled" : null; } }
		public string text { get { return request.IsCompletedSuccessfully ? request.Result : null; } }
		/// <summary>
		/// A new Texture on each read, whatever was downloaded.
		/// </summary>
		public Texture texture { get { return new Texture(); } }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	// Stands for the Java side: each call prints [java] Class.method(args).
	public class AndroidJavaObject
	{
		readonly string className;

		/// <summary>
		/// The arguments are ignored and no Java object is made; only the short class name is kept
		/// for printing.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { this.className = className.Substring(className.LastIndexOf('.') + 1); }

		public void Call(string methodName, params object[] args)
		{
			Console.WriteLine("[java] " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
		}
	}
}
