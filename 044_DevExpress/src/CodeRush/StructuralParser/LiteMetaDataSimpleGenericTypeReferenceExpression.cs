/*
 * Models a named generic type reference with a list of type arguments. The private
 * TypeArgumentsList property creates the list on first use when adding or writing, while the
 * public TypeArguments returns a shared empty collection if none exists, so reading never
 * allocates. Accept and GetAllChildren are overridden to visit only the arguments. Cloning
 * deep-clones the list, and serialization writes it after the base data.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable()]
	class LiteMetaDataSimpleGenericTypeReferenceExpression : LiteMetaDataSimpleTypeReferenceExpression {
		/// <summary>
		/// Stays null until an argument is added, the node is cloned from one with arguments, or
		/// data is read.
		/// </summary>
		LiteTypeReferenceExpressionCollection _TypeArgumentsList;

		public LiteMetaDataSimpleGenericTypeReferenceExpression() {
		}
		public LiteMetaDataSimpleGenericTypeReferenceExpression(String name) : base(name) {
		}
		#region LiteElement members
		protected override void Accept(IElementVisitor visitor) {
			if(_TypeArgumentsList != null)
				LiteModelUtils.VisitNodeList(_TypeArgumentsList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_TypeArgumentsList != null)
				foreach(IElement arg in _TypeArgumentsList)
					yield return arg;
		}
		#endregion
		
		#region CloneDataFrom
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteMetaDataSimpleGenericTypeReferenceExpression))
				return;
			LiteMetaDataSimpleGenericTypeReferenceExpression sourceGeneric = (LiteMetaDataSimpleGenericTypeReferenceExpression)source;
			if(sourceGeneric._TypeArgumentsList != null) {
				// DeepClone clones every argument; the as cast yields null if the result is not a
				// LiteTypeReferenceExpressionCollection.
				this._TypeArgumentsList = ((NodeList)sourceGeneric._TypeArgumentsList).DeepClone(options) as LiteTypeReferenceExpressionCollection;
				SetParent(_TypeArgumentsList);
			}
		}
		#endregion #CloneDataFrom
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// An argument is replaced in place in the list; other elements fall back to the base,
			// which ignores them.
			if(LiteElementHelper.Contains(_TypeArgumentsList, oldElement)) {
				LiteElementHelper.Replace(_TypeArgumentsList, oldElement, newElement);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}

		public override void AddTypeArgument(ITypeReferenceExpression argument) {
			// Arguments that are not LiteMetaDataTypeReferenceExpression become null here and are
			// dropped by the overload's null check.
			AddTypeArgument(argument as LiteMetaDataTypeReferenceExpression);
		}
		public void AddTypeArgument(LiteMetaDataTypeReferenceExpression argument) {
			if(argument == null)
				return;
			// Goes through the property so the list is created on the first add; this node is
			// passed as the owner.
			LiteElementHelper.AddElement(this, TypeArgumentsList, argument);
		}
		public void RemoveTypeArgument(LiteMetaDataTypeReferenceExpression argument) {
			LiteElementHelper.RemoveElement(_TypeArgumentsList, argument);
		}
		#region Clone
		[EditorBrowsable( EditorBrowsableState.Never )]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataSimpleGenericTypeReferenceExpression clone = new LiteMetaDataSimpleGenericTypeReferenceExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion #Clone
		#region serialization
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// The field is passed by ref so the reader can assign the list it builds.
			this.ReadElements<LiteTypeReferenceExpressionCollection>(ref _TypeArgumentsList, reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// Uses the property, so a node without arguments allocates an empty list here and
			// writes it instead of null.
			LiteElement.Write(writer, TypeArgumentsList);
		}
		#endregion //serialization

		private LiteTypeReferenceExpressionCollection TypeArgumentsList {
			get {
				if(_TypeArgumentsList == null)
					_TypeArgumentsList = new LiteTypeReferenceExpressionCollection();
				return _TypeArgumentsList;
			}
		}
		/// <summary>
		/// Example: a node with no arguments returns the shared empty collection, leaving
		/// _TypeArgumentsList null.
		/// </summary>
		public override ITypeReferenceExpressionCollection TypeArguments {
			get { 
				if(_TypeArgumentsList == null)
					return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
				return _TypeArgumentsList; 
			}
		}
	}
}
