/*
 * Two sort orders, with ByLocation as the default zero value.
 */
namespace CybeNia {
    public enum SortOptions {
        ByLocation,
        BySeverity
    }
}
