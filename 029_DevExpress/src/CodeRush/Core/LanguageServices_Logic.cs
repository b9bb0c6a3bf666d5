/*
 * Holds one incremental parser engine shared by every LanguageServices instance. The getter looks
 * for it on the first read only, by asking the loader for the "IncrementalParser" service, and the
 * setter stores the engine.
 */
using System;

using EnvDTE;

using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using Log = DevExpress.CodeRush.Diagnostics.Core.Log;

namespace DevExpress.CodeRush.Core
{
    public sealed partial class LanguageServices : Service
    {
        #region IIncrementalParserEngine Members
        private static IIncrementalParserEngine _IncParserEngine = null;
        private static bool _IncParserEngineWasChecked = false;
        internal static IIncrementalParserEngine IncParserEngine
        {
            get
            {
                // After the first read, the stored value is returned even when it is null, so a
                // failed lookup is never retried.
                if (_IncParserEngineWasChecked)
                    return _IncParserEngine;
                // The flag is set before the demand, so a read made during the demand does not
                // start a second demand.
                _IncParserEngineWasChecked = true;

                if (_IncParserEngine == null)
                {
                    // The getter itself never assigns the field, so it returns only what the
                    // setter has stored.
                    DemandResult result = CodeRush.LoaderEngine.DemandService("IncrementalParser");
                    if ((result & DemandResult.NotLoaded) == DemandResult.NotLoaded)
                        Log.SendErrorWithStackTrace("Attempt to demand IncrementalParserServices has failed.");
                }

                return _IncParserEngine;
            }
            set
            {
                // The setter accepts a new engine only when none is stored. Setting null clears
                // the field, and after that another engine may be set.
                if (_IncParserEngine != null && value != null)
                    throw new InvalidOperationException("LanguageServices.IncParserEngine is already set.");
                _IncParserEngine = value;
            }
        }
        #endregion
    }
}
