/*
 * Connects the parser to a namespace import engine that is demanded from the loader when first
 * needed. On initialization the service registers itself with ParserServices, and on finalization
 * it unregisters. Its members forward to the static Engine and yield nothing or false when no
 * engine is available.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Wizards;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    public class NamespaceImportService : Service, INamespaceImportService
    {
        /// <summary>
        /// Static slot shared by all instances.
        /// </summary>
        private static INamespaceImportService _Engine;
        public NamespaceImportService()
            : base()
        {
        }
        /// <summary>
        /// When the slot is empty, asks the loader for the service named "NamespaceImport" and logs
        /// an error if the result carries the Error flag. It then returns the slot as it stands,
        /// which can still be null, so every caller checks for null.
        /// </summary>
        internal static INamespaceImportService Engine
        {
            get
            {
                if (_Engine == null)
                {
                    DemandResult Result = CodeRush.LoaderEngine.DemandService("NamespaceImport");
                    if ((Result & DemandResult.Error) == DemandResult.Error)
                        Log.SendErrorWithStackTrace("Attempt to demand NamespaceImport has failed.");
                }               
                return _Engine;
            }
            set
            {
                // Only replacing one engine with another throws; null may be assigned at any time
                // to clear the slot.
                if ((_Engine != null) && (value != null))
                    throw new System.InvalidOperationException("NamespaceImport.Engine is already set.");
                _Engine = value;
            }
        }
        protected internal override void InitializeService(InitializeCause cause)
        {
            ParserServices.RegisterNamespaceImportService(this);
        }
        protected internal override void FinalizeService(FinalizeCause cause)
        {
            ParserServices.UnregisterNamespaceImportService();
        }
        protected internal override string Name
        {
            get { return "NamespaceImport"; }
        }

        /// <summary>
        /// Iterator: the engine check and forwarding run on first enumeration, not at the call.
        /// With no engine the sequence is empty.
        /// </summary>
        public IEnumerable<ImportNamespaceItem> GetImportNamespaceItems(string typeName)
        {
            if (Engine == null)
                yield break;
            foreach (ImportNamespaceItem item in Engine.GetImportNamespaceItems(typeName))
                yield return item;
        }

        public bool ScanningInProgress
        {
            get
            {
                if (Engine == null)
                    return false;
                return Engine.ScanningInProgress;
            }
        }
    }
}
