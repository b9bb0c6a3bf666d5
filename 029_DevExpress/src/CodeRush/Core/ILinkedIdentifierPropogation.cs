/*
 * Marked obsolete in favor of ILinkedIdentifierPropagation and hidden from editor browsing; its
 * Apply takes a document, an array of ranges and an array of strings.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	[Obsolete("Use DevExpress.CodeRush.Core.ILinkedIdentifierPropagation")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface ILinkedIdentifierPropogation {
		void Apply(TextDocument document, SourceRange[] ranges, string[] text);
	}
}
