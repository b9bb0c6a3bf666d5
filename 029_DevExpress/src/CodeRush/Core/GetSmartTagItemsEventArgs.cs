using System;
using System.Collections;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Event arguments for the SmartTags.GetItems event.
    /// </summary>
    public class GetSmartTagItemsEventArgs : EventArgs
    {
        private bool _BreakOnFirstAvailable;
        private ArrayList _Items;

        /// <summary>
        /// Initializes a new instance of the GetSmartTagItemsEventArgs class.
        /// </summary>
        public GetSmartTagItemsEventArgs()
            : this(false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the GetSmartTagItemsEventArgs class.
        /// </summary>
        /// <param name="breakOnFirstAvailable">Boolean. Specifies the value to use to configure the GetSmartTagItemsEventArgs.BreakOnFirstAvailable property.</param>
		public GetSmartTagItemsEventArgs(bool breakOnFirstAvailable)
		{
			_Items = new ArrayList();
			_BreakOnFirstAvailable = breakOnFirstAvailable;
		}

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="item">ISmartTagItem. Specifies the item to add.</param>
		public int Add(ISmartTagItem item)
		{
			// Returns the index where the item was stored. Null and duplicate items are accepted.
			return _Items.Add(item);
		}

        /// <summary>
        /// Adds a range of items to the collection.
        /// </summary>
        /// <param name="items">ISmartTagItem array. Specifies the collection of items to add.</param>
		public void AddRange(ISmartTagItem[] items)
		{
			// A null array throws ArgumentNullException. Null elements are added as they are, in
			// array order.
			_Items.AddRange(items);
		}



        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        /// <param name="item">ISmartTagItem. Specifies the item to remove.</param>
		public void Remove(ISmartTagItem item)
		{
			// Removes only the first occurrence. An item that is not present is ignored without
			// error.
			_Items.Remove(item);
		}

        /// <summary>
        /// Removes an item at the specified index from the collection.
        /// </summary>
        /// <param name="index">Integer. Specifies the index of the item to remove.</param>
		public void RemoveAt(int index)
		{
			// Throws ArgumentOutOfRangeException unless index is between zero and Count minus one.
			_Items.RemoveAt(index);
		}

        /// <summary>
        /// Gets or sets whether to return only the first available item.
        /// </summary>
        /// <value>Boolean</value>
		public bool BreakOnFirstAvailable
		{
			get
			{
				return _BreakOnFirstAvailable;
			}
			set
			{
				_BreakOnFirstAvailable = value;
			}
		}

        /// <summary>
        /// Gets all the items placed in to the event arguments.
        /// </summary>
        /// <value>ISmartTagItem array</value>
		public ISmartTagItem[] Items
		{
			get
			{
				// Builds a new array on every read, so changing the returned array never changes
				// the stored items.
				return (ISmartTagItem[])_Items.ToArray(typeof(ISmartTagItem));
			}
		}

        /// <summary>
        /// Gets the total number of items to be returned.
        /// </summary>
        /// <value>Integer</value>
		public int Count
		{
			get
			{
				return _Items.Count;
			}
		}

        /// <summary>
        /// Indexer
        /// </summary>
        /// <value>ISmartTagItem</value>
		public ISmartTagItem this[int index]
		{
			get
			{
				return (ISmartTagItem)_Items[index];
			}
		}
    }
}
