/*
 * Type filter built on a full-name filter whose Match rejects every object, so no item passes it.
 */
namespace CR_SlUnitTesting
{
    public class SLTypeFilter : SLFullNameFilter
    {
        #region init
        public SLTypeFilter() { }
        public SLTypeFilter(string fullName) : base(fullName) { }
        #endregion

        #region methods
        public override bool Match(object obj)
        {
            return false;
        }
        #endregion

    }
}
