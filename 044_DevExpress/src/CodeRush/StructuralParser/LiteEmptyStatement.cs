/*
 * Represents a statement with no content. It owns no children, so visiting it, listing its
 * children and replacing a child all do nothing, and a clone copies only the data its base classes
 * hold.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
    #region LiteEmptyStatement
    class LiteEmptyStatement : LiteStatement
    {
        #region Public Overridden Methods
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // A fresh instance is filled by CloneDataFrom rather than copied field by field, so
            // each base class copies its own state.
            LiteEmptyStatement cslNewEmptyStatement = new LiteEmptyStatement();
            cslNewEmptyStatement.CloneDataFrom(this, options);
            return cslNewEmptyStatement;
        }
        #endregion
        #region Public Overridden Properties
        public override LanguageElementType ElementType { get { return LanguageElementType.Statement; } }
        #endregion
        protected override void Accept(IElementVisitor visitor)
        {
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            yield break;
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }
        public override int ImageIndex { get { return (int)ElementImageIndex.UNDEFINED; } }
    }
    #endregion
}
