/*
 * Models a case clause holding an optional start expression and an optional end expression, each
 * kept as a child whose parent is set to the clause. The constructor, cloning, child replacement
 * and deserialization all store expressions through SetStartExpression or SetEndExpression, so the
 * parent link stays in step with the field. Visiting, child enumeration and serialization all
 * handle start before end, and ReadData must read in the same order WriteData writes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [System.Serializable]
    class LiteCaseClauseStatement : LiteStatement, ICaseClauseStatement
    {
        private LiteExpression _StartExpression;
        private LiteExpression _EndExpression;

        public LiteCaseClauseStatement()
            : base()
        {
        }
        public LiteCaseClauseStatement(LiteExpression startExpression, LiteExpression endExpression)
        {
            SetStartExpression(startExpression);
            SetEndExpression(endExpression);
        }
        protected override void Accept(IElementVisitor visitor)
        {
            // Null expressions are skipped, so a clause with only a start expression visits one
            // child.
            if (_StartExpression != null)
                visitor.Visit(_StartExpression);
            if (_EndExpression != null)
                visitor.Visit(_EndExpression);
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_StartExpression != null)
                yield return _StartExpression;
            if (_EndExpression != null)
                yield return _EndExpression;
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // A source of another type contributes only its base data; its expressions, if any,
            // are not copied.
            if (!(source is LiteCaseClauseStatement))
                return;
            var src = source as LiteCaseClauseStatement;
            // Each source expression is cloned and attached through the setter, so its parent
            // becomes the new clause; if the clone is not a LiteExpression, the cast yields null
            // and the field stays empty.
            if (src._StartExpression != null)
                SetStartExpression(src._StartExpression.Clone(options) as LiteExpression);
            if (src._EndExpression != null)
                SetEndExpression(src._EndExpression.Clone(options) as LiteExpression);
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Start is checked first, so if both fields hold oldElement only the start is
            // replaced; a newElement that is not a LiteExpression becomes null and clears the
            // field, and an oldElement matching neither does nothing.
            if (_StartExpression == oldElement)
                SetStartExpression(newElement as LiteExpression);
            else if (_EndExpression == oldElement)
                SetEndExpression(newElement as LiteExpression);
        }
        public void SetStartExpression(LiteExpression expression)
        {
            // Passing null clears the field without touching the old expression's parent link.
            _StartExpression = expression;
            if (_StartExpression != null)
                _StartExpression.SetParent(this);
        }
        public void SetEndExpression(LiteExpression expression)
        {
            _EndExpression = expression;
            if (_EndExpression != null)
                _EndExpression.SetParent(this);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            var clone = new LiteCaseClauseStatement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // The direct cast throws if the stored element is not a LiteExpression.
            SetStartExpression((LiteExpression)Read(reader, FirstSourceFile));
            SetEndExpression((LiteExpression)Read(reader, FirstSourceFile));
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _StartExpression);
            Write(writer, _EndExpression);
        }
        public IExpression StartExpression
        {
            get { return _StartExpression; }
        }
        public IExpression EndExpression
        {
            get { return _EndExpression; }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.CaseClauseStatement; }
        }
        public override int ImageIndex
        {
            get { return 58; }
        }
    }
}
