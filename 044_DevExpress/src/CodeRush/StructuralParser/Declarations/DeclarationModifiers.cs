using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	// The setters through which the light element model (built from metadata or converted from a
	// parse tree) is filled in after its elements are created. The read side is the matching
	// I...Element interface; each modifier holds only the changes its builders make.

	/// <summary>Sets the modifiers, the visibility and the attributes of a member or type.</summary>
	public interface IMemberElementModifier : IElementModifier, IHasAttributesModifier
	{
		void SetIsAbstract(bool isAbstract);
		void SetIsSealed(bool isSealed);
		void SetIsStatic(bool isStatic);
		void SetIsExtern(bool isExtern);
		void SetIsOverride(bool isOverride);
		void SetIsReadOnly(bool isReadOnly);
		void SetIsVirtual(bool isVirtual);
		void SetVisibility(MemberVisibility visibility);
	}

	/// <summary>Adds and removes the attributes of an element.</summary>
	public interface IHasAttributesModifier
	{
		void AddAttribute(IAttributeElement attribute);
		void RemoveAttribute(IAttributeElement attribute);
	}

	/// <summary>Changes the parameter list of a method, property, event or delegate.</summary>
	public interface IWithParametersModifier
	{
		void AddParameter(IParameterElement parameter);
		void InsertParameter(int index, IParameterElement parameter);
		void RemoveParameter(IParameterElement parameter);
	}

	/// <summary>Adds type parameters to a generic declaration.</summary>
	public interface IGenericElementModifier
	{
		void AddTypeParameter(ITypeParameter typeParameter);
	}

	/// <summary>Changes a type parameter: its variance, its constraints and the type argument it stands for.</summary>
	public interface ITypeParameterModifier
	{
		void SetActivatedType(ITypeReferenceExpression type);
		void AddConstraint(ITypeParameterConstraint constraint);
		void RemoveConstraint(ITypeParameterConstraint constraint);
		void SetDirection(TypeParameterDirection direction);
	}

	/// <summary>Fills in a type: its ancestors, type parameters, modifiers and attributes.</summary>
	public interface ITypeElementModifier : IMemberElementModifier, IHasAttributesModifier, IGenericElementModifier
	{
		void SetPrimaryAncestor(ITypeReferenceExpression ancestor);
		void AddSecondaryAncestor(ITypeReferenceExpression ancestor);
		void AddMember(IMemberElement member);
	}

	/// <summary>Fills in a method: its operator kind, parameters, type parameters, modifiers and attributes.</summary>
	public interface IMethodElementModifier : IMemberElementModifier, IHasAttributesModifier, IGenericElementModifier, IWithParametersModifier
	{
		void SetIsClassOperator(bool isClassOperator);
		void SetIsImplicitCast(bool isImplicitCast);
		void SetIsExplicitCast(bool isExplicitCast);
	}

	/// <summary>Fills in a property: its accessors, its index parameters and attributes.</summary>
	public interface IPropertyElementModifier : IPropertyElement, IMemberElementModifier, IWithParametersModifier, IHasAttributesModifier
	{
		void SetGetMethod(IMethodElement method);
		void SetSetMethod(IMethodElement method);
	}

	/// <summary>Fills in an event: its add and remove accessors and its modifiers.</summary>
	public interface IEventElementModifier : IMemberElementModifier
	{
		void SetAddMethod(IMethodElement method);
		void SetRemoveMethod(IMethodElement method);
	}

	/// <summary>Changes a parameter's type and direction, and its attributes.</summary>
	public interface IParameterElementModifier : IHasAttributesModifier
	{
		void SetType(ITypeReferenceExpression type);
		void SetDirection(ArgumentDirection direction);
	}

	/// <summary>A variable whose name may carry array modifiers (a(10) in Visual Basic); Modifiers holds them, or is null.</summary>
	public interface IHasArrayNameModifier
	{
		ICollection Modifiers { get; }
	}
}
