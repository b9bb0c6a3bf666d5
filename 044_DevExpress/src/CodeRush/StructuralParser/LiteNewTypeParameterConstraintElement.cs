/*
 * Represents a constraint element of type NewTypeParameterConstraint with no children and no data
 * beyond the base constraint. Its visitor, child and replacement overrides are empty, and cloning
 * and serialization defer entirely to the base, so only base data moves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteNewTypeParameterConstraintElement : LiteTypeParameterConstraintElement,INewTypeParameterConstraint
    {
        /// <summary>
        /// Nothing to visit, so the visitor is left uncalled.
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
        }
        /// <summary>
        /// With no children there is nothing to swap.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Built empty and filled by CloneDataFrom, which copies only base data.
            LiteNewTypeParameterConstraintElement clone = new LiteNewTypeParameterConstraintElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);

        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);

        }
        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.NewTypeParameterConstraint;
            }
        }

        public override int ImageIndex
        {
            get
            {
                // Shares the fixed index used by every constraint element in these files.
                return 58;
            }
        }
    }
}
