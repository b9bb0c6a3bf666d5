/*
 * Offers a refactoring that turns an if-else whose two branches each hold only one equivalent for
 * loop into a single loop whose body holds the if-else. The availability check finds the If,
 * checks the selection or caret, and compares the two loops part by part: initializers, then
 * condition and incrementors, or for Basic the To and Step expressions. While comparing
 * initializers it records in _Changes every place where the else loop's counter name differs from
 * the if loop's. Apply and the preview then build the new loop from the if loop's header, copy the
 * if body unchanged, rebuild the else body with those renames, and generate text that replaces the
 * whole if-through-else range. Building the loop reads the renames left by the most recent
 * comparison, so it depends on a comparison having run for the same statement.
 */
#region Using Directives

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System;
using System.ComponentModel;

#endregion Using Directives

namespace Refactor_CombineConditionals
{
    public class ConsolidateConditionalBlocksPlugIn : StandardPlugIn
    {
        #region Constants
        /// <summary>
        /// Trailing terminator stripped from rebuilt statement text before it is parsed again,
        /// since the builder adds its own.
        /// </summary>
        const char CHAR_EndStatement = ';';
        #endregion

        #region Fields
        /// <summary>
        /// Rename pairs recorded by CompareInitializerNames, each holding the if loop's name, the
        /// else loop's name and the range of one reference inside the else loop. It is replaced
        /// only in CompareInitializers and is read later by CheckElementsWithChanges and
        /// ChangeNode.
        /// </summary>
        ChangeParameterCollection _Changes;
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            // No setup beyond the base class; all wiring is done in InitializeComponent.
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// With a selection, the selection must cover exactly the if statement through the end of
        /// its else; without one, the caret must sit between the start of the if and the start of
        /// its condition, so on the keyword itself. An empty selection or caret fails, as does a
        /// missing else, because GetFullRange then returns an empty range.
        /// </summary>
        bool IsValidSelection(If element, bool selectionExists, SourceRange selection, SourcePoint caret)
        {
            if (element == null)
                return false;

            if (selectionExists)
            {
                if (selection.IsEmpty)
                    return false;

                return selection == GetFullRange(element);
            }

            if (caret.IsEmpty)
                return false;

            return GetRangeForCaret(element).Contains(caret);
        }

        /// <summary>
        /// The if side's text goes through GetTextForRange and the else side's through
        /// ApplyChanges, both with the recorded rename pairs, and the two pieces must match as
        /// text. Example: with i and j paired, "i &lt; n" and "j &lt; n" can compare equal. An
        /// empty result on either side counts as a mismatch.
        /// </summary>
        bool CheckElementsWithChanges(string ifForText, SourceRange ifForRange, SourceRange ifElementRange, string elseForText, SourceRange elseForRange, SourceRange elseElementRange)
        {
            string ifElementText = _Changes.GetTextForRange(ifForText, ifForRange, ifElementRange);
            string elseElementText = _Changes.ApplyChanges(elseForText, elseForRange, elseElementRange);
            if (string.IsNullOrEmpty(ifElementText) || string.IsNullOrEmpty(elseElementText))
                return false;

            return ifElementText == elseElementText;
        }

        /// <summary>
        /// Finds the declaration whose references are renamed: for an assignment such as "i = 0" it
        /// is the declaration of the left side, otherwise the element's own declaration.
        /// </summary>
        IElement GetDecalarationInitializer(LanguageElement initializer)
        {
            if (initializer is InitializedVariable)
                return initializer.GetDeclaration();

            if (initializer is AssignmentExpression)
                return ((AssignmentExpression)initializer).LeftSide.GetDeclaration();

            return initializer.GetDeclaration();
        }

