// Stand-in for DevExpress.Mvvm.Native helpers of the maker's MVVM suite: the null-propagating
// With extension and the design-mode override.
using System;

namespace DevExpress.Mvvm.Native {
    public static class MayBe {
        public static TR With<TI, TR>(this TI input, Func<TI, TR> evaluator) where TI : class where TR : class {
            return input == null ? null : evaluator(input);
        }
    }
    public static class ViewModelDesignHelper {
        public static bool? IsInDesignModeOverride { get; set; }
    }
}
