/*
 * MarkerCollectionBase is a CollectionBase of markers whose Add, Insert and Remove keep each
 * Marker's editor adornment in step with membership: it is attached on insertion and detached on
 * removal. IMarker values that are not Marker are stored without adornments.
 * MarkerCompareByLineAndColumn orders markers by line, then by column.
 */
using System;
using System.Collections;

using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DX_MarkerEngine
{
	#region MarkerCollectionBase_1

	internal abstract class MarkerCollectionBase : CollectionBase
	{
		/// <summary>
		/// Returns null for any value that is not a Marker.
		/// </summary>
		protected virtual DevExpress.ZenmeRix.Adornments.TextDocumentAdornment GetMarkerDescriptor(IMarker marker)
		{
			Marker currentMarker = marker as Marker;
			if (currentMarker == null)
				return null;

			return currentMarker.GetMarkerDescriptor();
		}


		#region Add/Insert/Remove/Contains


		public virtual int Add(IMarker value)
		{
			Marker marker = value as Marker;
			if (marker != null)
			    marker.AddAdornment();

			return List.Add(value);
		}

		public virtual void Insert(int index, IMarker value)
		{
			Marker marker = value as Marker;
			if (marker != null)
			    marker.AddAdornment();

			List.Insert(index, value);
		}

		public virtual void Remove(IMarker value)
		{
			// Only a contained marker has its adornment removed; passing an absent marker changes
			// nothing.
			if (Contains(value))
			{
				Marker marker = value as Marker;
				if (marker != null)
					marker.RemoveAdornment();

				List.Remove(value);
			}
		}

		public virtual bool Contains(IMarker value)
		{
			return List.Contains(value);
		}

		#endregion Add/Insert/Remove/Contains
	}

	#endregion MarkerCollectionBase_1

	#region MarkerCompareByLineAndColumn_1

	public class MarkerCompareByLineAndColumn : IComparer
	{
		public int Compare(object x, object y)
		{
			IMarker m1 = (IMarker)x;
			IMarker m2 = (IMarker)y;

			if (m1.Line < m2.Line)
				return -1;
			else if (m1.Line > m2.Line)
				return 1;
			else if (m1.Column < m2.Column)
				return -1;
			else if (m1.Column > m2.Column)
				return 1;

			return 0;
		}
	}

	#endregion MarkerCompareByLineAndColumn_1
}
