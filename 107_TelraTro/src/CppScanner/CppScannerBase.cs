/*
 * Extends a generated scanner with C++ preprocessor support. It reads a whole directive line into
 * one token of kind 183, folding backslash line continuations and embedded comments into its
 * value. It records comments in a collection, merging consecutive single-line XML doc comments
 * into one node. It also lets a preprocessor splice queued tokens into the token chain at the scan
 * or peek position, unlink ranges, and move the peek cursor. The chain is singly linked through
 * Next, headed by `tokens`, with `pt` as the peek cursor. InsertTokensTo, RemoveTokens and
 * MoveToToken find a node's predecessor by walking from `tokens`, so their target must lie after
 * the head. CppToken adds macro bookkeeping that survives cloning.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using TelraTro.Constants;
using StructuralParser = DevExpress.CodeRush.StructuralParser;

namespace TelraTro.CppScanner
{
    public abstract class CppScannerBase : GeneratedScannerBase
    {
        public bool IsPreprocessorDeclaration;

        /// <summary>
        /// Created in the constructor and exposed through Comments; AddCommentNode and
        /// AddCommentNodeForInclude append to it.
        /// </summary>
        protected CommentCollection _Comments;
        /// <summary>
        /// Cleared by GetPpToken once a directive line has been read.
        /// </summary>
        protected bool _ShouldReturnPpToken = false;

        private bool _InIncludeDirective = false;
        protected bool _ShouldSkipCommentAdding;
        protected bool _PreviousTokenWasComment;
        /// <summary>
        /// Flipped by every double quote GetPpToken sees, so a backslash between quotes is kept as
        /// text instead of being taken as a line continuation; GetPpToken resets it at the end of
        /// each line.
        /// </summary>
        protected bool InString;

        protected NewPreprocessor.NewCppPreprocessor _OwnerPreprocessor;

        private const char CHR_CR = '\r';
        private const char CHR_BS = '\\';

        public CppScannerBase()
            : base()
        {
            _Comments = new CommentCollection();
        }

        /// <summary>
        /// Returns null for a null or empty queue; otherwise dequeues the next item and marks it as
        /// already checked for macros.
        /// </summary>
        private Token ExtractTokenFromQueue(Queue tokensQueue)
        {
            if (tokensQueue == null || tokensQueue.Count == 0)
                return null;

            var lToken = tokensQueue.Dequeue() as Token;
            (lToken as CppToken).TokenWasCheckedForMacro = true;
            return lToken;
        }

        /// <summary>
        /// Peek is followed by MoveToPrevToken, which resets pt to the node whose Next is the
        /// current pt, so the peek cursor steps back one node; the result only compares the peeked
        /// token with kind 12.
        /// </summary>
        public bool IsNextParenOpen()
        {
            Token lNextToken = Peek();

            if (lNextToken == null)
                return false;

            MoveToPrevToken();
            return lNextToken.Type == 12;
        }

        /// <summary>
        /// For a target that is not the head, the target node is replaced: its predecessor links to
        /// the queued tokens, and the last of these links to the target's old successor. Example:
        /// A→B→C with target B and queue [X,Y] gives A→X→Y→C, and the ref becomes X. When the
        /// target is the head itself, the head stays and the queued tokens take the place of its
        /// successor.
        /// </summary>
        private void InsertTokensTo(Queue tokensQueue, ref Token insertAfterToken)
        {
            if (tokensQueue == null || insertAfterToken == null || tokensQueue.Count == 0)
                return;

            Token lPos = tokens;
            if (insertAfterToken != tokens)
            {
                while (lPos.Next != insertAfterToken)
                    lPos = lPos.Next;
            }

            Token lAfter = insertAfterToken.Next;
            lPos.Next = ExtractTokenFromQueue(tokensQueue);
            lPos = lPos.Next;
            insertAfterToken = lPos;

            // The count is captured first because each dequeue shrinks the queue; the first token
            // was already taken above.
            int lCount = tokensQueue.Count;
            for (int i = 0; i < lCount; i++)
            {
                lPos.Next = ExtractTokenFromQueue(tokensQueue);
                lPos = lPos.Next;
            }

            lPos.Next = lAfter;
        }

        private Token CreatePreprocessorToken()
        {
            Token lToken = new CppToken();

            lToken.Value = string.Empty;
            lToken.Type = 184;

            return lToken;
        }

        /// <summary>
        /// GetCommentType consumes the opener, and the returned count covers only those one or two
        /// opener characters, not the body. With addChar true the comment text goes into the token
        /// buffer. A node is recorded only while an include directive is being read.
        /// </summary>
        private int SkipComments(bool addChar, int startPos)
        {
            int skippedChars = 0;
            string commentName = null;

            var commentType = GetCommentType(addChar, out skippedChars);

            if (commentType == CommentType.SingleLine)
            {
                commentName = SkipSingleLineComment(addChar);
            }

            if (commentType == CommentType.MultiLine)
            {
                commentName = SkipMultiLineComment(addChar);
            }

            if (addChar && InIncludeDirective)
            {
                AddCommentNodeForInclude(commentName, commentType, startPos);
            }

            return skippedChars;
        }

        /// <summary>
        /// Skips a comment without buffering it and without recording a node.
        /// </summary>
        private int SkipComments()
        {
            return SkipComments(false, pos);
        }

        private void MoveToNextChar(bool addChar)
        {
            if (addChar)
                AddCh();
            else
                NextCh();
        }

        /// <summary>
        /// Stops at LF, CR or the char.MaxValue end marker without consuming it, so the caller
        /// still sees the line end.
        /// </summary>
        private string SkipSingleLineComment(bool addChar)
        {
            string commentName = @"//";

            while (ch != '\n' && ch != char.MaxValue && ch != CHR_CR)
            {
                commentName += ch;
                MoveToNextChar(addChar);
            }

            return commentName;
        }

        private string SkipMultiLineComment(bool addChar)
        {
            string commentName = @"/*";

            while (!IsMultiLineCommentEnd(addChar) && ch != char.MaxValue)
            {
                commentName += ch;
                MoveToNextChar(addChar);
            }

            return commentName + @"*/";
        }

        /// <summary>
        /// The range is placed on the current line. Example: startPos 40, lineStart 30 and the name
        /// "// x" (length 4) give column 11 to 15, StartPos 40 and EndPos 44.
        /// </summary>
        private void AddCommentNodeForInclude(string name, CommentType cType, int startPos)
        {
            if (string.IsNullOrEmpty(name) || cType == CommentType.None)
                return;

            var commentType = StructuralParser.CommentType.SingleLine;
            if (cType == CommentType.MultiLine)
            {
                commentType = StructuralParser.CommentType.MultiLine;
            }

            Comment comment = new Comment();
            comment.SetCommentType(commentType);
            comment.SetTextStartOffset(2);

            int lId = name.Length;

            comment.StartPos = startPos;
            comment.EndPos = startPos + lId;

            int lColumn = startPos - lineStart + 1;
            comment.SetRange(new SourceRange(lineValue, lColumn, lineValue, lColumn + lId));
            comment.Name = GlobalStringStorage.Intern(name);
            Comments.Add(comment);
        }

        /// <summary>
        /// Consumes a '*' even when no '/' follows; returns true only after consuming both closing
        /// characters.
        /// </summary>
        private bool IsMultiLineCommentEnd(bool addChar)
        {
            if (ch == '*')
            {
                MoveToNextChar(addChar);

                if (ch == '/')
                {
                    MoveToNextChar(addChar);
                    return true;
                }
            }

            return false;
        }

        private CommentType GetCommentType(bool addChar, out int skippedChars)
        {
            skippedChars = 0;

            if (ch != '/')
            {
                return CommentType.None;
            }

            MoveToNextChar(addChar);
            skippedChars++;

            if (ch == '/')
            {
                MoveToNextChar(addChar);
                skippedChars++;
                return CommentType.SingleLine;
            }

            if (ch == '*')
            {
                MoveToNextChar(addChar);
                skippedChars++;
                return CommentType.MultiLine;
            }

            return CommentType.None;
        }

        /// <summary>
        /// Consumes blanks, then at most one '\n' and then at most one '\r', then the leading
        /// blanks of the next line, so a continued directive resumes at its first nonblank
        /// character.
        /// </summary>
        private void SkipEol()
        {
            while (ch == CharConstants.Space || ch == CharConstants.Tab)
                NextCh();

            if (ch == '\n')
                NextCh();

            if (ch == CHR_CR)
                NextCh();

            while (ch == CharConstants.Space || ch == CharConstants.Tab)
                NextCh();
        }

        /// <summary>
        /// The parameter shadows the scanner's ch field.
        /// </summary>
        private void IfIsQuoteToAssignInString(char ch)
        {
            if (ch == CharConstants.Quote)
            {
                InString = !InString;
            }
        }

        private bool IsSingleLineXmlComment(Comment comment)
        {
            return comment is XmlDocComment &&
                   comment.CommentType == StructuralParser.CommentType.SingleLine;
        }

        protected override Token CreateToken()
        {
            return new CppToken();
        }

        protected void AddCommentNode(Token lCommentToken)
        {
            StructuralParser.CommentType lType =
                lCommentToken.Type == 167
                    ? StructuralParser.CommentType.SingleLine : StructuralParser.CommentType.MultiLine;

            string lName = lCommentToken.Value;
            int lTextOffset = 2;

            Comment lComment;

            if (lType == StructuralParser.CommentType.SingleLine &&
                    lName.Length > 2 && lName[2] == CharConstants.Divide ||
                lType == StructuralParser.CommentType.MultiLine &&
                    lName.Length > 2 && lName[2] == CharConstants.Star)
            {
                lComment = new XmlDocComment();
                lTextOffset = 3;
            }
            else
            {
                lComment = new Comment();
            }

            lComment.SetCommentType(lType);
            lComment.SetTextStartOffset(lTextOffset);

            if (!(lComment is XmlDocComment))
            {
                if (lName.Length > lTextOffset)
                    lName = lName.Substring(lTextOffset);
                else
                    lName = "";
            }

            if (_PreviousTokenWasComment && IsSingleLineXmlComment(lComment))
            {
                if (Comments[Comments.Count - 1] is XmlDocComment lPrevComment
                    && IsSingleLineXmlComment(lPrevComment))
                {
                    lPrevComment.Name += "\r\n";

                    int lNumberOfSpacesInColumn = 0;
                    int lSkippedLines = 0;
                    int lColumn = lCommentToken.Range.Start.Offset - 1;
                    lNumberOfSpacesInColumn = lColumn;
                    lSkippedLines = lCommentToken.Range.Start.Line - lPrevComment.Range.End.Line - 1;
                    string lCrLfCode = new string('\n', lSkippedLines);
                    string lTabs = new string('\t', lNumberOfSpacesInColumn);

                    lPrevComment.Name += lCrLfCode;
                    lPrevComment.Name += lTabs;
                    lPrevComment.Name += lName;

                    lPrevComment.SetRange(GetRange(lPrevComment, lCommentToken));

                    return;
                }
            }

            if (lType == StructuralParser.CommentType.MultiLine && !(lComment is XmlDocComment))
            {
                int lIndexOfEOL = lName.LastIndexOf("*/");
                if (lIndexOfEOL >= 0)
                {
                    lName = lName.Substring(0, lIndexOfEOL);
                }
            }

            if (lType == StructuralParser.CommentType.MultiLine && lComment is XmlDocComment)
            {
                int lIndexOfEOL = lName.LastIndexOf("**/");
                if (lIndexOfEOL >= 0)
                {
                    lName = lName.Substring(0, lIndexOfEOL);
                }
            }

            lComment.SetRange(lCommentToken.Range);
            lComment.StartPos = lCommentToken.StartPosition;
            lComment.EndPos = lCommentToken.EndPosition;
            lComment.Name = GlobalStringStorage.Intern(lName);

            Comments.Add(lComment);
        }

        /// <summary>
        /// Reads from the current character to the line end into tval. A backslash outside quotes
        /// is dropped together with the line break and surrounding blanks, and each such
        /// continuation adds one to EndLine. Comments inside the line are appended to the value
        /// through SkipComments(true, …). The count only estimates the end column: comment bodies
        /// add nothing beyond their opener.
        /// </summary>
        protected Token GetPpToken()
        {
            Token lToken = new CppToken();
            lToken.StartPosition = pos;
            lToken.Column = pos - lineStart + 1;
            lToken.Line = lineValue;

            tlen = 0;

            int lNumberOfLines = 0;
            int lNumberOfCharsInColumn = 0;

            while (ch != '\n' && ch != CHR_CR && ch != char.MaxValue)
            {
                IfIsQuoteToAssignInString(ch);
                lNumberOfCharsInColumn++;
                //Skip \ + eol
                if (ch == CHR_BS && !InString)
                {
                    NextCh();
                    SkipEol();
                    lNumberOfLines++;
                    lNumberOfCharsInColumn++;
                }
                AddCh();
                lNumberOfCharsInColumn += SkipComments(true, lToken.StartPosition + lNumberOfCharsInColumn);
            }

            lToken.EndLine = lToken.Line + lNumberOfLines;
            lToken.EndColumn = lToken.Column + lNumberOfCharsInColumn;
            lToken.Value = GlobalStringStorage.Intern(new string(tval, 0, tlen));
            lToken.Type = 183;
            _ShouldReturnPpToken = false;
            InString = false;
            return lToken;
        }

        /// <summary>
        /// Builds a kind-183 token from tokens already in the chain, starting at pt. A kind-1 token
        /// at pt ends the directive at once, and only the head moves past it.
        /// </summary>
        protected Token ReadPpTokenFromPeekList()
        {
            Token lToken = new CppToken();
            lToken.StartPosition = pt.StartPosition;
            lToken.Column = pt.Column;
            lToken.Line = pt.Line;
            lToken.Type = 183;
            lToken.Value = pt.Value;

            switch (pt.Type)
            {
                case 1:
                    lToken.EndPosition = pt.EndPosition;
                    lToken.EndColumn = pt.EndColumn;
                    lToken.EndLine = pt.EndLine;

                    if (tokens.Next != null)
                    {
                        pt = tokens = tokens.Next;
                    }

                    break;

                // Concatenates the values of the following tokens, without separators, until a
                // kind-1 token is included. Example: A, B, then a kind-1 token gives "AB" plus
                // that token's value. Each step advances tokens and pt together. If the chain runs
                // out, one more token from NextToken is appended.
                default:

                    while (pt != null && pt.Next != null)
                    {
                        lToken.Value += pt.Next.Value;
                        lToken.EndPosition = pt.Next.EndPosition;
                        lToken.EndColumn = pt.Next.EndColumn;
                        lToken.EndLine = pt.Next.EndLine;
                        if (pt.Next.Type == 1)
                        {
                            pt = tokens = tokens.Next;
                            return lToken;
                        }

                        pt = tokens = tokens.Next;
                    }

                    Token lEndLineToken = NextToken();
                    if (lEndLineToken != null)
                    {
                        lToken.EndPosition = lEndLineToken.EndPosition;
                        lToken.EndColumn = lEndLineToken.EndColumn;
                        lToken.EndLine = lEndLineToken.EndLine;
                        lToken.Value += lEndLineToken.Value;
                    }

                    break;
            }

            return lToken;
        }

        /// <summary>
        /// Returns the first inserted token, which is also the new pt; an empty queue leaves pt
        /// unchanged and returns it.
        /// </summary>
        public Token InsertTokensToPeekPosition(Queue tokensQueue)
        {
            if (tokensQueue == null || pt == null)
                return null;

            InsertTokensTo(tokensQueue, ref pt);
            return pt;
        }

        /// <summary>
        /// Same as the peek variant, but splices at the scan head and returns the new tokens.
        /// </summary>
        public Token InsertTokensToScanPosition(Queue tokensQueue)
        {

            if (tokensQueue == null || tokens == null)
                return null;

            InsertTokensTo(tokensQueue, ref tokens);
            return tokens;
        }

        public Token GetPeekToken()
        {
            return pt;
        }

        public char GetCurrentChar()
        {
            return ch;
        }

        /// <summary>
        /// Unlinks startToken and every node after it up to but excluding endToken. Example:
        /// A→S→X→E→B becomes A→E→B. startToken must follow the head, and endToken must follow
        /// startToken; equal or null arguments do nothing.
        /// </summary>
        public void RemoveTokens(Token startToken, Token endToken)
        {
            if (startToken == null || endToken == null || startToken == endToken)
                return;

            //Remove tokens
            Token lPos = tokens;

            while (lPos.Next != startToken)
                lPos = lPos.Next;

            Token lCurrent = lPos;

            while (lPos != endToken)
                lPos = lPos.Next;

            lCurrent.Next = lPos;
        }

        /// <summary>
        /// Starts at depth 1, so the opening brace must already be consumed. Nested braces are
        /// kept, and the matching '}' stays as the current character. Example: "a{b}c}" returns
        /// "a{b}c".
        /// </summary>
        public string GetAssemblerCodeString()
        {
            string lResult = string.Empty;

            int currentBracketCount = 1;
            while (currentBracketCount > 0 && ch != char.MaxValue)
            {
                if (ch == '}')
                    currentBracketCount--;
                if (ch == '{')
                    currentBracketCount++;
                if (currentBracketCount > 0)
                {
                    lResult += ch;
                    NextCh();
                }
            }

            return lResult;
        }

        /// <summary>
        /// Collects up to the line feed, dropping any CR; the line feed itself is not consumed.
        /// </summary>
        public string GetSingleLineAssemblerCodeString()
        {
            string result = string.Empty;

            while (ch != '\n' && ch != char.MaxValue)
            {
                if (ch != '\n' && ch != CHR_CR)
                    result += ch;
                NextCh();
            }

            return result;
        }

        /// <summary>
        /// Reads raw characters up to ')' or the line end, leaving ')' unconsumed, and returns them
        /// as a kind-5 token with an exact range.
        /// </summary>
        public Token GetUUID()
        {
            Token lToken = new CppToken();
            lToken.StartPosition = pos;
            lToken.Column = pos - lineStart + 1;
            lToken.Line = lineValue;

            tlen = 0;

            while (ch != '\n' && ch != char.MaxValue && ch != ')')
            {
                AddCh();
            }

            lToken.Value = new string(tval, 0, tlen);
            lToken.Type = 5;
            lToken.EndPosition = pos;
            lToken.EndColumn = pos - lineStart + 1;
            lToken.EndLine = lineValue;

            return lToken;
        }

        /// <summary>
        /// Saves pt.Next and steps pt back to its predecessor, then links that predecessor to the
        /// saved node. Example: P→T→N with pt on T becomes P→N with pt on P.
        /// </summary>
        public void RemoveLastPeekToken()
        {
            Token lLastToken = pt.Next;
            MoveToPrevToken();
            pt.Next = lLastToken;
        }

        public void MoveToPrevToken()
        {
            MoveToToken(pt);
        }

        /// <summary>
        /// Leaves pt on the node just before targetToken, not on the target itself; targetToken
        /// must come after the head for the walk to find it.
        /// </summary>
        public void MoveToToken(Token targetToken)
        {
            pt = tokens;

            while (pt.Next != targetToken)
                pt = pt.Next;
        }

        /// <summary>
        /// Advances to the next '#' and returns true if any character was skipped. The comment
        /// check runs before each step, so a '#' inside a comment does not stop the scan.
        /// </summary>
        public bool SkipNonPreprocessorSymbols()
        {
            bool result = false;

            while (ch != '#' && ch != char.MaxValue)
            {
                result = true;
                SkipComments();
                NextCh();
            }

            return result;
        }

        public void SetPeekToken(Token token)
        {
            pt = token;
        }

        public void SetScanToken(Token token)
        {
            tokens = token;
        }

        public CommentCollection Comments
        {
            get { return _Comments; }
        }

        public bool ShouldReturnPpToken
        {
            get { return _ShouldReturnPpToken; }
            set { _ShouldReturnPpToken = value; }
        }

        /// <summary>
        /// While true, comments read by GetPpToken are recorded as Comment nodes.
        /// </summary>
        public bool InIncludeDirective
        {
            get { return _InIncludeDirective; }
            set { _InIncludeDirective = value; }
        }

        public bool ShouldSkipCommentAdding
        {
            get { return _ShouldSkipCommentAdding; }
            set { _ShouldSkipCommentAdding = value; }
        }
    }

    /// <summary>
    /// A token that carries macro-expansion bookkeeping.
    /// </summary>
    public class CppToken : Token
    {
        private bool _TokenWasCheckedForMacro = false;
        private Stack _MacroDepth;

        private uint _MacroCallNumber = 0;
        private string _MacroName;

        public CppToken() { }

        /// <summary>
        /// Creates a token of the given kind with every position zero and an empty value.
        /// </summary>
        public CppToken(int kind) : base(0, 0, 0, 0, 0, 0, kind, string.Empty)
        {
        }

        public override Token Clone(ElementCloneOptions options)
        {
            CppToken lClonedToken = new CppToken();
            lClonedToken.CloneDataFrom(this, options);
            return lClonedToken;
        }

        /// <summary>
        /// Returns without copying anything for a null source. The clone shares the same MacroDepth
        /// Stack object as its source, so pushing or popping through one token affects both.
        /// </summary>
        protected override void CloneDataFrom(Token source, ElementCloneOptions options)
        {
            if (source == null)
                return;

            base.CloneDataFrom(source, options);
            _TokenWasCheckedForMacro = ((CppToken)source)._TokenWasCheckedForMacro;
            _MacroDepth = ((CppToken)source)._MacroDepth;
        }

        public bool TokenWasCheckedForMacro
        {
            get { return _TokenWasCheckedForMacro; }
            set { _TokenWasCheckedForMacro = value; }
        }

        public uint MacroCallNumber
        {
            get { return _MacroCallNumber; }
            set { _MacroCallNumber = value; }
        }

        public string MacroName
        {
            get { return _MacroName; }
            set { _MacroName = value; }
        }

        public Stack MacroDepth
        {
            get { return _MacroDepth; }
            set { _MacroDepth = value; }
        }
    }
}
