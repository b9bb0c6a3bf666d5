/*
 * Gives handlers a dynamic list collection through Lists.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
	public class GetDynamicListsEventArgs : EventArgs
	{
		private DynamicListCollection _DynamicLists;
		public GetDynamicListsEventArgs()
		{
			ClearValues();
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual void ClearValues()
		{
			// Empties any old collection, which also empties it for anyone still holding it, then
			// replaces it, so Lists is never null after construction.
			if (_DynamicLists != null)
				_DynamicLists.Clear();
			_DynamicLists = new DynamicListCollection();
		}

		public DynamicListCollection Lists { get { return _DynamicLists; } }
	}
}
