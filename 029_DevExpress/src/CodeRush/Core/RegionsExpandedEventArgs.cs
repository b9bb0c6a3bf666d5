/*
 * Exposes the source ranges of regions reported as expanded. The enumerable is kept exactly as
 * passed, and only this assembly can construct the type.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public class RegionsExpandedEventArgs : EventArgs {
		private IEnumerable<SourceRange> _Ranges;

		internal RegionsExpandedEventArgs(IEnumerable<SourceRange> ranges) {
			_Ranges = ranges;
		}

		public IEnumerable<SourceRange> Ranges
		{ get { return _Ranges; } }
	}
}
