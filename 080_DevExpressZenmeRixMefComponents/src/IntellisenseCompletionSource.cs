/*
 * A completion source that adds CodeRush completions to Visual Studio completion sessions.
 * AugmentCompletionSession builds two argument objects from the session's caret, file and element,
 * and from the "shim" set's applicable range. It raises the collecting event and then lets each
 * available completion provider add sets to the same arguments. The collected sets are then merged
 * into the session: a set whose name matches an existing set's DisplayName rebuilds that set with
 * the CodeRush completions placed around the Visual Studio ones, and every other set is appended
 * as a new set. The set the providers marked as selected is stored in the session property
 * "DxSelectedSet", which IntellisenseCommandHandler reads to reselect it.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Wpf;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;

using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Completion = DevExpress.CodeRush.Core.Completion;
using CompletionSet = DevExpress.CodeRush.Core.CompletionSet;

#endregion

namespace DevExpress.ZenmeRix.MefComponents
{
    /// <summary>
    /// Holds the buffer it was created for; the buffer's current snapshot is used to convert
    /// CodeRush source ranges to snapshot positions.
    /// </summary>
    internal class IntellisenseCompletionSource : ICompletionSource, IDisposable
    {
        public IntellisenseCompletionSource(ITextBuffer buffer)
        {
            _buffer = buffer;
        }

        /// <summary>
        /// Wraps each Visual Studio completion in a CodeRush completion, keeping insertion text,
        /// display text and description, and storing the original in Tag.
        /// </summary>
        List<Completion> GetDxCompletionList(Microsoft.VisualStudio.Language.Intellisense.CompletionSet completionSet)
        {
            List<Completion> list = new List<Completion>();
            foreach(Microsoft.VisualStudio.Language.Intellisense.Completion vsCompletion in completionSet.Completions)
            {
                Completion completion = new Completion(vsCompletion.InsertionText);
                completion.Description = IntellisenseHelper.GetVsCompletionDescription(vsCompletion);

                completion.DisplayText = vsCompletion.DisplayText;
                completion.Tag = vsCompletion;
                list.Add(completion);
            }
            return list;
        }
        /// <summary>
        /// Returns false, leaving both outputs null, when the session has no CodeRush text view,
        /// caret or active file. Both argument objects share the same caret point, file and element
        /// under the caret.
        /// </summary>
        bool InitArgs(ICompletionSession session, IList<Microsoft.VisualStudio.Language.Intellisense.CompletionSet> completionSets, string providerName, out CheckCompletionProviderAvailabilityEventArgs availabilityArgs, out IntellisenseCollectingCompletionsEventArgs collectingArgs)
        {
            availabilityArgs = null;
            collectingArgs = null;

            TextView textView = IntellisenseHelper.GetTextView(session);
            SourceFile file = IntellisenseHelper.GetActiveFile(session);
            if (textView == null || textView.Caret == null || file == null)
                return false;

            SourcePoint sourcePoint = textView.Caret.SourcePoint;
            LanguageElement element = file.GetChildAt(sourcePoint);

            // Stays empty when no set has the moniker "shim"; otherwise the first such set's
            // ApplicableTo is used.
            SourceRange vsApplicableTo = SourceRange.Empty;
            foreach(Microsoft.VisualStudio.Language.Intellisense.CompletionSet set in completionSets)
            {
                if (set.Moniker == "shim")
                {
                    vsApplicableTo = SourceRangeConverter.GetSourceRange(set.ApplicableTo);
                    break;
                }
            }

            availabilityArgs = new CheckCompletionProviderAvailabilityEventArgs(textView, sourcePoint, file, element, providerName);
            collectingArgs = new IntellisenseCollectingCompletionsEventArgs(textView, sourcePoint, file, element, vsApplicableTo);
            return true;
        }
        /// <summary>
        /// Builds the list in three groups: the CodeRush completions marked Above, then the Visual
        /// Studio set's completions, then the remaining CodeRush completions, each group keeping
        /// its source order. Example: Visual Studio [a, b] with CodeRush [X Above, Y, Z Above]
        /// gives [X, Z, a, b, Y]. A null vsSet yields just the CodeRush completions, and a null
        /// dxSet yields a copy of the Visual Studio ones.
        /// </summary>
        IEnumerable<Microsoft.VisualStudio.Language.Intellisense.Completion> GetVsCompletions(CompletionSet dxSet, Microsoft.VisualStudio.Language.Intellisense.CompletionSet vsSet)
        {
            List<Microsoft.VisualStudio.Language.Intellisense.Completion> result = new List<Microsoft.VisualStudio.Language.Intellisense.Completion>();
            if (vsSet != null)
                result.AddRange(vsSet.Completions);

            if (dxSet != null)
            {
                List<Microsoft.VisualStudio.Language.Intellisense.Completion> resultTopPriorityList = null;
                List<Microsoft.VisualStudio.Language.Intellisense.Completion> lowPriorityResultList = null;
                foreach (Completion dxCompletion in dxSet.Completions)
                {
                    Microsoft.VisualStudio.Language.Intellisense.Completion vsCompletion = IntellisenseHelper.GetVsCompletion(dxCompletion);
                    if (dxCompletion.ShowType == CompletionShowType.Above)
                    {
                        if (resultTopPriorityList == null)
                            resultTopPriorityList = new List<Microsoft.VisualStudio.Language.Intellisense.Completion>();
                        resultTopPriorityList.Add(vsCompletion);
                    }
                    else
                    {
                        if (lowPriorityResultList == null)
                            lowPriorityResultList = new List<Microsoft.VisualStudio.Language.Intellisense.Completion>();
                        lowPriorityResultList.Add(vsCompletion);
                    }
                }

                if (resultTopPriorityList != null && resultTopPriorityList.Count > 0)
                    result.InsertRange(0, resultTopPriorityList);
                if (lowPriorityResultList != null && lowPriorityResultList.Count > 0)
                    result.AddRange(lowPriorityResultList);
            }
            return result;
        }
        /// <summary>
        /// The first pass replaces matched sets in place, so each keeps its position in the
        /// session's list. The second pass appends the collected sets whose names matched no
        /// existing DisplayName. checkedNames records matches so the second pass skips them.
        /// </summary>
        void MergeCompletionsFromEventArgs(IntellisenseCollectingCompletionsEventArgs ea, IList<Microsoft.VisualStudio.Language.Intellisense.CompletionSet> completionSets, ICompletionSession session)
        {
            List<string> checkedNames = new List<string>();

            for (int i = 0; i < completionSets.Count; i++)
            {
                string name = completionSets[i].DisplayName;
                CompletionSet dxCompletionSet;
                // A name mapped to a null set counts as unmatched here, so the first pass leaves
                // that Visual Studio set untouched.
                if (ea.CompletionSets.TryGetValue(name, out dxCompletionSet) && dxCompletionSet != null)
                {
                    checkedNames.Add(name);
                    Microsoft.VisualStudio.Language.Intellisense.CompletionSet vsCompletionSet = completionSets[i];
                    IEnumerable<Microsoft.VisualStudio.Language.Intellisense.Completion> completions = GetVsCompletions(dxCompletionSet, vsCompletionSet);
                    // The replacement span keeps the Visual Studio span's behaviour, except that
                    // GetSpan(snapshot) returns the CodeRush ApplicableTo range converted in the
                    // current snapshot.
                    var span = new IntellisenseCompletionTrackingSpan(vsCompletionSet.ApplicableTo, _buffer.CurrentSnapshot, dxCompletionSet.ApplicableTo);

                    // The rebuilt set keeps the original moniker and display name; its builder
                    // list is always empty.
                    Microsoft.VisualStudio.Language.Intellisense.CompletionSet newSet = new Microsoft.VisualStudio.Language.Intellisense.CompletionSet(
                        vsCompletionSet.Moniker,
                        vsCompletionSet.DisplayName,
                        span,
                        completions,
                        Enumerable.Empty<Microsoft.VisualStudio.Language.Intellisense.Completion>());

                    completionSets[i] = newSet;
                    // The property is set for each match; a later match in the same session
                    // replaces the stored set.
                    if (ea.SelectedCompletionSet != null && ea.SelectedCompletionSet == dxCompletionSet)
                        session.Properties["DxSelectedSet"] = newSet;
                }
            }
            foreach (KeyValuePair<string, CompletionSet> pair in ea.CompletionSets)
            {
                string name = pair.Key;
                if (checkedNames.Contains(name))
                    continue;
                CompletionSet dxCompletionSet = pair.Value;
                IEnumerable<Microsoft.VisualStudio.Language.Intellisense.Completion> completions = GetVsCompletions(dxCompletionSet, null);
                // The tracking span runs from the CodeRush ApplicableTo start to its end in the
                // current snapshot and, being EdgeInclusive, grows with text typed at either edge.
                var span = _buffer.CurrentSnapshot.CreateTrackingSpan(
                    new SnapshotSpan(SourceRangeConverter.GetSnapshotPoint(_buffer.CurrentSnapshot, dxCompletionSet.ApplicableTo.Start),
                        SourceRangeConverter.GetSnapshotPoint(_buffer.CurrentSnapshot, dxCompletionSet.ApplicableTo.End)),
                    SpanTrackingMode.EdgeInclusive);

                // Appended sets use the dictionary key as both moniker and display name.
                Microsoft.VisualStudio.Language.Intellisense.CompletionSet newSet = new Microsoft.VisualStudio.Language.Intellisense.CompletionSet(
                    name,
                    name,
                    span,
                    completions,
                    Enumerable.Empty<Microsoft.VisualStudio.Language.Intellisense.Completion>());
                completionSets.Add(newSet);
                if (ea.SelectedCompletionSet != null && ea.SelectedCompletionSet == dxCompletionSet)
                    session.Properties["DxSelectedSet"] = newSet;
            }
        }
        /// <summary>
        /// Throws after Dispose. It returns without adding anything when CodeRush is not loaded or
        /// the IntelliSense features are off.
        /// </summary>
        public void AugmentCompletionSession(ICompletionSession session, IList<Microsoft.VisualStudio.Language.Intellisense.CompletionSet> completionSets)
        {
            if (_disposed)
                throw new ObjectDisposedException("IntellisenseCompletionSource");

            if (!DevExpress.CodeRush.Core.CodeRush.IsLoaded)
                return;

            if (!IntellisenseHelper.IntellisenseFeaturesEnabled)
                return;

            IProfilingTask profiling = null;
            if (ParserServices.HasProfilingService && ParserServices.ProfilingService.LogToDisk)
                profiling = ParserServices.ProfilingService.StartTask("AugmentCompletionSession");

            try
            {
                string providerName;
                // providerName stays null when the session carries no "DxProviderName" property;
                // it is passed on as is to the availability check.
                session.Properties.TryGetProperty<string>("DxProviderName", out providerName);

                CheckCompletionProviderAvailabilityEventArgs paArgs;
                IntellisenseCollectingCompletionsEventArgs ccArgs;
                if (!InitArgs(session, completionSets, providerName, out paArgs, out ccArgs))
                    return;

                // The event is raised before the providers run, and all of them fill the same
                // ccArgs, so the merge sees what both the event handlers and the providers
                // contributed.
                EventNexus.OnIntellisenseCollectingCompletions(ccArgs);

                var providers = DevExpress.CodeRush.Core.CodeRush.Intellisense.GetAvailableCompletionProviders(paArgs);
                foreach (IntellisenseCompletionProvider provider in providers)
                    provider.TryCollectCompletions(ccArgs);

                // If an exception is thrown partway through the merge, it is logged, and sets
                // already replaced or appended stay in completionSets.
                MergeCompletionsFromEventArgs(ccArgs, completionSets, session);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
            finally
            {
                if (profiling != null)
                    ParserServices.ProfilingService.EndTask(profiling);
            }
        }
        /// <summary>
        /// Only marks the source as disposed; later AugmentCompletionSession calls throw.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
        }

        ITextBuffer _buffer;
        bool _disposed = false;
    }

    /// <summary>
    /// Delegates to the original Visual Studio tracking span for everything except
    /// GetSpan(ITextSnapshot), which returns a fixed span computed once from a CodeRush range.
    /// GetStartPoint, GetEndPoint and GetText can therefore describe a different range than
    /// GetSpan(snapshot).
    /// </summary>
    internal class IntellisenseCompletionTrackingSpan : ITrackingSpan
    {
        private ITrackingSpan _OldTrackingSpan;

        private int _SpanStart;
        private int _SpanLength;

        /// <summary>
        /// Converts the range's start and end to positions in the given snapshot and stores the
        /// start and length. Example: a start at position 40 and an end at position 45 give start
        /// 40 and length 5.
        /// </summary>
        public IntellisenseCompletionTrackingSpan(ITrackingSpan oldSpan, ITextSnapshot snapshot, SourceRange range)
        {
            if (oldSpan == null)
                throw new ArgumentNullException("oldSpan");
            if (snapshot == null)
                throw new ArgumentNullException("snapshot");

            _OldTrackingSpan = oldSpan;

            int positionStart = SourceRangeConverter.GetPosition(snapshot, range.Start);
            int positionEnd = SourceRangeConverter.GetPosition(snapshot, range.End);
            _SpanStart = positionStart;
            _SpanLength = positionEnd - positionStart;
        }

        public SnapshotPoint GetStartPoint(ITextSnapshot snapshot)
        {
            return _OldTrackingSpan.GetStartPoint(snapshot);
        }

        public SnapshotPoint GetEndPoint(ITextSnapshot snapshot)
        {
            return _OldTrackingSpan.GetEndPoint(snapshot);
        }

        public Span GetSpan(ITextVersion version)
        {
            return _OldTrackingSpan.GetSpan(version);
        }

        /// <summary>
        /// Uses the stored numbers against whichever snapshot is passed, without translating them
        /// across edits. With start 40 and length 5, the result is [40, 45) in any snapshot.
        /// </summary>
        public SnapshotSpan GetSpan(ITextSnapshot snapshot)
        {
            return new SnapshotSpan(snapshot, _SpanStart, _SpanLength);
        }

        public string GetText(ITextSnapshot snapshot)
        {
            return _OldTrackingSpan.GetText(snapshot);
        }

        public ITextBuffer TextBuffer => _OldTrackingSpan.TextBuffer;

        public TrackingFidelityMode TrackingFidelity => _OldTrackingSpan.TrackingFidelity;

        public SpanTrackingMode TrackingMode => _OldTrackingSpan.TrackingMode;
    }
}
