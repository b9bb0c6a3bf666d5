using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The lite form of x.&lt;name&gt; and x...&lt;name&gt;: the qualifier is the source.</summary>
	[Serializable]
	internal class LiteXmlElementReferenceExpression : LiteQualifiedElementReferenceExpression, IXmlElementReferenceExpression
	{
		public LiteXmlElementReferenceExpression()
		{
		}
		public LiteXmlElementReferenceExpression(LiteExpression qualifier, string name, XmlReferenceType referenceType)
			: base(qualifier, name)
		{
			XmlReferenceType = referenceType;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteXmlElementReferenceExpression reference = source as LiteXmlElementReferenceExpression;
			if (reference != null)
				XmlReferenceType = reference.XmlReferenceType;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteXmlElementReferenceExpression result = new LiteXmlElementReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve((IXmlElementReferenceExpression)this);
		}
		/// <summary>The axis follows the qualified reference's data; ReadData reads it back in the same place.</summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			writer.Write((byte)XmlReferenceType);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			XmlReferenceType = (XmlReferenceType)reader.ReadByte();
		}
		public XmlReferenceType XmlReferenceType { get; set; }
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlElementReferenceExpression; } }
	}

	/// <summary>The lite form of x.@name: the qualifier is the source.</summary>
	[Serializable]
	internal class LiteXmlAttributeReferenceExpression : LiteQualifiedElementReferenceExpression, IXmlAttributeReferenceExpression
	{
		public LiteXmlAttributeReferenceExpression()
		{
		}
		public LiteXmlAttributeReferenceExpression(LiteExpression qualifier, string name)
			: base(qualifier, name)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteXmlAttributeReferenceExpression result = new LiteXmlAttributeReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve((IXmlAttributeReferenceExpression)this);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlAttributeReferenceExpression; } }
	}
}
