/*
 * Declares bit flags that can be combined to choose which documents to gather.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	[Flags]
	public enum GetDocumentFlags {
		SolutionFiles = (1 << 0),
		CurrentProjectFiles = (1 << 1),
		MiscellaneousFiles = (1 << 2),
		OnlyTextDocuments = (1 << 3),
		/// <summary>
		/// Bits 0 and 2 give the value 5; CurrentProjectFiles is not part of it.
		/// </summary>
		AllDocuments = SolutionFiles | MiscellaneousFiles,
		/// <summary>
		/// Adding bit 3 gives the value 13.
		/// </summary>
		AllTextDocuments = AllDocuments | OnlyTextDocuments
	}
}
#pragma warning restore 1591
