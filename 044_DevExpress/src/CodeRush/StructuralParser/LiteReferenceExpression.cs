/*
 * Serves as the abstract base for reference expressions: it keeps an optional name qualifier as a
 * parented child and a multiply-operator flag in the shared flags field, and it builds a dotted
 * full signature. Visiting, child enumeration and serialization handle the base data first and the
 * qualifier second. FullSignature takes its left part from Source, which returns null here and
 * which derived classes may override. For this class alone, therefore, only XAML element
 * references can gain a prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	abstract class LiteReferenceExpression : LiteGenericExpression, IReferenceExpression
	{
		private LiteExpression _NameQualifier;

		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_NameQualifier != null)
				visitor.Visit(_NameQualifier);
		}
		/// <summary>
		/// Lets the iterator below reach the base enumeration without using base inside the
		/// iterator block.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement element in GetBaseAllChildren())
				yield return element;
			if (_NameQualifier != null)
				yield return _NameQualifier;
		}
		protected void SetNameQualifier(LiteExpression expression)
		{
			_NameQualifier = expression;
			if (_NameQualifier == null)
				return;
			_NameQualifier.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteReferenceExpression))
				return;
			LiteReferenceExpression reference = (LiteReferenceExpression)source;
			// Copies the multiply-operator flag and a cloned qualifier, so the copy owns its own
			// child instead of sharing the source's.
			IsMulOperator = reference.IsMulOperator;
			if (reference._NameQualifier != null)
				SetNameQualifier(reference._NameQualifier.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// Only the qualifier can be replaced; other children are not passed on to the base class.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_NameQualifier == oldElement)
				SetNameQualifier(newElement as LiteExpression);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _NameQualifier);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetNameQualifier((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
		}
		#region ILiteReferenceExpression

		#region IWithSource Members

		public virtual IExpression Source
		{
			get { return null; }
		}
		#endregion

		#region IReferenceExpression Members

		public IExpression NameQualifier
		{
			get { return _NameQualifier; }
			set { SetNameQualifier(value as LiteExpression); }
		}

		public string QuaifiedName
		{
			get { return FullSignature; }
		}

		/// <summary>
		/// Stored in _Flags through LiteElementHelper under position 4, so any other flag kept in
		/// _Flags must not use 4.
		/// </summary>
		public bool IsMulOperator
		{
			get { return LiteElementHelper.BitIsSet(_Flags, 4); }
			set { LiteElementHelper.ChangeBit(ref _Flags, 4, value); }
		}

		#endregion
		public virtual string FullSignature
		{
			get
			{
				// For example, with a signature part of Encoding and a Source reference whose
				// FullSignature is System.Text, left becomes System.Text and the result is
				// System.Text.Encoding. A Source that is neither a reference nor a base or this
				// reference leaves left empty, and only Encoding is returned.
				string result = GetSignaturePart();
				string left = string.Empty;
				if (Source == null)
				{
					// With no Source, only a XAML element reference on the left side of a property
					// initializer gets a prefix. That prefix comes from the enclosing object
					// creation's type, or otherwise from the enclosing markup extension's source.
					if (!LiteModelUtils.IsXamlElementReference(this))
						return result;
					IElement parent = XamlResolvingHelper.GetParentXamlPropertyInitializer(this);
					if (XamlResolvingHelper.IsXamlPropertyInitializerLeftSide(parent, this))
					{
						IElement reference = GetParent(LanguageElementType.ObjectCreationExpression, LanguageElementType.XamlMarkupExtensionExpression);
						IObjectCreationExpression createExp = reference as IObjectCreationExpression;
						if (createExp != null && createExp.ObjectType != null)
							left = ((IReferenceExpression)createExp.ObjectType).FullSignature;
						else
						{
							IMarkupExtensionExpression markup = reference as IMarkupExtensionExpression;
							if (markup != null && markup.Source is IReferenceExpression)
								left = ((IReferenceExpression)markup.Source).FullSignature;
						}
					}
				}
				else if (Source is IReferenceExpression)
					left = ((IReferenceExpression)Source).FullSignature;
				else if (Source is IBaseReferenceExpression || Source is IThisReferenceExpression)
					left = Source.Name;
				if (string.IsNullOrEmpty(left))
					return result;
				return string.Format("{0}.{1}", left, result);
			}
		}
		#endregion
	}
}
