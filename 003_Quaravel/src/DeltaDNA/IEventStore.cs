using System;
using System.Collections.Generic;

namespace Quaravel.DeltaDNA
{
	/// <summary>
	/// Events are pushed to the temporary store and read from the permanent one, so Swap is
	/// required before Read can see newly pushed events.
	/// </summary>
	internal interface IEventStore : IDisposable
	{
		/// <summary>
		/// Pushes an event to the temporary store.
		/// </summary>
		/// <returns><c>True</c> if successful.</returns>
		/// <param name="obj">String.</param>
		bool Push(string obj);

		/// <summary>
		/// Swaps the temporary and permanent stores in an atomic operation.
		/// </summary>
		/// <returns><c>True</c> if successful.</returns>
		bool Swap();

		/// <summary>
		/// Read all events from the permanent store.
		/// </summary>
		/// <returns>List of events.</returns>
		List<string> Read();

		/// <summary>
		/// Clears the permanent store.
		/// </summary>
		void ClearOut();

		/// <summary>
		/// Clears both the temporary and permanent store.
		/// </summary>
		void ClearAll();
	}
}
