using System;
using EnvDTE;
using DevExpress.CodeRush.Diagnostics.Core;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The designer views of documents, as plug-ins reach them through CodeRush.Designer: whether
    /// the active window is a designer, activating a document's designer, and switching between a
    /// document's code and designer views.
    /// </summary>
    public sealed class DesignerServices : Service
    {
        const string STR_ViewCode = "View.ViewCode";
        const string STR_ViewDesigner = "View.ViewDesigner";

        internal DesignerServices()
        {
        }

        protected internal override string Name
        {
            get { return ServiceNames.Designer; }
        }

        public bool Activate(Document doc)
        {
            return Activate(doc.DocumentObject);
        }

        public bool Activate(EnvDTE.Document doc)
        {
            return Activate(doc, true);
        }

        public bool Activate(Document doc, bool forceOpen)
        {
            return Activate(doc.DocumentObject, forceOpen);
        }

        /// <summary>
        /// Activates the first designer window of the document; with none open and forceOpen set, the
        /// document is opened in its designer view instead, and false is returned.
        /// </summary>
        public bool Activate(EnvDTE.Document doc, bool forceOpen)
        {
            if (doc == null)
                return false;
            EnvDTE.Windows windows = null;
            try
            {
                windows = doc.Windows;
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
            if (windows != null)
                foreach (Window window in windows)
                    if (CodeRush.Windows.IsDesigner(window))
                    {
                        window.Activate();
                        return true;
                    }
            if (forceOpen)
                CodeRush.ApplicationObject.ItemOperations.OpenFile(doc.FullName, EnvDTE.Constants.vsViewKindDesigner);
            return false;
        }

        /// <summary>
        /// Shows the code of the active designer, or the designer of the active code window.
        /// </summary>
        public void ToggleCodeAndDesignerViews()
        {
            CodeRush.ApplicationObject.ExecuteCommand(IsActive ? STR_ViewCode : STR_ViewDesigner, "");
        }

        public bool IsActive
        {
            get
            {
                DTE dte = CodeRush.ApplicationObject;
                if (dte == null)
                    return false;
                Window active = dte.ActiveWindow;
                return active != null && CodeRush.Windows.IsDesigner(active);
            }
        }
    }
}
