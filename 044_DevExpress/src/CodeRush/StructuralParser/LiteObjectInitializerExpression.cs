/*
 * Represents an object initializer as a list of initializer expressions plus a single source range
 * kept beside the base location data. The list starts null and is created by AddInitializer
 * through a private lazy getter. Callers see either the list or a shared empty collection.
 * AddLocation records the latest range, RemoveLocationAt resets it, and Ranges and FirstRange
 * report it. WriteData emits the initializers before the range, and ReadData reads them back in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    class LiteObjectInitializerExpression : LiteExpression, IObjectInitializerExpression
    {
        LiteExpressionCollection _InitializersList;
        /// <summary>
        /// Holds one range only: each AddLocation call overwrites it, so after two calls only the
        /// second range is reported.
        /// </summary>
        TextRange _Range;
        public LiteObjectInitializerExpression()
        {
        }
        public override void AddLocation(SourceFile file, TextRange range, TextRange nameRange)
        {
            base.AddLocation(file, range, nameRange);
            _Range = range;
        }
        /// <summary>
        /// Clones the range and deep-clones the initializer list, attaching the copy to this
        /// element, so the copy does not share initializers with the source. A source of another
        /// type copies only base data.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteObjectInitializerExpression))
                return;
            LiteObjectInitializerExpression sourceExpression = (LiteObjectInitializerExpression)source;
            _Range = sourceExpression._Range.Clone();
            if (sourceExpression._InitializersList != null)
            {
                _InitializersList = sourceExpression._InitializersList.DeepClone(options) as LiteExpressionCollection;
                SetParent(_InitializersList);
            }
        }
        /// <summary>
        /// Visits the initializers in list order and nothing else.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_InitializersList != null)
                LiteModelUtils.VisitNodeList(_InitializersList, visitor);
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_InitializersList != null)
                foreach (IElement node in _InitializersList)
                    yield return node;
        }
        /// <summary>
        /// An oldElement that is not in the list leaves the tree unchanged, and nothing is passed
        /// to the base class.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(_InitializersList, oldElement))
                LiteElementHelper.Replace(_InitializersList, oldElement, newElement);
        }
        /// <summary>
        /// Always returns null, whatever resolver is passed.
        /// </summary>
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            return null;
        }
        /// <summary>
        /// The index goes only to the base; the stored range is reset to (-1, -1, -1, -1) whichever
        /// location was removed.
        /// </summary>
        public override void RemoveLocationAt(int index)
        {
            base.RemoveLocationAt(index);
            _Range = new TextRange(-1, -1, -1, -1);
        }
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteObjectInitializerExpression result = new LiteObjectInitializerExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        /// <summary>
        /// A null initializer is ignored; others are appended in call order, which later sets the
        /// order of visiting and enumeration.
        /// </summary>
        public void AddInitializer(LiteExpression initializer)
        {
            if (initializer == null)
                return;
            LiteElementHelper.AddElement(this, InitializersList, initializer);
        }
        /// <summary>
        /// The list is read before the range, matching WriteData; swapping the order on either side
        /// misreads the stream.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            ReadElements(ref _InitializersList, reader, FirstSourceFile);
            _Range = ReadRange(reader);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            LiteElement.Write(writer, _InitializersList);
            WriteRange(writer, _Range);
        }
        private LiteExpressionCollection InitializersList
        {
            get
            {
                if (_InitializersList == null)
                    _InitializersList = new LiteExpressionCollection();
                return _InitializersList;
            }
        }
        #region Properties
        public IExpressionCollection Initializers
        {
            get
            {
                if (_InitializersList == null)
                    return EmptyLiteElements.EmptyIExpressionCollection;
                return _InitializersList;
            }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.ObjectInitializerExpression; }
        }
        public override int ImageIndex
        {
            get { return 18; }
        }
        /// <summary>
        /// A non-empty range gives a new one-item collection on each call, so changing the returned
        /// collection leaves this element unchanged; an empty range gives the shared empty
        /// collection.
        /// </summary>
        public override ITextRangeCollection Ranges
        {
            get
            {
                if (_Range.IsEmpty)
                    return EmptyLiteElements.EmptyTextRangeCollection;
                TextRangeCollection result = new TextRangeCollection();
                result.Add(_Range);
                return result;
            }
        }
        /// <summary>
        /// Returns the stored range as it is, even when Ranges treats it as empty.
        /// </summary>
        public override TextRange FirstRange
        {
            get
            {
                return _Range;
            }
        }
        #endregion

    }
}
