/*
 * Colors arbitrary source ranges in the editor. It is exported through MEF as the classifier
 * provider for document views with text content. For each view it keeps a range list and a map
 * from range to a stack of classification types. Set, remove and clear calls edit these, then
 * raise ClassificationChanged on the shared ZenmeRixClassifier so the editor calls back into
 * GetClassificationSpans. Types are resolved by id, created under ZenmeRixBaseClassification when
 * unknown, cached, and given explicit formatting on the view's format map. Marker helpers use
 * reflection to swap classification types inside editor marker objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.TextMarkers;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Utilities;
using System.Reflection;
using System.Collections;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.ZenmeRix.TextClassification;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Wpf;
using DevExpress.ZenmeRix.MefComponents.Helpers;

namespace DevExpress.ZenmeRix.MefComponents {
    /// <summary>
    /// Serves every buffer with one classifier object; which buffer actually gets spans is decided
    /// inside GetClassificationSpans by comparing against the active view.
    /// </summary>
    [Export(typeof(IClassifierProvider))]
    [ContentType("text")]
    [TextViewRole(PredefinedTextViewRoles.Document)]
    internal class WpfTextClassificationEngine : ITextClassificationEngine, IClassifierProvider {

        #region Export
        /// <summary>
        /// MEF fills these imports after the constructor has run, so the constructor must not touch
        /// them.
        /// </summary>
        [Import]
        internal IClassificationTypeRegistryService _ClassificationRegistryService = null;
        [Import]
        internal IClassificationFormatMapService _ClassificationFormatService;
        [Import]
        internal IEditorFormatMapService _EditorFormatMapService = null;
        #endregion

        #region Protected Members
        /// <summary>
        /// For each view, maps a range to its classification stack. The property of the same name
        /// recreates the map if it is null.
        /// </summary>
        TextViewClassificationInfo _TextViewClassificationInfo;
        /// <summary>
        /// For each view, the ranges in the order they were first classified;
        /// GetClassificationSpans scans this list linearly.
        /// </summary>
        TextViewClassificationRanges _TextViewClassificationRanges;
        /// <summary>
        /// Caches classification types by id. GetClassificationType fills it, and the id-based
        /// remove only finds types stored here.
        /// </summary>
        ClassificationTypeRegistry _Classifications;
        /// <summary>
        /// Refers to the most recently constructed engine; the constructor overwrites it.
        /// </summary>
        static WpfTextClassificationEngine _Instance = null;
        /// <summary>
        /// Created by the first GetClassifier call and dropped by Close. While it is null,
        /// OnClassificationChanged raises nothing.
        /// </summary>
        ZenmeRixClassifier _Classifier;
        #endregion

        #region Constructor
        internal WpfTextClassificationEngine() {
            _Instance = this;
            _TextViewClassificationInfo = new TextViewClassificationInfo();
            _TextViewClassificationRanges = new TextViewClassificationRanges();
            _Classifications = new ClassificationTypeRegistry();
        }

        #endregion

        #region IClassifierProvider Members
        /// <summary>
        /// The buffer argument is ignored. After Close, the next call creates a new classifier.
        /// </summary>
        public IClassifier GetClassifier(ITextBuffer buffer) {
            if (_Classifier == null)
                _Classifier = new ZenmeRixClassifier(this);
            return _Classifier;
        }
        #endregion

        #region Properties

        internal static WpfTextClassificationEngine Instance {
            get {
                return _Instance;
            }
        }

        #endregion

        #region Private Methods

        #region GetViewInformation
        /// <summary>
        /// Creates empty entries the first time a view is seen, so even read-only queries register
        /// the view. Both outputs stay null only when the view is null.
        /// </summary>
        void GetViewInformation(TextView textView, out ClassificationInfo viewClassificationInfo, out ClassificationRanges viewClassificationRanges) {
            viewClassificationInfo = null;
            viewClassificationRanges = null;

            if (textView == null)
                return;

            // This dictionary will track user-requested range overrides
            if (TextViewClassificationRanges.ContainsKey(textView))
                viewClassificationRanges = TextViewClassificationRanges[textView];
            else {
                viewClassificationRanges = new ClassificationRanges();
                TextViewClassificationRanges.Add(textView,viewClassificationRanges);
            }

            // This dictionary will track user-requested classifications and will override VS's if conflicting.
            if (TextViewClassificationInfo.ContainsKey(textView))
                viewClassificationInfo = TextViewClassificationInfo[textView];
            else {
                viewClassificationInfo = new ClassificationInfo();
                TextViewClassificationInfo.Add(textView, viewClassificationInfo);
            }
        }
        #endregion

        /// <summary>
        /// Keeps each type at most once per range, with the most recently set type last. For
        /// example, a range holding [A, B] becomes [B, A] when A is set again, and spans are later
        /// emitted in that order.
        /// </summary>
        private void UpdateClassificationInfoForRange(IClassificationType classificationType, SourceRange range, ClassificationInfo viewClassificationInfo, ClassificationRanges viewClassificationRanges) {
            Classifications classifications = null;
            if (viewClassificationInfo.ContainsKey(range))
                classifications = viewClassificationInfo[range];
            else {
                classifications = new Classifications();
                viewClassificationInfo.Add(range, classifications);
            }
            // Move the classification for the range to the end of the stack
            if (classifications.Contains(classificationType))
                classifications.Remove(classificationType);
            classifications.Add(classificationType);

            // Save the requested range to the ranges dictionary
            if (!viewClassificationRanges.Contains(range))
                viewClassificationRanges.Add(range);
        }

        /// <summary>
        /// Returns null for an empty id or null properties. It also returns null when the view's
        /// editor view or format map cannot be found, even if the type was already cached.
        /// Formatting is reapplied on every call, so a later set with new colors updates the type
        /// for that view.
        /// </summary>
        private IClassificationType GetClassificationType(TextView textView, string classificationId, ClassificationProperties classification) {
            if (string.IsNullOrEmpty(classificationId) || classification == null)
                return null;
            IClassificationType classificationType = null;
            if (Classifications.ContainsKey(classificationId))
                classificationType = Classifications[classificationId];
            else {
                classificationType = _ClassificationRegistryService.GetClassificationType(classificationId);
                if (classificationType == null) {
                    // Unknown ids are derived from the ZenmeRix base type so the registry accepts
                    // them as new classifications.
                    IClassificationType baseClassificationType = _ClassificationRegistryService.GetClassificationType("ZenmeRixBaseClassification");
                    var baseClassificationTypes = new List<IClassificationType>();
                    baseClassificationTypes.Add(baseClassificationType);
                    classificationType = _ClassificationRegistryService.CreateClassificationType(classificationId, baseClassificationTypes);
                }
                Classifications.Add(classificationId, classificationType);
            }
            if (classificationType == null)
                return null;

            var editorTextView = TextViewHelper.Instance.GetTextView(textView);
            if (editorTextView == null)
                return null;

            var format = _ClassificationFormatService.GetClassificationFormatMap(editorTextView);
            if (format == null)
                return null;

            // Each Set call returns a new properties object, hence the reassignments. Any setting
            // marked as default is left unset so the editor default shows through.
            var runProperties = TextFormattingRunProperties.CreateTextFormattingRunProperties();
            if (!classification.UseDefaultForegroundColor)
                runProperties = runProperties.SetForeground(Color.ConvertTo<System.Windows.Media.Color>(classification.ForegroundColor));
            if (!classification.UseDefaultBackgroundColor)
                runProperties = runProperties.SetBackground(Color.ConvertTo<System.Windows.Media.Color>(classification.BackgroundColor));
            if (!classification.UseDefaultForegroundOpacity)
                runProperties = runProperties.SetForegroundOpacity(classification.ForegroundOpacity);
            if (!classification.UseDefaultBackgroundOpacity)
                runProperties = runProperties.SetBackgroundOpacity(classification.BackgroundOpacity);
            // Attaches the formatting to this type on the format map of this view only.
            format.AddExplicitTextProperties(classificationType, runProperties);
            return classificationType;
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns one span per stored classification for every stored range that touches the
        /// requested span, using the active view and only when the span belongs to its buffer.
        /// </summary>
        internal List<ClassificationSpan> GetClassificationSpans(SnapshotSpan span) {
            // All the logic for classification, caching, and coloring resides here...

            var spans = new List<ClassificationSpan>();

            if (DevExpress.CodeRush.Core.CodeRush.TextViews == null)
                return spans;

            TextView textView = DevExpress.CodeRush.Core.CodeRush.TextViews.Active;
            if (textView == null)
                return spans;
            var activeWpfView = TextViewServices.GetTextView(textView);
            if (activeWpfView == null || activeWpfView.TextSnapshot.TextBuffer != span.Snapshot.TextBuffer)
                return spans;
            ClassificationInfo viewClassificationInfo = null;
            ClassificationRanges viewClassificationRanges = null;
            GetViewInformation(textView, out viewClassificationInfo, out viewClassificationRanges);
            if (viewClassificationInfo == null || viewClassificationRanges == null)
                return spans;
            if (viewClassificationInfo.Count == 0 || viewClassificationRanges.Count == 0)
                return spans;

            SourceRange spanRange = SourceRangeConverter.GetSourceRange(span);

            for (int i = 0; i < viewClassificationRanges.Count; ++i) {
                SourceRange range = viewClassificationRanges[i];
                // A stored range qualifies if either range contains the other or they intersect.
                // It is returned whole, not clipped: a stored range that starts inside the
                // requested span and ends past it yields a span reaching past the request.
                bool contains = spanRange.Contains(range) || range.Contains(spanRange);
                bool intersects = spanRange.IntersectsWith(range);
                if (!contains && !intersects)
                    continue;
                Classifications classifications = null;
                if (viewClassificationInfo.TryGetValue(range, out classifications) && classifications != null && classifications.Count > 0) {
                    var snapshotSpan = SourceRangeConverter.GetSnapshotSpan(span.Snapshot, range);
                    // A range with two classifications produces two overlapping spans over the
                    // same text.
                    for (int j = 0; j < classifications.Count; ++j)
                        spans.Add(new ClassificationSpan(snapshotSpan, classifications[j]));
                }
            }
            return spans;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// The range is converted against the view's current snapshot. Raising the event makes the
        /// editor ask for spans again in that area.
        /// </summary>
        void OnClassificationChanged(TextView textView, SourceRange range) {
            if (textView == null || _Classifier == null)
                return;

            // Convert to SnapshotSpan for raising ChangedClassification
            SnapshotSpan snapshotSpan = SourceRangeConverter.GetSnapshotSpan(TextViewServices.GetTextView(textView).TextSnapshot, range);
            _Classifier.OnClassificationChanged(snapshotSpan);
        }
        #endregion
        #region Internal Methods
        void SetTextClassification(TextView textView, SourceRange range, IClassificationType classificationType) {
            ClassificationInfo viewClassificationInfo = null;
            ClassificationRanges viewClassificationRanges = null;
            GetViewInformation(textView, out viewClassificationInfo, out viewClassificationRanges);
            if (viewClassificationInfo == null || viewClassificationRanges == null)
                return;
            // Update the ClassificationInfo for this range
            UpdateClassificationInfoForRange(classificationType, range, viewClassificationInfo, viewClassificationRanges);
            OnClassificationChanged(textView, range);
        }
        /// <summary>
        /// The change event fires whenever the range had an entry, even if the type was not in its
        /// stack. An emptied stack removes the range from both collections so it is no longer
        /// scanned.
        /// </summary>
        void RemoveTextClassification(TextView textView, SourceRange range, IClassificationType classificationType) {
            ClassificationInfo viewClassificationInfo = null;
            ClassificationRanges viewClassificationRanges = null;
            GetViewInformation(textView, out viewClassificationInfo, out viewClassificationRanges);
            if (viewClassificationInfo == null || viewClassificationRanges == null)
                return;
            Classifications classifications = null;
            if (!viewClassificationInfo.TryGetValue(range, out classifications))
                return;
            if (classifications.Contains(classificationType))
                classifications.Remove(classificationType);
            if (classifications.Count == 0) {
                viewClassificationInfo.Remove(range);
                viewClassificationRanges.Remove(range);
            }
            OnClassificationChanged(textView, range);
        }
        #endregion

        #region ITextClassificationEngine
        /// <summary>
        /// Looks up an exact range key, so overlapping or enclosing ranges are not reported. Names
        /// come back in stack order, most recently set last.
        /// </summary>
        public IEnumerable<string> GetTextClassifications(TextView textView, SourceRange range) {
            if (textView == null)
                return Enumerable.Empty<string>();
            ClassificationInfo viewClassificationInfo = null;
            ClassificationRanges viewClassificationRanges = null;
            GetViewInformation(textView, out viewClassificationInfo, out viewClassificationRanges);
            if (viewClassificationInfo == null || viewClassificationRanges == null)
                return Enumerable.Empty<string>();
            Classifications classifications = null;
            if (!viewClassificationInfo.TryGetValue(range, out classifications) || classifications == null)
                return Enumerable.Empty<string>();
            string[] result = new string[classifications.Count];
            for (int i = 0; i < classifications.Count; ++i)
                result[i] = classifications[i].Classification;
            return result;
        }
        /// <summary>
        /// Drops every classification on the range at once, then notifies so the editor repaints
        /// it.
        /// </summary>
        public void ClearTextClassification(TextView textView, SourceRange range) {
            if (textView == null)
                return;
            ClassificationInfo viewClassificationInfo = null;
            ClassificationRanges viewClassificationRanges = null;
            GetViewInformation(textView, out viewClassificationInfo, out viewClassificationRanges);
            if (viewClassificationInfo == null || viewClassificationRanges == null)
                return;
            if (viewClassificationRanges.Contains(range))
                viewClassificationRanges.Remove(range);
            if (viewClassificationInfo.ContainsKey(range))
                viewClassificationInfo.Remove(range);
            OnClassificationChanged(textView, range);
        }
        /// <summary>
        /// Only ids previously resolved through a set call are found; any other id leaves
        /// everything unchanged.
        /// </summary>
        public void RemoveTextClassification(TextView textView, string classificationId, SourceRange range) {
            if (textView == null)
                return;
            IClassificationType classificationType = null;
            if (!Classifications.TryGetValue(classificationId, out classificationType) || classificationType == null)
                return;
            RemoveTextClassification(textView, range, classificationType);
        }
        /// <summary>
        /// Nothing is stored when the type cannot be resolved or formatted for this view.
        /// </summary>
        public void SetTextClassification(TextView textView, string classificationId, SourceRange range, ClassificationProperties classification) {
            IClassificationType classificationType = GetClassificationType(textView, classificationId, classification);
            if (classificationType == null)
                return;
            SetTextClassification(textView, range, classificationType);
        }
        /// <summary>
        /// Removes both per-view entries without raising a change event.
        /// </summary>
        public void ClearTextViewClassifications(TextView textView) {
            if (textView == null)
                return;
            if (TextViewClassificationInfo.ContainsKey(textView))
                TextViewClassificationInfo.Remove(textView);
            if (TextViewClassificationRanges.ContainsKey(textView))
                TextViewClassificationRanges.Remove(textView);
        }
        /// <summary>
        /// The collections are emptied rather than nulled. Handlers attached to the old classifier
        /// receive no more events, because OnClassificationChanged now sees a null classifier.
        /// </summary>
        public void Close() {
            if (TextViewClassificationInfo != null)
                TextViewClassificationInfo.Clear();
            if (TextViewClassificationRanges != null)
                TextViewClassificationRanges.Clear();
            if (Classifications != null)
                Classifications.Clear();
            _Classifier = null;

        }
        #endregion
         #region Text Markers

        /// <summary>
        /// Resolves an existing registry type by name using the active view's format map. It
        /// creates nothing and returns null when the registry or active view is missing or the name
        /// is not registered.
        /// </summary>
        IClassificationType GetMarkerClassificationType(string displayName) {
            var textClassificationRegistry = _ClassificationRegistryService;
            if (textClassificationRegistry == null)
                return null;
            var textView = DevExpress.CodeRush.Core.CodeRush.TextViews.Active;
            if (textView == null)
                return null;

            var wpfView = TextViewServices.GetTextView(textView);

            var familyMap = _EditorFormatMapService.GetEditorFormatMap(wpfView);

            familyMap.GetProperties(displayName);

            var result = textClassificationRegistry.GetClassificationType(displayName);
            if(result != null)
                return result;

            return null;
        }

        /// <summary>
        /// This and the three overloads that follow map a marker display name or marker type to a
        /// classification name, then resolve it. They return null when the mapping yields nothing.
        /// </summary>
        IClassificationType GetMarkerTextClassificationType(string displayName) {
            var classificationName = TextMarkerClassifications.MapMarkerTextClassificationName(displayName);
            if (String.IsNullOrEmpty(classificationName))
                return null;
            return GetMarkerClassificationType(classificationName);
        }

        IClassificationType GetMarkerTextClassificationType(TextMarkerType markerType) {
            var classificationName = TextMarkerClassifications.MapMarkerTextClassificationType(markerType);
            if (String.IsNullOrEmpty(classificationName))
                return null;
            return GetMarkerClassificationType(classificationName);
        }

        IClassificationType GetMarkerSquiggleClassificationType(string displayName) {
            var classificationName = TextMarkerClassifications.MapMarkerSquiggleClassificationName(displayName);
            if (String.IsNullOrEmpty(classificationName))
                return null;
            return GetMarkerClassificationType(classificationName);
        }

        IClassificationType GetMarkerSquiggleClassificationType(TextMarkerType markerType) {
            var classificationName = TextMarkerClassifications.MapMarkerSquiggleClassificationType(markerType);
            if (String.IsNullOrEmpty(classificationName))
                return null;
            return GetMarkerClassificationType(classificationName);
        }
       
        /// <summary>
        /// Display-name lookups come first. When the display name is empty, both types are looked
        /// up again by marker type.
        /// </summary>
        public void UpdateMarkerClassification(ITextMarker marker) {
            if (marker == null)
                return;

            var markerObject = marker.MarkerObject;
            if (markerObject == null)
                return;

            try {
                string displayName = marker.GetDisplayName();
                IClassificationType textClassificationType = GetMarkerTextClassificationType(displayName);
                IClassificationType squiggleClassificationType = GetMarkerSquiggleClassificationType(displayName);
                if (String.IsNullOrEmpty(displayName)) {
                    textClassificationType = GetMarkerTextClassificationType(marker.TextMarkerType);
                    squiggleClassificationType = GetMarkerSquiggleClassificationType(marker.TextMarkerType);
                }
                // Nothing is touched unless at least one of the two types was resolved.
                if (textClassificationType == null && squiggleClassificationType == null)
                    return;

                const BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance;
                
                // The marker object's private _markerType is read by reflection. A missing field
                // throws here, and the empty catch below absorbs it, leaving the marker unchanged.
                object marker_markerType = markerObject.GetType().GetField("_markerType", bindingFlags).GetValue(markerObject);
                
                if( marker_markerType == null )
                    return;

                Type markerTypeObjectType = marker_markerType.GetType();
                MethodInfo ensureClassificationMethod = markerTypeObjectType.GetMethod("EnsureClassification", bindingFlags);
                if (ensureClassificationMethod == null)
                    return;
                // EnsureClassification is invoked before either field is written. Each field is
                // then replaced only if both the field and the matching resolved type exist.
                ensureClassificationMethod.Invoke(marker_markerType, new object[] { });

                FieldInfo textClassificationTypeField = markerTypeObjectType.GetField("_textClassificationType", bindingFlags);
                if (textClassificationTypeField != null && textClassificationType != null)
                    textClassificationTypeField.SetValue(marker_markerType, textClassificationType);

                FieldInfo squiggleClassificationTypeField = markerTypeObjectType.GetField("_squiggleClassificationType", bindingFlags);
                if (squiggleClassificationTypeField != null && squiggleClassificationType != null)
                    squiggleClassificationTypeField.SetValue(marker_markerType, squiggleClassificationType);
            }
            catch (Exception) {
                
            }
        }

        /// <summary>
        /// Reaches through the buffer's MarkerManager property into its private _typeMap dictionary
        /// and removes the entry for markerType. Each missing step returns quietly, and any
        /// exception is swallowed.
        /// </summary>
        public void RemoveMarkerTypeFromVS(IVsTextLines buffer, int markerType) {
            if (buffer == null)
                return;

            try {
                // This can crash all of VS because the very first line could be bogus...So we reflect instead of casting the internal type
                const BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance;

                System.Reflection.PropertyInfo markerManagerProperty = buffer.GetType().GetProperty("MarkerManager");
                if (markerManagerProperty == null)
                    return;
                System.Reflection.MethodInfo getMethod = markerManagerProperty.GetGetMethod();
                if (getMethod == null)
                    return;
                object markerManagerObject = getMethod.Invoke(buffer, new object[] { });
                if (markerManagerObject == null)
                    return;
                System.Reflection.FieldInfo typeMapField = markerManagerObject.GetType().GetField("_typeMap", bindingFlags);
                if (typeMapField == null)
                    return; // Can't find object right now, go away
                IDictionary dictionary = typeMapField.GetValue(markerManagerObject) as IDictionary;
                if (dictionary == null)
                    return;
                // The key is the boxed int, so only an entry keyed by that same int value is
                // removed.
                if (dictionary.Contains(markerType))
                    dictionary.Remove(markerType);
            }
            catch (Exception) {
            }
        }

        #endregion

        /// <summary>
        /// These three getters hand out the live collections, not copies; Close clears them but
        /// keeps the same objects.
        /// </summary>
        public TextViewClassificationInfo TextViewClassificationInfo {
            get {
                
                if (_TextViewClassificationInfo == null)
                    _TextViewClassificationInfo = new TextViewClassificationInfo();
                return _TextViewClassificationInfo;
            }
        }

        public TextViewClassificationRanges TextViewClassificationRanges {
            get {
                if (_TextViewClassificationRanges == null)
                    _TextViewClassificationRanges = new TextViewClassificationRanges();
                return _TextViewClassificationRanges;
                
            }
        }

        public ClassificationTypeRegistry Classifications {
            get {
                if (_Classifications == null)
                    _Classifications = new ClassificationTypeRegistry();
                return _Classifications;
            }
        }

        #region ITextMarkerClassification
        /// <summary>
        /// An empty range is ignored. The marker type is mapped to its text classification type
        /// through the active view's registry, and the removal is applied to every view of the
        /// file.
        /// </summary>
        public void RemoveTextClassification(string fileName, SourceRange range, TextMarkerType markerType) {
            if (range.IsEmpty)
                return;
            TextDocument textDocument = DevExpress.CodeRush.Core.CodeRush.Documents.GetTextDocument(fileName);
            if (textDocument == null)
                return;
            TextView[] textViews = textDocument.GetTextViews();
            if (textViews == null || !textViews.Any())
                return;
            IClassificationType classificationType = GetMarkerTextClassificationType(markerType);
            if (classificationType == null)
                return;
            foreach (TextView textView in textViews)
                RemoveTextClassification(textView, range, classificationType);
        }
        /// <summary>
        /// Unlike the id-based set, this applies no formatting: it stores an already registered
        /// marker type in every view of the file.
        /// </summary>
        public void SetTextClassification(string fileName, SourceRange range, TextMarkerType markerType) {
            if (range.IsEmpty)
                return;
            TextDocument textDocument = DevExpress.CodeRush.Core.CodeRush.Documents.GetTextDocument(fileName);
            if (textDocument == null)
                return;
            TextView[] textViews = textDocument.GetTextViews();
            if (textViews == null || !textViews.Any())
                return;
            IClassificationType classificationType = GetMarkerTextClassificationType(markerType);
            if (classificationType == null)
                return;
            foreach (TextView textView in textViews)
                SetTextClassification(textView, range, classificationType);
        }
        #endregion
    }
}
