/*
 * Defines a license provider that differs from its base only in the product kind it reports.
 */
using DevExpress.ZenmeRix.LicenseUtils;

namespace CR_ProductModule {
    public class CodeRushLicenseProvider : DXLicenseProvider {
        protected override ProductKind Kind {
            get {
                return ProductKind.DXperienceCommon;
            }
        }
    }
}
