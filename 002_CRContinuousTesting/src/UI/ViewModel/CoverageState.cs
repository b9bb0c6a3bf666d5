/*
 * Pairs a covered count with a total count and gives their ratio, 0 when the total is 0, e.g. 3 of
 * 4 gives 0.75; the operators add or subtract both counts and Equals compares both.
 */
namespace CR_ContinuousTesting.UI.ViewModel
{
    public struct CoverageState
    {
        public int Total
        {
            get
            {
                return total;
            }
        }

        public int Covered
        {
            get
            {
                return covered; 
            }
        }

        public double Coverage
        {
            get
            {
                if (total == 0) return 0;
                return ((double)covered) / ((double)total);
            }
        }

        int total;
        int covered;
        public CoverageState(int covered, int total)
        {
            this.covered = covered;
            this.total = total;
        }

        /// <summary>
        /// Differences are not checked, so (1, 2) minus (3, 4) gives (-2, -2), whose Coverage is 1.
        /// </summary>
        public static CoverageState operator - (CoverageState data1, CoverageState data2)
        {
            return new CoverageState(data1.covered - data2.covered, data1.total - data2.total);
        }

        public static CoverageState operator +(CoverageState data1, CoverageState data2)
        {
            return new CoverageState(data1.covered + data2.covered, data1.total + data2.total);
        }

        public static bool Equals(CoverageState data1, CoverageState data2)
        {
            return data1.covered == data2.covered && data1.total == data2.total;
        }
    }
}
