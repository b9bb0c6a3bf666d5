/*
 * Offers a Visual Basic refactoring that strips line continuation underscores from a whole file
 * wherever the break can continue implicitly. Availability only needs the caret on an underscore,
 * but Apply processes every line. Each line ending in '_' is tested against its own trailing
 * token, the next line's leading token and the parse-tree node found near the line's end. The
 * document text is then replaced in one pass and the caret restored. The preview runs the same
 * test on visible lines and strikes through what would be removed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using DevExpress.Refactor.Core;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using static DevExpress.Refactor.Core.UI;
using Switch = DevExpress.CodeRush.StructuralParser.Switch;

namespace Refactor_VBSpecific {
    public class ConvertToImplicitLineContinuationPlugIn : StandardPlugIn {
        /// <summary>
        /// A line is considered only when its text, with trailing spaces and tabs removed, ends
        /// with this character.
        /// </summary>
        private const string STR_LineContinuationCharacter = "_";
        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Created in InitializeComponent, which wires its events to the handlers below.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpConvertToImplicitLineContinuation;

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertToImplicitLineContinuationPlugIn));
            this.rpConvertToImplicitLineContinuation = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToImplicitLineContinuation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpConvertToImplicitLineContinuation
            // 
            this.rpConvertToImplicitLineContinuation.ActionHintText = "Use Implicit Line Continuation";
            this.rpConvertToImplicitLineContinuation.AutoActivate = true;
            this.rpConvertToImplicitLineContinuation.AutoUndo = true;
            this.rpConvertToImplicitLineContinuation.CodeIssueMessage = null;
            this.rpConvertToImplicitLineContinuation.Description = "Removes redundant line continuation characters from this file.";
            this.rpConvertToImplicitLineContinuation.NeedsSelection = false;
            this.rpConvertToImplicitLineContinuation.ProviderName = "Use Implicit Line Continuation";
            this.rpConvertToImplicitLineContinuation.Register = true;
            this.rpConvertToImplicitLineContinuation.SupportsAsyncMode = false;
            this.rpConvertToImplicitLineContinuation.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpConvertToImplicitLineContinuation_LanguageSupported);
            this.rpConvertToImplicitLineContinuation.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertToImplicitLineContinuation_Apply);
            this.rpConvertToImplicitLineContinuation.VisualStudioSupported += new DevExpress.CodeRush.Core.VisualStudioSupportedEventHandler(this.rpConvertToImplicitLineContinuation_VisualStudioSupported);
            this.rpConvertToImplicitLineContinuation.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertToImplicitLineContinuation_CheckAvailability);
            this.rpConvertToImplicitLineContinuation.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertToImplicitLineContinuation_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToImplicitLineContinuation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Decides for one line whether its trailing underscore can go; lineIndex is zero-based, so
        /// lineIndex + 1 is this line in the document and lineIndex + 2 the next. The checks run in
        /// order and the first match decides, so moving a rule changes results; a line that matches
        /// no rule keeps its underscore.
        /// </summary>
        private bool IsAbleToRemoveLineContinuationCharacter(TextDocument doc, string lineText, int lineIndex) {
            if(!lineText.EndsWith(STR_LineContinuationCharacter))
                return false;   
            // Drops the underscore, trims spaces and tabs and upper-cases, so later comparisons
            // use upper-case tokens; e.g. 'Foo(a, _' becomes 'FOO(A,'.
            string str = lineText.Remove(lineText.Length - 1).Trim(WhiteSpaceChars).ToUpper();

            // Preprocessor directive lines and comment lines are left unchanged.
            if(str.StartsWith("#") || str.StartsWith("'")) 
                return false;

            if(str.EndsWith(","))                           
                return true;
            if(str.EndsWith("("))                           
                return true;
            // An opening brace qualifies only when the next line has real content; if it is empty
            // or just '_', the underscore stays.
            if(str.EndsWith("{") && !NextLineIsEmptyOrHasLCC(doc, lineIndex)) 
                return true;
            if(str.EndsWith("<%="))                          
                return true;
            
            if(NextLineStartsWith(doc, lineIndex, ")"))      
                return true;
            if(NextLineStartsWith(doc, lineIndex, "}"))      
                return true;
            if(NextLineStartsWith(doc, lineIndex, "%>"))     
                return true;
            // A trailing dot is kept inside object initializers, and also when the next line is
            // empty or a lone underscore.
            if(str.EndsWith(".") && !InsideObjectInitializer(lineIndex) && !NextLineIsEmptyOrHasLCC(doc, lineIndex))              
                return true;
            if(str.EndsWith(".@"))                     
                return true;
            if(str.EndsWith("..."))                          
                return true;

            // Angle brackets count only within an attribute, where an AttributeSection or
            // Attribute sits at or above the node at the line's end.
            if(str.EndsWith("<") && InsideAttribute(lineIndex))                        
                return true;
            if(NextLineStartsWith(doc, lineIndex, ">") && InsideAttribute(lineIndex))      
                return true;
            if(str.EndsWith(">") && InsideAttribute(lineIndex))                        
                return true;

            // Query keywords at the end of this line or the start of the next are considered only
            // while the line lies within a QueryExpression; NextLineStartsWith requires a space,
            // tab or line end after letter keywords.
            if(InsideQuery(lineIndex)) {
                if(str.EndsWith("AGGREGATE"))           
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "AGGREGATE"))  
                    return true;
                if(str.EndsWith("DISTINCT"))            
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "DISTINCT"))   
                    return true;
                if(str.EndsWith("FROM"))                
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "FROM"))    
                    return true;
                if(str.EndsWith("GROUP BY"))            
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "GROUP BY"))   
                    return true;
                if(str.EndsWith("GROUP JOIN"))          
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "GROUP JOIN")) 
                    return true;
                if(str.EndsWith("JOIN"))                
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "JOIN"))    
                    return true;
                if(str.EndsWith("LET"))                 
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "LET"))        
                    return true;
                if(str.EndsWith("ORDER BY"))            
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "ORDER BY"))   
                    return true;
                if(str.EndsWith("SELECT"))              
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "SELECT"))     
                    return true;
                if(str.EndsWith("SKIP"))                
                    return false;
                if(NextLineStartsWith(doc, lineIndex, "SKIP"))       
                    return true;
                if(str.EndsWith("SKIP WHILE"))         
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "SKIP WHILE")) 
                    return true;
                if(str.EndsWith("TAKE"))               
                    return false;
                if(NextLineStartsWith(doc, lineIndex, "TAKE"))       
                    return true;
                if(str.EndsWith("TAKE WHILE"))         
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "TAKE WHILE")) 
                    return true;
                if(str.EndsWith("WHERE"))               
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "WHERE")) 
                    return true;
                if(str.EndsWith("IN"))                  
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "IN"))         
                    return true;
                if(str.EndsWith("INTO"))        
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "INTO"))       
                    return true;
                if(str.EndsWith("ON"))          
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "ON"))         
                    return true;
                if(str.EndsWith("ASCENDING"))   
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "ASCENDING"))  
                    return true;
                if(str.EndsWith("DESCENDING"))  
                    return true;
                if(NextLineStartsWith(doc, lineIndex, "DESCENDING")) 
                    return true;
            }
            // Operator endings qualify only when the node at the line's end is an Expression or
            // has one as its direct parent.
            if(InsideExpression(lineIndex)) {
                if(str.EndsWith("+"))                   
                    return true;
                if(str.EndsWith("-"))                   
                    return true;
                if(str.EndsWith("/"))                   
                    return true;
                if(str.EndsWith(@"\"))                  
                    return true;
                if(str.EndsWith("*"))                   
                    return true;
                if(str.EndsWith("^"))                   
                    return true;
                if(str.EndsWith("&"))                   
                    return true;
                if(str.EndsWith("MOD"))                
                    return true;
                if(str.EndsWith(">"))                   
                    return true;
                if(str.EndsWith("<"))                   
                    return true;
                if(str.EndsWith("<<"))                  
                    return true;
                if(str.EndsWith(">>"))                  
                    return true;
            }

            // These assignment, comparison and logical endings are accepted without any context
            // check.
            if(str.EndsWith("="))                          
                return true;
            if(str.EndsWith(":="))                         
                return true;
            if(str.EndsWith("+="))                         
                return true;
            if(str.EndsWith("-="))                         
                return true;
            if(str.EndsWith("*="))                         
                return true;
            if(str.EndsWith("^="))                         
                return true;
            if(str.EndsWith("&="))                         
                return true;
            if(str.EndsWith("\\="))                 
                return true;
            if(str.EndsWith("/="))                  
                return true;
            if(str.EndsWith(">>="))                 
                return true;
            if(str.EndsWith("<<="))                 
                return true;
            if(str.EndsWith(">="))                  
                return true;
            if(str.EndsWith("<="))                  
                return true;
            if(str.EndsWith("<>"))                  
                return true;
            if(str.EndsWith("IS"))                  
                return true;
            if(str.EndsWith("ISNOT"))               
                return true;
            if(str.EndsWith("LIKE"))                
                return true;
            if(str.EndsWith("AND"))                
                return true;
            if(str.EndsWith("OR"))                 
                return true;
            if(str.EndsWith("XOR"))                
                return true;
            if(str.EndsWith("ANDALSO"))   
                return true;
            if(str.EndsWith("ORELSE"))    
                return true;
            // The remaining keywords depend on context: IN within For Each, FROM and WITH within
            // an initializer, and IS within Select Case or TypeOf.
            if(str.EndsWith("IN") && InsideForEach(lineIndex))
                return true;
            if(NextLineStartsWith(doc, lineIndex, "IN") && InsideForEach(lineIndex))
                return true;
            if(str.EndsWith("FROM") && InsideCollectionInitializer(lineIndex))
                return true;
            if(str.EndsWith("WITH") && InsideObjectInitializer(lineIndex))
                return true;
            if(str.EndsWith("IS") && (InsideSelectCase(lineIndex) || InsideTypeOf(lineIndex)))
                return true;

            return false;
        }
        /// <summary>
        /// True when the following line is missing, blank or holds only an underscore.
        /// </summary>
        private bool NextLineIsEmptyOrHasLCC(TextDocument doc, int lineIndex) {
            string nextLine = GetNextLineTextIfPossible(doc, lineIndex);
            return String.IsNullOrEmpty(nextLine) || nextLine.Trim() == "_";
        }
        /// <summary>
        /// Letter keywords longer than one character must be followed by a space or tab or fill the
        /// whole line, so 'IN' does not match 'INTO X'; symbols such as ')' match any line that
        /// starts with them.
        /// </summary>
        private bool NextLineStartsWith(TextDocument doc, int lineIndex, string startsWith) {
            string nextLine = GetNextLineTextIfPossible(doc, lineIndex);
            bool checkForLetter = startsWith.Length > 1 && Char.IsLetter(startsWith[0]);
            return nextLine.StartsWith(startsWith + (checkForLetter ? " " : string.Empty))
                || nextLine.StartsWith(startsWith + (checkForLetter ? "\t" : string.Empty))
                || nextLine == startsWith;
        }
        private string GetNextLineTextIfPossible(TextDocument doc, int lineIndex) {
            int nextLineIndex = lineIndex + 2;
            int linesCount = doc.LineCount;
            if(linesCount < nextLineIndex || nextLineIndex > linesCount)
                return string.Empty;
            return doc.GetLine(nextLineIndex).TrimStart(WhiteSpaceChars).ToUpper();
        }
        /// <summary>
        /// Like the other Inside helpers, this looks at the node near the end of the current line
        /// and accepts it or any ancestor of the wanted kind; a null node gives false.
        /// </summary>
        private bool InsideTypeOf(int lineIndex) {
            LanguageElement element = GetContextNode(lineIndex);
            return element != null &&
                (element is TypeOfExpression ||
                element is TypeOfIsExpression ||
                element.GetParent(LanguageElementType.TypeOfExpression) != null ||
                element.GetParent(LanguageElementType.TypeOfIsExpression) != null);
        }
        private bool InsideSelectCase(int lineIndex) {
            LanguageElement element = GetContextNode(lineIndex);
            return element != null && (element is Switch || element.GetParent(LanguageElementType.Switch) != null);
        }
        private bool InsideObjectInitializer(int lineIndex) {
            LanguageElement element = GetContextNode(lineIndex);
            return element != null && (element is ObjectInitializerExpression || element.GetParent(LanguageElementType.ObjectInitializerExpression) != null);
        }
        private bool InsideForEach(int lineIndex) {
            LanguageElement element = GetContextNode(lineIndex);
            return element != null && (element is ForEach || element.GetParent(LanguageElementType.ForEach) != null);
        }
        private bool InsideQuery(int lineIndex) {
            LanguageElement element = GetContextNode(lineIndex);
            return element != null && (element is QueryExpression || element.GetParent(LanguageElementType.QueryExpression) != null);
        }
        /// <summary>
        /// Unlike its siblings, this checks only the node itself and its direct parent, not every
        /// ancestor.
        /// </summary>
        private bool InsideExpression(int lineIndex) {
            LanguageElement element = GetContextNode(lineIndex);
            return element != null && (element is Expression || element.Parent is Expression);
        }
        private bool InsideAssemblyAttribute(int lineIndex) {
            LanguageElement element = GetContextNode(lineIndex);
            LanguageElement attributeSection = null;
            if(element is AttributeSection || element is DevExpress.CodeRush.StructuralParser.Attribute)
                attributeSection = element;
            if(attributeSection == null)
                attributeSection = element.GetParent(LanguageElementType.AttributeSection);
            if(attributeSection == null)
                attributeSection = element.GetParent(LanguageElementType.Attribute);
            return attributeSection.Parent is SourceFile;
        }
        private bool InsideCollectionInitializer(int lineIndex) {
            LanguageElement element = GetContextNode(lineIndex);
            return element != null && (element is ObjectInitializerExpression || element.GetParent(LanguageElementType.ObjectInitializerExpression) != null);
        }
        private bool InsideAttribute(int lineIndex) {
            LanguageElement element = GetContextNode(lineIndex);
            return element != null && (element is AttributeSection || element is DevExpress.CodeRush.StructuralParser.Attribute ||
                element.GetParent(LanguageElementType.AttributeSection) != null ||
                element.GetParent(LanguageElementType.Attribute) != null);
        }
        /// <summary>
        /// Turns the zero-based index into the one-based current line and asks the active document,
        /// not the one the caller holds, for the node two columns before the line length, near the
        /// line's end. Returns null when no document is active.
        /// </summary>
        private static LanguageElement GetContextNode(int lineIndex) {
            LanguageElement element = null;
            TextDocument doc = CodeRush.Documents.ActiveTextDocument;
            if(doc != null) {
                int nextLineIndex = lineIndex + 1;
                int position = doc.GetLineLength(nextLineIndex) - 2; 
                element = doc.GetNodeAt(nextLineIndex, position);
            }
            return element;
        }
        private bool IsAbleToRemoveLineContinuationCharacter(TextViewCaret caret) {
            string lineText = caret.LineText.TrimEnd(WhiteSpaceChars);
            return IsAbleToRemoveLineContinuationCharacter(caret.TextDocument, lineText, caret.Line);
        }
        /// <summary>
        /// With nothing after the caret, the text before it must end in '_'; otherwise the text
        /// after it must be just '_', which covers a caret placed right before the underscore. Null
        /// surrounding text means unavailable.
        /// </summary>
        private bool IsCaretOnLineContinuationCharacter(TextViewCaret caret) {
            string lineBeforeCaret;
            string lineAfterCaret;
            caret.GetSurroundingText(out lineBeforeCaret, out lineAfterCaret);
            if(lineBeforeCaret == null || lineAfterCaret == null)
                return false;
            if(string.IsNullOrEmpty(lineAfterCaret.Trim()))
                return lineBeforeCaret.Trim().EndsWith(STR_LineContinuationCharacter);
            return lineAfterCaret.Trim() == STR_LineContinuationCharacter;
        }
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea) {
            return IsCaretOnLineContinuationCharacter(ea.TextViewCaret);
        }
        /// <summary>
        /// Trims trailing spaces and tabs, removes one underscore if present and trims again, so
        /// 'Foo(a, _' becomes 'Foo(a,'.
        /// </summary>
        private string RemoveLineContinuationCharacter(string textLine) {
            string result = textLine.TrimEnd(WhiteSpaceChars);
            if(result.EndsWith(STR_LineContinuationCharacter))
                result = result.Remove(result.Length - 1);
            return result.TrimEnd(WhiteSpaceChars);
        }
        /// <summary>
        /// Computes every new line from the unchanged text first, so context lookups see the
        /// original parse tree. It then empties the document, inserts the computed lines, deletes
        /// the final line and moves the caret to the saved point shifted back two offsets.
        /// </summary>
        private void ConvertToImplicitLineContinuation(TextDocument document, SourcePoint caret) {
            SourcePoint savedCaretPos = caret.Clone();
            savedCaretPos.Offset -= 2; 
            string[] lines = document.GetLines(1, document.LineCount);
            for(int i = 0; i < lines.Length; i++) {
                string lineText = lines[i].TrimEnd(WhiteSpaceChars);
                if(IsAbleToRemoveLineContinuationCharacter(document, lineText, i))
                    lines[i] = RemoveLineContinuationCharacter(lineText);
            }
            document.DeleteText(document.Range);
            document.InsertLines(1, lines);
            document.DeleteLine(document.LineCount);
            CodeRush.Caret.MoveTo(savedCaretPos);
        }
        /// <summary>
        /// Only tabs and spaces count as whitespace; each access returns a new array.
        /// </summary>
        private char[] WhiteSpaceChars { get { return new char[] { '\t', ' ' }; } }
        #region Event Handlers
        private void rpConvertToImplicitLineContinuation_LanguageSupported(LanguageSupportedEventArgs ea) {
            // Restricts the provider to Visual Basic documents.
            ea.Handled = (ea.LanguageID == "Basic");
        }
        private void rpConvertToImplicitLineContinuation_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea);
        }
        /// <summary>
        /// Pretty listing is suppressed while the lines are rewritten and restored in finally, so
        /// it comes back even if the conversion throws.
        /// </summary>
        private void rpConvertToImplicitLineContinuation_Apply(object sender, ApplyContentEventArgs ea) {
            try {
                CodeRush.VSSettings.SuppressVBPrettyListing();
                ConvertToImplicitLineContinuation(ea.TextDocument, ea.Caret);
            } finally {
                CodeRush.VSSettings.RestoreVBPrettyListing();
            }
        }
        private void rpConvertToImplicitLineContinuation_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            TextDocument document = ea.TextDocument;
            string[] lines = document.GetLines(1, document.LineCount);
            // The zero-based i feeds the same test Apply uses, while the one-based lineIndex
            // addresses the editor; offscreen lines are skipped.
            for(int i = 0; i < lines.Length; i++) {
                int lineIndex = i + 1;
                string lineText = lines[i].TrimEnd(WhiteSpaceChars);
                if(document.ActiveView.IsOffscreen(lineIndex))
                    continue;
                if(IsAbleToRemoveLineContinuationCharacter(document, lineText, i)) {
                    string initialTextLine = document.GetLine(lineIndex);
                    string resultTextLine = RemoveLineContinuationCharacter(lineText);
                    // Marks from the end of the untrimmed line back to the end of the shortened
                    // text, covering the underscore and the whitespace around it; 'Foo(a, _' of
                    // length 8 becomes 'Foo(a,' of length 6, giving columns 9 to 7.
                    ea.AddStrikethrough(new SourceRange(lineIndex, initialTextLine.Length + 1, lineIndex, resultTextLine.Length + 1));
                }
            }
        }
        private void rpConvertToImplicitLineContinuation_VisualStudioSupported(VisualStudioSupportedEventArgs ea) {
            // Requires Visual Studio 2010 or later.
            ea.Handled = CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010);
        #endregion

        }
        public ConvertToImplicitLineContinuationPlugIn() {
            // This call is required by the Component Designer.
            InitializeComponent();
            // The designer sets literal strings; these lines replace the name, description and
            // hint with the shared UI resource text.
            this.rpConvertToImplicitLineContinuation.DisplayName = DevExpress.Refactor.Core.UI.ConvertToImplicitLineContinuation.Name;
            this.rpConvertToImplicitLineContinuation.Description = DevExpress.Refactor.Core.UI.ConvertToImplicitLineContinuation.Description;
            this.rpConvertToImplicitLineContinuation.ActionHintText = DevExpress.Refactor.Core.UI.ConvertToImplicitLineContinuation.ActionHintText;
        }
    }
}
