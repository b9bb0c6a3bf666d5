using System;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.ZenmeRix.Platform;

namespace DevExpress.CodeRush.PlugInCore
{
    /// <summary>
    /// Hidden from the toolbox and IntelliSense so only older plug-ins that already reference this
    /// type keep compiling; new code should derive from ZenmeRixEvents.
    /// </summary>
    [ToolboxItem(false), EditorBrowsableAttribute(EditorBrowsableState.Never),
    Obsolete("Use DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents")]
    public class CodeRushEvents : ZenmeRixEvents
    {
        public CodeRushEvents(IContainer container)
            : base(container)
        {
            // Adds itself to the container so it is disposed along with its owner.
            container.Add(this);
        }
        public CodeRushEvents()
        { }
    }

}
