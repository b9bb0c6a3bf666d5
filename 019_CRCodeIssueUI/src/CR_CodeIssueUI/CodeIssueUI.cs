/*
 * Declares the shared contract for a code issue display: a lifecycle of Start, which takes an
 * options object, and Stop; registration of text views through Add, Remove and Clear; and repaint
 * requests through Invalidate and InvalidateSolution. NavigateDirection is a three-value direction
 * with an explicit no-direction case.
 */
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StaticAnalysisTools;
using DevExpress.CodeRush.StructuralParser;

using WinFont = System.Drawing.Font;
using CheckBox = DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit;
using SolidBrush = System.Drawing.SolidBrush;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;
using System.Web.UI;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// None is the first member and so the zero value, which means an unset direction field reads
    /// as no navigation.
    /// </summary>
    public enum NavigateDirection
    {
        None,
        Backward,
        Forward
    }

    public interface ICodeIssueUI
    {
        void Start(ICodeIssueUIOptions options);
        void Stop();

        bool CanShow(SolutionElement solution, TextDocument document);
        void Add(TextView view);
        void Remove(TextView view);
        void Clear();
        void Invalidate();
        void InvalidateSolution();

        /// <summary>
        /// The interface offers only a getter, so through this contract options can only be
        /// supplied via Start.
        /// </summary>
        ICodeIssueUIOptions Options { get; }
    }
}
