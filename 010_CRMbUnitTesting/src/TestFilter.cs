/*
 * Gallio property filter, keyed "Member", that selects the method tests belonging to one CodeRush
 * test method. It prefers the native key, compared against the descriptor's Id. Without a native
 * key it compares the full name that Helper.GetFullName builds, which turns backticks into
 * apostrophes.
 */
using System;
using DevExpress.CodeRush.Core.Testing;
using Gallio.Common.Reflection;
using Gallio.Model.Filters;

namespace CR_MbUnitTesting
{
    [Serializable]
    public class TestFilter : PropertyFilter<ITestDescriptor>
    {
        private string _NativeKey;
        private string _FullName;

        /// <summary>
        /// The base filter gets the same Type.Method string stored in _FullName, though the IsMatch
        /// override below never consults it.
        /// </summary>
        public TestFilter(NativeTestMethod method)
            : base(new StringFilter(string.Format("{0}.{1}", method.TypeFullName, method.Name)))
        {
            _NativeKey = method.NativeKey;
            _FullName = string.Format("{0}.{1}", method.TypeFullName, method.Name);
        }

        public TestFilter(string fullName, string nativeKey)
            : base(new StringFilter(fullName))
        {
            _NativeKey = nativeKey;
            _FullName = fullName;
        }

        public override string Key
        {
            get { return "Member"; }
        }

        /// <summary>
        /// Descriptors without a code element, or whose element is not a method, are rejected
        /// before either comparison. When a native key is set, a differing Id fails even if the
        /// names agree.
        /// </summary>
        public override bool IsMatch(ITestDescriptor value)
        {
            if (string.IsNullOrEmpty(_FullName))
                return false;

            if (value == null)
                return false;

            if (value.CodeElement == null)
                return false;

            if (value.CodeElement.Kind != CodeElementKind.Method)
                return false;

            if (!string.IsNullOrEmpty(_NativeKey))
                return string.Compare(_NativeKey, value.Id) == 0;
            else
                return string.Compare(Helper.GetFullName(value.CodeElement.CodeReference), _FullName) == 0;
        }
    }
}
