/*
 * Logging helpers that format a message and send it to Debug.Log tagged with its level, so
 * Warning("x {0}", 5) logs "(WARNING) x 5".
 */
namespace EVDAFEN
{
	using UnityEngine;

	public static class uDebug
	{
		public enum Level
		{
			CRITICAL = 0,
			ERROR = 1,
			WARNING = 2,
			INFO = 3,
			DEBUG = 4,
		}

		public static void SetLevel( Level pLevel )
		{
		}
		
		public static void Warning( string text, params object[] pParam )
		{
			Log( Level.WARNING, text, pParam );
		}

		public static void Info( string text, params object[] pParam )
		{
			Log( Level.INFO, text, pParam );
		}
		
		public static void Error( string text, params object[] pParam )
		{
			Log( Level.ERROR, text, pParam );
		}

		/// <summary>
		/// Both steps use string.Format, so literal braces in text must be doubled.
		/// </summary>
		public static void Log( Level level, string text, params object[] pParameters )
		{
			Debug.Log( string.Format( "({0}) {1}", level, string.Format( text, pParameters )));
		}
    }
}
