/*
 * Represents a type reference made of a name plus an ordered list of type arguments, built on the
 * simple name-only type reference. The argument list is created by the private TypeArgumentsList
 * property on the first AddTypeArgument call, so an element with no arguments keeps the field
 * null, and the other members test for null before using it. Cloning, visiting, child enumeration,
 * child replacement and binary serialization all work through this one list. TypeArguments returns
 * a shared empty collection instead of null.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteSimpleGenericTypeReferenceExpression : LiteSimpleTypeReferenceExpression {
		/// <summary>
		/// Stays null until an argument is added or a clone or read fills it; Accept,
		/// GetAllChildren and TypeArguments treat null as having no arguments.
		/// </summary>
		LiteTypeReferenceExpressionCollection _TypeArgumentsList;
		#region Constructors
		public LiteSimpleGenericTypeReferenceExpression() : base() { }
		public LiteSimpleGenericTypeReferenceExpression(string name) : base(name) { }
		#endregion
		#region Element Overrides
		/// <summary>
		/// Visits this element in a nesting visitor
		/// </summary>
		/// <param name="visitor">Visitor to use</param>
		protected override void Accept(IElementVisitor visitor) {
			// Only the type arguments are visited here, each one passed through
			// LiteModelUtils.VisitNodeList.
			if (_TypeArgumentsList != null)
				LiteModelUtils.VisitNodeList(_TypeArgumentsList, visitor);
		}
		/// <summary>
		/// Enumerates over each child element of this element
		/// </summary>
		/// <returns>Enumerator</returns>
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_TypeArgumentsList != null)
				foreach (IElement child in _TypeArgumentsList)
					yield return child;
		}
		/// <summary>
		/// Copies source object's data to this one.
		/// </summary>
		/// <param name="source">source object to copy from</param>
		/// <param name="options">Options</param>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// A source of a base type still has its base data copied above, but this element's
			// argument list is left as it is.
			if (!(source is LiteSimpleGenericTypeReferenceExpression))
				return;
			LiteSimpleGenericTypeReferenceExpression sourceElement = (LiteSimpleGenericTypeReferenceExpression)source;
			if (sourceElement._TypeArgumentsList != null) {
				// The arguments are deep-cloned so the copy owns its own elements, and SetParent
				// then makes this element their parent rather than the source.
				_TypeArgumentsList = sourceElement._TypeArgumentsList.DeepClone(options) as LiteTypeReferenceExpressionCollection;
				SetParent(_TypeArgumentsList);
			}
		}
		/// <summary>
		/// Replaces one child element with another element
		/// </summary>
		/// <param name="oldElement">old child</param>
		/// <param name="newElement">new child</param>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// The type arguments are searched first; any other child is handed to the base class
			// to replace.
			if (LiteElementHelper.Contains(_TypeArgumentsList, oldElement))
				LiteElementHelper.Replace(_TypeArgumentsList, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		#endregion
		#region Methods
		/// <summary>
		/// ICloneable overload of the 'Clone(ElementCloneOptions options)' method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) { LiteSimpleGenericTypeReferenceExpression result = new LiteSimpleGenericTypeReferenceExpression(); result.CloneDataFrom(this, options); return result; }
		#endregion
		#region Properties
		LiteTypeReferenceExpressionCollection TypeArgumentsList {
			get {
				if (_TypeArgumentsList == null)
					_TypeArgumentsList = new LiteTypeReferenceExpressionCollection();
				return _TypeArgumentsList;
			}
		}
		#endregion
		/// <summary>
		/// The cast gives the argument the static type LiteTypeReferenceExpression, so the call
		/// binds to that overload instead of recursing; an argument of any other implementation
		/// becomes null and is dropped there.
		/// </summary>
		public override void AddTypeArgument(ITypeReferenceExpression argument) {
			AddTypeArgument(argument as LiteTypeReferenceExpression);
		}
		public void AddTypeArgument(LiteTypeReferenceExpression argument) {
			if (argument == null)
				return;
			// Reading TypeArgumentsList rather than the field creates the list on the first add.
			LiteElementHelper.AddElement(this, TypeArgumentsList, argument);
		}
		public void RemoveTypeArgument(LiteTypeReferenceExpression argument) {
			LiteElementHelper.RemoveElement(_TypeArgumentsList, argument);
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			// The list is written after the base data, and ReadData must read it back in that same
			// order.
			LiteElement.Write(writer, _TypeArgumentsList);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			ReadElements<LiteTypeReferenceExpressionCollection>(ref _TypeArgumentsList, reader, FirstSourceFile);
		}
		public override ITypeReferenceExpressionCollection TypeArguments {
			get { 
				// Returning a shared empty collection avoids creating a list just so that callers
				// can read it.
				if(this._TypeArgumentsList == null)
					return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
				return this._TypeArgumentsList; 
			}
		}
	}
} // namespace DevExpress.CodeRush.StructuralParser
