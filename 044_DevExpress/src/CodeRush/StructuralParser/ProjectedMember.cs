/*
 * Describes a member (a method, or a property that is read-only or read-write) by name, kind,
 * optional member type and ordered parameters. CreateMember turns that description into parser
 * elements through a MetaDataConverterBase. Methods become procedures or functions. Properties get
 * a get_ accessor and, when read-write, a set_ accessor. Parameters are added to each accessor or
 * method in the order they were registered, and the resulting member is made public.
 */
using System.Collections.Generic;
namespace DevExpress.CodeRush.StructuralParser
{
	internal class ProjectedMemberParameter
	{
		public ProjectedMemberParameter(string name, ProjectedMemberTypeReference type, ArgumentDirection direction)
		{
			Name = name;
			Type = type;
			Direction = direction;
		}
		public ProjectedMemberTypeReference Type { get; private set; }
		public string Name { get; private set; }
		public ArgumentDirection Direction { get; private set; }
	}
	internal class ProjectedMember
	{
		string _Name;
		ProjectedMemberType _Type;
		List<ProjectedMemberParameter> _Parameters;
		ProjectedMemberTypeReference _MemberType;

		public ProjectedMember(string name, ProjectedMemberType type)
			: this(name, type, null)
		{ }
		public ProjectedMember(string name, ProjectedMemberType type, ProjectedMemberTypeReference memberType)
		{
			_Name = name;
			_Type = type;
			_MemberType = memberType;
			_Parameters = new List<ProjectedMemberParameter>();
		}

		void AddParameters (IWithParametersModifier modifier, MetaDataConverterBase converter)
		{
			if (modifier == null)
				return;
			foreach (ProjectedMemberParameter memberParameter in _Parameters)
			{
				// A type reference expression is created from the parameter's type on each call,
				// once for every element that receives the parameter. Direction is applied only
				// when the created parameter supports IParameterElementModifier.
				IParameterElement parameter = converter.CreateParameter(memberParameter.Name, memberParameter.Type.CreateTypeReferenceExpression(converter));
				IParameterElementModifier parameterModifier = parameter as IParameterElementModifier;
				if (parameterModifier != null)
					parameterModifier.SetDirection(memberParameter.Direction);
				modifier.AddParameter(parameter);
			}
		}

		IMemberElement CreateProperty(MetaDataConverterBase converter)
		{
			// The last argument is true whenever parameters were registered. The member type is
			// dereferenced here and again for the getter and the setter's value parameter, so a
			// property needs a non-null MemberType.
			IPropertyElement result = converter.CreateProperty(_Name, _MemberType.CreateTypeReferenceExpression(converter), _Parameters.Count != 0);
			IMethodElement getMethod = converter.CreateGetter("get_" + _Name, _MemberType.CreateTypeReferenceExpression(converter));
			AddParameters(getMethod as IWithParametersModifier, converter);

			IMethodElement setMethod = null;
			// Only ReadWriteProperty gets a setter. Its registered parameters come first and the
			// trailing "value" parameter last; for example, an indexer taking "index" gives
			// set_Name(index, value).
			if (_Type == ProjectedMemberType.ReadWriteProperty)
			{
				setMethod = converter.CreateSetter("set_" + _Name);
				IMethodElementModifier setMethodModifier = setMethod as IMethodElementModifier;
				if (setMethodModifier != null)
				{
					AddParameters(setMethodModifier, converter);
					IParameterElement valueParameter = converter.CreateParameter("value", _MemberType.CreateTypeReferenceExpression(converter));
					setMethodModifier.AddParameter(valueParameter);
				}
			}

			IPropertyElementModifier modifier = result as IPropertyElementModifier;
			if (modifier != null)
			{
				modifier.SetGetMethod(getMethod);
				if (setMethod != null)
					modifier.SetSetMethod(setMethod);
			}
			return result;
		}
		IMethodElement CreateMethod(MetaDataConverterBase converter)
		{
			IMethodElement result = null;
			// A null member type yields a procedure; any other value yields a function returning
			// that type.
			if (_MemberType == null)
				result = converter.CreateProcedure(_Name);
			else
				result = converter.CreateFunction(_Name, _MemberType.CreateTypeReferenceExpression(converter));
			AddParameters(result as IWithParametersModifier, converter);
			return result;
		}

		public void AddParameter(string name, ProjectedMemberTypeReference type)
		{
			AddParameter(name, type, ArgumentDirection.In);
		}
		public void AddParameter(string name, ProjectedMemberTypeReference type, ArgumentDirection direction)
		{
			_Parameters.Add(new ProjectedMemberParameter(name, type, direction));
		}

		public IMemberElement CreateMember(MetaDataConverterBase converter)
		{
			// Every kind other than Method is built as a property, so a new property kind would
			// also go through CreateProperty.
			IMemberElement result = _Type != ProjectedMemberType.Method ? CreateProperty(converter) : CreateMethod(converter);
			IMemberElementModifier modifier = result as IMemberElementModifier;
			if (modifier != null)
				modifier.SetVisibility(MemberVisibility.Public);
			return result;
		}

		public string Name { get { return _Name; } }
		public ProjectedMemberType ProjectedMemberType { get { return _Type; } }
		public IEnumerable<ProjectedMemberParameter> Parameters { get { return _Parameters; } }
		public ProjectedMemberTypeReference MemberType { get { return _MemberType; } }
	}
}
