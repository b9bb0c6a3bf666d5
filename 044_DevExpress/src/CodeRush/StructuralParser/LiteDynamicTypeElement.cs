/*
 * A type element that reports itself as a dynamic class type. It declares no fields of its own, so
 * ReadData and WriteData only delegate and the binary layout is exactly the base type's. Clone is
 * overridden just to create an instance of this runtime type before CloneDataFrom copies the
 * inherited state.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteDynamicTypeElement : LiteTypeElement, IDynamicTypeElement
    {
        #region Clone
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            var result = new LiteDynamicTypeElement();
            result.CloneDataFrom(this, options);
            return result;
        }
        #endregion

        #region Read/Write
        /// <summary>
        /// Both overrides only call the base, so data written by one version of this type reads
        /// back in the other.
        /// </summary>
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }
        #endregion

        #region Public Properties
        public override LanguageElementType ElementType { get { return LanguageElementType.DynamicClassType; } }
        public override int ImageIndex { get { return 5; } }
        #endregion
    }
}
