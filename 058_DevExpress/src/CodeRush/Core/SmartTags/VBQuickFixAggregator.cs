/*
 * Puts this object in place of the Visual Basic language service's private quick-fix aggregator,
 * found by reflection, and keeps the one it replaced in _OldAggregator. GetFixes first asks that
 * previous aggregator for its fixes. When the caret of the active view lies inside the requested
 * range of the same file, it then appends the fixes supplied by GetQuickFixes handlers. The
 * constructor installs the aggregator. Dispose puts the previous aggregator back and clears
 * _OldAggregator, and Register can install it again after that.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.CodeRush.SmartTags;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualBasic.QuickFixes;

namespace DevExpress.CodeRush.Core.SmartTags
{
    public class VBQuickFixAggregator : IQuickFixAggregator, IVBQuickFixAggregator, IDisposable
    {
        private IQuickFixAggregator _OldAggregator;

        public VBQuickFixAggregator()
        {
            SetQuickFixAggregator(this, ref _OldAggregator);
        }

        /// <summary>
        /// The field stays unchanged and oldAggregator is left as it was when the language service
        /// is unavailable, the field holds null, newAggregator is null, or the field already holds
        /// newAggregator; otherwise the current value goes into oldAggregator and newAggregator is
        /// written.
        /// </summary>
        private void SetQuickFixAggregator(IQuickFixAggregator newAggregator, ref IQuickFixAggregator oldAggregator)
        {
            Microsoft.VisualBasic.LanguageService languageService;
            // Reading Instance can throw; that case is handled the same as a null service, so no
            // replacement happens.
            try
            {
                languageService = Microsoft.VisualBasic.LanguageService.Instance;
            }
            catch
            {
                languageService = null;
            }
            if (languageService == null)
                return;

            FieldInfo field = languageService.GetType().GetField("_quickFixAggregator", BindingFlags.Instance | BindingFlags.NonPublic);
            IQuickFixAggregator current = (IQuickFixAggregator)field.GetValue(languageService);
            // If nothing is installed here, _OldAggregator stays null and GetFixes returns an
            // empty array until Register succeeds.
            if (current == null || newAggregator == null || current == newAggregator)
                return;

            oldAggregator = current;
            field.SetValue(languageService, newAggregator);
        }

        /// <summary>
        /// Keeps only the entries that implement IQuickFixInfo, in order; for example {fixA, "x",
        /// fixB} becomes [fixA, fixB], so non-matching entries are dropped from the combined
        /// result.
        /// </summary>
        private List<IQuickFixInfo> FormExists(object[] existingFixes)
        {
            List<IQuickFixInfo> result = new List<IQuickFixInfo>();
            foreach (object fix in existingFixes)
            {
                IQuickFixInfo info = fix as IQuickFixInfo;
                if (info != null)
                    result.Add(info);
            }
            return result;
        }

        /// <summary>
        /// Lazy iterator: the event is raised only when the sequence is enumerated, and each
        /// enumeration raises it again; only IVBQuickFixInfo entries are wrapped, and others are
        /// skipped.
        /// </summary>
        private IEnumerable<IQuickFixInfo> OnGetQuickFixes()
        {
            if (GetQuickFixes == null)
                yield break;

            GetQuickFixesEventArgs args = new GetQuickFixesEventArgs();
            GetQuickFixes(this, args);
            if (args.QuickFixes == null)
                yield break;

            foreach (object fix in args.QuickFixes)
            {
                IVBQuickFixInfo info = fix as IVBQuickFixInfo;
                if (info != null)
                    yield return new VBQuickFixInfo(info);
            }
        }

        private void AddOwnFixes(List<IQuickFixInfo> exists)
        {
            if (exists == null)
                return;

            foreach (IQuickFixInfo fix in OnGetQuickFixes())
                exists.Add(fix);
        }

        /// <summary>
        /// True only when there is an active document whose full name equals the VB source file
        /// behind fileHandle, its active view is active, and the caret falls in the converted
        /// range.
        /// </summary>
        private bool CanAddOwnFixInfo(IntPtr fileHandle, int startLine, int startColumn, int endLine, int endColumn)
        {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return false;

            Microsoft.VisualBasic.SourceFile sourceFile = new Microsoft.VisualBasic.SourceFile(Microsoft.VisualBasic.LanguageService.Instance.Host, fileHandle);
            if (((Document)document).FullName != sourceFile.FileName)
                return false;

            TextView view = document.ActiveView;
            if (view == null || !view.IsActive)
                return false;

            // Converts to one-based positions; the end column gets one column more than the start,
            // e.g. (0,4)-(0,9) becomes (1,5)-(1,11).
            SourceRange range = new SourceRange(startLine + 1, startColumn + 1, endLine + 1, endColumn + 2);
            return range.Contains(view.Caret.SourcePoint);
        }

        /// <summary>
        /// The disposing flag is not consulted; restoring is skipped when the saved aggregator is
        /// this instance, and clearing _OldAggregator lets Register reinstall later.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_OldAggregator == null)
                return;

            IQuickFixAggregator previous = null;
            if ((object)_OldAggregator != this)
                SetQuickFixAggregator(_OldAggregator, ref previous);
            _OldAggregator = null;
        }

        public object[] GetFixes(IntPtr fileHandle, int startLine, int startColumn, int endLine, int endColumn, int errorId)
        {
            if (_OldAggregator == null)
                return new object[0];

            // The previous aggregator's result is returned unchanged whenever the own-fix path is
            // not taken.
            object[] fixes = _OldAggregator.GetFixes(fileHandle, startLine, startColumn, endLine, endColumn, errorId);
            // Any exception while checking the caret or collecting own fixes falls back to the
            // previous aggregator's fixes.
            try
            {
                if (!CanAddOwnFixInfo(fileHandle, startLine, startColumn, endLine, endColumn))
                    return fixes;

                List<IQuickFixInfo> allFixes = FormExists(fixes);
                AddOwnFixes(allFixes);
                return allFixes.ToArray();
            }
            catch
            {
                return fixes;
            }
        }

        /// <summary>
        /// Installs only while no previous aggregator is held, e.g. after Dispose or when
        /// installation in the constructor found nothing.
        /// </summary>
        public void Register()
        {
            if (_OldAggregator == null)
                SetQuickFixAggregator(this, ref _OldAggregator);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Handlers fill args.QuickFixes; a null collection adds nothing.
        /// </summary>
        public event EventHandler<GetQuickFixesEventArgs> GetQuickFixes;
    }

    /// <summary>
    /// Adapter that exposes an IVBQuickFixInfo as an IQuickFixInfo; Apply and ApplyHook both call
    /// Invoke, and ShowMessageBoxes always reads true while its setter ignores the value.
    /// </summary>
    internal class VBQuickFixInfo : IQuickFixInfo, Microsoft.VisualBasic.INeedUIDisabledForTestHook, IQuickFixInfoApplyHook
    {
        private IVBQuickFixInfo _Info;

        public VBQuickFixInfo(IVBQuickFixInfo info)
        {
            _Info = info;
        }

        public string DisplayName
        {
            get { return _Info.DisplayName; }
        }

        public void Apply()
        {
            _Info.Invoke();
        }

        public void ApplyHook()
        {
            _Info.Invoke();
        }

        public bool ShowMessageBoxes
        {
            get { return true; }
            set { }
        }
    }
}
