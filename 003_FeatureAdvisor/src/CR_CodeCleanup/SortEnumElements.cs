/*
 * Sorts an enum's members by name and keeps the formatting and support nodes at each gap. Execute
 * first cuts those pieces at every gap, which are after the open brace, after each comma and at
 * the closing end, and files them in four dictionaries while it removes non-member nodes. After
 * sorting, it pastes the pieces back gap by gap. Pieces that trailed a gap stay at that position,
 * while pieces leading into a member move with the member.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CR_CodeCleanup
{
    /// <summary>
    /// Sort an enum's elements.
    /// </summary>
    class SortEnumElements : CodeCleanupRuleBase, IComparer
    {
        #region Private Fields
        /// <summary>
        /// Keyed by the element after a gap; the enumeration is the key for the closing gap.
        /// </summary>
        private Dictionary<LanguageElement, LanguageElementCollection> _TransferSupportElementsBefore = new Dictionary<LanguageElement, LanguageElementCollection>();
        /// <summary>
        /// Keyed by the element before a gap; the enumeration is the key for the open-brace gap.
        /// Keeping this apart from the Before maps lets the enumeration be a key in both without a
        /// clash.
        /// </summary>
        private Dictionary<LanguageElement, LanguageElementCollection> _TransferSupportElementsAfter = new Dictionary<LanguageElement, LanguageElementCollection>();
        private Dictionary<LanguageElement, FormattingElements> _TransferTokensBefore = new Dictionary<LanguageElement, FormattingElements>();
        private Dictionary<LanguageElement, FormattingElements> _TransferTokensAfter = new Dictionary<LanguageElement, FormattingElements>();
        #endregion
        #region Public Properties
        public override SourceTreeEnumerationMode EnumerationMode
        {
            get { return SourceTreeEnumerationMode.LeavesOnly; }
        }
        /// <summary>
        /// Sorting an enum with implicit values would renumber it: in { B, A }, B is 0 and A is 1,
        /// but after sorting to { A, B }, A becomes 0.
        /// </summary>
        internal static bool EnumContainsUninitializedValues(Enumeration enumeration)
        {
            if (enumeration == null || enumeration.NodeCount == 0)
                return false;
            for (int index = 0; index < enumeration.NodeCount; index++)
            {
                EnumElement enumElement = enumeration.Nodes[index] as EnumElement;
                if (enumElement != null && string.IsNullOrEmpty(enumElement.Value) && enumElement.ValueExpression == null)
                    return true;
            }
            return false;
        }
        #endregion
        #region Public Methods
        public override LanguageElement Execute(LanguageElement element)
        {
            Enumeration enumeration = element as Enumeration;
            if (enumeration == null || enumeration.NodeCount < 2)
                return element;
            // The instance is reused and Dictionary.Add throws on an existing key, so entries left
            // from the previous enum must be cleared first.
            _TransferSupportElementsBefore.Clear();
            _TransferSupportElementsAfter.Clear();
            _TransferTokensBefore.Clear();
            _TransferTokensAfter.Clear();
            LanguageElementCollection elementsBeforeAttributes = new LanguageElementCollection();
            EnumElement previousEnumElement = null;
            LanguageElement attribute = null;
            bool hasPreviousComma = true;
            LanguageElementCollection nodesWithoutEnumElement = new LanguageElementCollection();
            // Holds the number of members seen minus one, so while a member is handled it indexes
            // the comma before it: in A, B, C, B gets comma 0 and C gets comma 1.
            int indexCurrentEnumElement = -1;
            // The index advances only on members; any other child is removed, which shifts the
            // next node into the same slot.
            for (int index = 0; index < enumeration.NodeCount; )
            {
                LanguageElement child = enumeration.Nodes[index] as LanguageElement;
                if (child == null)
                    continue;

                // Only the first attribute section before a member is passed to the cut.
                // Directives, and after one of them any later non-attribute node, are gathered to
                // travel with the next member.
                if (attribute == null && child.ElementType == LanguageElementType.AttributeSection)
                    attribute = child;
                else if (child.ElementType == LanguageElementType.PreprocessorDirective || (elementsBeforeAttributes.Count > 0) && child.ElementType != LanguageElementType.Attribute)
                    elementsBeforeAttributes.Add(child);

                EnumElement enumElement = child as EnumElement;
                if (enumElement == null)
                {
                    // Nodes before the first member are kept aside so they can be restored if the
                    // enum has no members.
                    if (previousEnumElement == null)
                        nodesWithoutEnumElement.Add(child);
                    child.RemoveFromParent();
                }
                else
                {
                    if (previousEnumElement == null)
                        CutTokens(enumeration, FormattingTokenType.OpenBrace, 0, enumeration, enumElement, attribute, elementsBeforeAttributes);
                    else
                        CutTokens(enumeration, FormattingTokenType.Comma, indexCurrentEnumElement, previousEnumElement, enumElement, attribute, elementsBeforeAttributes);
                    elementsBeforeAttributes.Clear();
                    previousEnumElement = enumElement;
                    attribute = null;
                    indexCurrentEnumElement++;
                    index++;
                }
            }
            if (previousEnumElement == null)
            {
                enumeration.AddNodes(nodesWithoutEnumElement);
                return enumeration;
            }
            hasPreviousComma = previousEnumElement.HasComma;
            // Forcing a comma on the old last member lets it sit anywhere after sorting; the saved
            // state goes to the new last member below.
            previousEnumElement.HasComma = true;
            if (hasPreviousComma)
                CutTokens(enumeration, FormattingTokenType.Comma, indexCurrentEnumElement, previousEnumElement, enumeration, attribute, elementsBeforeAttributes);
            else
            {
                // Without a trailing comma, the closing gap is cut at the identifier of the
                // member's first detail, or at the member itself when it has no details.
                LanguageElement first = previousEnumElement.FirstDetail;
                if (first == null)
                    first = previousEnumElement;
                CutTokens(first, FormattingTokenType.Ident, 0, previousEnumElement, enumeration, attribute, elementsBeforeAttributes);
            }
            // By this point all non-member nodes have been removed, so the casts to EnumElement
            // that follow rely on the list holding only members.
            enumeration.Nodes.Sort(this);
            int index0 = 0;
            previousEnumElement = (EnumElement)enumeration.FirstChild;
            PasteTokens(enumeration, FormattingTokenType.OpenBrace, 0, enumeration, previousEnumElement, enumeration, ref index0);
            indexCurrentEnumElement = 0;
            index0++;
            while (index0 < enumeration.NodeCount)
            {
                EnumElement current = (EnumElement)enumeration.Nodes[index0];
                // Each comma gap receives the trailing pieces of the member now before it and the
                // leading pieces of the member now after it.
                PasteTokens(enumeration, FormattingTokenType.Comma, indexCurrentEnumElement, previousEnumElement, current, enumeration, ref index0);
                previousEnumElement = current;
                index0++;
                indexCurrentEnumElement++;
            }
            previousEnumElement.HasComma = hasPreviousComma;
            if (hasPreviousComma)
                PasteTokens(enumeration, FormattingTokenType.Comma, indexCurrentEnumElement, previousEnumElement, enumeration, enumeration, ref index0);
            else
            {
                LanguageElement first = previousEnumElement.FirstDetail;
                if (first == null)
                    first = previousEnumElement;
                PasteTokens(first, FormattingTokenType.Ident, 0, previousEnumElement, enumeration, enumeration, ref index0);
            }
            return enumeration;
        }
        /// <summary>
        /// Cuts one token slot of from. The pieces before the split are filed under first and those
        /// after it under second, with the gathered extra nodes added to second's group. Each key
        /// can be added only once per run.
        /// </summary>
        private void CutTokens(LanguageElement from, FormattingTokenType type, int index, LanguageElement first, LanguageElement second, LanguageElement cut, LanguageElementCollection elementsAfterAttributes)
        {
            FormattingElements fmtBefore, fmtAfter;
            LanguageElementCollection elementsBefore, elementsAfter;
            from.Tokens.CutTokens(type, index, (PreprocessorDirective)null, cut, (List<FullDirective>)null, (Dictionary<PreprocessorDirective, LanguageElement>)null, out fmtBefore, out fmtAfter, out elementsBefore, out elementsAfter);
            _TransferTokensAfter.Add(first, fmtBefore);
            _TransferTokensBefore.Add(second, fmtAfter);
            _TransferSupportElementsAfter.Add(first, elementsBefore);
            elementsAfter.AddRange(elementsAfterAttributes);
            _TransferSupportElementsBefore.Add(second, elementsAfter);
        }
        private void PasteTokens(LanguageElement to, FormattingTokenType type, int index, LanguageElement first, LanguageElement second, Enumeration enumeration, ref int indexEnumElement)
        {
            // Both saved formatting runs go into the same token slot. The support groups are
            // inserted at indexEnumElement, first's group and then second's.
            to.Tokens.PasteTokens(type, index, _TransferTokensAfter[first]);
            to.Tokens.PasteTokens(type, index, _TransferTokensBefore[second]);
            InsertNodes(enumeration, ref indexEnumElement, _TransferSupportElementsAfter[first]);
            InsertNodes(enumeration, ref indexEnumElement, _TransferSupportElementsBefore[second]);
        }
        /// <summary>
        /// The index is advanced by the count inserted, so it points just past the new nodes:
        /// inserting 3 nodes at index 2 leaves it at 5.
        /// </summary>
        internal void InsertNodes(Enumeration enumeration, ref int index, LanguageElementCollectionBase collection)
        {
            enumeration.InsertNodes(index, collection);
            index += collection.Count;
        }
        /// <summary>
        /// Compares names with String.CompareTo, so Alpha sorts before Beta; a value that is not a
        /// LanguageElement compares equal.
        /// </summary>
        public int Compare(object o1, object o2)
        {
            LanguageElement le1 = o1 as LanguageElement;
            LanguageElement le2 = o2 as LanguageElement;
            if (le1 == null || le2 == null)
                return 0;
            return le1.Name.CompareTo(le2.Name);
        }
        public override bool Supports(LanguageElement element)
        {
            return element != null && element.ElementType == LanguageElementType.Enumeration && !EnumContainsUninitializedValues(element as Enumeration);
        }
        #endregion
        #region Public Declarations
        public override string Name
        {
            get { return "Sort enum elements"; }
        }
        #endregion Public Declarations
    }
}
