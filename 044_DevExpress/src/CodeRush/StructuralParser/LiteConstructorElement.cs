/*
 * Models a constructor as a method element that may own one initializer element. SetInitializer
 * makes this constructor the initializer's parent. Cloning deep-copies the initializer. Visiting
 * and descendant enumeration handle it after the base method's children. Binary serialization
 * writes it after the base data.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[System.Serializable]
	class LiteConstructorElement : LiteMethodElement {
		LiteConstructorInitializerElement _Initializer;
		public LiteConstructorElement()
			: base() {
		}
		public LiteConstructorElement(string name)
			: base(name) {
		}
		public LiteConstructorElement(string name, LiteConstructorInitializerElement initializer)
			: this(name) {
			SetInitializer(initializer);
		}
		/// <summary>
		/// Every path that assigns the initializer goes through here: constructor, clone, read and
		/// property setter. That way this element always becomes its parent. Passing null clears
		/// the initializer without error.
		/// </summary>
		protected void SetInitializer(LiteConstructorInitializerElement initializer) {
			_Initializer = initializer;
			if (_Initializer != null)
				_Initializer.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// Base data is copied even from a source that is not a constructor; the cast is needed
			// only to copy the initializer.
			if (!(source is LiteConstructorElement))
				return;
			LiteConstructorElement castSource = source as LiteConstructorElement;
			if (castSource._Initializer != null)
				SetInitializer(castSource._Initializer.Clone(options) as LiteConstructorInitializerElement);
		}
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_Initializer != null)
				visitor.Visit(_Initializer);
		}
		/// <summary>
		/// Lets the iterator below reach the base implementation through an ordinary method instead
		/// of calling base inside the iterator body.
		/// </summary>
		IEnumerable<IElement> GetBaseDescendantChildrenOverride() {
			return base.GetDescendantChildrenOverride();
		}
		protected override IEnumerable<IElement> GetDescendantChildrenOverride() {
			foreach (IElement element in GetBaseDescendantChildrenOverride())
				yield return element;
			if (_Initializer != null)
				yield return _Initializer;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteConstructorElement result = new LiteConstructorElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// The read order must mirror WriteData: base data first, then the initializer element.
			SetInitializer((LiteConstructorInitializerElement)LiteElement.Read(reader, FirstFile as SourceFile));
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _Initializer);
		}
		public override bool IsConstructor {
			get { return true; }
		}
		public override MethodTypeEnum MethodType {
			get { return MethodTypeEnum.Constructor; }
		}
		public IConstructorInitializerElement Initializer {
			get { return _Initializer; }
			// Any value that is not a LiteConstructorInitializerElement becomes null through the
			// as-cast, which clears the initializer.
			set { SetInitializer(value as LiteConstructorInitializerElement); }
		}
	}
}
