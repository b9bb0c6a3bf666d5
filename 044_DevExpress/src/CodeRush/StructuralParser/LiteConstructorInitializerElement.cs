/*
 * Models a constructor initializer: a target, an optional expression and an argument list that is
 * created on first use. SetExpression makes this element the parent of the expression it receives.
 * Arguments are added, removed and replaced through LiteElementHelper. Visiting and child
 * enumeration take the expression first, then each argument. Serialization writes the base data,
 * the expression, the target as one byte and then the arguments, and ReadData reads them back in
 * that order.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[System.Serializable]
	class LiteConstructorInitializerElement : LiteSolidElement, IConstructorInitializerElement {
		LiteExpression _Expression;
		InitializerTarget _Target;
		/// <summary>
		/// Stays null until an argument is added, cloned or read. Public readers go through
		/// Arguments, which substitutes a shared empty collection.
		/// </summary>
		LiteExpressionCollection _ArgumentsList;
		public LiteConstructorInitializerElement()
			: base() {
		}
		public LiteConstructorInitializerElement(LiteExpression expression, InitializerTarget target) {
			SetTarget(target);
			SetExpression(expression);
		}
		protected void SetTarget(InitializerTarget target) {
			_Target = target;
		}
		protected void SetExpression(LiteExpression expression) {
			_Expression = expression;
			if (_Expression != null)
				_Expression.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteConstructorInitializerElement))
				return;
			LiteConstructorInitializerElement castSource = source as LiteConstructorInitializerElement;
			SetTarget(castSource._Target);
			// A deep clone is taken only when the source has arguments, so a source without them
			// leaves this list null.
			if (castSource._ArgumentsList != null) {
				_ArgumentsList = castSource._ArgumentsList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_ArgumentsList);
			}
			if (castSource._Expression != null)
				SetExpression(castSource._Expression.Clone(options) as LiteExpression);
		}
		protected override void Accept(IElementVisitor visitor) {
			if (_Expression != null)
				visitor.Visit(_Expression);
			if (_ArgumentsList != null)
				LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_Expression != null)
				yield return _Expression;
			if (_ArgumentsList != null)
				foreach (IElement arg in _ArgumentsList)
					yield return arg;
		}
		public void AddArgument(LiteExpression argument) {
			// Null arguments are ignored. A real one goes through the ArgumentsList property, so
			// the collection exists before the element is added.
			if (argument == null)
				return;
			LiteElementHelper.AddElement(this, ArgumentsList, argument);
		}
		public void RemoveArgument(LiteExpression argument) {
			// Uses the raw field, so removing from an initializer that has no arguments passes
			// null to the helper instead of creating an empty list.
			LiteElementHelper.RemoveElement(_ArgumentsList, argument);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// The expression is checked first. If oldElement is neither the expression nor an
			// argument, nothing changes.
			if (_Expression == oldElement) {
				SetExpression(newElement as LiteExpression);
				return;
			} else if (LiteElementHelper.Contains(_ArgumentsList, oldElement))
				LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteConstructorInitializerElement result = new LiteConstructorInitializerElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			SetExpression(LiteElement.Read(reader, FirstSourceFile) as LiteExpression);
			// The target is stored as a single byte, so its enum values must fit in 0 to 255 to
			// round-trip through WriteData.
			_Target = (InitializerTarget)reader.ReadByte();
			ReadElements(ref _ArgumentsList, reader, FirstSourceFile);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _Expression);
			writer.Write((byte)_Target);
			LiteElement.Write(writer, _ArgumentsList);
		}
		LiteExpressionCollection ArgumentsList {
			get {
				if (_ArgumentsList == null)
					_ArgumentsList = new LiteExpressionCollection();
				return _ArgumentsList;
			}
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.ConstructorExpression; }
		}
		public override int ImageIndex {
			get { return (int)ElementImageIndex.SuperConsIn; }
		}
		#region IConstructorInitializerElement Members
		public IExpression Expression {
			get { return _Expression; }
		}
		public IExpressionCollection Arguments {
			// Returns a shared empty collection instead of allocating one when there are no
			// arguments.
			get { return _ArgumentsList == null ? EmptyLiteElements.EmptyIExpressionCollection : _ArgumentsList; }
		}
		public InitializerTarget Target {
			get { return _Target; }
		}
		#endregion
		#region IWithArguments Members
		IExpressionCollection IWithArguments.Args {
			get { return Arguments; }
		}
		#endregion
	}
}
