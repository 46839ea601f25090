// Stand-in for the Unity engine: UnityEngine.Application, Time, Screen, SystemInfo and other device statics.
using System;
using System.IO;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;

		/// <summary>The data folder; the host sets it through Engine.DataPath.</summary>
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(Engine.DataPath); return Engine.DataPath; }
		}

		/// <summary>
		/// Fixed at "1.0" in this stub, unlike Unity, which gives the version set for the project.
		/// </summary>
		public static string version { get { return "1.0"; } }
		/// <summary>
		/// Always LinuxPlayer here, whatever machine runs it.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Always reports a local network here, unlike Unity, which reflects the device's current
		/// connection.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// Writes a line to standard output instead of opening the address in a browser as Unity
		/// does.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL " + url); Console.Out.Flush(); }

		public static void Quit() { Engine.quitRequested = true; }

		internal static void ForgetLogHandlers()
		{
			logMessageReceived = null;
			logMessageReceivedThreaded = null;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			var threaded = logMessageReceivedThreaded;
			if (threaded != null) threaded(condition, stackTrace, type);
			var main = logMessageReceived;
			if (main != null) main(condition, stackTrace, type);
		}
	}

	public static class Time
	{
		internal static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get { return time; } }
		public static float unscaledDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float realtimeSinceStartup { get { return Engine.RealTime; } }
		public static int frameCount { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height are fixed at 1280 by 720 here, unlike Unity, which reports the real
		/// screen or window size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public static class Handheld
	{
		/// <summary>
		/// Does nothing in this stub.
		/// </summary>
		public static void Vibrate() { }
	}

	public static class SystemInfo
	{
		/// <summary>Stable for one data folder: a SHA-1 of its full path.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (var sha = System.Security.Cryptography.SHA1.Create())
				{
					var hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Path.GetFullPath(Engine.DataPath)));
					return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
				}
			}
		}
	}

	public static class Debug
	{
		static readonly object gate = new object();

		public static void Log(object message) { Write(message, LogType.Log, ""); }
		public static void LogWarning(object message) { Write(message, LogType.Warning, ""); }
		public static void LogError(object message) { Write(message, LogType.Error, Environment.StackTrace); }
		public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.ToString()); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

		static void Write(object message, LogType type, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			lock (gate)
			{
				Console.Error.WriteLine("[log] " + (type == LogType.Log ? "" : type + ": ") + text);
				if (type == LogType.Exception) Console.Error.WriteLine(stackTrace);
				Application.RaiseLog(text, stackTrace, type);
			}
		}
	}
}
