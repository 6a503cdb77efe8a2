using System;
using System.IO;
using Quaravel;
using StandIn.Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// What each test sets up inside its sandbox: a fresh data folder (also the working
	// directory, where the editor credentials are read), the engine, and the server stand-in
	// with the build's host pointed at it.
	public static class TestWorld
	{
		public static string Data;
		public static QuaravelStandInServer Server;

		public static void Engine()
		{
			Data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Data);
			string previous = Environment.CurrentDirectory;
			Environment.CurrentDirectory = Data;
			Sandbox.Finished += () => Environment.CurrentDirectory = previous;
			EngineHost.Reset(Data);
		}

		public static QuaravelStandInServer Online()
		{
			Engine();
			Server = new QuaravelStandInServer();
			Server.Start();
			Sandbox.Finished += Server.Stop;
			Start.Program.PointHostAt(Server.BaseUrl);
			return Server;
		}

		public static void Credentials(string login, string password)
		{
			File.WriteAllText(Path.Combine(Data, ".quaravelEditorCredentials"), login + ":" + password.MD5());
		}

		// Runs frames until the Async completes.
		public static T Wait<T>(Async<T> pending, int frames = 500)
		{
			for (int i = 0; i < frames && !pending.IsCompleted; i++)
			{
				EngineHost.Frame();
			}
			Assert.True(pending.IsCompleted, "timed out");
			return pending.Result;
		}

		public static void Wait(Func<bool> condition, int frames = 500)
		{
			for (int i = 0; i < frames && !condition(); i++)
			{
				EngineHost.Frame();
			}
			Assert.True(condition(), "timed out");
		}
	}
}
