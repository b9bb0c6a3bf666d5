/*
 * Builds the end-line adornment for a named region that is expanded in the current view. It
 * returns null whenever a precondition fails, so no adornment is created for that binding.
 */
namespace CR_Regions {
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Adornments;

    public class RegionEndLineDocAdornment : RegionDocAdornment {
        public RegionEndLineDocAdornment(RegionDirective region, SourceRange paintRange, RegionOptions options, CoreEventHub master)
            : base(region, paintRange, options, master) {
        }
        TextViewAdornment GetExpandedRegionAdornment(IElementFrame binding) {
            // Without a binding manager, no end adornment is built, even when every region check
            // passes.
            if (CodeRush.Adornments.BindingManager == null)
                return null;
            return new ExpandedEndAdornment(binding, View, Region, Options);
        }
        protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding) {
            // Region and View are null-checked first so that IsExpandedInView is never called on a
            // missing region; unnamed regions are skipped too.
            if(Region == null || View == null || string.IsNullOrEmpty(Region.Name))
                return null;
            if(!Region.IsExpandedInView(View))
                return null;
            if (CanDrawAtRegionEnd())
                return GetExpandedRegionAdornment(binding);
            return null;
        }
    }
}
