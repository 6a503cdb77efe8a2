/*
 * Lists sharing services and offers a screenshot-share call that returns at once without acting.
 */
using UnityEngine;

namespace EVDAFEN
{
	public static class SharingUtility {

		public enum Service
		{
			Facebook,
			Twitter
		}

		public static void ShareScreenshot(Service pService)
		{
			return; // Disable SharingUtility
		}
	}
}
