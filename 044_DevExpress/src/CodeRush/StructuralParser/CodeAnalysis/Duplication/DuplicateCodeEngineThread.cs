/*
 * Names the background task thread used by the duplicate code engine.
 */
using DevExpress.ZenmeRix.Threading;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
    class DuplicateCodeEngineThread : BackgroundTaskThread
    {
        public DuplicateCodeEngineThread()
            : base("Duplicate Code Engine Thread")
        {
        }
    }
}
