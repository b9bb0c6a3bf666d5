/*
 * Models a template parameter as a type parameter with an optional default-value expression.
 * Construction, cloning, replacement and reading all set the default value through
 * SetDefauleValue, which makes this element its parent. The default value always comes after the
 * base data: it is visited after the base visit, yielded after the base children, and written and
 * read after the base fields.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    abstract class LiteTemplateParameterElement : LiteTypeParameterElement, ITemplateParameter
    {
        private LiteExpression _DefaultValue;
        protected LiteTemplateParameterElement()
            : base()
        { }
        public LiteTemplateParameterElement(string name, LiteExpression defaultValue)
            : base(name)
        {
            SetDefauleValue(defaultValue);
        }
        /// <summary>
        /// Accepts null, which clears the default value and skips the parent assignment.
        /// </summary>
        protected void SetDefauleValue(LiteExpression value)
        {
            _DefaultValue = value;
            if (_DefaultValue == null)
                return;
            _DefaultValue.SetParent(this);
        }
        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
            if (_DefaultValue != null)
                visitor.Visit(_DefaultValue);
        }
        #region Overriden LiteElement Methods
        /// <summary>
        /// Lets the iterator in GetAllChildren reach the base implementation of the same method.
        /// </summary>
        IEnumerable<IElement> GetBaseAllChildren()
        {
            return base.GetAllChildren();
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement element in GetBaseAllChildren())
                yield return element;
            if (_DefaultValue != null)
                yield return _DefaultValue;
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // Base data is copied for any source, but the default value is copied only when the
            // source is also a template parameter. A source without a default value leaves this
            // element's current default untouched.
            if (!(source is LiteTemplateParameterElement))
                return;
            LiteTemplateParameterElement sourceObj = (LiteTemplateParameterElement)source;
            if (sourceObj._DefaultValue != null)
                SetDefauleValue(sourceObj._DefaultValue.Clone(options) as LiteExpression);
        }
        ///<summary>Replaces one child element with another.</summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // When the replaced child is the default value, a new element that is not a
            // LiteExpression leaves the default null.
            if (_DefaultValue == oldElement)
            {
                SetDefauleValue(newElement as LiteExpression);
                return;
            }
            base.ReplaceChild(oldElement, newElement);
        }
        #endregion
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _DefaultValue);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // Must mirror WriteData: base fields first, then the default value, resolved against
            // this element's first file.
            SetDefauleValue((LiteExpression)Read(reader, FirstFile as SourceFile));
        }
        #region Properties
        public IExpression DefaultValue { get { return _DefaultValue; } }
        public override LanguageElementType ElementType { get { return LanguageElementType.Unknown; } }
        public override int ImageIndex { get { return 0; } }
        #endregion
    }
}
