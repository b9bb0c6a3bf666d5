/*
 * Numbers four kinds of type member, from Method as 0 to Field as 3.
 */
namespace DevExpress.ZenmeRix.Remote {
    public enum MemberType {
        Method = 0,
        Property = 1,
        Event = 2,
        Field = 3
    }
}
