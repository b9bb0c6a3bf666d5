// Stand-in for the maker's licence provider, which checks a product's licence against the maker's
// keys and licence server; neither can be had here. This one grants no licence to any product: it
// refuses every request, and no key or setting changes that.
using System;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.LicenseUtils {
    /// <summary>
    /// The products a licence is asked for.
    /// </summary>
    public enum ProductKind {
        DXperienceCommon,
        Refactor
    }

    /// <summary>
    /// The licence provider of a product module ([LicenseProvider] on the module): the module names
    /// the product it needs a licence of. No licence is granted.
    /// </summary>
    public abstract class DXLicenseProvider : LicenseProvider {
        protected abstract ProductKind Kind { get; }

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            if (allowExceptions)
                throw new LicenseException(type, instance, string.Format("No licence of {0} is available.", Kind));
            return null;
        }
    }
}
