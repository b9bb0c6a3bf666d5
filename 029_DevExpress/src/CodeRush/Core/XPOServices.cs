/*
 * Wraps an XPO engine held in one static field behind the service interface. When the field is
 * empty, the Engine getter asks the loader to demand the "XPO" service, logs an error if that
 * fails, and returns the field even if it is still null. The setter lets only one non-null engine
 * be assigned; null may always be assigned to reset it. The remaining classes are read-only
 * holders for arrays of changed or renamed solution items.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.XPO;

namespace DevExpress.CodeRush.Core
{
    internal sealed class XPOServices : Service, IXPOServices
    {
        static DevExpress.ZenmeRix.XPO.IXPOServices _Engine;

        internal XPOServices() { }

        protected internal override string Name { get { return "XPO"; } }

        #region Core XPO Engine
        internal static IXPOServices Engine
        {
            get
            {
                if (_Engine == null)
                {
                    DemandResult value = CodeRush.LoaderEngine.DemandService("XPO");
                    // DemandResult is tested as a flag set, so any result that includes the Failed
                    // bit counts as a failure. Failure is only logged; the getter still returns
                    // _Engine, which may be null.
                    if ((DemandResult)(((int)value) & ((int)DemandResult.Failed)) == DemandResult.Failed)
                        Log.SendErrorWithStackTrace("Attempt to demand IXPOServices has failed.");
                }
                return _Engine;
            }
            set
            {
                // Replacing one engine with another throws, but a reset to null followed by a new
                // assignment succeeds.
                if(_Engine != null && value != null)
                    throw new System.InvalidOperationException("IXPOServices.Engine is already set.");
                _Engine = value;
            }
        }
        #endregion
        #region XPO engine members
        /// <summary>
        /// Forwards to Engine, so a failed demand that leaves it null surfaces here as a
        /// NullReferenceException.
        /// </summary>
        public bool IsPersistent(TypeDeclaration type)
        { return DevExpress.CodeRush.Core.XPOServices.Engine.IsPersistent(type);}
        #endregion
    }

    public class SolutionItemsChangedEventArgs : System.EventArgs
    {
        private ChangedSolutionItem[] _Changes;

        public SolutionItemsChangedEventArgs(ChangedSolutionItem[] changes)
        { _Changes = changes; }

        public ChangedSolutionItem[] Changes { get { return _Changes; } }
    }
    public class SolutionItemsRenamedEventArgs : System.EventArgs
    {
        private RenamedSolutionItem[] _Changes;

        public SolutionItemsRenamedEventArgs(RenamedSolutionItem[] changes)
        { _Changes = changes; }

        public RenamedSolutionItem[] Changes { get { return _Changes; } }
    }
    public class ChangedSolutionItem
    {
        private object   _Object;
        private string   _Name;
        private string[] _Items;

        public ChangedSolutionItem(object obj, string name, string[] items)
        {
            _Object = obj;
            _Name   = name;
            _Items  = items;
        }

        public object   Object   { get { return _Object; } }
        public string   Name     { get { return _Name; } }
        public string[] Items    { get { return _Items; } }
    }
    public class RenamedSolutionItem: ChangedSolutionItem
    {
        private string[] _NewNames;

        public RenamedSolutionItem(object obj, string name, string[] items, string[] newNames)
            : base(obj, name, items) { _NewNames = newNames; }

        public string[] NewNames { get { return _NewNames; } }
    }
}