        /// <summary>
        /// Yields the two node lists to compare item by item, or leaves both outputs null to mean
        /// "not comparable". A null on only one side, or differing counts, gives null. Callers deal
        /// with both inputs being null before calling, because that case reaches the Count check.
        /// When each list holds a single ComplexExpression, the inner expressions are compared
        /// instead; if only the if side holds one, the else cast yields null and the result is
        /// null.
        /// </summary>
        void GetNodesFromList(NodeList ifForNodeList, out NodeList ifNodeList, NodeList elseForNodeList, out NodeList elseNodeList)
        {
            ifNodeList = elseNodeList = null;
            if ((ifForNodeList == null) ^ (elseForNodeList == null))
                return;

            if (ifForNodeList.Count != elseForNodeList.Count)
                return;

            if (ifForNodeList.Count == 1 && ifForNodeList[0] is ComplexExpression)
            {
                ComplexExpression ifComplexExpression = ifForNodeList[0] as ComplexExpression;
                ComplexExpression elseComplexExpression = elseForNodeList[0] as ComplexExpression;
                if (ifComplexExpression == null || elseComplexExpression == null)
                    return;

                ifNodeList = ifComplexExpression.Expressions;
                elseNodeList = elseComplexExpression.Expressions;
                return;
            }

            ifNodeList = ifForNodeList;
            elseNodeList = elseForNodeList;
        }

