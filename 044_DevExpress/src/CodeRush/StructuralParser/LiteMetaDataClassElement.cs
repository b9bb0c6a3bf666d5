/*
 * Describes a class in the lite metadata tree, adding only its element kind and image index over
 * LiteMetaDataTypeElement. WriteData and ReadData just forward, so the binary layout is the base
 * one. Clone starts from a fresh instance filled by CloneDataFrom, so the copy stays a
 * LiteMetaDataClassElement.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	internal class LiteMetaDataClassElement : LiteMetaDataTypeElement, IClassElement
	{
		public LiteMetaDataClassElement() { }
		public LiteMetaDataClassElement(string name)
			: base(name) { }

		#region ICloneableElement implementation

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataClassElement result = new LiteMetaDataClassElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		#endregion

		#region Implemented from LiteMetaDataTypeElement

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
			get { return LanguageElementType.Class; }
		}

		public override int ImageIndex
		{
			get { return 5; }
		}
		#endregion
	}
}
