/*
 * Collects the writes to one variable and decides which of them may start a new, separately
 * declared variable. GetInitialAssignments gathers the assignments that
 * CodeRush.Refactoring.CollectAssignments finds, adds out-argument expressions over the
 * references, sorts them by position and can drop those that InformationUtils.IsReassignment
 * flags. DefineAssignmentDescriptions wraps each one as an AssignmentDescription and sets its
 * UseAsSplitPoint through two filters. Both public entry points create an instance and must call
 * Initialize first, since every step reads the fields it sets. Those fields are static, so each
 * call replaces the values left by the previous one.
 */
using System;
using System.Collections;


using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Temps.SplitTemporaryVariable
{
    public class AssignmentQualifier
    {
        #region Static Members

        /// <summary>
        /// The declaration element: the first assignment window begins at its end, and it never
        /// counts as a prior assignment in a different loop.
        /// </summary>
        private static LanguageElement _Declaration;
        private static LanguageElement _ActiveMember;
        /// <summary>
        /// Descriptions in source order, built by DefineAssignmentDescriptions and updated in place
        /// by both filters.
        /// </summary>
        private static ArrayList _AssignmentDescriptions;
        /// <summary>
        /// References to the variable, read by the window, loop and reassignment checks.
        /// </summary>
        private static ArrayList _References;
        //-------------------------------------------------
        private AssignmentQualifier()
        { }
        //-------------------------------------------------
        private bool Initialize(LanguageElement member,
                                LanguageElement declaration,
                                ArrayList references)
        {
            // Any null argument stops the pipeline, and the public methods then return a new empty
            // list.
            if (member     == null ||
                declaration == null ||
                references == null)
                return false;

            _ActiveMember = member;
            _Declaration = declaration;
            _References = references;
            return true;
        }
        //-------------------------------------------------
        private ArrayList CollectArgumentDirections(ArrayList references)
        {
            // An out argument is treated as an assignment, so each reference passed with out adds
            // its ArgumentDirectionExpression; ref arguments and plain reads add nothing. Null or
            // empty input gives an empty list.
            ArrayList results = new ArrayList();

            if (references == null ||
                references.Count == 0)
                return results;

            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement reference = references[i] as LanguageElement;

                if (reference != null)
                {
                    ArgumentDirectionExpression argDirect =
                        reference.GetParent(LanguageElementType.ArgumentDirectionExpression) as ArgumentDirectionExpression;

                    if (argDirect != null &&
                        argDirect.Direction == ArgumentDirection.Out)
                        results.Add(argDirect);
                }
            }
            return results;
        }
        //-------------------------------------------------
        private ArrayList GetPreviousReferences(SourceRange range)
        {
            // Returns the references inside range that are reads, in list order; a reference that
            // is itself assigned does not count, so a window holding only writes gives an empty
            // list.
            ArrayList results = new ArrayList();
            if (_References != null &&
                _References.Count > 0)
            {
                for (int i = 0; i < _References.Count; i++)
                {
                    LanguageElement reference = _References[i] as LanguageElement;

                    if (range.Contains(reference.Range) &&
                        !InformationUtils.ElementIsAssigned(reference))
                        results.Add(reference);
                }
            }
            return results;
        }
        //-------------------------------------------------
        private bool InDifferentLoops(LanguageElement priorAssignment,
                                      LanguageElement currentAssignment)
        {
            // Returns true only when the prior assignment sits in a valid loop whose body
            // references the variable and the current assignment is outside every loop or in a
            // different valid loop. A null, the declaration or the same element as both arguments
            // never qualifies.
            if (priorAssignment   == null ||
                currentAssignment == null ||
                priorAssignment   == _Declaration ||
                priorAssignment   == currentAssignment)
                return false;
            else
            {
                LanguageElement priorLoop = InformationUtils.GetParentLoop(priorAssignment);
                LanguageElement curLoop   = InformationUtils.GetParentLoop(currentAssignment);

                // When the prior assignment is in a loop and the current one is in none, the
                // answer depends only on whether that loop references the variable.
                if (InformationUtils.IsValidLoop(priorLoop) && curLoop == null)
                    return InformationUtils.HasReferencesInDetails(priorLoop, _References);

                // From here both must be valid loops; a current assignment in a loop that fails
                // IsValidLoop gives false.
                if (!InformationUtils.IsValidLoop(priorLoop) ||
                    !InformationUtils.IsValidLoop(curLoop))
                    return false;

                if (priorLoop == curLoop || !InformationUtils.HasReferencesInDetails(priorLoop, _References))
                    return false;

                return true;
            }
        }
        //-------------------------------------------------
        private LanguageElement GetFirstReference(SourceRange range)
        {
            // Returns the first reference, in list order, whose range lies within range; an empty
            // range or no reference list gives null.
            if (range == SourceRange.Empty || _References == null)
                return null;

            for (int i = 0; i < _References.Count; i++)
            {
                LanguageElement reference = _References[i] as LanguageElement;

                if (reference != null && range.Contains(reference.Range))
                    return reference;
            }
            return null;
        }
        //-------------------------------------------------
        private bool LoopHasFirstAssignment(LanguageElement loop)
        {
            // No loop, or a loop that encloses the declaration, places no restriction, so both
            // report true.
            if (loop == null)
                return true;

            if (_Declaration != null)
                if (loop.Range.Contains(_Declaration.Range))
                    return true;

            // Example: in a loop whose first reference is a read, firstReference is not assigned
            // and the result is false; a loop that begins with x = ... or has no references gives
            // true.
            LanguageElement firstReference = GetFirstReference(loop.Range);

            if (firstReference == null || InformationUtils.ElementIsAssigned(firstReference))
                return true;
            return false;
        }
        //-------------------------------------------------
        private void FilterFreeAssignments()
        {
            // Each assignment is checked against the window from the end of the previous
            // assignment, or of the declaration for the first, to its own start.
            if (_AssignmentDescriptions == null ||
                _AssignmentDescriptions.Count == 0)
                return;

            SourcePoint curStartPos = _Declaration.Range.End;
            SourcePoint curEndPos   = _Declaration.Range.End;
            LanguageElement priorAssignment = _Declaration;

            for (int i = 0; i < _AssignmentDescriptions.Count; i++)
            {
                AssignmentDescription ad = (AssignmentDescription)_AssignmentDescriptions[i];
                LanguageElement curAssignment = ad.Assignment;
                
                curEndPos = curAssignment.Range.Start;

                ArrayList res = GetPreviousReferences(new SourceRange(curStartPos, curEndPos));

                // The flag is recomputed, not only cleared: true when a read lies in the window,
                // when InDifferentLoops holds, or when
                // InformationUtils.HasSourceReferencesInExpression finds the variable's references
                // in the current assignment. Example: declaration, Use(x), x = 1, x = 2 gives x =
                // 1 true because Use(x) is in its window, and x = 2 false provided the loop and
                // expression checks are false.
                ad.UseAsSplitPoint = (res != null && res.Count > 0) ||
                                       InDifferentLoops(priorAssignment, curAssignment) ||
                                       InformationUtils.HasSourceReferencesInExpression(curAssignment, _References);
                // The next window starts after this assignment, so the sort in
                // GetInitialAssignments keeps the windows moving forward through the code.
                curStartPos = curAssignment.Range.End;
                priorAssignment = curAssignment;
            }
        }
        //-------------------------------------------------
        private void FilterLoopAssignments()
        {
            if (_AssignmentDescriptions == null ||
                _AssignmentDescriptions.Count == 0)
                return;

            for (int i = 0; i < _AssignmentDescriptions.Count; i++)
            {
                AssignmentDescription curAssignDescr = (AssignmentDescription)_AssignmentDescriptions[i];

                // This filter runs after FilterFreeAssignments and can only clear the flag, so an
                // assignment inside a loop that reads the variable before writing it is never a
                // split point, whatever the first filter decided.
                LanguageElement parentLoop = InformationUtils.GetParentLoop(curAssignDescr.Assignment);

                if (parentLoop != null && !LoopHasFirstAssignment(parentLoop))
                    curAssignDescr.UseAsSplitPoint = false;
            }
        }
        //-------------------------------------------------
        private ArrayList FilterReassignments(ArrayList assignments,
                                              ArrayList references)
        {
            // Keeps each element that InformationUtils.IsReassignment rejects, preserving order.
            ArrayList results = new ArrayList();

            if (assignments == null ||
                assignments.Count == 0)
                return results;

            for (int i = 0; i < assignments.Count; i++)
            {
                LanguageElement curAssignment = assignments[i] as LanguageElement;
                
                if (!InformationUtils.IsReassignment(curAssignment, references))
                    results.Add(curAssignment);
            }
            return results;
        }
        //-------------------------------------------------
        private ArrayList GetInitialAssignments(bool considerReassignments)
        {
            // CollectAssignments results come first and out arguments are appended after them, so
            // only the sort below puts the combined list in source order.
            ArrayList assignments = CodeRush.Refactoring.CollectAssignments(_Declaration);
            assignments.AddRange(CollectArgumentDirections(_References));

            if (assignments != null && assignments.Count > 0)
                assignments.Sort(new LanguageElementComparer());

            // With considerReassignments false, reassignments are removed after sorting.
            if (!considerReassignments)
                assignments = FilterReassignments(assignments, _References);
            return assignments;
        }
        //-------------------------------------------------
        private ArrayList AssignmentsToDescriptions(ArrayList assignments)
        {
            ArrayList results = new ArrayList();

            if(assignments == null ||
               assignments.Count == 0)
                return results;

            for (int i = 0; i < assignments.Count; i++)
            {
                LanguageElement assignment = assignments[i] as LanguageElement;

                if (assignment != null)
                {
                    AssignmentDescription ad = new AssignmentDescription(assignment);

                    results.Add(ad);
                }
            }
            return results;
        }
        //-------------------------------------------------
        private ArrayList DefineAssignmentDescriptions(bool considerReassignments)
        {
            // The loop filter must run after the free filter, because the free filter overwrites
            // every flag it visits.
            ArrayList initAssignmnets = GetInitialAssignments(considerReassignments);
            _AssignmentDescriptions = AssignmentsToDescriptions(initAssignmnets);
            FilterFreeAssignments();
            FilterLoopAssignments();
            return _AssignmentDescriptions;
        }
        //-------------------------------------------------
        #endregion Static Members

        public static ArrayList GetAssignments(LanguageElement member,
                                               LanguageElement declaration,
                                               ArrayList references,
                                               bool considerReassignments)
        {
            AssignmentQualifier assignmentQualifier = new AssignmentQualifier();

            if (!assignmentQualifier.Initialize(member, declaration, references))
                return new ArrayList();

            // Returns the sorted raw elements, without descriptions or split-point filtering.
            return assignmentQualifier.GetInitialAssignments(considerReassignments);
        }
        //-------------------------------------------------
        public static ArrayList GetAssignmentDescriptions(LanguageElement member,
                                                          LanguageElement declaration,
                                                          ArrayList references,
                                                          bool considerReassignments)
        {
            AssignmentQualifier assignmentQualifier = new AssignmentQualifier();
            
            if (!assignmentQualifier.Initialize(member, declaration, references))
                return new ArrayList();

            // Returns descriptions with UseAsSplitPoint already filtered; the same list stays in
            // the static field until the next call.
            return assignmentQualifier.DefineAssignmentDescriptions(considerReassignments);
        }
    }
}
