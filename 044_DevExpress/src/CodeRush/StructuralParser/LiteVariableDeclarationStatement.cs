/*
 * A local variable declaration is modelled as a node holding a name, a type reference, an optional
 * modifier list, a name qualifier, an iteration expression, and flags. The SetType,
 * SetNameQualifier and SetIterationExpression helpers store a child and make this statement its
 * parent. Accept and GetAllChildren expose the type (except when IsObjectCreationInit is set), the
 * qualifier and the modifiers, but never the iteration expression. The Is overloads defer to the
 * type reference and return false when there is none. ReadData and WriteData must keep the same
 * field order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteVariableDeclarationStatement : LiteStatement, IVariableDeclarationStatement {
		string _Name;
		LocalDeclarationFlags _DeclarationFlags;
		LiteTypeReferenceExpression _Type;
		IElementCollection _Modifiers;
		LiteExpression _NameQualifier;
		LiteExpression _IterationExpression;
		bool _IsTypeDef;
		bool _IsObjectCreationInit;
		bool _IsFixedSizeBuffer;
		public LiteVariableDeclarationStatement() { }
		public LiteVariableDeclarationStatement(string name, LiteTypeReferenceExpression type) {
			_Name = name;
			SetType(type);
		}
		protected override void Accept(IElementVisitor visitor) {
			// The type is skipped for object-creation initializers, and GetAllChildren uses the
			// same condition, so the two must be changed together.
			if (_Type != null && !IsObjectCreationInit)
				visitor.Visit(_Type);
			if (_NameQualifier != null)
				visitor.Visit(_NameQualifier);
			if (_Modifiers != null)
				LiteModelUtils.VisitNodeList(_Modifiers, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_Type != null && !IsObjectCreationInit)
				yield return _Type;
			if (_NameQualifier != null)
				yield return _NameQualifier;
			if (_Modifiers != null)
				foreach (IElement child in _Modifiers)
					yield return child;
		}
		/// <summary>
		/// Passing null clears the type, and no parent is set in that case.
		/// </summary>
		protected void SetType(LiteTypeReferenceExpression type) { 
			_Type = type; 
			if (_Type != null) 
				_Type.SetParent(this); 
		}
		/// <summary>
		/// A null modifier is ignored, and the list is created only when the first modifier
		/// arrives.
		/// </summary>
		protected void AddModifier(LiteElement modifier) {
			if (modifier == null)
				return;
			if (_Modifiers == null)
				_Modifiers = new LiteElementCollection();
			LiteElementHelper.AddElement(this, _Modifiers, modifier);
		}
		/// <summary>
		/// The modifiers are added to any existing ones rather than replacing them, and the
		/// Modifiers property creates the list if needed.
		/// </summary>
		public void SetModifiers(IElementCollection modifiers) {
			if (modifiers == null)
				return;
			LiteElementHelper.AddElements(this, Modifiers, modifiers);
		}
		protected void SetIterationExpression(LiteExpression iteration) {
			_IterationExpression = iteration;
			if (_IterationExpression != null)
				_IterationExpression.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteVariableDeclarationStatement))
				return;
			LiteVariableDeclarationStatement variableDeclaration = (LiteVariableDeclarationStatement)source;
			_Name = variableDeclaration.Name;
			if (variableDeclaration._Type != null)
				SetType(variableDeclaration._Type.Clone(options) as LiteTypeReferenceExpression);
			if (variableDeclaration._NameQualifier != null)
				SetNameQualifier(variableDeclaration._NameQualifier.Clone(options) as LiteExpression);
			if (variableDeclaration.IterationExpression != null)
				SetIterationExpression(variableDeclaration.IterationExpression.Clone(options) as LiteExpression);
			// An empty modifier list is not copied, so the clone keeps no list at all.
			if ((variableDeclaration._Modifiers != null) && (variableDeclaration._Modifiers.Count != 0))
				SetModifiers(variableDeclaration._Modifiers.DeepClone());
			_DeclarationFlags = variableDeclaration._DeclarationFlags;
			_IsTypeDef = variableDeclaration._IsTypeDef;
			_IsObjectCreationInit = variableDeclaration._IsObjectCreationInit;
			_IsFixedSizeBuffer = variableDeclaration._IsFixedSizeBuffer;
		}
		protected void SetNameQualifier(LiteExpression expression) {
			_NameQualifier = expression;
			if (_NameQualifier == null)
				return;
			_NameQualifier.SetParent(this);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// The type and the qualifier are checked as alternatives, and the modifier list is
			// then searched regardless of whether either of them matched.
			if (_Type == oldElement)
				SetType(newElement as LiteTypeReferenceExpression);
			else if (_NameQualifier == oldElement)
				SetNameQualifier(newElement as LiteExpression);
			if (LiteElementHelper.Contains(_Modifiers, oldElement))
				LiteElementHelper.Replace(_Modifiers, oldElement, newElement);
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteVariableDeclarationStatement clone = new LiteVariableDeclarationStatement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			// The read order is flags, type, modifiers, qualifier, iteration expression and then
			// three booleans, which mirrors WriteData exactly.
			_DeclarationFlags = ((LocalDeclarationFlags)reader.ReadByte());
			SetType((LiteTypeReferenceExpression)LiteElement.Read(reader, FirstSourceFile));
			ReadElements(ref _Modifiers, reader, FirstSourceFile);
			SetNameQualifier((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
			SetIterationExpression((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
			_IsTypeDef = reader.ReadBoolean();
			_IsObjectCreationInit =reader.ReadBoolean();
			_IsFixedSizeBuffer = reader.ReadBoolean();
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			// The flags are narrowed to a single byte, so only flag bits within the low eight
			// survive a write and read round trip.
			writer.Write((byte)_DeclarationFlags);
			LiteElement.Write(writer, _Type);
			LiteElement.Write(writer, _Modifiers);
			LiteElement.Write(writer, _NameQualifier);
			LiteElement.Write(writer, _IterationExpression);
			writer.Write(_IsTypeDef);
			writer.Write(_IsObjectCreationInit);
			writer.Write(_IsFixedSizeBuffer);
		}
		/// <summary>
		/// All four Is overloads return false when no type reference is set; otherwise they
		/// delegate the check to the type reference.
		/// </summary>
		public bool Is(string fullTypeName) {
			if (Type == null)
				return false;
			return Type.Is(fullTypeName);
		}
		public bool Is(ITypeElement type) {
			if (Type == null)
				return false;
			return Type.Is(type);
		}
		public bool Is(System.Type type) {
			if (Type == null)
				return false;
			return Type.Is(type);
		}
		public bool Is(ISourceTreeResolver resolver, string fullTypeName) {
			if (Type == null)
				return false;
			return Type.Is(resolver, fullTypeName);
		}
		public override string Name { get { return _Name; } set { _Name = value; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Variable; } }
		public override int ImageIndex { get { return 19; } }
		public ITypeReferenceExpression Type { get { return _Type; } }
		/// <summary>
		/// Even reading this property allocates the list, whereas the cloning code tests the
		/// backing field so it does not create one.
		/// </summary>
		public IElementCollection Modifiers { get { if (_Modifiers == null) _Modifiers = new LiteElementCollection(); return _Modifiers; } }

		/// <summary>
		/// The non-generic interface view returns the same lazily created list as the public
		/// Modifiers property.
		/// </summary>
		ICollection IHasArrayNameModifier.Modifiers { get { if (_Modifiers == null) _Modifiers = new LiteElementCollection(); return _Modifiers; } }
		/// <summary>
		/// The base declaration is never const and has no initializer, and derived declarations can
		/// override these defaults.
		/// </summary>
		public virtual bool IsConst { get { return false; } }
		public virtual IExpression Expression { get { return null; } }
		public bool IsImplicit {
			// The setter sets or clears only the Implicit bit and leaves other flags such as
			// ReturnValue untouched.
			get { return (_DeclarationFlags & LocalDeclarationFlags.Implicit) == LocalDeclarationFlags.Implicit; }
			set {
				if (value)
					_DeclarationFlags |= LocalDeclarationFlags.Implicit;
				else
					_DeclarationFlags &= ~LocalDeclarationFlags.Implicit;
			}
		}
		public bool IsReturnedValue {
			get { return (_DeclarationFlags & LocalDeclarationFlags.ReturnValue) == LocalDeclarationFlags.ReturnValue; }
			set {
				if (value)
					_DeclarationFlags |= LocalDeclarationFlags.ReturnValue;
				else
					_DeclarationFlags &= ~LocalDeclarationFlags.ReturnValue;
			}
		}
		/// <summary>
		/// These are fixed, so a variable declaration statement always identifies as a local and
		/// never as a field or parameter.
		/// </summary>
		public bool IsLocal { get { return true; } }
		public bool IsField { get { return false; } }
		public bool IsParameter { get { return false; } }
		public bool IsTypeDef { get { return _IsTypeDef; } set { _IsTypeDef = value; } }
		public bool IsObjectCreationInit { get { return _IsObjectCreationInit; } set { _IsObjectCreationInit = value; } }

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool IsAspxTag { get { return false; } }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool IsRunAtServer { get { return false; } }
		public bool IsFixedSizeBuffer { get { return _IsFixedSizeBuffer; } set { _IsFixedSizeBuffer = value; } }
		public virtual bool IsBitField { get { return false; } }
		public virtual IExpression BitFieldSize { get { return null; } }
		public virtual bool IsVolatile { get { return false; } }
		/// <summary>
		/// The setter keeps the value only if it is a LiteExpression; any other IExpression clears
		/// the stored qualifier.
		/// </summary>
		public IExpression NameQualifier { get { return null; } set { SetNameQualifier(value as LiteExpression); } }
		public bool HasIterationExpression { get { return IterationExpression != null; } }
		/// <summary>
		/// As with the qualifier, an IExpression that is not a LiteExpression clears the iteration
		/// expression, which then makes HasIterationExpression false.
		/// </summary>
		public IExpression IterationExpression { get { return _IterationExpression; } set { SetIterationExpression(value as LiteExpression); } }
 }
}
