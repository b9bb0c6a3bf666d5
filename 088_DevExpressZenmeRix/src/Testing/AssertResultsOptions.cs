/*
 * Flags that choose how test results are compared; Default turns on both code and element
 * comparison.
 */
using System;

namespace DevExpress.ZenmeRix.Testing {
    [Flags]
    public enum AssertResultsOptions {
        IgnoreCase = 1,
        IgnoreWhiteSpaces = 2,
        CompareCode = 4,
        CompareElements = 8,
        Default = CompareCode | CompareElements,
    }
}
