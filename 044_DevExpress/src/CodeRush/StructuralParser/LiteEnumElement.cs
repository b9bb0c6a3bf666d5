/*
 * Models one enum member with an optional value expression on top of its base member data.
 * SetValueExpression stores the expression and makes this element its parent. The expression then
 * joins visitor traversal and child enumeration after the base children, is cloned with the
 * element, and is written and read right after the base data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EnvDTE;
using VSLangProj;
namespace DevExpress.CodeRush.StructuralParser {
    [Serializable]
    class LiteEnumElement : LiteMemberElement, IEnumElement {
        public LiteEnumElement() {
        }
        public LiteEnumElement(string name)
            : base(name) {
        }
        public LiteEnumElement(string name, LiteExpression valueExpression)
            : base(name) {
            SetValueExpression(valueExpression);
        }
        protected override void Accept(IElementVisitor visitor) {
            base.Accept(visitor);
            if (_ValueExpression != null)
                visitor.Visit(_ValueExpression);
        }
        IEnumerable<IElement> GetBaseAllChildren() {
            return base.GetAllChildren();
        }
        protected override IEnumerable<IElement> GetAllChildren() {
            foreach (IElement child in GetBaseAllChildren())
                yield return child;

            if (_ValueExpression != null)
                yield return _ValueExpression;
        }
        /// <summary>
        /// A null expression is stored as is and no parent is set, so the element then has no
        /// value.
        /// </summary>
        protected void SetValueExpression(LiteExpression valueExpression) {
            _ValueExpression = valueExpression;
            if (_ValueExpression != null)
                _ValueExpression.SetParent(this);
        }
        /// <summary>
        /// A null source leaves this element unchanged, and a source of another type copies only
        /// base data. The expression is cloned rather than shared, and the clone is parented to
        /// this element; a source without one leaves this element's expression as it was.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteEnumElement))
                return;
            LiteEnumElement liteEnumElement = (LiteEnumElement)source;
            if (liteEnumElement._ValueExpression != null)
                SetValueExpression(liteEnumElement._ValueExpression.Clone(options) as LiteExpression);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteEnumElement result = new LiteEnumElement();
            result.CloneDataFrom(this, options);
            return result;
        }
        /// <summary>
        /// Must read in the order WriteData writes: base data first, then the expression.
        /// </summary>
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            SetValueExpression((LiteExpression)Read(reader, FirstFile as SourceFile));
        }
        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
            Write(writer, _ValueExpression);
        }
        public override LanguageElementType ElementType { get { return LanguageElementType.EnumElement; } }
        public override int ImageIndex { get { return 15; } }
        public IExpression ValueExpression { get { return _ValueExpression; } }
        LiteExpression _ValueExpression;
    }
}
