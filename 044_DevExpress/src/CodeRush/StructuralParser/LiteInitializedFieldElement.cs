/*
 * Adds an optional initializer expression to a field element. SetExpression stores the expression
 * and makes this field its parent. Cloning, visiting, child enumeration and binary reading and
 * writing each handle the base field data first and the initializer second. ReplaceChild instead
 * checks the initializer first and passes anything else to the base. ReadData must consume data in
 * the same order that WriteData produces it.
 */
using System;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteInitializedFieldElement : LiteFieldElement
    {
        private LiteExpression _Expression;

        public LiteInitializedFieldElement()
        {
        }
        public LiteInitializedFieldElement(string name, LiteTypeReferenceExpression type, LiteExpression expression)
            : base(name, type)
        {
            SetExpression(expression);
        }
        /// <summary>
        /// A null expression is allowed and clears the initializer, and the parent link is skipped
        /// for null.
        /// </summary>
        protected void SetExpression(LiteExpression expression)
        {
            _Expression = expression;
            if (_Expression == null)
                return;
            _Expression.SetParent(this);
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // Base field data is still copied from a source of any other element type; only the
            // initializer step is skipped.
            if (!(source is LiteInitializedFieldElement))
                return;
            LiteInitializedFieldElement sourceField = source as LiteInitializedFieldElement;
            // When the source has no initializer, this element's current expression is left
            // unchanged; through Clone that means null, because the target is a fresh instance.
            if (sourceField._Expression != null)
                SetExpression(sourceField._Expression.Clone(options) as LiteExpression);
        }
        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
            if (_Expression != null)
                visitor.Visit(_Expression);
        }
        protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement childElement in base.GetAllChildren())
            {
                yield return childElement;
            }

            if (_Expression != null)
                yield return (IElement)_Expression;
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Starts from an empty instance so that CloneDataFrom runs the whole chain of base
            // copies plus the initializer.
            LiteInitializedFieldElement clone = new LiteInitializedFieldElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Matches by reference. If the replacement is not a LiteExpression, the cast yields
            // null and the initializer is cleared.
            if (_Expression == oldElement)
                SetExpression(newElement as LiteExpression);
            else
                base.ReplaceChild(oldElement, newElement);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // Read after the base data, matching WriteData; the initializer is read in the context
            // of the element's first file, cast to SourceFile.
            SetExpression((LiteExpression)LiteElement.Read(reader, FirstFile as SourceFile));
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            LiteElement.Write(writer, _Expression);
        }
        public override IExpression Expression
        {
            get { return _Expression; }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.InitializedField; }
        }
    }
}
