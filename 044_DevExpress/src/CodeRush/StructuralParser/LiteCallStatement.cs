/*
 * Represents a call statement that wraps a single called expression. Every assignment, whether
 * from cloning, ReadData or ReplaceChild, goes through the CalledExpression setter, which calls
 * SetParent on a non-null expression with this statement. Visiting and child enumeration touch
 * only that one expression and skip it when it is null. Serialization writes the base data, then
 * the expression.
 */
using System.Collections.Generic;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser
{
    internal class LiteCallStatement : LiteStatement, ICallStatement
    {
        #region Data
        private LiteExpression _CalledExpression;
        #endregion

        protected override void Accept(IElementVisitor visitor)
        {
            if (_CalledExpression != null)
                visitor.Visit(_CalledExpression);
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_CalledExpression != null)
                yield return _CalledExpression;
        }
        /// <summary>
        /// A source that is not a LiteCallStatement contributes only base data; a cloned expression
        /// that is not a LiteExpression arrives as null through the as cast.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);

            LiteCallStatement lite = source as LiteCallStatement;
            if (lite == null)
                return;

            if (lite._CalledExpression != null)
                CalledExpression = lite._CalledExpression.Clone(options) as LiteExpression;
        }
        /// <summary>
        /// Compares references; a newElement that is not a LiteExpression leaves the property null.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_CalledExpression == oldElement)
                CalledExpression = newElement as LiteExpression;
        }
        public override LiteElement Clone(ElementCloneOptions options)
        {
            var result = new LiteCallStatement();
            result.CloneDataFrom(this, options);
            return result;
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // The direct cast throws if the stored element is some other type; a null read is
            // assigned as null.
            CalledExpression = (LiteExpression)Read(reader, FirstSourceFile);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _CalledExpression);
        }

        #region Public API
        public LiteExpression CalledExpression 
        { 
            get { return _CalledExpression; }
            set 
            {
                _CalledExpression = value;
                if(_CalledExpression != null)
                    _CalledExpression.SetParent(this);
            }
        }
        #endregion

        #region Simple Properties
        public override int ImageIndex { get { return 58; } }
        #endregion

        /// <summary>
        /// Exposes the same field to interface callers as a read-only IExpression.
        /// </summary>
        IExpression ICallStatement.CalledExpression { get { return _CalledExpression; } }
    }
}