        /// <summary>
        /// Gives the resolved full type name of what an initializer sets, or an empty string when
        /// the element kind is not handled or resolution fails. Two empty names compare equal in
        /// CompareInitializerParametrs, so unresolved types on both sides do not block the match.
        /// </summary>
        string GetInitializerTypeFullName(LanguageElement initializer)
        {

            if (initializer is AssignmentExpression)
            {
                Expression leftSide = ((AssignmentExpression)initializer).LeftSide;
                if (leftSide == null)
                    return string.Empty;

                ITypeElement initializerTypeElement = leftSide.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                if (initializerTypeElement == null)
                    return string.Empty;

                return initializerTypeElement.FullName;
            }

            if (initializer is InitializedVariable)
            {
                TypeReferenceExpression typeReferenceExpression = ((InitializedVariable)initializer).MemberTypeReference;
                if (typeReferenceExpression == null)
                    return string.Empty;

                ITypeElement initializerTypeElement = typeReferenceExpression.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                if (initializerTypeElement == null)
                    return string.Empty;

                return initializerTypeElement.FullName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the source text of the assigned value, the right side of an assignment or the
        /// declared variable's initializer expression, read straight from the document, so the
        /// values are compared as spelled.
        /// </summary>
        string GetValueInitializer(LanguageElement initializer, TextDocument document)
        {
            if (initializer is AssignmentExpression)
            {
                Expression rightSide = ((AssignmentExpression)initializer).RightSide;
                return document.GetText(rightSide.Range);
            }

            if (initializer is InitializedVariable)
            {
                Expression expression = ((InitializedVariable)initializer).Expression;
                return document.GetText(expression.Range);
            }

            return string.Empty;
        }

        /// <summary>
        /// Only assignments and initialized variables have a name here; anything else gives an
        /// empty name, which CompareInitializerNames treats as a mismatch.
        /// </summary>
        string GetInitializerName(LanguageElement initializer)
        {
            if (initializer is AssignmentExpression)
                return ((AssignmentExpression)initializer).LeftSide.Name;

            if (initializer is InitializedVariable)
                return ((InitializedVariable)initializer).Name;

            return string.Empty;
        }

        /// <summary>
        /// Requires equal resolved types and identical non-empty value text. Example: "int i = 0"
        /// and "int j = 0" pass, but "int i = 0" and "int j = 1" fail on the value.
        /// </summary>
        bool CompareInitializerParametrs(LanguageElement ifInitializer, LanguageElement elseInitializer, TextDocument document)
        {
            string ifInitializerTypeFullName = GetInitializerTypeFullName(ifInitializer);
            string elseInitializerTypeFullName = GetInitializerTypeFullName(elseInitializer);
            if (ifInitializerTypeFullName != elseInitializerTypeFullName)
                return false;

            string ifInitializerValue = GetValueInitializer(ifInitializer, document);
            string elseInitializerValue = GetValueInitializer(elseInitializer, document);
            if (string.IsNullOrEmpty(ifInitializerValue) || string.IsNullOrEmpty(elseInitializerValue) || ifInitializerValue != elseInitializerValue)
                return false;

            return true;
        }

        /// <summary>
        /// Differing names are allowed but recorded: for "int i = 0" against "int j = 0", each
        /// reference to j's declaration found within the else loop gets a pair (i, j) with that
        /// reference's range. Later comparisons and the rebuilt else body then see the else loop in
        /// terms of i. Equal names record nothing.
        /// </summary>
        bool CompareInitializerNames(LanguageElement ifInitializer, LanguageElement elseInitializer, For elseFor)
        {
            string ifInitializerName = GetInitializerName(ifInitializer);
            string elseInitializerName = GetInitializerName(elseInitializer);
            if (string.IsNullOrEmpty(ifInitializerName) || string.IsNullOrEmpty(elseInitializerName))
                return false;

            if (ifInitializerName != elseInitializerName)
            {
                IElement decalarationInitializer = GetDecalarationInitializer(elseInitializer);
				if (decalarationInitializer != null)
                {
                    foreach (IElement reference in decalarationInitializer.FindAllReferences(elseFor))
                    {
                        if (reference == null)
                            continue;

                        LanguageElement refLanguageElement = reference.ToLanguageElement();
                        if (refLanguageElement != null)
                        {
                            ChangeParameter pair = new ChangeParameter(ifInitializerName, elseInitializerName);
                            pair.AddRange(elseFor.Range, refLanguageElement.Range);
                            _Changes.Add(pair);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Gives the counter declarations in a uniform list, so C-style and Basic loops compare the
        /// same way.
        /// </summary>
        NodeList GetInitializers(For loop)
        {
            // A Basic loop that declares its counter (For i As Integer = 0 To n) holds it as its
            // implicit variable.
            if (loop.ImplicitVariable == null)
                return loop.Initializers;
            NodeList result = new NodeList();
            result.Add(loop.ImplicitVariable);
            return result;
        }

        /// <summary>
        /// Starts a fresh rename collection on each call, so pairs from an earlier statement never
        /// carry over. Two absent lists match. Each pair at the same position must have the same
        /// element kind, type and value, and names are compared last so a pair is only recorded
        /// once the types and values agree.
        /// </summary>
        bool CompareInitializers(NodeList ifForInitializers, NodeList elseForInitializers, For elseFor, TextDocument textDocument)
        {
            _Changes = new ChangeParameterCollection();
            if (ifForInitializers == null && elseForInitializers == null)
                return true;

            NodeList ifNodeList;
            NodeList elseNodeList;
            GetNodesFromList(ifForInitializers, out ifNodeList, elseForInitializers, out elseNodeList);
            if (ifNodeList == null || elseNodeList == null)
                return false;

            _Changes = new ChangeParameterCollection();
            for (int i = 0; i < ifNodeList.Count; i++)
            {
                LanguageElement ifInitializer = ifNodeList[i] as LanguageElement;
                LanguageElement elseInitializer = elseNodeList[i] as LanguageElement;
                if (ifInitializer == null || elseInitializer == null || ifInitializer.ElementType != elseInitializer.ElementType)
                    return false;

                if (!CompareInitializerParametrs(ifInitializer, elseInitializer, textDocument))
                    return false;

                if (!CompareInitializerNames(ifInitializer, elseInitializer, elseFor))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Both parts absent, such as an omitted condition or step, counts as a match; exactly one
        /// absent is a mismatch; otherwise the texts are compared with the renames applied.
        /// </summary>
        bool CompareForExpressions(For ifFor, string ifForText, LanguageElement ifExpression, For elseFor, string elseForText, LanguageElement elseExpression)
        {
            if ((ifExpression == null) ^ (elseExpression == null))
                return false;

            if (ifExpression == null || elseExpression == null)
                return true;

            return CheckElementsWithChanges(ifForText, ifFor.Range, ifExpression.Range, elseForText, elseFor.Range, elseExpression.Range);
        }

        /// <summary>
        /// Incrementors are compared position by position after the same list normalization as the
        /// initializers, so "i++, k++" and "j++, k++" need the same count and order.
        /// </summary>
        bool CompareIncrementors(For ifFor, string ifForText, For elseFor, string elseForText)
        {
            if (ifFor.Incrementors == null && elseFor.Incrementors == null)
                return true;

            NodeList ifNodeList;
            NodeList elseNodeList;
            GetNodesFromList(ifFor.Incrementors, out ifNodeList, elseFor.Incrementors, out elseNodeList);
            if (ifNodeList == null || elseNodeList == null)
                return false;

            for (int i = 0; i < ifNodeList.Count; i++)
            {
                LanguageElement ifIncrementExpression = ifNodeList[i] as LanguageElement;
                LanguageElement elseIncrementExpression = elseNodeList[i] as LanguageElement;
                if (!CompareForExpressions(ifFor, ifForText, ifIncrementExpression, elseFor, elseForText, elseIncrementExpression))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// C-style loops match only when initializers, condition and incrementors all agree,
        /// checked in this order because the initializer step fills the renames that the later text
        /// comparisons rely on.
        /// </summary>
        bool CompareForLoops(For ifFor, string ifForText, For elseFor, string elseForText, TextDocument textDocument)
        {
            if (!CompareInitializers(GetInitializers(ifFor), GetInitializers(elseFor), elseFor, textDocument))
                return false;

            if (!CompareForExpressions(ifFor, ifForText, ifFor.Condition, elseFor, elseForText, elseFor.Condition))
                return false;

            if (!CompareIncrementors(ifFor, ifForText, elseFor, elseForText))
                return false;

            return true;
        }

        /// <summary>
        /// Basic For...Next loops keep no incrementor list; after the counter, the To bound and the
        /// optional Step are compared instead.
        /// </summary>
        bool CompareForNextLoops(For ifFor, string ifForText, For elseFor, string elseForText, TextDocument textDocument)
        {
            if (!CompareInitializers(GetInitializers(ifFor), GetInitializers(elseFor), elseFor, textDocument))
                return false;
            //for i = 1 to count step 10
            if (!CompareForExpressions(ifFor, ifForText, ifFor.ToExpression, elseFor, elseForText, elseFor.ToExpression))
                return false;
            //for i = 1 to count step 10
            if (!CompareForExpressions(ifFor, ifForText, ifFor.StepExpression, elseFor, elseForText, elseFor.StepExpression))
                return false;

            return true;
        }

        /// <summary>
        /// The full source text of each loop is the base that the rename ranges and element ranges
        /// are read against in the text comparisons.
        /// </summary>
        bool CompareLoops(For ifFor, For elseFor, TextDocument textDocument)
        {
            if (ifFor == null || elseFor == null)
                return false;

            string ifForText = GetTextElement(ifFor, textDocument);
            string elseForText = GetTextElement(elseFor, textDocument);
            if (string.IsNullOrEmpty(ifForText) || string.IsNullOrEmpty(elseForText))
                return false;

            if (CodeRush.Language.IsBasic)
                return CompareForNextLoops(ifFor, ifForText, elseFor, elseForText, textDocument);

            return CompareForLoops(ifFor, ifForText, elseFor, elseForText, textDocument);
        }

        /// <summary>
        /// Each branch must contain exactly one child node and that node must be a for loop; any
        /// other statement in either branch disqualifies the refactoring.
        /// </summary>
        bool CompareNodes(Statement ifStatement, Statement elseStatement, TextDocument textDocument)
        {
            if (ifStatement == null || 1 != ifStatement.NodeCount)
                return false;

            if (elseStatement == null || 1 != elseStatement.NodeCount)
                return false;

            For ifFor = ifStatement.Nodes[0] as For;
            For elseFor = elseStatement.Nodes[0] as For;
            return CompareLoops(ifFor, elseFor, textDocument);
        }

        /// <summary>
        /// Only a true else branch qualifies; an else that is not an Else element, such as another
        /// If, fails the cast and is rejected.
        /// </summary>
        bool IsValidIfStatement(If ifStatement, TextDocument textDocument)
        {
            if (ifStatement == null)
                return false;

            if (!ifStatement.HasElseStatement)
                return false;

            Else elseStatement = ifStatement.ElseStatement as Else;
            if (elseStatement == null)
                return false;

            return CompareNodes(ifStatement, elseStatement, textDocument);
        }

        /// <summary>
        /// Cheap checks run first (language, element kind, selection) before the loop comparison,
        /// which resolves types and searches references.
        /// </summary>
        bool IsAvailable(LanguageElement element, bool selectionExists, SourceRange selection, SourcePoint caret, TextDocument textDocument)
        {
            if (CodeRush.Language.IsRazorView)
                return false;

            If ifElement = GetActiveIf(element);
            if (ifElement == null)
                return false;

            if (!IsValidSelection(ifElement, selectionExists, selection, caret))
                return false;

            return IsValidIfStatement(ifElement, textDocument);
        }

        /// <summary>
        /// The new loop takes the if loop's initializers. Incrementors are left empty for Basic
        /// because its stepping comes from StepExpression, set in GetNewForNext.
        /// </summary>
        void AddInitializersAndIncrementorsInFor(For newFor, NodeList initializers, NodeList incrementors)
        {
            if (initializers == null)
                initializers = new NodeList();

            if (incrementors == null)
                incrementors = new NodeList();

            newFor.Initializers.Clear();
            newFor.Initializers.AddRange(initializers);
            newFor.Incrementors.Clear();
            if (!CodeRush.Language.IsBasic)
                newFor.Incrementors.AddRange(incrementors);
        }

        /// <summary>
        /// The original condition is cloned so the new inner If does not share an expression with
        /// the tree being replaced.
        /// </summary>
        void AddNodesInFor(For newFor, If activeIf, LanguageElementCollection ifNodes, LanguageElementCollection elseNodes)
        {
            If ifStatement = new If(CopyExpression(activeIf.Expression), ifNodes);
            Else elseStatement = new Else();
            elseStatement.AddNodes(elseNodes);
            ElementBuilder.AddNode(newFor, ifStatement);
            ElementBuilder.AddNode(newFor, elseStatement);
        }

        /// <summary>
        /// Clones the If loop's To and Step expressions so the Basic loop is rebuilt with the same
        /// bounds and step.
        /// </summary>
        For GetNewForNext(For activeFor)
        {
            Expression stepExpression = activeFor.StepExpression;
            Expression toExpression = activeFor.ToExpression;
            if (stepExpression != null)
                stepExpression = stepExpression.Clone() as Expression;
            if (toExpression != null)
                toExpression = toExpression.Clone() as Expression;
            BinaryOperatorExpression expression = new BinaryOperatorExpression(toExpression, toExpression);
            For result = ElementBuilder.BuildFor(expression);
            result.StepExpression = stepExpression;
            result.ToExpression = toExpression;
            return result;
        }

        /// <summary>
        /// For Basic the supplied end expression is not used and the header is rebuilt from the
        /// active loop's To and Step.
        /// </summary>
        For GetNewFor(Expression endExpression, For activeFor)
        {
            if (CodeRush.Language.IsBasic)
                return GetNewForNext(activeFor);
            return ElementBuilder.BuildFor(endExpression);
        }

		/// <summary>
		/// The active loop is the one inside the if branch, so the combined loop uses its header
		/// and names. Example: "if (c) { for (int i = 0; i &lt; n; i++) A(i); } else { for (int j =
		/// 0; j &lt; n; j++) B(j); }" becomes a loop over i whose body is "if (c) A(i); else
		/// B(i);".
		/// </summary>
		For CreateForWithConditional(If activeIf, LanguageElementCollection ifNodes, LanguageElementCollection elseNodes)
        {
			if (activeIf == null || ifNodes == null || elseNodes == null)
				return null;

			For activeFor = GetActiveFor(activeIf);
            if (activeFor == null)
                return null;

            Expression condition = activeFor.Condition;

            NodeList initializers = GetInitializers(activeFor);
            NodeList incrementors = activeFor.Incrementors;

			For newFor = GetNewFor(CopyExpression(condition), activeFor);
			if (newFor == null)
				return null;

			AddInitializersAndIncrementorsInFor(newFor, initializers, incrementors);
			AddNodesInFor(newFor, activeIf, ifNodes, elseNodes);
            return newFor;
        }

        /// <summary>
        /// The full range covers the if statement through its else, so both branches are removed
        /// before the generated loop is inserted at the same starting point.
        /// </summary>
        void ReplaceConditionalWithLoop(If conditional, string loop, TextDocument document)
        {
            SourceRange range = GetFullRange(conditional);
            document.DeleteText(range);
            CodeRush.TextExpansions.Insert(document, range.Start, loop, false, true);
        }

        /// <summary>
        /// The if body keeps its original names, so its statements are cloned without any
        /// rewriting.
        /// </summary>
        LanguageElementCollection GetCopiedNodes(NodeList nodes)
        {
            LanguageElementCollection result = new LanguageElementCollection();
            foreach (LanguageElement node in nodes)
            {
                LanguageElement newNode = node.Clone() as LanguageElement;
                if (newNode != null)
                    result.Add(newNode);
            }

            return result;
        }

        /// <summary>
        /// The statement's text is read out of the else loop's text with the rename pairs applied,
        /// trimmed, stripped of a final ';', and parsed again into a new statement. An empty result
        /// drops the statement.
        /// </summary>
        LanguageElement ChangeNode(Statement node, string forText, SourceRange forRange)
        {
            if (node == null)
                return null;

            string text = _Changes.ApplyChanges(forText, forRange, node.Range);
            if (string.IsNullOrEmpty(text))
                return null;

            text = text.Trim();
            text = DeleteEndStatement(text);
            return ElementBuilder.BuildStatement(text);
        }

        /// <summary>
        /// Else-branch statements are rebuilt from text so the renames can be applied; statements
        /// that produce no text are skipped.
        /// </summary>
        LanguageElementCollection GetChangedNodes(NodeList nodes, For forStatement, TextDocument textDocument)
        {
            LanguageElementCollection result = new LanguageElementCollection();
            string forText = GetTextElement(forStatement, textDocument);
            SourceRange forRange = forStatement.Range;

            foreach (Statement node in nodes)
            {
                LanguageElement newNode = ChangeNode(node, forText, forRange);
                if (newNode != null)
                    result.Add(newNode);
            }

            return result;
        }

        /// <summary>
        /// withReplace chooses between plain clones for the if body and rename-applied copies for
        /// the else body; null means the branch is not a single for loop.
        /// </summary>
        LanguageElementCollection GetNodesFromStatement(ParentingStatement statement, TextDocument textDocument, bool withReplace)
        {
            if (statement == null || statement.NodeCount != 1)
                return null;

            For forStatement = statement.Nodes[0] as For;
            if (forStatement == null)
                return null;

            if (!withReplace)
                return GetCopiedNodes(forStatement.Nodes);

            return GetChangedNodes(forStatement.Nodes, forStatement, textDocument);
        }

        /// <summary>
        /// Shared by Apply and the preview; an empty string means nothing should change, and the
        /// generator's trailing line break is removed before insertion.
        /// </summary>
        string GetLoop(If ifStatement, TextDocument document)
        {
            if (ifStatement == null)
                return string.Empty;

            Else elseStatement = ifStatement.ElseStatement as Else;
            if (elseStatement == null)
                return string.Empty;

            LanguageElementCollection ifNodes = GetNodesFromStatement(ifStatement, document, false);
            LanguageElementCollection elseNodes = GetNodesFromStatement(elseStatement, document, true);
            if (ifNodes == null || elseNodes == null)
                return string.Empty;

            For newFor = CreateForWithConditional(ifStatement, ifNodes, elseNodes);
            string text = CodeRush.Language.GenerateElement(newFor);
            return CodeRush.StrUtil.RemoveLastLineTerminator(text);
        }

        /// <summary>
        /// Does nothing when the loop cannot be built, leaving the document untouched.
        /// </summary>
        void ApplyRefactoring(LanguageElement element, TextDocument document)
        {
            If ifStatement = GetActiveIf(element);
            if (ifStatement == null)
                return;

            string loop = GetLoop(ifStatement, document);
            if (string.IsNullOrEmpty(loop))
                return;

            ReplaceConditionalWithLoop(ifStatement, loop, document);
        }

        /// <summary>
        /// Drops the cached builder so the next use fetches the builder for the current active
        /// language.
        /// </summary>
        void InitializeFields()
        {
            _ElementBuilder = null;
        }

        /// <summary>
        /// The if body must consist of exactly one node, the loop whose header the new loop reuses.
        /// </summary>
        For GetActiveFor(If activeIf)
        {
            if (activeIf == null || activeIf.Nodes == null || activeIf.NodeCount != 1)
                return null;

            return activeIf.Nodes[0] as For;
        }

        If GetActiveIf(LanguageElement element)
        {
            return element as If;
        }

        string GetTextElement(LanguageElement element, TextDocument textDocument)
        {
            if (element == null || textDocument == null)
                return string.Empty;

            return textDocument.GetText(element.Range);
        }

        /// <summary>
        /// Returns an empty range when there is no else or it has no extent, which makes a
        /// selection check fail.
        /// </summary>
        SourceRange GetFullRange(If ifStatement)
        {
            if (ifStatement == null)
                return SourceRange.Empty;

            SourceRange ifRange = ifStatement.Range;
            Statement elseStatement = ifStatement.ElseStatement;
            if (elseStatement == null || elseStatement.Range.IsEmpty)
                return SourceRange.Empty;

            return new SourceRange(ifRange.Start.Clone(), elseStatement.Range.End.Clone());
        }

        /// <summary>
        /// The range ends where the condition begins, so only a caret on the if keyword itself
        /// counts.
        /// </summary>
        SourceRange GetRangeForCaret(If element)
        {
            if (element == null || element.Condition == null)
                return SourceRange.Empty;

            return new SourceRange(element.Range.Start, element.Condition.Range.Start);
        }

        /// <summary>
        /// Expects non-empty text; only one final ';' is removed. Example: "x++;" becomes "x++".
        /// </summary>
        string DeleteEndStatement(string text)
        {
            int length = text.Length;
            if (text[length - 1] == CHAR_EndStatement)
                return text.Substring(0, length - 1);

            return text;
        }

        /// <summary>
        /// Null passes through, so an omitted loop condition stays omitted in the new loop.
        /// </summary>
        Expression CopyExpression(Expression expression)
        {
            if (expression == null)
                return null;

            return expression.Clone() as Expression;
        }
        #endregion

        #region Events
        /// <summary>
        /// Resetting the builder here means each availability check, which also rebuilds the rename
        /// pairs, runs with the active language's builder.
        /// </summary>
        private void rpConsolidateConditionalBlocks_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            InitializeFields();
            ea.Available = IsAvailable(ea.Element, ea.Selection.Exists, ea.SelectionRange, ea.Caret, ea.TextDocument);
        }

        /// <summary>
        /// Relies on the rename pairs left by the availability check, since this path does not
        /// compare the loops again.
        /// </summary>
        private void rpConsolidateConditionalBlocks_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea.Element, ea.TextDocument);
        }

        /// <summary>
        /// Shows the generated loop at the if statement's start and strikes through the if and its
        /// else; like Apply, it uses the renames from the last comparison.
        /// </summary>
        private void rpConsolidateConditionalBlocks_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            If ifStatement = GetActiveIf(ea.CodeActive);
            if (ifStatement == null || ifStatement.ElseStatement == null)
                return;

            string loop = GetLoop(ifStatement, ea.TextDocument);
            if (string.IsNullOrEmpty(loop))
                return;

            ea.AddCodePreview(ifStatement.Range.Start, loop);
            ea.AddStrikethrough(new SourceRange(ifStatement.Range.Start, ifStatement.ElseStatement.Range.End));
        }
        #endregion

        #region Properties
        /// <summary>
        /// Cached builder for the active language, created on first use and cleared by
        /// InitializeFields.
        /// </summary>
        ElementBuilder _ElementBuilder;
        ElementBuilder ElementBuilder
        {
            get
            {
                if (_ElementBuilder == null)
                    _ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
                return _ElementBuilder;
            }
        }
        #endregion

        /// <summary>
        /// Designer setup runs first, so the provider exists before its display text is set.
        /// </summary>
        public ConsolidateConditionalBlocksPlugIn()
        {
            // The plugin is about to load.
            InitializeComponent();

            LoadUserInterfaceText();
        }

        /// <summary>
        /// Overrides the designer's resource description with the shared UI strings for this
        /// refactoring's name and description.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpConsolidateConditionalBlocks.DisplayName = DevExpress.Refactor.Core.UI.ConsolidateConditionalBlocks.Name;
            rpConsolidateConditionalBlocks.Description = DevExpress.Refactor.Core.UI.ConsolidateConditionalBlocks.Description;
        }

        #region Component Designer generated code
        /// <summary>
        /// Disposes the designer's component container, which owns the refactoring provider.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        private RefactoringProvider rpConsolidateConditionalBlocks;
        /// <summary>
        /// Creates the refactoring provider, registers it with automatic undo and without a
        /// required selection, and connects its CheckAvailability, Apply and PreparePreview events
        /// to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConsolidateConditionalBlocksPlugIn));
            this.rpConsolidateConditionalBlocks = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpConsolidateConditionalBlocks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpConsolidateConditionalBlocks
            // 
            this.rpConsolidateConditionalBlocks.ActionHintText = "";
            this.rpConsolidateConditionalBlocks.AutoActivate = true;
            this.rpConsolidateConditionalBlocks.AutoUndo = true;
            this.rpConsolidateConditionalBlocks.CodeIssueMessage = null;
            this.rpConsolidateConditionalBlocks.Description = resources.GetString("rpConsolidateConditionalBlocks.Description");
            this.rpConsolidateConditionalBlocks.NeedsSelection = false;
            this.rpConsolidateConditionalBlocks.ProviderName = "Consolidate Conditional Blocks";
            this.rpConsolidateConditionalBlocks.Register = true;
            this.rpConsolidateConditionalBlocks.RequiresSubMenuChoice = false;
            this.rpConsolidateConditionalBlocks.SupportsAsyncMode = false;
            this.rpConsolidateConditionalBlocks.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConsolidateConditionalBlocks_CheckAvailability);
            this.rpConsolidateConditionalBlocks.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConsolidateConditionalBlocks_Apply);
            this.rpConsolidateConditionalBlocks.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConsolidateConditionalBlocks_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpConsolidateConditionalBlocks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }
}
