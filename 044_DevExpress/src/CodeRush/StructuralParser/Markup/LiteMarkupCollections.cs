namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The attributes of a lite HTML element.</summary>
	internal class LiteHtmlAttributeCollection : NodeList, IHtmlAttributeCollection, ISerializableCollection
	{
		public LiteHtmlAttributeCollection()
		{
		}
		public LiteHtmlAttributeCollection(int capacity)
		{
			Capacity = capacity;
		}
		IHtmlAttribute IHtmlAttributeCollection.this[int index] { get { return this[index] as IHtmlAttribute; } }
		public CollectionType CollectionType { get { return CollectionType.LiteHtmlAttributeCollection; } }
	}

	/// <summary>The attribute declarations of a lite &lt;!ATTLIST&gt;.</summary>
	internal class LiteXmlAttributeDeclarationCollection : NodeList, IXmlAttributeDeclarationCollection, ISerializableCollection
	{
		public LiteXmlAttributeDeclarationCollection()
		{
		}
		public LiteXmlAttributeDeclarationCollection(int capacity)
		{
			Capacity = capacity;
		}
		IXmlAttributeDeclaration IXmlAttributeDeclarationCollection.this[int index] { get { return this[index] as IXmlAttributeDeclaration; } }
		public CollectionType CollectionType { get { return CollectionType.LiteXmlAttributeDeclarationCollection; } }
	}

	/// <summary>The particles of a lite choice or sequence.</summary>
	internal class LiteXmlContentParticleCollection : NodeList, IXmlContentParticleCollection, ISerializableCollection
	{
		public LiteXmlContentParticleCollection()
		{
		}
		public LiteXmlContentParticleCollection(int capacity)
		{
			Capacity = capacity;
		}
		IXmlContentParticle IXmlContentParticleCollection.this[int index] { get { return this[index] as IXmlContentParticle; } }
		public CollectionType CollectionType { get { return CollectionType.LiteXmlContentParticleCollection; } }
	}

	/// <summary>The selectors of a lite CSS rule.</summary>
	internal class LiteCssSelectorCollection : NodeList, ICssSelectorCollection, ISerializableCollection
	{
		public LiteCssSelectorCollection()
		{
		}
		public LiteCssSelectorCollection(int capacity)
		{
			Capacity = capacity;
		}
		ICssSelector ICssSelectorCollection.this[int index] { get { return this[index] as ICssSelector; } }
		public CollectionType CollectionType { get { return CollectionType.LiteCssSelectorCollection; } }
	}

	internal class LiteCssExpressionCollection : NodeList, ICssExpressionCollection, ISerializableCollection
	{
		public LiteCssExpressionCollection()
		{
		}
		public LiteCssExpressionCollection(int capacity)
		{
			Capacity = capacity;
		}
		ICssExpression ICssExpressionCollection.this[int index] { get { return this[index] as ICssExpression; } }
		public CollectionType CollectionType { get { return CollectionType.LiteCssExpressionCollection; } }
	}

	/// <summary>The property declarations of a lite CSS rule or page style.</summary>
	internal class LiteCssPropertyDeclarationCollection : NodeList, ICssPropertyDeclarationCollection, ISerializableCollection
	{
		public LiteCssPropertyDeclarationCollection()
		{
		}
		public LiteCssPropertyDeclarationCollection(int capacity)
		{
			Capacity = capacity;
		}
		ICssPropertyDeclaration ICssPropertyDeclarationCollection.this[int index] { get { return this[index] as ICssPropertyDeclaration; } }
		public CollectionType CollectionType { get { return CollectionType.LiteCssPropertyDeclarationCollection; } }
	}

	/// <summary>The rules and directives of a lite style sheet.</summary>
	internal class LiteCssElementCollection : NodeList, ICssElementCollection, ISerializableCollection
	{
		public LiteCssElementCollection()
		{
		}
		public LiteCssElementCollection(int capacity)
		{
			Capacity = capacity;
		}
		ICssElement ICssElementCollection.this[int index] { get { return this[index] as ICssElement; } }
		public CollectionType CollectionType { get { return CollectionType.LiteCssElementCollection; } }
	}

	/// <summary>The values of a lite property declaration, or the parameters of a function.</summary>
	internal class LiteCssTermCollection : NodeList, ICssTermCollection, ISerializableCollection
	{
		public LiteCssTermCollection()
		{
		}
		public LiteCssTermCollection(int capacity)
		{
			Capacity = capacity;
		}
		ICssTerm ICssTermCollection.this[int index] { get { return this[index] as ICssTerm; } }
		public CollectionType CollectionType { get { return CollectionType.LiteCssTermCollection; } }
	}
}
