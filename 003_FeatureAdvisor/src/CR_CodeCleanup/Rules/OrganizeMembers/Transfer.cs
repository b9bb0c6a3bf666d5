/*
 * Bundles the pieces of one move of a language element: the element to cut, a preprocessor
 * directive to leave behind, the target element and the position relative to it, along with
 * formatting tokens and a list of FullDirective values. The constructors chain into the
 * four-argument one, which sets every property except Tokens and EmptyFulls.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

namespace CR_CodeCleanup.Rules.OrganizeMembers
{
    internal class Transfer
    {
        public PreprocessorDirective ElementToLeave { get; internal set; }
        public LanguageElement ElementToCut { get; internal set; }
        public LanguageElement ToElement { get; internal set; }
        public PositionTo ToPosition { get; internal set; }

        public List<FullDirective> EmptyFulls { get; private set; }
        public FormattingElements Tokens { get; internal set; }

        /// <summary>
        /// Chains with both elements null, so ToElement is null and ToPosition is Before.
        /// </summary>
        public Transfer() : this(null, null)
        { }

        /// <summary>
        /// No target is given here, so ToElement stays null and ToPosition defaults to Before until
        /// set later.
        /// </summary>
        public Transfer(PreprocessorDirective elementToLeave, LanguageElement elementToCut) : this(null, PositionTo.Before, elementToLeave, elementToCut)
        { }

        public Transfer(LanguageElement toElement, PositionTo toPosition, PreprocessorDirective elementToLeave, LanguageElement elementToCut)
        {
            this.ElementToLeave = elementToLeave;
            this.ElementToCut = elementToCut;
            this.ToElement = toElement;
            this.ToPosition = toPosition;
        }

        /// <summary>
        /// EmptyFulls stays null until the first call, so readers must check for null; duplicates
        /// are not filtered.
        /// </summary>
        public void AddEmptyFull(FullDirective full)
        {
            if (this.EmptyFulls == null)
            {
                this.EmptyFulls = new List<FullDirective>();
            }
            this.EmptyFulls.Add(full);
        }
    }
}
