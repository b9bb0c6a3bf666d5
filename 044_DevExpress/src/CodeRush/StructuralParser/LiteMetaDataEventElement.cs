/*
 * Represents an event read from metadata as a tree element with three optional children: a type
 * reference, an add accessor and a remove accessor. Each child is stored through a setter that
 * makes this event its parent. Visiting, child enumeration, cloning, child replacement and binary
 * write and read all handle the three children in the same order: type, add, remove. Parameters
 * are an empty collection, the raise method and initializer are null, and the parameter-editing
 * interface methods do nothing.
 */
using System;

using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteMetaDataEventElement : LiteMetaDataMemberElement, IEventElement, IEventElementModifier, IWithParametersModifier {
		ITypeReferenceExpression _Type;
		LiteMetaDataMethodElement _AddMethod;
		LiteMetaDataMethodElement _RemoveMethod;
		public LiteMetaDataEventElement() { }
		public LiteMetaDataEventElement(string name, ITypeReferenceExpression type)
			: base(name) {
			SetType(type);
		}
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_Type != null)
				visitor.Visit(_Type);
			if (_AddMethod != null)
				visitor.Visit(_AddMethod);
			if (_RemoveMethod != null)
				visitor.Visit(_RemoveMethod);
		}
		/// <summary>
		/// Keeps the base call outside the iterator body so the iterator below can reach the base
		/// children.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		/// <summary>
		/// Yields the base children first, then type, add accessor and remove accessor, skipping
		/// null ones; this is the same order Accept visits them in.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement element in GetBaseAllChildren())
				yield return element;
			if (_Type != null)
				yield return _Type;
			if (_AddMethod != null)
				yield return _AddMethod;
			if (_RemoveMethod != null)
				yield return _RemoveMethod;
		}
		/// <summary>
		/// Null clears the slot without touching any parent link; a non-null accessor gets this
		/// event as its parent.
		/// </summary>
		protected void SetAddMethod(LiteMetaDataMethodElement method) {
			_AddMethod = method;
			if (_AddMethod != null)
				_AddMethod.SetParent(this);
		}
		protected void SetRemoveMethod(LiteMetaDataMethodElement method) {
			_RemoveMethod = method;
			if (_RemoveMethod != null)
				_RemoveMethod.SetParent(this);
		}
		protected void SetType(ITypeReferenceExpression type) {
			_Type = type;
			// Only a type reference that also implements IElementModifier gets its parent set; any
			// other kind is stored without a parent link.
			if (_Type is IElementModifier)
				((IElementModifier)_Type).SetParent(this);
		}
		/// <summary>
		/// Base data is copied for any non-null source, but the event's own children only when the
		/// source is an event element. Children that are null in the source leave this element's
		/// current values as they are.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMetaDataEventElement))
				return;
			LiteMetaDataEventElement sourceEvent = (LiteMetaDataEventElement)source;
			if (sourceEvent._Type != null) {
				SetType(((IElement)sourceEvent._Type).Clone(options) as ITypeReferenceExpression);
			}
			LiteMetaDataMethodElement method;
			if (sourceEvent._AddMethod != null) {
				method = (object)sourceEvent._AddMethod.Clone() as LiteMetaDataMethodElement;
				SetAddMethod(method);
			}
			if (sourceEvent._RemoveMethod != null) {
				method = (object)sourceEvent._RemoveMethod.Clone() as LiteMetaDataMethodElement;
				SetRemoveMethod(method);
			}
		}
		/// <summary>
		/// Slots are matched by reference in the order type, add, remove, and the first match is
		/// replaced. A replacement of the wrong kind becomes null through the as-cast, and an
		/// element matching no slot goes to the base.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_Type == oldElement) {
				SetType(newElement as ITypeReferenceExpression);
				return;
			}
			if (_AddMethod == oldElement) {
				SetAddMethod(newElement as LiteMetaDataMethodElement);
				return;
			}
			if (_RemoveMethod == oldElement) {
				SetRemoveMethod(newElement as LiteMetaDataMethodElement);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Filling an empty event through CloneDataFrom means the setters give the copied
			// children the clone as their parent.
			LiteMetaDataEventElement result = new LiteMetaDataEventElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// The three children are written after the base data in this fixed order, which
			// ReadData must follow. A non-null type reference that is not a LiteMetaDataElement
			// makes this cast throw.
			LiteMetaDataElement.Write(writer, (LiteMetaDataElement)_Type);
			LiteMetaDataElement.Write(writer, _AddMethod);
			LiteMetaDataElement.Write(writer, _RemoveMethod);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Assigning through the properties reattaches each child to this event as it is read.
			Type = (ITypeReferenceExpression)LiteMetaDataElement.Read(reader);
			AddMethod = (LiteMetaDataMethodElement)LiteMetaDataElement.Read(reader);
			RemoveMethod = (LiteMetaDataMethodElement)LiteMetaDataElement.Read(reader);
		}

		public ITypeReferenceExpression Type {
			get { return _Type; }
			set { SetType(value); }
		}
		public IParameterElementCollection Parameters {
			get { return EmptyLiteElements.EmptyIParameterElementCollection; }
		}
		public IMethodElement AddMethod {
			get { return _AddMethod; }
			// A method that is not a LiteMetaDataMethodElement is stored as null.
			set { SetAddMethod(value as LiteMetaDataMethodElement); }
		}
		public IMethodElement RemoveMethod {
			get { return _RemoveMethod; }
			set { SetRemoveMethod(value as LiteMetaDataMethodElement); }
		}
		public IMethodElement RaiseMethod {
			get { return null; }
		}
		public IExpression Initializer {
			get { return null; }
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.Event; }
		}
		public override int ImageIndex {
			get { return 17; }
		}
		#region IHasElements Members
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IElementCollection ImplicitElements {
			get { return IElementCollection.Empty; }
		}
		#endregion
		/// <summary>
		/// Parameter edits are ignored, so Parameters stays the shared empty collection.
		/// </summary>
		void IWithParametersModifier.AddParameter(IParameterElement parameter) { }
		void IWithParametersModifier.InsertParameter(int index, IParameterElement parameter) { }
		void IWithParametersModifier.RemoveParameter(IParameterElement parameter) { }
		/// <summary>
		/// Goes through the property, so the same cast and parent rules apply.
		/// </summary>
		void IEventElementModifier.SetAddMethod(IMethodElement method) { AddMethod = method; }
		void IEventElementModifier.SetRemoveMethod(IMethodElement method) { RemoveMethod = method; }
	}
}
