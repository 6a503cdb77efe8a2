using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

namespace Game.Tests
{
	// Runs a test in a fresh copy of the game's assemblies, so that the engine, the
	// game's singletons and every other static start anew, as in a new process.
	public static class Sandbox
	{
		public static bool Inside;
		public static event Action Finished;

		// Call first in a test: outside, runs the same method in a fresh copy and returns true;
		// inside that copy, returns false so the body runs.
		public static bool Run(object test, [CallerMemberName] string method = null)
		{
			if (Inside)
				return false;
			string dir = Path.GetDirectoryName(typeof(Sandbox).Assembly.Location);
			var context = new Context(dir);
			Assembly tests = context.LoadFromAssemblyPath(typeof(Sandbox).Assembly.Location);
			Type sandbox = tests.GetType(typeof(Sandbox).FullName);
			sandbox.GetField("Inside").SetValue(null, true);
			object copy = Activator.CreateInstance(tests.GetType(test.GetType().FullName));
			try
			{
				copy.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(copy, null);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			finally
			{
				sandbox.GetMethod("Finish").Invoke(null, null);
			}
			return true;
		}

		public static void Finish()
		{
			if (Finished != null)
				Finished();
		}

		class Context : AssemblyLoadContext
		{
			readonly string _dir;

			public Context(string dir)
			{
				_dir = dir;
			}

			protected override Assembly Load(AssemblyName name)
			{
				if (name.Name != "Game" && name.Name != "Start" && name.Name != "Game.Tests")
					return null;
				return LoadFromAssemblyPath(Path.Combine(_dir, name.Name + ".dll"));
			}
		}
	}
}
