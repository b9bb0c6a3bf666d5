/*
 * Represents one member initializer: a name paired with a value expression that is this element's
 * only child. SetValue both stores the value and makes this element its parent, and the
 * constructor, ReadData and ReplaceChild all go through it. The name is written before the value
 * and read back in that order. Resolve defers to the resolver passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    class LiteMemberInitializerExpression : LiteExpression, IMemberInitializerExpression
    {
        string _Name;
        /// <summary>
        /// The only child; it may be null, in which case visiting and child enumeration yield
        /// nothing.
        /// </summary>
        LiteExpression _Value;

        public LiteMemberInitializerExpression()
        {
        }
        public LiteMemberInitializerExpression(string name, LiteExpression value)
        {
            _Name = name;
            SetValue(value);
        }
        /// <summary>
        /// A null value is stored as null and no parent is set.
        /// </summary>
        protected void SetValue(LiteExpression value)
        {
            _Value = value;
            if (_Value == null)
                return;
            _Value.SetParent(this);
        }
        /// <summary>
        /// A null resolver gives null; otherwise the resolver decides the result for this element.
        /// </summary>
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            return resolver.Resolve(this);
        }
        /// <summary>
        /// The replacement is stored through SetValue, which sets its parent, and a newElement that is not a
        /// LiteExpression clears the value to null.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (oldElement == _Value)
                SetValue(newElement as LiteExpression);
        }
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMemberInitializerExpression result = new LiteMemberInitializerExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        /// <summary>
        /// Reads the name and then the value, in WriteData's order; the cast throws if the stored
        /// element is not a LiteExpression.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            _Name = reader.ReadString();
            SetValue((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            writer.Write(_Name);
            LiteElement.Write(writer, _Value);
        }
        /// <summary>
        /// Sets _Value and its parent directly instead of through SetValue; a source with a null
        /// value leaves this element's value as it was.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteMemberInitializerExpression))
                return;
            LiteMemberInitializerExpression sourceInitializer = (LiteMemberInitializerExpression)source;
            if (sourceInitializer.Value != null)
            {
                _Value = sourceInitializer.Value.Clone() as LiteExpression;
                _Value.SetParent(this);
            }
            _Name = sourceInitializer._Name;
        }
        /// <summary>
        /// Visits only the value, and only when both the visitor and the value exist.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if ((visitor != null) && (Value != null))
                visitor.Visit(Value);
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_Value != null)
                yield return _Value;
        }
        #region Properties
        public override string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public IExpression Value
        {
            get { return _Value; }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.MemberInitializerExpression; }
        }
        public override int ImageIndex
        {
            get { return 18; }
        }
        #endregion
    }
}
