/*
 * Holds the Remove Tag plug-in's shared state and, for XAML, the logic that carries attributes
 * from a removed wrapper onto its only child. The strikethrough ranges, the insertion point and
 * the text are written during availability checks and read later by the preview and apply
 * handlers. GetAttributesCodeToMove takes the attributes that the tag options mark for moving,
 * drops those the child already has, renders the rest and finds where on the child they belong.
 * The options are loaded lazily on first access.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Menus;
using System.Text;
using Refactor_Tags;
using System.Linq;
using DevExpress.Refactor.Core.ASP;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Utils;

namespace Refactor_RemoveTag
{
    public partial class RemoveTagPlugIn : StandardPlugIn
    {
        CodeProvider rpRemoveTag;


        SourceRange _StrikethroughStart;
        SourceRange _StrikethroughEnd;

        SourcePoint insertionPoint = SourcePoint.Empty;
        string insertedCode;

        /// <summary>
        /// Filled lazily by Options; FilterMovedAttributes reads this field directly, which works
        /// because GetAttributesCodeToMove has already gone through Options by then.
        /// </summary>
        Refactor_Tags.RefactorTagOptions options;

        #region Constructors
        public RemoveTagPlugIn()
        {
            // Required by DevExpress - Do not remove.
            InitializeComponent();
            LoadUserInterfaceText();
        }

        #endregion
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        private Refactor_Tags.RefactorTagOptions Options
        {
            get
            {
                if (options == null)
                {
                    options = new Refactor_Tags.RefactorTagOptions();
                    options.Load();
                }
                return options;
            }
        }

        private IEnumerable<int> GetStartTagLineNumbers()
        {
            for (int lineNumber = _StrikethroughStart.Start.Line; lineNumber < _StrikethroughStart.End.Line + 1; lineNumber++)
                yield return lineNumber;
        }

        private string GetAttributesCodeToMove(RefactoringEventArgs ea, out SourcePoint insertionPoint)
        {
            insertionPoint = SourcePoint.Empty;

            LanguageElement element = ea.Element;

            // Any element that is null or not XAML gets no attribute move; the tag is only
            // removed.
            if (element == null || ea.ActiveLanguage != "XAML")
                return null;

            HtmlElement htmlElement = TagHelper.GetHtmlElement(element);
            if (htmlElement == null)
                return null;

            // Only an element with exactly one node qualifies, so the moved attributes have a
            // single target.
            if (htmlElement.NodeCount != 1)
                return null;

            IEnumerable<HtmlAttribute> attributesToMove = TagHelper.GetAttributesToMove(htmlElement, Options);

            var firstChild = htmlElement.GetFirstCodeChild(false) as HtmlElement;
            if (firstChild == null)
                return null;

            attributesToMove = FilterMovedAttributes(attributesToMove, firstChild);

            if (!attributesToMove.Any())
                return null;

            insertionPoint = GetInsertionPoint(firstChild);
            if (insertionPoint.IsEmpty)
                return null;

            StringBuilder builder = new StringBuilder();
            foreach (HtmlAttribute attribute in attributesToMove)
            {
                string code = CodeRush.Language.GenerateElement(attribute);
                // Attributes whose generated code is empty are skipped rather than leaving gaps.
                if (!string.IsNullOrEmpty(code))
                    builder.Append(code);

            }
            string insertText = builder.ToString();
            // A space is appended when the library reports a terminator is needed, so the inserted
            // text is set apart from what follows.
            if (CodeRush.StrUtil.IsEndLineTerminatorNeeded(ea.TextDocument, insertionPoint))
                insertText += " ";

            return insertText;
        }

        /// <summary>
        /// Inserts before the first existing attribute, or right after the element name when there
        /// are none; an empty range returns Empty, which cancels the move.
        /// </summary>
        private SourcePoint GetInsertionPoint(HtmlElement targetElement)
        {
            SourceRange range;
            if (targetElement.Attributes.Count > 0)
            {
                range = targetElement.Attributes[0].Range;
                if (range.IsEmpty)
                    return SourcePoint.Empty;
                return range.Start;
            }

            SourceRange nameRange = targetElement.NameRange;
            if (nameRange.IsEmpty)
                return SourcePoint.Empty;
            return nameRange.End;
        }

        private IEnumerable<HtmlAttribute> FilterMovedAttributes(IEnumerable<HtmlAttribute> attributeToMove, HtmlElement targetElement)
        {
            IEnumerable<HtmlAttribute> existed = targetElement.Attributes.Cast<HtmlAttribute>().Where(x => x != null && TagHelper.IsMovedAttribute(x.Name, options));
            // Names are compared case-insensitively, so an attribute the child already has in any
            // casing is not added again.
            IEnumerable<HtmlAttribute> result = attributeToMove.Where(x => !existed.Any(y => String.Compare(y.Name, x.Name, StringComparison.OrdinalIgnoreCase) == 0));

            // Materializing the result means the later Any check and the enumeration do not run
            // the filter again.
            return result.ToArray();
        }
    }
}
