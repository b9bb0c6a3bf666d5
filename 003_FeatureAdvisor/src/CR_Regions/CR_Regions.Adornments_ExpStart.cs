/*
 * Builds the start-line adornment for a named region. Collapsed regions are filtered earlier, in
 * CreateBinding, so NewAdornment checks only the name and the start position.
 */
namespace CR_Regions {
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Adornments;

    public class RegionStartLineDocAdornment : RegionDocAdornment {
        public RegionStartLineDocAdornment(RegionDirective region, SourceRange paintRange, RegionOptions options, CoreEventHub master)
            : base(region, paintRange, options, master) {
        }
        protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding) {
            if(Region == null || View == null || string.IsNullOrEmpty(Region.Name))
                return null;
            if (CanDrawAtRegionStart())
                return new ExpandedStartAdornment(binding, View, Region, Options);
            return null;
        }

        protected override IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end) {
            // A region collapsed in this view gets a null binding instead of the base one, so the
            // expansion test happens before any adornment is requested.
            if(!Region.IsExpandedInView(view))
                return null;
            return base.CreateBinding(view, start, end);
        }
    }
}
