/*
 * Models a CSS selector that can hold one nested child selector, which forms a chain in which each
 * child's parent is the selector before it. Cloning, child enumeration, visiting, replacing and
 * binary serialization each extend the base behavior and then handle ChildSelector. Only
 * SetChildSelector assigns the child, and it also sets the child's parent link, so Ancestor, which
 * reads Parent, walks back up the chain.
 */
namespace DevExpress.CodeRush.StructuralParser
{
    using System.Collections.Generic;
    using System.IO;

    internal class LiteCssSelector : LiteCssElement, ICssSelector
    {
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            LiteCssSelector liteCssSelector = source as LiteCssSelector;
            if (liteCssSelector == null)
                return;
            // The child is copied rather than shared, and SetChildSelector makes this clone the
            // parent of the copy.
            if (liteCssSelector.ChildSelector != null)
                this.SetChildSelector(liteCssSelector.ChildSelector.Clone() as LiteCssSelector);
            this.SelectorType = liteCssSelector.SelectorType;
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement element in base.GetAllChildren())
                yield return element;
            // The child selector comes after the base children, so enumeration yields it last.
            if (this.ChildSelector != null)
                yield return (IElement)this.ChildSelector;
        }

        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
            if (this.ChildSelector == null)
                return;
            visitor.Visit((IElement)this.ChildSelector);
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Compares by reference. A newElement that is not a LiteCssSelector becomes null, and
            // SetChildSelector ignores null, so the old child stays.
            if (oldElement == this.ChildSelector)
                this.SetChildSelector(newElement as LiteCssSelector);
            else
                base.ReplaceChild(oldElement, newElement);
        }

        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteCssSelector cssSelector = new LiteCssSelector();
            cssSelector.CloneDataFrom((LiteElement)this, options);
            return (LiteElement)cssSelector;
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // Order must mirror WriteData: base data, then the child element, then the selector
            // type byte. A result that is not a LiteCssSelector becomes null and is ignored.
            this.SetChildSelector(LiteElement.Read(reader, this.FirstSourceFile) as LiteCssSelector);
            this.SelectorType = (CssSelectorType)reader.ReadByte();
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            LiteElement.Write(writer, (LiteElement)this.ChildSelector);
            // SelectorType is stored as a single byte, so its values must lie between 0 and 255.
            writer.Write((byte)this.SelectorType);
        }

        public void SetChildSelector(LiteCssSelector childSelector)
        {
            // A null argument returns early and leaves any existing child in place instead of
            // clearing it.
            if (childSelector == null)
                return;
            this.ChildSelector = childSelector;
            childSelector.SetParent((IElement)this);
        }

        public LiteCssSelector Ancestor
        {
            get
            {
                // Null when Parent is not a LiteCssSelector.
                return this.Parent as LiteCssSelector;
            }
        }

        public LiteCssSelector ChildSelector { get; private set; }

        public virtual CssSelectorType SelectorType { get; set; }

        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.CssSelector;
            }
        }

        ICssSelector ICssSelector.Ancestor
        {
            get
            {
                return (ICssSelector)this.Ancestor;
            }
        }

        ICssSelector ICssSelector.ChildSelector
        {
            get
            {
                return (ICssSelector)this.ChildSelector;
            }
        }
    }
}
