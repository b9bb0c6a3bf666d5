using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.Xaml {
	/// <summary>
	/// The declarations a XAML document's markup names, in its project's compilation: an element names its type (a
	/// property element, Type.Property, that type's property), an attribute the property of its element's type (an
	/// attached one, Type.Property, that type's property). Element names are read by their XML namespaces: a
	/// "clr-namespace:" or "using:" namespace names a CLR namespace, any other the CLR namespaces that the referenced
	/// assemblies map to it (XmlnsDefinitionAttribute).
	/// </summary>
	public class DocumentSemanticModel {
		const string ClrNamespacePrefix = "clr-namespace:", UsingPrefix = "using:";
		readonly Compilation compilation;
		Dictionary<string, List<string>> xmlnsDefinitions;

		public DocumentSemanticModel(Compilation compilation) {
			this.compilation = compilation;
		}

		public Task<ISymbol> FindDeclarationAsync(SyntaxNode node) {
			return Task.FromResult(FindDeclaration(node));
		}

		ISymbol FindDeclaration(SyntaxNode node) {
			if (node == null)
				return null;
			switch (node.Kind()) {
				case SyntaxKind.XmlElement:
					return FindElementDeclaration(((XmlElementSyntax)node).StartTag.Name, node);
				case SyntaxKind.XmlEmptyElement:
					return FindElementDeclaration(((XmlEmptyElementSyntax)node).Name, node);
				case SyntaxKind.XmlAttribute:
					return FindAttributeDeclaration((XmlAttributeSyntax)node);
			}
			return null;
		}

		ISymbol FindElementDeclaration(XmlNodeSyntax name, SyntaxNode element) {
			string prefix, localName;
			if (!GetName(name, out prefix, out localName))
				return null;
			int dot = localName.IndexOf('.');
			if (dot < 0)
				return FindType(prefix, localName, element);
			// A property element: Type.Property.
			return FindProperty(FindType(prefix, localName.Substring(0, dot), element), localName.Substring(dot + 1));
		}

		ISymbol FindAttributeDeclaration(XmlAttributeSyntax attribute) {
			string prefix, localName;
			if (!GetName(attribute.Name, out prefix, out localName) || prefix == "xmlns" || (prefix == null && localName == "xmlns"))
				return null;
			int dot = localName.IndexOf('.');
			if (dot >= 0)
				return FindProperty(FindType(prefix, localName.Substring(0, dot), attribute), localName.Substring(dot + 1));
			// A prefixed attribute of no type (x:Name, x:Key) is the markup's own.
			if (prefix != null)
				return null;
			var element = attribute.Parent as XmlNodeSyntax;
			var elementType = FindDeclaration(element is XmlElementStartTagSyntax ? element.Parent : element) as INamedTypeSymbol;
			return FindProperty(elementType, localName);
		}

		static bool GetName(SyntaxNode name, out string prefix, out string localName) {
			prefix = localName = null;
			var xmlName = name as XmlNameSyntax;
			if (xmlName == null)
				return false;
			prefix = xmlName.Prefix?.Name.ValueText;
			localName = xmlName.LocalName.ValueText;
			return !string.IsNullOrEmpty(localName);
		}

		static IPropertySymbol FindProperty(INamedTypeSymbol type, string name) {
			for (INamedTypeSymbol t = type; t != null; t = t.BaseType) {
				IPropertySymbol property = t.GetMembers(name).OfType<IPropertySymbol>().FirstOrDefault();
				if (property != null)
					return property;
			}
			return null;
		}

		INamedTypeSymbol FindType(string prefix, string typeName, SyntaxNode scope) {
			string xmlNamespace = FindXmlNamespace(prefix, scope);
			if (xmlNamespace == null)
				return null;
			foreach (string clrNamespace in GetClrNamespaces(xmlNamespace)) {
				INamedTypeSymbol type = compilation.GetTypeByMetadataName(string.IsNullOrEmpty(clrNamespace) ? typeName : clrNamespace + "." + typeName);
				if (type != null)
					return type;
			}
			return null;
		}

		/// <summary>The namespace the prefix (null: the default one) is declared for on the node or the nearest element around it.</summary>
		static string FindXmlNamespace(string prefix, SyntaxNode scope) {
			for (SyntaxNode node = scope; node != null; node = node.Parent) {
				SyntaxList<XmlNodeSyntax> attributes;
				if (node is XmlElementSyntax)
					attributes = ((XmlElementSyntax)node).StartTag.Attributes;
				else if (node is XmlEmptyElementSyntax)
					attributes = ((XmlEmptyElementSyntax)node).Attributes;
				else
					continue;
				foreach (XmlAttributeSyntax attribute in attributes.OfType<XmlAttributeSyntax>()) {
					string attributePrefix, localName;
					if (!GetName(attribute.Name, out attributePrefix, out localName))
						continue;
					bool declares = prefix == null ? attributePrefix == null && localName == "xmlns" : attributePrefix == "xmlns" && localName == prefix;
					var value = attribute.Value as XmlStringSyntax;
					if (declares && value != null)
						return string.Concat(value.TextTokens.Select(t => t.ValueText));
				}
			}
			return null;
		}

		IEnumerable<string> GetClrNamespaces(string xmlNamespace) {
			if (xmlNamespace.StartsWith(ClrNamespacePrefix, StringComparison.Ordinal))
				return new[] { xmlNamespace.Substring(ClrNamespacePrefix.Length).Split(';')[0].Trim() };
			if (xmlNamespace.StartsWith(UsingPrefix, StringComparison.Ordinal))
				return new[] { xmlNamespace.Substring(UsingPrefix.Length).Trim() };
			List<string> clrNamespaces;
			return XmlnsDefinitions.TryGetValue(xmlNamespace, out clrNamespaces) ? clrNamespaces : Enumerable.Empty<string>();
		}

		/// <summary>The XmlnsDefinition attributes of the compilation's assembly and the assemblies it references, by XML namespace.</summary>
		Dictionary<string, List<string>> XmlnsDefinitions {
			get {
				if (xmlnsDefinitions != null)
					return xmlnsDefinitions;
				var result = new Dictionary<string, List<string>>();
				var assemblies = new[] { compilation.Assembly }.Concat(compilation.References.Select(r => compilation.GetAssemblyOrModuleSymbol(r)).OfType<IAssemblySymbol>());
				foreach (IAssemblySymbol assembly in assemblies)
					foreach (AttributeData attribute in assembly.GetAttributes()) {
						if (attribute.AttributeClass?.Name != "XmlnsDefinitionAttribute" || attribute.ConstructorArguments.Length != 2)
							continue;
						var xmlNamespace = attribute.ConstructorArguments[0].Value as string;
						var clrNamespace = attribute.ConstructorArguments[1].Value as string;
						if (xmlNamespace == null || clrNamespace == null)
							continue;
						List<string> clrNamespaces;
						if (!result.TryGetValue(xmlNamespace, out clrNamespaces))
							result[xmlNamespace] = clrNamespaces = new List<string>();
						if (!clrNamespaces.Contains(clrNamespace))
							clrNamespaces.Add(clrNamespace);
					}
				return xmlnsDefinitions = result;
			}
		}
	}
}
