/*
 * Represents a reference to a method by name, optionally qualified by a source expression. The
 * name is a plain field, while the source is a child node attached through SetSource. Visiting and
 * child enumeration handle the source first and then hand over to the base class. Serialization
 * adds only the source after the base data, and cloning copies the name and a cloned source.
 */
namespace DevExpress.CodeRush.StructuralParser {
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Collections.Generic;

	[Serializable]
	internal class LiteMethodReferenceExpression : LiteReferenceExpression, IMethodReferenceExpression {
		string _Name;
		LiteExpression _Source;
		public LiteMethodReferenceExpression() : base() {
		}
		public LiteMethodReferenceExpression(LiteExpression source, string name)
			: base() {
			_Name = name;
			SetSource(source);
		}
		protected void SetSource(LiteExpression source) {
			_Source = source;
			if(_Source == null)
				return;
			_Source.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMethodReferenceExpression))
				return;
			LiteMethodReferenceExpression mrSource = (LiteMethodReferenceExpression)source;
			// The name is copied even when the source is null, so a clone of an unqualified
			// reference keeps its name.
			_Name = mrSource._Name;
			if (mrSource._Source != null)
				SetSource(mrSource._Source.Clone(options) as LiteExpression);
		}
		protected override void Accept(IElementVisitor visitor) {
			if(_Source != null)
				visitor.Visit(_Source);
			base.Accept(visitor);
		}
		/// <summary>
		/// Wraps base.GetAllChildren so the iterator below reaches the base implementation through
		/// an ordinary method call rather than a base access inside the iterator body.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_Source != null)
				yield return _Source;
			foreach(IElement item in GetBaseAllChildren())
				yield return item;
		}
		/// <summary>
		/// The source is replaced here; other children are passed to the base class.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(oldElement == _Source)
				SetSource(newElement as LiteExpression);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMethodReferenceExpression result = new LiteMethodReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			return resolver.Resolve(this as IMethodReferenceExpression);
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			// ReadData reads the source right after the base data, so this order must stay in step
			// with it.
			LiteElement.Write(writer, _Source);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			SetSource((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.MethodReferenceExpression; }
		}
		public override int ImageIndex {
			get { return 95; }
		}
		public override string Name {
			get { return _Name; }
			set { _Name = value; }
		}
		public override IExpression Source {
			get { return _Source; }
		}
	}
}
