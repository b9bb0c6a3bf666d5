/*
 * Declares sort and grouping choices for references and the outcomes a show-references request can
 * report: success, no references, failure, no change, or waiting for the show-references command.
 */
using CR_CodeIssueUI;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace CR_References
{
	public enum SortOption
	{
		Alphabetically,
		ByReferenceCount
	}

	public enum ShowReferencesResult
	{
		Success,
		NoReferences,
		Failure,
		NoChange,
		WaitingForShowReferencesCommand
	}

  public enum GroupingOption
  {
    ByUsage,
    ByLocation
  }
}
