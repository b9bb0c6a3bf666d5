/*
 * HTML attribute node that extends the XML attribute with an optional inline expression child and
 * a script language. SetInlineExpression owns the expression and makes this attribute its parent,
 * and replacement, cloning and binary reading all assign through it so the parent link stays in
 * step. Visiting and child enumeration take the base attribute first and the expression last.
 * Serialization adds the expression and then the language as one byte after the base data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteHtmlAttribute : LiteXmlAttribute, IHtmlAttribute, IXmlAttribute, IXmlNode, IElement {
		/// <summary>
		/// Optional child expression; null means the attribute has none, and every traversal checks
		/// for that.
		/// </summary>
		LiteExpression _InlineExpression;
		/// <summary>
		/// Persisted as a single byte, so a value must fit in 0–255 to round-trip through Write and
		/// ReadData.
		/// </summary>
		DotNetLanguageType _ScriptLanguage;
		public LiteHtmlAttribute() : base(String.Empty) {
		}
		public LiteHtmlAttribute(LiteExpression inlineExpression) : this(inlineExpression, String.Empty) {
			SetInlineExpression(inlineExpression);
		}
		/// <summary>
		/// The name is left empty; it can be set later through the inherited Name setter.
		/// </summary>
		public LiteHtmlAttribute(LiteExpression inlineExpression, string value) : this(String.Empty, inlineExpression, value) {
		}

		public LiteHtmlAttribute(string name, LiteExpression inlineExpression, string value)
			: base(name, value) {
			SetInlineExpression(inlineExpression);
		}

		/// <summary>
		/// If oldElement is the inline expression, newElement takes its place and is reparented; a
		/// newElement that isn't a LiteExpression becomes null and removes the expression. Any
		/// other element is passed to the base attribute.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_InlineExpression == oldElement)
				SetInlineExpression(newElement as LiteExpression);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		#region Overriden LiteElement methods
		/// <summary>
		/// The base attribute is visited first, then the inline expression if one is present.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_InlineExpression != null)
				visitor.Visit(_InlineExpression);
		}
		/// <summary>
		/// Yields the base children first and the inline expression last, the same order Accept
		/// uses.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement child in base.GetAllChildren())
				yield return child;
			if (_InlineExpression != null)
				yield return _InlineExpression;
		}
		/// <summary>
		/// Assigns the expression and makes this attribute its parent; a null argument clears the
		/// field and leaves no parent to set.
		/// </summary>
		protected void SetInlineExpression(LiteExpression inlineExpression) {
			_InlineExpression = inlineExpression;
			if (_InlineExpression == null)
				return;
			_InlineExpression.SetParent(this);
		}
		/// <summary>
		/// ScriptLanguage is copied here, so a clone keeps the source's language.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteHtmlAttribute))
				return;
			LiteHtmlAttribute sourceAttribute = (LiteHtmlAttribute)source;
			_ScriptLanguage = sourceAttribute._ScriptLanguage;
			// The source's expression is cloned with the same options and stored through
			// SetInlineExpression, so the new expression's parent is this clone and not the
			// source.
			if (sourceAttribute._InlineExpression != null)
				SetInlineExpression(sourceAttribute._InlineExpression.Clone(options) as LiteExpression);
		}
		#endregion
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteHtmlAttribute result = new LiteHtmlAttribute();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// A null resolver gives null; otherwise the resolver's own Resolve for this element
		/// decides the result.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			else
				return resolver.Resolve(this);
		}
		#region ILiteElement preservation
		/// <summary>
		/// Reads in the order Write produces: base data, the expression (possibly null), then the
		/// language byte. The expression is parented to this attribute after it is read.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			_InlineExpression = LiteElement.Read(reader, FirstSourceFile) as LiteExpression;
			if (_InlineExpression != null)
				SetInlineExpression(_InlineExpression);
			_ScriptLanguage = (DotNetLanguageType)reader.ReadByte();
		}
		/// <summary>
		/// Writes base data, then the inline expression, then the language as one byte, which is
		/// the layout ReadData expects.
		/// </summary>
		public override void Write(BinaryWriter writer) {
			base.Write(writer);
			LiteElement.Write(writer, _InlineExpression);
			writer.Write((byte)_ScriptLanguage);
		}
		#endregion

		public override LanguageElementType ElementType { get { return LanguageElementType.HtmlAttribute; } }
		public override int ImageIndex { get { return 71; } }
		#region IHtmlAttribute Members
		public DotNetLanguageType ScriptLanguage {
			get { return _ScriptLanguage; }
			set { _ScriptLanguage = value; }
		}
		/// <summary>
		/// Explicit implementation that exposes the expression read-only to IHtmlAttribute callers.
		/// </summary>
		IExpression IHtmlAttribute.InlineExpression { get { return _InlineExpression; } }
		DotNetLanguageType IHtmlAttribute.ScriptLanguage { get { return _ScriptLanguage; } }
		#endregion
	}
}
