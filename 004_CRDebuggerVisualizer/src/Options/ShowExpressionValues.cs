/*
 * Display modes valued 0 to 2; InPlace equals UseLineTransformation.
 */
namespace CR_DebuggerVisualizer.Options
{
    internal enum ShowExpressionValues
    {
        OnDemand = 0,
        OnlyWhenThereIsPlace,
        UseLineTransformation,
        InPlace = UseLineTransformation
    }
}
