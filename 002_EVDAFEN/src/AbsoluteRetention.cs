/*
 * Logs an analytics event at most once per day number, counted from the install date. The install
 * date, install version and last reported day are kept in persistent storage. TryMeasure decides
 * whether an event is due and reads those keys through the private properties. The InstallDate and
 * InstallVersion getters write their keys on first read, and the LastReportedDay setter saves
 * after each report.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EVDAFEN;

public static class AbsoluteRetention {

	// Logs the retention event once per day since the install date.
	public static bool TryMeasure() {
		bool shouldMeasure = false;
		int currentDay = 0;
		// With no stored install date the call counts as the first run, so day stays 0 and the
		// event is due.
		if (EVDAFEN.qualeVex.Storage.persistent.Has(storage_installdate) == false) {
			shouldMeasure = true;
		}
		else {
			currentDay = GetDaysFromInstallDate(DateTime.Now);
			// LastReportedDay reads 0 when unset, so day 0 is logged only on the first-run path;
			// after that an event needs a day past the last one reported.
			shouldMeasure = currentDay > LastReportedDay;
		}
		
		// The return value says whether an event was due, even when the metrics backend lacks
		// event parameters and nothing is logged or stored.
		if (shouldMeasure && MetricsManager.Instance.SupportsEventParameters) {
			Dictionary<string, string>parameters = new Dictionary<string, string>();
			parameters.Add("install_date", InstallDate.ToShortDateString());
			parameters.Add("install_version", InstallVersion);
			parameters.Add("day", currentDay.ToString());
			MetricsManager.Instance.LogEvent("AbsoluteRetention", parameters);
			LastReportedDay = currentDay;
			Debug.Log("Logging Absolute Retention: install_date: " + InstallDate.ToShortDateString() + ", install_version: " + InstallVersion + ", day: " + currentDay);
		}
		return shouldMeasure;
	}
	
	private static int GetDaysFromInstallDate(DateTime date) {
		// Both dates become whole days since the epoch by truncation before subtracting. For
		// example, an install at midnight of epoch day 19000 and a call at 15:00 two days later
		// give 19002 - 19000 = 2.
		int currentEpochDay = (int)(date - DateTimeExtensions.UnixEpoch).TotalDays;
		int firstEpochDay = (int)(InstallDate - DateTimeExtensions.UnixEpoch).TotalDays;
		return currentEpochDay - firstEpochDay;
	}
	
	private static DateTime InstallDate {
		get {
			if (EVDAFEN.qualeVex.Storage.persistent.Has(storage_installdate) == false) {
				// The date is stored as a short date string, so the parsed value has no time of
				// day and day counting starts from that midnight.
				EVDAFEN.qualeVex.Storage.persistent.Set(storage_installdate, DateTime.Now.ToShortDateString(), true);
				EVDAFEN.qualeVex.Storage.persistent.Save();
			}
			return DateTime.Parse(EVDAFEN.qualeVex.Storage.persistent.GetString(storage_installdate));
		}
	}
	
	private static string InstallVersion {
		get {
			if (EVDAFEN.qualeVex.Storage.persistent.Has(storage_installversion) == false) {
				EVDAFEN.qualeVex.Storage.persistent.Set(storage_installversion, BuildVersion.Version.ToString(false), true);
				EVDAFEN.qualeVex.Storage.persistent.Save();
			}
			return EVDAFEN.qualeVex.Storage.persistent.GetString(storage_installversion);
		}
	}
	
	private static int LastReportedDay {
		get {
			if (EVDAFEN.qualeVex.Storage.persistent.Has(storage_lastreportedday) == false) {
				return 0;
			}
			return EVDAFEN.qualeVex.Storage.persistent.GetInt(storage_lastreportedday);
		}
		set {
			EVDAFEN.qualeVex.Storage.persistent.Set(storage_lastreportedday, value, true);
			EVDAFEN.qualeVex.Storage.persistent.Save();
		}
	}
	
#region Storage
    private const string storage_installdate = "ar.install_date";
    private const string storage_installversion = "ar.install_version";
    private const string storage_lastreportedday = "ar.last_reported_day";
#endregion
}
