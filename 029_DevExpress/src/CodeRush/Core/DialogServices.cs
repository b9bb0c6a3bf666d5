using System;
using System.Collections;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Core;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The dialogs plug-ins ask for through CodeRush.Dialogs, shown by the dialog engine a plug-in
    /// registers (RegisterDialogEngine); the engine is demanded from the loader on first use.
    /// </summary>
    public sealed class DialogServices : Service
    {
        static IDialogEngine _Engine;

        internal DialogServices()
        {
        }

        protected internal override string Name
        {
            get { return ServiceNames.Dialogs; }
        }

        internal static IDialogEngine Engine
        {
            get
            {
                if (_Engine == null && CodeRush.LoaderEngine != null)
                {
                    DemandResult result = CodeRush.LoaderEngine.DemandService(ServiceNames.Dialogs);
                    if (result != DemandResult.Available)
                        Log.SendWarning("The dialog engine could not be demanded: {0}.", result);
                }
                return _Engine;
            }
            set
            {
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("DialogServices.Engine is already set.");
                _Engine = value;
            }
        }

        /// <summary>
        /// Lets the user pick one item of list; null when nothing is picked or no dialog engine is
        /// registered.
        /// </summary>
        public object SelectFromList(ICollection list, string prompt, string title)
        {
            IDialogEngine engine = Engine;
            if (engine == null || list == null)
                return null;
            return engine.SelectFromList(list, prompt, title, false);
        }
    }
}
