/*
 * Models a whole CSS style sheet as an ordered collection of top-level CSS elements that is
 * created only when needed. The sheet becomes the parent of every element that is added, cloned in
 * or substituted. Visiting, child enumeration and serialization each extend the base behavior
 * before walking that collection. The collection stays null until AddCssElement, CloneDataFrom or
 * ReadData fills it; meanwhile Accept and GetAllChildren skip it and ReplaceChild defers to the
 * base class.
 */
namespace DevExpress.CodeRush.StructuralParser
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;

    internal class LiteCssStyleSheet : LiteCssElement, ICssStyleSheet
    {
        /// <summary>
        /// Null until the first element arrives; keeps elements in insertion order.
        /// </summary>
        private LiteCssElementCollection _CssElements;

        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
            if (this._CssElements == null)
                return;
            foreach (IElement element in (NodeList)this._CssElements)
                visitor.Visit(element);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement element in base.GetAllChildren())
                yield return element;
            if (this._CssElements != null)
            {
                foreach (IElement element in (NodeList)this._CssElements)
                    yield return element;
            }
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            LiteCssStyleSheet liteCssStyleSheet = source as LiteCssStyleSheet;
            // If the source has no elements, this sheet's collection is left unchanged, which for
            // a new sheet made by Clone means null.
            if (liteCssStyleSheet == null || liteCssStyleSheet._CssElements == null)
                return;
            this._CssElements = new LiteCssElementCollection();
            foreach (LiteElement element in (NodeList)liteCssStyleSheet._CssElements)
            {
                // Each element is copied and given this sheet as parent, so the clone gets its own
                // copy of each element.
                LiteElement clone = element.Clone();
                clone.SetParent((IElement)this);
                this._CssElements.Add((object)clone);
            }
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (this._CssElements == null)
            {
                base.ReplaceChild(oldElement, newElement);
                return;
            }
            // IndexOf searches the collection; -1 means oldElement is not in it, so the base class
            // handles the replacement.
            int index = this._CssElements.IndexOf((object)oldElement);
            if (index > -1)
            {
                // A null newElement is still written to the slot, which leaves null at that index.
                if (newElement != null)
                    newElement.SetParent((IElement)this);
                this._CssElements[index] = (object)newElement;
            }
            else
                base.ReplaceChild(oldElement, newElement);
        }

        public void AddCssElement(LiteCssElement element)
        {
            if (element == null)
                return;
            // The element's parent is set before it is added, and the collection is created on
            // first use.
            element.SetParent((IElement)this);
            if (this._CssElements == null)
                this._CssElements = new LiteCssElementCollection();
            this._CssElements.Add((object)element);
        }

        /// <summary>
        /// EditorBrowsable set to Never hides this overload from IntelliSense in editors that honor
        /// the attribute.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteCssStyleSheet cssStyleSheet = new LiteCssStyleSheet();
            cssStyleSheet.CloneDataFrom((LiteElement)this, options);
            return (LiteElement)cssStyleSheet;
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // ReadElements fills _CssElements through the ref parameter after the base data, which
            // matches the order WriteData uses.
            this.ReadElements<LiteCssElementCollection>(ref this._CssElements, reader, this.FirstSourceFile);
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            LiteElement.Write(writer, (ISerializableCollection)this._CssElements);
        }

        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.CssStyleSheet;
            }
        }

        ICssElementCollection ICssStyleSheet.CssElements
        {
            get
            {
                // Returns null when no element has been added, cloned in or read.
                return (ICssElementCollection)this._CssElements;
            }
        }
    }
}
