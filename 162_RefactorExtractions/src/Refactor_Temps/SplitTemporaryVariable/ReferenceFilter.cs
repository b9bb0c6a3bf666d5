/*
 * Narrows a list of variable references, and the matching assignments, to those that should take a
 * new name when a temporary is split at the active assignment. The static Execute builds an
 * instance, stores its inputs in fields, runs the private Execute pipeline and clears the fields
 * in a finally block. The pipeline first removes references and assignments outside the code
 * range. It then clears MakeReplacement on references that must keep the old name, sets it again
 * inside qualifying loops, and finally clears it after a completing branch. Both lists passed in
 * are changed in place, by removal and by flag changes.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Temps.SplitTemporaryVariable
{
	public partial class ReferenceFilter
	{
		private SourceRange _CodeRange;
		private ArrayList _ReferenceDescriptions;
		private ArrayList _AssignmentDescriptions;
		private LanguageElement _Declaration;
		private LanguageElement _ActiveAssignment;

		private ReferenceFilter()
		{
		}
		/// <summary>
		/// Returns false with the fields untouched when the range is empty, an argument is null or
		/// either list is empty; the static Execute then skips all filtering.
		/// </summary>
		private bool InitializeVaribles(SourceRange codeRange, LanguageElement declaration, ArrayList assignmentDescriptions, ArrayList referenceDescriptions, LanguageElement activeAssignment)
		{
			if( codeRange.IsEmpty || declaration == null || assignmentDescriptions == null ||
				assignmentDescriptions.Count == 0 || referenceDescriptions == null ||
				referenceDescriptions.Count == 0 || activeAssignment == null )
				return false;

			_CodeRange              = codeRange;
			_Declaration            = declaration;
			_AssignmentDescriptions = assignmentDescriptions;
			_ReferenceDescriptions  = referenceDescriptions;
			_ActiveAssignment       = activeAssignment;
			return true;
		}

		/// <summary>
		/// Runs from the finally block in the static Execute, so the fields are released after an
		/// early return or an exception as well.
		/// </summary>
		private void FinalizeVaribles()
		{
			_CodeRange              = SourceRange.Empty;
			_Declaration            = null;
			_AssignmentDescriptions = null;
			_ReferenceDescriptions  = null;
			_ActiveAssignment       = null;
		}
		/// <summary>
		/// Walks backward so RemoveAt does not shift entries not yet visited. Entries that are not
		/// ReferenceDescription, or have a null Reference, stay in the list. A reference stays only
		/// if its whole range lies inside _CodeRange.
		/// </summary>
		private void RemoveNotCodeReferencesFromCollection()
		{
			for( int i = _ReferenceDescriptions.Count - 1; i >= 0; i-- )
			{
				ReferenceDescription description = _ReferenceDescriptions[i] as ReferenceDescription;
				if( description != null && description.Reference != null )
				{
					SourceRange rangeOfReference = description.Reference.Range;
					if( ! _CodeRange.Contains(rangeOfReference) )
					{
						_ReferenceDescriptions.RemoveAt(i);
					}
				}
			}
		}
		/// <summary>
		/// Same backward removal as for references, applied to assignments whose range is not fully
		/// inside _CodeRange.
		/// </summary>
		private void RemoveNotCodeAssignmentsFromCollection()
		{
			for( int i = _AssignmentDescriptions.Count - 1; i >= 0; i-- )
			{
				AssignmentDescription description = _AssignmentDescriptions[i] as AssignmentDescription;
				if( description != null && description.Assignment != null )
				{
					LanguageElement assignment = description.Assignment;
					if( ! _CodeRange.Contains(assignment.Range) )
					{
						_AssignmentDescriptions.RemoveAt(i);
					}
				}
			}
		}
		/// <summary>
		/// Only clears flags and never sets them. A reference starting exactly at point is left as
		/// it is; only those starting strictly before it are cleared. An empty point does nothing.
		/// </summary>
		private void DisableReferencesAbovePoint(SourcePoint point)
		{
			if( point.IsEmpty )
				return;

			for( int i = 0; i < _ReferenceDescriptions.Count; i++ )
			{
				ReferenceDescription description = _ReferenceDescriptions[i] as ReferenceDescription;
				if( (description != null) && (description.Reference != null) &&
					(description.Reference.Range.Start < point) )
				{
						description.MakeReplacement = false;
				}
			}
		}
		private void FilterReferencesAboveAciveAssignment()
		{
			DisableReferencesAbovePoint(_ActiveAssignment.Range.Start);
		}
		/// <summary>
		/// Clears the flag on references that InformationUtils places in the expression of the
		/// assignment that parents the active assignment.
		/// </summary>
		private void FilterReferencesInActiveAssignmentExpression()
		{
			if( _ActiveAssignment == null )
				return;

			DisableReferencesInAssignmentExpression(_ActiveAssignment, _ReferenceDescriptions);
		}
		/// <summary>
		/// Hands the active assignment, the declaration and both lists to ConditionFilter, which
		/// may change the flags on the shared descriptions.
		/// </summary>
		private void FilterConditionReferences()
		{
			bool isAssignmetCase = true;
			ConditionFilter.Execute(_ActiveAssignment, _Declaration,
				_AssignmentDescriptions, _ReferenceDescriptions,
				out isAssignmetCase);
		}
		/// <summary>
		/// Sets MakeReplacement to true for every reference inside the loop's range; a null loop
		/// changes nothing.
		/// </summary>
		private void FilterLoopReferences(LanguageElement parentLoop)
		{
			if( parentLoop == null )
				return;

			SourceRange loopRange = parentLoop.Range;
			FilterReferencesInRange(_ReferenceDescriptions, loopRange, true);
		}
		/// <summary>
		/// Returns the span from the start of the first detail to the end of the last one, or
		/// SourceRange.Empty when the element or either detail is null.
		/// </summary>
		private SourceRange GetDetailsRange(LanguageElement element)
		{
			SourceRange range = SourceRange.Empty;
			if( element == null )
				return range;

			LanguageElement start = element.FirstDetail;
			LanguageElement end   = element.LastDetail;
			if( start == null || end == null )
				return range;

			return new SourceRange(start.Range.Start, end.Range.End);
		}
		/// <summary>
		/// A reference that is still marked, is reported as assigned and sits in a loop not
		/// enclosing the declaration marks every reference in that loop. The loop rereads Count and
		/// flags on each pass. Entries further on that this sets to true are then examined in turn.
		/// </summary>
		private void FilterNotActiveLoopReferences()
		{
			for( int i = 0; i < _ReferenceDescriptions.Count; i++ )
			{
				ReferenceDescription description = _ReferenceDescriptions[i] as ReferenceDescription;
				if( ( description != null) && ( description.Reference != null ) && description.MakeReplacement )
				{
					if( InformationUtils.ElementIsAssigned(description.Reference) )
					{
						LanguageElement parentLoop = InformationUtils.GetParentLoop(description.Reference);
						if( parentLoop != null )
						{
							SourceRange loopRange = parentLoop.Range;
							if( loopRange.IsEmpty || ( ! loopRange.Contains(_Declaration.Range) ) )
							{
								FilterReferencesInRange(_ReferenceDescriptions, loopRange, true);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Nothing changes when the loop reported for the active assignment's parent encloses the
		/// declaration. Otherwise every reference in that loop is marked.
		/// </summary>
		private void FilterActiveLoopReferences()
		{
			LanguageElement lastParent = null;
			InformationUtils.GetLastLoopParent(_ActiveAssignment.Parent, ref lastParent);
			if( lastParent == null )
				return;

			SourceRange loopRange = lastParent.Range;
			if( ! loopRange.IsEmpty )
			{
				if( loopRange.Contains(_Declaration.Range) )
					return;
			}
			FilterLoopReferences(lastParent);
		}
		/// <summary>
		/// True only for an If or Try whose next code sibling reports CompletesPrevious.
		/// </summary>
		private bool HasParallelBranch(LanguageElement element)
		{
			if( element == null )
				return false;

			if( !( (element is If) || (element is Try) ) )
				return false;

			if( (element.NextCodeSibling != null) && element.NextCodeSibling.CompletesPrevious )
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Unmarked and null entries are ignored. Example: with the element at 10–20, its sibling
		/// at 21–30 and marked references at 12 and 25, the result is true. Another marked
		/// reference at 40 makes it false.
		/// </summary>
		private bool AllReferencesInBranches(LanguageElement element, ArrayList referenceDescriptions)
		{
			if( element == null || element.NextCodeSibling == null )
				return false;

			if( referenceDescriptions == null || referenceDescriptions.Count == 0 )
				return false;

			SourceRange rangeOfCurrentCodeElement   = element.Range;
			SourceRange rangeOfNexrtCodeElement     = element.NextCodeSibling.Range;

			// i holds the count fixed; j is the index.
			for( int i = referenceDescriptions.Count, j = 0; j< i; j++ )
			{
				ReferenceDescription description = referenceDescriptions[j] as ReferenceDescription;
				if( description != null && description.MakeReplacement && (description.Reference != null) )
				{
					SourceRange rangeOfReference = description.Reference.Range;
					if( !rangeOfCurrentCodeElement.Contains(rangeOfReference) &&
						!rangeOfNexrtCodeElement.Contains(rangeOfReference))
					{
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Removes from the list every reference whose range lies inside range, walking backward so
		/// indices stay valid.
		/// </summary>
		private void ReplaceReferenceFromRange(SourceRange range, ArrayList referenceDescriptions)
		{
			if( referenceDescriptions == null || referenceDescriptions.Count == 0 )
				return;

			for( int i = referenceDescriptions.Count - 1; i >= 0; i-- )
			{
				ReferenceDescription description = referenceDescriptions[i] as ReferenceDescription;
				if( description != null && description.Reference != null )
				{
					SourceRange rangeOfReference = description.Reference.Range;
					if( range.Contains(rangeOfReference) )
					{
						referenceDescriptions.RemoveAt(i);
					}
				}
			}
		}
		private void ReplaceReferencesFromParallelBranche(LanguageElement element, ArrayList tmpReferences)
		{
			if( element == null || element.NextCodeSibling == null )
				return;

			SourceRange rangeOfNexrtCodeElement = element.NextCodeSibling.Range;
			ReplaceReferenceFromRange(rangeOfNexrtCodeElement, tmpReferences);
		}
		/// <summary>
		/// Climbs from the statement parenting start up to the enclosing method or accessor. At
		/// each If or Try with a completing sibling, it drops the references inside that sibling.
		/// </summary>
		private void ReplaceReferencesFromParallelBranches(LanguageElement start, ArrayList referenceDescriptions)
		{
			LanguageElement tmpParent = start.GetParentParentingStatement();
			while( true )
			{
				if( (tmpParent == null) || (tmpParent is Method) || (tmpParent is Accessor) )
				{
					break;
				}
				if( HasParallelBranch(tmpParent) )
				{
					ReplaceReferencesFromParallelBranche(tmpParent, referenceDescriptions);
				}
				tmpParent = tmpParent.Parent;
			}
		}
		/// <summary>
		/// Works on a new ArrayList so the caller's list keeps its entries. After sibling
		/// references are dropped, it climbs again and returns the completing sibling of the first
		/// If or Try that holds every remaining marked reference. It returns null if none is found
		/// before the method or accessor.
		/// </summary>
		private LanguageElement GetLastComplitingSiblingElement(LanguageElement start, ArrayList referenceDescriptions)
		{
			if( start == null || referenceDescriptions == null || referenceDescriptions.Count == 0 )
				return null;

			ArrayList tmpReferences = new ArrayList();
			tmpReferences.AddRange(referenceDescriptions);
			ReplaceReferencesFromParallelBranches(start, tmpReferences);

			LanguageElement tmpParent = start.GetParentParentingStatement();
			while( true )
			{
				if( (tmpParent == null) || (tmpParent is Method) || (tmpParent is Accessor) )
				{
					break;
				}
				if( HasParallelBranch(tmpParent) )
				{
					if( AllReferencesInBranches(tmpParent, tmpReferences) )
					{
						return tmpParent.NextCodeSibling;
					}
				}
				tmpParent = tmpParent.Parent;
			}
			return null;
		}
		/// <summary>
		/// Clears the flag on every reference from the start of that sibling to the end of
		/// _CodeRange. The references in and after the other branch keep the old name.
		/// </summary>
		private void FilterReferencesAfterLastComplitingSibling(LanguageElement start, ArrayList referenceDescriptions)
		{
			LanguageElement rangeElementStart = GetLastComplitingSiblingElement(start, referenceDescriptions);
			if( rangeElementStart == null )
				return;

			SourceRange rangeToFilter = new SourceRange(rangeElementStart.Range.Start, _CodeRange.End);
			FilterReferencesInRange(referenceDescriptions, rangeToFilter, false);
		}
		/// <summary>
		/// Order matters. Range pruning comes first so later steps see only in-range entries. The
		/// loop steps run after the clearing steps, so they can set flags those steps cleared. The
		/// completing-branch step runs last, so it can clear flags the loop steps set.
		/// </summary>
		private void Execute()
		{
			RemoveNotCodeReferencesFromCollection();
			RemoveNotCodeAssignmentsFromCollection();

			if( _ActiveAssignment == null )
				return;

			FilterReferencesAboveAciveAssignment();
			FilterConditionReferences();
			FilterReferencesInActiveAssignmentExpression();
			FilterReferencesInParentMethodCall(_ActiveAssignment, _ReferenceDescriptions);
			FilterActiveLoopReferences();
			FilterNotActiveLoopReferences();
			FilterReferencesAfterLastComplitingSibling(_ActiveAssignment, _ReferenceDescriptions);
		}
		/// <summary>
		/// Sets the flag to makeReplacement for each reference fully inside range. It does nothing
		/// for a null or empty list or a range equal to SourceRange.Empty.
		/// </summary>
		public static void FilterReferencesInRange(ArrayList referenceDescriptions, SourceRange range, bool makeReplacement)
		{
			if( referenceDescriptions == null || referenceDescriptions.Count == 0 || range == SourceRange.Empty )
				return;

			for( int i = 0; i < referenceDescriptions.Count; i++ )
			{
				ReferenceDescription description = referenceDescriptions[i] as ReferenceDescription;
				if( (description != null) && (description.Reference != null) && range.Contains(description.Reference.Range) )
				{
					description.MakeReplacement = makeReplacement;
				}
			}
		}
		/// <summary>
		/// Where the element stands in the arguments of a call, the references elsewhere in that
		/// call keep the old name: the call reads them together with the value the element assigns.
		/// </summary>
		public static void FilterReferencesInParentMethodCall(LanguageElement element, ArrayList referenceDescriptions)
		{
			if( element == null || referenceDescriptions == null )
				return;
			// An enclosing call expression is preferred; a call statement is the fallback. The
			// element itself is never cleared.
			LanguageElement call = element.GetParent(LanguageElementType.MethodCallExpression);
			if( call == null )
				call = element.GetParent(LanguageElementType.MethodCall);
			if( call == null )
				return;
			for( int i = 0; i < referenceDescriptions.Count; i++ )
			{
				ReferenceDescription description = referenceDescriptions[i] as ReferenceDescription;
				if( description != null && description.Reference != null && description.Reference != element && call.Range.Contains(description.Reference.Range) )
					description.MakeReplacement = false;
			}
		}
		/// <summary>
		/// Each entry must be a non-null ReferenceDescription: the direct cast throws
		/// InvalidCastException for other types, and a null entry fails at description.Reference.
		/// </summary>
		public static void DisableReferencesInAssignmentExpression(LanguageElement element, ArrayList referenceDescriptions)
		{
			if( element == null || referenceDescriptions == null )
				return;

			LanguageElement parentAssignment = InformationUtils.GetParentAssignment(element);
			if( parentAssignment == null )
				return;

			for( int i = 0; i < referenceDescriptions.Count; i++ )
			{
				ReferenceDescription description = (ReferenceDescription)referenceDescriptions[i];
				if( InformationUtils.ElementInAssignmentExpression(parentAssignment, description.Reference) )
				{
					description.MakeReplacement = false;
				}
			}
		}
		/// <summary>
		/// Returns silently when initialization rejects the input; otherwise the flags and contents
		/// of both lists are changed in place.
		/// </summary>
		public static void Execute(SourceRange codeRange, LanguageElement declaration,
			ArrayList assignmentDescriptions, ArrayList referenceDescriptions,
			LanguageElement activeAssignment)
		{
			ReferenceFilter filter   = new ReferenceFilter();
			try
			{
				if( ! filter.InitializeVaribles(codeRange, declaration, assignmentDescriptions, referenceDescriptions, activeAssignment) )
					return;

				filter.Execute();
			}
			finally
			{
				filter.FinalizeVaribles();
			}
		}
	}
}
