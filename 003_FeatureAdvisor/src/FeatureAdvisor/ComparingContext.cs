/*
 * Declares a history-update callback that takes only its event arguments, with no sender.
 */
using DevExpress.CodeRush.StructuralParser;

namespace FeatureAdvisor
{
    public delegate void HistoryUpdateEventHandler(HistoryUpdateEventArgs ea);
}
