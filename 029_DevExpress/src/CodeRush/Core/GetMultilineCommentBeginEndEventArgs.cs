/*
 * Event data holding string pairs named as multiline comment begin and end markers, plus a
 * preferred pair.
 */
using System.Collections.Generic;
using System;

namespace DevExpress.CodeRush.Core {
	public class GetMultilineCommentBeginEndEventArgs : EventArgs {
		public IEnumerable<Tuple<string, string>> BeginEndPairs { get; set; }
		public Tuple<string, string> PrefferedBeginEnd { get; set; }
	}
}
