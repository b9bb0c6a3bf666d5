/*
 * Base for named metadata type references, storing only a name. Accept and GetAllChildren walk the
 * virtual BaseType and then TypeArguments, so subclasses that only override those properties, like
 * the qualified reference, have their children visited and enumerated without extra code.
 * CloneDataFrom adds the name after the base class data, and Resolve hands the node to the
 * resolver.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable()]
	class LiteMetaDataSimpleTypeReferenceExpression : LiteMetaDataTypeReferenceExpression {
		String _Name;

		#region ctors
		public LiteMetaDataSimpleTypeReferenceExpression() {
		}
		public LiteMetaDataSimpleTypeReferenceExpression(String name) {
			this._Name = name;
		}
		#endregion
		#region LiteElement members
		/// <summary>
		/// Visits the base type first and then each type argument, the same order GetAllChildren
		/// yields them.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			if(BaseType != null)
				visitor.Visit(BaseType);
			if(TypeArguments != null)
				foreach(IElement arg in TypeArguments)
					visitor.Visit(arg);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(BaseType != null)
				yield return BaseType;
			if(TypeArguments != null)
				foreach(IElement arg in TypeArguments)
					yield return arg;
			yield break;
		}
		#endregion
		#region CloneDataFrom
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			// Only the name is copied here, and only from another simple reference.
			if(!(source is LiteMetaDataSimpleTypeReferenceExpression))
				return;
			LiteMetaDataSimpleTypeReferenceExpression sourceSimple = (LiteMetaDataSimpleTypeReferenceExpression)source;
			this._Name = sourceSimple._Name;
		}
		#endregion #CloneDataFrom
		
		/// <summary>
		/// Does nothing at this level; subclasses handle their own children and fall back here for
		/// the rest.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			// The cast picks the resolver overload that takes an ITypeReferenceExpression; a null
			// resolver gives null.
			return resolver.Resolve((ITypeReferenceExpression)this);
		}

		#region Clone
		[EditorBrowsable( EditorBrowsableState.Never )]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataSimpleTypeReferenceExpression clone = new LiteMetaDataSimpleTypeReferenceExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion #Clone
		#region serialization
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		#endregion
		/// <summary>
		/// Plain named references take no type arguments, so the call is ignored.
		/// </summary>
		public override void AddTypeArgument(ITypeReferenceExpression argument) {
			//nothing to do
		}
		public override String Name {
			get { return _Name; }
			set { _Name = value; }
		}
	}
}
