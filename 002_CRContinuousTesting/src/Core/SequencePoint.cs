/*
 * Holds one mutable source range of a method, with flags for whether it can be covered and whether
 * it has been. Coverability is set only once, in the constructor, by checking either row against a
 * sentinel constant. SequenceComparison gives a total order by start and then end position, and
 * MethodInfo uses it to sort points when it builds its span.
 */
namespace CR_ContinuousTesting.Core
{
    public class SequencePoint
    {
        /// <summary>
        /// A start or end row equal to this value marks the point as not coverable.
        /// </summary>
        private const int NotCoverableLine = 16707566;

        public int ID;

        public int Offset;

        public int StartRow;
        public int StartColumn;

        public int EndRow;
        public int EndColumn;

        public bool IsCoverable;

        public bool IsCovered;

        


        public SequencePoint(int id, int offset, int startRow, int startColumn, int endRow, int endColumn)
        {
            this.ID = id;
            this.Offset = offset;
            this.StartRow = startRow;
            this.StartColumn = startColumn;
            this.EndRow = endRow;
            this.EndColumn = endColumn;
            // Either row being the sentinel is enough: startRow 3 with endRow equal to the
            // constant gives false.
            this.IsCoverable = StartRow != NotCoverableLine && EndRow != NotCoverableLine;
            this.IsCovered = false;

        }

        /// <summary>
        /// Returns -1, 0 or 1 and compares fields in priority order; e.g. (4,2)-(4,9) sorts before
        /// (4,2)-(6,1) because the end rows are 4 and 6.
        /// </summary>
        public static int SequenceComparison(SequencePoint p1, SequencePoint p2)
        {
            if (p1.StartRow < p2.StartRow)
            {
                return -1;
            }
            if (p1.StartRow > p2.StartRow)
            {
                return 1;
            }
            if (p1.StartColumn < p2.StartColumn)
            {
                return -1;
            }
            if (p1.StartColumn > p2.StartColumn)
            {
                return 1;
            }
            if (p1.EndRow < p2.EndRow)
            {
                return -1;
            }
            if (p1.EndRow > p2.EndRow)
            {
                return 1;
            }
            if (p1.EndColumn < p2.EndColumn)
            {
                return -1;
            }
            if (p1.EndColumn > p2.EndColumn)
            {
                return 1;
            }
            // Zero only when all four positions are equal; ID and Offset are not compared.
            return 0;
        }

        
    }
}
