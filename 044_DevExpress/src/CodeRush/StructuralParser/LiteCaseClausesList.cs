/*
 * Holds an ordered collection of case clauses as the children of a case-clauses list element. The
 * private ClausesList property creates the backing collection lazily when clauses are added or
 * set. Read-only paths such as Clauses, visiting and child enumeration treat a missing collection
 * as empty without allocating one. Add operations go through LiteElementHelper with this list as
 * owner, cloning deep-copies the collection, and serialization writes and reads it as one unit.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [System.Serializable]
    class LiteCaseClausesList : LiteSolidElement, ICaseClausesList
    {
        private LiteCaseClauseCollection _CaseClauseList;

        public LiteCaseClausesList()
            : base()
        {
        }
        public LiteCaseClausesList(LiteCaseClauseCollection caseClauses)
        {
            SetCaseClauses(caseClauses);
        }
        protected override void Accept(IElementVisitor visitor)
        {
            if (_CaseClauseList != null)
                LiteModelUtils.VisitNodeList(_CaseClauseList, visitor);
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_CaseClauseList != null)
                foreach (IElement item in _CaseClauseList)
                    yield return item;
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;

            base.CloneDataFrom(source, options);
            if (!(source is LiteCaseClausesList))
                return;
            var src = source as LiteCaseClausesList;
            if (src._CaseClauseList != null)
            {
                // The collection is deep-cloned rather than shared and then passed to SetParent;
                // if the result is not a LiteCaseClauseCollection the cast leaves the field null.
                _CaseClauseList = src._CaseClauseList.DeepClone(options) as LiteCaseClauseCollection;
                SetParent(_CaseClauseList);
            }
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Replacement happens only when oldElement is found in the collection; otherwise the
            // call does nothing.
            if (LiteElementHelper.Contains(_CaseClauseList, oldElement))
                LiteElementHelper.Replace(_CaseClauseList, oldElement, newElement);
        }

        public void AddCaseClause(LiteCaseClauseStatement clause)
        {
            // A null clause returns before ClausesList is touched, so no empty collection is
            // created for it.
            if (clause == null)
                return;
            LiteElementHelper.AddElement(this, ClausesList, clause);
        }
        public void AddCaseClauses(LiteCaseClauseCollection clauses)
        {
            if (clauses == null)
                return;
            LiteElementHelper.AddElements(this, ClausesList, clauses);
        }
        public void SetCaseClauses(LiteCaseClauseCollection clauses)
        {
            // The collection is created if needed and emptied before the new clauses are added;
            // for example, passing null leaves the list empty rather than keeping the old clauses.
            ClausesList.Clear();
            AddCaseClauses(clauses);
        }
        public void RemoveCaseClause(LiteCaseClauseStatement clause)
        {
            // Uses the field directly, so removing from a list that never had clauses does not
            // allocate a collection.
            LiteElementHelper.RemoveElement(_CaseClauseList, clause);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            var clone = new LiteCaseClausesList();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // The collection is read in place through ref, matching the single Write after the
            // base data in WriteData.
            ReadElements<LiteCaseClauseCollection>(ref _CaseClauseList, reader, FirstSourceFile);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _CaseClauseList);
        }

        #region Helpers
        private LiteCaseClauseCollection ClausesList
        {
            get
            {
                // Only the mutating paths (AddCaseClause, AddCaseClauses, SetCaseClauses) use this
                // property, so a list that is only read never allocates.
                if (_CaseClauseList == null)
                    _CaseClauseList = new LiteCaseClauseCollection();
                return _CaseClauseList;
            }
        }
        #endregion
        public ICaseClauseCollection Clauses
        {
            get
            {
                // Returns a shared empty collection instead of null, so callers can enumerate
                // without a null check.
                if (_CaseClauseList == null)
                    return EmptyLiteElements.EmptyICaseClauseCollection;
                return _CaseClauseList;
            }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.CaseClausesList; }
        }
        public override int ImageIndex
        {
            get { return 50; }
        }
    }
}
