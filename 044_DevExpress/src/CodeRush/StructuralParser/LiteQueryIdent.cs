/*
 * Represents a query identifier as an initialized variable statement. It reuses the base's name,
 * type and initializer storage and adds no fields of its own, so serialization only defers to the
 * base and ElementType reports QueryIdent.
 */
using DevExpress.CodeRush.Common;
using System;
using System.ComponentModel;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	internal class LiteQueryIdent : LiteInitializedVariableStatement, IQueryIdent, IVariableDeclarationStatement, IStatement, IElement, IHasType, ILocalDeclaration, IBaseVariable, IHasArrayNameModifier
	{
		public LiteQueryIdent()
		{
		}
		/// <summary>
		/// Passes name before type to the base constructor, which is the reverse of this
		/// constructor's own parameter order.
		/// </summary>
		public LiteQueryIdent(LiteTypeReferenceExpression type, string name, LiteExpression expression) : base(name, type, expression)
		{
		}
		#region Overrides
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteQueryIdent clone = new LiteQueryIdent();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}
		#endregion
		#region Public Interfaces
		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.QueryIdent;
			}
		}
		#endregion
	}
}
