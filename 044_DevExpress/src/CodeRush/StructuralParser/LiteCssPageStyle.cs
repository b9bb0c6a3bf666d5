/*
 * Models a CSS page style as an element whose children are property declarations held in a lazily
 * created collection. AddProperty parents each declaration to this style before storing it.
 * Cloning, visiting, child enumeration, serialization and child replacement all work on that same
 * collection after the base behavior. The Properties getter creates the collection on demand,
 * while PropertyCount and the interface property read the field without creating it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Represents CSS page style.
	/// </summary>
	internal class LiteCssPageStyle : LiteCssElement, ICssPageStyle {
		#region Fields
		private LiteCssPropertyDeclarationCollection _Properties;
		#endregion
		#region Overrides
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCssPageStyle element = source as LiteCssPageStyle;
			if (element == null)
				return;
			// The clone gets its own collection holding copies of each declaration, so AddProperty
			// parents the copies to the clone and nothing is shared with the source.
			_Properties = new LiteCssPropertyDeclarationCollection();
			if (element._Properties != null) {
				foreach (LiteElement property in element._Properties) {
					AddProperty(property.Clone() as LiteCssPropertyDeclaration);
				}
			}
		}
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			// Checking PropertyCount first avoids iterating a field that is still null.
			if (PropertyCount > 0) {
				foreach (IElement property in _Properties) {
					visitor.Visit(property);
				}
			}
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement element in base.GetAllChildren())
				yield return element;
			if (PropertyCount > 0) {
				foreach (IElement property in _Properties)
					yield return property;
			}
		}
		public void AddProperty(LiteCssPropertyDeclaration property) {
			if (property == null)
				return;
			property.SetParent(this);
			Properties.Add(property);
		}
		#endregion
		#region LiteElement Members
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteCssPageStyle result = new LiteCssPageStyle();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			ReadElements(ref _Properties, reader, FirstSourceFile);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _Properties);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_Properties == null)
				base.ReplaceChild(oldElement, newElement);
			else {
				int index = _Properties.IndexOf(oldElement);
				if (index < 0)
					base.ReplaceChild(oldElement, newElement);
				else {
					// A null replacement is passed to the base instead of storing a null entry in
					// the collection.
					if (newElement == null)
						base.ReplaceChild(oldElement, newElement);
					else
						_Properties[index] = newElement;
				}
			}
		}
		#endregion
		public override LanguageElementType ElementType { get { return LanguageElementType.CssPageStyle; } }
		/// <summary>
		/// Gets a collection of child <see cref="LiteCssPropertyDeclaration" /> elements.
		/// </summary>
		public LiteCssPropertyDeclarationCollection Properties {
			get {
				if (_Properties == null)
					_Properties = new LiteCssPropertyDeclarationCollection();
				return _Properties;
			}
		}
		/// <summary>
		/// Gets a count of <see cref="LiteCssPropertyDeclaration" /> child elements.
		/// </summary>
		public int PropertyCount {
			get {
				if (_Properties == null)
					return 0;
				return _Properties.Count;
			}
		}
		/// <summary>
		/// Returns null when no property was ever added or read, unlike the class's own Properties
		/// getter.
		/// </summary>
		ICssPropertyDeclarationCollection ICssPageStyle.Properties {
			get { return _Properties; }
		}
	}
}
