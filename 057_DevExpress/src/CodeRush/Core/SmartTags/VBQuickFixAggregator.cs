/*
 * Hooks into the Visual Basic language service's quick-fix lookup by using reflection to swap its
 * private "_quickFixAggregator" field for this object, keeping the replaced aggregator so requests
 * can be forwarded to it and it can be put back on dispose. GetFixes first asks the replaced
 * aggregator. If the active view's caret lies inside the requested span of the same file, it then
 * appends the fixes that GetQuickFixes handlers supply, each wrapped in VBQuickFixInfo. The
 * constructor tries to install; if the service is unavailable, Register can retry later.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.QuickFixes;
using SourceFile = Microsoft.VisualBasic.SourceFile;
using DevExpress.CodeRush.SmartTags;
using DevExpress.CodeRush;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.SmartTags
{
    public class VBQuickFixAggregator : IQuickFixAggregator, IVBQuickFixAggregator, IDisposable
    {
        /// <summary>
        /// The aggregator this object replaced; null means this object is not installed, which
        /// GetFixes and Register rely on as their state flag.
        /// </summary>
        IQuickFixAggregator _OldAggregator;
        public VBQuickFixAggregator()
        {
            SetQuickFixAggregator(this, ref _OldAggregator);
        }
        void SetQuickFixAggregator(IQuickFixAggregator newAggregator, ref IQuickFixAggregator oldAggregator)
        {
            LanguageService langService;
            // Reading the service instance may throw; that case is treated like an absent service,
            // so nothing is installed.
            try
            {
                langService = LanguageService.Instance;
            }
            catch
            {
                langService = null;
            }
            if (langService == null)
                return;
            FieldInfo fi = langService.GetType().GetField("_quickFixAggregator", BindingFlags.NonPublic | BindingFlags.Instance);
            IQuickFixAggregator oldValue = (IQuickFixAggregator)fi.GetValue(langService);
            // Skips a missing old value, a null replacement, or one already in place, so the
            // aggregator never forwards to itself.
            if (oldValue == null || newAggregator == null || oldValue == newAggregator)
                return;
            oldAggregator = oldValue;
            fi.SetValue(langService, newAggregator);
        }
        List<IQuickFixInfo> FormExists(object[] existingFixes)
        {
            List<IQuickFixInfo> result = new List<IQuickFixInfo>();
            // Entries that do not implement IQuickFixInfo are dropped, so they are absent from the
            // merged result.
            foreach (object tmpFix in existingFixes)
            {
                IQuickFixInfo fix = tmpFix as IQuickFixInfo;
                if (fix != null)
                    result.Add(fix);
            }
            return result;
        }
        /// <summary>
        /// Runs lazily as an iterator: the event is raised only when the sequence is enumerated,
        /// and only items implementing IVBQuickFixInfo are wrapped and returned.
        /// </summary>
        IEnumerable<IQuickFixInfo> OnGetQuickFixes()
        {
            if (GetQuickFixes != null)
            {
                GetQuickFixesEventArgs args = new GetQuickFixesEventArgs();
                GetQuickFixes(this, args);
                if (args.QuickFixes != null)
                    foreach (object obj in args.QuickFixes)
                    {
                        IVBQuickFixInfo fix = obj as IVBQuickFixInfo;
                        if (fix != null)
                            yield return new VBQuickFixInfo(fix);
                    }
            }
            yield break;
        }
        void AddOwnFixes(List<IQuickFixInfo> exists)
        {
            if (exists == null)
                return;
            foreach (IQuickFixInfo info in OnGetQuickFixes())
                exists.Add(info);            
        }
        bool CanAddOwnFixInfo(IntPtr fileHandle, int startLine, int startColumn, int endLine, int endColumn)
        {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return false;
            SourceFile vbDocument = new SourceFile(LanguageService.Instance.Host, fileHandle);
            if (document.FullName != vbDocument.FileName)
                return false;
            TextView view = document.ActiveView;
            if (view == null || !view.IsActive)
                return false;
            SourceRange range = new SourceRange(startLine + 1, startColumn + 1, endLine + 1, endColumn + 2);
            return range.Contains(view.Caret.SourcePoint);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (_OldAggregator != null)
            {
                IQuickFixAggregator oldValue = null;
                // The field is set back to the saved aggregator; the value read out of it,
                // normally this object, is discarded.
                if (_OldAggregator != this)
                    SetQuickFixAggregator(_OldAggregator, ref oldValue);
                oldValue = null;
                _OldAggregator = null;
            }
        }
        #region IQuickFixAggregator Members
        public object[] GetFixes(IntPtr fileHandle, int startLine, int startColumn, int endLine, int endColumn, int errorId)
        {
            // Without a saved aggregator there is nothing to forward to, so no fixes are offered.
            if (_OldAggregator == null)
                return new object[0]; //we haven't a validate state
            object[] existsFixes = _OldAggregator.GetFixes(fileHandle, startLine, startColumn, endLine, endColumn, errorId);
            // Any failure while adding own fixes falls back to the forwarded fixes, so they are
            // still shown.
            try
            {
                if (!CanAddOwnFixInfo(fileHandle, startLine, startColumn, endLine, endColumn))
                    return existsFixes;
                List<IQuickFixInfo> result = FormExists(existsFixes);
                AddOwnFixes(result);
                return result.ToArray();
            }
            catch
            {
                return existsFixes;
            }
        }
        #endregion

        #region IVBQuickFixAggregator

        public event EventHandler<GetQuickFixesEventArgs> GetQuickFixes;
        
        /// <summary>
        /// Retries installation when the constructor found no language service or no existing
        /// aggregator.
        /// </summary>
        public void Register()
        {
            if (_OldAggregator == null)
                SetQuickFixAggregator(this, ref _OldAggregator);
        }

        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }

    /// <summary>
    /// Wraps an IVBQuickFixInfo so it can be listed as an IQuickFixInfo; both Apply and ApplyHook
    /// just invoke the wrapped fix.
    /// </summary>
    class VBQuickFixInfo : IQuickFixInfo, INeedUIDisabledForTestHook, IQuickFixInfoApplyHook
    {
        IVBQuickFixInfo _Info;
        public VBQuickFixInfo(IVBQuickFixInfo info)
        {
            _Info = info;
        }
        #region IQuickFixInfo Members

        public string DisplayName
        {
            get { return _Info.DisplayName; }
        }

        public void Apply()
        {
            _Info.Invoke();
        }

        #endregion

        #region IQuickFixInfoApplyHook Members

        public void ApplyHook()
        {
            _Info.Invoke();
        }

        /// <summary>
        /// Always reports true; assignments are ignored.
        /// </summary>
        public bool ShowMessageBoxes
        {
            get { return true; }
            set {}
        }

        #endregion
    }
}
