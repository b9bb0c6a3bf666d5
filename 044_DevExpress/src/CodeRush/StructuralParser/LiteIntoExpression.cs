/*
 * Represents a query into-clause node that owns at most one query identifier, the target.
 * SetTarget is the only place that stores the target and reparents it. The constructor, cloning,
 * replacement and deserialization therefore share its rule that null just clears the field.
 * ReadData reads the target right after the base data, in the same order WriteData writes it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	internal class LiteIntoExpression : LiteQueryExpressionBase, IIntoExpression
	{
		LiteQueryIdent _IntoTarget;

		public LiteIntoExpression() { }
		public LiteIntoExpression(LiteQueryIdent intoTarget)
		{
			SetTarget(intoTarget);
		}
		void SetTarget(LiteQueryIdent intoTarget)
		{
			_IntoTarget = intoTarget;
			if (_IntoTarget == null)
				return;
			_IntoTarget.SetParent(this);
		}
		/// <summary>
		/// Copies the base data from any source, then clones the target only when source is an
		/// into-expression that has one.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteIntoExpression))
				return;
			LiteIntoExpression into = (LiteIntoExpression)source;
			if (into._IntoTarget == null)
				return;
			SetTarget(into._IntoTarget.Clone(options) as LiteQueryIdent);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_IntoTarget == null)
				return;
			visitor.Visit(_IntoTarget);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_IntoTarget != null)
				yield return _IntoTarget;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteIntoExpression result = new LiteIntoExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return null;
		}
		/// <summary>
		/// Replaces the target only when it matches oldElement by reference. A replacement that is
		/// not an identifier becomes null through the as cast.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_IntoTarget != oldElement)
				return;
			SetTarget(newElement as LiteQueryIdent);
		}
		#region Serialization
		/// <summary>
		/// Uses an as cast, so a stream element of another type leaves the target null instead of
		/// throwing.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetTarget(Read(reader, FirstSourceFile) as LiteQueryIdent);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _IntoTarget);
		}
		#endregion
		#region IIntoExpression Members
		public IQueryIdent IntoTarget
		{
			get { return _IntoTarget; }
		}
		#endregion
		#region Language Element Overrides
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.IntoExpression; }
		}
		public override int ImageIndex
		{
			get { return 18; }
		}
		#endregion
	}
}
