/*
 * Carries the SimpleSignupUpgradeResult of an account upgrade, fixed at construction, to marketing
 * event callbacks.
 */
using System;

namespace Quaravel.Marketing
{
	class SimpleSignupUpgradeEventArgs : EventArgs
	{
		private SimpleSignupUpgradeResult _upgradeResult;

        public SimpleSignupUpgradeEventArgs(SimpleSignupUpgradeResult pUpgradeResult)
		{
			_upgradeResult = pUpgradeResult;
		}

		public SimpleSignupUpgradeResult UpgradeResult { get { return _upgradeResult; } }

	}
}
