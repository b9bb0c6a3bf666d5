/*
 * Combines the per-variable assignment analysis results of two code parts into one result, using
 * fixed lookup tables written as chains of equality checks. Sequence merges a first part followed
 * by a second part: it settles some first results outright and sends the rest to a Sequence helper
 * keyed on the first value, which then switches on the second. Parallel merges two alternative
 * parts the same way through its Parallel helpers. The three-argument Sequence adds a ReturnState
 * for the first part and reduces to the other two methods. No state is kept, every method is
 * static, and a value outside the nine named results yields CanNotBeDetermined.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis
{
    using System.Runtime.CompilerServices;
    /// <summary>
    /// Holds only static members, so callers use the three public methods directly on the type.
    /// </summary>
    public class AssignmentAnalysisRules
    {
        #region CTor
        /// <summary>
        /// A private constructor keeps the type from being instantiated, since it carries no
        /// instance state.
        /// </summary>
        private AssignmentAnalysisRules()
        {
        }
        #endregion
        #region Methods

        /// <summary>
        /// Second-half table for a first part whose result is AssignedOnly. Because the assignment
        /// comes first, every outcome starts with an assignment. Any second result that surely
        /// contains a reference (FirstUseIsReference, ReferencedBeforeAssigned, ReferencedOnly,
        /// AssignedBeforeReferenced) becomes AssignedBeforeReferenced, and a second part that
        /// touches nothing keeps AssignedOnly. For example, AssignedOnly then ReferencedOnly gives
        /// AssignedBeforeReferenced.
        /// </summary>
        private static AssignmentAnalysisResult SequenceAssignedOnly(AssignmentAnalysisResult second)
        {
            // An undetermined second part cannot take back the first assignment, so the result
            // drops to FirstUseIsAssignment rather than CanNotBeDetermined. The PossiblyAssigned
            // case below does the same.
            if (second == AssignmentAnalysisResult.CanNotBeDetermined)
            {
                return AssignmentAnalysisResult.FirstUseIsAssignment;
            }
            if (second == AssignmentAnalysisResult.AssignedBeforeReferenced)
            {
                return AssignmentAnalysisResult.AssignedBeforeReferenced;
            }
            if (second == AssignmentAnalysisResult.AssignedOnly)
            {
                return AssignmentAnalysisResult.AssignedOnly;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsAssignment)
            {
                return AssignmentAnalysisResult.FirstUseIsAssignment;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsReference)
            {
                return AssignmentAnalysisResult.AssignedBeforeReferenced;
            }
            if (second == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
            {
                return AssignmentAnalysisResult.AssignedOnly;
            }
            if (second == AssignmentAnalysisResult.ReferencedBeforeAssigned)
            {
                return AssignmentAnalysisResult.AssignedBeforeReferenced;
            }
            if (second == AssignmentAnalysisResult.ReferencedOnly)
            {
                return AssignmentAnalysisResult.AssignedBeforeReferenced;
            }
            if (second == AssignmentAnalysisResult.PossiblyAssigned)
            {
                return AssignmentAnalysisResult.FirstUseIsAssignment;
            }
            return AssignmentAnalysisResult.CanNotBeDetermined;
        }

        /// <summary>
        /// Once the first use is known to be an assignment, nothing later can change that, so the
        /// second result is ignored. The result is FirstUseIsAssignment whatever second holds, even
        /// CanNotBeDetermined.
        /// </summary>
        private static AssignmentAnalysisResult SequenceFirstUseIsAssignment(AssignmentAnalysisResult second)
        {
            return AssignmentAnalysisResult.FirstUseIsAssignment;
        }

        /// <summary>
        /// Mirror of the FirstUseIsAssignment helper: a first part whose first use is a reference
        /// fixes the combined result as FirstUseIsReference, and the second value is never read.
        /// </summary>
        private static AssignmentAnalysisResult SequenceFirstUseIsReference(AssignmentAnalysisResult second)
        {
            return AssignmentAnalysisResult.FirstUseIsReference;
        }

        /// <summary>
        /// Returns the second value unchanged for each of the nine named results, so a first part
        /// that neither references nor assigns acts as a neutral element ahead of any second part.
        /// </summary>
        private static AssignmentAnalysisResult SequenceNotReferencedAndNotAssigned(AssignmentAnalysisResult second)
        {
            if (second == AssignmentAnalysisResult.CanNotBeDetermined)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.AssignedBeforeReferenced)
            {
                return AssignmentAnalysisResult.AssignedBeforeReferenced;
            }
            if (second == AssignmentAnalysisResult.AssignedOnly)
            {
                return AssignmentAnalysisResult.AssignedOnly;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsAssignment)
            {
                return AssignmentAnalysisResult.FirstUseIsAssignment;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsReference)
            {
                return AssignmentAnalysisResult.FirstUseIsReference;
            }
            if (second == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
            {
                return AssignmentAnalysisResult.NotReferencedAndNotAssigned;
            }
            if (second == AssignmentAnalysisResult.ReferencedBeforeAssigned)
            {
                return AssignmentAnalysisResult.ReferencedBeforeAssigned;
            }
            if (second == AssignmentAnalysisResult.ReferencedOnly)
            {
                return AssignmentAnalysisResult.ReferencedOnly;
            }
            if (second == AssignmentAnalysisResult.PossiblyAssigned)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            return AssignmentAnalysisResult.CanNotBeDetermined;
        }

        /// <summary>
        /// Second-half table for a first part whose result is ReferencedOnly, the counterpart of
        /// SequenceAssignedOnly. Any second result that surely includes an assignment
        /// (AssignedBeforeReferenced, AssignedOnly, FirstUseIsAssignment, ReferencedBeforeAssigned)
        /// becomes ReferencedBeforeAssigned. A second part that uses nothing keeps ReferencedOnly,
        /// and a second FirstUseIsReference stays FirstUseIsReference. For example, ReferencedOnly
        /// then AssignedOnly gives ReferencedBeforeAssigned.
        /// </summary>
        private static AssignmentAnalysisResult SequenceReferencedOnly(AssignmentAnalysisResult second)
        {
            // The reference in the first part already happened before anything the second part
            // does, so an undetermined or only possibly assigning second part still yields
            // FirstUseIsReference.
            if (second == AssignmentAnalysisResult.CanNotBeDetermined)
            {
                return AssignmentAnalysisResult.FirstUseIsReference;
            }
            if (second == AssignmentAnalysisResult.AssignedBeforeReferenced)
            {
                return AssignmentAnalysisResult.ReferencedBeforeAssigned;
            }
            if (second == AssignmentAnalysisResult.AssignedOnly)
            {
                return AssignmentAnalysisResult.ReferencedBeforeAssigned;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsAssignment)
            {
                return AssignmentAnalysisResult.ReferencedBeforeAssigned;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsReference)
            {
                return AssignmentAnalysisResult.FirstUseIsReference;
            }
            if (second == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
            {
                return AssignmentAnalysisResult.ReferencedOnly;
            }
            if (second == AssignmentAnalysisResult.ReferencedBeforeAssigned)
            {
                return AssignmentAnalysisResult.ReferencedBeforeAssigned;
            }
            if (second == AssignmentAnalysisResult.ReferencedOnly)
            {
                return AssignmentAnalysisResult.ReferencedOnly;
            }
            if (second == AssignmentAnalysisResult.PossiblyAssigned)
            {
                return AssignmentAnalysisResult.FirstUseIsReference;
            }
            return AssignmentAnalysisResult.CanNotBeDetermined;
        }

        /// <summary>
        /// Second-half table for a first part that may or may not assign. A definite assignment at
        /// the start of the second part makes the first use an assignment: AssignedOnly and
        /// FirstUseIsAssignment give FirstUseIsAssignment, and AssignedBeforeReferenced stays. Any
        /// second result whose first use is a reference gives CanNotBeDetermined. For example,
        /// PossiblyAssigned then ReferencedOnly gives CanNotBeDetermined, and PossiblyAssigned then
        /// NotReferencedAndNotAssigned stays PossiblyAssigned.
        /// </summary>
        private static AssignmentAnalysisResult SequencePossiblyAssigned(AssignmentAnalysisResult second)
        {
            if (second == AssignmentAnalysisResult.CanNotBeDetermined)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.AssignedBeforeReferenced)
            {
                return AssignmentAnalysisResult.AssignedBeforeReferenced;
            }
            if (second == AssignmentAnalysisResult.AssignedOnly)
            {
                return AssignmentAnalysisResult.FirstUseIsAssignment;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsAssignment)
            {
                return AssignmentAnalysisResult.FirstUseIsAssignment;
            }
            // The second part may read the variable on a path where the possible assignment did
            // not happen, so no single answer is given.
            if (second == AssignmentAnalysisResult.FirstUseIsReference)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            if (second == AssignmentAnalysisResult.ReferencedBeforeAssigned)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.ReferencedOnly)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.PossiblyAssigned)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            return AssignmentAnalysisResult.CanNotBeDetermined;
        }

        /// <summary>
        /// Table for two alternative parts where the first is AssignedBeforeReferenced; its results
        /// match the PossiblyAssigned sequence table entry for entry. If both branches start with
        /// an assignment, that fact is kept: AssignedOnly and FirstUseIsAssignment give
        /// FirstUseIsAssignment. A branch that skips the variable lowers the result to
        /// PossiblyAssigned, and a branch that starts with a reference gives CanNotBeDetermined.
        /// </summary>
        private static AssignmentAnalysisResult ParallelAssignedBeforeReferenced(AssignmentAnalysisResult second)
        {
            if (second == AssignmentAnalysisResult.CanNotBeDetermined)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.AssignedBeforeReferenced)
            {
                return AssignmentAnalysisResult.AssignedBeforeReferenced;
            }
            if (second == AssignmentAnalysisResult.AssignedOnly)
            {
                return AssignmentAnalysisResult.FirstUseIsAssignment;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsAssignment)
            {
                return AssignmentAnalysisResult.FirstUseIsAssignment;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsReference)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
            {
                // Only one branch assigns, so the assignment is no longer certain, and
                // PossiblyAssigned records that.
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            if (second == AssignmentAnalysisResult.ReferencedBeforeAssigned)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.ReferencedOnly)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.PossiblyAssigned)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            return AssignmentAnalysisResult.CanNotBeDetermined;
        }

        /// <summary>
        /// Parallel table for a first branch of AssignedOnly. A matching AssignedOnly stays, and a
        /// branch that also references lowers the result to FirstUseIsAssignment because the other
        /// path does not read the variable. Any branch whose first use is a reference makes the
        /// merge undeterminable. For example, AssignedOnly in parallel with
        /// AssignedBeforeReferenced gives FirstUseIsAssignment.
        /// </summary>
        private static AssignmentAnalysisResult ParallelAssignedOnly(AssignmentAnalysisResult second)
        {
            if (second == AssignmentAnalysisResult.CanNotBeDetermined)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.AssignedBeforeReferenced)
            {
                return AssignmentAnalysisResult.FirstUseIsAssignment;
            }
            if (second == AssignmentAnalysisResult.AssignedOnly)
            {
                return AssignmentAnalysisResult.AssignedOnly;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsAssignment)
            {
                return AssignmentAnalysisResult.FirstUseIsAssignment;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsReference)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            if (second == AssignmentAnalysisResult.ReferencedBeforeAssigned)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.ReferencedOnly)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.PossiblyAssigned)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            return AssignmentAnalysisResult.CanNotBeDetermined;
        }

        /// <summary>
        /// Parallel table for a first branch of FirstUseIsAssignment. Any other branch that also
        /// starts with an assignment gives FirstUseIsAssignment, and one that does not use the
        /// variable gives PossiblyAssigned. One that starts with a reference or is undetermined
        /// gives CanNotBeDetermined.
        /// </summary>
        private static AssignmentAnalysisResult ParallelFirstUseIsAssignment(AssignmentAnalysisResult second)
        {
            if (second == AssignmentAnalysisResult.CanNotBeDetermined)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.AssignedBeforeReferenced)
            {
                return AssignmentAnalysisResult.FirstUseIsAssignment;
            }
            if (second == AssignmentAnalysisResult.AssignedOnly)
            {
                return AssignmentAnalysisResult.FirstUseIsAssignment;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsAssignment)
            {
                return AssignmentAnalysisResult.FirstUseIsAssignment;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsReference)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            if (second == AssignmentAnalysisResult.ReferencedBeforeAssigned)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.ReferencedOnly)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.PossiblyAssigned)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            return AssignmentAnalysisResult.CanNotBeDetermined;
        }

        /// <summary>
        /// Parallel table for a first branch of FirstUseIsReference. Every branch whose first use
        /// is a reference (FirstUseIsReference, ReferencedBeforeAssigned, ReferencedOnly) gives
        /// FirstUseIsReference. All others give CanNotBeDetermined, including
        /// NotReferencedAndNotAssigned, because only one path would read the variable first.
        /// </summary>
        private static AssignmentAnalysisResult ParallelFirstUseIsReference(AssignmentAnalysisResult second)
        {
            if (second == AssignmentAnalysisResult.CanNotBeDetermined)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.AssignedBeforeReferenced)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.AssignedOnly)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsAssignment)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsReference)
            {
                return AssignmentAnalysisResult.FirstUseIsReference;
            }
            if (second == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.ReferencedBeforeAssigned)
            {
                return AssignmentAnalysisResult.FirstUseIsReference;
            }
            if (second == AssignmentAnalysisResult.ReferencedOnly)
            {
                return AssignmentAnalysisResult.FirstUseIsReference;
            }
            // PossiblyAssigned has no entry here, so it falls through to CanNotBeDetermined.
            // PossiblyAssigned paired with FirstUseIsReference gives the same result in
            // ParallelPossiblyAssigned, which keeps Parallel symmetric.
            return AssignmentAnalysisResult.CanNotBeDetermined;
        }

        /// <summary>
        /// Parallel table for a first branch that does not use the variable. Identical branches
        /// stay NotReferencedAndNotAssigned, and any branch that assigns first or possibly assigns
        /// gives PossiblyAssigned. Any branch that starts with a reference gives
        /// CanNotBeDetermined. For example, NotReferencedAndNotAssigned in parallel with
        /// AssignedOnly gives PossiblyAssigned.
        /// </summary>
        private static AssignmentAnalysisResult ParallelNotReferencedAndNotAssigned(AssignmentAnalysisResult second)
        {
            if (second == AssignmentAnalysisResult.CanNotBeDetermined)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.AssignedBeforeReferenced)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            if (second == AssignmentAnalysisResult.AssignedOnly)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsAssignment)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsReference)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
            {
                return AssignmentAnalysisResult.NotReferencedAndNotAssigned;
            }
            if (second == AssignmentAnalysisResult.ReferencedBeforeAssigned)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.ReferencedOnly)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.PossiblyAssigned)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            return AssignmentAnalysisResult.CanNotBeDetermined;
        }

        /// <summary>
        /// Parallel table for a first branch of ReferencedBeforeAssigned, which combines only with
        /// branches that also start with a reference. A matching ReferencedBeforeAssigned stays,
        /// and FirstUseIsReference or ReferencedOnly give FirstUseIsReference because the
        /// assignment happens on one path only. Every other named value gives CanNotBeDetermined,
        /// PossiblyAssigned by falling through.
        /// </summary>
        private static AssignmentAnalysisResult ParallelReferencedBeforeAssigned(AssignmentAnalysisResult second)
        {
            if (second == AssignmentAnalysisResult.CanNotBeDetermined)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.AssignedBeforeReferenced)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.AssignedOnly)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsAssignment)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsReference)
            {
                return AssignmentAnalysisResult.FirstUseIsReference;
            }
            if (second == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.ReferencedBeforeAssigned)
            {
                return AssignmentAnalysisResult.ReferencedBeforeAssigned;
            }
            if (second == AssignmentAnalysisResult.ReferencedOnly)
            {
                return AssignmentAnalysisResult.FirstUseIsReference;
            }
            return AssignmentAnalysisResult.CanNotBeDetermined;
        }

        /// <summary>
        /// Parallel table for a first branch of ReferencedOnly, the reference-side counterpart of
        /// ParallelAssignedOnly. ReferencedOnly stays, and ReferencedBeforeAssigned or
        /// FirstUseIsReference give FirstUseIsReference. Anything that starts with an assignment,
        /// skips the variable or is PossiblyAssigned gives CanNotBeDetermined. For example,
        /// ReferencedOnly in parallel with ReferencedBeforeAssigned gives FirstUseIsReference.
        /// </summary>
        private static AssignmentAnalysisResult ParallelReferencedOnly(AssignmentAnalysisResult second)
        {
            if (second == AssignmentAnalysisResult.CanNotBeDetermined)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.AssignedBeforeReferenced)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.AssignedOnly)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsAssignment)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsReference)
            {
                return AssignmentAnalysisResult.FirstUseIsReference;
            }
            if (second == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.ReferencedBeforeAssigned)
            {
                return AssignmentAnalysisResult.FirstUseIsReference;
            }
            if (second == AssignmentAnalysisResult.ReferencedOnly)
            {
                return AssignmentAnalysisResult.ReferencedOnly;
            }
            return AssignmentAnalysisResult.CanNotBeDetermined;
        }

        /// <summary>
        /// Parallel table for a first branch that may assign. Any branch that assigns first, skips
        /// the variable or also possibly assigns gives PossiblyAssigned. Any branch that starts
        /// with a reference or is undetermined gives CanNotBeDetermined.
        /// </summary>
        private static AssignmentAnalysisResult ParallelPossiblyAssigned(AssignmentAnalysisResult second)
        {
            if (second == AssignmentAnalysisResult.CanNotBeDetermined)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.AssignedBeforeReferenced)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            if (second == AssignmentAnalysisResult.AssignedOnly)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsAssignment)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            if (second == AssignmentAnalysisResult.FirstUseIsReference)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            if (second == AssignmentAnalysisResult.ReferencedBeforeAssigned)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.ReferencedOnly)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (second == AssignmentAnalysisResult.PossiblyAssigned)
            {
                return AssignmentAnalysisResult.PossiblyAssigned;
            }
            return AssignmentAnalysisResult.CanNotBeDetermined;
        }

        /// <summary>
        /// Combines the result of a first part with the result of the part that follows it. Results
        /// that already decide the first use (AssignedBeforeReferenced, ReferencedBeforeAssigned,
        /// FirstUseIsAssignment, FirstUseIsReference) win regardless of second, and an undetermined
        /// first part stays undetermined. The remaining first values pick a helper table that reads
        /// second. For example, AssignedOnly then FirstUseIsReference goes to SequenceAssignedOnly
        /// and yields AssignedBeforeReferenced, while PossiblyAssigned then ReferencedOnly yields
        /// CanNotBeDetermined.
        /// </summary>
        public static AssignmentAnalysisResult Sequence(AssignmentAnalysisResult first, AssignmentAnalysisResult second)
        {
            // Both an assignment and a later reference were already seen in order, so the second
            // part cannot change the result.
            if (first == AssignmentAnalysisResult.AssignedBeforeReferenced)
            {
                return AssignmentAnalysisResult.AssignedBeforeReferenced;
            }
            if (first == AssignmentAnalysisResult.AssignedOnly)
            {
                return SequenceAssignedOnly(second);
            }
            // An undetermined first part makes the whole sequence undetermined. An undetermined
            // second part is different, because the AssignedOnly and ReferencedOnly tables can
            // still resolve it.
            if (first == AssignmentAnalysisResult.CanNotBeDetermined)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (first == AssignmentAnalysisResult.FirstUseIsAssignment)
            {
                return SequenceFirstUseIsAssignment(second);
            }
            if (first == AssignmentAnalysisResult.FirstUseIsReference)
            {
                return SequenceFirstUseIsReference(second);
            }
            // A first part that uses nothing is neutral, so the second result passes through as
            // is, including any value outside the named results.
            if (first == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
            {
                return second;
            }
            if (first == AssignmentAnalysisResult.ReferencedBeforeAssigned)
            {
                return AssignmentAnalysisResult.ReferencedBeforeAssigned;
            }
            if (first == AssignmentAnalysisResult.ReferencedOnly)
            {
                return SequenceReferencedOnly(second);
            }
            if (first == AssignmentAnalysisResult.PossiblyAssigned)
            {
                return SequencePossiblyAssigned(second);
            }
            // Reached only by a first value outside the nine named results.
            return AssignmentAnalysisResult.CanNotBeDetermined;
        }

        /// <summary>
        /// Merges the results of two alternative parts by dispatching on first to a Parallel table
        /// keyed on second. Checked pair by pair for the nine named results, the tables make the
        /// merge symmetric, so Parallel(a, b) equals Parallel(b, a). It is also idempotent, so
        /// Parallel(a, a) equals a. Anything paired with CanNotBeDetermined gives
        /// CanNotBeDetermined. For example, AssignedOnly with NotReferencedAndNotAssigned gives
        /// PossiblyAssigned.
        /// </summary>
        public static AssignmentAnalysisResult Parallel(AssignmentAnalysisResult first, AssignmentAnalysisResult second)
        {
            if (first == AssignmentAnalysisResult.AssignedBeforeReferenced)
            {
                return ParallelAssignedBeforeReferenced(second);
            }
            if (first == AssignmentAnalysisResult.AssignedOnly)
            {
                return ParallelAssignedOnly(second);
            }
            // CanNotBeDetermined has no table of its own because every Parallel table also maps a
            // second CanNotBeDetermined to CanNotBeDetermined.
            if (first == AssignmentAnalysisResult.CanNotBeDetermined)
            {
                return AssignmentAnalysisResult.CanNotBeDetermined;
            }
            if (first == AssignmentAnalysisResult.FirstUseIsAssignment)
            {
                return ParallelFirstUseIsAssignment(second);
            }
            if (first == AssignmentAnalysisResult.FirstUseIsReference)
            {
                return ParallelFirstUseIsReference(second);
            }
            if (first == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
            {
                return ParallelNotReferencedAndNotAssigned(second);
            }
            if (first == AssignmentAnalysisResult.ReferencedBeforeAssigned)
            {
                return ParallelReferencedBeforeAssigned(second);
            }
            if (first == AssignmentAnalysisResult.ReferencedOnly)
            {
                return ParallelReferencedOnly(second);
            }
            if (first == AssignmentAnalysisResult.PossiblyAssigned)
            {
                return ParallelPossiblyAssigned(second);
            }
            return AssignmentAnalysisResult.CanNotBeDetermined;
        }

        /// <summary>
        /// Sequence variant that takes into account whether the first part returns. None means the
        /// second part always runs, so the plain Sequence applies. Returned means the second part
        /// never runs, so only the first result counts. PossiblyReturned treats the second part as
        /// optional by merging it in parallel with a part that uses nothing before sequencing. Any
        /// other ReturnState gives CanNotBeDetermined.
        /// </summary>
        public static AssignmentAnalysisResult Sequence(AssignmentAnalysisResult first, AssignmentAnalysisResult second, ReturnState returnAfterFirstMember)
        {
            if (returnAfterFirstMember == ReturnState.None)
            {
                return Sequence(first, second);
            }
            if (returnAfterFirstMember == ReturnState.Returned)
            {
                return first;
            }
            // For example, take first AssignedOnly and second ReferencedOnly:
            // Parallel(ReferencedOnly, NotReferencedAndNotAssigned) gives CanNotBeDetermined, and
            // SequenceAssignedOnly maps that to FirstUseIsAssignment. With first
            // NotReferencedAndNotAssigned and second AssignedOnly, the parallel step gives
            // PossiblyAssigned, which passes through unchanged.
            if (returnAfterFirstMember == ReturnState.PossiblyReturned)
            {
                return Sequence(first, Parallel(second, AssignmentAnalysisResult.NotReferencedAndNotAssigned));
            }
            return AssignmentAnalysisResult.CanNotBeDetermined;
        }
        #endregion
    }
}
