/*
 * Enumerations naming where activation happens and which way cycling moves.
 */
namespace BelvaVo
{
    public enum ActivationType
    {
        InString,
        InComment,
        InCode,
        InWhiteSpace
    }
    public enum CycleDirection
    {
        Forward,
        Back
    }
}
