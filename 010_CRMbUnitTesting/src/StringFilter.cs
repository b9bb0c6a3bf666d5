/*
 * Matches a string exactly against the value given at construction; a null or empty value on
 * either side never matches.
 */
using Gallio.Model.Filters;

namespace CR_MbUnitTesting
{
    public class StringFilter : Filter<string>
    {
        private string _Value;
        private bool _Empty;

        public StringFilter(string value)
        {
            _Value = value;
            _Empty = string.IsNullOrEmpty(_Value);
        }

        /// <summary>
        /// Visitors are given nothing to walk.
        /// </summary>
        public override void Accept(IFilterVisitor visitor)
        {
            ;
        }

        public override bool IsMatch(string value)
        {
            if (_Empty)
                return false;

            if (string.IsNullOrEmpty(value))
                return false;

            return string.Compare(_Value, value) == 0;
        }
    }
}
