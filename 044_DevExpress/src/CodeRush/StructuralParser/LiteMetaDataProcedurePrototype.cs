/*
 * Describes a procedure prototype: a LiteMetaDataProcedureElement that reports MethodPrototype as
 * its element kind and implements IMethodPrototypeElement. It adds no fields, so WriteData and
 * ReadData only forward to the base. Clone builds a new prototype and fills it through
 * CloneDataFrom, so the copy stays a prototype.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	class LiteMetaDataProcedurePrototype : LiteMetaDataProcedureElement, IMethodPrototypeElement
	{
		public LiteMetaDataProcedurePrototype() { }
		public LiteMetaDataProcedurePrototype(string name)
			: base(name) { }

		#region ICloneableElement implementation

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataProcedurePrototype result = new LiteMetaDataProcedurePrototype();
			result.CloneDataFrom(this, options);
			return result;
		}

		#endregion

		#region Implemented from LiteMetaDataProcedureElement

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
			get { return LanguageElementType.MethodPrototype; }
		}
		#endregion
	}
}
