/*
 * Models an attribute in the lite code tree: a name, an optional qualifier expression, an optional
 * list of argument expressions, a target type and a target-node flag. The qualifier and the
 * arguments are its children, and SetQualifier and the list helpers attach them to this element.
 * Visiting, child enumeration, cloning and child replacement all handle the arguments first and
 * then the qualifier. WriteData and ReadData store the fields in one fixed order, and both must
 * keep that order for a stored element to read back correctly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteAttributeElement : LiteSolidElement, IAttributeElement, IWithSource, IWithArguments, IWithArgumentsModifier {
		string _Name;
		LiteExpression _Qualifier;
		LiteExpressionCollection _ArgumentsList;
		bool _HasTargetNode;
		AttributeTargetType _TargetType;
		public LiteAttributeElement() {
		}
		public LiteAttributeElement(string name) {
			_Name = name;
		}
		public LiteAttributeElement(string name, LiteExpression qualifier) {
			_Name = name;
			SetQualifier(qualifier);
		}
		/// <summary>
		/// Every assignment of the qualifier goes through here so that the new expression gets this
		/// element as its parent; null clears the qualifier and nothing is parented.
		/// </summary>
		protected void SetQualifier(LiteExpression qualifier) {
			_Qualifier = qualifier;
			if (_Qualifier != null)
				_Qualifier.SetParent(this);
		}
		/// <summary>
		/// Arguments are visited before the qualifier, and a missing list or qualifier is skipped
		/// rather than visited.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			if (_ArgumentsList != null)
				LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
			if (_Qualifier != null)
				visitor.Visit(_Qualifier);
		}
		/// <summary>
		/// Lazily yields the same children in the same order as Accept: each argument, then the
		/// qualifier, and nothing for absent parts.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_ArgumentsList != null)
				foreach (IElement element in _ArgumentsList) {
					yield return element;
				}
			if (_Qualifier != null)
				yield return _Qualifier;
		}
		/// <summary>
		/// Copies the name, the target flag and the target type, and clones the qualifier and
		/// deep-clones the argument list instead of sharing them with the source.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// A source of another element type gets only its base data copied.
			if (!(source is LiteAttributeElement))
				return;
			LiteAttributeElement element = (LiteAttributeElement)source;
			_Name = element.Name;
			_HasTargetNode = element._HasTargetNode;
			if (element._Qualifier != null)
				SetQualifier(element._Qualifier.Clone(options) as LiteExpression);
			if (element._ArgumentsList != null) {
				_ArgumentsList = element._ArgumentsList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_ArgumentsList);
			}
			_TargetType = element.TargetType;
		}
		/// <summary>
		/// The qualifier is matched by reference first, and a newElement that is not a
		/// LiteExpression becomes a null qualifier through the as cast. Otherwise the old element
		/// is replaced inside the argument list if it is found there.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (object.ReferenceEquals(_Qualifier, oldElement)) {
				SetQualifier(newElement as LiteExpression);
				return;
			}
			if (LiteElementHelper.Contains(_ArgumentsList, oldElement))
				LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
		}
		/// <summary>
		/// Null arguments are ignored, and going through ArgumentsList creates the list on the
		/// first add.
		/// </summary>
		public void AddArgument(LiteExpression argument) {
			if (argument == null)
				return;
			LiteElementHelper.AddElement(this, ArgumentsList, argument);
		}
		public void RemoveArgument(LiteExpression argument) {
			LiteElementHelper.RemoveElement(_ArgumentsList, argument);
		}
		/// <summary>
		/// Starts from a blank instance and fills it through CloneDataFrom, so base data is copied
		/// along with this class's fields and the clone keeps its concrete type.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteAttributeElement result = new LiteAttributeElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// This order is the stream format: base data, target flag, qualifier, argument list, then
		/// the target type as an int. ReadData reads in the same order, so changing one without the
		/// other misaligns every later field.
		/// </summary>
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			writer.Write(_HasTargetNode);
			Write(writer, _Qualifier);
			Write(writer, _ArgumentsList);
			writer.Write((int)_TargetType);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			_HasTargetNode = reader.ReadBoolean();
			// The restored qualifier goes through SetQualifier so that it is parented to this
			// element.
			SetQualifier(Read(reader, FirstSourceFile) as LiteExpression);
			ReadElements(ref _ArgumentsList, reader, FirstSourceFile);
			_TargetType = (AttributeTargetType)reader.ReadInt32();
		}
		/// <summary>
		/// Used only on paths that add or insert, so the list is allocated on first use; read paths
		/// use Arguments, which never allocates.
		/// </summary>
		LiteExpressionCollection ArgumentsList {
			get {
				if (_ArgumentsList == null)
					_ArgumentsList = new LiteExpressionCollection();
				return _ArgumentsList;
			}
		}
		#region IAttributeElement Members
		public override string Name {
			get { return _Name; }
			set { _Name = value; }
		}
		public bool HasTargetNode {
			get { return _HasTargetNode; }
			set { _HasTargetNode = value; }
		}
		/// <summary>
		/// Returns a shared empty collection when no list exists yet, so callers never get null and
		/// reading does not create the list.
		/// </summary>
		public IExpressionCollection Arguments {
			get {
				if (_ArgumentsList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _ArgumentsList;
			}
		}
		public IExpression Qualifier {
			get { return _Qualifier; }
		}
		#endregion
		public override LanguageElementType ElementType {
			get { return LanguageElementType.Attribute; }
		}
		public override int ImageIndex { get { return 71; } }
		#region IWithSource Members
		IExpression IWithSource.Source {
			get { return Qualifier; }
		}
		#endregion
		public AttributeTargetType TargetType {
			get { return _TargetType; }
			internal set { _TargetType = value; }
		}
		IExpressionCollection IWithArguments.Args {
			get { return Arguments; }
		}
		/// <summary>
		/// The interface methods cast to LiteExpression, so an argument of any other type arrives
		/// as null, and AddArgument then drops it.
		/// </summary>
		void IWithArgumentsModifier.AddArgument(IExpression argument) {
			AddArgument(argument as LiteExpression);
		}
		void IWithArgumentsModifier.InsertArgument(int index, IExpression argument) {
			LiteElementHelper.InsertElement(this, ArgumentsList, index, argument as LiteExpression);
		}
		void IWithArgumentsModifier.RemoveArgument(IExpression argument) {
			RemoveArgument(argument as LiteExpression);
		}
	}
}
