/*
 * Turns Roslyn SymbolDisplayPart sequences into styled ITextPart objects for completion
 * descriptions and call-hint tooltips. A lazily created DisplayPartsBuilder produces the parts for
 * a method. DisplayPartsToInline maps each part's kind to a classification type and takes font
 * settings from a named format map, "completion" or "tooltip", and the foreground from the "text"
 * map. Run properties pushed in by the presenter provider can override the fonts of method short
 * forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Text.Editor;
using DevExpress.CodeRush.IntelliRush;
using DevExpress.CodeAnalysis;
using Microsoft.CodeAnalysis;
using System.Windows.Documents;
using DevExpress.CodeRush.Intellisense;
using DevExpress.CodeRush.Foundation.Intellisense;
using DevExpress.CodeRush.Intellisense.UI;
using DevExpress.CodeAnalysis.XmlDocumentation;
using DevExpress.IntelliRush.Options;
using DevExpress.CodeRush.VisualStudio.CodeCompletion;

namespace DevExpress.CodeRush.VSIntelliRush {
    [Export(typeof(ITextPartsService))]
    public class TextPartsService : ITextPartsService {

        /// <summary>
        /// Created on first use and reused for every later call.
        /// </summary>
        DisplayPartsBuilder displayPartsBuilder;
        /// <summary>
        /// Null until SetCompletionTextRunProperties is called; while null, fonts come from the
        /// format map alone.
        /// </summary>
        TextRunProperties completionTextRunProperties;

        [Import(typeof(IClassificationFormatMapService))]
        internal IClassificationFormatMapService ClassificationFormatMapService { get; set; }

        [Import(typeof(IClassificationTypeRegistryService))]
        internal IClassificationTypeRegistryService ClassificationTypeRegistryService { get; set; }

        [Import(typeof(IXmlDocumentationService))]
        internal IXmlDocumentationService XmlDocumentationService { get; set; }

        [Import]
        internal IWorkspaceState SymbolDisplayContext { get; set; }

        [Import]
        internal IIntelliRushOptionsContainer OptionsProvider { get; set; }

        /// <summary>
        /// Falls back to false when the options container was not imported.
        /// </summary>
        bool ShowFullyQualifiedPathToTypes {
            get {
                if (OptionsProvider == null)
                    return false;
                return OptionsProvider.Options.ShowFullyQualifiedPathToTypes;
            }
        }
        public void SetCompletionTextRunProperties(TextRunProperties completionTextRunProperties) {
            this.completionTextRunProperties = completionTextRunProperties;
        }
        DisplayPartsBuilder GetBuilder() {
            if (displayPartsBuilder == null) {
                displayPartsBuilder = new DisplayPartsBuilder(XmlDocumentationService, SymbolDisplayContext);
            }
            return displayPartsBuilder;
        }
        /// <summary>
        /// Only this overload passes the stored completion run properties as an override, so method
        /// short forms use the completion font instead of the "completion" format map's font.
        /// </summary>
        public IEnumerable<ITextPart> GetDescriptionItems(IMethod methodElement) {
            var parts = GetBuilder().BuildShortForm(methodElement.Element as IMethodSymbol, methodElement.IsExtensionMethod, ShowFullyQualifiedPathToTypes);
            return DisplayPartsToInline(parts, "completion", completionTextRunProperties);
        }
        /// <summary>
        /// The stored run properties go to the completion for building its own parts but are not an
        /// override here. Because of ConfigureAwait(false), the lazy conversion may continue off
        /// the calling thread.
        /// </summary>
        public async Task<IEnumerable<ITextPart>> GetDescriptionItems(DevExpress.CodeRush.Foundation.CodeCompletion.ICompletion completion, CancellationToken cancellationToken = default(CancellationToken)) {
            var parts = await completion.GetDescriptionPartsAsync(completionTextRunProperties, cancellationToken).ConfigureAwait(false);
            return DisplayPartsToInline(parts, "completion");
        }
        public CallHintDescriptor GetCallHintDescriptor(IMethod methodElement) {
            IEnumerable<SymbolDisplayPart> adornmentPart, signaturePart, descriptionPart, exceptionsHeader;
            IEnumerable<IEnumerable<SymbolDisplayPart>> exceptions;
            GetBuilder().BuildCallHintDescriptorParts(methodElement.Element as IMethodSymbol, ShowFullyQualifiedPathToTypes, methodElement.IsExtensionMethod, out adornmentPart, out signaturePart, out descriptionPart, out exceptionsHeader, out exceptions);

            // Each ToList forces the lazy conversion at once, so all tooltip inlines are built
            // here; the exception list gets one inline list per exception.
            return new CallHintDescriptor {
                ToolTipHeaderItems = DisplayPartsToInline(adornmentPart, "tooltip").Select(x => x.CreateInline()).ToList(),
                SignaturePart = DisplayPartsToInline(signaturePart, "tooltip").Select(x => x.CreateInline()).ToList(),
                DescriptionPart = DisplayPartsToInline(descriptionPart, "tooltip").Select(x => x.CreateInline()).ToList(),
                ExceptionsHeader = DisplayPartsToInline(exceptionsHeader, "tooltip").Select(x => x.CreateInline()).ToList(),
                Exceptions = exceptions.Select(x => DisplayPartsToInline(x, "tooltip").Select(y => y.CreateInline()).ToList()).ToList()
            };
        }
        /// <summary>
        /// Null input gives null output. The result is a lazy Select, so ToRun runs only when the
        /// caller enumerates, and again on each enumeration.
        /// </summary>
        IEnumerable<ITextPart> DisplayPartsToInline(IEnumerable<SymbolDisplayPart> displayParts, string formatMapKey, TextRunProperties textRunProperties = null) {
            if (displayParts == null)
                return null;
            IClassificationFormatMap targetFormatMap = ClassificationFormatMapService?.GetClassificationFormatMap(formatMapKey);
            IClassificationFormatMap textEditorFormatMap = null;
            if (ClassificationFormatMapService != null && textEditorFormatMap == null) {
                // The "text" format map supplies the foreground colour for each classification.
                textEditorFormatMap = ClassificationFormatMapService.GetClassificationFormatMap("text");
            }
            return displayParts.Select(x => ToRun(x, targetFormatMap, textEditorFormatMap, ClassificationTypeRegistryService, textRunProperties));
        }
        ITextPart ToRun(SymbolDisplayPart part, IClassificationFormatMap targetFormatMap, IClassificationFormatMap textEditorFormatMap,
            IClassificationTypeRegistryService classificationTypeRegistryService, TextRunProperties textRunProperties = null) {
            
            // The part's text is taken from its ToString, and the inline is created later as a
            // TextPartRun.
            TextPart result = new TextPart(part.ToString());
            result.InlineCreator = (t) => { return new TextPartRun(t); };
            // Without a format map or a type registry, the part keeps its default formatting.
            if (targetFormatMap != null && classificationTypeRegistryService != null) {
                SetTextProperties(part, targetFormatMap, textEditorFormatMap, classificationTypeRegistryService, result, textRunProperties);
            }
            return result;
        }
        void SetTextProperties(SymbolDisplayPart part, IClassificationFormatMap targetFormatMap, IClassificationFormatMap textEditorFormatMap,
            IClassificationTypeRegistryService classificationTypeRegistryService, TextPart result, TextRunProperties textRunProperties = null) {
            // Kinds whose classification name is not registered fall back to the "Text"
            // classification type.
            string classificationTypeName = part.Kind.ToClassificationTypeName();
            IClassificationType classificationType = classificationTypeRegistryService.GetClassificationType(classificationTypeName);
            if (classificationType == null)
                classificationType = classificationTypeRegistryService.GetClassificationType("Text");
            TextFormattingRunProperties editorFormatMapTextProperties = targetFormatMap.GetTextProperties(classificationType);
            TextFormattingRunProperties textEditorTextProperties = textEditorFormatMap == null ? null : textEditorFormatMap.GetTextProperties(classificationType);
            SetTextProperties(result, editorFormatMapTextProperties, textEditorTextProperties, textRunProperties);
        }
        void SetTextProperties(TextPart textPart, TextFormattingRunProperties textProperties, TextFormattingRunProperties editorTextProperties, TextRunProperties textRunProperties = null) {
            // An override applies only when it is a TextFormattingRunProperties; otherwise the
            // format map's properties are used. With an override set, a keyword part gets the
            // override's font family, style, weight, background and size.
            textProperties = (textRunProperties != null && textRunProperties is TextFormattingRunProperties) ? textRunProperties as TextFormattingRunProperties : textProperties;
            textPart.FontFamily = textProperties.Typeface.FontFamily;
            textPart.FontStyle = textProperties.Italic ? FontStyles.Italic : FontStyles.Normal;
            textPart.FontWeight = textProperties.Bold ? FontWeights.Bold : FontWeights.Normal;
            textPart.Background = textProperties.BackgroundBrush;
            textPart.FontSize = textProperties.FontRenderingEmSize;

            // The foreground comes from the "text" map when it was found, so a keyword keeps its
            // editor colour even under an override.
            Brush textPartForegroundBrush = editorTextProperties == null ? textProperties.ForegroundBrush : editorTextProperties.ForegroundBrush;
            textPart.ForegroundBrush = textPartForegroundBrush;
        }

    }
}
