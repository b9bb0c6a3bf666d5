/*
 * Abstract base of the statement elements. It adds block-child flattening and a delimited-block
 * flag kept in the inherited flag bits, and it serializes nothing beyond its base.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    abstract class LiteStatement : LiteSolidElement, IStatement
    {
        /// <summary>
        /// Builds a new list from CodeChildren in which each LiteFakeStatement is replaced in place
        /// by its AllChildren, one level deep: children A, Fake(B, C), D give A, B, C, D.
        /// </summary>
        public IEnumerable<IElement> GetBlockChildren()
        {
            List<IElement> elements = new List<IElement>();
            foreach (IElement i in CodeChildren)
            {
                LiteFakeStatement fakeStatement = i as LiteFakeStatement;
                if (fakeStatement == null)
                {
                    elements.Add(i);
                    continue;
                }
                elements.AddRange(fakeStatement.AllChildren);
            }
            return elements;
        }
        #region Public Overridden Methods
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }
        #endregion
        #region Public Overridden Properties
        public override LanguageElementType ElementType { get { return LanguageElementType.Statement; } }
        #endregion
        #region IStatement Members

        /// <summary>
        /// Stored under bit 1 of the shared _Flags through LiteElementHelper, so no other flag may
        /// use that bit.
        /// </summary>
        public bool HasDelimitedBlock
        {
            get { return LiteElementHelper.BitIsSet(_Flags, 1); }
            set { LiteElementHelper.ChangeBit(ref _Flags, 1, value); }
        }
        #endregion
    }
}
