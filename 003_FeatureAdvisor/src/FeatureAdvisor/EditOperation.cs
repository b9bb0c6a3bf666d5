/*
 * Lists the kinds of edit operation, from Empty and Match to Replace.
 */
namespace FeatureAdvisor
{
    internal enum EditOperation
    {
        Empty,
        Match,
        Ins,
        Del,
        Rename,
        Replace
    }
}
