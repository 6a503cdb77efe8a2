// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// Debug: the editor console is standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// The editor runs as a development build.
		public static bool isDebugBuild
		{
			get { return true; }
		}

		public static void Log(object message)
		{
			Write(string.Empty, message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message);
		}

		public static void LogError(object message)
		{
			Write("Error: ", message);
		}

		public static void LogException(Exception exception)
		{
			Write("Exception: ", exception);
		}

		static void Write(string level, object message)
		{
			Console.WriteLine(level + (message == null ? "Null" : message.ToString()));
		}
	}
}
