/*
 * Implements IUpdater by delegating both lifecycle calls to static UpdaterHelper methods, so this
 * class holds no state of its own: initializing adds the helper's open-window handler and
 * finalizing removes it.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Microsoft.VisualStudio.Shell;
using System.Reflection;
using System.Windows.Media;
using Microsoft.VisualStudio.ExtensionsExplorer;
using System.Windows.Automation;
using System.Windows.Input;
using Microsoft.VisualStudio.ExtensionManager;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows.Threading;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.ExtensionManager.UI;
using Microsoft.VisualStudio.ExtensionManager.VSPackage;
using System.Collections;
using System.Linq;

namespace DevExpress.CodeRush.Update
{
    public class Updater10 : IUpdater
    {
        /// <summary>
        /// Undoes InitializeUpdater, so the two calls are meant to be made as a pair.
        /// </summary>
        public void FinalizeUpdater()
        {
            UpdaterHelper.RemoveHandlerToOpenWindow();
        }

        /// <summary>
        /// Adds the handler through UpdaterHelper.
        /// </summary>
        public void InitializeUpdater()
        {
            UpdaterHelper.AddHandlerToOpenWindow();
        }
    }
}
