// The start: does what the editor's play mode does with the project's scenes and Resources, then
// drives the game with commands read one a line (see Commands).
using System;
using System.IO;
using EVDAFEN;
using Quaravel;
using StandIn.Server;
using UnityEngine;

namespace Start
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			return Run(args, Console.In, Console.Out);
		}

		// Options: --server URL (the online server; without it the server stand-in runs on
		// loopback), --data DIR (PlayerPrefs and caches; default the working directory).
		public static int Run(string[] args, TextReader input, TextWriter output)
		{
			string server = null;
			string data = Directory.GetCurrentDirectory();
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--server" && i + 1 < args.Length)
				{
					server = args[++i];
				}
				else if (args[i] == "--data" && i + 1 < args.Length)
				{
					data = args[++i];
				}
				else
				{
					output.WriteLine("usage: start [--server URL] [--data DIR]");
					return 2;
				}
			}

			using (Session session = new Session(data, server, output))
			{
				session.Commands.Load("Menu");
				string line;
				while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
				{
					if (!session.Commands.Execute(line))
					{
						break;
					}
				}
			}
			return 0;
		}

		// Points the host that the build settings pick at the server, before anything touches
		// QuaravelManager (which builds its Connect from that host).
		public static void PointHostAt(string url)
		{
			Uri uri = new Uri(url);
			HostConfiguration host;
			switch (CustomBuildVariables<IcyTowerClassicCustomBuildVariables>.Instance.TargetServer)
			{
				case QuaravelServer.Test:
					host = HostConfiguration.TestHost;
					break;
				case QuaravelServer.Development:
					host = HostConfiguration.DevelopmentHost;
					break;
				default:
					host = HostConfiguration.ProductionHost;
					break;
			}
			host.Host = uri.Host + ":" + uri.Port;
			host.UriScheme = uri.Scheme;
			host.Port = uri.Port;
		}
	}

	// One run of the game: the engine reset onto the data folder, the server (the stand-in on
	// loopback unless a URL is given, its state kept in the data folder and its URL printed), the
	// scenes and assets registered. Disposing quits the game (OnApplicationQuit, PlayerPrefs saved)
	// and stops the stand-in.
	public sealed class Session : IDisposable
	{
		public QuaravelStandInServer Server { get; private set; }
		public Commands Commands { get; private set; }

		public Session(string dataDir, string serverUrl, TextWriter output)
		{
			EngineHost.Reset(dataDir);
			if (serverUrl == null)
			{
				Server = new QuaravelStandInServer(stateFile: Path.Combine(dataDir, "QuaravelServer.json"));
				Server.Start();
				serverUrl = Server.BaseUrl;
				output.WriteLine("server: " + serverUrl);
			}
			Program.PointHostAt(serverUrl);
			Scenes.Register();
			Commands = new Commands(output);
		}

		public void Dispose()
		{
			EngineHost.Quit();
			if (Server != null)
			{
				Server.Stop();
			}
		}
	}
}
