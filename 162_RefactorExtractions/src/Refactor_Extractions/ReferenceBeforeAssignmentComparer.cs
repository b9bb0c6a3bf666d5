using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Extractions
{
    public class ReferenceBeforeAssignmentComparer : IComparer
    {
        /// <summary>
        /// Compares two language elements to determine which should be shown first in the Extract Method preview.
        /// </summary>
        public int Compare(object x, object y)
        {
            var leftElement = x as LanguageElement;
            var rightElement = y as LanguageElement;
            if (leftElement == null && rightElement == null)
                return 0;

            if (leftElement == null)
                return -1;

            if (rightElement == null)
                return 1;

            if (leftElement == rightElement)
                return 0;

            var leftParentStatementOrVariable = leftElement.GetParentStatementOrVariable();
            var rightParentStatementOrVariable = rightElement.GetParentStatementOrVariable();

            // Both references are in the same assignment, so we have to take order into account
            if (leftParentStatementOrVariable == rightParentStatementOrVariable
                && leftParentStatementOrVariable is Assignment)
            {
                // Assumes the other element is on the right-hand side; if both were the left side
                // they would be equal and caught earlier.
                return ((Assignment)leftParentStatementOrVariable).LeftSide == leftElement ?
                    1 : // Right element is on the right side of the assignment
                    -1; // Left element is on the right side of the assignment
            }

            SourcePoint leftStart = leftElement.Range.Start;
            return leftStart.CompareTo(rightElement.Range.Start);
        }
    }
}
