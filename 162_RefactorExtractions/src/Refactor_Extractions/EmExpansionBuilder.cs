/*
 * Assembles the expansion strings that apply an extract-method refactoring: generated code
 * interleaved with CodeRush TextCommands that open and close format blocks, mark links and move to
 * where insertion continues. The calling-side text and the extracted method text are built
 * separately, then combined in one of two orders. BuildExpansion writes the calling side first,
 * jumps to the insertion point and writes the method there, optionally inside a server script
 * block. BuildSmartPasteExpansion writes the method first, jumps to the cut point and writes the
 * calling side. CleanExpansion strips type and name tags from generated text before it is
 * returned.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using System;
using System.Text;

namespace Refactor_Extractions
{
    public class EmExpansionBuilder
    {
        /// <summary>
        /// Private so the class cannot be instantiated; every member is static.
        /// </summary>
        private EmExpansionBuilder()
        {
        }


        /// <summary>
        /// Null or empty input returns an empty string; otherwise type and name tags are removed
        /// through the ref parameter before the text is returned.
        /// </summary>
        private static string CleanExpansion(string code)
        {
            if (code == null || code.Length == 0)
                return string.Empty;

            CodeRush.StrUtil.RemoveTypeTags(ref code);
            CodeRush.StrUtil.RemoveNameTags(ref code);
            return code;
        }

        /// <summary>
        /// A CRLF is prepended or appended only on the side where CodeRush reports that the paste
        /// point needs a line terminator.
        /// </summary>
        private static string AddLineTerminatorsIfNeeded(TextDocument document, SourcePoint pastePoint, string text)
        {
            if (CodeRush.StrUtil.IsStartLineTerminatorNeeded(document, pastePoint))
                text = "\r\n" + text;
            if (CodeRush.StrUtil.IsEndLineTerminatorNeeded(document, pastePoint))
                text = text + "\r\n";
            return text;
        }

        private static string CreateExpansion(TargetPickerLocation location,
            SourceRange range, ExtractMethodInfo emInfo)
        {
            return CreateExpansion(location, range, emInfo, false);
        }

        /// <summary>
        /// True only for a multi-line target whose extraction has no invoke expression element; a
        /// single-line target is never adjusted here.
        /// </summary>
        private static bool CheckForStartEndLineAdjustExpansion(ExtractMethodInfo emInfo)
        {
            if (emInfo.Target.Range.LineCount == 1)
                return false;

            return (emInfo.InvokeExpressionElement == null);
        }

        /// <summary>
        /// When the picked location's bottom element is a member initializer expression, the method
        /// text gets a trailing comma; a null location or any other element leaves the text
        /// unchanged.
        /// </summary>
        private static string AdjustExpansionForContext(TargetPickerLocation location, string expansion)
        {
            if (location != null && location.BottomElement != null)
            {
                if (location.BottomElement is MemberInitializerExpression)
                    return expansion + ",";
            }
            return expansion;
        }

        private static string CreateExpansion(TargetPickerLocation location,
            SourceRange range, ExtractMethodInfo emInfo, bool isScript)
        {
            // The active document is passed to AdjustExpansion for both the calling side at range
            // and the method text at the picked SourcePoint. location is dereferenced without a
            // check, so callers go through BuildExpansion, which returns early on null.
            TextDocument tempDocument = CodeRush.Documents.ActiveTextDocument;
            SharedStringBuilder builder = CodeRush.StrUtil.GetSharedStringBuilder();
            builder.Append(TextCommands.BeginFormat);

            string callingSideExpansion = EmExpansionBuilder.BuildCallingSideExpansion(emInfo);
            if (CheckForStartEndLineAdjustExpansion(emInfo))
                callingSideExpansion = ExtractionUtils.AdjustExpansion(tempDocument, range, callingSideExpansion);

            builder.Append(callingSideExpansion);
            builder.Append(TextCommands.EndFormat);
            // After the calling side is formatted, GotoInsertionPoint moves on so that the method
            // text that follows goes in at the target location.
            builder.Append(TextCommands.GotoInsertionPoint);

            string extractedMethodExpansion = EmExpansionBuilder.BuildExtractedMethodExpansion(emInfo);
            extractedMethodExpansion = AdjustExpansionForContext(location, extractedMethodExpansion);
            extractedMethodExpansion = ExtractionUtils.AdjustExpansion(tempDocument, location.SourcePoint, extractedMethodExpansion);

            builder.Append(TextCommands.BeginFormat);

            // For script targets the method is wrapped in a server-side script element and closed
            // with the EndFormat command built with two true arguments, instead of the plain
            // EndFormat.
            if (isScript)
            {
                builder.Append("<script runat=\"server\">\r\n");
            }
            builder.Append(extractedMethodExpansion);
            if (isScript)
            {
                builder.Append("</script>\r\n");
                builder.Append(CodeRush.TextCommands.Format("EndFormat", "true", "true"));
            }
            else
            {
                builder.Append(TextCommands.EndFormat);
            }

            return builder.ToString();
        }

        private static string CreateSmartPasteExpansion(ExtractMethodInfo emInfo)
        {
            return CreateSmartPasteExpansion(null, emInfo, SourcePoint.Empty);
        }

        /// <summary>
        /// Uses the reverse order from CreateExpansion: the method is written first, GotoCutPoint
        /// returns to the cut location, and the calling side is written there in its own format
        /// block.
        /// </summary>
        private static string CreateSmartPasteExpansion(TextDocument document, ExtractMethodInfo emInfo, SourcePoint pastePoint)
        {
            SharedStringBuilder builder = CodeRush.StrUtil.GetSharedStringBuilder();
            builder.Append(TextCommands.BeginFormat);
            builder.Append(EmExpansionBuilder.BuildExtractedMethodExpansion(emInfo));
            builder.Append(TextCommands.EndFormat);
            builder.Append(TextCommands.GotoCutPoint);
            builder.Append(TextCommands.BeginFormat);

            string expansion = EmExpansionBuilder.BuildCallingSideExpansion(emInfo);

            // Line terminators are adjusted only when a document and a non-empty paste point are
            // supplied, and never for an expression extract, which stays inline. The one-argument
            // overload passes null and SourcePoint.Empty, so it always skips this step.
            if (document != null && !pastePoint.IsEmpty && ! emInfo.IsExpressionExtract)
                expansion = AddLineTerminatorsIfNeeded(document, pastePoint, expansion);

            builder.Append(expansion);
            builder.Append(TextCommands.EndFormat);
            return builder.ToString();
        }

        /// <summary>
        /// The text comes from emInfo itself; tags are then stripped and each line's end is trimmed
        /// before the text is appended.
        /// </summary>
        private static void AppendExtractedMethodExpansion(SharedStringBuilder builder, ExtractMethodInfo emInfo)
        {
            string methodExpansion = emInfo.BuildExtractedMethodExpansion();
            methodExpansion = CleanExpansion(methodExpansion);
            methodExpansion = CodeRush.StrUtil.TrimLinesEnd(methodExpansion);
            builder.Append(methodExpansion);
        }

        /// <summary>
        /// Generates the text for the calling side of the extraction (removing tags)
        /// </summary>
        /// <returns>Text for the calling side of the extraction</returns>
        public static string BuildCallingSideExpansion(ExtractMethodInfo emInfo)
        {
            // Copies the calling-side values out of emInfo so that both public wrappers share the
            // five-argument builder.
            LanguageElementCollection callingSide = emInfo.CallingSide;
            LanguageElement invokeExpressionElement = emInfo.InvokeExpressionElement;
            bool invokeNeedsXmlEmbedding = emInfo.InvokeNeedsXmlEmbedding;
            string blockStartTag = emInfo.BlockStartTag;
            string blockEndTag = emInfo.BlockEndTag;
            return BuildCallingSideExpansion(callingSide, invokeExpressionElement, invokeNeedsXmlEmbedding, blockStartTag, blockEndTag);
        }

        /// <summary>
        /// Generates the text for the calling side of the extraction (removing tags)
        /// </summary>
        /// <returns>Text for the calling side of the extraction</returns>
        public static string BuildCallingSideExpansion(EmCallingSideExpansionInfo callingSideInfo)
        {
            LanguageElementCollection callingSide = callingSideInfo.CallingSide;
            LanguageElement invokeExpressionElement = callingSideInfo.InvokeExpressionElement;
            bool invokeNeedsXmlEmbedding = callingSideInfo.InvokeNeedsXmlEmbedding;
            string blockStartTag = callingSideInfo.BlockStartTag;
            string blockEndTag = callingSideInfo.BlockEndTag;
            return BuildCallingSideExpansion(callingSide, invokeExpressionElement, invokeNeedsXmlEmbedding, blockStartTag, blockEndTag);
        }

        /// <summary>
        /// Each non-null element is generated to text, and a CRLF is added only when the generated
        /// text does not already end with one; null entries are skipped.
        /// </summary>
        private static void AppenElementExpansions(StringBuilder builder, LanguageElementCollection elements)
        {
            if ((elements == null) || (elements.Count == 0))
                return;

            for (int i = 0; i < elements.Count; i++)
            {
                LanguageElement element = elements[i];
                if (element == null)
                    continue;

                string text = CodeRush.Language.GenerateElement(elements[i]);
                if (element is ImplicitVariable && ((ImplicitVariable)element).Expression is ObjectInitializerExpression)
                {
                    // Localy remove any hard CR, since we'll add appropriate hard return in the next 'if...else' block
                    text = text.Replace("\r\n", String.Empty);
                }
                if (text.EndsWith("\r\n"))
                {
                    builder.Append(text);
                }
                else
                    builder.AppendLine(text);
            }
        }

        /// <summary>
        /// Starts with a Marker command, followed by the primary text. The primary text is the
        /// calling-side elements when any exist, otherwise the generated invoke expression,
        /// otherwise nothing. Block tags wrap the primary text, one trailing line terminator is
        /// dropped, and tags are cleaned. Example: elements "a();" and "b();" yield "a();" CRLF
        /// "b();" CRLF, which ends up as the marker followed by "a();" CRLF "b();".
        /// </summary>
        public static string BuildCallingSideExpansion(LanguageElementCollection callingSide, LanguageElement invokeExpressionElement, bool invokeNeedsXmlEmbedding, string blockStartTag, string blockEndTag)
        {
            StringBuilder full = new StringBuilder();
            
            full.Append(TextCommands.Marker);
            
            StringBuilder primary = new StringBuilder(String.Empty);
            if ((callingSide != null) && (callingSide.Count > 0))
            {
                AppenElementExpansions(primary, callingSide);
            }
            else if (invokeExpressionElement != null)
            {
                string expansion = CodeRush.Language.GenerateElement(invokeExpressionElement);

                // Only the invoke-expression path gets XML embedding; calling-side elements are
                // used exactly as generated.
                if (invokeNeedsXmlEmbedding)
                    expansion = ExtractionUtils.AddXmlEmbedding(expansion);
                primary.Append(expansion);
            }
            // The start tag is inserted even when primary is empty, so the tags alone can form the
            // result.
            if (!String.IsNullOrEmpty(blockStartTag))
                primary.Insert(0, blockStartTag);
            if (!String.IsNullOrEmpty(blockEndTag))
                primary.Append(blockEndTag);

            string result = primary.ToString();
            // Only the final terminator is removed; line breaks between elements stay.
            if (CodeRush.StrUtil.EndsWithLineTerminator(result))
            {
                result = CodeRush.StrUtil.RemoveLastLineTerminator(result);
            }

            full.Append(result);
            return CleanExpansion(full.ToString());
        }

        public static string BuildExtractedMethodExpansion(ExtractMethodInfo emInfo)
        {
            SharedStringBuilder builder = CodeRush.StrUtil.GetSharedStringBuilder();
            // Null Options means no extra line breaks. Before adds a CRLF ahead of the method,
            // After adds one behind it, and BeforeAndAfter adds both.
            InsertNewLine wantsNewLines = InsertNewLine.None;
            if (emInfo.Options != null)
                wantsNewLines = emInfo.Options.NewLine;

            if (wantsNewLines == InsertNewLine.Before || wantsNewLines == InsertNewLine.BeforeAndAfter)
                builder.Append("\r\n");
            AppendExtractedMethodExpansion(builder, emInfo);
            if (wantsNewLines == InsertNewLine.After || wantsNewLines == InsertNewLine.BeforeAndAfter)
                builder.Append("\r\n");

            return builder.ToString();
        }

        public static string BuildSmartPasteExpansion(ExtractMethodInfo emInfo)
        {
            if (emInfo == null)
                return string.Empty;
            return CreateSmartPasteExpansion(emInfo);
        }

        public static string BuildSmartPasteExpansion(TextDocument document, ExtractMethodInfo emInfo, SourcePoint pastePoint)
        {
            if (emInfo == null)
                return string.Empty;
            return CreateSmartPasteExpansion(document, emInfo, pastePoint);
        }

        public static string BuildExpansion(TargetPickerLocation location, SourceRange range, ExtractMethodInfo emInfo)
        {
            return BuildExpansion(location, range, emInfo, false);
        }

        public static string BuildExpansion(TargetPickerLocation location, SourceRange range, ExtractMethodInfo emInfo, bool isScript)
        {
            // A null location or null info yields an empty string instead of an expansion.
            if (location == null || emInfo == null)
                return string.Empty;
            return CreateExpansion(location, range, emInfo, isScript);
        }

        public static string BuildPrototype(ExtractMethodInfo info)
        {
            // A null prototype yields an empty string. Otherwise the names are rewritten on the
            // object returned by Clone(), not on info's prototype: the method name and each
            // parameter name become MultiLink fields before the element is generated and its tags
            // are cleaned.
            MethodPrototype prototype = info.ExtractedMethodPrototype;
            if (prototype == null)
                return string.Empty;

            prototype = prototype.Clone() as MethodPrototype;
            prototype.Name = TextCommands.MultiLink(prototype.Name);
            for (int i = 0; i < prototype.Parameters.Count; i++)
            {
                prototype.Parameters[i].Name = TextCommands.MultiLink(prototype.Parameters[i].Name);
            }
            return CleanExpansion(CodeRush.Language.GenerateElement(prototype));
        }
    }
}
