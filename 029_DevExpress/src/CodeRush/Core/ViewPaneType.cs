/*
 * Describes a view pane class for on-demand loading. An instance is built either from a Type,
 * which is validated and yields its ID from ViewPaneIDAttribute, or from an ID alone.
 * CreateInstance builds a pane from RealType, and UniqueID, DemandType and ClassName supply the
 * keys the base class uses.
 */
using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;

namespace DevExpress.CodeRush.Core
{
    public class ViewPaneType : LoadOnDemandType
    {
        private string _PaneID;

        public ViewPaneType(Type type)
            : base(type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            // The type must be a strict subclass; ViewPaneBase itself is refused.
            if (!type.IsSubclassOf(typeof(ViewPaneBase)))
                throw new ArgumentException(String.Format("parameter, \"type\" must descend from \"{0}\"", typeof(ViewPaneBase).FullName), "type");
            // Unlike ViewPaneBase.ViewName, this lookup also searches base classes, so a subclass
            // without its own attribute takes the first one found.
            object[] attrs = type.GetCustomAttributes(typeof(ViewPaneIDAttribute), true);
            if (attrs.Length > 0)
                _PaneID = ((ViewPaneIDAttribute)attrs[0]).ID;
            else
                throw new Exception(String.Format("ViewPaneID attribute not found for {0}. Please add this attribute and specify a unique ID to identify this ViewPane.", type.FullName));
        }

        /// <summary>
        /// Only the ID is set. No type is checked or read here.
        /// </summary>
        public ViewPaneType(string paneID)
        {
            _PaneID = paneID;
        }

        public ViewPaneBase CreateInstance()
        {
            // A failed construction is logged and returns null, so callers must check the result.
            try
            {
                return (ViewPaneBase)Activator.CreateInstance(RealType);
            }
            catch (Exception ex)
            {
                LogBase<Log>.SendException("Exception occurred creating ViewPaneBase.", ex);
                return null;
            }
        }

        public string PaneID { get { return _PaneID; } }
        protected override string UniqueID { get { return PaneID; } }
        protected override DemandType DemandType { get { return DevExpress.CodeRush.Common.DemandType.ViewPane; } }
        protected override string ClassName { get { return "ViewPane"; } }
    }
}
