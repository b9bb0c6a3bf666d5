using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.MethodBody;

namespace DevExpress.CodeRush.Metadata.Analyze {
	/// <summary>An item an analysis found: its definition (or reference) and the assembly that holds it.</summary>
	public class AnalyzeResult<T> {
		public AnalyzeResult(IAssemblyItem assembly, T definition) {
			Assembly = assembly;
			Definition = definition;
		}
		public IAssemblyItem Assembly { get; }
		public T Definition { get; }
		public override bool Equals(object obj) {
			var other = obj as AnalyzeResult<T>;
			return other != null && other.Assembly == Assembly && EqualityComparer<T>.Default.Equals(other.Definition, Definition);
		}
		public override int GetHashCode() => (Assembly?.GetHashCode() ?? 0) ^ EqualityComparer<T>.Default.GetHashCode(Definition);
	}

	/// <summary>A method or field as a use names it: its declaring type's full name, its name and (for a method) its parameter count.</summary>
	public struct MemberKey {
		public MemberKey(string typeFullName, string name, int parameterCount) {
			TypeFullName = typeFullName;
			Name = name;
			ParameterCount = parameterCount;
		}
		public string TypeFullName { get; }
		public string Name { get; }
		public int ParameterCount { get; }

		public static int GetParameterCount(MetadataReader reader, BlobHandle signature) {
			BlobReader blob = reader.GetBlobReader(signature);
			SignatureHeader header = blob.ReadSignatureHeader();
			if (header.Kind != SignatureKind.Method && header.Kind != SignatureKind.Property)
				return -1;
			if (header.IsGeneric)
				blob.ReadCompressedInteger();
			return blob.ReadCompressedInteger();
		}
		public static MemberKey Of(MetadataReader reader, MethodDefinition method)
			=> new MemberKey(reader.GetTypeFullName(method.GetDeclaringType()), reader.GetString(method.Name), GetParameterCount(reader, method.Signature));
		public static MemberKey Of(MetadataReader reader, FieldDefinition field)
			=> new MemberKey(reader.GetTypeFullName(field.GetDeclaringType()), reader.GetString(field.Name), -1);
		/// <summary>The member a method or field handle names (a definition, a reference or a generic method's instance); null for others.</summary>
		public static MemberKey? Of(MetadataReader reader, EntityHandle handle) {
			switch (handle.Kind) {
				case HandleKind.MethodDefinition:
					return Of(reader, reader.GetMethodDefinition((MethodDefinitionHandle)handle));
				case HandleKind.FieldDefinition:
					return Of(reader, reader.GetFieldDefinition((FieldDefinitionHandle)handle));
				case HandleKind.MethodSpecification:
					return Of(reader, reader.GetMethodSpecification((MethodSpecificationHandle)handle).Method);
				case HandleKind.MemberReference: {
					MemberReference reference = reader.GetMemberReference((MemberReferenceHandle)handle);
					EntityHandle parent = reference.Parent;
					if (parent.Kind == HandleKind.TypeSpecification)
						parent = AnalyzerExt.GetGenericType(reader, (TypeSpecificationHandle)parent);
					int count = reference.GetKind() == MemberReferenceKind.Method ? GetParameterCount(reader, reference.Signature) : -1;
					return new MemberKey(reader.GetTypeFullName(parent), reader.GetString(reference.Name), count);
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Finds the methods of the scope whose bodies hold an instruction that the analysis looks for (a call of a
	/// method, a read or a write of a field, ...); each method once.
	/// </summary>
	public abstract class MethodBodyUsageAnalyzer {
		protected MethodBodyUsageAnalyzer(IEnumerable<IAssemblyItem> scope, IAssemblyItem assembly) {
			Scope = scope;
			Assembly = assembly;
		}
		public IEnumerable<IAssemblyItem> Scope { get; }
		public IAssemblyItem Assembly { get; }
		protected abstract bool IsUsage(IAssemblyItem assembly, Instruction instruction);

		public IEnumerable Analyze() {
			foreach (IAssemblyItem assembly in Scope.Where(item => item != null && item.HasMetadata)) {
				MetadataReader reader = assembly.Reader;
				foreach (MethodDefinitionHandle handle in reader.MethodDefinitions) {
					MethodDefinition method = reader.GetMethodDefinition(handle);
					if (!method.HasBody())
						continue;
					MethodBodyBlock body;
					try {
						body = InstructionParser.GetMethodBodyBlock(method, assembly.PEReader);
					} catch (System.BadImageFormatException) {
						continue;
					}
					if (InstructionParser.Parse(body).Any(instruction => IsUsage(assembly, instruction)))
						yield return new AnalyzeResult<MethodDefinition>(assembly, method);
				}
			}
		}
		/// <summary>The member the instruction's token names, when it is one of the given codes.</summary>
		protected static MemberKey? Operand(IAssemblyItem assembly, Instruction instruction, params InstructionTypeCode[] codes) {
			if (!codes.Contains(instruction.TypeCode) || !(instruction.Argument is Handle))
				return null;
			Handle handle = (Handle)instruction.Argument;
			if (handle.IsNil || handle.Kind == HandleKind.UserString)
				return null;
			return MemberKey.Of(assembly.Reader, (EntityHandle)handle);
		}
		protected static readonly InstructionTypeCode[] Calls = { InstructionTypeCode.Call, InstructionTypeCode.Callvirt, InstructionTypeCode.Newobj,
			InstructionTypeCode.Ldftn, InstructionTypeCode.Ldvirtftn, InstructionTypeCode.Jmp };
		protected static readonly InstructionTypeCode[] FieldReads = { InstructionTypeCode.Ldfld, InstructionTypeCode.Ldsfld, InstructionTypeCode.Ldflda, InstructionTypeCode.Ldsflda };
		protected static readonly InstructionTypeCode[] FieldWrites = { InstructionTypeCode.Stfld, InstructionTypeCode.Stsfld };
	}

	/// <summary>The methods that call (or take the address of) one of the given methods.</summary>
	public class MethodCallsAnalyzer : MethodBodyUsageAnalyzer {
		readonly HashSet<MemberKey> targets;
		public MethodCallsAnalyzer(IEnumerable<IAssemblyItem> scope, IEnumerable<MethodDefinition> methods, IAssemblyItem assembly) : base(scope, assembly) {
			targets = new HashSet<MemberKey>(methods.Select(method => MemberKey.Of(assembly.Reader, method)));
		}
		protected override bool IsUsage(IAssemblyItem assembly, Instruction instruction) {
			MemberKey? key = Operand(assembly, instruction, Calls);
			return key.HasValue && targets.Contains(key.Value);
		}
	}
	public class MethodUsagesAnalyzer : MethodCallsAnalyzer {
		public MethodUsagesAnalyzer(IEnumerable<IAssemblyItem> scope, MethodDefinition definition, IAssemblyItem assembly) : base(scope, new[] { definition }, assembly) { }
	}
	public class PropertyReadAnalyzer : MethodCallsAnalyzer {
		public PropertyReadAnalyzer(IEnumerable<IAssemblyItem> scope, PropertyDefinition definition, IAssemblyItem assembly)
			: base(scope, AnalyzerExt.Accessors(assembly, definition.GetAccessors().Getter), assembly) { }
	}
	public class PropertyModifiedAnalyzer : MethodCallsAnalyzer {
		public PropertyModifiedAnalyzer(IEnumerable<IAssemblyItem> scope, PropertyDefinition definition, IAssemblyItem assembly)
			: base(scope, AnalyzerExt.Accessors(assembly, definition.GetAccessors().Setter), assembly) { }
	}
	public class EventSubscribedAnalyzer : MethodCallsAnalyzer {
		public EventSubscribedAnalyzer(IEnumerable<IAssemblyItem> scope, EventDefinition definition, IAssemblyItem assembly)
			: base(scope, AnalyzerExt.Accessors(assembly, definition.GetAccessors().Adder), assembly) { }
	}
	public class EventUnsubscribedAnalyzer : MethodCallsAnalyzer {
		public EventUnsubscribedAnalyzer(IEnumerable<IAssemblyItem> scope, EventDefinition definition, IAssemblyItem assembly)
			: base(scope, AnalyzerExt.Accessors(assembly, definition.GetAccessors().Remover), assembly) { }
	}

	/// <summary>The methods that read (or, for a write analysis, write) the field.</summary>
	public class FieldUsageAnalyzer : MethodBodyUsageAnalyzer {
		readonly MemberKey target;
		readonly InstructionTypeCode[] codes;
		protected FieldUsageAnalyzer(IEnumerable<IAssemblyItem> scope, FieldDefinition definition, IAssemblyItem assembly, InstructionTypeCode[] codes) : base(scope, assembly) {
			target = MemberKey.Of(assembly.Reader, definition);
			this.codes = codes;
		}
		protected override bool IsUsage(IAssemblyItem assembly, Instruction instruction) {
			MemberKey? key = Operand(assembly, instruction, codes);
			return key.HasValue && key.Value.Equals(target);
		}
	}
	public class FieldReadAnalyzer : FieldUsageAnalyzer {
		public FieldReadAnalyzer(IEnumerable<IAssemblyItem> scope, FieldDefinition definition, IAssemblyItem assembly) : base(scope, definition, assembly, FieldReads) { }
	}
	public class FieldModifiedAnalyzer : FieldUsageAnalyzer {
		public FieldModifiedAnalyzer(IEnumerable<IAssemblyItem> scope, FieldDefinition definition, IAssemblyItem assembly) : base(scope, definition, assembly, FieldWrites) { }
	}

	/// <summary>
	/// The methods that raise the event: callers of its raise accessor, or, for an event without one, the methods of
	/// its type that load its delegate field (of the event's name).
	/// </summary>
	public class EventRaiseUsageAnalyzer : MethodBodyUsageAnalyzer {
		readonly MemberKey? raiser, field;
		public EventRaiseUsageAnalyzer(IEnumerable<IAssemblyItem> scope, EventDefinition definition, IAssemblyItem assembly) : base(scope, assembly) {
			MetadataReader reader = assembly.Reader;
			MethodDefinitionHandle raise = definition.GetAccessors().Raiser;
			if (!raise.IsNil)
				raiser = MemberKey.Of(reader, reader.GetMethodDefinition(raise));
			else
				field = new MemberKey(reader.GetTypeFullName(definition.GetDeclaringType(reader)), reader.GetString(definition.Name), -1);
		}
		protected override bool IsUsage(IAssemblyItem assembly, Instruction instruction) {
			MemberKey? key = raiser.HasValue ? Operand(assembly, instruction, Calls) : Operand(assembly, instruction, InstructionTypeCode.Ldfld, InstructionTypeCode.Ldsfld);
			return key.HasValue && key.Value.Equals(raiser ?? field.Value);
		}
	}

	/// <summary>The methods whose bodies name the type: its members, its casts, its boxes, its tokens, its arrays.</summary>
	public class TypeUsagesAnalyzer : MethodBodyUsageAnalyzer {
		readonly string typeFullName;
		public TypeUsagesAnalyzer(IEnumerable<IAssemblyItem> scope, TypeDefinition definition, IAssemblyItem assembly) : base(scope, assembly) {
			typeFullName = assembly.Reader.GetTypeFullName(AnalyzerExt.GetHandle(assembly.Reader, definition));
		}
		protected override bool IsUsage(IAssemblyItem assembly, Instruction instruction) {
			if (!(instruction.Argument is Handle))
				return false;
			Handle handle = (Handle)instruction.Argument;
			MetadataReader reader = assembly.Reader;
			switch (handle.Kind) {
				case HandleKind.TypeDefinition:
				case HandleKind.TypeReference:
					return reader.GetTypeFullName((EntityHandle)handle) == typeFullName;
				case HandleKind.TypeSpecification:
					return reader.GetTypeFullName(AnalyzerExt.GetGenericType(reader, (TypeSpecificationHandle)handle)) == typeFullName;
				case HandleKind.MethodDefinition:
				case HandleKind.MemberReference:
				case HandleKind.FieldDefinition:
				case HandleKind.MethodSpecification:
					return MemberKey.Of(reader, (EntityHandle)handle)?.TypeFullName == typeFullName;
			}
			return false;
		}
	}

	/// <summary>The types and members that carry an attribute of the type.</summary>
	public class AttributeTypeUsageAnalyzer {
		readonly string attributeTypeFullName;
		protected AttributeTypeUsageAnalyzer(IEnumerable<IAssemblyItem> scope, IAssemblyItem assembly) {
			Scope = scope;
			Assembly = assembly;
		}
		public AttributeTypeUsageAnalyzer(IEnumerable<IAssemblyItem> scope, TypeDefinition definition, IAssemblyItem assembly) : this(scope, assembly) {
			attributeTypeFullName = assembly.Reader.GetTypeFullName(AnalyzerExt.GetHandle(assembly.Reader, definition));
		}
		public IEnumerable<IAssemblyItem> Scope { get; }
		public IAssemblyItem Assembly { get; }
		protected virtual bool Matches(MetadataReader reader, CustomAttributeHandle handle) => reader.GetCustomAttributeTypeFullName(handle) == attributeTypeFullName;
		bool Carries(MetadataReader reader, CustomAttributeHandleCollection attributes) => attributes.Any(handle => Matches(reader, handle));

		public IEnumerable Analyze() {
			foreach (IAssemblyItem assembly in Scope.Where(item => item != null && item.HasMetadata)) {
				MetadataReader reader = assembly.Reader;
				foreach (TypeDefinitionHandle typeHandle in reader.TypeDefinitions) {
					TypeDefinition type = reader.GetTypeDefinition(typeHandle);
					if (Carries(reader, type.GetCustomAttributes()))
						yield return new AnalyzeResult<TypeDefinition>(assembly, type);
					foreach (MethodDefinitionHandle handle in type.GetMethods()) {
						MethodDefinition method = reader.GetMethodDefinition(handle);
						if (Carries(reader, method.GetCustomAttributes()))
							yield return new AnalyzeResult<MethodDefinition>(assembly, method);
					}
					foreach (FieldDefinitionHandle handle in type.GetFields()) {
						FieldDefinition field = reader.GetFieldDefinition(handle);
						if (Carries(reader, field.GetCustomAttributes()))
							yield return new AnalyzeResult<FieldDefinition>(assembly, field);
					}
					foreach (PropertyDefinitionHandle handle in type.GetProperties()) {
						PropertyDefinition property = reader.GetPropertyDefinition(handle);
						if (Carries(reader, property.GetCustomAttributes()))
							yield return new AnalyzeResult<PropertyDefinition>(assembly, property);
					}
					foreach (EventDefinitionHandle handle in type.GetEvents()) {
						EventDefinition @event = reader.GetEventDefinition(handle);
						if (Carries(reader, @event.GetCustomAttributes()))
							yield return new AnalyzeResult<EventDefinition>(assembly, @event);
					}
				}
			}
		}
	}
	/// <summary>The types and members that carry an attribute made by the constructor.</summary>
	public class AttributeCtorUsageAnalyzer : AttributeTypeUsageAnalyzer {
		readonly MemberKey constructor;
		public AttributeCtorUsageAnalyzer(IEnumerable<IAssemblyItem> scope, MethodDefinition definition, IAssemblyItem assembly) : base(scope, assembly) {
			constructor = MemberKey.Of(assembly.Reader, definition);
		}
		protected override bool Matches(MetadataReader reader, CustomAttributeHandle handle) {
			return MemberKey.Of(reader, reader.GetCustomAttribute(handle).Constructor)?.Equals(constructor) == true;
		}
	}

	/// <summary>A type's base type and the interfaces it implements, as its metadata names them (definition, reference or specification).</summary>
	public class BaseTypesAnalyzer {
		readonly TypeDefinition definition;
		readonly IAssemblyItem assembly;
		public BaseTypesAnalyzer(TypeDefinition definition, IAssemblyItem assembly) {
			this.definition = definition;
			this.assembly = assembly;
		}
		public IEnumerable Analyze() {
			MetadataReader reader = assembly.Reader;
			if (!definition.BaseType.IsNil)
				yield return AnalyzerExt.TypeResult(assembly, definition.BaseType);
			foreach (InterfaceImplementationHandle handle in definition.GetInterfaceImplementations())
				yield return AnalyzerExt.TypeResult(assembly, reader.GetInterfaceImplementation(handle).Interface);
		}
	}

	/// <summary>The types of the scope that derive from the type or implement it (directly; with their own derived types when asked for all).</summary>
	public class DerivedTypesAnalyzer {
		readonly IEnumerable<IAssemblyItem> scope;
		readonly string typeFullName;
		readonly bool directOnly;
		public DerivedTypesAnalyzer(IEnumerable<IAssemblyItem> scope, TypeDefinition definition, IAssemblyItem assembly, bool directOnly) {
			this.scope = scope;
			typeFullName = assembly.Reader.GetTypeFullName(AnalyzerExt.GetHandle(assembly.Reader, definition));
			this.directOnly = directOnly;
		}
		public IEnumerable Analyze() {
			var names = new HashSet<string> { typeFullName };
			var found = new List<AnalyzeResult<TypeDefinition>>();
			bool added = true;
			while (added) {
				added = false;
				foreach (IAssemblyItem assembly in scope.Where(item => item != null && item.HasMetadata)) {
					MetadataReader reader = assembly.Reader;
					foreach (TypeDefinitionHandle handle in reader.TypeDefinitions) {
						TypeDefinition type = reader.GetTypeDefinition(handle);
						var result = new AnalyzeResult<TypeDefinition>(assembly, type);
						if (found.Contains(result) || !AnalyzerExt.BaseNames(reader, type).Any(names.Contains))
							continue;
						found.Add(result);
						added = !directOnly && names.Add(reader.GetTypeFullName(handle)) || added;
					}
				}
			}
			return found;
		}
	}

	/// <summary>The virtual method of a base type that an override overrides (by name and parameter count), the nearest first.</summary>
	public class BaseMethodAnalyzer {
		readonly MethodDefinition definition;
		readonly IAssemblyItem assembly;
		public BaseMethodAnalyzer(MethodDefinition definition, IAssemblyItem assembly) {
			this.definition = definition;
			this.assembly = assembly;
		}
		public IEnumerable Analyze() {
			MemberKey key = MemberKey.Of(assembly.Reader, definition);
			IAssemblyItem owner = assembly;
			TypeDefinition type = definition.GetDeclaringType(assembly.Reader);
			while (AnalyzerExt.ResolveBaseType(owner, type, out owner, out type)) {
				MetadataReader reader = owner.Reader;
				foreach (MethodDefinitionHandle handle in type.GetMethods()) {
					MethodDefinition method = reader.GetMethodDefinition(handle);
					MemberKey candidate = MemberKey.Of(reader, method);
					if (method.IsVirtual() && candidate.Name == key.Name && candidate.ParameterCount == key.ParameterCount) {
						yield return new AnalyzeResult<MethodDefinition>(owner, method);
						yield break;
					}
				}
			}
		}
	}

	/// <summary>The overrides of a virtual method in the types of the scope that derive from its type.</summary>
	public class OverriddenByAnalyzer {
		readonly IEnumerable<IAssemblyItem> scope;
		readonly MethodDefinition definition;
		readonly IAssemblyItem assembly;
		public OverriddenByAnalyzer(IEnumerable<IAssemblyItem> scope, MethodDefinition definition, IAssemblyItem assembly) {
			this.scope = scope;
			this.definition = definition;
			this.assembly = assembly;
		}
		protected virtual bool IsMatch(MethodDefinition method) => method.IsOverride();
		public IEnumerable Analyze() {
			MemberKey key = MemberKey.Of(assembly.Reader, definition);
			var derived = new DerivedTypesAnalyzer(scope, definition.GetDeclaringType(assembly.Reader), assembly, false).Analyze();
			foreach (AnalyzeResult<TypeDefinition> type in derived) {
				MetadataReader reader = type.Assembly.Reader;
				foreach (MethodDefinitionHandle handle in type.Definition.GetMethods()) {
					MethodDefinition method = reader.GetMethodDefinition(handle);
					MemberKey candidate = MemberKey.Of(reader, method);
					string name = candidate.Name;
					if (name.EndsWith("." + key.Name))
						name = key.Name;
					if (IsMatch(method) && name == key.Name && candidate.ParameterCount == key.ParameterCount)
						yield return new AnalyzeResult<MethodDefinition>(type.Assembly, method);
				}
			}
		}
	}
	/// <summary>The methods of the types of the scope that implement the interface's method (by name, or by its explicit name).</summary>
	public class ImplementedByAnalyzer : OverriddenByAnalyzer {
		public ImplementedByAnalyzer(IEnumerable<IAssemblyItem> scope, MethodDefinition definition, IAssemblyItem assembly) : base(scope, definition, assembly) { }
		protected override bool IsMatch(MethodDefinition method) => method.IsVirtual();
	}
}
