/*
 * Pairs a key with a sequence so grouped lists, such as the info screen's titled groups, can be
 * bound as IGrouping. The sequence is stored by reference and enumerated on demand; a null
 * sequence throws, a null key is accepted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EventApp.Core
{
	public class Grouping<TKey, TElement> : IGrouping<TKey, TElement>
	{
		readonly TKey key;
		readonly IEnumerable<TElement> values;

		public Grouping(TKey key, IEnumerable<TElement> values)
		{
			if (values == null)
				throw new ArgumentNullException("values");

			this.key = key;
			this.values = values;
		}

		public IEnumerable<TElement> Values
		{
			get { return values; }
		}

		public TKey Key
		{
			get { return key; }
		}

		public IEnumerator<TElement> GetEnumerator()
		{
			return values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
