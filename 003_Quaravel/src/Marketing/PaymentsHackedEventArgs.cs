/*
 * Carries a description of detected payment tampering, fixed at construction, to marketing event
 * callbacks.
 */
using System;

namespace Quaravel.Marketing
{
	class PaymentsHackedEventArgs : EventArgs
	{
		private string _hackedDescription;

        public PaymentsHackedEventArgs(string pHackedDescription)
		{
			_hackedDescription = pHackedDescription;
		}

		public string HackedDescription { get { return _hackedDescription; } }

	}
}
