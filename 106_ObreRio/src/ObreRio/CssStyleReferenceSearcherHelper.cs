/*
 * Finds the CSS style named at the caret and collects the source ranges of its declarations and of
 * the HTML attributes that use it. The caret element is either a CSS selector or an HTML
 * attribute. Each is turned into a private StyleInfo that holds a class name or id, the tag name
 * tied to it, and its project and file. StyleInfo asks the project for matching declarations,
 * either qualified by that tag name or with an empty one (universal). The availability checks run
 * the same lookup to decide whether a search may start, and they flag declarations outside the
 * project. The range getters add declaration name ranges first, then reference ranges found
 * through each declaration, skipping repeats and, unless asked, files the project cannot find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using EnvDTE;
using System.IO;
using DevExpress.ZenmeRix.Parser;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.Common;

namespace ObreRio
{
    //DOC: Use helper static class to find CSS style references
    public static class CssStyleReferenceSearcherHelper
    {
        /// <summary>
        /// Builds the lookup key for an attribute: value is either the whole attribute value or the
        /// single class under the caret in a multi-class attribute. Returns null for a null
        /// attribute or an empty value, so no search is made.
        /// </summary>
        private static StyleInfo GetStyleInfo(HtmlAttribute attribute, string value)
        {
            if (attribute == null || string.IsNullOrEmpty(value))
                return null;

            StyleInfo result = new StyleInfo(value);
            // The ancestor is the tag of the element that owns the attribute; a qualified search
            // uses it to narrow the matches.
            result.AncestorName = attribute.Parent != null ? attribute.Parent.Name : string.Empty;
            // The comparison ignores case, so "ID" also selects id mode. Every other attribute
            // name, not just "class", is searched as a class name.
            result.Mode = string.Compare(attribute.Name, "id", true) == 0 ?
                CssStyleFindingMode.Id : CssStyleFindingMode.ClassName;
            result.Project = attribute.Project;
            result.File = attribute.FileNode;
            return result;
        }

        /// <summary>
        /// Walks the selector chain through ChildSelector and returns the first part of the
        /// requested type. It returns an empty string when the chain ends without a match, because
        /// the recursion stops at the null check.
        /// </summary>
        private static string GetSelectorNameWithSpecificType(ICssSelector selector, CssSelectorType selectorType)
        {
            if (selector == null)
                return string.Empty;

            // For div.name, asking for ClassName gets the class half and asking for Element gets
            // the tag half. An Id request skips this part and goes on down the chain.
            if (selector.SelectorType == selectorType)
                return selector.Name;
            // A tag with a class (div.name) is one selector, which holds both names.
            if (selector.SelectorType == CssSelectorType.TagAndClass && selectorType != CssSelectorType.Id)
                return selectorType == CssSelectorType.ClassName ? LiteModelUtils.GetCssClassSelectorName(selector) : LiteModelUtils.GetCssNameSelectorName(selector);

            return GetSelectorNameWithSpecificType(selector.ChildSelector, selectorType);
        }

        /// <summary>
        /// Used as the ancestor tag name for qualified searches started from a selector.
        /// </summary>
        private static string GetSelectorAncestorName(ICssSelector selector)
        {
            return GetSelectorNameWithSpecificType(selector, CssSelectorType.Element);
        }

        private static string GetSelectorId(ICssSelector selector)
        {
            return GetSelectorNameWithSpecificType(selector, CssSelectorType.Id);
        }

        private static string GetSelectorName(ICssSelector selector)
        {
            return GetSelectorNameWithSpecificType(selector, CssSelectorType.ClassName);
        }

        /// <summary>
        /// Climbs Parent links while they are CssSelector objects and returns the outermost one. A
        /// non-null input always yields a non-null result, at worst the input itself.
        /// </summary>
        private static CssSelector GetTopSelector(CssSelector selector)
        {
            if (selector == null)
                return null;

            for (CssSelector temp = selector.Parent as CssSelector; temp != null; temp = temp.Parent as CssSelector)
                selector = temp;

            return selector;
        }

        /// <summary>
        /// Turns a selector into a lookup key. The class name comes first; an id is used only when
        /// the selector chain has no class. Example: for ".box" the key is "box" in ClassName mode,
        /// and for "#main" the key is "main" in Id mode.
        /// </summary>
        private static StyleInfo GetStyleInfo(CssSelector selector)
        {
            if (selector == null)
                return null;

            // Names are read from the outermost selector, so the key is the same wherever in a
            // compound selector the caret sits.
            CssSelector topSelector = GetTopSelector(selector);
            if (topSelector == null)
                return null;

            StyleInfo result = new StyleInfo(GetSelectorName(topSelector));
            result.Mode = CssStyleFindingMode.ClassName;
            result.AncestorName = GetSelectorAncestorName(topSelector);

            if (string.IsNullOrEmpty(result.StyleIdentifier))
            {
                // The id fallback reads from the selector passed in, not from the top selector, so
                // it searches only that part and its children.
                result.StyleIdentifier = GetSelectorId(selector);
                result.Mode = CssStyleFindingMode.Id;
            }

            // Project and file come from the selector at the caret; the project is later used to
            // tell in-project files from outside ones.
            result.Project = selector.Project;
            result.File = selector.FileNode;

            return result;
        }

        /// <summary>
        /// Returns null for an empty value. Split keeps empty entries, so runs of whitespace or a
        /// trailing space add empty strings to the array.
        /// </summary>
        private static string[] GetAttributeClasses(string attributeValue)
        {
            if (string.IsNullOrEmpty(attributeValue))
                return null;

            return attributeValue.Split(' ', '\t', '\r', '\n');
        }

        /// <summary>
        /// Because empty entries are kept, a value such as "a " splits into two entries and counts
        /// as multi-class here.
        /// </summary>
        private static bool IsMultiClassesAttribute(IHtmlAttribute attribute)
        {
            if (attribute == null)
                return false;

            string[] classes = GetAttributeClasses(attribute.Value);

            //we need only "multiclasses attributes"
            return ((classes != null) && (classes.Length > 1));
        }

        /// <summary>
        /// Maps a range measured inside the attribute value text onto the document, starting from
        /// point, the start of the value range. The range's line minus one becomes the line delta,
        /// so a range on the value's first line gives a delta of zero.
        /// </summary>
        private static SourceRange AddRangeToPoint(SourcePoint point, SourceRange range)
        {
            int startLineIndex = range.Start.Line - 1;
            int endLineIndex = range.End.Line - 1;
            // Only on the value's first line is one taken off the offset before it is added to
            // point; ranges on later lines pass their offset as is.
            int startOffset = range.Start.Offset - ((startLineIndex == 0) ? 1 : 0);
            int endOffset = range.End.Offset - ((endLineIndex == 0) ? 1 : 0);
            return new SourceRange(
                point.OffsetPoint(startLineIndex, startOffset),
                point.OffsetPoint(endLineIndex, endOffset));
        }

        /// <summary>
        /// Returns the document ranges of every class in the attribute value that equals name
        /// exactly. It returns null for a null attribute, an empty name or an empty value, and an
        /// empty collection when nothing matches.
        /// </summary>
        private static SourceRangeCollection GetClassValueRanges(IHtmlAttribute attribute, string name)
        {
            if ((attribute == null) || string.IsNullOrEmpty(name))
                return null;

            string value = attribute.Value;
            if (string.IsNullOrEmpty(value))
                return null;

            string[] classes = GetAttributeClasses(value);
            if ((classes == null) || (classes.Length == 0))
                return null;

            SourcePoint valueRangeStart = (SourcePoint)attribute.ValueRange.Start;
            SourceRangeCollection result = new SourceRangeCollection();
            int startSearching = 0;
            foreach (string className in classes)
            {
                // Searching starts after the previous class, so repeated or overlapping names are
                // found in place. Example: in "a ab a", the first "a" is at 0 (next search from
                // 1), "ab" at 2 (next from 4), and the last "a" at 5. Name "a" therefore gets the
                // ranges at 0 and 5.
                int currentStartPos = value.IndexOf(className, startSearching);
                // The end position is inclusive, so a one-character class has equal start and end;
                // the range ends after it.
                int currentEndPos = currentStartPos + className.Length - 1;
                SourceRange range = CodeRush.StrUtil.ToSourceRange(value, currentStartPos, currentEndPos + 1);

                range = AddRangeToPoint(valueRangeStart, range);
                // The comparison is exact and case-sensitive. Ranges are still computed for
                // non-matching classes, because each one moves the search start forward.
                if (className == name)
                    result.Add(range);
                // This holds the index one past the last character of the previous class.
                startSearching = currentEndPos + 1;
            }

            return result;
        }

        /// <summary>
        /// Finds the name range used for highlighting. In Id mode it looks for the first id part,
        /// and in class mode for the first class or tag-with-class part. It returns
        /// SourceRange.Empty when the chain has no such part.
        /// </summary>
        private static SourceRange GetSelectorNameRange(ICssSelector selector, CssStyleFindingMode mode)
        {
            if (selector == null)
                return SourceRange.Empty;

            // The part the style is found by: its class, or its id where it has no class.
            if (mode == CssStyleFindingMode.Id ? selector.SelectorType == CssSelectorType.Id : (selector.SelectorType == CssSelectorType.ClassName || selector.SelectorType == CssSelectorType.TagAndClass))
                return (SourceRange)selector.FirstNameRange;

            return GetSelectorNameRange(selector.ChildSelector, mode);
        }

        /// <summary>
        /// Adds one found range and records the element it came from. The reference is recorded
        /// only when the range is accepted, so filtered or repeated ranges do not add elements.
        /// </summary>
        private static void AddRangeIfNeeded(FileSourceRangeCollection ranges, IElementCollection references, IElement element,
            FileSourceRange range, IProjectElement project, bool searchInOutsideProjectStyles)
        {
            if ((ranges == null) || (range == null) || (project == null))
                return;

            //don't add same ranges twice
            if (ranges.IndexOf(range) >= 0)
                return;

            //filter found ranges by file
            if (!searchInOutsideProjectStyles && IsOutsideProjectFile(project, range.File))
                return;

            // A null references collection is allowed; then only ranges are gathered.
            if ((references != null) && (!references.Contains(element)))
                references.Add(element);

            ranges.Add(range);
        }

        /// <summary>
        /// Adds the name range of each declaration that is a CSS selector; other element kinds are
        /// skipped. Each selector goes into references before AddRangeIfNeeded runs, so it is
        /// listed even when its file is outside the project and its range is dropped.
        /// </summary>
        private static FileSourceRangeCollection AddDeclarationRanges(FileSourceRangeCollection ranges, IElementCollection declarations, 
            IElementCollection references, CssStyleFindingMode mode, IProjectElement project, bool searchInOutsideProjectStyles)
        {
            if ((ranges == null) || (declarations == null) || (project == null))
                return ranges;

            foreach (IElement element in declarations)
            {
                ICssSelector selector = element as ICssSelector;
                if (selector != null)
                {
                    if ((references != null) && (!references.Contains(selector)))
                        references.Add(selector);

                    // The range covers only the class or id part chosen by mode, not the whole
                    // selector text.
                    AddRangeIfNeeded(ranges, references, selector, new FileSourceRange(selector.FirstFile as SourceFile,
                        GetSelectorNameRange(selector, mode)), project, searchInOutsideProjectStyles);
                }
            }

            return ranges;
        }

        /// <summary>
        /// Gathers the references of every declaration into one collection. It returns null for no
        /// declarations and an empty collection when none have references. Duplicates across
        /// declarations are kept here and removed later by range.
        /// </summary>
        private static IElementCollection GetReferences(IElementCollection declarations)
        {
            if ((declarations == null) || (declarations.Count == 0))
                return null;

            IElementCollection result = new IElementCollection();
            foreach (IElement declaration in declarations)
            {
                if (declaration != null)
                {
                    IElementCollection temp = declaration.FindAllReferences();
                    if ((temp != null) && (temp.Count > 0))
                        result.AddRange(temp);
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the HTML attribute references of the style; other reference kinds are ignored.
        /// styleName is the lookup key, so for an id search it is compared with id attribute
        /// values.
        /// </summary>
        private static void AddReferenceRanges(FileSourceRangeCollection ranges, IElementCollection declarations, IElementCollection references,
            string styleName, IProjectElement project, bool searchInOutsideProjectStyle)
        {
            if ((ranges == null) || (declarations == null) || string.IsNullOrEmpty(styleName) || (project == null))
                return;

            // References are found through the declarations, so an attribute is only found if it
            // links to one of the style's declarations.
            IElementCollection allReferences = GetReferences(declarations);
            if ((allReferences == null) || (allReferences.Count == 0))
                return;

            foreach (IElement reference in allReferences)
            {
                IHtmlAttribute attribute = reference as IHtmlAttribute;
                if (attribute != null)
                {
                    // For an attribute holding several classes, only the parts matching the style
                    // name are highlighted. A single-value attribute that names the style is highlighted
                    // over its whole value range (a selector's references also hold the attributes its
                    // other parts match, as the id of div#main .box).
                    if (IsMultiClassesAttribute(attribute))
                    {
                        SourceRangeCollection classRanges = GetClassValueRanges(attribute, styleName);
                        if ((classRanges != null) && (classRanges.Count > 0))
                        {
                            foreach (SourceRange range in classRanges)
                                AddRangeIfNeeded(ranges, references, attribute, new FileSourceRange(attribute.FirstFile as SourceFile,
                                    range), project, searchInOutsideProjectStyle);
                        }
                    }
                    else if (attribute.Value == styleName)
                        AddRangeIfNeeded(ranges, references, attribute, new FileSourceRange(attribute.FirstFile as SourceFile,
                            attribute.ValueRange.ToSourceRange()), project, searchInOutsideProjectStyle);
                }
            }
        }
        
        /// <summary>
        /// Returns null for a null selector. For any other selector it always returns a collection,
        /// possibly empty.
        /// </summary>
        private static FileSourceRangeCollection GetRangesForSelector(IElementCollection references, CssSelector selector, 
            CssStyleSearchingMode mode, bool searchInOutsideProjectStyles)
        {
            if (selector == null)
                return null;

            return GetRanges(references, GetStyleInfo(selector), mode, searchInOutsideProjectStyles);
        }
        
        /// <summary>
        /// For a multi-class attribute only the class under the caret is searched. When the caret
        /// is not on a class, for example on whitespace, the value is empty and null is returned.
        /// </summary>
        private static FileSourceRangeCollection GetRangesForAttribute(IElementCollection references, HtmlAttribute attribute, SourcePoint caret,
            CssStyleSearchingMode mode, bool searchInOutsideProjectStyles)
        {
            if (attribute == null)
                return null;

            SourceRange valueRange;
            string attributeValue = string.Empty;
            if (IsMultiClassesAttribute(attribute))
                GetAttributeValueAndRange(attribute, caret, out attributeValue, out valueRange);
            else
                attributeValue = attribute.Value;
            
            if (string.IsNullOrEmpty(attributeValue))
                return null;

            return GetRanges(references, GetStyleInfo(attribute, attributeValue), mode, searchInOutsideProjectStyles);
        }

        /// <summary>
        /// Returns an empty collection, not null, when there is no key or no declaration is found.
        /// Callers can therefore tell "nothing found" apart from the null given for unsupported
        /// elements.
        /// </summary>
        private static FileSourceRangeCollection GetRanges(IElementCollection references, StyleInfo styleInfo, CssStyleSearchingMode mode,
            bool searchInOutsideProjectStyles)
        {
            FileSourceRangeCollection result = new FileSourceRangeCollection();
            if (styleInfo == null)
                return result;
            
            IElementCollection declarations = null;
            // Any mode other than the two known ones leaves declarations null, which gives an
            // empty result.
            switch (mode)
            {
                case CssStyleSearchingMode.Qualified:
                    declarations = styleInfo.FindStylesQualified();
                    break;
                case CssStyleSearchingMode.Universal:
                    declarations = styleInfo.FindStylesUniversal();
                    break;
                default:
                    break;
            }
            
            if ((declarations == null) || (declarations.Count == 0))
                return result;

            IProjectElement project = styleInfo.Project;
            // Declaration ranges are added before reference ranges, so they come first in the
            // result and a range found both ways is kept as a declaration.
            AddDeclarationRanges(result, declarations, references, styleInfo.Mode, project, searchInOutsideProjectStyles);
            AddReferenceRanges(result, declarations, references, styleInfo.StyleIdentifier, project, searchInOutsideProjectStyles);

            return result;
        }

        /// <summary>
        /// Dispatches on the element kind at the caret; elements other than selectors and
        /// attributes give null.
        /// </summary>
        private static FileSourceRangeCollection GetRanges(IElementCollection references, LanguageElement element,
            SourcePoint caret, CssStyleSearchingMode mode, bool searchInOutsideProjectStyles)
        {
            CssSelector selector = element as CssSelector;
            if (selector != null)
                return GetRangesForSelector(references, selector, mode, searchInOutsideProjectStyles);

            HtmlAttribute attribute = element as HtmlAttribute;
            if (attribute != null)
                return GetRangesForAttribute(references, attribute, caret, mode, searchInOutsideProjectStyles);

            return null;
        }

        /// <summary>
        /// A file counts as outside when the project has no disk file for it. A null project or
        /// file counts as inside, so it is never filtered out.
        /// </summary>
        private static bool IsOutsideProjectFile(IProjectElement project, ISourceFile file)
        {
            if ((project == null) || (file == null))
                return false;

            return project.FindDiskFile(file) == null;
        }

        /// <summary>
        /// True as soon as one declaration's first file is outside the project; null entries are
        /// skipped.
        /// </summary>
        private static bool HasOutsideProjectStyles(IProjectElement project, IElementCollection styles)
        {
            if ((project == null) || (styles == null) || (styles.Count == 0))
                return false;

            foreach (IElement style in styles)
                if ((style != null) && (IsOutsideProjectFile(project, style.FirstFile)))
                    return true;

            return false;
        }

        /// <summary>
        /// Finds the class in a multi-class attribute whose document range contains the caret. It
        /// uses the same position walk as GetClassValueRanges but stops at the first hit. Both
        /// outputs stay empty for an empty caret, an empty value or a caret that lies on no class.
        /// </summary>
        private static void GetAttributeValueAndRange(HtmlAttribute attribute, SourcePoint caret, out string value, out SourceRange valueRange)
        {
            value = string.Empty;
            valueRange = SourceRange.Empty;
            if ((attribute == null) || caret.IsEmpty)
                return;

            string attributeValue = attribute.Value;
            if (string.IsNullOrEmpty(attributeValue))
                return;

            string[] classes = GetAttributeClasses(attributeValue);
            if ((classes == null) || (classes.Length == 0))
                return;

            SourcePoint valueRangeStart = attribute.ValueRange.Start;
            int startSearching = 0;
            foreach (string className in classes)
            {
                int currentStartPos = attributeValue.IndexOf(className, startSearching);
                int currentEndPos = currentStartPos + className.Length - 1;
                SourceRange range = CodeRush.StrUtil.ToSourceRange(attributeValue, currentStartPos, currentEndPos + 1);

                range = AddRangeToPoint(valueRangeStart, range);
                // A caret on whitespace between classes matches no range, so no class is chosen.
                if (range.Contains(caret))
                {
                    value = className;
                    valueRange = range;
                    return;
                }
                startSearching = currentEndPos + 1;
            }
        }

        /// <summary>
        /// Runs the same declaration lookup as the range getters to decide whether a search can
        /// start. It returns false when nothing is found.
        /// </summary>
        private static bool IsValidStyle(CheckSearchAvailabilityEventArgs ea, StyleInfo styleInfo, CssStyleSearchingMode mode)
        {
            if ((ea == null) || (styleInfo == null))
                return false;

            // The collection made here is replaced in both known modes; only another mode keeps
            // it, and its zero count returns false.
            IElementCollection declarations = new IElementCollection();
            switch (mode)
            {
                case CssStyleSearchingMode.Qualified:
                    declarations = styleInfo.FindStylesQualified();
                    break;
                case CssStyleSearchingMode.Universal:
                    declarations = styleInfo.FindStylesUniversal();
                    break;
            }
            
            if ((declarations == null) || (declarations.Count == 0))
                return false;

            // Side effect on the event args: they report whether any found declaration lies
            // outside the project. This happens only when the search is available.
            ea.HasOutsideProjectFiles = HasOutsideProjectStyles(styleInfo.Project, declarations);
            
            return true;
        }

        /// <summary>
        /// The value range is the whole attribute value, or just the class under the caret for a
        /// multi-class attribute. The current selection must lie inside it, otherwise the search is
        /// not offered.
        /// </summary>
        private static bool IsAvailableForAttribute(CheckSearchAvailabilityEventArgs ea, HtmlAttribute attribute, CssStyleSearchingMode mode)
        {
            if ((ea == null) || (attribute == null))
                return false;

            string value;
            SourceRange valueRange;
            if (IsMultiClassesAttribute(attribute))
                GetAttributeValueAndRange(attribute, ea.Caret, out value, out valueRange);
            else
            {
                value = attribute.Value;
                valueRange = attribute.ValueRange;
            }

            if (string.IsNullOrEmpty(value) || valueRange.IsEmpty)
                return false;

            if (!ea.RangeContainsSelection(valueRange))
                return false;

            return IsValidStyle(ea, GetStyleInfo(attribute, value), mode);
        }

        /// <summary>
        /// Only the selector part at the caret is checked: it must be a class, id or tag-with-class
        /// part, and its name range must hold the selection. Tag-only parts and other kinds are
        /// refused.
        /// </summary>
        private static bool IsAvailableForSelector(CheckSearchAvailabilityEventArgs ea, CssSelector selector, CssStyleSearchingMode mode)
        {
            if ((ea == null) || (selector == null))
                return false;

            if ((selector.SelectorType != CssSelectorType.ClassName) && (selector.SelectorType != CssSelectorType.Id) && (selector.SelectorType != CssSelectorType.TagAndClass))
                return false;

            if (!ea.NameRangeContainsSelection(selector))
                return false;

            // The key is still built from the outermost selector, so the style checked can differ
            // from the part under the caret.
            return IsValidStyle(ea, GetStyleInfo(selector), mode);
        }

        /// <summary>
        /// Dispatches on the caret element like GetRanges. A missing element or any element kind
        /// other than a selector or attribute is refused.
        /// </summary>
        private static bool IsAvailable(CheckSearchAvailabilityEventArgs ea, CssStyleSearchingMode mode)
        {
            if (ea == null)
                return false;

            LanguageElement element = ea.Element;
            if (element == null)
                return false;

            CssSelector selector = element as CssSelector;
            if (selector != null)
                return IsAvailableForSelector(ea, selector, mode);

            HtmlAttribute attribute = element as HtmlAttribute;
            return ((attribute != null) && IsAvailableForAttribute(ea, attribute, mode));
        }

        /// <summary>
        /// The qualified check limits declarations to the ancestor tag name taken from the caret
        /// element.
        /// </summary>
        public static bool IsAvailableQualified(CheckSearchAvailabilityEventArgs ea)
        {
            return IsAvailable(ea, CssStyleSearchingMode.Qualified);
        }

        /// <summary>
        /// The universal check passes an empty ancestor name instead of the stored one.
        /// </summary>
        public static bool IsAvailableUniveral(CheckSearchAvailabilityEventArgs ea)
        {
            return IsAvailable(ea, CssStyleSearchingMode.Universal);
        }

        /// <summary>
        /// Fills references as a side effect when it is not null. Returns null for unsupported
        /// elements, and otherwise a collection that may be empty.
        /// </summary>
        public static FileSourceRangeCollection GetQualifiedRanges(IElementCollection references, LanguageElement element, SourcePoint caret,
            bool searchInOutsideProjectStyles)
        {
            return GetRanges(references, element, caret, CssStyleSearchingMode.Qualified, searchInOutsideProjectStyles);
        }

        public static FileSourceRangeCollection GetUniversalRanges(IElementCollection references, LanguageElement element, SourcePoint caret,
            bool searchInOutsideProjectStyles)
        {
            return GetRanges(references, element, caret, CssStyleSearchingMode.Universal, searchInOutsideProjectStyles);
        }

        /// <summary>
        /// Gives the range to select for the caret element: a selector's class or id name part, an
        /// attribute's whole value, or the class under the caret. It returns SourceRange.Empty when
        /// none applies.
        /// </summary>
        public static SourceRange GetRangeToSelect(LanguageElement element, SourcePoint caret)
        {
            CssSelector selector = element as CssSelector;
            // GetStyleInfo never returns null for a non-null selector, so Mode can be read
            // directly. The mode decides whether the class part or the id part is selected.
            if (selector != null)
                return GetSelectorNameRange(selector, GetStyleInfo(selector).Mode);

            HtmlAttribute attribute = element as HtmlAttribute;
            if (attribute != null)
            {
                string temp = string.Empty;
                SourceRange valueRange;
                // The same class-under-caret rule as the availability check, so the selected range
                // matches the range that allowed the search.
                if (IsMultiClassesAttribute(attribute))
                    GetAttributeValueAndRange(attribute, caret, out temp, out valueRange);
                else
                {
                    temp = attribute.Value;
                    valueRange = attribute.ValueRange;
                }

                if (string.IsNullOrEmpty(temp) || valueRange.IsEmpty)
                    return SourceRange.Empty;

                return valueRange;
            }

            return SourceRange.Empty;
        }

        //DOC: Use enum to simplify string parameter in helper methods
        private enum CssStyleSearchingMode
        {
            /// <summary>
            /// Qualified passes the stored ancestor tag name to the project search; Universal
            /// passes an empty one.
            /// </summary>
            Qualified,
            Universal
        }

        //DOC: Use class to simplify string parameter in helper methods
        private class StyleInfo
        {
            /// <summary>
            /// Lookup key for a style search, filled in by the GetStyleInfo overloads before
            /// FindStyles is called. Project and file are passed to the project's style search, and
            /// project also drives the outside-file checks.
            /// </summary>
            private IProjectElement _Project;
            private ISourceFile _File;
            private string _StyleIdentifier;
            private string _AncestorName;
            private CssStyleFindingMode _Mode;

            public StyleInfo() : this(string.Empty)
            {
            }

            public StyleInfo(string styleIdentifier)
            {
                _StyleIdentifier = styleIdentifier;
            }

            /// <summary>
            /// Returns null when there is no project or no identifier. Otherwise it asks the
            /// project for styles by id or by class name, depending on the mode, within the given
            /// file context and ancestor name.
            /// </summary>
            public IElementCollection FindStyles(string ancestorName)
            {
                if ((_Project == null) || (string.IsNullOrEmpty(_StyleIdentifier)))
                    return null;

                switch (_Mode)
                {
                    case CssStyleFindingMode.Id:
                        return _Project.FindCssStylesById(_File, _StyleIdentifier, ancestorName);
                    case CssStyleFindingMode.ClassName:
                        return _Project.FindCssStylesByClassName(_File, _StyleIdentifier, ancestorName);
                    default:
                        break;
                }

                return null;
            }

            //DOC: Use specific ancestor name to search necessary style
            public IElementCollection FindStylesQualified()
            {
                return FindStyles(_AncestorName);
            }

            //DOC: Use empty ancestor anem to find another styles
            public IElementCollection FindStylesUniversal()
            {
                return FindStyles(string.Empty);
            }

            public IProjectElement Project
            {
                get
                {
                    return _Project;
                }
                set
                {
                    _Project = value;
                }
            }

            public ISourceFile File
            {
                get
                {
                    return _File;
                }
                set
                {
                    _File = value;
                }
            }

            public string StyleIdentifier
            {
                get
                {
                    return _StyleIdentifier;
                }
                set
                {
                    _StyleIdentifier = value;
                }
            }

            public string AncestorName
            {
                get
                {
                    return _AncestorName;
                }
                set
                {
                    _AncestorName = value;
                }
            }

            public CssStyleFindingMode Mode
            {
                get
                {
                    return _Mode;
                }
                set
                {
                    _Mode = value;
                }
            }
        }
    }
}
