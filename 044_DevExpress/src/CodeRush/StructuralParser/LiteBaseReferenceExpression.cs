/*
 * Represents a base-reference expression as a lite syntax-tree node that has no child elements and
 * carries only a name string. The name is set by the constructor or the Name property. Clone
 * builds an empty instance and then pulls the data across through CloneDataFrom. Resolution is
 * handed to the resolver's IBaseReferenceExpression overload.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteBaseReferenceExpression : LiteExpression, IBaseReferenceExpression
    {
        #region Fields
        /// <summary>
        /// Backing store for Name; it stays null when the parameterless constructor is used, as in
        /// Clone before CloneDataFrom runs.
        /// </summary>
        private string _Name;
        #endregion
        #region Constructors
        public LiteBaseReferenceExpression()
            : base()
        {
        }

        public LiteBaseReferenceExpression(string name)
            : base()
        {
            _Name = name;
        }
        #endregion
        #region Protected methods

        /// <summary>
        /// Empty because the node has no children for a visitor to reach; GetAllChildren likewise
        /// yields nothing.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            yield break;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null) return;
            base.CloneDataFrom(source, options);
            // A source of another type still has its base data copied, but this node's name is
            // left unchanged.
            if (!(source is LiteBaseReferenceExpression))
                return;
            _Name = source.Name;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Does nothing, since there is no child slot to swap.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }
        #endregion
        #region Serialization
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is for serialization only"), EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteBaseReferenceExpression result = new LiteBaseReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;

            // The cast selects the resolver overload for base references rather than a more
            // general one.
            return resolver.Resolve((IBaseReferenceExpression)this);
        }

        public override void WriteData(BinaryWriter writer)
        {
            // Writes exactly what the base writes, which keeps this method in step with ReadData.
            base.WriteData(writer);
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }
        #endregion
        #region Public properties

        public override string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public override LanguageElementType ElementType { get { return LanguageElementType.BaseReferenceExpression; } }

        public override int ImageIndex
        {
            get
            {
                return (int)ElementImageIndex.BaseReferenceExpression;
            }
        }
        #endregion
    }
}
