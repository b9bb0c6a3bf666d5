/*
 * Describes a procedure as a LiteMetaDataMethodElement subclass with no state of its own.
 * Serialization forwards to the base unchanged. Clone is overridden so that the copy, filled
 * through CloneDataFrom, stays a procedure rather than a plain method element.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	class LiteMetaDataProcedureElement : LiteMetaDataMethodElement
	{
		public LiteMetaDataProcedureElement() { }
		public LiteMetaDataProcedureElement(string name)
			: base(name) { }

		#region Implemented from LiteMetaDataMethodElement

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
		}

		#endregion

		#region ICloneableElement implementation

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataProcedureElement result = new LiteMetaDataProcedureElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		#endregion
	}
}
