/*
 * Represents an attribute in the lite metadata tree: a name, an optional qualifier expression, a
 * list of argument expressions and a target type. The qualifier and each argument are parented to
 * the attribute when attached. Visitors and child enumeration reach the qualifier first and then
 * the arguments. Clone fills an empty instance through CloneDataFrom, which deep-clones the
 * children. WriteData and ReadData handle the qualifier, arguments and target type in the same
 * order, after the base data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	internal class LiteMetaDataAttributeElement : LiteMetaDataElement, IAttributeElement, IWithSource, IWithArguments, IWithArgumentsModifier
	{
		private string _Name;
		private LiteMetaDataExpression _Qualifier;
		private AttributeTargetType _TargetType;
		/// <summary>
		/// Stays null until ArgumentsList is first read; Arguments and the visitors go through that
		/// property, so they never see null.
		/// </summary>
		private LiteExpressionCollection _Arguments;

		public LiteMetaDataAttributeElement()
		{
		}

		/// <summary>
		/// Stores the qualifier and makes this attribute its parent; null is stored as is and
		/// clears the qualifier without touching the old element.
		/// </summary>
		protected void SetQualifier(LiteMetaDataExpression qualifier)
		{
			_Qualifier = qualifier;
			if (_Qualifier != null)
				_Qualifier.SetParent(this);
		}

		#region Overrides

		protected override void Accept(IElementVisitor visitor)
		{
			if (_Qualifier != null)
				visitor.Visit(_Qualifier);
			// Reading ArgumentsList here creates an empty collection if none exists, so a fresh
			// attribute can be visited; null entries are skipped.
			foreach (IExpression argument in ArgumentsList)
				if (argument != null)
					visitor.Visit(argument);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Qualifier != null)
				yield return _Qualifier;
			foreach (IExpression argument in ArgumentsList)
				if (argument != null)
					yield return argument;
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMetaDataAttributeElement))
				return;
			LiteMetaDataAttributeElement sourceAttribute = (LiteMetaDataAttributeElement) source;
			// The name is read through the source's Name property, while the qualifier and
			// arguments are cloned with the same options, so the copy owns its own children.
			_Name = sourceAttribute.Name;
			_TargetType = sourceAttribute._TargetType;
			if (sourceAttribute._Qualifier != null)
				SetQualifier(sourceAttribute._Qualifier.Clone(options) as LiteMetaDataExpression);
			if (sourceAttribute._Arguments != null)
			{
				// If the deep clone is not an IExpressionCollection, nothing is copied; each
				// non-null clone is appended through AddArgument, so any arguments the target
				// already had are kept.
				IExpressionCollection clonedExpressions = sourceAttribute._Arguments.DeepClone(options) as IExpressionCollection;
				if (clonedExpressions != null)
					foreach (LiteMetaDataExpression nextExpression in clonedExpressions)
						if (nextExpression != null)
							AddArgument(nextExpression);
			}
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_Qualifier == oldElement)
				SetQualifier(newElement as LiteMetaDataExpression);
			// The qualifier and argument checks are independent, so an old element found in both
			// places is replaced in both.
			if (LiteElementHelper.Contains(ArgumentsList, oldElement))
				LiteElementHelper.Replace(ArgumentsList, oldElement, newElement);
		}

		#endregion

		#region ICloneableElement implementation

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataAttributeElement result = new LiteMetaDataAttributeElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		#endregion

		public LiteMetaDataAttributeElement(string name)
		{
			_Name = name;
		}

		public LiteMetaDataAttributeElement(string name, LiteMetaDataExpression qualifier)
		{
			_Name = name;
			SetQualifier(qualifier);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _Qualifier);
			Write(writer, _Arguments);
			writer.Write((int)_TargetType);
		}

		/// <summary>
		/// Must read in the order WriteData wrote: qualifier, arguments, then the target type as a
		/// 32-bit integer; the Qualifier setter reparents the read qualifier to this attribute.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			Qualifier = (LiteMetaDataExpression)Read(reader);
			ReadElements(ref _Arguments, reader);
			_TargetType = (AttributeTargetType) (byte) reader.ReadInt32();
		}

		#region IAttributeModifier Members

		public void AddArgument(LiteMetaDataExpression argument)
		{
			// Null arguments are dropped silently; others are appended via LiteElementHelper with
			// this attribute passed as owner.
			if (argument == null)
				return;
			LiteElementHelper.AddElement(this, ArgumentsList, argument);
		}

		#endregion

		private LiteExpressionCollection ArgumentsList
		{
			get
			{
				if (_Arguments == null)
					_Arguments = new LiteExpressionCollection();
				return _Arguments;
			}
		}

		#region Fields

		public override string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public IExpressionCollection Arguments
		{
			get { return ArgumentsList; }
		}

		public bool HasTargetNode
		{
			get { return false; }
		}

		public IExpression Qualifier
		{
			get { return _Qualifier; }
			set { SetQualifier(value as LiteMetaDataExpression); }
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Attribute; }
		}

		public override int ImageIndex
		{
			get { return 71; }
		}

		IExpression IWithSource.Source
		{
			get { return Qualifier; }
		}

		public AttributeTargetType TargetType
		{
			get { return _TargetType; }
			set { _TargetType = value; }
		}

		IExpressionCollection IWithArguments.Args
		{
			get { return Arguments; }
		}

		#endregion

		void IWithArgumentsModifier.AddArgument(IExpression argument)
		{
			// An argument that is not a LiteMetaDataExpression casts to null and is then ignored
			// by AddArgument.
			AddArgument(argument as LiteMetaDataExpression);
		}

		void IWithArgumentsModifier.InsertArgument(int index, IExpression argument)
		{
			// Unlike AddArgument, this passes on an argument of another type as null instead of
			// filtering it here.
			LiteElementHelper.InsertElement(this, ArgumentsList, index, argument as LiteMetaDataExpression);
		}

		void IWithArgumentsModifier.RemoveArgument(IExpression argument)
		{
			LiteElementHelper.RemoveElement(ArgumentsList, (LiteElement)(argument as LiteMetaDataExpression));
		}
	}
}
