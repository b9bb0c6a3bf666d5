/*
 * Carries one marker in a read-only field set at construction.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class MarkerEventArgs : EventArgs
	{
		public readonly IMarker Marker;
		public MarkerEventArgs(IMarker marker)
		{
			Marker = marker;
		}
	}
}
