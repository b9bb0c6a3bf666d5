/*
 * Base for language-specific providers that turn a signature in the editor into a
 * SignatureImageMarking: an ordered list of parameter, argument, comma and space parts with text,
 * size and syntax data, plus a background image. Init must run first, since every other member
 * reads the view, document and model it stores. Build asks the derived class for the symbols and
 * the marking span, draws a blank bitmap over the adornment area, then walks the signature's
 * children through the abstract predicates, registering the text between recognised elements as
 * space parts. Areas that begin a line are painted Lavender, made transparent at the end, and the
 * bitmap is converted into a WPF image source.
 */
using System.Collections.Immutable;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.CSharp;
using DevExpress.CodeAnalysis.ParameterSelector;
using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.CodeAnalysis.VisualBasic;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeAnalysis.Workspaces;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
    #region ISignatureMarkingProvider
    /// <summary>
    /// Build calls ForceAllowReordering, GetTargetMethodOrPropertySymbol and
    /// GetTargetParameterSymbol once, GetMarkingSpan through the bounds helpers, then one of the Is
    /// predicates for each child.
    /// </summary>
    [ExportLanguageFeature]
    public abstract class SignatureMarkingProviderBase : ISignatureMarkingProvider {
        #region Abstract
        protected abstract bool ForceAllowReordering();
        protected abstract ISymbol GetTargetMethodOrPropertySymbol();
        protected abstract IParameterSymbol GetTargetParameterSymbol();
        /// <summary>
        /// Must return a value: GetAdornmentBounds reads .Value, which throws
        /// InvalidOperationException on null.
        /// </summary>
        protected abstract TextSpan? GetMarkingSpan();
        /// <summary>
        /// Returning null makes Build return a marking with only its background sizes set and no
        /// parts.
        /// </summary>
        protected abstract ChildSyntaxList? GetSignatureNodesAndTokens();   
        /// <summary>
        /// Build tests children in the order parameter, attribute argument, argument, comma, and
        /// the first match wins; a child matching none is skipped, so its text becomes part of the
        /// space before the next matched element.
        /// </summary>
        protected abstract bool IsParameter(SyntaxNodeOrToken child, out bool hasStrongPosition);
        protected abstract bool IsArgument(SyntaxNodeOrToken child, out IParameterSymbol relatedParameter, out bool hasStrongPosition);
        protected abstract bool IsAttributeArgument(SyntaxNodeOrToken child, out IParameterSymbol relatedParameter, out bool hasStrongPosition);
        protected abstract bool IsComma(SyntaxNodeOrToken child);
        //Defines language of document
        public abstract string Language { get; }
        #endregion
        #region Private
        /// <summary>
        /// Any drawing error is logged and swallowed, leaving the bitmap as it was.
        /// </summary>
        private void ClearBitmap(System.Drawing.Bitmap bm, System.Drawing.Color fillColor) {
            using (Graphics gr = Graphics.FromImage(bm)) {
                try {
                    gr.Clear(fillColor);
                } catch (System.Exception ex) {
                    Log.SendError(string.Format("ParamReorder animation : Exception occured while getting clear image. Exception: {0}", ex.Message));
                }
            }
        }
        /// <summary>
        /// Fills the bitmap with the editor selection background and draws 2-pixel border lines
        /// along the top and bottom edges.
        /// </summary>
        private void DrawSelection(Bitmap bm, ISyntaxViewOptionServices optionServices) {
            var selectedBackColor = GetColor(optionServices.FontAndColorServices.EditorSelectionBackgroundBrush);
            var selectedBorderColor = GetColor(optionServices.FontAndColorServices.EditorSelectionBorderBrush);
            using (Graphics gr = Graphics.FromImage(bm)) {
                try {
                    gr.Clear(selectedBackColor);
                    using (System.Drawing.Pen selectedBorderColorPen = new System.Drawing.Pen(selectedBorderColor, 2)) {
                        gr.DrawLine(selectedBorderColorPen, 0, 0, bm.Width, 0);
                        gr.DrawLine(selectedBorderColorPen, 0, bm.Height, bm.Width, bm.Height);
                    }
                } catch (System.Exception ex) {
                    Log.SendError(string.Format("ParamReorder animation : Exception occured while painting selection. Exception: {0}", ex.Message));
                }
            }
        }
        /// <summary>
        /// Returns without drawing when the view cannot give a rectangle for the range; errors are
        /// logged and swallowed.
        /// </summary>
        private void ClearSingleLineRangeFromBitmap(Graphics gr, Rect pictureRect, int line, int startCharacter, int endCharacter, System.Drawing.Color fillColor) {
            try {
                Rect visualElementRect;
                if (!TextView.TryGetRectangleFromSourceRange(line, startCharacter, line, endCharacter, out visualElementRect))
                    return;
                // Moves the rectangle from view coordinates into bitmap coordinates by subtracting
                // the picture origin, and forces its height to one full line (LineHeight scaled by
                // DpiY).
                visualElementRect = new Rect(visualElementRect.X - pictureRect.X, visualElementRect.Y - pictureRect.Y, visualElementRect.Width, TextView.GetDpiY() * TextView.LineHeight);
                using (System.Drawing.Brush brush = new SolidBrush(fillColor))
                    gr.FillRectangle(brush, new System.Drawing.Rectangle((int)visualElementRect.X, (int)visualElementRect.Y, (int)visualElementRect.Width, (int)visualElementRect.Height));
            } catch (System.Exception ex) {
                Log.SendError(string.Format("ParamReorder animation : Exception occured while getting rectangle from range. Exception: {0}", ex.Message));
            }
        }
        /// <summary>
        /// A multi-line span is filled line by line: the first line from its start character to the
        /// line end, middle lines whole, the last from the line start to its end character, using 1
        /// as the line start and length + 1 as the line end.
        /// </summary>
        private void ClearSpanFromBitmap(Rect pictureRect, TextSpan span, System.Drawing.Bitmap bm, System.Drawing.Color fillColor) {
            if (bm == null) return;
            int mathedStartLine, mathedStartCharacter, mathedEndLine, mathedEndCharacter;
            TextView.TextBuffer.GetLineAndCharacterFromPosition(span.Start, out mathedStartLine, out mathedStartCharacter);
            TextView.TextBuffer.GetLineAndCharacterFromPosition(span.End, out mathedEndLine, out mathedEndCharacter);
            using (Graphics gr = Graphics.FromImage(bm)) {
                if (mathedStartLine == mathedEndLine) {
                    ClearSingleLineRangeFromBitmap(gr, pictureRect, mathedStartLine, mathedStartCharacter, mathedEndCharacter, fillColor);
                    return;
                }
                for (int line = mathedStartLine; line <= mathedEndLine; line++) {
                    SourcePoint start, end;
                    if (line == mathedStartLine) {
                        start = new SourcePoint(line, mathedStartCharacter);
                        end = new SourcePoint(line, TextView.LengthOfLine(line).Value + 1);
                    } else if (line == mathedEndLine) {
                        start = new SourcePoint(line, 1);
                        end = new SourcePoint(line, mathedEndCharacter);
                    } else {
                        start = new SourcePoint(line, 1);
                        end = new SourcePoint(line, TextView.LengthOfLine(line).Value + 1);
                    }
                    ClearSingleLineRangeFromBitmap(gr, pictureRect, start.Line, start.Offset, end.Offset, fillColor);
                }
            }
        }
        private class SourcePoint {
            public SourcePoint(int line, int offset) {
                Line = line;
                Offset = offset;
            }
            public int Line { get; }
            public int Offset { get; }
        }
        protected void GetMaxBoundsFromSpan(TextSpan span, out int topLine, out int bottomLine, out int leftChar, out int rightChar) {
            int firstLine, firstChar, lastLine, lastChar, minLeft, minRight;
            TextView.TextBuffer.GetLineAndCharacterFromPosition(span.Start, out firstLine, out firstChar);
            TextView.TextBuffer.GetLineAndCharacterFromPosition(span.End, out lastLine, out lastChar);
            minLeft = firstChar;
            minRight = lastChar;
            for (int ourLine = firstLine; ourLine <= lastLine; ourLine++) {
                int left = TextView.TextBuffer.GetLineTextOffset(ourLine);
                int right = TextView.TextBuffer.GetLineLength(ourLine);
                if (ourLine != firstLine && left < minLeft) minLeft = left;
                if (ourLine != lastLine && right > minRight) minRight = right;
            }
            topLine = firstLine;
            bottomLine = lastLine;
            leftChar = minLeft;
            rightChar = minRight;
        }
        /// <summary>
        /// Round-trips through a PNG stream to turn a WPF bitmap into a GDI+ Bitmap; any other
        /// ImageSource gives null.
        /// </summary>
        private Bitmap GetBitmap(ImageSource image) {
            var bitmapSource = image as BitmapSource;
            if (bitmapSource == null)
                return null;
            var stream = new MemoryStream();
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            encoder.Save(stream);
            stream.Position = 0;
            return System.Drawing.Image.FromStream(stream) as Bitmap;
        }
        /// <summary>
        /// Empty spans are dropped unless allowEmptySpan is set. Document is expected to implement
        /// ICodeAnalysisDocumentProvider, as the cast result is used without a check.
        /// </summary>
        private SignatureImagePart RegisterSpanInSignatureImage(SignatureImageMarking marking, TextSpan span, ISyntaxViewOptionServices optionServices, bool allowEmptySpan, System.Func<SignatureImagePart> creator) {
            if (span.Length == 0 && !allowEmptySpan)
                return null;
            int topLine, bottomLine, leftChar, rightChar;
            GetMaxBoundsFromSpan(span, out topLine, out bottomLine, out leftChar, out rightChar);
            SignatureImagePart spaceImagePart = creator.Invoke();
            spaceImagePart.Span = span;
            spaceImagePart.Line = topLine;
            spaceImagePart.Text = TextView.TextBuffer.GetText(span);
            var codeAnalysisProvider = Document as ICodeAnalysisDocumentProvider;
            ParamSyntaxData syntaxContent = new ParamSyntaxData(Model, codeAnalysisProvider.GetDocument(), span);
            spaceImagePart.SyntaxOptionServices = optionServices;
            spaceImagePart.SyntaxContent = syntaxContent;
            Rect r;
            // When the view has no rectangle for the span, Width and Height keep the part's
            // initial values.
            if (TextView.TryGetRectangleFromSpan(span, out r)) {
                spaceImagePart.Height = TextView.LineHeight;
                // The measured width is divided by DpiX, unlike the height, which is taken as
                // LineHeight unchanged.
                spaceImagePart.Width = r.Width / TextView.GetDpiX();
            }
            // Registration order becomes the order of marking.Parts, which PartAnimation indexes
            // and RefreshLocations lays out.
            marking.RegisterPart(spaceImagePart);
            return spaceImagePart;
        }
        /// <summary>
        /// Brushes other than SolidColorBrush give Transparent; a solid brush keeps its alpha.
        /// </summary>
        private System.Drawing.Color GetColor(System.Windows.Media.Brush br) {
            var scBr = br as SolidColorBrush;
            var res = System.Drawing.Color.Transparent;
            if (scBr != null) {
                var wmc = scBr.Color;
                res = System.Drawing.Color.FromArgb(wmc.A, wmc.R, wmc.G, wmc.B);
            }
            return res;
        }
        /// <summary>
        /// Build starts scanning for gaps from this top-left corner of the adornment bounds.
        /// </summary>
        private int GetAdornmentPosition() {
            int topLine, bottomLine, leftChar, rightChar;
            GetAdornmentBounds(out topLine, out bottomLine, out leftChar, out rightChar);
            return TextView.TextBuffer.GetPositionFromLineAndCharacter(topLine, leftChar);
        }
        private void RegisterValuableSpan(SignatureImageMarking marking, Rect signatureRect, Bitmap signatureBm, TextSpan span, ISyntaxViewOptionServices optionServices, ref int lastLine, ref int lastPos, System.Action registrator) {
            int startLine, startChar, endLine, endChar;
            TextView.TextBuffer.GetLineAndCharacterFromPosition(span.Start, out startLine, out startChar);
            for (int ourLine = lastLine; ourLine <= startLine; ourLine++) {
                int firstPos = TextView.TextBuffer.GetLineStartPosition(ourLine);
                int lastLinePos = TextView.TextBuffer.GetLineEndPosition(ourLine);
                int start = firstPos;
                int end = lastLinePos;
                if (ourLine == lastLine)
                    start = lastPos;
                if (ourLine == startLine)
                    end = span.Start;
                TextSpan fillingSpace = new TextSpan(start, end - start);
                // A gap that starts at a line start is painted Lavender in the bitmap, to be made
                // transparent later, and its part is flagged IsLineStart.
                var firstOnLine = start == firstPos;
                if (firstOnLine)
                    ClearSpanFromBitmap(signatureRect, fillingSpace, signatureBm, System.Drawing.Color.Lavender);
                // Only blank lines strictly between the previous element and this one may give
                // empty parts, so line breaks stay represented; empty gaps on the boundary lines
                // are dropped.
                var isEmptyLine = ourLine != lastLine && ourLine != startLine && fillingSpace.Length == 0;
                var sPart = RegisterSpaceInSignatureImage(marking, fillingSpace, isEmptyLine, optionServices);
                if (sPart != null && firstOnLine) sPart.IsLineStart = true;
            }
            // Called after the gaps so the element's part follows them and the parts list keeps
            // text order.
            registrator.Invoke();
            lastPos = span.End;
            TextView.TextBuffer.GetLineAndCharacterFromPosition(lastPos, out lastLine, out endChar);
        }
        /// <summary>
        /// Fails when the view cannot place the adornment's top-left corner; the out rect is then
        /// default(Rect).
        /// </summary>
        private bool TryGetSignatureRect(out Rect signatureRect) {
            int topLine, bottomLine, leftChar, rightChar;
            GetAdornmentBounds(out topLine, out bottomLine, out leftChar, out rightChar);
            signatureRect = default(Rect);
            System.Windows.Point topLeftPoint;
            if (!TextView.TryGetPointFromLineAndOffset(topLine, leftChar, out topLeftPoint))
                return false;
            signatureRect = new Rect(topLeftPoint.X, topLeftPoint.Y, 2000d, (bottomLine - topLine + 1) * TextView.LineHeight * TextView.GetDpiY());
            return true;
        }
        /// <summary>
        /// Returns null when the view image is not a RenderTargetBitmap; otherwise an all-zero
        /// buffer in the view's pixel format and DPI, cleared to the editor background colour.
        /// </summary>
        private System.Drawing.Bitmap BuildDefaultSignatureBitmap(Rect signatureRect, IFontAndColorServices colors) {
            int bmWidth = (int)signatureRect.Width;
            int bmHeight = (int)signatureRect.Height;
            RenderTargetBitmap renderBm = TextView.GetTextViewImage() as RenderTargetBitmap;
            if(renderBm == null) {
                return null;
            }
            // Stride rounded up to whole bytes: 2000 pixels at 32 bits gives (64000 + 7) / 8 =
            // 8000.
            int ourStride = (bmWidth * renderBm.Format.BitsPerPixel + 7) / 8;
            byte[] pixels = new byte[ourStride * bmHeight];
            BitmapSource bitmapSrc = BitmapSource.Create(bmWidth, bmHeight, renderBm.DpiX, renderBm.DpiY, renderBm.Format, null as BitmapPalette, pixels, ourStride);
            var fillcolor = GetColor(colors.EditorBackgroundBrush);
            var res = GetBitmap(bitmapSrc);
            ClearBitmap(res, fillcolor);
            return res;
        }
        #endregion
        #region Public
        public Microsoft.CodeAnalysis.SemanticModel Model { get; private set; }
        public ITextDocument Document { get; private set; }
        public ITextView TextView { get; private set; }
        public SyntaxNode ParameterOrArgument { get; protected set; }
        /// <summary>
        /// Round-trips through a PNG stream back to WPF and returns the first decoded frame, or
        /// null when the image is null or no frame is decoded.
        /// </summary>
        protected ImageSource GetImageSource(System.Drawing.Image image) {
            if (image == null) {
                return null;
            }
            MemoryStream stream = new MemoryStream();
            image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            stream.Position = 0;
            var decoder = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            if (decoder != null && decoder.Frames.Count > 0)
                return decoder.Frames[0];
            return null;
        }
        protected Bitmap GetSignatureBitmap(Rect signatureRect, IFontAndColorServices colors) {
            return BuildDefaultSignatureBitmap(signatureRect, colors);
        }
        protected SignatureImagePart RegisterCommaInSignatureImage(SignatureImageMarking marking, TextSpan span, ISyntaxViewOptionServices optionServices) {
            return RegisterSpanInSignatureImage(marking, span, optionServices, false, () => new CommaImagePart());
        }
        protected SignatureImagePart RegisterSpaceInSignatureImage(SignatureImageMarking marking, TextSpan span, bool isEmptyLine, ISyntaxViewOptionServices optionServices) {
            return RegisterSpanInSignatureImage(marking, span, optionServices, isEmptyLine, () => new SpaceImagePart());
        }
        /// <summary>
        /// The part's Data is the symbol the model declares for the node, or null when that is not
        /// a parameter symbol.
        /// </summary>
        protected SignatureImagePart RegisterParameterInSignatureImage(SignatureImageMarking marking, SyntaxNode p, ISyntaxViewOptionServices optionServices, bool hasStrongPosition) {
            return RegisterSpanInSignatureImage(marking, p.Span, optionServices, false, () => {
                var parameterPart = new ParameterImagePart();
                var pSem = Model.GetDeclaredSymbol(p) as IParameterSymbol;
                parameterPart.Data = pSem;
                parameterPart.HasStrongPosition = hasStrongPosition;
                return parameterPart;
            });
        }
        protected SignatureImagePart RegisterArgumentInSignatureImage(SignatureImageMarking marking, SyntaxNode arg, IParameterSymbol relatedParameter, ISyntaxViewOptionServices optionServices, bool hasStrongPosition) {
            return RegisterSpanInSignatureImage(marking, arg.Span, optionServices, false, () => new ArgumentImagePart() { Data = relatedParameter, HasStrongPosition = hasStrongPosition });
        }
        /// <summary>
        /// A null context sets all four properties to null.
        /// </summary>
        public virtual void Init(ParameterSelectorContext context) {
            TextView = context?.View;
            Document = context?.Document;
            Model = context?.Model;
            ParameterOrArgument = context?.TargetParameterOrArgument;
        }
        public void GetAdornmentBounds(out int topLine, out int bottomLine, out int leftChar, out int rightChar) {
            TextSpan sufSpan = GetMarkingSpan().Value;
            GetMaxBoundsFromSpan(sufSpan, out topLine, out bottomLine, out leftChar, out rightChar);
        }
        /// <summary>
        /// Converts the adornment's top-left and bottom-right characters to visual points and
        /// extends the bottom by that line's height, so the box covers the last line fully.
        /// </summary>
        public void GetSelectorBounds(out double x, out double y, out double width, out double height) {
            int topLine, bottomLine, leftChar, rightChar;
            GetAdornmentBounds(out topLine, out bottomLine, out leftChar, out rightChar);
            var pointA = TextView.GetVisualElementPoint(topLine, leftChar);
            var pointB = TextView.GetVisualElementPoint(bottomLine, rightChar);
            pointB.Y += TextView.GetLineHeightOrDefault(bottomLine);
            x = pointA.X;
            y = pointA.Y;
            width = pointB.X - pointA.X;
            height = pointB.Y - pointA.Y;
        }
        /// <summary>
        /// Resets the marking's vertical offsets and takes its size from the signature rect; when
        /// that rect is unavailable it returns null and leaves the marking's sizes unset.
        /// </summary>
        private Bitmap GetBackground(SignatureImageMarking marking, IFontAndColorServices colors, out Rect signatureRect) {
            signatureRect = Rect.Empty;
            if (!TryGetSignatureRect(out signatureRect))
                return null;
            marking.BackgroundY = 0;
            marking.SignatureY = 0;
            marking.SignatureWidth = signatureRect.Width;
            marking.SignatureHeight = signatureRect.Height;
            return GetSignatureBitmap(signatureRect, colors);
        }
        /// <summary>
        /// Needs Init first. When the background is null, the Lavender painting and transparency
        /// steps are skipped and marking.Image ends up null, but parts are still registered.
        /// </summary>
        public virtual SignatureImageMarking Build(ISyntaxViewOptionServices optionServices) {
            bool reorderTarget = ForceAllowReordering();
            ISymbol symbol = GetTargetMethodOrPropertySymbol();
            IParameterSymbol itemHandled = GetTargetParameterSymbol();
            SignatureImageMarking marking = new SignatureImageMarking(symbol, itemHandled, reorderTarget);
            Rect signatureRect = Rect.Empty;
            System.Drawing.Bitmap signatureBm = GetBackground(marking, optionServices.FontAndColorServices, out signatureRect);
            int tagAdornmentPosition = GetAdornmentPosition();
            int startLine, startChar;
            TextView.TextBuffer.GetLineAndCharacterFromPosition(tagAdornmentPosition, out startLine, out startChar);
            // lastLine and lastPos are the cursor shared with RegisterValuableSpan; each element
            // moves it to that element's end.
            int lastLine = startLine;
            int lastPos = tagAdornmentPosition;
            ChildSyntaxList? sigElements = GetSignatureNodesAndTokens();
            if (!sigElements.HasValue)
                return marking;
            foreach (SyntaxNodeOrToken ch in sigElements.Value) {
                //Parameter
                bool hasStrongPos;
                IParameterSymbol arg;
                if (IsParameter(ch, out hasStrongPos)) {
                    SyntaxNode nd = ch.AsNode();
                    RegisterValuableSpan(marking, signatureRect, signatureBm, nd.Span, optionServices, ref lastLine, ref lastPos, () => RegisterParameterInSignatureImage(marking, nd, optionServices, hasStrongPos));
                    continue;
                }
                //Attribute argument
                if (IsAttributeArgument(ch, out arg, out hasStrongPos)) {
                    SyntaxNode nd = ch.AsNode();
                    RegisterValuableSpan(marking, signatureRect, signatureBm, nd.Span, optionServices, ref lastLine, ref lastPos, () => RegisterArgumentInSignatureImage(marking, nd, arg, optionServices, hasStrongPos));
                    continue;
                }
                //Argument
                if (IsArgument(ch, out arg, out hasStrongPos)) {
                    SyntaxNode nd = ch.AsNode();
                    RegisterValuableSpan(marking, signatureRect, signatureBm, nd.Span, optionServices, ref lastLine, ref lastPos, () => RegisterArgumentInSignatureImage(marking, nd, arg, optionServices, hasStrongPos));
                    continue;
                }
                //Comma
                if (IsComma(ch)) {
                    SyntaxToken sToken = ch.AsToken();
                    RegisterValuableSpan(marking, signatureRect, signatureBm, sToken.Span, optionServices, ref lastLine, ref lastPos, () => RegisterCommaInSignatureImage(marking, sToken.Span, optionServices));
                    continue;
                }
            }
            // Text from the last element to the end of its line becomes the final space part; an
            // empty remainder is dropped.
            int fillPosEnd = TextView.TextBuffer.GetLineEndPosition(lastLine);
            TextSpan fillingSpace = new TextSpan(lastPos, fillPosEnd - lastPos);
            RegisterSpaceInSignatureImage(marking, fillingSpace, false, optionServices);
            // Turns every Lavender pixel transparent, which clears the line-start areas painted
            // during the scan.
            signatureBm?.MakeTransparent(System.Drawing.Color.Lavender);
            // The image source is decoded from a PNG copy, so the bitmap can be disposed straight
            // afterwards.
            marking.Image = GetImageSource(signatureBm);
            signatureBm?.Dispose();
            // Positions are computed only once every part is registered, because each part's place
            // depends on the parts before it.
            marking.RefreshLocations();
            return marking;
        }
        #endregion
    }
    #endregion
}
