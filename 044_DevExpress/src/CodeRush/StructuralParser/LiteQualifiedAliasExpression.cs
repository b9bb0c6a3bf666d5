/*
 * Represents a qualified alias expression as a lightweight parse-tree element that reuses the
 * element reference expression for its name and modified flag. It adds only an element type tag
 * and an IsGlobal answer of false.
 */
using System.ComponentModel;
using System;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;


namespace DevExpress.CodeRush.StructuralParser {
	[Serializable()]
	internal class LiteQualifiedAliasExpression : LiteElementReferenceExpression, IQualifiedAliasExpression {
		public LiteQualifiedAliasExpression() {
		}
		public LiteQualifiedAliasExpression(string name)
			: this(name, false) {
		}
		public LiteQualifiedAliasExpression(string name, bool isModified)
			: base(name, isModified) {
		}
		#region Clone
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Building a fresh instance before CloneDataFrom keeps the clone's runtime type as
			// this class rather than the base class.
			LiteQualifiedAliasExpression result = new LiteQualifiedAliasExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion

		#region Serialization
		/// <summary>
		/// No extra fields are written, so ReadData must keep reading exactly what the base writes.
		/// </summary>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		#endregion

		#region LanguageElement implementation
		public override LanguageElementType ElementType { get { return LanguageElementType.QualifiedAliasExpression; } }
		#endregion
		#region IQualifiedAliasExpression implementation
		/// <summary>
		/// Virtual so that a subclass can report a global alias.
		/// </summary>
		public virtual bool IsGlobal { get { return false; } }
		#endregion

	}
}
