/*
 * Turns display parts (text pieces tagged with a PartKind) into WPF Inline runs for completion
 * items, call hints and tooltips, styled from Visual Studio classification format maps. Each
 * public method gets its parts from a DisplayPartsBuilder cached per active language.
 * DisplayPartsToInline then fetches a target map by key and the active editor's map. ToRun maps
 * each part's kind to classification type names and styles the run from the first type the
 * registry knows. The format map service and the type registry come from MEF imports. The
 * completion manager and the completion run properties must be supplied through the internal
 * setters before GetDescriptionItems and DisplayTextItems can use them.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MefComponents.Helpers;
using DevExpress.IntelliRush.Core;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;


namespace DevExpress.ZenmeRix.MefComponents.IntelliRush {
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    using Completion = Microsoft.VisualStudio.Language.Intellisense.Completion;

    /// <summary>
    /// Exported as ITextPartsService, so consumers reach it through that interface. The imported
    /// properties stay null until composition fills them, and DisplayPartsToInline and ToRun check
    /// for that.
    /// </summary>
    [Export(typeof(ITextPartsService))]
    public class TextPartsService : ITextPartsService {
        /// <summary>
        /// Holds one builder per language, found by a linear search on Language. The list is never
        /// cleared, so it grows by one entry for each distinct language that becomes active.
        /// </summary>
        readonly List<DisplayPartsBuilder> builders = new List<DisplayPartsBuilder>();
        /// <summary>
        /// Override applied only to completion items. It stays null until
        /// SetCompletionTextRunProperties is called, and while it is null the completion format
        /// map's own properties are used.
        /// </summary>
        TextRunProperties completionTextRunProperties;
        IIntellisenseCompletionManager intellisenseCompletionManager;

        [Import(typeof(IClassificationFormatMapService))]
        IClassificationFormatMapService ClassificationFormatMapService { get; set; }

        [Import(typeof(IClassificationTypeRegistryService))]
        IClassificationTypeRegistryService ClassificationTypeRegistryService { get; set; }

        /// <summary>
        /// Returns null for null parts. Both maps are fetched once, here, but the Select is
        /// deferred, so new runs are created each time the result is enumerated.
        /// </summary>
        IEnumerable<Inline> DisplayPartsToInline(IEnumerable<DisplayPart> displayParts, string formatMapKey, TextRunProperties textRunProperties = null) {
            if(displayParts == null)
                return null;
            // Stays null when the service is missing, and ToRun then returns unstyled runs.
            IClassificationFormatMap targetFormatMap = ClassificationFormatMapService?.GetClassificationFormatMap(formatMapKey);
            IClassificationFormatMap textEditorFormatMap = null;
            if(ClassificationFormatMapService != null) {
                // The editor map supplies the foreground color. It comes from the active text view
                // when one exists and otherwise from the general "text" map.
                var textView = CodeRush.TextViews.Active;
                if(textView != null) {
                    ITextView nativeTextView = TextViewHelper.Instance.GetTextView(textView);
                    textEditorFormatMap = ClassificationFormatMapService.GetClassificationFormatMap(nativeTextView);
                }
                if(textEditorFormatMap == null) {
                    textEditorFormatMap = ClassificationFormatMapService.GetClassificationFormatMap("text");
                }
            }
            return displayParts.Select(x => ToRun(x, targetFormatMap, textEditorFormatMap, ClassificationTypeRegistryService, textRunProperties));
        }

        /// <summary>
        /// Returns candidate classification type names in priority order, and SetTextProperties
        /// uses the first one the registry knows. For example, ClassName tries "class name" and
        /// then "User Types", and XmlDocComment falls back through "xml doc comment" to "comment".
        /// Any kind not listed maps to "text".
        /// </summary>
        IEnumerable<string> GetClassificationTypeName(PartKind kind) {
            switch(kind) {
                case PartKind.AliasName:
                case PartKind.AssemblyName:
                case PartKind.ErrorTypeName:
                case PartKind.EventName:
                case PartKind.FieldName:
                case PartKind.ExtensionMethodName:
                case PartKind.LabelName:
                case PartKind.LocalName:
                case PartKind.MethodName:
                case PartKind.NamespaceName:
                case PartKind.ParameterName:
                case PartKind.PropertyName:
                case PartKind.RangeVariableName:
                    return new[] { "identifier" };
                case PartKind.ClassName:
                    return new[] { "class name", "User Types" };
                case PartKind.DelegateName:
                    return new[] { "delegate name" };
                case PartKind.EnumName:
                    return new[] { "enum name" };
                case PartKind.InterfaceName:
                    return new[] { "interface name" };
                case PartKind.Keyword:
                    return new[] { "keyword" };
                case PartKind.LineBreak:
                case PartKind.Space:
                    return new[] { "whitespace" };
                case PartKind.NumericLiteral:
                    return new[] { "number" };
                case PartKind.StringLiteral:
                    return new[] { "string" };
                case PartKind.ModuleName:
                    return new[] { "module name" };
                case PartKind.Operator:
                    return new[] { "operator" };
                case PartKind.Punctuation:
                    return new[] { "punctuation" };
                case PartKind.StructName:
                    return new[] { "struct name" };
                case PartKind.AnonymousTypeIndicator:
                case PartKind.Text:
                case PartKind.Placeholder:
                case PartKind.Separator:
                    return new[] { "text" };
                case PartKind.TypeParameterName:
                    return new[] { "type parameter name" };
                case PartKind.Comment:
                    return new[] { "comment" };
                case PartKind.XmlDocComment:
                    return new[] { "xml doc comment - text", "xml doc comment", "comment" };
                case PartKind.ExcludedCode:
                    return new[] { "excluded code" };
                default:
                    return new[] { "text" };
            }
        }

        /// <summary>
        /// Copies font family, italic, bold, background and em size onto the element. The override
        /// textRunProperties wins only when it is a TextFormattingRunProperties; any other
        /// TextRunProperties is ignored in favor of the map's properties.
        /// </summary>
        static void SetTextProperties(DependencyObject dependencyObject, TextFormattingRunProperties textProperties, TextFormattingRunProperties editorTextProperties, TextRunProperties textRunProperties = null) {
            textProperties = textRunProperties != null && textRunProperties is TextFormattingRunProperties ? (TextFormattingRunProperties)textRunProperties : textProperties;
            dependencyObject.SetValue(TextElement.FontFamilyProperty, textProperties.Typeface.FontFamily);
            dependencyObject.SetValue(TextElement.FontStyleProperty, textProperties.Italic ? FontStyles.Italic : FontStyles.Normal);
            dependencyObject.SetValue(TextElement.FontWeightProperty, textProperties.Bold ? FontWeights.Bold : FontWeights.Normal);
            dependencyObject.SetValue(TextElement.BackgroundProperty, textProperties.BackgroundBrush);
            dependencyObject.SetValue(TextElement.FontSizeProperty, textProperties.FontRenderingEmSize);
            // When an editor map is given, foreground comes from it, so the text keeps the
            // editor's colors while font and size come from the target map. A TextPartRun receives
            // the brush through PrimaryBrushProperty rather than through Foreground.
            Brush primaryForegroundBrush = editorTextProperties == null ? textProperties.ForegroundBrush : editorTextProperties.ForegroundBrush;
            if(dependencyObject is TextPartRun)
                dependencyObject.SetValue(TextPartRun.PrimaryBrushProperty, primaryForegroundBrush);
            else
                dependencyObject.SetValue(TextElement.ForegroundProperty, primaryForegroundBrush);
        }

        /// <summary>
        /// Tries each candidate name in order and stops at the first type the registry returns. If
        /// none is registered, it falls back to "Text". The single resolved type is then looked up
        /// in both the target map and the editor map.
        /// </summary>
        void SetTextProperties(DisplayPart part, IClassificationFormatMap targetFormatMap, IClassificationFormatMap textEditorFormatMap, IClassificationTypeRegistryService classificationTypeRegistryService, Run result, TextRunProperties textRunProperties = null) {
            IEnumerable<string> classificationTypeName = GetClassificationTypeName(part.PartKind);
            IClassificationType classificationType = null;
            foreach(string typeName in classificationTypeName) {
                classificationType = classificationTypeRegistryService.GetClassificationType(typeName);
                if(classificationType != null)
                    break;
            }
            if(classificationType == null)
                classificationType = classificationTypeRegistryService.GetClassificationType("Text");
            TextFormattingRunProperties textProperties = targetFormatMap.GetTextProperties(classificationType);
            TextFormattingRunProperties editorTextProperties = textEditorFormatMap == null ? null : textEditorFormatMap.GetTextProperties(classificationType);
            SetTextProperties(result, textProperties, editorTextProperties, textRunProperties);
        }

        /// <summary>
        /// Always returns a run that holds the part's text. Styling happens only when both the
        /// target map and the registry are present; otherwise the run keeps default WPF formatting.
        /// </summary>
        Inline ToRun(DisplayPart part, IClassificationFormatMap targetFormatMap, IClassificationFormatMap textEditorFormatMap, IClassificationTypeRegistryService classificationTypeRegistryService, TextRunProperties textRunProperties = null) {
            var result = new TextPartRun(part.Text);
            if(targetFormatMap != null && classificationTypeRegistryService != null)
                SetTextProperties(part, targetFormatMap, textEditorFormatMap, classificationTypeRegistryService, result, textRunProperties);
            return result;
        }

        /// <summary>
        /// Returns the cached builder for CodeRush.Language.Active. The first request for a
        /// language creates that builder and adds it to the cache.
        /// </summary>
        DisplayPartsBuilder GetBuilder() {
            string language = CodeRush.Language.Active;
            var builder = builders.FirstOrDefault(x => x.Language == language);
            if(builder != null)
                return builder;
            builder = new DisplayPartsBuilder(language);
            builders.Add(builder);
            return builder;
        }

        /// <summary>
        /// False when the IntelliRush service is absent.
        /// </summary>
        bool ShowFullyQualifiedPathToTypes => CodeRush.IntelliRush != null && CodeRush.IntelliRush.ShowFullyQualifiedPathToTypes;

        /// <summary>
        /// Builds the method's short form for a completion item, styled from the completion map
        /// with completionTextRunProperties applied when set. Element is cast with as, so an
        /// element that is not an IMethodElement reaches the builder as null.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Inline> DisplayTextItems(IMethod methodElement) {
            System.Collections.Generic.IEnumerable<DisplayPart> parts = GetBuilder().BuildShortForm(methodElement.Element as IMethodElement, methodElement.IsExtensionMethod, ShowFullyQualifiedPathToTypes);
            return DisplayPartsToInline(parts, ClassificationFormatMapKeys.Completion, completionTextRunProperties);
        }

        /// <summary>
        /// Wraps the completion manager's description in a single Text part styled from the tooltip
        /// map. No editor map is passed, so the foreground also comes from the tooltip map. Returns
        /// null when the tooltip map cannot be obtained.
        /// </summary>
        public IEnumerable<Inline> GetDescriptionItems(Completion completion) {
            string description = intellisenseCompletionManager.GetCompletionDescription(completion);
            var parts = new[] { new DisplayPart(description, PartKind.Text) };
            if(parts == null) return null;
            IClassificationFormatMap formatters = ClassificationFormatMapService?.GetClassificationFormatMap(ClassificationFormatMapKeys.Tooltip);
            if(formatters == null)
                return null;
            return parts.Select(x => ToRun(x, formatters, null, ClassificationTypeRegistryService));
        }

        /// <summary>
        /// Styles the call-hint header from the tooltip map, with no override run properties.
        /// </summary>
        public IEnumerable<Inline> GetTooltipHeaderItems(IMethod methodElement) {
            System.Collections.Generic.IEnumerable<DisplayPart> parts = GetBuilder().BuildCallHintHeader(methodElement.Element as IMethodElement, ShowFullyQualifiedPathToTypes);
            return DisplayPartsToInline(parts, ClassificationFormatMapKeys.Tooltip);
        }

        /// <summary>
        /// Builds every call-hint section in one builder call and styles each section from the
        /// tooltip map. ToList creates the runs now, so each section holds a fixed list, while each
        /// entry in Exceptions remains a deferred sequence.
        /// </summary>
        public CallHintDescriptor GetCallHintDescriptor(IMethod methodElement) {
            DisplayPartsBuilder builder = GetBuilder();
            IEnumerable<DisplayPart> headerParts, signatureParts, summaryParts, exceptionsHeader;
            IEnumerable<IEnumerable<DisplayPart>> exceptionsParts;
            builder.BuildCallHintDescriptorParts(methodElement.Element as IMethodElement, ShowFullyQualifiedPathToTypes, methodElement.IsExtensionMethod, out headerParts, out signatureParts, out summaryParts, out exceptionsHeader, out exceptionsParts);
            return new CallHintDescriptor {
                ToolTipHeaderItems = DisplayPartsToInline(headerParts, ClassificationFormatMapKeys.Tooltip).ToList(),
                SignaturePart = DisplayPartsToInline(signatureParts, ClassificationFormatMapKeys.Tooltip).ToList(),
                DescriptionPart = DisplayPartsToInline(summaryParts, ClassificationFormatMapKeys.Tooltip).ToList(),
                ExceptionsHeader = DisplayPartsToInline(exceptionsHeader, ClassificationFormatMapKeys.Tooltip).ToList(),
                Exceptions = exceptionsParts.Select(x => DisplayPartsToInline(x, ClassificationFormatMapKeys.Tooltip)).ToList()
            };
        }

        /// <summary>
        /// Converts the System.Drawing color to a WPF color channel by channel, keeping alpha.
        /// Returns blue when the IntelliRush service is absent.
        /// </summary>
        public Color FilterHighlightColor {
            get {
                if(CodeRush.IntelliRush != null) {
                    System.Drawing.Color color = CodeRush.IntelliRush.HighlightColor;
                    return Color.FromArgb(color.A, color.R, color.G, color.B);
                }
                return Colors.Blue;
            }

        }

        /// <summary>
        /// Same conversion as FilterHighlightColor, with red as the default.
        /// </summary>
        public Color FilterShortcutLetterColor {
            get {
                if(CodeRush.IntelliRush != null) {
                    System.Drawing.Color color = CodeRush.IntelliRush.FilterShortcutLetterColor;
                    return Color.FromArgb(color.A, color.R, color.G, color.B);
                }
                return Colors.Red;
            }
        }

        internal void SetCompletionTextRunProperties(TextRunProperties completionTextRunProperties) {
            this.completionTextRunProperties = completionTextRunProperties;
        }

        /// <summary>
        /// GetDescriptionItems dereferences this manager, so it must be set before descriptions are
        /// requested.
        /// </summary>
        internal void SetCompletionManager(IIntellisenseCompletionManager intellisenseCompletionManager) {
            this.intellisenseCompletionManager = intellisenseCompletionManager;
        }
    }
}
