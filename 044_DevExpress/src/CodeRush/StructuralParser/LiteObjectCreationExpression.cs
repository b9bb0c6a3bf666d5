/*
 * Represents an object creation expression as a node with up to three children: the created type,
 * an optional object initializer and an optional argument list. Each child is attached to this
 * node as its parent when set. The node also keeps the text range passed to AddLocation and
 * reports it as FirstRange. Visiting and child enumeration take the type, then the initializer,
 * then the arguments, and cloning copies the range and clones each child. WriteData and ReadData
 * handle range, arguments, initializer and type in one fixed order that both must share.
 */
namespace DevExpress.CodeRush.StructuralParser {
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Collections.Generic;

	[Serializable]
	internal class LiteObjectCreationExpression : LiteExpression, IObjectCreationExpression {
		LiteExpressionCollection _ArgumentsList;
		LiteTypeReferenceExpression _ObjectType;
		LiteObjectInitializerExpression _ObjectInitializer;
		/// <summary>
		/// Range recorded by AddLocation, exposed as FirstRange and carried through cloning and
		/// serialization.
		/// </summary>
		private TextRange _Range;
		public LiteObjectCreationExpression() : base() {
		}
		public LiteObjectCreationExpression(LiteTypeReferenceExpression objectType) : base() {
			SetObjectType(objectType);
		}
		protected override void Accept(IElementVisitor visitor) {
			if (_ObjectType != null)
				visitor.Visit(_ObjectType);
			if (_ObjectInitializer != null)
				visitor.Visit(_ObjectInitializer);
			if (_ArgumentsList != null)
				LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
		}

		/// <summary>
		/// Yields the type, the initializer, then each argument, matching the order Accept uses.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_ObjectType != null)
				yield return _ObjectType;
			if(_ObjectInitializer != null)
				yield return _ObjectInitializer;
			if(_ArgumentsList != null)
				foreach(IElement item in _ArgumentsList)
					yield return item;
		}
		protected void SetObjectType(LiteTypeReferenceExpression objectType) {
			_ObjectType = objectType;
			if(_ObjectType == null)
				return;
			_ObjectType.SetParent(this);
		}
		/// <summary>
		/// Public so that an initializer can be attached after construction. A null value clears it
		/// without touching any parent link.
		/// </summary>
		public void SetObjectInitializer(LiteObjectInitializerExpression objectInitializer) {
			_ObjectInitializer = objectInitializer;
			if(_ObjectInitializer == null)
				return;
			_ObjectInitializer.SetParent(this);
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteObjectCreationExpression))
				return;
			LiteObjectCreationExpression objectCreationSource = (LiteObjectCreationExpression)source;
			_Range = objectCreationSource._Range.Clone();
			if (objectCreationSource._ObjectType != null)
				SetObjectType(objectCreationSource._ObjectType.Clone(options) as LiteTypeReferenceExpression);
			if (objectCreationSource._ObjectInitializer != null)
				SetObjectInitializer(objectCreationSource._ObjectInitializer.Clone(options) as LiteObjectInitializerExpression);
			if (objectCreationSource._ArgumentsList != null) {
				_ArgumentsList = ((NodeList)objectCreationSource._ArgumentsList).DeepClone(options) as LiteExpressionCollection;
				SetParent(_ArgumentsList);
			}
		}
		public override void AddLocation(SourceFile file, TextRange range, TextRange nameRange) {
			base.AddLocation(file, range, nameRange);
			// Runs after the base records the location, so the most recent range becomes this
			// node's FirstRange.
			_Range = range;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Only the object type and argument entries are matched here, and any other element
			// leaves the node unchanged.
			if(_ObjectType == oldElement) {
				SetObjectType(newElement as LiteTypeReferenceExpression);
				return;
			}
			if(LiteElementHelper.Contains(_ArgumentsList, oldElement))
				LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			return resolver.Resolve((IObjectCreationExpression)this);
		}
		public void AddArgument(LiteExpression argument) {
			// Null arguments are ignored, and the list is created on the first added argument.
			if(argument == null)
				return;
			LiteElementHelper.AddElement(this, ArgumentsList, argument);
		}
		public void RemoveArgument(LiteExpression argument) {
			LiteElementHelper.RemoveElement(_ArgumentsList, argument);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteObjectCreationExpression result = new LiteObjectCreationExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			// The order is range, arguments, initializer, type. ReadData mirrors it, so a change
			// to one method must be made in both.
			WriteRange(writer, _Range);
			LiteElement.Write(writer, _ArgumentsList);
			LiteElement.Write(writer, _ObjectInitializer);
			LiteElement.Write(writer, _ObjectType);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			_Range = ReadRange(reader);
			ReadElements(ref _ArgumentsList, reader, FirstSourceFile);
			SetObjectInitializer((LiteObjectInitializerExpression)LiteElement.Read(reader, FirstSourceFile));
			// The type is read last and attached through SetObjectType, so it gets its parent
			// link.
			SetObjectType((LiteTypeReferenceExpression)LiteElement.Read(reader, FirstSourceFile));
		}
		LiteExpressionCollection ArgumentsList {
			get {
				if(_ArgumentsList == null)
					_ArgumentsList = new LiteExpressionCollection();
				return _ArgumentsList;
			}
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ObjectCreationExpression; } }
		public override int ImageIndex { get { return 91; } }
		public IExpressionCollection Arguments {
			get {
				// Returns the shared empty collection instead of null when there are no arguments.
				if(_ArgumentsList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _ArgumentsList;
			}
		}
		public ITypeReferenceExpression ObjectType { get { return _ObjectType; } }
		public IObjectInitializerExpression ObjectInitializer { get { return _ObjectInitializer; } }
		public override TextRange FirstRange { get { return _Range; } }
		IExpressionCollection IWithArguments.Args { get { return _ArgumentsList; } }
	}
}
