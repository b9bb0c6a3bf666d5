using System;
using System.Collections;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Defines a read-only collection of SmartTagItem objects.
	/// </summary>
	public class ReadOnlySmartTagItemCollection : ReadOnlyCollectionBase
	{
		/// <summary>
		/// Initializes a new instance of the ReadOnlySmartTagItemCollection class.
		/// </summary>
		/// <param name="items">SmartTagItemCollection. Specifies the collection of SmartTagItem objects to use.</param>
		public ReadOnlySmartTagItemCollection(SmartTagItemCollection items)
		{
			// Copies the item references once, so items added to the source collection afterwards
			// do not show up here. A null source throws.
			InnerList.AddRange(items);
		}

		/// <summary>
		/// Provides access to a particular item in the collection.
		/// </summary>
		/// <param name="index">Integer. Specifies the index of the item to get.</param>
		public SmartTagItem this[Int32 index]
		{
			get
			{
				return ((SmartTagItem)InnerList[index]);
			}
		}
	}
}
