/*
 * Declares the duplicate code window's animation states, its combinable cluster display options
 * and three event handler signatures.
 */
using D = DevExpress.CodeRush.Core;
using P = DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode;
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using DevExpress.CodeRush.StaticAnalysisTools;

namespace CR_DuplicateCodeUI
{
    public enum AnimationMode
    {
        None,
        Searching,
        Found,
        Clean,
        Paused,
        WaitingToCheck
    };

    /// <summary>
    /// Specifies the Duplicate Code Cluster display within the tree list.
    /// </summary>
    [Flags]
    public enum ClusterDisplayFlags
    {
        /// <summary>
        /// None is zero, so HasFlag(None) is always true; test other members with a bitwise AND
        /// instead.
        /// </summary>
        None            = 0x0000,
        ShowFiles       = 0x0001,
        ShowProject     = 0x0002,
        LinearView      = 0x0004,
        UseExtendedClustersView = 0x0008,
        /// <summary>
        /// Default is 0x0004 | 0x0008, meaning LinearView plus UseExtendedClustersView, with
        /// ShowFiles and ShowProject off.
        /// </summary>
        Default         = 0x000C
    }

    public delegate void BackgroundThreadWorkStartedEventHandler(object sender, BackgroundThreadWorkStartedEventArgs args);
    public delegate void ActiveHighlightingChangedEventHandler(object sender, ActiveHighlightingChangedEventArgs args);
    public delegate void IntValueEventHangler(object sender, int count);

}
