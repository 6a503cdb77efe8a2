/*
 * Collects event parameters into a dictionary through chained AddParam calls. Nested
 * ProductBuilder or EventBuilder values are turned into their dictionaries first.
 */
using System.Collections.Generic;

namespace Quaravel.DeltaDNA
{
	internal class EventBuilder
	{
		private Dictionary<string, object> dict = new Dictionary<string, object>();

		public EventBuilder()
		{
		}

		public EventBuilder AddParam(string key, object value)
		{
            // Null values are skipped, so a missing field leaves its key out instead of storing
            // null.
            if (value == null)
                return this;

			if (value.GetType() == typeof(ProductBuilder))
			{
				var builder = value as ProductBuilder;
				value = builder.ToDictionary();
			}
			else if (value.GetType() == typeof(EventBuilder))
			{
				var builder = value as EventBuilder;
				value = builder.ToDictionary();
			}
			
			// Dictionary.Add throws on a repeated key, so each key can be added once per builder.
			dict.Add(key, value);
			return this;
		}

		public Dictionary<string, object> ToDictionary()
		{
			return dict;
		}
	}
}
