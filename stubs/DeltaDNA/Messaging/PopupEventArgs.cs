// Stand-in for the DeltaDNA analytics SDK (namespace Quaravel.DeltaDNA as its callers name it): the arguments of an
// in-game message event; no message is ever shown.
using System;

namespace Quaravel.DeltaDNA.Messaging
{
	public class PopupEventArgs : EventArgs
	{
	}
}
