/*
 * Reorders the members of a source file into configured criteria groups, sorting each group and
 * adding optional group comments, #region wrappers and blank-line spacing. Before any node moves,
 * IsSupportForFile walks the whole tree with GotoNextElements. At each adjacent pair of elements
 * it cuts the formatting tokens and support nodes between them and records where each should go
 * back. Execute then rebuilds one container's child list per call, splicing multi-variable
 * declarations and fields with flagged initializers back in right after their anchor field.
 * MustDoAfterCleanup runs last and pastes the saved tokens, enum separators and support nodes at
 * their recorded targets, with all per-file state kept in fields that ReinitializingFields clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using DevExpress.CodeRush.Core;
using CR_CodeCleanup.Rules.OrganizeMembers.Criteries;

namespace CR_CodeCleanup.Rules.OrganizeMembers
{
    /// <summary>
    /// Cleanup rule whose traversal and transfer state lives in instance fields, so an instance
    /// handles one file at a time, through IsSupportForFile, then Execute, then MustDoAfterCleanup.
    /// </summary>
    class OrganizeMembersRule : CodeCleanupRuleBase
    {
        public const string STR_Name = "Organize members";
        

        /// <summary>
        /// Shares _TransferTokensDictionary and _RegionsToDelete with this rule; its
        /// CheckFileForFulls result decides whether a file is processed, and its AddTransferTokens
        /// registers transfers into the shared dictionary.
        /// </summary>
        private FullChecker _FullChecker;
        /// <summary>
        /// Applies a group's SortingList to that group's members inside Execute.
        /// </summary>
        private Sorter _Sorter;

        private SourceFile _File;

        /// <summary>
        /// Pending token transfers keyed first by where the tokens were cut on the source element
        /// (AfterStart or BeforeEnd) and then by that element; both keys are added in the
        /// constructor and only the inner dictionaries are cleared, so indexing by either position
        /// is always valid.
        /// </summary>
        private Dictionary<TokenPosition, Dictionary<LanguageElement, Transfer>> _TransferTokensDictionary;
        /// <summary>
        /// Transfers in traversal order, each carrying its ToElement and ToPosition; PastingTokens
        /// replays them after reordering.
        /// </summary>
        private List<Transfer> _TransferTokens;
        /// <summary>
        /// Support nodes already detached from the tree, each with the element and relative
        /// position PastingSupportElements reinserts it at, in list order.
        /// </summary>
        private List<TransferSE> _TransferSupportElements;
        /// <summary>
        /// Formatting cut around enum members: BeforeStart and AfterEnd entries are keyed by enum
        /// members, AfterLastCodeChild entries by the enumeration itself.
        /// </summary>
        private Dictionary<PositionTo, Dictionary<LanguageElement, FormattingElements>> _TransferTokensEnumElements;

        /// <summary>
        /// Region directives that must be removed; CreateDataToTrans deletes them after the
        /// traversal, and TransferTokensInEnum strips any that ended up in an enum member's
        /// attribute tokens.
        /// </summary>
        private Dictionary<PreprocessorDirective, LanguageElement> _RegionsToDelete;

        /// <summary>
        /// Per parent, the members of each multi-variable declaration (such as int a, b;), kept
        /// together; the first member of every declaration stays in the tree as its anchor.
        /// </summary>
        private Dictionary<LanguageElement, List<LanguageElement>> _MultiVariables;
        /// <summary>
        /// Per parent, fields whose initializer IsDangerInitializer flags; only the first one stays
        /// in the tree and the rest are spliced back after it in their original order, so sorting
        /// cannot change their relative order.
        /// </summary>
        private Dictionary<LanguageElement, List<LanguageElement>> _FieldsInitializedDangerously;
        /// <summary>
        /// Set when any member of the declaration being collected has a flagged initializer, which
        /// sends the whole declaration to _FieldsInitializedDangerously.
        /// </summary>
        private bool _HaveDangerInitializer;
        /// <summary>
        /// Members of the current multi-variable declaration collected so far; flushed and cleared
        /// when the member without a NextVariable is reached.
        /// </summary>
        private List<LanguageElement> _LastMultiVariables;

        /// <summary>
        /// _First and _Second are the adjacent pair the walk is on; tokens between them are cut
        /// from _First at _PositionFrom and later placed relative to _Second at _PositionTo.
        /// </summary>
        private LanguageElement _First;
        private TokenPosition _PositionFrom;
        /// <summary>
        /// Zero-based position of _First among enum members, or -1 when _First is not an enum
        /// member; it selects the Comma token to cut at. Example: in enum { A, B, C }, A is 0, B is
        /// 1 and C is 2.
        /// </summary>
        private int _NumberEnumElement;

        /// <summary>
        /// Record of a detached support node and where it goes back; the constructor itself removes
        /// the node from its parent, so creating a record is what detaches the node.
        /// </summary>
        private struct TransferSE
        {
            public TransferSE(LanguageElement supportElement, LanguageElement toElement, PositionTo toPosition) : this()
            {
                SupportElement = supportElement;
                // Detaching here is why callers copy node lists or read indexes before creating
                // records.
                supportElement.RemoveFromParent();
                ToElement = toElement;
                ToPosition = toPosition;
            }

            public LanguageElement SupportElement { get; private set; }
            public LanguageElement ToElement { get; private set; }
            public PositionTo ToPosition { get; private set; }
        }

        private LanguageElement _Second;
        private PositionTo _PositionTo;
        /// <summary>
        /// True when the walk has just finished a container's children, or found it had none, so
        /// the next step moves to the container's sibling instead of descending into it again.
        /// </summary>
        private bool _FromChild;

        /// <summary>
        /// Start line of the first directive GetLeaveFromSourceFile returns, or 0 when there is
        /// none; passed to CheckFileForFulls.
        /// </summary>
        private int _LastDefineStartLine;

        /// <summary>
        /// Result of AddEOLToEnd on the file's last code element; when true, MustDoAfterCleanup
        /// deletes that last EOL again.
        /// </summary>
        private bool _AfterLastCodeChildWasNotEOL;

        /// <summary>
        /// IsStatic of the class the walk most recently visited; inside a static class, a bare type
        /// leaf in an initializer is flagged.
        /// </summary>
        private bool _LastClassIsStatic;

        /// <summary>
        /// Blank lines already added after the previous group in Execute, so the next group only
        /// tops up the shortfall; it is reset per file, not per container.
        /// </summary>
        private int _CountEmptyLinesAfterLastGroup;

        // Конструктор
        public OrganizeMembersRule() : base()
        {
            Options = new OrganizeMembersOptions();
            _Sorter = new Sorter();
            _TransferTokensDictionary = new Dictionary<TokenPosition, Dictionary<LanguageElement, Transfer>>(); ;
            _TransferTokensDictionary.Add(TokenPosition.AfterStart, new Dictionary<LanguageElement, Transfer>());
            _TransferTokensDictionary.Add(TokenPosition.BeforeEnd, new Dictionary<LanguageElement, Transfer>());

            _TransferTokens = new List<Transfer>();
            _TransferSupportElements = new List<TransferSE>();
            // Only these three target positions are pre-seeded, matching the three keys
            // TransferTokensInEnum and PastingTokensToEnums index with.
            _TransferTokensEnumElements = new Dictionary<PositionTo, Dictionary<LanguageElement, FormattingElements>>();
            _TransferTokensEnumElements.Add(PositionTo.BeforeStart, new Dictionary<LanguageElement, FormattingElements>());
            _TransferTokensEnumElements.Add(PositionTo.AfterEnd, new Dictionary<LanguageElement, FormattingElements>());
            _TransferTokensEnumElements.Add(PositionTo.AfterLastCodeChild, new Dictionary<LanguageElement, FormattingElements>());

            _RegionsToDelete = new Dictionary<PreprocessorDirective, LanguageElement>();

            // The checker writes into the same dictionary and region set this rule reads, so both
            // must exist before it is built.
            _FullChecker = new FullChecker(this, _TransferTokensDictionary, _RegionsToDelete);
            _MultiVariables = new Dictionary<LanguageElement, List<LanguageElement>>();
            _FieldsInitializedDangerously = new Dictionary<LanguageElement, List<LanguageElement>>();
            _LastMultiVariables = new List<LanguageElement>();
        }


        # region Internal
        // Отметка на проверку Pragma директив (в них могут быть переносы)
        private bool HasUnsupportedPreprocessorDirective()
        {
            // Проходим по всем директивам и ищем Pragma
            foreach (LanguageElement element in _File.CompilerDirectives)
            {
                if (element.ElementType != LanguageElementType.PragmaDirective)
                    continue;
                PragmaDirective directive = element as PragmaDirective;
                if (directive == null)
                    continue;
                string text = directive.Text;
                if(string.IsNullOrEmpty(text))
                    continue;

                text = text.Trim();
                if (text.StartsWith("warning"))
                    return true;
            }

            return false;
        }

        // Добавление найденных полей которые потенциально будут имет опасную инициализацию
        private void AddFieldsInitializedDangerously(Dictionary<LanguageElement, List<LanguageElement>> dictionary, bool dontRemoveFirst, params LanguageElement[] fields)
        {
            // Calls for the same parent accumulate into one list, so the order of calls is the
            // order fields are restored in.
            if (fields.Length == 0)
                return;

            // The first call for a parent leaves fields[0] attached as the anchor; later calls
            // detach it too, unless dontRemoveFirst is set. Example: separate flagged fields A, B,
            // C build the list [A, B, C] with only A still attached.
            List<LanguageElement> list;
            LanguageElement parent = fields[0].Parent;
            if (!dictionary.TryGetValue(parent, out list))
                dictionary[parent] = list = new List<LanguageElement>();
            else
            {
                if (!dontRemoveFirst)
                    fields[0].RemoveFromParent();
            }

            // Starts at 1 because fields[0] was handled above; every other field is always
            // detached.
            for (int loopIndex = 1; loopIndex < fields.Length; loopIndex++)
                fields[loopIndex].RemoveFromParent();

            list.AddRange(fields);
        }
        
        // Получает следующие элементы
        private void GotoNextElements()
        {
            // Advances the depth-first walk one step. The old _Second becomes _First, and the walk
            // then descends into _First's first code child when _First is a supported container
            // not just finished. Otherwise it moves to _First's next code sibling, or climbs to
            // the parent with AfterLastCodeChild when no sibling is left. TraversalAllTree stops
            // once _Second becomes null.
            _First = _Second;
            if (_First.ElementType == LanguageElementType.Class)
                _LastClassIsStatic = (_First as Class).IsStatic;
            // Only containers Supports accepts are descended into, so the members of, say, a
            // property are never visited.
            if (_FromChild == false && (_First as BaseElement).NodeCount > 0 && Supports(_First))
            {
                _PositionFrom = TokenPosition.AfterStart;
                _PositionTo = PositionTo.BeforeStart;
                _FromChild = false;
                _Second = _First.FirstChild;

                // Пропускаем конструкторы, которые могут быть у enum'a
                if (_Second.ElementType == LanguageElementType.Constructor)
                    _Second = _Second.NextCodeSibling;

                // Если оказалось, что первый памятник есть Environment
                // то переносим его
                if (_Second != null && _Second.ElementType == LanguageElementType.Environment)
                    _FullChecker.AddTransferTokens(true, _PositionFrom, _First, null, _Second);

                // Ищем сразу первый не сопроводительный элемент
                while (_Second is SupportElement)
                    _Second = _Second.NextCodeSibling;

                // A container whose children are all support nodes is paired with itself; the next
                // processing step then moves those children as one block.
                if (_Second == null)
                {
                    // У элемента нет детей
                    _Second = _First;
                    _PositionTo = PositionTo.AfterLastCodeChild;
                    _FromChild = true;
                }
                return;
            }
            // The counter changes only on sibling steps, and any non-member step resets it, so an
            // enumeration is always entered with -1 and its first member gets 0.
            if (_First.ElementType == LanguageElementType.EnumElement)
                _NumberEnumElement++;
            else
                _NumberEnumElement = -1;
            _PositionFrom = TokenPosition.BeforeEnd;            
            // _Second still equals _First at this point, so this takes _First's next code sibling.
            _Second = _Second.NextCodeSibling;

            // Если оказалось, что первый памятник есть Environment
            // то переносим его
            if(_Second != null && _Second.ElementType == LanguageElementType.Environment)
                _FullChecker.AddTransferTokens(true, _PositionFrom, _First, null, _Second);

            // Ищем сразу первый не сопроводительный элемент
            while (_Second is SupportElement)
                _Second = _Second.NextCodeSibling;
                    
                    
            // Climbing to the parent with _FromChild set makes the next call treat the parent as
            // finished and step on to the parent's sibling.
            if (_Second == null)
            {
                // Следующих элементов нет
                _Second = _First.Parent;
                _PositionTo = PositionTo.AfterLastCodeChild;
                _FromChild = true;
            }
            else
            {
                _PositionTo = PositionTo.BeforeStart;
                _FromChild = false;
            }
        }

        // Проверка на то, что елемент перечисления имееит неинициализированное значение
        private bool IsNonInitializedEnumElement(LanguageElement first)
        {
            // True only for an enum member with neither value text nor a value expression, such as
            // B in enum { A = 1, B }.
            if (!(first is EnumElement))
                return false;

            EnumElement element = first as EnumElement;

            return String.IsNullOrEmpty(element.Value) && element.ValueExpression == null;
        }

        // Проверка на опасную инициализацию
        private bool IsDangerInitializer()
        {
            // Отфильтровываем все кроме вариабелов
            if (_First.ElementType != LanguageElementType.Variable &&
                _First.ElementType != LanguageElementType.SimpleVariableInitialization)
                return false;

            // Добираемся до последнего элемента
            LanguageElement child = _First.LastDetail;
            // Only Variable and SimpleVariableInitialization reach here, so multi-value kinds
            // return false. The walk starts at _First.LastDetail and steps into parentheses, new
            // expressions and rvalues, counting depth. A primitive, or a type with no children
            // outside a static class, counts as harmless, and the walk then moves on or climbs.
            // Returning to depth 0 that way gives false, and any other node kind gives true.
            // Example: for = 5 the primitive is found at depth 0, so the result is false.
            int levelsDeep = 0;
            while (true)
            {
                // Скобки и оператор "new" режем
                if (child.ElementType == LanguageElementType.ParensGroup ||
                    child.ElementType == LanguageElementType.NewInstantiation ||
                    child.ElementType == LanguageElementType.Parens)
                {
                    child = child.FirstDetail;
                    levelsDeep++;
                }
                // Для rvalue идем в дети
                else if (child.ElementType == LanguageElementType.Rvalue)
                {
                    child = child.FirstChild;
                    levelsDeep++;
                }
                else if (child.ElementType == LanguageElementType.PrimitiveExpression ||
                    child.ElementType == LanguageElementType.Type && child.NodeCount == 0 && !_LastClassIsStatic)
                {
                    // Поднимаемся вверх и ищем следуующий
                    while(true)
                    {
                        // Depth 0 means the harmless leaf is the whole initializer or every
                        // wrapper above it has been walked.
                        if (levelsDeep == 0)
                            return false;

                        // Only the parent's last detail is tried next; when that is the node just
                        // checked, the walk climbs one level and lowers the depth.
                        LanguageElement lastDetail = child.Parent.LastDetail;
                        // Ищем следующего
                        if (!ReferenceEquals(child, lastDetail) && lastDetail != null)
                        {
                            child = lastDetail;
                            break;
                        }
                        else
                        {
                            child = child.Parent;
                            levelsDeep--;
                        }
                    }
                }
                else
                    return true;
            }
        }
        
        // Перенос токенов (перечисления)
        private void TransferTokensInEnum(Transfer transferData, out LanguageElementCollection commentsToFirst, out LanguageElementCollection commentsToSecond)
        {
            // Cuts the formatting between _First and _Second when either is an enum member. By
            // default the cut starts at the enumeration's Comma token at _NumberEnumElement, the
            // comma after _First; for example the step A to B in enum { A, B } cuts at comma 0.
            // When _First is the enumeration itself the cut starts at its LeftCurly. When _First
            // is the last member it starts after its trailing comma or, with none, at its
            // AttributeParens token.
            EnumElement element = null;
            LanguageElement from = _First.Parent;
            FormattingTokenType toType = FormattingTokenType.Comma;
            int index = _NumberEnumElement;
            PositionTo positionFrom1 = PositionTo.AfterEnd;
            PositionTo positionFrom2 = PositionTo.BeforeStart;
            if (_First.ElementType != LanguageElementType.EnumElement)
            {
                from = _First;
                toType = FormattingTokenType.LeftCurly;
                index = 0;
            }
            else
            {
                // _Second is a non-member only when the walk has climbed back to the enumeration,
                // which makes _First its last member.
                LanguageElement first = _Second;
                if (first.ElementType != LanguageElementType.EnumElement)
                {
                    element = _First as EnumElement;
                    bool isHaveComma = element.HasComma;
                    from = isHaveComma ? _First.Parent : _First.FirstDetail ?? _First;
                    toType = isHaveComma ? FormattingTokenType.Comma : FormattingTokenType.AttributeParens;
                    index =  isHaveComma ? _NumberEnumElement : 0;

                    positionFrom2 = PositionTo.AfterLastCodeChild;
                }
            }

            FormattingElements leaveForFirst;
            FormattingElements leaveForSecond;
            from.Tokens.CutTokens(toType, index, transferData.ElementToLeave, transferData.ElementToCut, transferData.EmptyFulls,
                _RegionsToDelete, out leaveForFirst, out leaveForSecond, out commentsToFirst, out commentsToSecond);

            // The part kept for an enumeration is pasted back at once; a member's part waits under
            // AfterEnd until PastingTokensToEnums.
            if (_First.ElementType == LanguageElementType.Enumeration)
                _First.Tokens.PasteTokens(FormattingTokenType.LeftCurly, 0, leaveForFirst);
            else
                _TransferTokensEnumElements[positionFrom1][_First] = leaveForFirst;

            // The part for _Second waits under BeforeStart, or under AfterLastCodeChild keyed by
            // the enumeration when _First was the last member.
            _TransferTokensEnumElements[positionFrom2][_Second] = leaveForSecond;
            // element is set whenever _Second is not a member, so HasComma is read only in that
            // case and the short-circuit never reads it on null.
            if (_First.ElementType == LanguageElementType.EnumElement)
                if (_Second.ElementType == LanguageElementType.EnumElement ||
                   element.HasComma)
                {                    
                    // Scans backwards down to index 1 and deletes directives queued in
                    // _RegionsToDelete; the index is clamped after each pass because a deletion
                    // shrinks the collection.
                    FormattingElements attributeParens = (_First.FirstDetail ?? _First).Tokens.Get(FormattingTokenType.AttributeParens, 0);
                    // Последний элемент Tokens перечислений родителя Enum является пустой строкой
                    // поэтому очищаем директивы и следим что бы на последней позиции не
                    // было EOL
                    for(int index2 =  attributeParens.Count - 1; index2 > 0; index2--)
                    {
                        // Если мы добавили перечисления, то могли обнаружится ООР директивы.
                        PreprocessorDirective directive = attributeParens[index2] as PreprocessorDirective;
                        // Если они добавленны, с нашей стороны то удаляем их
                        if (directive != null && _RegionsToDelete.ContainsKey(directive))
                            attributeParens.DeleteDirective(directive);

                        // После возможного удаления ООР директив, необходимо убедится что
                        // бы мы не вышли за пределы коллекции атрибутов.
                        if (index2 >= attributeParens.Count)
                            index2 = attributeParens.Count - 1;
                    }
                    attributeParens.DeleteEmptyLines(true);
                }
            // The last member is marked as having a comma while members are reordered;
            // PastingTokensToEnums recomputes HasComma for whichever member ends up last.
            if (element != null)
                element.HasComma = true;
        }

        // Пересылка токенов и добавление мульти вариаблов и опасных полей
        private void TransferTokensAndAddMultiVariablesAndDangerouslyFields()
        {
            // Processes one walk pair. It collects multi-variable and flagged fields, cuts the
            // formatting between _First and _Second, and detaches each support node lying between
            // them so all of it can be restored after reordering. A container paired with itself
            // instead hands all its children over to be appended back inside it.
            if (_First == _Second)
            {
                // ToList takes a copy first because each TransferSE detaches its node from the
                // collection being enumerated.
                foreach (LanguageElement supportElement in _First.Nodes.Cast<LanguageElement>().ToList())
                    _TransferSupportElements.Add(new TransferSE(supportElement, _Second, _PositionTo));
                return;
            }

            // Groups come from the container being reordered: _First when the walk has just
            // descended into it, otherwise _First's parent.
            CriteriaGroups groups = Options.GroupsByScope.GetCriteriaGroups(_First == _Second.Parent ? _First : _First.Parent);

            // Initializers are checked only when the scope has groups and the option to sort such
            // fields is off; IsDangerInitializer runs last, so it is skipped otherwise.
            bool checkDangerInitializer = groups != null && groups.Count > 0 && !groups.SortFieldsInitializedDangerously && IsDangerInitializer();

            Variable field = null;
            switch (_First.ElementType)
            {
                case LanguageElementType.Variable:
                case LanguageElementType.SimpleVariableInitialization:
                case LanguageElementType.MultiValueVariable:
                case LanguageElementType.MultiValueVariableInitialization:
                    field = _First as Variable;
                    if (field != null)
                    {
                        // Members of one declaration such as int a = x, b; are chained through
                        // PreviousVariable and NextVariable; they are collected until the last one
                        // and then stored as one unit, in the flagged dictionary if any member was
                        // flagged.
                        if (field.PreviousVariable != null ||
                           field.NextVariable != null)
                        {
                            _LastMultiVariables.Add(field);
                            if (checkDangerInitializer)
                                _HaveDangerInitializer = true;

                            if (field.NextVariable == null)
                            {
                                if (_HaveDangerInitializer)
                                    AddFieldsInitializedDangerously(_FieldsInitializedDangerously, false, _LastMultiVariables.ToArray());
                                else
                                    AddFieldsInitializedDangerously(_MultiVariables, true, _LastMultiVariables.ToArray());
                                _LastMultiVariables.Clear();
                                _HaveDangerInitializer = false;
                            }
                            // A chained member never falls through to the single-field case below.
                            break;
                        }
                    }
                    if (checkDangerInitializer)
                        AddFieldsInitializedDangerously(_FieldsInitializedDangerously, false, _First);
                    break;
            }
            // For a member followed by another member of the same declaration, nothing is cut;
            // only the pair starting at the declaration's last member transfers tokens.
            if (field != null && field.NextVariable != null)
                return;

            LanguageElementCollection commentsToFirst = null;
            LanguageElementCollection commentsToSecond = null;
            Transfer transferData;
            // A Transfer already registered for _First at this position, for example by
            // FullChecker.AddTransferTokens, is reused instead of replaced.
            if(!_TransferTokensDictionary[_PositionFrom].TryGetValue(_First, out transferData))
                transferData = new Transfer();

            if (_First.ElementType != LanguageElementType.EnumElement &&
               _Second.ElementType != LanguageElementType.EnumElement)
            {
                transferData.ToElement = _Second;
                transferData.ToPosition = _PositionTo;
                _TransferTokens.Add(transferData);
                // The cut returns the comments that stay with _First and those that go to _Second
                // as separate collections.
                transferData.Tokens = _First.Tokens.CutTokens(_PositionFrom, transferData.ElementToLeave,
                    transferData.ElementToCut, transferData.EmptyFulls, _RegionsToDelete, out commentsToFirst, out commentsToSecond);
            }
            // Пересылка для перечислений
            else
            {
                TransferTokensInEnum(transferData, out commentsToFirst, out commentsToSecond);
            }

            // Slot in the parent where this pair's support nodes begin: the first returned
            // comment's index, otherwise 0 when descending or just after _First otherwise; the
            // indexes are read here, before the comments are detached below.
            int indexForStart = (commentsToFirst != null && commentsToFirst.Count > 0) ? commentsToFirst[0].Index :
                (commentsToSecond != null && commentsToSecond.Count > 0) ? commentsToSecond[0].Index :
                _PositionFrom == TokenPosition.AfterStart ? 0 : _First.Index + 1;

            if (commentsToFirst != null)
                foreach (LanguageElement comment in commentsToFirst)
                    _TransferSupportElements.Add(new TransferSE(comment, _First, (PositionTo)_PositionFrom));

            if (commentsToSecond != null)
                foreach (LanguageElement comment in commentsToSecond)
                    _TransferSupportElements.Add(new TransferSE(comment, _Second, _PositionTo));

            // Теперь смотрим все что есть между первым элементом, и первым коментарием в родителе
            // Это касается преобразований, когда первый элемент это ХмЛ комментарии
            LanguageElement parent = _PositionFrom == TokenPosition.AfterStart ? _First : _First.Parent;
            // The rest, from indexForStart up to _Second, or to the container's end when climbing,
            // moves to _Second; endIndex is taken once, after the comments were detached.
            if (parent != null)
            {
                for (int endIndex = _PositionTo == PositionTo.AfterLastCodeChild ? parent.NodeCount : _Second.Index, index = indexForStart; index < endIndex; index++)
                {
                    // Reads the same slot on every pass because creating the TransferSE removes
                    // the node held there.
                    LanguageElement langEll = parent.Nodes[indexForStart] as LanguageElement;
                    _TransferSupportElements.Add(new TransferSE(langEll, _Second, _PositionTo));

                    // Если дочерний ХмЛ комментарии, то удаляем ему все пустые строки которые появились до этого.
                    if (langEll.ElementType == LanguageElementType.XmlComment)
                        langEll.Tokens.DeleteEmptyLines(FormattingTokenType.StartOrBodyToken, 0);
                }
            }
        }

        // Обход всего дерева
        private void TraversalAllTree()
        {
            // Registers a file-level transfer at AfterStart, then walks every adjacent pair from
            // the SourceFile down until _Second is null.
            Transfer transferDate;
            if (!_TransferTokensDictionary[TokenPosition.AfterStart].TryGetValue(_File, out transferDate))
                _TransferTokensDictionary[TokenPosition.AfterStart][_File] = transferDate = new Transfer();

            PreprocessorDirective leave = _File.Tokens.GetLeaveFromSourceFile(_File, transferDate.EmptyFulls);
            _FullChecker.AddTransferTokens(true, TokenPosition.AfterStart, _File, leave, null);

            // Компенсация
            LanguageElement lastCodeChild = OrganizeMembersHelper.GetLastCodeChild(_File);
            // Whether AddEOLToEnd reported adding an EOL is kept so MustDoAfterCleanup can undo
            // it; with no code element nothing is added.
            _AfterLastCodeChildWasNotEOL = (lastCodeChild != null) ? lastCodeChild.Tokens.AddEOLToEnd() : false;

            // Starting with the file as _Second makes the first GotoNextElements call take it as
            // _First and descend into it.
            _Second = _File;
            _FromChild = false;
            _HaveDangerInitializer = false;
            _NumberEnumElement = -1;
            GotoNextElements();
            while (_Second != null)
            {
                TransferTokensAndAddMultiVariablesAndDangerouslyFields();

                GotoNextElements();
            }
        }

        // Создание данных для пересылки
        private bool CreateDataToTrans()
        {
            // The structure check runs before any token is cut, so a failing file returns false
            // before the walk; regions queued during the walk are deleted only after it ends.
            PreprocessorDirective first = _File.Tokens.GetLeaveFromSourceFile(_File, null);
            _LastDefineStartLine = first != null ? first.StartLine : 0;

            if (!_FullChecker.CheckFileForFulls(_File, _LastDefineStartLine))
                return false;

            TraversalAllTree();

            // Удаляем регионы
            LanguageElementTokens.DeleteRegions(_RegionsToDelete);
            return true;
        }
        #endregion


        #region Variables clearing
        // Переинициализация полей
        private void ReinitializingFields(SourceFile file)
        {
            // Only inner collections are cleared, so the pre-seeded position keys stay;
            // _HaveDangerInitializer and _NumberEnumElement are reset in TraversalAllTree instead.
            _File = file;

            _TransferTokensDictionary[TokenPosition.AfterStart].Clear();
            _TransferTokensDictionary[TokenPosition.BeforeEnd].Clear();

            _TransferTokens.Clear();
            _TransferSupportElements.Clear();
            _TransferTokensEnumElements[PositionTo.BeforeStart].Clear();
            _TransferTokensEnumElements[PositionTo.AfterEnd].Clear();
            _TransferTokensEnumElements[PositionTo.AfterLastCodeChild].Clear();

            _RegionsToDelete.Clear();

            _MultiVariables.Clear();
            _FieldsInitializedDangerously.Clear();
            _LastMultiVariables.Clear();

            _CountEmptyLinesAfterLastGroup = 0;
        }
        #endregion

        // Получает сгруппированных детей
        private List<LanguageElement>[] GetGroupsChilds(LanguageElement element, CriteriaGroups criteriaGroups)
        {
            // Returns one list per group plus a last catch-all list. Each child goes into the
            // first group whose Match accepts it, and unmatched children go into the catch-all.
            // Example: with groups [fields, methods], a property lands in list 2.
            int countCriteriaGroup = criteriaGroups.Count;
            var groupsChilds = new List<LanguageElement>[countCriteriaGroup + 1];
                // последний это группа "все остальное" (по умолчанию "группа" включает в себя все)
            for (int loopIndex = 0; loopIndex <= countCriteriaGroup; loopIndex++)
                groupsChilds[loopIndex] = new List<LanguageElement>();

            foreach (LanguageElement childElement in element.Nodes)
            {
                int loopIndex;
                for (loopIndex = 0; loopIndex < countCriteriaGroup; loopIndex++)
                {
                    if (criteriaGroups[loopIndex].Match(childElement))
                    {
                        groupsChilds[loopIndex].Add(childElement);
                        break;
                    }
                }
                if(loopIndex == countCriteriaGroup)
                    groupsChilds[loopIndex].Add(childElement);
            }
            return groupsChilds;
        }
        /// <summary>
        /// Highest index holding members, or -1 when all lists are empty; Execute adds no group
        /// spacing after that group.
        /// </summary>
        private int GetIndexLastNotEmptyChildList(List<LanguageElement>[] groupsChield)
        {
            for (int loopIndex = groupsChield.Length - 1; loopIndex >= 0; loopIndex--)
                if (groupsChield[loopIndex].Count > 0)
                    return loopIndex;
            return -1;
        }
        /// <summary>
        /// Only the first member's own Comments are checked for one whose Name equals the group
        /// text, so an existing group comment is not added a second time.
        /// </summary>
        private bool AppropriateElementContainsComment(List<LanguageElement> childs, string commentText)
        {
            if (childs == null || childs.Count == 0)
                return false;
            CodeElement element = childs[0] as CodeElement;
            if (element == null || element.Comments == null || element.Comments.Count == 0)
                return false;
            
            for (int loopIndex = 0; loopIndex < element.Comments.Count; loopIndex++)
                if (element.Comments[loopIndex].Name == commentText)
                    return true;
            return false;
        }
        private bool FormattingElementsContainsRegionDirective(FormattingElements elements, string regionName)
        {
            if (elements == null)
                return false;
            for (int loopIndex = 0; loopIndex < elements.Count; loopIndex++)
            {
                RegionDirective regionDirective = elements[loopIndex] as RegionDirective;
                if (regionDirective != null && regionDirective.Name == regionName)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Looks both in the element's current tokens at this position and in tokens already cut
        /// from it and waiting in _TransferTokensDictionary, which will be pasted back later.
        /// </summary>
        private bool ElementAlreadyContainsRegionDirective(LanguageElement element, TokenPosition position, string regionName)
        {
            if (element == null)
                return false;
            
            FormattingElements elements = element.Tokens.GetFormattingElements(position);
            if (FormattingElementsContainsRegionDirective(elements, regionName))
                return true;

            // Теперь смотрим в пересылках
            if (_TransferTokensDictionary == null || !_TransferTokensDictionary.ContainsKey(position))
                return false;

            Dictionary<LanguageElement, Transfer> transferTokens = _TransferTokensDictionary[position];
            if (transferTokens == null || !transferTokens.ContainsKey(element))
                return false;

            Transfer data = transferTokens[element];
            if (FormattingElementsContainsRegionDirective(data.Tokens, regionName))
                return true;
            
            return false;
        }

        // Задает комментарии и стартовую директиву регион элементу
        private void SetCommentAndRegionStart(LanguageElement element, List<LanguageElement> childs, CriteriaGroup group, out bool regionWasAdded)
        {
            // Writes the group's leading comment and #region onto the end of the last member
            // already appended to element, or onto element's opening tokens for the first group,
            // so they come before this group's first member. The catch-all group passes null and
            // gets neither. regionWasAdded tells Execute whether to close the region.
            regionWasAdded = false;
            if (group == null)
                return;
            LanguageElement last = OrganizeMembersHelper.GetLastCodeChild(element);
            TokenPosition tokenPosition = TokenPosition.BeforeEnd;
            if (last == null)
            {
                last = element;
                tokenPosition = TokenPosition.AfterStart;
            }

            if (group.CommentBefore && !AppropriateElementContainsComment(childs, group.CommentText))
            {
                Comment comment = new Comment();
                comment.CommentType = CommentType.SingleLine; // Даже если вводится "/*", то комментарий становится "//", так нужно.
                comment.Name = group.CommentText;
                last.Tokens.AddCommentOrRegion(tokenPosition, element.LevelsDeep, comment);
            }
            if (group.WrapInRegion)
            {
                // Уже существует директива #region c искомым именем
                if (ElementAlreadyContainsRegionDirective(last, tokenPosition, group.RegionText))
                    return;

                // The new directive gets a single EOL as its End token.
                RegionDirective regionDirective = new RegionDirective();
                regionDirective.Name = group.RegionText;
                FormattingElements elements = new FormattingElements();
                elements.Add(new FormattingElement(FormattingElementType.EOL));
                FormattingElementCollection formattingElements = new FormattingElementCollection();
                formattingElements.Add(elements);
                regionDirective.Tokens = new LanguageElementTokens(FormattingTokenType.End, formattingElements);
                last.Tokens.AddCommentOrRegion(tokenPosition, element.LevelsDeep, regionDirective);

                regionWasAdded = true;
            }
        }

        // Устанавливает конечную директиву регион элементу
        private void SetEndRegion(LanguageElement element, CriteriaGroup group)
        {
            // Called after the group's members were appended, so the last code child is the
            // group's last member and the #endregion follows it; with no code child nothing is
            // added.
            if (group == null || !group.WrapInRegion)
                return;
            EndRegionDirective region = new EndRegionDirective();

            LanguageElement last = OrganizeMembersHelper.GetLastCodeChild(element);
            if (last == null)
                return;

            last.Tokens.AddCommentOrRegion(TokenPosition.BeforeEnd, element.LevelsDeep, region);
        }

        // Добавляет в группу нужные поля
        private void AddFields(Dictionary<LanguageElement, List<LanguageElement>> dictionary, LanguageElement parent, List<LanguageElement> chields)
        {
            // Splices fields detached during the walk back into a group's list, right after their
            // anchor, for classes and structures only. For each anchor found in chields, the
            // detached fields that follow it in the stored list are inserted after it and that run
            // is removed. The parent's entry is dropped once empty. Example: stored [A, B, C] with
            // only A attached, and chields [X, A, Y], become [X, A, B, C, Y].
            if (parent.ElementType != LanguageElementType.Class &&
                parent.ElementType != LanguageElementType.Structure)
                return;
            List<LanguageElement> fields;
            if(!dictionary.TryGetValue(parent, out fields))
                return;

            int index1 = 0;
            while(fields.Count > index1)
            {
                int index2 = chields.IndexOf(fields[index1]);
                // The anchor sits in another group, so the walk skips to the next attached entry
                // and leaves this run for that group's call.
                if (index2 == -1)
                {
                    while (++index1 < fields.Count)
                        if (fields[index1].Parent != null)
                            break;

                    if (index1 >= fields.Count)
                        break;
                    continue;
                }
                int index3 = index1;
                for (; ++index3 < fields.Count; )
                {
                    LanguageElement field = fields[index3];
                    if (field.Parent != null)
                        break;
                    chields.Insert(++index2, field);
                }
                index3--;
                fields.RemoveRange(index1, index3 - index1 + 1);
            }
            if (fields.Count == 0)
                dictionary.Remove(parent);            
        }

        // Вставка токенов для начала элемента
        private void PastingTokensForStart(Transfer directiveData)
        {
            // Tokens meant to sit before an element are pasted at the end of its previous member,
            // skipping support nodes, or into the parent's opening tokens when it is now first;
            // this reads the order after reordering.
            LanguageElement to = directiveData.ToElement;
            if (to == null)
                return;
            LanguageElement last = to.PreviousCodeSibling;
            while (last is SupportElement)
                last = last.PreviousCodeSibling;
            TokenPosition position;
            if (last == null)
            {
                last = to.Parent;
                position = TokenPosition.AfterStart;
            }
            else
                position = TokenPosition.BeforeEnd;

            last.Tokens.PasteTokens(position, directiveData.Tokens);
        }

        // Вставка токенов
        private void PastingTokens()
        {
            // Replays cut formatting in walk order; an AfterLastCodeChild target receives it at
            // the end of its last code child.
            foreach (var directiveData in _TransferTokens)
            {
                if (directiveData.ToPosition == PositionTo.BeforeStart)
                    PastingTokensForStart(directiveData);
                else
                {
                    LanguageElement last = OrganizeMembersHelper.GetLastCodeChild(directiveData.ToElement);
                    last.Tokens.PasteTokens(TokenPosition.BeforeEnd, directiveData.Tokens);
                }
            }
        }

        /// <summary>
        /// Rebuilds the separators of each enumeration recorded under AfterLastCodeChild, in its
        /// new member order. The first member's leading formatting goes after the opening brace.
        /// For each later member, the previous member's trailing part and its own leading part go
        /// into the comma between them. The indexers require an entry for every member and throw
        /// KeyNotFoundException otherwise.
        /// </summary>
        private void PastingTokensToEnums()
        {
            // Вставка для перечислений последними элементами
            foreach (var pairTo in _TransferTokensEnumElements[PositionTo.AfterLastCodeChild])
            {
                LanguageElement afterLastCodeChild = pairTo.Key;
                LanguageElement previous;
                LanguageElement current = afterLastCodeChild.FirstChild;

                afterLastCodeChild.Tokens.PasteTokens(FormattingTokenType.LeftCurly, 0, _TransferTokensEnumElements[PositionTo.BeforeStart][current]);

                for (int index = 1; index < afterLastCodeChild.NodeCount; index++)
                {
                    previous = current;
                    current = (LanguageElement)(afterLastCodeChild).Nodes[index];
                    afterLastCodeChild.Tokens.PasteTokens(FormattingTokenType.Comma, index - 1, _TransferTokensEnumElements[PositionTo.AfterEnd][previous]);
                    afterLastCodeChild.Tokens.PasteTokens(FormattingTokenType.Comma, index - 1, _TransferTokensEnumElements[PositionTo.BeforeStart][current]);
                }

                EnumElement last = (EnumElement)current;
                // HasComma is recomputed for the member now last, from whether a comma token
                // exists at the last index; for three members that is comma 2.
                last.HasComma = afterLastCodeChild.Tokens.Get(FormattingTokenType.Comma, (afterLastCodeChild).NodeCount - 1) != null;
                // With a comma, the trailing formatting and the enumeration's closing part go into
                // that comma; without one, they go into the member's AttributeParens token.
                if (last.HasComma)
                {
                    afterLastCodeChild.Tokens.PasteTokens(FormattingTokenType.Comma, afterLastCodeChild.NodeCount - 1,
                        _TransferTokensEnumElements[PositionTo.AfterEnd][current]);
                    afterLastCodeChild.Tokens.PasteTokens(FormattingTokenType.Comma, afterLastCodeChild.NodeCount - 1,
                        _TransferTokensEnumElements[PositionTo.AfterLastCodeChild][afterLastCodeChild]);
                }
                else
                {
                    LanguageElement first = last.FirstDetail; first = first ?? last;
                    first.Tokens.PasteTokens(FormattingTokenType.AttributeParens, 0, _TransferTokensEnumElements[PositionTo.AfterEnd][last]);
                    first.Tokens.PasteTokens(FormattingTokenType.AttributeParens, 0, _TransferTokensEnumElements[PositionTo.AfterLastCodeChild][afterLastCodeChild]);
                    first.Tokens.DeleteEmptyLines(FormattingTokenType.AttributeParens, 0);
                }
            }
        }
        // Вставка дополнительных элементов
        private void PastingSupportElements()
        {
            // Reinserts detached nodes in recorded order. indexOffset counts consecutive entries
            // sharing a target and position, starting at 0, so a run placed after an element keeps
            // its order. Example: three comments after an element at index 4 go to 5, 6 and 7.
            int indexOffset = 0;
            // A default TransferSE has a null ToElement, so the first entry always starts a new
            // run.
            var lastSE = new TransferSE();
            foreach (var supportElementInfo in _TransferSupportElements)
            {
                LanguageElement supportElement = supportElementInfo.SupportElement;
                LanguageElement toElement = supportElementInfo.ToElement;
                PositionTo toPosition = supportElementInfo.ToPosition;
                indexOffset++;
                if (lastSE.ToElement != toElement || lastSE.ToPosition != toPosition)
                    indexOffset = 0;
                if (toPosition == PositionTo.BeforeStart)
                    toElement.Parent.InsertNode(toElement.Index, supportElement);
                else if(toPosition == PositionTo.BeforeFirstCodeChild)
                    toElement.InsertNode(indexOffset, supportElement);
                else if(toPosition == PositionTo.AfterLastCodeChild)
                    toElement.AddNode(supportElement);
                else
                     toElement.Parent.InsertNode(toElement.Index + 1 + indexOffset, supportElement);
                
                lastSE = supportElementInfo;
           }
        }

        #region Overrides
        // Если файл подходит для сортировки
        public bool IsSupportForFile(SourceFile file)
        {
            ReinitializingFields(file);

            // Как выясняется, пере сылка токенов не очень безопасная вещь
            // если в файле есть определение прагм предупреждений, то лучше
            // его просто не трогать
            if (HasUnsupportedPreprocessorDirective())
                return false;

            return CreateDataToTrans();
        }

        // Определяет поддержку для элемента языка
        public override bool Supports(LanguageElement element)
        {
            // GotoNextElements descends only into these element types.
            if (element == null)
                return false;
            switch (element.ElementType)
            {
                case LanguageElementType.Class:
                case LanguageElementType.Namespace:
                case LanguageElementType.Method:
                case LanguageElementType.Structure:
                case LanguageElementType.Interface:
                case LanguageElementType.Enumeration:
                case LanguageElementType.SourceFile:
                    return true;
            }
            return false;
        }

        // Основная функция
        public override LanguageElement Execute(LanguageElement element)
        {
            // Rebuilds element's child list group by group. It clears the nodes, then for each
            // non-empty group adds spacing, the comment and #region, sorts, and splices detached
            // fields back. It then appends the members, adds blank lines between them and closes
            // the region. Indexes are renumbered at the end because members went straight into
            // Nodes.
            CriteriaGroups groups = Options.GroupsByScope.GetCriteriaGroups(element);
            if (groups == null || groups.Count == 0)
                return element;

            int countChilds = (element as BaseElement).NodeCount;

            if (countChilds == 0)
                return element;
            List<LanguageElement>[] groupsChilds = GetGroupsChilds(element, groups);

            int lastNotEmptyGroup = GetIndexLastNotEmptyChildList(groupsChilds);
            if (lastNotEmptyGroup == -1)
                return element;

            // Sorting is skipped for enums with members lacking explicit values, since moving such
            // a member changes its implicit value.
            bool isUninitializedEnum = SortEnumElements.EnumContainsUninitializedValues(element as Enumeration);
            (element as BaseElement).Nodes.Clear();
            for (int indexGroup = 0; indexGroup < groupsChilds.Length; indexGroup++)
            {
                List<LanguageElement> childs = groupsChilds[indexGroup];
                if (childs.Count == 0)
                    continue;
                // The extra last list is the catch-all and has no CriteriaGroup.
                CriteriaGroup criteriaGroup = (indexGroup != groups.Count) ? groups[indexGroup] : null;
                int countEmptyLinesBetweenMembers = criteriaGroup != null ? criteriaGroup.CountEmptyLinesBetweenMembers : 0;
                // Adds only blank lines beyond those already added after the previous group.
                // Example: 1 line was added between groups and this group wants 2 between members,
                // so 1 more is added.
                if (_CountEmptyLinesAfterLastGroup < countEmptyLinesBetweenMembers && element.LastChild != null)
                    element.LastChild.Tokens.AddEmptyLinesToEnd(countEmptyLinesBetweenMembers - _CountEmptyLinesAfterLastGroup);
                bool regionWasAdded = false;
                SetCommentAndRegionStart(element, childs, criteriaGroup, out regionWasAdded);

                if (criteriaGroup != null && !isUninitializedEnum)
                    _Sorter.SortByRules(childs, criteriaGroup.SortingList);

                AddFields(_FieldsInitializedDangerously, element, childs);
                AddFields(_MultiVariables, element, childs);

                // Detached fields, which have no parent, go through AddNode; members still
                // parented by element are put back into Nodes directly.
                foreach(var ll in childs)
                    if(ll.Parent == null)
                        element.AddNode(ll);
                    else
                        (element as BaseElement).Nodes.Add(ll);

                // Every member but the last gets the blank lines; the gap after the last is
                // handled between groups.
                int lastIndex = childs.Count - 2;
                if (countEmptyLinesBetweenMembers > 0)
                    for (int loopIndex = 0; loopIndex <= lastIndex; loopIndex++)
                        childs[loopIndex].Tokens.AddEmptyLinesToEnd(countEmptyLinesBetweenMembers);

                if (regionWasAdded)
                    SetEndRegion(element, criteriaGroup);

                // After each group but the last non-empty one, the larger of this group's member
                // spacing and the between-groups setting is added and remembered.
                if (indexGroup < lastNotEmptyGroup)
                {
                    _CountEmptyLinesAfterLastGroup = Math.Max(countEmptyLinesBetweenMembers, groups.CountEmptyLinesBetweenGroups);
                    element.LastChild.Tokens.AddEmptyLinesToEnd(_CountEmptyLinesAfterLastGroup);
                }
            }
            int index = 0;
            foreach (LanguageElement langEll in (element as BaseElement).Nodes)
                if (langEll != null)
                    langEll.SetIndex(index++);
            return element;
        }

        /// <summary>
        /// Finishes what IsSupportForFile started, after Execute. It pastes the cut tokens,
        /// rebuilds enum separators, removes the added EOL if there was one, and then reinserts the
        /// support nodes.
        /// </summary>
        public void MustDoAfterCleanup()
        {
            PastingTokens();
            PastingTokensToEnums();
            if(_AfterLastCodeChildWasNotEOL)
                OrganizeMembersHelper.GetLastCodeChild(_File).Tokens.DeleteLastEOL();

            PastingSupportElements();
        }

        // Загрузка/Выгрузка конфигурации
        public override void LoadAdvancedOptions(DecoupledStorage storage)
        {
            Options.LoadOptions(storage);
        }
        public override void SaveAdvancedOptions(DecoupledStorage storage)
        {
            Options.SaveOptions(storage);
        }

        // Режим нумерации
        public override SourceTreeEnumerationMode EnumerationMode
        {
            get { return SourceTreeEnumerationMode.BranchesOnly; }
        }

        public override string Name
        {
            get { return STR_Name; }
        }

        /// <summary>
        /// Set once in the constructor; GroupsByScope supplies the criteria groups for each
        /// container.
        /// </summary>
        public OrganizeMembersOptions Options { get; private set; }
        #endregion
    }

    
}
