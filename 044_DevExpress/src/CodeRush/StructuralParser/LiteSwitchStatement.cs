/*
 * A switch statement node in a lightweight syntax tree, holding one governing expression and a
 * case statement list that is created only when first needed. Children are reported to visitors
 * and to the child enumeration in the same order: the expression first, then the cases in list
 * order. Mutators pass new children through SetExpression or through helper calls that receive
 * this node, so the children are tied to it as their parent. Cloning, ReadData and WriteData all
 * handle the expression before the case list, and ReadData depends on consuming fields in exactly
 * the order WriteData produced them.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
    [Serializable]
    class LiteSwitchStatement : LiteStatement, ISwitchStatement {
        LiteExpression _Expression;
        LiteCaseStatementCollection _CaseStatementList;
        public LiteSwitchStatement() { }
        public LiteSwitchStatement(LiteExpression expression) {
            SetExpression(expression);
        }
        protected override void Accept(IElementVisitor visitor) {
            if (_Expression != null)
                visitor.Visit(_Expression);
            if (_CaseStatementList != null)
                LiteModelUtils.VisitNodeList(_CaseStatementList, visitor);
        }
        protected override IEnumerable<IElement> GetAllChildren() {
            if (_Expression != null)
                yield return _Expression;
            if (_CaseStatementList != null) {
                foreach (IElement element in _CaseStatementList)
                    yield return element;
            }
        }

        /// <summary>
        /// A null source leaves this node untouched, and a source of another type copies only base
        /// data. When the source has no expression or no case list, this node keeps its current
        /// one. The cloned case list is reparented as a whole.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteSwitchStatement))
                return;
            LiteSwitchStatement liteSwitch = (LiteSwitchStatement)source;
            if (liteSwitch._Expression != null)
                SetExpression(liteSwitch._Expression.Clone(options) as LiteExpression);
            if (liteSwitch._CaseStatementList != null) {
                _CaseStatementList = liteSwitch._CaseStatementList.DeepClone(options) as LiteCaseStatementCollection;
                SetParent(_CaseStatementList);
            }
        }
        /// <summary>
        /// The expression is matched by reference before the case list is searched. An element that
        /// is not a child of this node is ignored.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            if (_Expression == oldElement) {
                SetExpression(newElement as LiteExpression);
                return;
            }

            if (LiteElementHelper.Contains(_CaseStatementList, oldElement))
                LiteElementHelper.Replace(_CaseStatementList, oldElement, newElement);
        }
        public void SetExpression(LiteExpression expression) {
            _Expression = expression;
            if (_Expression != null)
                _Expression.SetParent(this);
        }
        public void AddCaseStatement(LiteCaseStatement st) {
            if (st == null)
                return;
            // The lazy property is used so that the list is created on the first add. A null case
            // is dropped silently.
            LiteElementHelper.AddElement(this, CaseStatementList, st);
        }
        public void AddCaseStatements(LiteCaseStatementCollection cases) {
            if (cases == null)
                return;
            LiteElementHelper.AddElements(this, CaseStatementList, cases);
        }
        /// <summary>
        /// Passing null clears the list and adds nothing. The CaseStatements setter turns any value
        /// that is not a LiteCaseStatementCollection into null, so such a value also just empties
        /// the cases.
        /// </summary>
        public void SetCaseStatements(LiteCaseStatementCollection cases) {
            CaseStatementList.Clear();
            AddCaseStatements(cases);
        }
        public void RemoveCaseStatement(LiteCaseStatement st) {
            LiteElementHelper.RemoveElement(_CaseStatementList, st);
        }

        /// <summary>
        /// Builds an empty switch and fills it through CloneDataFrom, so the expression and cases
        /// are deep copies rather than shared.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]public override LiteElement Clone(ElementCloneOptions options) {
            LiteSwitchStatement retval = new LiteSwitchStatement();
            retval.CloneDataFrom(this, options);
            return retval;
        }

        public override void ReadData(System.IO.BinaryReader reader) {
            base.ReadData(reader);
            // The read order of base data, expression, then case list must match WriteData.
            SetExpression((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
            this.ReadElements(ref _CaseStatementList, reader, FirstSourceFile);
        }
        public override void WriteData(System.IO.BinaryWriter writer) {
            base.WriteData(writer);
            LiteElement.Write(writer, _Expression);
            LiteElement.Write(writer, _CaseStatementList);
        }

        /// <summary>
        /// Only the mutators use this private accessor, so reading through CaseStatements never
        /// allocates a list.
        /// </summary>
        LiteCaseStatementCollection CaseStatementList {
            get {
                if (_CaseStatementList == null)
                    _CaseStatementList = new LiteCaseStatementCollection();
                return _CaseStatementList;
            }
        }
        
        #region ISwitchStatement Members
        public IExpression Expression {
            get { return _Expression; }
        }
        /// <summary>
        /// Returns a shared empty collection instead of null when no cases were ever added.
        /// </summary>
        public ICaseStatementCollection CaseStatements {
            get { 
                if (_CaseStatementList == null)
                    return EmptyLiteElements.EmptyICaseStatementCollection;
                return _CaseStatementList; 
            }
            set { SetCaseStatements(value as LiteCaseStatementCollection); }
        }

        #endregion

        public override LanguageElementType ElementType {
            get { return LanguageElementType.SwitchStatement; }
        }
        public override int ImageIndex {
            get { return 50; }
        }
    }
}
