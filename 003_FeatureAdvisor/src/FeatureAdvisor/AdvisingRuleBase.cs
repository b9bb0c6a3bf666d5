/*
 * Provides the shared machinery for advising rules: a derived rule implements
 * CheckCodeDifferences, is entered through the two-argument overload that exposes the comparing
 * contexts only for the length of that call, and records FeatureAdvice objects through AddAdvice.
 * CreateAdvice fills in the file, language and feature names of each advice, and
 * InitializeUserCodeBinding then ties it to the user's code. Binding collects the source ranges of
 * the elements, cutting block elements into header and footer pieces around excluded children, and
 * generates their code text. It also stores the text and a hash of each range so a range can be
 * found again after the text has moved. Advices build up in a list that is created on first use
 * and discarded by ResetAdvices.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.TextBuffers;

namespace FeatureAdvisor
{
    public abstract class AdvisingRuleBase : IAdvisingRule
    {
        /// <summary>
        /// Created on first read of Advices; null means nothing has been recorded since the last
        /// reset, which CanAdvise relies on.
        /// </summary>
        private List<FeatureAdvice> _Advices;
        /// <summary>
        /// Holds a value only while the two-argument CheckCodeDifferences runs and is null
        /// otherwise, which makes binding read from a document buffer instead of the contexts.
        /// </summary>
        private IEnumerable<ComparingContext> _Contexts;

        /// <summary>
        /// Each rule inspects the differences here and records advice; Contexts is populated during
        /// this call only when it is entered through the two-argument overload.
        /// </summary>
        public abstract void CheckCodeDifferences(CodeDifferenceCollection differences);

        protected IEnumerable <ComparingContext> Contexts
        {
            get
            {
                return _Contexts;
            }
        }

        public List<FeatureAdvice> Advices 
        {
            get 
            {
                if (_Advices == null)
                {
                    _Advices = new List<FeatureAdvice>();
                }
                return _Advices;
            }
        }

        /// <summary>
        /// The finally block clears the contexts even when the rule throws, so binding done after
        /// this call never sees contexts from an earlier check.
        /// </summary>
        public void CheckCodeDifferences(CodeDifferenceCollection differences, IEnumerable<ComparingContext> contexts)
        {
            try
            {
                _Contexts = contexts;
                CheckCodeDifferences(differences);
            }
            finally
            {
                _Contexts = null;
            }
        }

        public virtual void ResetAdvices()
        {
            _Advices = null;
        }

        /// <summary>
        /// False both before anything is added and right after a reset, because the list does not
        /// exist until Advices is read.
        /// </summary>
        public virtual bool CanAdvise()
        {
            return _Advices != null && _Advices.Count > 0;
        }

        /// <summary>
        /// Reading Advices creates an empty list when none exists, so this never returns null;
        /// CanAdvise still reports false until an advice is actually added.
        /// </summary>
        public virtual IList<FeatureAdvice> GetAdvices()
        {
            return this.Advices;
        }

        /// <summary>
        /// Returns true when every template carries the same name as the first named one, and true
        /// for an empty list. A null or empty name leaves the comparison name open, so it is taken
        /// from the next template that has one.
        /// </summary>
        private bool AllItemsHaveEqualNames(TemplateList templateList)
        {
            string name = string.Empty;
            for (int j = 0; j < templateList.Count; j ++)
			{
                Template template = templateList[j];
                if (string.IsNullOrEmpty(name))
                {
                    name = template.Name;
                }
                if (name != template.Name)
                {
                    return false;
                }
			}
            return true;
        }

        /// <summary>
        /// File name and language are filled in only when the element belongs to a file. For
        /// template advice, FeatureName is set only when the lookup is unambiguous: either exactly
        /// one match, or several matches that share one name. For example, a lookup returning two
        /// templates both named "m" gives FeatureName "m". A failed lookup is logged and the advice
        /// is still returned. Refactoring advice reuses its own name as the feature name, and other
        /// types leave FeatureName unset.
        /// </summary>
        public FeatureAdvice CreateAdvice(string name, FeatureAdviceType type, IElement element)
        {
            FeatureAdvice advice = new FeatureAdvice(name, type);
            if (element.FirstFile != null)
            {
                advice.FileName = element.FirstFile.Name;
                advice.LanguageID = CodeRush.Language.GetLanguageID(element);
            }
            if (type == FeatureAdviceType.Template)
            {
                try
                {
                    TemplateList templateList = CodeRush.Templates.Find(advice.Name, false);
                    if (templateList.Count == 1 || AllItemsHaveEqualNames(templateList))
                    {
                        advice.FeatureName = templateList[0].Name;
                    }
                }
                catch (Exception e)
                {
                    DevExpress.CodeRush.StructuralParser.Diagnostics.Log.SendErrorWithStackTrace(e.Message);
                }
                // Only template advice is marked combinable and records the element's type; the
                // other types keep the defaults of FeatureAdvice.
                advice.IsCombinable = true;
                advice.ElementType = element.ElementType;
            }
            else if (type == FeatureAdviceType.Refactoring)
            {
                advice.FeatureName = advice.Name;
            }
            return advice;
        }

        /// <summary>
        /// Builds the advice, binds it to the element with the element serving as its own
        /// exclusion, then appends it so the stored advice already carries its ranges, strings and
        /// hash.
        /// </summary>
        public void AddAdvice(string name, FeatureAdviceType type, IElement element)
        {
            FeatureAdvice advice = CreateAdvice(name, type, element);
            InitializeUserCodeBinding(element as LanguageElement, advice);
            AddAdvice(advice);
        }

        public void AddAdvice(FeatureAdvice advice)
        {
            this.Advices.Add(advice);
        }

        public virtual bool Break
        {
            get
            {
                // The base rule never asks for a stop; derived rules may override this.
                return false;
            }
        }

        /// <summary>
        /// Accumulates the union of every child node's range, starting from an empty range; it
        /// stands in for the body when a block reports no block range.
        /// </summary>
        private SourceRange GetNodesRange(NodeList nodes)
        {
            SourceRange range = SourceRange.Empty;
            foreach (LanguageElement node in nodes)
            {
                range = SourceRange.Union(range, node.Range);
            }
            return range;
        }

        /// <summary>
        /// Splits a block element into the text before its body (startRange) and the text after it
        /// (endRange), each trimmed by AdvisingHelper.GetTrimmedRange. For a class written as
        /// "class A { ... }", startRange runs from the element start to the opening of the body and
        /// endRange from the end of the body to the element end. If the block range is empty, the
        /// union of the child nodes is used instead. If that is empty too, startRange covers the
        /// whole element and endRange shrinks to a point at its end. Both outputs stay empty for a
        /// null element, an empty range or an element kind that IsValidBlockElement rejects.
        /// </summary>
        private void GetBoundaryRanges(DelimiterCapableBlock element, out SourceRange startRange, out SourceRange endRange)
        {
            startRange = SourceRange.Empty;
            endRange = SourceRange.Empty;
            if (element == null || element.Range.IsEmpty)
            {
                return;
            };
            if (!IsValidBlockElement(element))
            {
                return;
            }

            SourceRange blockRange = element.BlockRange;
            if (blockRange.IsEmpty)
            {
                blockRange = GetNodesRange(element.Nodes);
            }
            startRange = new SourceRange();
            startRange.Start = element.Range.Start;
            startRange.End = blockRange.IsEmpty ? element.Range.End : blockRange.Start;
            startRange = AdvisingHelper.GetTrimmedRange(element.Document as TextDocument, startRange);

            endRange = new SourceRange();
            endRange.Start = blockRange.IsEmpty ? element.Range.End : blockRange.End;
            endRange.End = element.Range.End;
            endRange = AdvisingHelper.GetTrimmedRange(element.Document as TextDocument, endRange);
        }

        /// <summary>
        /// True only for delimiter-capable blocks outside the listed kinds; the listed kinds are
        /// bound as plain elements over their whole range.
        /// </summary>
        private bool IsValidBlockElement(LanguageElement element)
        {
            if (!(element is DelimiterCapableBlock))
            {
                return false;
            }
            LanguageElementType type = element.ElementType;
            switch (type)
            {
                case LanguageElementType.Property:
                case LanguageElementType.Event:
                case LanguageElementType.Delegate:
                case LanguageElementType.Namespace:
                case LanguageElementType.Package: 
                case LanguageElementType.StatementBlock:
                case LanguageElementType.StructuredProductionRule:
                    return false;
            }
            return true;
        }

        private string GetCode(SourceRange startRange, SourceRange endRange)
        {
            return GetCode(new List<SourceRange>() { startRange, endRange });
        }

        private string GetCode(List<SourceRange> ranges)
        {
            int index1 = 0;
            int index2 = 1;
            string code = string.Empty;
            if (ranges.Count == 1)
            {
                code = CodeRush.Documents.ActiveTextDocument.GetText(ranges[0]);
                code = AdvisingHelper.PlaneIndents(code, CodeRush.Documents.ActiveTextDocument.TabSize);
                return code;
            }
            for (int j = 0; j < ranges.Count; j += 2)
            {
                SourceRange range1 = index1 < ranges.Count ? ranges[index1] : SourceRange.Empty;
                string text1 = !range1.IsEmpty ? CodeRush.Documents.ActiveTextDocument.GetText(range1) : string.Empty;
                text1 = text1.Trim(new char[] { '\r', '\n', '\t', ' ' });

                SourceRange range2 = index2 < ranges.Count ? ranges[index2] : SourceRange.Empty;
                string text2 = !range2.IsEmpty ? CodeRush.Documents.ActiveTextDocument.GetText(range2) : string.Empty;
                text2 = text2.Trim(new char[] { '\r', '\n', '\t', ' ' });
                string blankLines = string.Empty;
                if (CodeRush.Language.Active == "CSharp")
                {
                    blankLines = "\r\n{\r\n}\r\n";
                }
                if (CodeRush.Language.Active == "Basic")
                {
                    blankLines = "\r\n";
                }
                string textCode = text1 + blankLines + text2;
                textCode = AdvisingHelper.PlaneIndents(textCode, CodeRush.Documents.ActiveTextDocument.TabSize);
                code += textCode;

                index1 += 2;
                index2 += 2;
            }
            return code;
        }

        /// <summary>
        /// Lists whatever enumerating the element yields, in order; GetCode depends on the original
        /// and its clone enumerating in the same order so that their indices match.
        /// </summary>
        private List<LanguageElement> GetElements(LanguageElement element)
        {
            List<LanguageElement> elements = new List<LanguageElement>();
            foreach (LanguageElement el in element)
            {
                elements.Add(el);
            }
            return elements;
        }

        /// <summary>
        /// Generates code from a clone so stripping bodies never alters the real tree. With no
        /// exclusions the whole element is generated. If the element itself is excluded, its own
        /// nodes are removed and only its outline remains. Otherwise each excluded child found in
        /// the original's enumeration has its counterpart at the same index in the clone emptied.
        /// </summary>
        private string GetCode(LanguageElement element, List<IElement> exElements)
        {
            if (element == null)
            {
                return string.Empty;
            }
            LanguageElement clonedElement = element.Clone() as LanguageElement;
            if (exElements == null)
            {
                return CodeRush.Language.GenerateElement(clonedElement);
            }
            if (exElements.Contains(element))
            {
                clonedElement.RemoveNodes(clonedElement.Nodes);
                return CodeRush.Language.GenerateElement(clonedElement);
            }
            List<LanguageElement> parentElements1 = GetElements(element);
            List<LanguageElement> parentElements2 = GetElements(clonedElement);
            foreach (LanguageElement exElement in exElements)
            {
                int index = parentElements1.IndexOf(exElement);
                if (index >= 0)
                {
                    LanguageElement el = parentElements2[index];
                    el.RemoveNodes(el.Nodes);
                }
            }
            return CodeRush.Language.GenerateElement(clonedElement);
        }

        /// <summary>
        /// Returns the first range that fully contains exRange, or Empty when none does.
        /// </summary>
        private SourceRange GetRangeContains(List<SourceRange> ranges, SourceRange exRange)
        {
            foreach (SourceRange range in ranges)
            {
                if (range.Contains(exRange))
                {
                    return range;
                }
            }
            return SourceRange.Empty;
        }

        /// <summary>
        /// Starts from the element's whole range. Each excluded element lying inside a current
        /// range replaces that range with two pieces: one from the range start (or the header
        /// start, if earlier) to the end of the excluded header, and one from the footer start to
        /// the range end. Example: element 1–100 with an excluded child whose header is 10–20 and
        /// footer is 80–85 gives [1–20, 80–100]. Excluded elements outside every range are skipped.
        /// </summary>
        private List<SourceRange> GetRangesWithoutExcluded(LanguageElement element, List<IElement> exElements)
        {
            List<SourceRange> ranges = new List<SourceRange>() { element.Range };
            foreach (LanguageElement exElement in exElements)
            {
                SourceRange range = GetRangeContains(ranges, exElement.Range);
                if (!range.IsEmpty)
                {
                    SourceRange startRange;
                    SourceRange endRange;
                    GetBoundaryRanges(exElement as DelimiterCapableBlock, out startRange, out endRange);
                    startRange.Start = startRange.Start > range.Start ? range.Start : startRange.Start;
                    endRange.End = range.End;
                    int index = ranges.IndexOf(range);
                    ranges.Remove(range);
                    ranges.Insert(index, endRange);
                    // Inserting at the same index after endRange puts startRange first, keeping
                    // the pieces in document order.
                    ranges.Insert(index, startRange);
                }
            }
            return ranges;
        }

        /// <summary>
        /// The element is also its own exclusion, so a block element contributes only its header
        /// and footer ranges and its outline code.
        /// </summary>
        public void InitializeUserCodeBinding(LanguageElement element, FeatureAdvice advice)
        {
            InitializeUserCodeBinding(new List<IElement>() { element }, new List<IElement>() { element }, advice);
        }

        /// <summary>
        /// Reads each range's text from the buffer, keeping the order of the ranges.
        /// </summary>
        private string[] GetBindingCode(SourceRange[] ranges, ITextBuffer textBuffer)
        {
            string[] texts = new string[ranges.Length];
            for (int j = 0; j < ranges.Length; j++)
            {
                SourceRange range = ranges[j];
                texts[j] = textBuffer.GetText(range);
            }
            return texts;
        }

        /// <summary>
        /// Returns the first context whose actual range contains the whole range, or null for an
        /// empty range, a missing context sequence or no match.
        /// </summary>
        private ComparingContext GetAppropriateContext(IEnumerable<ComparingContext> contexts, SourceRange range)
        {
            if (range.IsEmpty || contexts == null)
            {
                return null;
            }
            foreach (ComparingContext context in contexts)
            {
                if (context != null
                    && !context._ActualRange.IsEmpty
                    && context._ActualRange.Contains(range))
                {
                    return context;
                }
            }
            return null;
        }

        /// <summary>
        /// Takes each range's text out of the matched context's stored actual code, offset by the
        /// context's start, rather than from a document; ranges without a usable context stay null
        /// in the result.
        /// </summary>
        private string[] GetBindingCode(SourceRange[] ranges, IEnumerable<ComparingContext> contexts)
        {
            string[] texts = new string[ranges.Length];
            for (int j = 0; j < ranges.Length; j++)
            {
                SourceRange range = ranges[j];
                ComparingContext context = GetAppropriateContext(Contexts, range);
                if (context != null &&
                    !context._ActualRange.IsEmpty && !string.IsNullOrEmpty(context._ActualCode))
                {
                    texts[j] = AdvisingHelper.ExtractString(context._ActualRange.Start, context._ActualCode, range);
                }
            }
            return texts;
        }

        /// <summary>
        /// With a context given, returns the buffer of its second node; with no contexts, the
        /// active document; otherwise the first non-null buffer among the contexts' second nodes,
        /// or null.
        /// </summary>
        private ITextBuffer GetTextBuffer(ComparingContext context = null)
        {
            if (context != null)
            {
                return AdvisingHelper.GetTextBuffer(context._SecondNode);
            }
            if (Contexts == null)
            {
                return CodeRush.Documents.Active as ITextBuffer;
            }
            foreach (ComparingContext currentContext in Contexts)
            {
                if (currentContext != null)
                {
                    ITextBuffer buffer = AdvisingHelper.GetTextBuffer(currentContext._SecondNode);
                    if (buffer != null)
                    {
                        return buffer;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs only when ranges and hashes already exist. For each range inside a context, a
        /// mismatch between the stored hash and the hash of the text now at that range means the
        /// text has moved. The range is then searched for again, using the stored string, within
        /// the context's actual start-to-end span.
        /// </summary>
        private void UpdateBindingRangesIfNeed(FeatureAdvice advice)
        {
            if (advice == null 
                || advice.BindingRanges == null 
                || advice.BindingHash == null)
            {
                return;
            }
            for (int j = 0; j < advice.BindingRanges.Length; j++)
            {
                SourceRange range = advice.BindingRanges[j];
                ComparingContext context = GetAppropriateContext(Contexts, range);
                if (context != null)
                {
                    ITextBuffer textBuffer = GetTextBuffer(context);
                    if (textBuffer != null &&
                        advice.BindingHash[j] != AdvisingHelper.GetUserCodeBindingHash(range, textBuffer))
                    {
                        SourceRange actualRange = new SourceRange(context._ActualStart.Point, context._ActualEnd.Point);
                        advice.BindingRanges[j] = AdvisingHelper.FindUserCodeRange(actualRange, advice.BindingStrings[j], textBuffer);
                    }
                }
            }
        }

        /// <summary>
        /// Plain elements add their full text and range. Excluded block elements add their header
        /// and footer ranges, dropping empty or point ranges, and add their outline code. Other
        /// block elements add the ranges left after cutting out the excluded children, and add
        /// their code after a line break.
        /// </summary>
        public void InitializeUserCodeBinding(List<IElement> elements, List<IElement> exElements, FeatureAdvice advice)
        {
            string code = string.Empty;
            List<SourceRange> buffRanges = new List<SourceRange>();
            foreach (LanguageElement element in elements)
            {
                if (!IsValidBlockElement(element))
                {
                    code += GetCode(element, null);
                    buffRanges.Add(element.Range);
                }
                else
                {
                    if (exElements.Contains(element))
                    {
                        SourceRange startRange;
                        SourceRange endRange;
                        GetBoundaryRanges(element as DelimiterCapableBlock, out startRange, out endRange);
                        if (!startRange.IsEmpty && !startRange.IsPoint)
                        {
                            buffRanges.Add(startRange);
                        }
                        if (!endRange.IsEmpty && !endRange.IsPoint)
                        {
                            buffRanges.Add(endRange);
                        }
                        code += GetCode(element, exElements);
                    }
                    else
                    {
                        List<SourceRange> ranges = GetRangesWithoutExcluded(element, exElements);
                        buffRanges.AddRange(ranges);
                        code = code + "\r\n" + GetCode(element, exElements);
                    }
                }
            }
            // Trimming removes surrounding whitespace, including the line break placed before the
            // first block's code.
            advice.UserElementCode = code.Trim(new char[] { '\r', '\n', '\t', ' ' });
            advice.BindingRanges = buffRanges.ToArray();

            // During a rule check the strings come from the contexts' stored code, and ranges are
            // relocated when the buffer no longer matches. Outside a check the strings are read
            // straight from a buffer and no relocation is tried.
            if (Contexts != null)
            {
                advice.BindingStrings = GetBindingCode(advice.BindingRanges, Contexts);
                advice.BindingHash = AdvisingHelper.GetUserCodeBindingHash(advice.BindingStrings);
                UpdateBindingRangesIfNeed(advice);
            }
            else
            {
                advice.BindingStrings = GetBindingCode(advice.BindingRanges, GetTextBuffer());
                advice.BindingHash = AdvisingHelper.GetUserCodeBindingHash(advice.BindingStrings);
            }
        }

    }
}
