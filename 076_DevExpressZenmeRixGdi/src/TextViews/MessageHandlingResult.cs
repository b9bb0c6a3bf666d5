/*
 * Tells whether default message handling proceeds or is cancelled.
 */
#region Using Directives


#endregion

namespace DevExpress.ZenmeRix.Gdi.TextViews
{
    public enum MessageHandlingResult { DoDefault, CancelDefault }
}
