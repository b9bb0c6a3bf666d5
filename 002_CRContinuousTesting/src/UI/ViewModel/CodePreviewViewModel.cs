/*
 * Holds the bindable state of the code preview. Update finds preview data for the selected
 * method's file, copies its span lists into the bound properties and scrolls the method into view.
 * Data is cached per lower-cased path: a document edited since the last method discovery is served
 * from the cache with only its active spans refreshed, while any other document is rebuilt from
 * its current text. Initialize must run before Update, since lookups use Interop and the edit
 * handler uses the service; Close detaches the handlers and empties both collections.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using CR_ContinuousTesting.Core;
using CR_ContinuousTesting.Core.Events;
using CR_ContinuousTesting.UI.View;
using CR_ContinuousTesting.UI.View.CodeView;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows.Media;
using DevExpress.Mvvm;
namespace CR_ContinuousTesting.UI.ViewModel
{

    public class CodePreviewViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Static, so every instance shares one lock object around cachedContent.
        /// </summary>
        static object lockCachedContent = new object();

        CodePreviewView view;
        IContinuousTestingService service;

        Dictionary<string, CodePreviewSyntaxData> cachedContent;
        /// <summary>
        /// Lower-cased paths of documents edited since discovery last reported methods for them.
        /// </summary>
        HashSet<string> changedDocuments;

        public CodePreviewViewModel(CodePreviewView view)
        {
            this.view = view;
            cachedContent = new Dictionary<string, CodePreviewSyntaxData>();
            changedDocuments = new HashSet<string>();
        }

        public ICodeRushInterop Interop
        {
            get { return GetProperty(() => Interop); }
            set { SetProperty(() => Interop, value); }
        }

        public IContinuousTestingFormatMap FormatMap
        {
            get { return GetProperty(() => FormatMap); }
            set { SetProperty(() => FormatMap, value); }
        }

        public Brush Background
        {
            get { return GetProperty(() => Background); }
            set { SetProperty(() => Background, value); }
        }

        public CodePreviewSyntaxData Content
        {
            get { return GetProperty(() => Content); }
            set { SetProperty(() => Content, value); }
        }

        public IEnumerable<LineTextSpan> ActiveSpans
        {
            get { return GetProperty(() => ActiveSpans); }
            set { SetProperty(() => ActiveSpans, value); }
        }

        public IEnumerable<LineTextSpan> CoveredSpans
        {
            get { return GetProperty(() => CoveredSpans); }
            set { SetProperty(() => CoveredSpans, value); }
        }

        public IEnumerable<LineTextSpan> NotCoveredSpans
        {
            get { return GetProperty(() => NotCoveredSpans); }
            set { SetProperty(() => NotCoveredSpans, value); }
        }

        /// <summary>
        /// Scrolls to one line above the method's start. If the container, its formatter or enough
        /// formatted lines are missing, nothing moves. Otherwise the Y of that formatted line
        /// becomes the vertical offset, which the container then clamps.
        /// </summary>
        void ScrollToFirstLine(IMethodInfo info)
        {
            int firstLine = Content.GetFirstLine(info);

            ScrollableLineContainer container = view.scrollableContainer;
            if (container == null || container.ActiveFormatter == null)
                return;
            IEnumerable<IFormattedLine> lines = container.ActiveFormatter.GetFormattedLines(container.Content);
            if (lines == null || lines.Count() <= firstLine)
                return;
            System.Windows.Point firstLinePoint = lines.Point(firstLine);
            container.SetVerticalOffset(firstLinePoint.Y);
        }

        CodePreviewSyntaxData GetPreviewContent(string filePath, IEnumerable<IMethodInfo> activeInfos, IEnumerable<IMethodInfo> infos)
        {
            if (activeInfos == null || infos == null)
                return null;
            string normalizedPath = GetFilePath(filePath);
            if (string.IsNullOrEmpty(normalizedPath))
                return null;
            // For an edited document the cached data is reused so its text still lines up with the
            // sequence positions from the last discovery; the passed infos are ignored and only
            // the active set is replaced. No cached entry means no preview.
            if (changedDocuments.Contains(normalizedPath))
            {
                bool hasContentValue = false;
                CodePreviewSyntaxData content;
                lock (lockCachedContent)
                {
                    hasContentValue = cachedContent.TryGetValue(normalizedPath, out content);
                }
                if (!hasContentValue || content == null)
                    return null;
                    content.UpdateActiveSpans(activeInfos);
                    return content;
            }
            // Unchanged documents are rebuilt from the current text on every call, replacing any
            // cached entry.
            return GetData(normalizedPath, activeInfos, infos);
        }

        CodePreviewSyntaxData GetData(string filePath, IEnumerable<IMethodInfo> activeInfos, IEnumerable<IMethodInfo> infos)
        {
            string code = Interop.GetDocumentText(filePath);
            string language = Interop.GetLanguageID(Path.GetExtension(filePath));
            CodePreviewSyntaxData content = new CodePreviewSyntaxData(Interop, code, language, activeInfos, infos);
            lock (lockCachedContent)
            {
                cachedContent[filePath] = content;
            }
            return content;
        }

        /// <summary>
        /// Lower-casing makes cache and change keys case-insensitive, e.g. Foo.cs and foo.cs share
        /// one entry; null passes through as null.
        /// </summary>
        string GetFilePath(string filePath)
        {
            if (filePath == null)
                return null;
            return filePath.ToLower();
        }

        /// <summary>
        /// Discovery yields fresh sequence positions, so affected files stop being treated as
        /// changed and cached entries of documents no longer marked changed are dropped.
        /// </summary>
        private void ehMethodsDiscovered(object sender, MethodsDiscoveredEventArgs e)
        {
            foreach (Core.IMethodInfo info in e.Result.Removed)
                changedDocuments.Remove(GetFilePath(info.FilePath));
            foreach (Core.IMethodInfo info in e.Result.Added)
                changedDocuments.Remove(GetFilePath(info.FilePath));
            foreach (Core.IMethodInfo info in e.Result.Updated)
                changedDocuments.Remove(GetFilePath(info.FilePath));
            lock (lockCachedContent)
            {
                // ToList copies the keys first, since removing from the dictionary while
                // enumerating its Keys would throw; e.g. with a.cs and b.cs cached and only b.cs
                // still changed, a.cs is removed.
                foreach (string key in cachedContent.Keys.Where(k => !changedDocuments.Contains(k)).ToList())
                    cachedContent.Remove(key);
            }
        }

        /// <summary>
        /// Stores a snapshot of the document's text at this event if the file has no cache entry
        /// yet. An existing entry is kept, so later edits leave the first snapshot in place until
        /// discovery drops it. Errors are logged, not rethrown, so they do not reach the event
        /// source.
        /// </summary>
        private void EventNexus_TextBufferChanging(DevExpress.ZenmeRix.TextBuffers.TextBufferChangingEventArgs ea)
        {
            try
            {
                var textBuffer = ea.TextBuffer;
                if (textBuffer == null)
                    return;
                string filePath = GetFilePath(textBuffer.FullName);
                if (string.IsNullOrEmpty(filePath))
                    return;
                bool hasContentValue = false;
                lock (lockCachedContent)
                {
                    hasContentValue = cachedContent.ContainsKey(filePath);
                }
                if (hasContentValue)
                    return;

                // The same list is passed as both sets, so every method's spans also count as
                // active until Update replaces the active set.
                var infos = service.GetMethodsInDocument(filePath);

                GetData(filePath, infos, infos);
            }
            catch(Exception e  )
            {
                LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendException(e);
            }
        }

        /// <summary>
        /// Marks the document as edited so GetPreviewContent serves the cached snapshot instead of
        /// rebuilding.
        /// </summary>
        private void EventNexus_TextBufferChanged(DevExpress.ZenmeRix.TextBuffers.TextBufferChangedEventArgs ea)
        {
            var textBuffer = ea.TextBuffer;
            if (textBuffer == null)
                return;
            string filePath = GetFilePath(textBuffer.FullName);
            if (string.IsNullOrEmpty(filePath))
                return;
            if (changedDocuments.Contains(filePath) == false)
                changedDocuments.Add(filePath);
        }

        public void Initialize(IContinuousTestingService service, ICodeRushInterop interop)
        {
            this.service = service;
            this.service.MethodsDiscovered += ehMethodsDiscovered;
            this.Interop = interop;
            EventNexus.TextBufferChanging += EventNexus_TextBufferChanging;
            EventNexus.TextBufferChanged += EventNexus_TextBufferChanged;
        }

        /// <summary>
        /// Needs Interop set by Initialize and a non-null FormatMap, since the brush is read from
        /// it.
        /// </summary>
        public void UpdateBindings()
        {
            FormatMap = Interop.FormatMap;
            Background = FormatMap.BackgroundBrush;
            
        }
        /// <summary>
        /// The null checks let Close run even when Initialize never set the service; the EventNexus
        /// handlers are detached either way.
        /// </summary>
        public void Close()
        {

            lock(lockCachedContent)
            {
                if (cachedContent != null)
                    cachedContent.Clear();
            }
            if (changedDocuments != null)
                changedDocuments.Clear();
            if (service != null)
                service.MethodsDiscovered -= ehMethodsDiscovered;
            EventNexus.TextBufferChanging -= EventNexus_TextBufferChanging;
            EventNexus.TextBufferChanged -= EventNexus_TextBufferChanged;
        }

        /// <summary>
        /// A null method or a failed lookup leaves the span properties as they were, but a null
        /// method also clears Content. Content is set before the spans, and scrolling runs last
        /// because it reads Content and the container's lines.
        /// </summary>
        public void Update(IMethodInfo info, IEnumerable<IMethodInfo> activeInfos, IEnumerable<IMethodInfo> infos)
        {
            if (info == null)
            {
                Content = null;
                return;
            }
            Content = GetPreviewContent(info.FilePath, activeInfos, infos);
            if (Content == null)
                return;
            ActiveSpans = Content.ActiveSpans;
            CoveredSpans = Content.CoveredSpans;
            NotCoveredSpans = Content.NotCoveredSpans;
            ScrollToFirstLine(info);
        }
    }
}
