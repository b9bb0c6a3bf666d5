/*
 * Writes a tree of IElement nodes to a BinaryWriter and reads it back as Common* element objects
 * through a BinaryReader. Serialize and Deserialize call each other through the helpers. Each node
 * is written as an Int16 element type, a name string, a block of extra data chosen by the element
 * type, and then an Int32 child count followed by each child in turn. A null node is written as
 * the None type alone. Reader and writer must choose the same layout for each element type, so an
 * item added on one side must be added at the same position on the other.
 */
using System;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Serializes and deserializes the structural tree.
	/// </summary>
	public class LighterElementSerializer {
		/// <summary>
		/// Writes the header that Deserialize reads before its switch: the Int16 type, then the
		/// name. A null name is stored as an empty string, so after a round trip the name comes
		/// back empty rather than null.
		/// </summary>
		private void SerializeSignature(BinaryWriter writer, IElement element) {
			// Write: element type, element name.
			SerializeElementType(writer, element.ElementType);
			if(element.Name != null)
				writer.Write(element.Name);
			else
				writer.Write(string.Empty);
		}
		/// <summary>
		/// The type is narrowed to two bytes, and DeserializeElementType reads exactly that width;
		/// changing the width on one side only would shift every later read.
		/// </summary>
		private void SerializeElementType(BinaryWriter writer, LanguageElementType elementType) {
			writer.Write((Int16) elementType);
		}
		/// <summary>
		/// The count is written before the children so that DeserializeChildren knows how many
		/// recursive reads to make; each child carries its own header and subtree.
		/// </summary>
		private void SerializeChildren(BinaryWriter writer, IElementCollection children) {
			int childrenCount = children.Count;
			writer.Write(childrenCount);
			for (int ind = 0; ind < childrenCount; ind++) {
				Serialize(writer, children[ind]);
			}
		}
		/// <summary>
		/// Uses the same count-then-items layout as the children; each parameter goes through
		/// Serialize, so its type and children are written with it, and DeserializeParameters reads
		/// the matching block.
		/// </summary>
		private void SerializeParameters(BinaryWriter writer, IParameterElementCollection parameters) {
			int parametersCount = parameters.Count;
			writer.Write(parametersCount);
			for (int ind = 0; ind < parametersCount; ind++) {
				Serialize(writer, parameters[ind]);
			}
		}
		private LanguageElementType DeserializeElementType(BinaryReader reader) {
			return (LanguageElementType) reader.ReadInt16();
		}
		/// <summary>
		/// Reads the count and then that many subtrees. A child stored as a None marker still uses
		/// one slot of the count but is not added, so the rebuilt child list can be shorter than
		/// the stored count.
		/// </summary>
		private void DeserializeChildren(BinaryReader reader, IElement result) {
			int childrenCount = reader.ReadInt32();
			for (int ind = 0; ind < childrenCount; ind++) {
				IElement childElement = Deserialize(reader);
				if (childElement != null)
					result.Children.Add(childElement);
			}
		}
		/// <summary>
		/// Fallback for element types that have no extra data: only the name and type are kept. The
		/// reader is passed in but nothing is read, which matches Serialize writing no extra data
		/// for types outside its switch.
		/// </summary>
		private CommonElement DeserializeCommonElement(LanguageElementType elementType, string name, BinaryReader reader) {
			CommonElement result = new CommonElement(name, elementType);
			return result;
		}
		/// <summary>
		/// When the element is not an IMemberElement, the caller's as-cast yields null and Unknown
		/// is written instead, so the visibility byte is always present and the reader stays
		/// aligned.
		/// </summary>
		private void SerializeVisibilityElement(BinaryWriter writer, IMemberElement baseElement) {
			if (baseElement != null)
				writer.Write((byte) baseElement.Visibility);
			else
				writer.Write((byte) MemberVisibility.Unknown);
		}
		/// <summary>
		/// Reads the single byte written by SerializeVisibilityElement; it must be the first thing
		/// read by every deserializer whose writer starts with visibility.
		/// </summary>
		private void DeserializeVisibility(BinaryReader reader, CommonVisibilityElement result) {
			result.Visibility = (MemberVisibility) reader.ReadByte();
		}
		private CommonElement DeserializeVisibilityElement(LanguageElementType elementType, string name, BinaryReader reader) {
			CommonVisibilityElement result = new CommonVisibilityElement(name, elementType);
			DeserializeVisibility(reader, result);
			return result;
		}
		/// <summary>
		/// Anonymous methods and lambdas store only their parameter block, with no visibility or
		/// type; DeserializeAnonymousMethod reads just that block.
		/// </summary>
		private void SerializeAnonymousMethod(BinaryWriter writer, IWithParameters baseElement) {
			SerializeParameters(writer, baseElement.Parameters);
		}
		/// <summary>
		/// Every stored parameter is read, which keeps the stream aligned. Any item that does not
		/// come back as a CommonParameter, including a None marker, is dropped.
		/// </summary>
		private void DeserializeParameters(BinaryReader reader, IParameterSetter result) {
			int parametersCount = reader.ReadInt32();
			for (int ind = 0; ind < parametersCount; ind++) {
				CommonParameter parameter = Deserialize(reader) as CommonParameter;
				if (parameter != null)
					result.AddParameter(parameter);
			}
		}
		private CommonElement DeserializeAnonymousMethod(LanguageElementType elementType, string name, BinaryReader reader) {
			CommonAnonymousMethod result = new CommonAnonymousMethod(name, elementType);
			DeserializeParameters(reader, result);
			return result;
		}
		/// <summary>
		/// Writes the count and then each type parameter through Serialize, whose type-parameter
		/// case in turn writes that parameter's constraint block.
		/// </summary>
		private void SerializeTypeParameters(BinaryWriter writer, ITypeParameterCollection typeParameters) {
			int typeParametersCount = typeParameters.Count;
			writer.Write(typeParametersCount);
			for (int ind = 0; ind < typeParametersCount; ind++) {
				Serialize(writer, typeParameters[ind]);
			}
		}
		/// <summary>
		/// Reads the block written by SerializeTypeParameters; entries that are not
		/// CommonTypeParameter are consumed and discarded.
		/// </summary>
		private void DeserializeTypeParameters(BinaryReader reader, CommonElementWithTypeParameters result) {
			int typeParametersCount = reader.ReadInt32();
			for (int ind = 0; ind < typeParametersCount; ind++) {
				CommonTypeParameter parameter = Deserialize(reader) as CommonTypeParameter;
				if (parameter != null)
					result.TypeParameters.Add(parameter);
			}
		}
		/// <summary>
		/// Layout: visibility byte, parameter block, return type as a nested element (a None marker
		/// when it is null), then the type parameter block. Example: a method Foo with no
		/// parameters, a null type, no type parameters and no children writes Int16 Method, "Foo",
		/// a visibility byte, Int32 0, Int16 None, Int32 0, and then Int32 0 for the children.
		/// </summary>
		private void SerializeMethod(BinaryWriter writer, IMethodElement baseElement) {
			SerializeVisibilityElement(writer, baseElement);
			SerializeParameters(writer, baseElement.Parameters);
			Serialize(writer, baseElement.Type);
			SerializeTypeParameters(writer, baseElement.TypeParameters);
		}
		/// <summary>
		/// Writes exactly the layout of SerializeMethod, which is why Deserialize sends
		/// DelegateMember to DeserializeMethod.
		/// </summary>
		private void SerializeDelegate(BinaryWriter writer, IDelegateElement baseElement) {
			SerializeVisibilityElement(writer, baseElement);
			SerializeParameters(writer, baseElement.Parameters);
			Serialize(writer, baseElement.Type);
			SerializeTypeParameters(writer, baseElement.TypeParameters);
		}
		/// <summary>
		/// Reads in the order that SerializeMethod and SerializeDelegate write. The type is read as
		/// a full nested element; if it is not an ITypeReferenceExpression, Type is left null.
		/// </summary>
		private CommonElement DeserializeMethod(LanguageElementType elementType, string name, BinaryReader reader) {
			CommonMethod result = new CommonMethod(name, elementType);
			DeserializeVisibility(reader, result);
			DeserializeParameters(reader, result);
			ITypeReferenceExpression methodType = Deserialize(reader) as ITypeReferenceExpression;
			result.Type = methodType;
			DeserializeTypeParameters(reader, result);
			return result;
		}
		/// <summary>
		/// Writes visibility, parameters and type, the same layout as SerializeEvent; both are read
		/// back by DeserializeProperty.
		/// </summary>
		private void SerializeProperty(BinaryWriter writer, IPropertyElement baseElement) {
			SerializeVisibilityElement(writer, baseElement);
			SerializeParameters(writer, baseElement.Parameters);
			Serialize(writer, baseElement.Type);
		}
		/// <summary>
		/// Matches SerializeProperty item for item, so Event and Property share DeserializeProperty
		/// on the way back.
		/// </summary>
		private void SerializeEvent(BinaryWriter writer, IEventElement baseElement) {
			SerializeVisibilityElement(writer, baseElement);
			SerializeParameters(writer, baseElement.Parameters);
			Serialize(writer, baseElement.Type);
		}
		/// <summary>
		/// Rebuilds both properties and events as CommonMemberWithParameters; the stored element
		/// type is what still tells them apart.
		/// </summary>
		private CommonElement DeserializeProperty(LanguageElementType elementType, string name, BinaryReader reader) {
			CommonMemberWithParameters result = new CommonMemberWithParameters(name, elementType);
			DeserializeVisibility(reader, result);
			DeserializeParameters(reader, result);
			ITypeReferenceExpression propertyType = Deserialize(reader) as ITypeReferenceExpression;
			result.Type = propertyType;
			return result;
		}
		/// <summary>
		/// Used for variables, initialized variables and enum members: the visibility byte (Unknown
		/// when the element is not an IMemberElement), followed by the type element.
		/// </summary>
		private void SerializeField(BinaryWriter writer, IElement baseElement) {
			IMemberElement member = baseElement as IMemberElement;
			SerializeVisibilityElement(writer, member);
			Serialize(writer, (baseElement as IHasType).Type);
		}
		/// <summary>
		/// Reads visibility and then the type element, in the order SerializeField writes them.
		/// </summary>
		private CommonElement DeserializeField(LanguageElementType elementType, string name, BinaryReader reader) {
			CommonField result = new CommonField(name, elementType);
			DeserializeVisibility(reader, result);
			ITypeReferenceExpression propertyType = Deserialize(reader) as ITypeReferenceExpression;
			result.Type = propertyType;
			return result;
		}
		/// <summary>
		/// Parameters store only their type element; their name is already in the header.
		/// </summary>
		private void SerializeParameter(BinaryWriter writer, IParameterElement baseElement) {
			Serialize(writer, baseElement.Type);
		}
		private CommonElement DeserializeParameter(LanguageElementType elementType, string name, BinaryReader reader) {
			CommonParameter result = new CommonParameter(name, elementType);
			ITypeReferenceExpression parameterType = Deserialize(reader) as ITypeReferenceExpression;
			result.Type = parameterType;
			return result;
		}
		private void SerializeLocalDeclaration(BinaryWriter writer, IHasType element) {
			Serialize(writer, element.Type);
		}
		/// <summary>
		/// Local declarations store only their type element, which is read back into a
		/// CommonVariableDeclarationStatement.
		/// </summary>
		private CommonElement DeserializeLocalDeclaration(LanguageElementType elementType, string name, BinaryReader reader) {
			CommonVariableDeclarationStatement result = new CommonVariableDeclarationStatement(name, elementType);
			ITypeReferenceExpression variableType = Deserialize(reader) as ITypeReferenceExpression;
			result.Type = variableType;
			return result;
		}
		/// <summary>
		/// Type references add no data: their header and children carry everything, so
		/// DeserializeTypeReference reads nothing extra.
		/// </summary>
		private void SerializeTypeReference(BinaryWriter writer, ITypeReferenceExpression element) {
		}
		private CommonElement DeserializeTypeReference(LanguageElementType elementType, string name, BinaryReader reader) {
			CommonTypeReferenceElement result = new CommonTypeReferenceElement(name, elementType);
			return result;

		}
		/// <summary>
		/// Writes the count and then each constraint through Serialize; constraints add nothing
		/// beyond their header and children.
		/// </summary>
		private void SerializeConstraints(BinaryWriter writer, ITypeParameterConstraintCollection constraints) {
			int constraintsCount = constraints.Count;
			writer.Write(constraintsCount);
			for (int ind = 0; ind < constraintsCount; ind++) {
				Serialize(writer, constraints[ind]);
			}
		}
		private void SerializeTypeParameter(BinaryWriter writer, ITypeParameter element) {
			SerializeConstraints(writer, element.Constraints);
		}
		/// <summary>
		/// Reads the constraint block; items that do not come back as CommonConstraint are consumed
		/// and skipped.
		/// </summary>
		private void DeserializeConstraints(BinaryReader reader, CommonTypeParameter result) {
			int constraintsCount = reader.ReadInt32();
			for (int ind = 0; ind < constraintsCount; ind++) {
				CommonConstraint constraint = Deserialize(reader) as CommonConstraint;
				if (constraint != null)
					result.Constraints.Add(constraint);
			}
		}
		private CommonElement DeserializeTypeParameter(LanguageElementType elementType, string name, BinaryReader reader) {
			CommonTypeParameter result = new CommonTypeParameter(name, elementType);
			DeserializeConstraints(reader, result);
			return result;
		}
		private void SerializeConstraint(BinaryWriter writer, ITypeParameterConstraint element) {
		}
		private CommonElement DeserializeConstraint(LanguageElementType elementType, string name, BinaryReader reader) {
			CommonConstraint result = new CommonConstraint(name, elementType);
			return result;
		}
		/// <summary>
		/// Type declarations store visibility and type parameters; their members travel through the
		/// ordinary child list.
		/// </summary>
		private void SerializeTypeDeclaration(BinaryWriter writer, ITypeElement element) {
			SerializeVisibilityElement(writer, element);
			SerializeTypeParameters(writer, element.TypeParameters);
		}
		private CommonElement DeserializeTypeDeclaration(LanguageElementType elementType, string name, BinaryReader reader) {
			CommonTypeDeclaration result = new CommonTypeDeclaration(name, elementType);
			DeserializeVisibility(reader, result);
			DeserializeTypeParameters(reader, result);
			return result;
		}
		/// <summary>
		/// Adds each given element to result's children and sets its parent to result through
		/// IElementModifier; the count is taken once, before the loop.
		/// </summary>
		private void AddChildren(IElement result, IElementCollection children) {
			int childrenCount = children.Count;
			for (int ind = 0; ind < childrenCount; ind++) {
				result.Children.Add(children[ind]);
				IElementModifier modifier = children[ind] as IElementModifier;
				modifier.SetParent(result);
			}
		}
		/// <summary>
		/// Entry point for writing one subtree. A null element writes only the None type, so the
		/// reader can return null without reading a name or children. Otherwise the header, the
		/// extra data chosen by the switch and the child block are written in that order. Element
		/// types that are absent from the switch write no extra data, which matches the default
		/// branch of Deserialize.
		/// </summary>
		public void Serialize(BinaryWriter writer, IElement element) {
			if (element == null) {
				SerializeElementType(writer, LanguageElementType.None);
				return;
			}
			// Write: element type, element name.
			SerializeSignature(writer, element);
			// Write: element-type-specific precalculated information.
			switch (element.ElementType) {
				case LanguageElementType.AccessSpecifier:
					SerializeVisibilityElement(writer, element as IMemberElement);
					break;
				case LanguageElementType.AnonymousMethod:
				case LanguageElementType.LambdaExpression:
					SerializeAnonymousMethod(writer, element as IWithParameters);
					break;
				case LanguageElementType.Method:
				case LanguageElementType.FunctionType:
					SerializeMethod(writer, element as IMethodElement);
					break;
				case LanguageElementType.DelegateMember:
					SerializeDelegate(writer, element as IDelegateElement);
					break;
				case LanguageElementType.Property:
					SerializeProperty(writer, element as IPropertyElement);
					break;
				case LanguageElementType.Event:
					SerializeEvent(writer, element as IEventElement);
					break;
				case LanguageElementType.Variable:
				case LanguageElementType.InitializedVariable:
				case LanguageElementType.EnumMember:
					SerializeField(writer, element);
					break;
				case LanguageElementType.Parameter:
				case LanguageElementType.LambdaImplicitlyTypedParameter:
				case LanguageElementType.ExtensionMethodParameter:
					SerializeParameter(writer, element as IParameterElement);
					break;
				case LanguageElementType.LocalDeclaration:
				case LanguageElementType.InitializedLocalDeclaration:
				case LanguageElementType.ImplicitVariable:
				case LanguageElementType.QueryIdent:
					SerializeLocalDeclaration(writer, element as IHasType);
					break;
				case LanguageElementType.TypeReference:
				case LanguageElementType.PointerTypeReference:
				case LanguageElementType.ArrayTypeReference:
					SerializeTypeReference(writer, element as ITypeReferenceExpression);
					break;
				case LanguageElementType.TypeParameter:
				case LanguageElementType.TemplateTypeParameter:
				case LanguageElementType.TemplateNonTypeParameter:
				case LanguageElementType.TemplateTemplateParameter:
					SerializeTypeParameter(writer, element as ITypeParameter);
					break;
				case LanguageElementType.Constraint:
				case LanguageElementType.NewConstraint:
				case LanguageElementType.ClassConstraint:
				case LanguageElementType.StructConstraint:
					SerializeConstraint(writer, element as ITypeParameterConstraint);
					break;
				case LanguageElementType.Class:
				case LanguageElementType.Struct:
				case LanguageElementType.Interface:
				case LanguageElementType.Enum:
				case LanguageElementType.Module:
				case LanguageElementType.Union:
				case LanguageElementType.ManagedClass:
				case LanguageElementType.ManagedStruct:
				case LanguageElementType.ValueClass:
				case LanguageElementType.ValueStruct:
				case LanguageElementType.InterfaceClass:
				case LanguageElementType.InterfaceStruct:
				case LanguageElementType.PartialClass:
				case LanguageElementType.PartialStruct:
					SerializeTypeDeclaration(writer, element as ITypeElement);
					break;
			}
			// Write: element children (recursively).
			SerializeChildren(writer, element.Children);
		}
		/// <summary>
		/// Mirror of Serialize: reads the Int16 type, stops at None, then reads the name, the extra
		/// data chosen by the element type, and the children. DelegateMember is grouped with
		/// Method, and Event with Property, because their writers use the same layouts.
		/// </summary>
		public IElement Deserialize(BinaryReader reader) {
			CommonElement result = null;
			LanguageElementType elementType = DeserializeElementType(reader);
			if (elementType == LanguageElementType.None)
				return null;
			string name = reader.ReadString();
			switch (elementType) {
				case LanguageElementType.AccessSpecifier:
					result = DeserializeVisibilityElement(elementType, name, reader);
					break;
				case LanguageElementType.Method:
				case LanguageElementType.FunctionType:
				case LanguageElementType.DelegateMember:
					result = DeserializeMethod(elementType, name, reader);
					break;
				case LanguageElementType.Variable:
				case LanguageElementType.InitializedVariable:
				case LanguageElementType.EnumMember:
					result = DeserializeField(elementType, name, reader);
					break;
				case LanguageElementType.Event:
				case LanguageElementType.Property:
					result = DeserializeProperty(elementType, name, reader);
					break;
				case LanguageElementType.AnonymousMethod:
				case LanguageElementType.LambdaExpression:
					result = DeserializeAnonymousMethod(elementType, name, reader);
					break;
				case LanguageElementType.Parameter:
				case LanguageElementType.LambdaImplicitlyTypedParameter:
				case LanguageElementType.ExtensionMethodParameter:
					result = DeserializeParameter(elementType, name, reader);
					break;
				case LanguageElementType.LocalDeclaration:
				case LanguageElementType.InitializedLocalDeclaration:
				case LanguageElementType.ImplicitVariable:
				case LanguageElementType.QueryIdent:
					result = DeserializeLocalDeclaration(elementType, name, reader);
					break;
				case LanguageElementType.TypeReference:
				case LanguageElementType.PointerTypeReference:
				case LanguageElementType.ArrayTypeReference:
					result = DeserializeTypeReference(elementType, name, reader);
					break;
				case LanguageElementType.TypeParameter:
				case LanguageElementType.TemplateTypeParameter:
				case LanguageElementType.TemplateNonTypeParameter:
				case LanguageElementType.TemplateTemplateParameter:
					result = DeserializeTypeParameter(elementType, name, reader);
					break;
				case LanguageElementType.Constraint:
				case LanguageElementType.NewConstraint:
				case LanguageElementType.ClassConstraint:
				case LanguageElementType.StructConstraint:
					result = DeserializeConstraint(elementType, name, reader);
					break;
				case LanguageElementType.Class:
				case LanguageElementType.Struct:
				case LanguageElementType.Interface:
				case LanguageElementType.Enum:
				case LanguageElementType.Module:
				case LanguageElementType.Union:
				case LanguageElementType.ManagedClass:
				case LanguageElementType.ManagedStruct:
				case LanguageElementType.ValueClass:
				case LanguageElementType.ValueStruct:
				case LanguageElementType.InterfaceClass:
				case LanguageElementType.InterfaceStruct:
				case LanguageElementType.PartialClass:
				case LanguageElementType.PartialStruct:
					result = DeserializeTypeDeclaration(elementType, name, reader);
					break;
				default:
					result = DeserializeCommonElement(elementType, name, reader);
					break;
			}
			// Children are read last because Serialize writes them after the type-specific data.
			if(result != null)
				DeserializeChildren(reader, result);
			return result;
		}
	}
}
