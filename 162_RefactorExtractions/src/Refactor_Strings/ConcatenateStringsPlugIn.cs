/*
 * Merges adjacent string literals that are joined by concatenation operators into one literal.
 * CodeRush raises CheckAvailability, PreparePreview and Apply on the provider that the designer
 * creates. Each handler starts from the element under the caret. That element is either a literal
 * inside a selection that spans whole literals, or a concatenation operator the caret sits on. The
 * code climbs to the outermost concatenation and flattens it into its literal leaves in source
 * order. It then finds the literals to merge by their source positions, and the merged text takes
 * the verbatim or regular form of the first merged literal.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_Strings
{
    public partial class ConcatenateStringsPlugIn : StandardPlugIn
    {
        public ConcatenateStringsPlugIn()
        {
            // InitializeComponent must run first because it creates rpConcatenateStrings, which
            // LoadUserInterfaceText then writes to.
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Takes the provider's display name and description from the
        /// DevExpress.Refactor.Core.UI.ConcatenateStrings resources. The Description assigned in
        /// the designer is replaced by this one.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpConcatenateStrings.DisplayName = DevExpress.Refactor.Core.UI.ConcatenateStrings.Name;
            rpConcatenateStrings.Description = DevExpress.Refactor.Core.UI.ConcatenateStrings.Description;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region Help Methods

        /// <summary>
        /// Chooses the check by the kind of element under the caret. A literal is handled as part
        /// of a selection of literals, and a binary operator as a caret placed on a concatenation
        /// operator. Any other element, or none, makes the refactoring unavailable.
        /// </summary>
        private bool GetAvailability(LanguageElement active, bool selectionExists, SourceRange selectionRange, SourcePoint caret)
        {
            if (active == null)
                return false;

            if (active is PrimitiveExpression)
                return IsValidPrimitiveExpression((PrimitiveExpression)active, selectionExists, selectionRange);

            if (active is BinaryOperatorExpression)
               return IsValidBinaryOperatorExpression((BinaryOperatorExpression)active, selectionExists, caret, selectionRange);

            return false;
        }

        /// <summary>
        /// A literal alone is not enough: it must be a string literal and a selection must exist.
        /// IsValidSelection then matches that selection against the literals of the surrounding
        /// concatenation.
        /// </summary>
        private bool IsValidPrimitiveExpression(PrimitiveExpression primitive, bool selectionExists, SourceRange selection)
        {
            if (primitive.PrimitiveType != PrimitiveType.String)
                return false;

            if (!selectionExists)
                return false;

            return IsValidSelection(primitive, selection);
        }

        /// <summary>
        /// Accepts only a concatenation operator whose token is exactly selected or, when nothing
        /// is selected, contains the caret. Every leaf of the chain must be a literal, and the two
        /// literals on either side of the caret must both be strings.
        /// </summary>
        private bool IsValidBinaryOperatorExpression(
            BinaryOperatorExpression binaryOperator, 
            bool selectionExists, 
            SourcePoint caret,
            SourceRange selection)
        {
            if (!IsValidBinaryOperatorType(binaryOperator.BinaryOperator))
                return false;

            SourceRange operatorRange = ((OperatorExpression)binaryOperator).OperatorRange;
            if (selectionExists)
            {
                if (selection != operatorRange)
                    return false;
            }
            else
            {
                if (!operatorRange.Contains(caret))
                    return false;
            }

            BinaryOperatorExpression topBinaryExpression = GetTopBinaryExpression(binaryOperator);
            if (topBinaryExpression == null)
                return false;

            // Null means some leaf of the chain is not a literal, such as a variable, and that
            // rules the refactoring out.
            List<PrimitiveExpression> listExpressions = DecomposeBinaryExpressions(topBinaryExpression);
            if (listExpressions == null)
                return false;

            // Looks for the adjacent pair whose gap strictly contains the caret; for "a" + "b"
            // with the caret on the plus sign, that is the pair at indexes 0 and 1. The first pair
            // found decides the result, so a non-string neighbour rejects the refactoring without
            // looking further.
            for (int i = 0; i < listExpressions.Count - 1; i++)
            {
                PrimitiveExpression left = listExpressions[i];
                PrimitiveExpression right = listExpressions[i + 1];

                if (caret > left.Range.End && caret < right.Range.Start)
                {
                    if (left.PrimitiveType == PrimitiveType.String && right.PrimitiveType == PrimitiveType.String)
                        return true;

                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// The selection must start exactly at the start of one literal and end exactly at the end
        /// of a different literal in the same chain. A selection that covers a single literal gives
        /// equal indexes and is rejected. A boundary that falls inside a literal or on an operator
        /// gives -1 and is rejected too.
        /// </summary>
        private bool IsValidSelection(LanguageElement active, SourceRange selectionRange)
        {
            BinaryOperatorExpression topBinaryExpression = GetTopBinaryExpression(active);
            if (topBinaryExpression == null)
                return false;

            List<PrimitiveExpression> listExpressions = DecomposeBinaryExpressions(topBinaryExpression);
            if (listExpressions == null)
                return false;

            int indexStart;
            int indexEnd;
            GetStartAndEndIndexes(selectionRange, listExpressions, out indexStart, out indexEnd);

            if (indexStart == -1)
                return false;

            if (indexEnd == -1)
                return false;

            if (indexStart == indexEnd)
                return false;

            return true;
        }

        /// <summary>
        /// ConcatenateStrings is always accepted; AddEquals counts only while CodeRush reports the
        /// active language as Basic.
        /// </summary>
        private bool IsValidBinaryOperatorType(BinaryOperatorType operatorType)
        {
            if (operatorType == BinaryOperatorType.ConcatenateStrings)
                return true;

            if (CodeRush.Language.IsBasic && operatorType == BinaryOperatorType.AddEquals)
                return true;

            return false;
        }

        /// <summary>
        /// Climbs through parent binary operators for as long as each one is a concatenation, and
        /// returns the outermost one. For the left-nested tree of "a" + "b" + "c", starting from
        /// "a" passes through ("a" + "b") and returns the outer node. A literal whose parent is not
        /// such an operator gives null. An operator with no such parent is returned unchanged.
        /// </summary>
        private BinaryOperatorExpression GetTopBinaryExpression(LanguageElement active)
        {
            if (active == null)
                return null;

            BinaryOperatorExpression topExpression = active.Parent as BinaryOperatorExpression;
            BinaryOperatorExpression activeExpression = active as BinaryOperatorExpression;

            while (topExpression != null && IsValidBinaryOperatorType(topExpression.BinaryOperator))
            {
                activeExpression = topExpression;
                topExpression = topExpression.Parent as BinaryOperatorExpression;
            }

            return activeExpression;
        }

        /// <summary>
        /// Flattens the tree into its leaves in left-to-right order by recursing into both sides of
        /// every binary operator, whatever its operator type. A single leaf that is not a
        /// PrimitiveExpression makes the whole result null.
        /// </summary>
        private List<PrimitiveExpression> DecomposeBinaryExpressions(LanguageElement expression)
        {
            if (expression == null)
                return null;

            List<PrimitiveExpression> listPrimitive = new List<PrimitiveExpression>();

            if (expression is BinaryOperatorExpression)
            {
                BinaryOperatorExpression binaryOperator = (BinaryOperatorExpression)expression;

                LanguageElement left = binaryOperator.LeftSide;
                LanguageElement right = binaryOperator.RightSide;

                List<PrimitiveExpression> listLeft = DecomposeBinaryExpressions(left);
                List<PrimitiveExpression> listRight = DecomposeBinaryExpressions(right);

                if (listLeft == null || listRight == null)
                    return null;

                foreach (PrimitiveExpression item in listLeft)
                    listPrimitive.Add(item);

                foreach (PrimitiveExpression item in listRight)
                    listPrimitive.Add(item);
            }
            else if (expression is PrimitiveExpression)
            {
                listPrimitive.Add((PrimitiveExpression)expression);
            }
            else
            {
                return null;
            }

            return listPrimitive;
        }

        /// <summary>
        /// Returns the literal's text from Name with its quotes removed by RemoveQuotes. Verbatim
        /// literals go through StrUtil.RemoveText first. Character literals and null give an empty
        /// string.
        /// </summary>
        private string GetValueElement(PrimitiveExpression element)
        {
            if (element == null)
                return string.Empty;

            if (element.PrimitiveType == PrimitiveType.Character)
                return string.Empty;

            string elementValue = element.Name;

            if (StringHelper.IsVerbatimString(elementValue))
                elementValue = CodeRush.StrUtil.RemoveText(elementValue, 0, 0);

            return CodeRush.StrUtil.RemoveQuotes(elementValue);
        }

        /// <summary>
        /// Each index is the first literal whose start (or end) equals the selection's start (or
        /// end). An index stays -1 when no literal boundary matches.
        /// </summary>
        private static void GetStartAndEndIndexes(SourceRange selectionRange,
            List<PrimitiveExpression> listExpressions, out int indexStart, out int indexEnd)
        {
            indexStart = -1;
            indexEnd = -1;

            int index = 0;
            foreach (PrimitiveExpression primitive in listExpressions)
            {
                if (selectionRange.Start == primitive.Range.Start)
                {
                    indexStart = index;
                    break;
                }

                index++;
            }

            index = 0;
            foreach (PrimitiveExpression primitive in listExpressions)
            {
                if (selectionRange.End == primitive.Range.End)
                {
                    indexEnd = index;
                    break;
                }

                index++;
            }
        }

        /// <summary>
        /// Returns the index of the left literal of the pair whose gap strictly contains the caret,
        /// or -1 when no such pair exists. The flattened chain comes back through listExpressions.
        /// Callers index into it directly, so they rely on the availability check having accepted
        /// this caret position.
        /// </summary>
        private int FindIndexExpressionForBinaryOperator(BinaryOperatorExpression active, SourcePoint caret, out List<PrimitiveExpression> listExpressions)
        {
            BinaryOperatorExpression patternExpression = GetTopBinaryExpression(active);
            listExpressions = DecomposeBinaryExpressions(patternExpression);
            int index = -1;
            for (int i = 0; i < listExpressions.Count - 1; i++)
            {
                if (listExpressions[i].Range.End < caret && listExpressions[i + 1].Range.Start > caret)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Returns the first literal whose start equals the range start, or -1.
        /// </summary>
        private int GetIndexFirstElement(SourceRange sr, List<PrimitiveExpression> ListExpressions)
        {
            int index = 0;
            foreach (PrimitiveExpression element in ListExpressions)
            {
                if (sr.Start == element.Range.Start)
                {
                    return index;
                }

                index++;
            }
            return -1;
        }

        /// <summary>
        /// Returns the first literal whose end equals the range end, or -1.
        /// </summary>
        private int GetIndexLastElement(SourceRange sr, List<PrimitiveExpression> ListExpressions)
        {
            int index = 0;
            foreach (PrimitiveExpression element in ListExpressions)
            {
                if (sr.End == element.Range.End)
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        /// <summary>
        /// Opens the merged literal with a quote, prefixed by @ when the target is verbatim,
        /// followed by the first literal's contents. The closing quote comes from
        /// GetTextLastElement.
        /// </summary>
        private string GetTextFirstElement(PrimitiveExpression element, bool isVerbatim)
        {
            if (element == null)
                return string.Empty;

            string strToDraw = GetValueElement(element);

            if (isVerbatim)
                return "@\"" + strToDraw;

            return "\"" + strToDraw;
        }

        /// <summary>
        /// Closes the merged literal with the last literal's contents and a quote. When that
        /// literal's form differs from the target form, its contents are rewritten to match. For a
        /// regular target and a verbatim last literal that holds a backslash, for example, the
        /// backslash is written doubled.
        /// </summary>
        private string GetTextLastElement(PrimitiveExpression element, bool isVerbatim)
        {
            if (element == null)
                return string.Empty;

            string strToDraw = GetValueElement(element);
            bool strVerbatim = StringHelper.IsVerbatimString(element.Name);

            if ((isVerbatim && strVerbatim) || (!isVerbatim && !strVerbatim))
                return strToDraw + "\"";

            if (isVerbatim && !strVerbatim)
                return ConvertToVerbatimString(strToDraw) + "\"";

            if (!isVerbatim && strVerbatim)
                return ConvertFromVerbatimString(strToDraw) + "\"";

            return string.Empty;
        }

        /// <summary>
        /// Same form conversion as GetTextLastElement, applied to the literals between the first
        /// and the last, with no quote added.
        /// </summary>
        private string GetTextMiddleElement(PrimitiveExpression element, bool isVerbatim)
        {
            if (element == null)
                return string.Empty;

            string strToDraw = GetValueElement(element);
            bool strVerbatim = StringHelper.IsVerbatimString(element.Name);

            if ((isVerbatim && strVerbatim) || (!isVerbatim && !strVerbatim))
                return strToDraw;

            if (isVerbatim && !strVerbatim)
                return ConvertToVerbatimString(strToDraw);

            if (!isVerbatim && strVerbatim)
                return ConvertFromVerbatimString(strToDraw);

            return string.Empty;
        }

        /// <summary>
        /// Reads hexadecimal digits as an integer, weighting each digit by 16 raised to its
        /// position from the right. '0' and any unlisted character add nothing. For "41" the
        /// position starts at 1, so the result is 4 * 16 + 1 = 65.
        /// </summary>
        private int GetUnicodeNumberInt(string unicodeStr)
        {
            int position = unicodeStr.Length - 1;
            int result = 0;

            foreach (char item in unicodeStr)
            {
                int numberBase = (int)Math.Pow(16, position);
                switch (item)
                {
                    case '1': result += 1 * numberBase; break;
                    case '2': result += 2 * numberBase; break;
                    case '3': result += 3 * numberBase; break;
                    case '4': result += 4 * numberBase; break;
                    case '5': result += 5 * numberBase; break;
                    case '6': result += 6 * numberBase; break;
                    case '7': result += 7 * numberBase; break;
                    case '8': result += 8 * numberBase; break;
                    case '9': result += 9 * numberBase; break;
                    case 'A':
                    case 'a': result += 10 * numberBase; break;
                    case 'B':
                    case 'b': result += 11 * numberBase; break;
                    case 'C':
                    case 'c': result += 12 * numberBase; break;
                    case 'D':
                    case 'd': result += 13 * numberBase; break;
                    case 'E':
                    case 'e': result += 14 * numberBase; break;
                    case 'F':
                    case 'f': result += 15 * numberBase; break;
                }
                position--;
            }

            return result;
        }

        private string ConvertToVerbatimString(string convertedString)
        {
            string result = string.Empty;
            for (int i = 0; i < convertedString.Length; i++)
            {
                switch (convertedString[i])
                {
                    case '\\':
                        switch (convertedString[i + 1])
                        {
                            case '\"':
                                result += "\"\"";
                                i++;
                                break;
                            case '\\':
                                result += "\\";
                                i++;
                                break;
                            case '\'':
                                result += "'";
                                i++;
                                break;
                            case 'r':
                                result += "\r";
                                i++;
                                break;
                            case 'n':
                                result += "\n";
                                i++;
                                break;
                            case '0':
                                result += "\0";
                                i++;
                                break;
                            case 'a':
                                result += "\a";
                                i++;
                                break;
                            case 'b':
                                result += "\b";
                                i++;
                                break;
                            case 'f':
                                result += "\f";
                                i++;
                                break;
                            case 'v':
                                result += "\v";
                                i++;
                                break;
                            case 't':
                                result += "\t";
                                i++;
                                break;
                            case 'u':
                                result += ConvertCodeToSymbol(convertedString, ref i);
                                break;
                            case 'x':
                                result += ConvertCodeToSymbol(convertedString, ref i);
                                break;
                        }
                        break;
                    default:
                        result += convertedString[i];
                        break;
                }
            }

            return result;
        }

        private char ConvertCodeToSymbol(string convertedString, ref int pos)
        {
            string unicodeStr = string.Empty;
            for (int i = pos + 2; i < pos + 6; i++)
            {
                if (i < convertedString.Length)
                {
                    char currChar = convertedString[i];
                    if (StringHelper.IsUnicodeNumber(currChar))
                        unicodeStr += currChar;
                    else
                        break;
                }
            }
            int unicodeNumber = GetUnicodeNumberInt(unicodeStr);
            pos = pos + unicodeStr.Length + 1;

            return Convert.ToChar(unicodeNumber);
        }

        /// <summary>
        /// Rewrites verbatim contents in regular form. Backslashes and single quotes are escaped,
        /// control characters become escape sequences, and each doubled quote becomes \". The flag
        /// pairs up quotes: the first quote of a pair is held back, and the second one emits the
        /// escaped quote.
        /// </summary>
        private string ConvertFromVerbatimString(string convertedString)
        {
            string result = string.Empty;

            bool equalValueEscapeSequence = false;

            foreach (char current in convertedString)
            {
                switch (current)
                {
                    case '\'':
                        result += "\\\'";
                        break;
                    case '\\':
                        result += "\\\\";
                        break;
                    case '\"':
                        if (equalValueEscapeSequence)
                        {
                            result += "\\\"";
                            equalValueEscapeSequence = false;
                        }
                        else
                        {
                            equalValueEscapeSequence = true;
                        }
                        break;
                    case '\r':
                        result += "\\r";
                        break;
                    case '\n':
                        result += "\\n";
                        break;
                    case '\0':
                        result += "\\0";
                        break;
                    case '\a':
                        result += "\\a";
                        break;
                    case '\b':
                        result += "\\b";
                        break;
                    case '\f':
                        result += "\\f";
                        break;
                    case '\v':
                        result += "\\v";
                        break;
                    case '\t':
                        result += "\\t";
                        break;
                    default:
                        result += current;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the merged text for a selection. It flattens the chain, locates the first and
        /// last selected literals by position, and joins the opening, middle and closing pieces in
        /// the first literal's form. The list and indexes are returned so that the caller can
        /// delete exactly the merged span. An empty result means no chain was found.
        /// </summary>
        private string GetJointStringForPrimitive(PrimitiveExpression active, SourceRange selectionRange, out List<PrimitiveExpression> listExpressions, out int indexStart, out int indexEnd)
        {
            listExpressions = null;
            indexStart = 0;
            indexEnd = 0;
            string jointStr = string.Empty;

            BinaryOperatorExpression topBinaryExpression  = GetTopBinaryExpression(active);
            if (topBinaryExpression == null)
                return jointStr;

            listExpressions = DecomposeBinaryExpressions(topBinaryExpression);
            if (listExpressions == null)
                return jointStr;

            indexStart = GetIndexFirstElement(selectionRange, listExpressions);
            indexEnd = GetIndexLastElement(selectionRange, listExpressions);
            bool isVerbatimString = StringHelper.IsVerbatimString(listExpressions[indexStart].Name);
            jointStr = GetTextFirstElement(listExpressions[indexStart], isVerbatimString);
            for (int i = indexStart + 1; i < indexEnd; i++)
                jointStr = jointStr + GetTextMiddleElement(listExpressions[i], isVerbatimString);
            jointStr = jointStr + GetTextLastElement(listExpressions[indexEnd], isVerbatimString);

            return jointStr;
        }

        /// <summary>
        /// Runs from the first element's start to the second element's end, so the operator and
        /// whitespace between them are included.
        /// </summary>
        private SourceRange GetRefactoringRange(LanguageElement firstElement, LanguageElement secondElement)
        {
            SourcePoint start = firstElement.Range.Start.Clone();
            SourcePoint end = secondElement.Range.End.Clone();

            return new SourceRange(start, end);
        }

        /// <summary>
        /// Replaces the selected literals, together with the operators between them, by the merged
        /// literal. startPos is read before the deletion, so the new text goes where the first
        /// literal began.
        /// </summary>
        private void JoinStringsForPrimitive(PrimitiveExpression active, TextDocument textDocument, SourceRange selection)
        {
            List<PrimitiveExpression> listExpressions;
            int indexStart;
            int indexEnd;
            string jointStr = GetJointStringForPrimitive(active, selection, out listExpressions, out indexStart, out indexEnd);
            if (string.IsNullOrEmpty(jointStr))
                return;

            // The merged text is framed by the TextCommands.Caret and TextCommands.BlockAnchor
            // markers before StringHelper.InsertText inserts it.
            jointStr = TextCommands.Caret + jointStr + TextCommands.BlockAnchor;

            SourcePoint startPos = listExpressions[indexStart].Range.Start;
            textDocument.DeleteText(startPos, listExpressions[indexEnd].Range.End);
            StringHelper.InsertText(jointStr, textDocument, startPos);
        }


        /// <summary>
        /// Merges only the two literals around the caret and leaves the rest of the chain in place.
        /// The Caret marker is placed between the two halves, where the literals were joined.
        /// </summary>
        private void JoinStringsForBinaryOperator(BinaryOperatorExpression active, TextDocument textDocument, SourcePoint caret)
        {
            List<PrimitiveExpression> listExpressions;
            BinaryOperatorExpression topBinaryExpression = GetTopBinaryExpression(active);
            listExpressions = DecomposeBinaryExpressions(topBinaryExpression);
            int index = FindIndexExpressionForBinaryOperator(active, caret, out listExpressions);
            bool isVerbatimString = StringHelper.IsVerbatimString(listExpressions[index].Name);
            string currStr = GetTextFirstElement(listExpressions[index], isVerbatimString) + TextCommands.Caret;
            currStr = currStr + GetTextLastElement(listExpressions[index + 1], isVerbatimString);

            SourceRange refactoringRange = GetRefactoringRange(listExpressions[index], listExpressions[index + 1]);
            SourcePoint startPos = refactoringRange.Start;
            textDocument.DeleteText(refactoringRange);
            StringHelper.InsertText(currStr, textDocument, startPos);
        }

        /// <summary>
        /// Dispatches on element type the same way GetAvailability does: a literal leads to a
        /// selection merge, and a binary operator to a merge around the caret.
        /// </summary>
        private void ApplyRefactoring(LanguageElement active, TextDocument textDocument, SourceRange selection, SourcePoint caret)
        {
             if (active == null)
                return;

            if (active is PrimitiveExpression)
                JoinStringsForPrimitive((PrimitiveExpression)active, textDocument, selection);

            if (active is BinaryOperatorExpression)
                JoinStringsForBinaryOperator((BinaryOperatorExpression)active, textDocument, caret);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Passes the selection flag, the selection range and the caret through to GetAvailability
        /// unchanged.
        /// </summary>
        private void rpConcatenateStrings_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = GetAvailability(ea.Element, ea.Selection.Exists, ea.SelectionRange, ea.Caret);
        }

        private void rpConcatenateStrings_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea.Element, ea.TextDocument, ea.SelectionRange, ea.Caret);
        }

        /// <summary>
        /// Shows the merged literal over the area it would replace and strikes that area through.
        /// For a selection, the struck range is the selection itself. Around an operator, it runs
        /// from the left literal's start to the right literal's end. The preview text has no caret
        /// marker.
        /// </summary>
        private void rpConcatenateStrings_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            string jointStr = string.Empty;
            SourceRange refactoringRange;
            LanguageElement activeElement = ea.Element;

            if (activeElement is PrimitiveExpression)
            {
                List<PrimitiveExpression> listExpressions;
                int indexStart;
                int indexEnd;
                jointStr = GetJointStringForPrimitive((PrimitiveExpression)activeElement, ea.SelectionRange, out listExpressions, out indexStart, out indexEnd);
                refactoringRange = ea.SelectionRange;
            }
            else if (activeElement is BinaryOperatorExpression)
            {
                List<PrimitiveExpression> listExpressions;
                int index = FindIndexExpressionForBinaryOperator((BinaryOperatorExpression)activeElement, ea.Caret, out listExpressions);
                bool isVerbatimString = StringHelper.IsVerbatimString(listExpressions[index].Name);
                jointStr += GetTextFirstElement(listExpressions[index], isVerbatimString);
                jointStr += GetTextLastElement(listExpressions[index + 1], isVerbatimString);
                refactoringRange = GetRefactoringRange(listExpressions[index], listExpressions[index + 1]);
            }
            else
                return;

            ea.AddCodePreview(refactoringRange.Top, jointStr);
            ea.AddStrikethrough(refactoringRange);
        }

        #endregion
    }
}
