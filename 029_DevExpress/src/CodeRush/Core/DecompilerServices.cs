using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.Core;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The decompiler as the core reaches it through CodeRush.Decompiler: navigation to elements of
    /// referenced assemblies goes to the decompiler engine a plug-in registers
    /// (RegisterDecompilerEngine) when that engine takes part in navigation. The engine is demanded
    /// from the loader on first use.
    /// </summary>
    public sealed class DecompilerServices : Service
    {
        static IDecompilerEngine _Engine;

        internal DecompilerServices()
        {
        }

        protected internal override string Name
        {
            get { return ServiceNames.Decompiler; }
        }

        internal static IDecompilerEngine Engine
        {
            get
            {
                if (_Engine == null && CodeRush.LoaderEngine != null)
                {
                    DemandResult result = CodeRush.LoaderEngine.DemandService(ServiceNames.Decompiler);
                    if (result != DemandResult.Available)
                        Log.SendWarning("The decompiler engine could not be demanded: {0}.", result);
                }
                return _Engine;
            }
            set
            {
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("DecompilerServices.Engine is already set.");
                _Engine = value;
            }
        }

        /// <summary>
        /// Shows the element's decompiled code; does nothing with no decompiler engine.
        /// </summary>
        public void NavigateToElement(IElement element)
        {
            IDecompilerEngine engine = Engine;
            if (engine != null)
                engine.NavigateToElement(element);
        }

        /// <summary>
        /// Whether navigation to elements of referenced assemblies goes to the decompiler.
        /// </summary>
        public bool UseInNavigation
        {
            get
            {
                IDecompilerEngine engine = Engine;
                return engine != null && engine.UseInNavigation;
            }
        }
    }
}
