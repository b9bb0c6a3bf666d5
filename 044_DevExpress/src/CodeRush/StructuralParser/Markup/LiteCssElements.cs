using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Reading, writing and cloning of the child lists of the lite CSS elements.</summary>
	internal static class LiteCssListHelper
	{
		public static void CloneInto<T>(LiteElement owner, NodeList source, T target) where T : NodeList
		{
			if (source == null)
				return;
			foreach (LiteElement element in source)
			{
				LiteElement clone = element == null ? null : element.Clone() as LiteElement;
				if (clone == null)
					continue;
				clone.SetParent(owner);
				target.Add(clone);
			}
		}
		public static bool Replace(NodeList list, LiteElement oldElement, LiteElement newElement)
		{
			if (list == null || newElement == null)
				return false;
			int index = list.IndexOf(oldElement);
			if (index < 0)
				return false;
			list[index] = newElement;
			return true;
		}
		public static void WriteStrings(BinaryWriter writer, List<string> strings)
		{
			writer.Write(strings.Count);
			foreach (string item in strings)
				writer.Write(item ?? string.Empty);
		}
		public static void ReadStrings(BinaryReader reader, List<string> strings)
		{
			strings.Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
				strings.Add(reader.ReadString());
		}
	}

	/// <summary>A lite rule: selectors { properties }.</summary>
	internal class LiteCssStyleRule : LiteCssElement, ICssStyleRule
	{
		LiteCssSelectorCollection _Selectors;
		LiteCssPropertyDeclarationCollection _Properties;

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCssStyleRule rule = source as LiteCssStyleRule;
			if (rule == null)
				return;
			_Selectors = null;
			_Properties = null;
			if (rule._Selectors != null)
				LiteCssListHelper.CloneInto(this, rule._Selectors, Selectors);
			if (rule._Properties != null)
				LiteCssListHelper.CloneInto(this, rule._Properties, Properties);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			foreach (IElement element in GetOwnChildren())
				visitor.Visit(element);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement element in base.GetAllChildren())
				yield return element;
			foreach (IElement element in GetOwnChildren())
				yield return element;
		}
		IEnumerable<IElement> GetOwnChildren()
		{
			if (_Selectors != null)
				foreach (IElement selector in _Selectors)
					yield return selector;
			if (_Properties != null)
				foreach (IElement property in _Properties)
					yield return property;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (!LiteCssListHelper.Replace(_Selectors, oldElement, newElement) && !LiteCssListHelper.Replace(_Properties, oldElement, newElement))
				base.ReplaceChild(oldElement, newElement);
		}
		public void AddSelector(LiteCssSelector selector)
		{
			if (selector == null)
				return;
			selector.SetParent(this);
			Selectors.Add(selector);
		}
		public void AddProperty(LiteCssPropertyDeclaration property)
		{
			if (property == null)
				return;
			property.SetParent(this);
			Properties.Add(property);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteCssStyleRule result = new LiteCssStyleRule();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>Selectors first, then properties; WriteData writes them in the same order.</summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements(ref _Selectors, reader, FirstSourceFile);
			ReadElements(ref _Properties, reader, FirstSourceFile);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _Selectors);
			Write(writer, _Properties);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CssStyleRule; } }
		public LiteCssSelectorCollection Selectors
		{
			get
			{
				if (_Selectors == null)
					_Selectors = new LiteCssSelectorCollection();
				return _Selectors;
			}
		}
		public LiteCssPropertyDeclarationCollection Properties
		{
			get
			{
				if (_Properties == null)
					_Properties = new LiteCssPropertyDeclarationCollection();
				return _Properties;
			}
		}
		ICssSelectorCollection ICssStyleRule.Selectors { get { return Selectors; } }
		ICssPropertyDeclarationCollection ICssStyleRule.Properties { get { return Properties; } }
	}

	/// <summary>A lite property declaration: name: values [!important].</summary>
	internal class LiteCssPropertyDeclaration : LiteCssElement, ICssPropertyDeclaration
	{
		LiteCssTermCollection _Values;

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCssPropertyDeclaration property = source as LiteCssPropertyDeclaration;
			if (property == null)
				return;
			IsEqual = property.IsEqual;
			IsImportant = property.IsImportant;
			_Values = null;
			if (property._Values != null)
				LiteCssListHelper.CloneInto(this, property._Values, Values);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Values != null)
				foreach (IElement value in _Values)
					visitor.Visit(value);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement element in base.GetAllChildren())
				yield return element;
			if (_Values != null)
				foreach (IElement value in _Values)
					yield return value;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (!LiteCssListHelper.Replace(_Values, oldElement, newElement))
				base.ReplaceChild(oldElement, newElement);
		}
		public void AddValue(LiteCssTerm value)
		{
			if (value == null)
				return;
			value.SetParent(this);
			Values.Add(value);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteCssPropertyDeclaration result = new LiteCssPropertyDeclaration();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			IsEqual = reader.ReadBoolean();
			IsImportant = reader.ReadBoolean();
			ReadElements(ref _Values, reader, FirstSourceFile);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			writer.Write(IsEqual);
			writer.Write(IsImportant);
			Write(writer, _Values);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CssPropertyDeclaration; } }
		/// <summary>True where the name and the values are separated by '=' rather than ':'.</summary>
		public bool IsEqual { get; set; }
		public bool IsImportant { get; set; }
		public LiteCssTermCollection Values
		{
			get
			{
				if (_Values == null)
					_Values = new LiteCssTermCollection();
				return _Values;
			}
		}
		ICssTermCollection ICssPropertyDeclaration.Values { get { return Values; } }
	}

	/// <summary>A lite parenthesized term.</summary>
	internal class LiteCssExpression : LiteCssTerm, ICssExpression
	{
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCssExpression expression = source as LiteCssExpression;
			if (expression == null || expression.PrimitiveValue == null)
				return;
			PrimitiveValue = expression.PrimitiveValue.Clone() as LiteCssTerm;
			if (PrimitiveValue != null)
				PrimitiveValue.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (PrimitiveValue != null)
				visitor.Visit(PrimitiveValue);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement element in base.GetAllChildren())
				yield return element;
			if (PrimitiveValue != null)
				yield return PrimitiveValue;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement != null && oldElement == PrimitiveValue)
			{
				PrimitiveValue = newElement as LiteCssTerm;
				if (PrimitiveValue != null)
					PrimitiveValue.SetParent(this);
			}
			else
				base.ReplaceChild(oldElement, newElement);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteCssExpression result = new LiteCssExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			PrimitiveValue = LiteElement.Read(reader, FirstSourceFile) as LiteCssTerm;
			if (PrimitiveValue != null)
				PrimitiveValue.SetParent(this);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, PrimitiveValue);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CssExpression; } }
		public LiteCssTerm PrimitiveValue { get; set; }
		ICssTerm ICssExpression.PrimitiveValue { get { return PrimitiveValue; } }
	}

	/// <summary>A lite function term: name(parameters).</summary>
	internal class LiteCssFunctionReference : LiteCssTerm, ICssFunctionReference
	{
		LiteCssTermCollection _Parameters;

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCssFunctionReference function = source as LiteCssFunctionReference;
			if (function == null)
				return;
			_Parameters = null;
			if (function._Parameters != null)
				LiteCssListHelper.CloneInto(this, function._Parameters, Parameters);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Parameters != null)
				foreach (IElement parameter in _Parameters)
					visitor.Visit(parameter);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement element in base.GetAllChildren())
				yield return element;
			if (_Parameters != null)
				foreach (IElement parameter in _Parameters)
					yield return parameter;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (!LiteCssListHelper.Replace(_Parameters, oldElement, newElement))
				base.ReplaceChild(oldElement, newElement);
		}
		public void AddParameter(LiteCssTerm parameter)
		{
			if (parameter == null)
				return;
			parameter.SetParent(this);
			Parameters.Add(parameter);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteCssFunctionReference result = new LiteCssFunctionReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements(ref _Parameters, reader, FirstSourceFile);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _Parameters);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CssFunctionReference; } }
		public LiteCssTermCollection Parameters
		{
			get
			{
				if (_Parameters == null)
					_Parameters = new LiteCssTermCollection();
				return _Parameters;
			}
		}
		ICssTermCollection ICssFunctionReference.Parameters { get { return Parameters; } }
	}

	/// <summary>A lite @import: the source and the media types it is for.</summary>
	internal class LiteCssImportDirective : LiteCssElement, ICssImportDirective
	{
		readonly List<string> _SupportedMediaTypes = new List<string>();

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCssImportDirective directive = source as LiteCssImportDirective;
			if (directive == null)
				return;
			Source = directive.Source;
			_SupportedMediaTypes.Clear();
			_SupportedMediaTypes.AddRange(directive._SupportedMediaTypes);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteCssImportDirective result = new LiteCssImportDirective();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			Source = reader.ReadString();
			LiteCssListHelper.ReadStrings(reader, _SupportedMediaTypes);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			writer.Write(Source ?? string.Empty);
			LiteCssListHelper.WriteStrings(writer, _SupportedMediaTypes);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CssImportDirective; } }
		public string Source { get; set; }
		public List<string> SupportedMediaTypes { get { return _SupportedMediaTypes; } }
		IList<string> ICssImportDirective.SupportedMediaTypes { get { return _SupportedMediaTypes; } }
	}

	/// <summary>A lite @media directive: the media types it is for.</summary>
	internal class LiteCssMediaDirective : LiteCssElement, ICssMediaDirective
	{
		readonly List<string> _MediaTypes = new List<string>();

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCssMediaDirective directive = source as LiteCssMediaDirective;
			if (directive == null)
				return;
			_MediaTypes.Clear();
			_MediaTypes.AddRange(directive._MediaTypes);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteCssMediaDirective result = new LiteCssMediaDirective();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			LiteCssListHelper.ReadStrings(reader, _MediaTypes);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteCssListHelper.WriteStrings(writer, _MediaTypes);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CssMediaDirective; } }
		public List<string> MediaTypes { get { return _MediaTypes; } }
		IList<string> ICssMediaDirective.MediaTypes { get { return _MediaTypes; } }
	}

	/// <summary>A lite HTML comment tag in a style sheet.</summary>
	internal class LiteCssCommentTag : LiteCssElement, ICssCommentTag
	{
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCssCommentTag tag = source as LiteCssCommentTag;
			if (tag != null)
				Kind = tag.Kind;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteCssCommentTag result = new LiteCssCommentTag();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			Kind = (CssCommentTagKind)reader.ReadByte();
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			writer.Write((byte)Kind);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CssCommentTag; } }
		public CssCommentTagKind Kind { get; set; }
	}
}
