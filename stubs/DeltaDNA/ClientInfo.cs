// Stand-in for the DeltaDNA analytics SDK (namespace Quaravel.DeltaDNA as its callers name it): facts about the
// device, read from the desktop that runs the game.
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Quaravel.DeltaDNA
{
	public static class ClientInfo
	{
		public static string DeviceName { get { return Environment.MachineName; } }
		public static string DeviceModel { get { return RuntimeInformation.OSArchitecture.ToString(); } }
		public static string DeviceType { get { return "PC"; } }
		public static string OperatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static string OperatingSystemVersion { get { return Environment.OSVersion.Version.ToString(); } }
		public static string Manufacturer { get { return null; } }
		public static string LanguageCode { get { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName; } }
		public static string CountryCode { get { return RegionInfo.CurrentRegion.TwoLetterISORegionName; } }

		/// <summary>The local offset from UTC, e.g. "+0100".</summary>
		public static string TimezoneOffset
		{
			get
			{
				TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
				return (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hhmm");
			}
		}
	}
}
