// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// Application (editor play mode on Linux), Screen and the simulated Time.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public enum SystemLanguage
	{
		Afrikaans,
		Arabic,
		Basque,
		Belarusian,
		Bulgarian,
		Catalan,
		Chinese,
		Czech,
		Danish,
		Dutch,
		English,
		Estonian,
		Faroese,
		Finnish,
		French,
		German,
		Greek,
		Hebrew,
		Hungarian,
		Icelandic,
		Indonesian,
		Italian,
		Japanese,
		Korean,
		Latvian,
		Lithuanian,
		Norwegian,
		Polish,
		Portuguese,
		Romanian,
		Russian,
		SerboCroatian,
		Slovak,
		Slovenian,
		Spanish,
		Swedish,
		Thai,
		Turkish,
		Ukrainian,
		Vietnamese
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		public static bool isEditor
		{
			get { return true; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxEditor; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static string temporaryCachePath
		{
			get { return EngineHost.dataPath; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static string loadedLevelName { get; internal set; } = string.Empty;

		public static bool isLoadingLevel { get; internal set; }

		// At the end of the frame (at once between frames): the roots not kept go and the builder runs.
		public static void LoadLevel(string name)
		{
			EngineHost.LoadLevel(name);
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("Application.OpenURL: " + url);
		}

		// The start sees EngineHost.QuitRequested and ends the run.
		public static void Quit()
		{
			EngineHost.QuitRequested = true;
		}
	}

	public static class Screen
	{
		public static int width { get; private set; }

		public static int height { get; private set; }

		public static bool fullScreen { get; private set; }

		static Screen()
		{
			Reset();
		}

		internal static void Reset()
		{
			width = 640;
			height = 960;
			fullScreen = false;
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	// Simulated: each frame is 1/50 s; timeScale scales time and deltaTime, not realtimeSinceStartup.
	public static class Time
	{
		internal static double now;
		internal static double fixedNow;
		internal static double realtime;
		internal static float frameDelta;
		internal static bool inFixedStep;

		public static float deltaTime
		{
			get { return inFixedStep ? fixedDeltaTime : frameDelta; }
		}

		public static float fixedDeltaTime
		{
			get { return 0.02f; }
		}

		public static float timeScale { get; set; } = 1f;

		public static float realtimeSinceStartup
		{
			get { return (float)realtime; }
		}

		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			now = fixedNow = realtime = 0;
			frameDelta = 0f;
			inFixedStep = false;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
