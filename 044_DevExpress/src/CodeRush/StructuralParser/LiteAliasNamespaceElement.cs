/*
 * Merges several namespace elements that share one name into a single namespace view. AddNamespace
 * appends the source's types and folds its child namespaces in by name. A new name is added as is,
 * and a name already held by another alias element is merged into it recursively. A name held by a
 * plain namespace is replaced by a new alias element built from both. The private Namespaces and
 * Types properties create their collections on first use, and the element reports no children to
 * visitors or tree walks and ignores ReplaceChild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	class LiteAliasNamespaceElement : LiteSolidElement, INamespaceElement
	{
		private string _Name;
		private LiteNamespaceElementCollection _Namespaces;
		private LiteTypeElementCollection _Types;

		public LiteAliasNamespaceElement() : base()
		{
		}

		public LiteAliasNamespaceElement(string name) : base()
		{
			_Name = name;
		}

		#region LiteSolidElement override

		/// <summary>
		/// Searches linearly by exact Name, skipping null entries, and returns the first match or
		/// null when none matches.
		/// </summary>
		private INamespaceElement GetExistingNamespace(string name)
		{
			foreach (INamespaceElement existingNamespace in Namespaces)
			{
				if (existingNamespace == null)
					continue;

				if (existingNamespace.Name == name)
					return existingNamespace;
			}

			return null;
		}

		private void AddNamespaces(INamespaceElementCollection namespaces)
		{
			if (namespaces == null)
				return;

			foreach (INamespaceElement aNamespace in namespaces)
			{
				if (aNamespace == null)
					continue;
				string aNamespaceName = aNamespace.Name;
				INamespaceElement namespaceToReplace = GetExistingNamespace(aNamespaceName);

				// Example: if Namespaces holds a plain namespace A and the incoming source also
				// has an A, the old A is removed and replaced by an alias A that combines both. A
				// third A arriving later is then merged into that alias.
				if (namespaceToReplace == null)
					Namespaces.Add(aNamespace);
				else if (namespaceToReplace is LiteAliasNamespaceElement)
					((LiteAliasNamespaceElement)namespaceToReplace).AddNamespace(aNamespace);
				else
				{
					Namespaces.Remove(namespaceToReplace);

					LiteAliasNamespaceElement replacement = new LiteAliasNamespaceElement(aNamespaceName);
					replacement.AddNamespace(namespaceToReplace);
					replacement.AddNamespace(aNamespace);
					Namespaces.Add(replacement);
				}
			}
		}

		private void AddTypes(ITypeElementCollection types)
		{
			if (types == null)
				return;

			// Types are appended as given, with no check for names that are already present.
			Types.AddRange(types);
		}

		protected override void Accept(IElementVisitor visitor)
		{
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;

			base.CloneDataFrom(source, options);
			// A source of another type supplies only the base data; the name and both collections
			// are left as they were.
			if (!(source is LiteAliasNamespaceElement))
				return;

			LiteAliasNamespaceElement literal = (LiteAliasNamespaceElement)source;
			_Name = literal._Name;
			if (literal.Types != null)
				_Types = literal.Types.DeepClone(options) as LiteTypeElementCollection;
			if (literal._Namespaces != null)
				_Namespaces = literal._Namespaces.DeepClone(options) as LiteNamespaceElementCollection;
		}

		#endregion

		/// <summary>
		/// Null is ignored; types are added before child namespaces, and only the source's contents
		/// are kept, not the source element itself.
		/// </summary>
		public void AddNamespace(INamespaceElement aNamespace)
		{
			if (aNamespace == null)
				return;
			AddTypes(aNamespace.Types);
			AddNamespaces(aNamespace.Namespaces);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAliasNamespaceElement literal = new LiteAliasNamespaceElement();
			literal.CloneDataFrom(this, options);
			return literal;
		}

		#region Public Properties

		private LiteNamespaceElementCollection Namespaces
		{
			get
			{
				if (_Namespaces == null)
					_Namespaces = new LiteNamespaceElementCollection();
				return _Namespaces;
			}
		}

		private LiteTypeElementCollection Types
		{
			get
			{
				if (_Types == null)
					_Types = new LiteTypeElementCollection();
				return _Types;
			}
		}

		public override string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
			}
		}

		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.Namespace;
			}
		}

		public override int ImageIndex
		{
			get
			{
				return 32;
			}
		}

		INamespaceElementCollection INamespaceElement.Namespaces
		{
			get
			{
				return Namespaces;
			}
		}
		ITypeElementCollection INamespaceElement.Types
		{
			get
			{
				return Types;
			}
		}

		#endregion
	}
}
